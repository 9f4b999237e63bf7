using UnityEngine;

/// <summary>
/// While enabled, cycles the sprite through colors[0], colors[1], ... and back to colors[0],
/// blending each step over duration and landing exactly on each colour. With ignoreAlpha the
/// sprite keeps its own alpha.
/// </summary>
public class FadeBetweenColors : MonoBehaviour, IColorDinamico
{
	public float duration = 1f;
	public string auxDuration;
	public Color[] colors;
	public Vector3[] colorsHSV;
	public bool ignoreAlpha;

	private SpriteWrapper sprite;
	private int index;
	private float t;

	/// <summary>
	/// Restarts the cycle and puts the sprite back to colors[0].
	/// </summary>
	void Awake()
	{
		Init();
	}

	public void Start()
	{
		index = 0;
		t = 0f;
		Apply();
	}

	void Update()
	{
		t += Time.deltaTime;
		if (t >= duration)
		{
			index = (index + 1) % colors.Length;
			t = 0f;
		}
		Apply();
	}

	// Sets up the sprite, and the text and HSV fields read by the developer colour picker; the
	// colours may be assigned after Awake.
	private void Init()
	{
		if (sprite == null)
		{
			sprite = new SpriteWrapper(gameObject);
			auxDuration = duration.ToString();
		}
		if (colors != null && (colorsHSV == null || colorsHSV.Length != colors.Length))
		{
			colorsHSV = new Vector3[colors.Length];
			for (int i = 0; i < colors.Length; i++)
				colorsHSV[i] = ColorDinamico.ToHSV(colors[i]);
		}
	}

	private void Apply()
	{
		Init();
		sprite.SetColor(GetColor());
	}

	public Color GetColor()
	{
		index %= colors.Length;
		Color c = Color.Lerp(colors[index], colors[(index + 1) % colors.Length], duration > 0f ? t / duration : 1f);
		if (ignoreAlpha)
		{
			Init();
			c.a = sprite.GetColor().a;
		}
		return c;
	}

	public bool IsActive()
	{
		return enabled;
	}

	public void Refresh()
	{
		for (int i = 0; i < colors.Length; i++)
			colors[i] = ColorDinamico.FromHSV(colorsHSV[i], colors[i].a);
	}
}
