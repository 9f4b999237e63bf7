using UnityEngine;

/// <summary>
/// The meditation filter: fades in to maxAlpha each time it is enabled, and End fades it out
/// before it is deactivated.
/// </summary>
public class MeditacionFiltroScript : MonoBehaviour
{
	public float maxAlpha = 1f;
	public float duration = 1f;

	private SpriteWrapper sprite;
	private float target;

	void OnEnable()
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		Color c = sprite.GetColor();
		c.a = 0f;
		sprite.SetColor(c);
		target = maxAlpha;
	}

	public void End()
	{
		target = 0f;
	}

	void Update()
	{
		Color c = sprite.GetColor();
		c.a = duration > 0f ? Mathf.MoveTowards(c.a, target, maxAlpha * Time.deltaTime / duration) : target;
		sprite.SetColor(c);
	}
}
