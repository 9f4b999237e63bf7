/*
 * Copies the walker's current tk2d frame onto a Unity SpriteRenderer. It uses 50x50 tiles cut in
 * Start from every sprite texture under Resources/CaminanteUnitySprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaminanteFiltroNoche : MonoBehaviour
{
	public tk2dBaseSprite sprite;
	
	private SpriteRenderer shadow;
	private Dictionary<string, Sprite> sprites;

	private void Awake()
	{
		shadow = GetComponent<SpriteRenderer>();
	}

	void Start()
    {
		sprites = new Dictionary<string, Sprite>();

		foreach (Sprite s in Resources.LoadAll<Sprite>("CaminanteUnitySprites/"))
		{
			Texture2D t = s.texture;
			int spriteIndex = 0;
			// Tiles are numbered from the top row, left to right: a 100x100 texture gives 0 at
			// (0,50), 1 at (50,50) and 2 at (0,0). The tk2d frame name must match a key, or
			// LateUpdate throws.
			for (int y = t.height - 50; y >= 0 ;y -= 50)
			{
				for (int x = 0; x < t.width; x += 50)
				{
					sprites.Add(s.name + "/" + spriteIndex.ToString(), Sprite.Create(t, new Rect(x, y, 50, 50), new Vector2(0.5f, 0.5f)));
					spriteIndex++;
				}
			}
		}
	}

	void LateUpdate()
	{
		shadow.sprite = sprites[sprite.CurrentSprite.name];
	}
}
