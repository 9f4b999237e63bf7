/*
 * Drives the alchemical sphere: the first interaction summons a child spirit for a dialogue, and
 * every later one kills the wanderer. Interact chooses the branch from the sphere's saved status,
 * which RegisterStatus (also called from Reset) creates as INICIO. Interact indexes that entry
 * directly, so it must already exist. Both coroutines finish by setting the sphere's doing and
 * ready flags.
 */
using System.Collections;
using UnityEngine;

public class EsferaAlquimicaScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoEscenarioScript esfera;
	public GameObject sonadorNino;
	public Transform posicionSonadorNino;
	public GameObject espiritus;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("EsferaAlquimica"))
			Settings.sceneryObjects.Add("EsferaAlquimica", new ObjetoEstado("INICIO", true));
	}

	public void Reset()
	{
		RegisterStatus();
	}

	public void Interact()
	{
		if ("INICIO".Equals(Settings.sceneryObjects["EsferaAlquimica"].Status))
		{
			// Status moves to INICIADO before the dialogue starts, so the advice is shown only
			// while the saved status is INICIO.
			Settings.sceneryObjects["EsferaAlquimica"].SetStatus("INICIADO", true);
			StartCoroutine(DreamerAdvice());
			return;
		}

		StartCoroutine(InteractSub());
	}

	IEnumerator DreamerAdvice()
	{
		Globals.SetIdleLeft();
		yield return new WaitForSeconds(0.3f);

		sonadorNino.transform.position = posicionSonadorNino.position;
		sonadorNino.SetActive(true);
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
		sonadorNino.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(1f);

		PersonajeScript script = sonadorNino.GetComponent<PersonajeScript>();
		// The character's text id is set before Execute so that the dialogue opens on this entry.
		Settings.characters["SonadorNino"].textId = "text:/DSONCARR1";
		script.Execute();
		// Blocks until the dialogue interface is no longer active.
		yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

		sonadorNino.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);

		yield return new WaitForSeconds(1f);
		sonadorNino.SetActive(false);

		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		esfera.doing = false;
		esfera.ready = true;
	}

	IEnumerator InteractSub()
	{
		Globals.SetIdleLeft();
		yield return new WaitForSeconds(0.3f);

		Globals.caminanteAnimator.Play("Interact");
		yield return new WaitForSeconds(1f);

		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", espiritus.transform.position, espiritus.GetComponent<SoundEvent3D>().soundOffsetY, true);
		espiritus.SetActive(true);
		espiritus.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		Globals.FlipWanderer(false);

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito");
		Globals.caminanteAnimator.Play("Death/Corruption");
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteCorrupcion");
		yield return new WaitForSeconds(1f);

		// The death is counted in profile progress, and the store is saved before the menu opens.
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteEsferaAlquimica");
		Settings.SaveGameStore();

		Globals.punteroScript.SetPuntero("Puntero");
		// The wanderer's interface component is disabled and the sphere's flags are released
		// before the death menu opens. The spirits are then hidden immediately rather than faded.
		Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
		esfera.doing = false;
		esfera.ready = true;

		espiritus.GetComponent<FadeOutScript>().SetInmediate();
		espiritus.SetActive(false);

		SoundManager.ModeMenu(true);
		Globals.menu.SetActive(true);
		// The death menu is shown with this text id after the sound manager has been switched into
		// menu mode.
		Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
	}
}
