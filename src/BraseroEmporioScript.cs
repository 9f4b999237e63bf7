/*
 * Runs a scripted teleport from this scene to one of four brazier scenes, chosen by the current
 * time of day, and the matching arrival sequence. TeleportSub sits the wanderer down and hides it
 * behind a flame animation. It then silences sound, fades to black, swaps the active scenery and
 * hands off to the destination brazier's Arrival. ArrivalSub reverses the fade, restores the
 * scene's sound, shows the wanderer again, records the visit and unlocks input.
 */
using System.Collections;
using UnityEngine;

public class BraseroEmporioScript : MonoBehaviour
{
	public tk2dSpriteAnimator animLlama;
	public BraseroAlquimicoScript braseroJardines, braseroFronda, braseroObservatorio, braseroTundra;
	public Transform posicionJardines, posicionFronda, posicionObservatorio, posicionTundra;
	/// <summary>
	/// Scene-object state of this GameObject. TeleportSub sets its doing and ready flags once the
	/// scene swap is done, so Awake must have fetched it before Teleport runs.
	/// </summary>
	ObjetoEscenarioScript script;

	void Awake()
	{
		script = GetComponent<ObjetoEscenarioScript>();
	}

	public void Teleport()
	{
		StartCoroutine(TeleportSub());
	}

	IEnumerator TeleportSub()
	{
		// Raised for the whole transfer; ArrivalSub lowers it again in its final group of steps.
		Globals.teletransporteEscenario = true;

		Globals.SetIdle();
		yield return new WaitForSeconds(0.3f);

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
		Globals.caminanteAnimator.Play("Sitting");

		yield return new WaitForSeconds(1.5f);

		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica");
		animLlama.Play("Teleport");
		yield return new WaitForSeconds(0.5f);

		// Hidden half a second after the flame starts, so the sprite vanishes in the middle of the
		// animation.
		Globals.caminanteSprite.SetActive(false);

		yield return new WaitForSeconds(1f);

		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents();

		// The black filter fades in during the following 0.6 s wait, so the scene swap below
		// happens while the screen is dark.
		Globals.filtroNegro.SetActive(true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		// The scene being left is reset before Settings.scenery is overwritten, because its key is
		// no longer available after that.
		EscenariosScript.dictionary[Settings.scenery].Reset();

		// A branch runs only when a phase reads exactly 1.0. With a partial blend such as 0.5 dawn
		// and 0.5 day, no branch runs, and the wanderer's position and Settings.scenery stay as
		// they were. If more than one phase reads 1.0, the earlier check wins.
		if (TimeScript.GetAlpha("GameDawn") == 1.0f)
		{
			Globals.caminante.transform.position = Globals.Vector3To2D(posicionJardines.position);
			Settings.scenery = "Antano/Jardines/Exterior";
			// Init runs only after Settings.scenery holds the new key, and the brazier's Arrival
			// is called only after the new scene is initialised.
			EscenariosScript.dictionary[Settings.scenery].Init();
			braseroJardines.Arrival();
		}
		else if (TimeScript.GetAlpha("GameDay") == 1.0f)
		{
			Globals.caminante.transform.position = Globals.Vector3To2D(posicionFronda.position);
			Settings.scenery = "Forestal/Fronda/Exterior1";
			EscenariosScript.dictionary[Settings.scenery].Init();
			braseroFronda.Arrival();
		}
		else if (TimeScript.GetAlpha("GameDusk") == 1.0f)
		{
			Globals.caminante.transform.position = Globals.Vector3To2D(posicionObservatorio.position);
			Settings.scenery = "Rocosa/Observatorio/Exterior";
			EscenariosScript.dictionary[Settings.scenery].Init();
			braseroObservatorio.Arrival();
		}
		else if (TimeScript.GetAlpha("GameNight") == 1.0f)
		{
			Globals.caminante.transform.position = Globals.Vector3To2D(posicionTundra.position);
			Settings.scenery = "Nevada/Tundra/Exterior";
			EscenariosScript.dictionary[Settings.scenery].Init();
			braseroTundra.Arrival();
		}

		script.doing = false;
		script.ready = true;
	}

	public void Arrival(string transportId)
	{
		StartCoroutine(ArrivalSub(transportId));
	}

	IEnumerator ArrivalSub(string transportId)
	{
		// Undoes the fade from TeleportSub; the filter is deactivated only after the 0.6 s fade
		// ends.
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);

		Globals.filtroNegro.SetActive(false);

		// Restores sound for the scene now in Settings.scenery, after the StopAll calls in
		// TeleportSub silenced it.
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);

		yield return new WaitForSeconds(1f);

		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica");
		animLlama.Play("Teleport");
		yield return new WaitForSeconds(0.5f);

		Globals.caminanteSprite.SetActive(true);
		yield return new WaitForSeconds(2f);

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
		Globals.caminanteAnimator.Play("StandUp");
		yield return new WaitForSeconds(1f);

		// The first arrival with a given id stores it as ON and refreshes the map. Repeat arrivals
		// skip this but still report achievement progress with the same id.
		if (!Settings.sceneryObjects.ContainsKey(transportId))
		{
			Settings.sceneryObjects.Add(transportId, new ObjetoEstado("ON", true));
			Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
		}
		AchievementsManager.AddProgress("LOGRO_BRASEROS", transportId);
		Settings.autosave = true;

		// These three releases give control back only after the wanderer has stood up.
		Globals.teletransporteEscenario = false;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}
}
