/*
 * Keeps the light butterfly just above the caminante and turns off the caminante's night filter
 * while enabled. It also mirrors the sprite to match the caminante's walking clip.
 */
using UnityEngine;

public class MariposaLuzScript : MonoBehaviour
{
	public tk2dSprite sprite;
	public ObjetoReboteHorizontal scriptRebote;

	private Vector3 flipped = new Vector3(-1, 1, 1);

	void OnEnable()
	{
    		Globals.caminanteScript.caminanteFiltroNoche.SetActive(false);
	}

	void OnDisable()
	{
		// A destroyed filter compares equal to null in Unity, so restoring it is skipped in that
		// case.
		if (Globals.caminanteScript.caminanteFiltroNoche != null) 
		{
			Globals.caminanteScript.caminanteFiltroNoche.SetActive(true);
		}
	}
	
	private void Update()
	{
		if (!Globals.teletransporteEscenario)
		{
			transform.position = Globals.caminante.transform.position + Vector3.up * 0.62f;
		}

		if (Globals.caminanteAnimator.CurrentClip.name.Equals("Walking/Left") ||
			Globals.caminanteAnimator.CurrentClip.name.Equals("Astral/Left"))
		{
			sprite.scale = Vector3.one;
		}
		else if (scriptRebote.right || Globals.caminanteAnimator.CurrentClip.name.Equals("Walking/Right") ||
			Globals.caminanteAnimator.CurrentClip.name.Equals("Astral/Right"))
		{
			sprite.scale = flipped;
		}
		else
		{
			// When no walking clip decides the facing, the sprite copies the caminante sprite's
			// scale.
			sprite.scale = Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().scale;
		}
	}

}
