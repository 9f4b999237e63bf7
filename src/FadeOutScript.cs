using UnityEngine;

/// <summary>
/// Fades the sprite's alpha from its current value (capped at maxAlpha) down to 0 over duration
/// each time it is enabled. See AlphaFadeScript for how it hands over to the FadeInScript.
/// </summary>
public class FadeOutScript : AlphaFadeScript
{
	protected override bool FadesIn { get { return false; } }

	protected override AlphaFadeScript Opposite()
	{
		return GetComponent<FadeInScript>();
	}
}
