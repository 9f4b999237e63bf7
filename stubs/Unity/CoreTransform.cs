// Stand-in for Unity's UnityEngine.Transform and RectTransform (see README): local position/rotation/scale
// under a parent, world position/rotation/scale worked out through the parents, the ordered child list
// (enumerable) and re-parenting, which activates or deactivates the moved branch as its new
// place requires. RectTransform adds the UI size (sizeDelta, rect about the pivot) and anchoredPosition.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		private Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		private Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
		}

		// World scale, ignoring rotation (as Unity's lossyScale for unrotated or uniformly scaled parents).
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalRotation * Mul(p, m_LocalScale) + m_LocalPosition;
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Div(Inverse(m_LocalRotation) * (v - m_LocalPosition), m_LocalScale);
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		// worldPositionStays keeps the world position, rotation and scale; otherwise the local values are kept.
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent) if (t == this) return;
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else Engine.RemoveRoot(go);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else Engine.AddRoot(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				m_LocalScale = p == null ? scale : Div(scale, p.lossyScale);
			}
			bool now = go.activeInHierarchy;
			if (go.m_InWorld && was != now)
			{
				if (now) Engine.Activate(go);
				else Engine.Deactivate(go);
			}
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

		internal void CopyLocal(Transform t)
		{
			m_LocalPosition = t.m_LocalPosition;
			m_LocalRotation = t.m_LocalRotation;
			m_LocalScale = t.m_LocalScale;
			if (this is RectTransform r && t is RectTransform s) { r.sizeDelta = s.sizeDelta; r.pivot = s.pivot; }
		}

		// Puts another transform (a RectTransform added by AddComponent) in this one's place.
		internal void ReplaceWith(Transform t)
		{
			GameObject go = m_GameObject;
			t.m_GameObject = go;
			t.CopyLocal(this);
			t.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
			m_Children.Clear();
			m_Parent = null;
			go.m_Components[0] = t;
			go.m_Transform = t;
			m_Destroyed = true;
		}

		internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z); }
		internal static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		// The UI rectangle in local space, placed about the pivot (anchors together, so its size is sizeDelta).
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		// Position of the pivot from the anchor point (with both anchors at the parent's pivot: the local x, y).
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
