/*
 * Cross-fades the bazaar stalls between day and night sprite sets and toggles the night shadows,
 * checked every frame outside scenery transitions.
 */
using UnityEngine;

public class PuestosBazarScript : MonoBehaviour
{
	public tk2dSprite[] spritesDia;

	public tk2dSprite[] spritesNoche;

	public MeshRenderer sombrasNoche;

	private void Update()
	{
		if (Globals.transicionEscenario)
		{
			return;
		}
		// Only an exact DayObject alpha of 1 counts as day; any partial value, for example 0.5
		// during a blend, selects the night set.
		if (TimeScript.GetAlpha("DayObject") == 1f)
		{
			tk2dSprite[] array = spritesDia;
			foreach (tk2dSprite tk2dSprite in array)
			{
				// A fade is enabled only on sprites not yet at their target alpha, so sprites that
				// have finished fading are left alone.
				if (tk2dSprite.color.a < 1f)
				{
					tk2dSprite.GetComponent<FadeInScript>().enabled = true;
				}
			}
			array = spritesNoche;
			foreach (tk2dSprite tk2dSprite2 in array)
			{
				if (tk2dSprite2.color.a > 0f)
				{
					tk2dSprite2.GetComponent<FadeOutScript>().enabled = true;
				}
			}
			sombrasNoche.enabled = false;
			return;
		}
		tk2dSprite[] array2 = spritesDia;
		foreach (tk2dSprite tk2dSprite3 in array2)
		{
			if (tk2dSprite3.color.a > 0f)
			{
				tk2dSprite3.GetComponent<FadeOutScript>().enabled = true;
			}
		}
		array2 = spritesNoche;
		foreach (tk2dSprite tk2dSprite4 in array2)
		{
			if (tk2dSprite4.color.a < 1f)
			{
				tk2dSprite4.GetComponent<FadeInScript>().enabled = true;
			}
		}
		sombrasNoche.enabled = true;
	}
}
