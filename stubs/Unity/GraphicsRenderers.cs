// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, MeshRenderer, SpriteMask, TextMesh and
// ParticleSystem (see README): components holding the data the game's scripts set and read
// (visibility, sorting, colour, text, particle settings); world bounds follow the transform.
// Nothing is drawn and no particles are simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Sorting layer ids by name; "Default" is 0 and other names get ids as they are first used.
		static readonly Dictionary<string, int> layerIds = new Dictionary<string, int> { { "Default", 0 } };
		static readonly Dictionary<int, string> layerNames = new Dictionary<int, string> { { 0, "Default" } };

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }

		public string sortingLayerName
		{
			get => layerNames.TryGetValue(sortingLayerID, out string n) ? n : "Default";
			set
			{
				string name = value ?? "Default";
				if (!layerIds.TryGetValue(name, out int id))
				{
					id = layerIds.Count;
					layerIds[name] = id;
					layerNames[id] = name;
				}
				sortingLayerID = id;
			}
		}

		/// <summary>The drawn area around the object's origin, in its own units (empty unless set).</summary>
		public virtual Bounds localBounds { get; set; }

		/// <summary>World bounds: localBounds scaled by the hierarchy's scale and moved to the transform's
		/// position (rotation is ignored: the game is 2D).</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Bounds lb = localBounds;
				Vector3 c = lb.center, sz = lb.size;
				return new Bounds(transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
					new Vector3(Mathf.Abs(sz.x * s.x), Mathf.Abs(sz.y * s.y), Mathf.Abs(sz.z * s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		private bool boundsSet;

		/// <summary>The mesh a tk2d sprite on the object builds (its dimensions), unless set.</summary>
		public override Bounds localBounds
		{
			get { tk2dBaseSprite s = GetComponent<tk2dBaseSprite>(); return boundsSet || s == null ? base.localBounds : s.GetBounds(); }
			set { boundsSet = true; base.localBounds = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		/// <summary>The sprite's bounds (empty with no sprite).</summary>
		public override Bounds localBounds
		{
			get => sprite != null ? sprite.bounds : base.localBounds;
			set => base.localBounds = value;
		}
	}

	public class SpriteMask : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
	}

	public class ParticleSystem : Component
	{
		bool emissionEnabled = true;
		MinMaxCurve rateOverTime = 10f;
		float shapeRadius = 1f;

		/// <summary>Handle on the emission settings: writes go straight to the particle system.</summary>
		public EmissionModule emission => new EmissionModule(this);
		/// <summary>Handle on the emitter shape: writes go straight to the particle system.</summary>
		public ShapeModule shape => new ShapeModule(this);

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
		}

		/// <summary>A particle setting; only the constant form is used.</summary>
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}
	}
}
