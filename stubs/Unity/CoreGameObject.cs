// Stand-in for Unity's UnityEngine.GameObject (see README): a named object holding a Transform and components,
// with activation (SetActive, activeSelf, activeInHierarchy: children of an inactive parent are inactive) and
// component look-up matching base classes and interfaces. Activation changes send Awake/OnEnable/OnDisable
// through Engine. RequireComponent makes AddComponent add the required components first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Components of these types are added first when the class is added with AddComponent.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_InWorld = true;     // false while Instantiate builds a clone: no messages yet

		public string tag = "Untagged";

		public GameObject() : this("New Game Object", true) { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inWorld)
		{
			this.name = name;
			m_InWorld = inWorld;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.AddRoot(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!m_InWorld || was == now) return;
			if (now) Engine.Activate(this);
			else Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T), true); }
		public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

		// messages is false while Instantiate builds a clone: no Awake yet, and no required components (the
		// original's own are cloned).
		internal Component AddComponentInternal(Type type, bool messages)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.ReplaceWith(new RectTransform());
				return m_Transform;
			}
			if (messages)
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
						if (t != null && GetComponent(t) == null) AddComponentInternal(t, true);
			Component c = (Component)CreateInstance(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.Register(c);
			if (messages && m_InWorld && activeInHierarchy) Engine.AwakeAndEnable(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// By class name, as Unity's string look-up (the name of the class, not of a base class).
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		/// As Unity's: the object called on is always searched; each child by its own active flag (all children
		/// with includeInactive).
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return FirstInChildren<T>(this, includeInactive);
		}

		private static T FirstInChildren<T>(GameObject go, bool includeInactive)
		{
			foreach (Component c in go.m_Components) if (c is T t) return t;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				T found = FirstInChildren<T>(child.m_GameObject, includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			AllInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		private static void AllInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			foreach (Component c in go.m_Components) if (c is T t) list.Add(t);
			foreach (Transform child in go.m_Transform.m_Children)
				if (includeInactive || child.m_GameObject.m_ActiveSelf) AllInChildren(child.m_GameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.activeInHierarchy)
					foreach (Component c in t.m_GameObject.m_Components) if (c is T found) return found;
			return default(T);
		}
	}
}
