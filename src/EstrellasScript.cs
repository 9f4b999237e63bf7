using UnityEngine;

/// <summary>
/// Fades the menu starfield (its sprite and child sprites) in or out over duration. It does not
/// move the starfield; MenuScript scrolls it.
/// </summary>
public class EstrellasScript : MonoBehaviour
{
	public float duration = 0.8f;

	private SpriteWrapper[] sprites;
	// Alpha being faded to, or -1 while idle.
	private float target = -1f;

	public void FadeInStars()
	{
		target = 1f;
	}

	public void FadeOutStars()
	{
		target = 0f;
	}

	void Update()
	{
		if (target < 0f)
			return;
		if (sprites == null)
		{
			Transform[] nodes = GetComponentsInChildren<Transform>();
			sprites = new SpriteWrapper[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				sprites[i] = new SpriteWrapper(nodes[i].gameObject);
		}
		bool done = true;
		foreach (SpriteWrapper sprite in sprites)
		{
			if (!sprite.IsSprite())
				continue;
			Color c = sprite.GetColor();
			c.a = duration > 0f ? Mathf.MoveTowards(c.a, target, Time.deltaTime / duration) : target;
			sprite.SetColor(c);
			done &= c.a == target;
		}
		if (done)
			target = -1f;
	}
}
