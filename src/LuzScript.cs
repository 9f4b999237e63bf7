using UnityEngine;

/// <summary>
/// A light that holds colors[i] for duration[i] seconds, blends to the next colour over
/// transition[i] seconds, and loops. The arrays may be rewritten while it runs.
/// </summary>
public class LuzScript : MonoBehaviour, IColorDinamico
{
	public Color[] colors;
	public float[] duration;
	public float[] transition;
	public string[] auxDuration;
	public string[] auxTranstion;
	public Vector3[] colorsHSV;

	private SpriteWrapper sprite;
	private int index;
	private float t;

	void Awake()
	{
		Init();
	}

	// Sets up the sprite, and the text and HSV fields read by the developer colour picker; the
	// arrays may be assigned after Awake.
	private void Init()
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		if (colors != null && (colorsHSV == null || colorsHSV.Length != colors.Length))
		{
			auxDuration = new string[colors.Length];
			auxTranstion = new string[colors.Length];
			colorsHSV = new Vector3[colors.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				auxDuration[i] = duration[i].ToString();
				auxTranstion[i] = transition[i].ToString();
				colorsHSV[i] = ColorDinamico.ToHSV(colors[i]);
			}
		}
	}

	void Update()
	{
		Init();
		t += Time.deltaTime;
		index %= colors.Length;
		if (t >= duration[index] + transition[index])
		{
			index = (index + 1) % colors.Length;
			t = 0f;
		}
		sprite.SetColor(GetColor());
	}

	public Color GetColor()
	{
		index %= colors.Length;
		if (t <= duration[index] || transition[index] <= 0f)
			return colors[index];
		return Color.Lerp(colors[index], colors[(index + 1) % colors.Length], (t - duration[index]) / transition[index]);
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
