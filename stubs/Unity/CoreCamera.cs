// Stand-in for Unity's UnityEngine.Camera, Screen and Cursor (see README): an orthographic camera converting
// between screen, viewport and world points from its Transform, orthographicSize, viewport rect and the
// screen (or target texture) size. Render draws nothing. Screen holds the window size; Cursor its visibility.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		// The first enabled camera tagged "MainCamera" (or else the first enabled camera drawing to the screen).
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Engine.s_Cameras)
				{
					if (c.m_Destroyed || !c.isActiveAndEnabled) continue;
					if (c.m_GameObject.tag == "MainCamera") return c;
					if (first == null && c.targetTexture == null) first = c;
				}
				return first;
			}
		}

		private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public int pixelWidth { get { return (int)(TargetWidth * rect.width); } }
		public int pixelHeight { get { return (int)(TargetHeight * rect.height); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		// Screen pixels (z: distance in front of the camera) to world.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float vx = (p.x - rect.x * TargetWidth) / pixelWidth, vy = (p.y - rect.y * TargetHeight) / pixelHeight;
			return ViewToWorld(vx, vy, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) { return ViewToWorld(p.x, p.y, p.z); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Transform.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize, w = h * aspect;
			float vx = w == 0f ? 0.5f : (local.x / w + 1f) / 2f, vy = h == 0f ? 0.5f : (local.y / h + 1f) / 2f;
			return new Vector3(vx * pixelWidth + rect.x * TargetWidth, vy * pixelHeight + rect.y * TargetHeight, local.z);
		}

		private Vector3 ViewToWorld(float vx, float vy, float distance)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 local = new Vector3((vx * 2f - 1f) * w, (vy * 2f - 1f) * h, distance);
			return transform.rotation * local + transform.position;
		}

		// Nothing is drawn: the target texture keeps its pixels.
		public void Render() { }
	}

	public static class Screen
	{
		private static int s_Width = 1920, s_Height = 1080;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static bool fullScreen;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() { SetResolution(1920, 1080, false); }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}
}
