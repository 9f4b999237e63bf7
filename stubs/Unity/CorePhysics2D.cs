// Stand-in for Unity's 2D colliders (see README): Collider2D (enabled, offset, OverlapPoint, bounds) with the box,
// circle and polygon shapes, placed by their Transform. Engine uses them to find the object under the mouse
// pointer for the OnMouse messages.
using System;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;

		// True when the world point lies inside the shape (a disabled collider or inactive object holds nothing).
		public bool OverlapPoint(Vector2 point)
		{
			if (m_Destroyed || !m_Enabled || !m_GameObject.activeInHierarchy) return false;
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return ContainsLocal(new Vector2(local.x - offset.x, local.y - offset.y));
		}

		// World-space axis-aligned box around the shape.
		public Bounds bounds
		{
			get
			{
				Vector2[] corners = LocalOutline();
				float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
				foreach (Vector2 c in corners)
				{
					Vector3 w = transform.TransformPoint(new Vector3(c.x + offset.x, c.y + offset.y, 0f));
					minX = Math.Min(minX, w.x); minY = Math.Min(minY, w.y); maxX = Math.Max(maxX, w.x); maxY = Math.Max(maxY, w.y);
				}
				if (corners.Length == 0) { Vector3 p = transform.position; minX = maxX = p.x; minY = maxY = p.y; }
				float z = transform.position.z;
				return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, z), new Vector3(maxX - minX, maxY - minY, 0f));
			}
		}

		// Point relative to the offset, in the transform's local space.
		internal abstract bool ContainsLocal(Vector2 p);
		internal abstract Vector2[] LocalOutline();
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override bool ContainsLocal(Vector2 p) { return Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f; }

		internal override Vector2[] LocalOutline()
		{
			float x = size.x / 2f, y = size.y / 2f;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		// Unity keeps the circle round, scaled by the larger of the x and y scales.
		internal override bool ContainsLocal(Vector2 p)
		{
			Vector3 s = transform.lossyScale;
			float sx = Math.Abs(s.x), sy = Math.Abs(s.y), r = radius * Math.Max(sx, sy);
			float wx = p.x * sx, wy = p.y * sy;
			return wx * wx + wy * wy <= r * r;
		}

		internal override Vector2[] LocalOutline()
		{
			Vector3 s = transform.lossyScale;
			float m = Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			float x = s.x == 0f ? 0f : radius * m / Math.Abs(s.x), y = s.y == 0f ? 0f : radius * m / Math.Abs(s.y);
			return new[] { new Vector2(-x, -y), new Vector2(x, y) };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		// Even-odd rule over the polygon's edges.
		internal override bool ContainsLocal(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				Vector2 a = points[i], b = points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}

		internal override Vector2[] LocalOutline() { return points; }
	}
}
