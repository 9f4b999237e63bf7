// Stand-in for 2D Toolkit's sprites (see README): tk2dBaseSprite, tk2dSprite, tk2dClippedSprite,
// tk2dSlicedSprite, tk2dSpriteCollectionData and tk2dSpriteDefinition. There is no art: a sprite is
// a name in a sprite collection plus colour, scale, clip rect and dimensions kept as data; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of a collection; without art only its name is known.</summary>
public class tk2dSpriteDefinition
{
	public string name;
}

/// <summary>A sprite collection: definitions addressed by id, looked up by name. Names the game asks
/// for that the collection lacks are added as blank sprites, so ids and names always round-trip.</summary>
public class tk2dSpriteCollectionData
{
	/// <summary>The collection every sprite starts with (id 0 is the blank sprite "").</summary>
	internal static readonly tk2dSpriteCollectionData Shared = new tk2dSpriteCollectionData();

	public tk2dSpriteDefinition[] spriteDefinitions = { new tk2dSpriteDefinition { name = "" } };
	private readonly Dictionary<string, int> ids = new Dictionary<string, int>();

	internal int IdOf(string name)
	{
		name = name ?? "";
		if (ids.TryGetValue(name, out int id))
			return id;
		for (id = 0; id < spriteDefinitions.Length; id++)
			if (spriteDefinitions[id].name == name) { ids[name] = id; return id; }
		var defs = new List<tk2dSpriteDefinition>(spriteDefinitions) { new tk2dSpriteDefinition { name = name } };
		spriteDefinitions = defs.ToArray();
		return ids[name] = id;
	}

	internal tk2dSpriteDefinition Get(int id)
	{
		return id >= 0 && id < spriteDefinitions.Length ? spriteDefinitions[id] : spriteDefinitions[0];
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>Pixels per world unit of the game's art (the callers divide pixel sizes by 100).</summary>
	internal const float PixelsPerMeter = 100f;

	private tk2dSpriteCollectionData collection;
	private int id;
	private int sortingOrder;

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	/// <summary>Size in pixels (a sliced sprite's frame; the game also sets it on base sprites).</summary>
	public Vector2 dimensions;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection ?? (collection = tk2dSpriteCollectionData.Shared); }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return id; }
		set { id = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection.Get(id); }
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		spriteId = Collection.IdOf(spriteName);
	}

	internal void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		if (newCollection != null)
			collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>The sorting order of the sprite's MeshRenderer (kept here when it has none).</summary>
	public int SortingOrder
	{
		get
		{
			MeshRenderer r = GetComponent<MeshRenderer>();
			return r != null ? r.sortingOrder : sortingOrder;
		}
		set
		{
			sortingOrder = value;
			MeshRenderer r = GetComponent<MeshRenderer>();
			if (r != null)
				r.sortingOrder = value;
		}
	}

	/// <summary>Local bounds of the sprite mesh: its pixel dimensions in world units, times scale, centred.</summary>
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(dimensions.x * scale.x) / PixelsPerMeter,
			Mathf.Abs(dimensions.y * scale.y) / PixelsPerMeter, 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

/// <summary>A sprite showing only the part between clipBottomLeft and clipTopRight (fractions 0..1).</summary>
public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipBottomLeft = Vector2.zero;
	public Vector2 clipTopRight = Vector2.one;

	public Rect ClipRect
	{
		get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
		set
		{
			clipBottomLeft = new Vector2(value.x, value.y);
			clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}
