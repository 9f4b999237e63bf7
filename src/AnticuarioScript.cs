/*
 * Opens and closes a pair of door sprites from the time-of-day blend, and plays a refusal when the
 * walker interacts while they are shut. Update reads TimeScript alphas each frame outside scenery
 * transitions: a full day or dusk alpha opens the doors, a full dawn or night alpha closes them.
 * Interact runs a coroutine that, at dawn or night, plays the refusal before handing control back.
 */
using System.Collections;
using UnityEngine;

public class AnticuarioScript : MonoBehaviour
{
	public ObjetoScript anticuario;

	public tk2dSprite puertasAbiertas;

	public tk2dSprite puertasCerradas;

	public BoxCollider2D pathCollider;

	private bool opened;

	private void Update()
	{
		if (Globals.transicionEscenario)
		{
			return;
		}
		// The opened flag makes each transition fire once; without it the fades and the sound
		// would restart every frame while the alpha stays at 1. Only an exact alpha of 1 counts,
		// so during a blend neither branch runs and the doors keep their state.
		if (!opened && (TimeScript.GetAlpha("GameDay") == 1f || TimeScript.GetAlpha("GameDusk") == 1f))
		{
			opened = true;
			// With the collider disabled, the doorway path can be walked while the doors are open.
			pathCollider.enabled = false;
			puertasAbiertas.GetComponent<MeshRenderer>().enabled = true;
			puertasAbiertas.GetComponent<FadeInScript>().enabled = true;
			puertasCerradas.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaAbrir");
		}
		else if (opened && (TimeScript.GetAlpha("GameDawn") == 1f || TimeScript.GetAlpha("GameNight") == 1f))
		{
			opened = false;
			pathCollider.enabled = true;
			puertasAbiertas.GetComponent<FadeOutScript>().enabled = true;
			puertasCerradas.GetComponent<MeshRenderer>().enabled = true;
			puertasCerradas.GetComponent<FadeInScript>().enabled = true;
			SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaCerrar");
		}
		// Once a fade-out reaches zero alpha, that sprite's renderer is turned off; the next
		// transition turns it back on before its fade-in.
		if (opened && puertasCerradas.GetComponent<tk2dSprite>().color.a == 0f)
		{
			puertasCerradas.GetComponent<MeshRenderer>().enabled = false;
		}
		else if (!opened && puertasAbiertas.GetComponent<tk2dSprite>().color.a == 0f)
		{
			puertasAbiertas.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	public void Interact()
	{
		StartCoroutine(InteractSub());
	}

	private IEnumerator InteractSub()
	{
		// At any other time the coroutine goes straight to releasing the object, interaction and
		// navigation.
		if (TimeScript.GetAlpha("GameDawn") == 1f || TimeScript.GetAlpha("GameNight") == 1f)
		{
			Globals.SetIdleUp();
			yield return new WaitForSeconds(0.5f);
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
			Globals.caminanteAnimator.Play("SadHeadFront");
			yield return new WaitForSeconds(0.6f);
		}
		anticuario.objetoEscenarioScript.doing = false;
		anticuario.objetoEscenarioScript.ready = true;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}
}
