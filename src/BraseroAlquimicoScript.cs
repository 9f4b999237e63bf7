/*
 * Runs a brazier that lights and offers "usar" while memento mori is on and its period alpha is
 * exactly 1, except in demo builds. Using it sits the walker down and fades to black. It then
 * resets the current scenery, moves the walker, switches to "Carromato/Exterior" and hands the
 * transport id to destinoScript.Arrival. Update also triggers a one-time spirit dialogue when the
 * walker comes within 0.5 units of a point just below the brazier, guarded by a saved status.
 * Arrival reverses the fade and restores sound. It records the transport id and finally clears
 * teletransporteEscenario.
 */
using System.Collections;
using UnityEngine;

public class BraseroAlquimicoScript : MonoBehaviour, IObjetoDinamico
{
	public string periodo;

	public string transportId;

	public GameObject llama;

	public tk2dSpriteAnimator animLlama;

	public BraseroEmporioScript destinoScript;

	public Transform posicionDestino;

	private ObjetoEscenarioScript objetoEscenario;

	private Vector2 pos;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("BraseroAlquimico"))
		{
			// The first-dialogue status starts at "INICIO" and is created with the ignore flag
			// true.
			Settings.sceneryObjects.Add("BraseroAlquimico", new ObjetoEstado("INICIO", newIgnoreMementoMori: true));
		}
	}

	public void Reset()
	{
		RegisterStatus();
	}

	private void Awake()
	{
		// The trigger point sits 0.15 units below the brazier. It is cached in Awake with the
		// child scene object, found even when inactive, because Update uses both every frame.
		pos = base.transform.position;
		pos.y -= 0.15f;
		objetoEscenario = GetComponentInChildren<ObjetoEscenarioScript>(includeInactive: true);
	}

	private void Update()
	{
		// The flame is switched only when its state differs from the wanted one, so AddAction and
		// RemoveAction run once per change rather than every frame.
		if (!AppInit._buildDemo && Settings.mementoMori && TimeScript.GetAlpha(periodo) == 1f)
		{
			if (!llama.activeSelf)
			{
				llama.SetActive(value: true);
				objetoEscenario.AddAction("usar");
			}
		}
		else if (llama.activeSelf)
		{
			llama.SetActive(value: false);
			objetoEscenario.RemoveAction("usar");
		}
		// The status is set to "INICIADO" and autosaved before the coroutine starts, so the check
		// fails on the next frame and the dialogue starts once. The check is skipped during a
		// teleport.
		if (!Globals.teletransporteEscenario && "INICIO".Equals(Settings.sceneryObjects["BraseroAlquimico"].Status) && Vector2.Distance(Globals.caminante.transform.position, pos) < 0.5f)
		{
			Settings.sceneryObjects["BraseroAlquimico"].SetStatus("INICIADO", newStatus: true, autosave: true);
			StartCoroutine(TalkAtFirst());
		}
	}

	private IEnumerator TalkAtFirst()
	{
		// abortAction is raised and one frame is awaited before navigation and interaction are
		// locked; abortAction is lowered only at the very end.
		Globals.abortAction = true;
		yield return new WaitForEndOfFrame();
		NavegacionScript.navigation = false;
		NavegacionScript.maxDistance = 0f;
		NavegacionScript.gotoObject = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.SetIdle();
		Globals.interfazIdentificacion.SetActive(value: false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		// If the top bar is open and not already closing, it is hidden and given 0.6 s first.
		if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
		{
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds(0.6f);
		}
		Globals.zoomScript.Zoom(1f, 0.4f);
		yield return new WaitWhile(() => Globals.zoomScript.IsActive());
		Globals.caminanteScript.sonadorNino.SetActive(value: true);
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
		Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.5f);
		// The look-down animation is skipped in the astral plane.
		if (!CaminanteObjetosScript.planoAstral)
		{
			Globals.caminanteAnimator.Play("Look/Down/Front");
		}
		yield return new WaitForSeconds(0.5f);
		PersonajeScript component = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
		Settings.characters["SonadorNino"].textId = "text:/DSONNANY13";
		component.Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
		yield return new WaitForSeconds(1f);
		Globals.caminanteScript.sonadorNino.SetActive(value: false);
		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		Globals.abortAction = false;
	}

	public void Teleport()
	{
		StartCoroutine(TeleportSub());
	}

	private IEnumerator TeleportSub()
	{
		// Set first; this also blocks the first-dialogue check in Update during the trip.
		Globals.teletransporteEscenario = true;
		Globals.SetIdle();
		yield return new WaitForSeconds(0.3f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
		Globals.caminanteAnimator.Play("Sitting");
		yield return new WaitForSeconds(1.5f);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica");
		animLlama.Play("Teleport");
		yield return new WaitForSeconds(0.5f);
		Globals.caminanteSprite.SetActive(value: false);
		yield return new WaitForSeconds(1f);
		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents();
		Globals.filtroNegro.SetActive(value: true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		// The order matters: the scenery being left is reset while Settings.scenery still names
		// it. Only then are the position and scenery changed and the new one initialised.
		EscenariosScript.dictionary[Settings.scenery].Reset();
		Globals.caminante.transform.position = Globals.Vector3To2D(posicionDestino.position);
		Settings.scenery = "Carromato/Exterior";
		EscenariosScript.dictionary[Settings.scenery].Init();
		destinoScript.Arrival(transportId);
		// The object is released here, but teletransporteEscenario stays set.
		objetoEscenario.doing = false;
		objetoEscenario.ready = true;
	}

	public void Arrival()
	{
		StartCoroutine(ArrivalSub());
	}

	private IEnumerator ArrivalSub()
	{
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(value: false);
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
		yield return new WaitForSeconds(1f);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica");
		animLlama.Play("Teleport");
		yield return new WaitForSeconds(0.5f);
		Globals.caminanteSprite.SetActive(value: true);
		yield return new WaitForSeconds(2f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
		Globals.caminanteAnimator.Play("StandUp");
		yield return new WaitForSeconds(1f);
		// The transport id is registered as "ON" only on the first arrival, which is also the only
		// time the map is updated.
		if (!Settings.sceneryObjects.ContainsKey(transportId))
		{
			Settings.sceneryObjects.Add(transportId, new ObjetoEstado("ON", newIgnoreMementoMori: true));
			Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
		}
		Settings.autosave = true;
		Globals.teletransporteEscenario = false;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}
}
