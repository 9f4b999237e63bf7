/*
 * Handles the up arrow that moves the essence panel to its previous page. The hover hint and the
 * click only act while Globals.essencePage is above 0. A click lowers the page, refreshes the
 * parent inventory and briefly plays the Up clip on the parent animator. After 0.1 s it restores
 * the clip and frame that were showing.
 */
using System.Collections;
using UnityEngine;

public class InventarioEsenciasUpScript : MonoBehaviour
{
	private tk2dSpriteAnimator anim;

	void Start()
	{
		anim = GetComponentInParent<tk2dSpriteAnimator>();
	}

	void OnMouseOver()
	{
		if (Globals.essencePage > 0)
		{
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_ANTERIOR")[0,0];
		}
		else
		{
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		}
	}

	void OnMouseExit()
	{
		if (Globals.essencePage > 0)
		{
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		}
	}

	void OnMouseUpAsButton()
	{
		if (Globals.essencePage > 0)
		{
			StartCoroutine(Up());
		}
	}

	private IEnumerator Up()
	{
		// The current clip and frame are saved so the panel's animation can resume exactly where
		// it was after the short Up clip.
		tk2dSpriteAnimationClip clip = anim.CurrentClip;
		int frame = anim.CurrentFrame;
		anim.Play("InventarioEsencias/Up");
		Globals.essencePage--;
		GetComponentInParent<InventarioEsenciasScript>().Refresh();
		yield return new WaitForSeconds(0.1f);
		anim.PlayFromFrame(clip, frame);
	}
}
