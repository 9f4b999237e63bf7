// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture, Sprite and Font (see README):
// textures are plain pixel buffers (row 0 at the bottom, as in Unity); PNG encoding and decoding
// hand on to the BigGustave package. Nothing is drawn.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		/// <summary>A texture of the given size; its pixels start transparent black.</summary>
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		// Reads outside the texture clamp to the nearest edge pixel (the clamp wrap mode of sprites).
		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		// Writes outside the texture are ignored.
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}

		/// <summary>Replaces every pixel, rows from the bottom up.</summary>
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("SetPixels needs exactly width * height colours");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>Uploads the pixels to the GPU in Unity; the buffer here already is the texture.</summary>
		public void Apply() { }

		/// <summary>Copies the given rectangle of the active render texture into this one at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// With no active render texture Unity reads the screen, which has nothing drawn here.
			RenderTexture rt = RenderTexture.active;
			if (rt == null) return;
			int sx = (int)source.x, sy = (int)source.y;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					if (sx + i >= 0 && sy + j >= 0 && sx + i < rt.width && sy + j < rt.height)
						SetPixel(destX + i, destY + j, rt.Pixels[(sy + j) * rt.width + sx + i]);
		}

		public byte[] EncodeToPNG()
		{
			PngBuilder png = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
				}
			using (MemoryStream ms = new MemoryStream())
			{
				png.Save(ms);
				return ms.ToArray();
			}
		}

		/// <summary>Replaces size and pixels with those of the PNG image; false when the data is no PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			Png png;
			try { png = Png.Open(data); }
			catch (Exception) { return false; }
			width = png.Width;
			height = png.Height;
			pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The render target that ReadPixels reads from (null: the screen).</summary>
		public static RenderTexture active { get; set; }

		Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>The target's pixels, rows from the bottom up; nothing renders into them here.</summary>
		internal Color[] Pixels
		{
			get
			{
				if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height];
				return pixels;
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>The sprite's area of its texture, in pixels.</summary>
		public Rect rect { get; private set; }
		/// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>Local bounds in world units around the pivot.</summary>
		public Bounds bounds => new Bounds(
			new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		/// <summary>A sprite over rect of texture; pivot is normalized (0..1) within the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Font : Object
	{
	}
}
