using UnityEngine;

/// <summary>
/// Applies one fixed colour to the sprite while enabled.
/// </summary>
public class ColorDinamico : MonoBehaviour, IColorDinamico
{
	public Color color = Color.white;
	public Vector3 colorHSV;

	private SpriteWrapper sprite;

	void Start()
	{
		colorHSV = ToHSV(color);
	}

	void Update()
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		sprite.SetColor(color);
	}

	public Color GetColor()
	{
		return color;
	}

	public bool IsActive()
	{
		return enabled;
	}

	public void Refresh()
	{
		color = FromHSV(colorHSV, color.a);
	}

	// HSV helpers shared by the colour scripts; alpha is not part of the HSV fields.
	public static Vector3 ToHSV(Color c)
	{
		Vector3 hsv = new Vector3();
		Color.RGBToHSV(c, out hsv.x, out hsv.y, out hsv.z);
		return hsv;
	}

	public static Color FromHSV(Vector3 hsv, float alpha)
	{
		Color c = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
		c.a = alpha;
		return c;
	}
}
