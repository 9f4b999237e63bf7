using UnityEngine;

/// <summary>
/// FadeOutScript for the alpha of a Unity TextMesh or, when there is none, a tk2dTextMesh.
/// </summary>
public class FadeOutTextScript : AlphaFadeScript
{
	protected override bool FadesIn { get { return false; } }

	protected override AlphaFadeScript Opposite()
	{
		return GetComponent<FadeInTextScript>();
	}

	protected override Color GetColor()
	{
		return FadeInTextScript.GetTextColor(gameObject);
	}

	protected override void SetColor(Color color)
	{
		FadeInTextScript.SetTextColor(gameObject, color);
	}
}
