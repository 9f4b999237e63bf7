/*
 * Plays a telekinesis attempt on the broken princess mask and, on the first attempt only, a
 * child-spirit dialogue. The mask's status is created as INICIO by RegisterStatus or Reset. It is
 * read after the spark, so the entry must exist by then. Both paths end by restoring navigation
 * and interaction and releasing the mask's doing and ready flags.
 */
using System.Collections;
using UnityEngine;

public class MascaraPrincesaRotaScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoEscenarioScript mascara;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("MascaraPrincesaRota"))
			Settings.sceneryObjects.Add("MascaraPrincesaRota", new ObjetoEstado("INICIO", true));
	}

	public void Reset()
	{
		RegisterStatus();
	}

	public void Interact()
	{
		StartCoroutine(InteractSub());
	}

	IEnumerator InteractSub()
	{
		Globals.SetIdleUp();
		yield return new WaitForSeconds(0.5f);

		// The telekinesis sound starts immediately and is faded out one second later, together
		// with the return to idle and a spark sound.
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Back");
		yield return new WaitForSeconds(1f);

		Globals.SetIdleUp();
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		SoundManager.PlayOneShot("event:/FX/Entorno/Chispazo");
		yield return new WaitForSeconds(1f);

		if ("INICIO".Equals(Settings.sceneryObjects["MascaraPrincesaRota"].Status))
		{
			// Moves to INICIADO so later attempts skip the dialogue.
			Settings.sceneryObjects["MascaraPrincesaRota"].SetStatus("INICIADO", true);

			// Uses the spirit held by the wanderer's script, not one placed in this scene.
			Globals.caminanteScript.sonadorNino.SetActive(true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(0.5f);

			Globals.caminanteAnimator.Play("Look/Down/Front");
			yield return new WaitForSeconds(0.5f);

			PersonajeScript script = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			// The dialogue text is chosen before Execute; the wait that follows lasts until the
			// dialogue interface closes.
			Settings.characters["SonadorNino"].textId = "text:/DSONCARR3";
			script.Execute();
			yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);

			yield return new WaitForSeconds(1f);
			Globals.caminanteScript.sonadorNino.SetActive(false);
		}

		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		mascara.doing = false;
		mascara.ready = true;
	}
}
