using UnityEngine;

/// <summary>
/// FadeInScript for the alpha of a Unity TextMesh or, when there is none, a tk2dTextMesh.
/// </summary>
public class FadeInTextScript : AlphaFadeScript
{
	protected override bool FadesIn { get { return true; } }

	protected override AlphaFadeScript Opposite()
	{
		return GetComponent<FadeOutTextScript>();
	}

	protected override Color GetColor()
	{
		return GetTextColor(gameObject);
	}

	protected override void SetColor(Color color)
	{
		SetTextColor(gameObject, color);
	}

	public static Color GetTextColor(GameObject obj)
	{
		TextMesh text = obj.GetComponent<TextMesh>();
		return text != null ? text.color : obj.GetComponent<tk2dTextMesh>().color;
	}

	public static void SetTextColor(GameObject obj, Color color)
	{
		TextMesh text = obj.GetComponent<TextMesh>();
		if (text != null)
			text.color = color;
		else
			obj.GetComponent<tk2dTextMesh>().color = color;
	}
}
