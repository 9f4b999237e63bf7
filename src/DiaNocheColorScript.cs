using UnityEngine;

/// <summary>
/// Tints the sprite between its night and day colours by the alpha of the "Day" period. With
/// ignoreAlpha the sprite keeps its own alpha, so fades can run alongside.
/// </summary>
public class DiaNocheColorScript : MonoBehaviour, IColorDinamico
{
	public Color diaColor = Color.white;
	public Color nocheColor = Color.white;
	public Vector3 diaHSV, nocheHSV;
	public bool ignoreAlpha;
	[HideInInspector] public SpriteWrapper sprite;

	protected void Awake()
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
	}

	// The HSV fields start from the RGB colours, for the developer colour picker.
	protected virtual void Start()
	{
		diaHSV = ColorDinamico.ToHSV(diaColor);
		nocheHSV = ColorDinamico.ToHSV(nocheColor);
	}

	protected void Update()
	{
		sprite.SetColor(GetColor());
	}

	// Colour from day and night alone; DiaNocheColorActivoScript blends on top of it.
	protected virtual Color GetRawColor()
	{
		return Color.Lerp(nocheColor, diaColor, TimeScript.GetAlpha("Day"));
	}

	public Color GetColor()
	{
		// Read also while disabled, possibly before Awake.
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		Color c = GetRawColor();
		if (ignoreAlpha)
			c.a = sprite.GetColor().a;
		return c;
	}

	public bool IsActive()
	{
		return enabled;
	}

	public virtual void Refresh()
	{
		diaColor = ColorDinamico.FromHSV(diaHSV, diaColor.a);
		nocheColor = ColorDinamico.FromHSV(nocheHSV, nocheColor.a);
	}
}
