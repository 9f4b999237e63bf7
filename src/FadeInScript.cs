using UnityEngine;

/// <summary>
/// Shared engine of the alpha fades. Enabling a fade (re)starts it from the current alpha and
/// disables its opposite fade on the same object, so the two never fight. A fade-in ends at
/// exactly maxAlpha and disables itself. A fade-out ends at exactly 0 and then holds there; if
/// the piece (or a parent) is deactivated while held, the fade-in is enabled again, so the piece
/// fades back in on its next activation even when nothing else resets its colour.
/// </summary>
public abstract class AlphaFadeScript : MonoBehaviour
{
	public float maxAlpha = 1f;
	public float duration = 0.5f;

	private SpriteWrapper sprite;
	private float from, t;
	private bool holding;

	protected abstract bool FadesIn { get; }
	protected abstract AlphaFadeScript Opposite();

	// Colour of the object's tk2d sprite or SpriteRenderer; the text fades override these.
	protected virtual Color GetColor()
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		return sprite.GetColor();
	}

	protected virtual void SetColor(Color color)
	{
		if (sprite == null)
			sprite = new SpriteWrapper(gameObject);
		sprite.SetColor(color);
	}

	private float Target { get { return FadesIn ? maxAlpha : 0f; } }

	private void SetAlpha(float alpha)
	{
		Color c = GetColor();
		c.a = alpha;
		SetColor(c);
	}

	protected void OnEnable()
	{
		AlphaFadeScript opposite = Opposite();
		if (opposite != null)
			opposite.enabled = false;
		holding = false;
		t = 0f;
		from = FadesIn ? GetColor().a : Mathf.Min(GetColor().a, maxAlpha);
		SetAlpha(from);
	}

	protected void Update()
	{
		if (holding)
		{
			// A colour written from elsewhere ends the hold, so a later enable restarts the fade.
			if (GetColor().a != 0f)
				enabled = false;
			return;
		}
		t += Time.deltaTime;
		if (t < duration)
		{
			SetAlpha(Mathf.Lerp(from, Target, t / duration));
			return;
		}
		SetAlpha(Target);
		if (FadesIn)
			enabled = false;
		else
			holding = true;
	}

	protected void OnDisable()
	{
		if (holding && !gameObject.activeInHierarchy)
		{
			holding = false;
			enabled = false;
			AlphaFadeScript opposite = Opposite();
			if (opposite != null)
				opposite.enabled = true;
		}
		holding = false;
	}

	/// <summary>
	/// Jumps to the end alpha at once and stops both fades.
	/// </summary>
	public void SetInmediate()
	{
		holding = false;
		enabled = false;
		AlphaFadeScript opposite = Opposite();
		if (opposite != null)
			opposite.enabled = false;
		SetAlpha(Target);
	}
}

/// <summary>
/// Fades the sprite's alpha up to maxAlpha over duration each time it is enabled.
/// </summary>
public class FadeInScript : AlphaFadeScript
{
	protected override bool FadesIn { get { return true; } }

	protected override AlphaFadeScript Opposite()
	{
		return GetComponent<FadeOutScript>();
	}
}
