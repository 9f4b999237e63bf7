/*
 * Teleports the walker through a quantum tunnel: Usar fades it out and moves it to another
 * scenery, and Llegada fades it back in at the destination. The target comes from the shared
 * "TunelCuanticoRegistro" status, written as scenery#x#y. Globals.teletransporteEscenario is set
 * at the start of Usar and cleared only at the end of Llegada, which also restores autosave,
 * interaction and navigation. The first arrival records a map entry, and arriving at
 * Gnodromo/Exterior while the dreamer dialogue is still at INICIO plays it once.
 */
using System.Collections;
using UnityEngine;

public class TunelCuanticoGnodromoScript: MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
	public ObjetoScript tunel;
	public ObjetoEscenarioScript tunelScript;
	public GameObject campo;

	/// <summary>
	/// Adds each of the three entries only if it is missing, so repeated calls keep saved statuses;
	/// the dialogue entry starts at INICIO.
	/// </summary>
	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey(tunel.objectName))
		{
			Settings.sceneryObjects.Add(tunel.objectName, new ObjetoEstado("", tunel.ignoreMementoMori));
		}

		if (!Settings.sceneryObjects.ContainsKey("DialogoSonadorGnodromo"))
		{
			Settings.sceneryObjects.Add("DialogoSonadorGnodromo", new ObjetoEstado("INICIO", true));
		}

		if (!Settings.sceneryObjects.ContainsKey("TunelCuanticoRegistro"))
		{
			Settings.sceneryObjects.Add("TunelCuanticoRegistro", new ObjetoEstado("", false));
		}
	}

	public void Reset()
	{
		RegisterStatus();
	}

	public void Usar()
	{
		StartCoroutine(UsarSub());
	}

	/// <summary>
	/// The fade-out waits 0.5 + 1.0 + 1.5 + 1.1 + 0.6 = 4.7 s before the scenery switch.
	/// </summary>
	private IEnumerator UsarSub()
	{
		Globals.teletransporteEscenario = true;
		Globals.SetIdle();
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador", true);
		campo.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(1.0f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportOut", true);
		Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(1.5f);
		campo.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(1.1f);
		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents();
		Globals.filtroNegro.SetActive(true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		// The status must hold at least three '#'-separated parts. For example,
		// "Gnodromo/Exterior#1.5#-2" gives scenery Gnodromo/Exterior and position (1.5, -2). With
		// the empty status set at registration, destination[1] is out of range.
		var destination = Settings.sceneryObjects["TunelCuanticoRegistro"].Status.Split('#');
		// The current scenery is reset before Settings.scenery is overwritten, because the lookup
		// uses it; the new scenery is initialized only after the walker has moved.
		EscenariosScript.dictionary[Settings.scenery].Reset();
		Settings.scenery = destination[0];
		Globals.caminante.transform.position = new Vector3(float.Parse(destination[1]), float.Parse(destination[2]));
		EscenariosScript.dictionary[Settings.scenery].Init();
		Globals.caminanteScript.caminanteObjetos.RegresoTunelCuantico();
		tunelScript.doing = false;
		tunelScript.ready = true;
	}

	public void Llegada()
	{
		StartCoroutine(LlegadaSub());
	}

	/// <summary>
	/// Reads Settings.scenery, so it restores ambient sound and music for whatever scenery Usar
	/// switched to.
	/// </summary>
	private IEnumerator LlegadaSub()
	{
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(false);
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
		yield return new WaitForSeconds(1.0f);
		SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador", true);
		campo.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(1.0f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn", true);
		Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(1.5f);
		campo.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(1.1f);

		// The map entry is added only on the first arrival, and the map is refreshed just then.
		if (!Settings.sceneryObjects.ContainsKey("TransporteTunelCuantico"))
		{
			Settings.sceneryObjects.Add("TransporteTunelCuantico", new ObjetoEstado("ON", true));
			Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
		}

		if ("INICIO".Equals(Settings.sceneryObjects["DialogoSonadorGnodromo"].Status) && Settings.scenery.Equals("Gnodromo/Exterior"))
		{
			// The status moves to INICIADO before the dialogue plays, so it runs only once.
			Settings.sceneryObjects["DialogoSonadorGnodromo"].SetStatus("INICIADO", true, true);
			Globals.caminanteScript.sonadorNino.SetActive(true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(1.0f);
			PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			Settings.characters["SonadorNino"].textId = "text:/DSONNGNO1";
			personajeScript.Execute();
			// Waits until the dialogue interface closes before the spirit fades out.
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			yield return new WaitForSeconds(1.0f);
			Globals.caminanteScript.sonadorNino.SetActive(false);
		}

		// Releases the flags held since Usar began.
		Settings.autosave = true;
		Globals.teletransporteEscenario = false;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

	public bool IsEssenceActive()
	{
		// Returns true only for status ACTIVADO; the empty status set at registration yields
		// false.
		return "ACTIVADO".Equals(Settings.sceneryObjects[tunel.objectName].Status);
	}
}
