// Stand-in for Unity's UnityEngine.Object (see README): name, instance id, Destroy (at the end of the current
// phase of the frame, see Engine), a destroyed object compares equal to null, and Instantiate cloning a
// GameObject hierarchy with its components and their field values (game scripts keep their serialized
// fields; references inside the cloned hierarchy, listeners too, point at the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextId;
		private readonly int m_InstanceID = Interlocked.Increment(ref s_NextId);
		private string m_Name = "";
		internal bool m_Destroyed;

		/// <summary>
		/// Unity throws a MissingReferenceException when the name of a destroyed object is read or
		/// set; this stub keeps reading and writing the stored name.
		/// </summary>
		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return a.m_Destroyed;
			if (aNull) return b.m_Destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { if ((object)obj != null) Engine.QueueDestroy(obj); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }

		// --- cloning ---------------------------------------------------------------------------------------

		private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				Object copy = (Object)CreateInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Transform st = srcGo.transform;
			GameObject root = Shell(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			Transform rt = root.transform;
			if (parent != null) rt.SetParent(parent, false);
			else if (position.HasValue) { rt.localPosition = position.Value; rt.localRotation = rotation.Value; }
			else { rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale; }
			foreach (object o in map.Values) if (o is GameObject g) g.m_InWorld = true;
			if (root.activeInHierarchy) Engine.Activate(root);
			return (Object)map[original];
		}

		// Creates the clone's GameObjects and empty components, recording original -> clone in map.
		private static GameObject Shell(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				Component copy;
				if (c is Transform t)
				{
					if (t is RectTransform) go.AddComponentInternal(typeof(RectTransform), false);
					copy = go.transform;
					copy.transform.CopyLocal(t);
				}
				else
				{
					copy = go.AddComponentInternal(c.GetType(), false);
					if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				}
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = Shell(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		internal static object CreateInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		private static readonly object s_Skip = new object();

		// Copies field values from src to dst. Types of the game follow Unity's serialization (public fields, or
		// [SerializeField], not [NonSerialized], readonly or static; values of serializable types); the stand-ins'
		// own types keep all their state. The engine's bookkeeping fields (Object, Component, Behaviour,
		// MonoBehaviour, Transform) are not copied.
		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !Serialized(f)) continue;
					object v = CopyValue(f.GetValue(src), engine, map);
					if (v != s_Skip) f.SetValue(dst, v);
				}
			}
		}

		private static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (f.IsPublic) return true;
			foreach (object a in f.GetCustomAttributes(false)) if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		private static object CopyValue(object v, bool engine, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
			// A listener of an object inside the cloned hierarchy (an inspector wiring) calls the clone's.
			if (v is Delegate call && call.Target is Object target && map.TryGetValue(target, out object clone)) return Delegate.CreateDelegate(t, clone, call.Method);
			if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a)
			{
				// Unity does not serialize arrays of more than one dimension, so its clone keeps
				// the field's initial value for such a field of a game script; this stub gives the
				// clone a shallow copy of the original's array instead.
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), engine, map); na.SetValue(e == s_Skip ? null : e, i); }
				return na;
			}
			string asm = t.Assembly.GetName().Name;
			bool framework = asm.StartsWith("System") || asm.StartsWith("Microsoft") || asm == "netstandard" || asm == "mscorlib";
			bool ownType = t.Assembly == s_EngineAssembly || (!framework && t.IsSerializable);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) { object c = CopyValue(e, engine, map); nl.Add(c == s_Skip ? null : c); }
				return nl;
			}
			if (engine && v is IDictionary d && t.IsGenericType)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in d) { object c = CopyValue(e.Value, engine, map); nd[e.Key] = c == s_Skip ? null : c; }
				return nd;
			}
			if (ownType)
			{
				object copy = CreateInstance(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return engine ? v : s_Skip;
		}
	}
}
