/*
 * Runs a scripted scene near the end of the game's time limit. A character walks in, ends the
 * player's astral-plane or invisible state with a seal if either is active, speaks, and sends the
 * player out through a door. Update starts the Expulsar coroutine once free play is possible and
 * the clock is within 30 game seconds of the end hour. Expulsar locks out the player through the
 * shared navigation and interface statics. It then moves player and character with auto-navigation
 * and the movement component, waiting on dialogue, camera moves and the player-object routines
 * before each next step.
 */
using System.Collections;
using UnityEngine;

public class BuhoneroOcasoScript : MonoBehaviour
{
	public Transform posicionInicial;
	public Transform posicionFinal;
	public Transform posicionCentro;
	public PuertaCarromatoScript puerta;
	public GameObject selloAlquimico;

	private ObjetoScript buhonero;
	private tk2dSpriteAnimator buhoneroAnim;
	/// <summary>
	/// Set when the scene starts and never cleared here, so each instance plays the scene at most
	/// once.
	/// </summary>
	private bool doing;
	private SoundManager.SoundEvent sonidoPoderBuhonero;

	private void Awake()
	{
		buhonero = GetComponent<ObjetoScript>();
		buhoneroAnim = buhonero.objetoEscenario.GetComponentInChildren<tk2dSpriteAnimator>();
		doing = false;
		// The power sound is placed in 3D at the final position with the character's depth offset,
		// once, so the later StartEvent needs no positioning.
		sonidoPoderBuhonero = new SoundManager.SoundEvent("Antano/Palacio/HabitacionOcaso", "event:/FX/Personajes/Buhonero/BuhoneroPoder_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
		SoundManager.Set3DAttributes(sonidoPoderBuhonero, posicionFinal.position, buhonero.objetoEscenario.GetComponent<ProfundidadPersonajeScript>().offset);
	}

	private void Update()
	{
		// Example: if finJuego converts to 3600 game seconds, the scene can start from 3570
		// onward, but only while navigation is on and interaction is unlocked.
		if (!InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation && !doing && Settings.seconds >= TimeScript.HourToGameSeconds(TimeScript.finJuego) - 30f)
		{
			doing = true;
			StartCoroutine(Expulsar());
		}
	}

	private IEnumerator Expulsar()
	{
		// abortAction is raised and one frame passes before navigation and interaction are locked;
		// it stays raised until the very end of the scene.
		Globals.abortAction = true;
		yield return new WaitForEndOfFrame();
		NavegacionScript.navigation = false;
		NavegacionScript.maxDistance = 0f;
		NavegacionScript.gotoObject = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.SetIdle();
		Globals.interfazIdentificacion.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		// If the top options bar is open and not already closing, it is hidden and given 0.6 s
		// before the door sound.
		if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
		{
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds(0.6f);
		}
		SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaAbrir", true);
		yield return new WaitForSeconds(0.5f);
		// The player is walked to the centre point, and clearing autoNavigation is taken as
		// arrival.
		NavegacionScript.objectPos = posicionCentro.position;
		NavegacionScript.gotoObject = true;
		NavegacionScript.autoNavigation = true;
		yield return new WaitWhile(() => NavegacionScript.autoNavigation);
		Globals.SetIdleAuto(posicionInicial);
		buhonero.transform.position = posicionInicial.position;
		// The character is placed at the start point and faded out immediately, then made visible
		// and faded in while its movement component walks it. The wait ends when that component is
		// disabled.
		buhonero.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
		buhonero.SetVisibleOnScenery(true);
		PersonajeMovimientoScript movimiento = buhonero.GetComponent<PersonajeMovimientoScript>();
		movimiento.Reset();
		movimiento.enabled = true;
		buhonero.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitWhile(() => movimiento.enabled);
		buhoneroAnim.Play("BuhoneroQuieto");
		Globals.SetIdleAuto(buhonero.objetoEscenario.transform);
		// The seal sequence runs only in the astral plane or while invisible; otherwise the scene
		// goes straight to the closing dialogue.
		if (CaminanteObjetosScript.planoAstral || CaminanteObjetosScript.invisible)
		{
			buhoneroAnim.Play("BuhoneroHablar");
			Settings.characters["BuhoneroOcaso"].textId = "text:/DBUHCARR5";
			buhonero.GetComponent<PersonajeScript>().Execute();
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			buhoneroAnim.Play("BuhoneroQuieto");
			yield return new WaitForSeconds(0.3f);
			SoundManager.StartEvent(sonidoPoderBuhonero, SoundManager.SoundEvent.MODE.IMMEDIATE);
			buhoneroAnim.Play("BuhoneroPoder");
			yield return new WaitForSeconds(1f);
			Globals.moveCamScript.Move(new Vector2(0f, 2.4f), 1f);
			// Each camera move is waited on through IsActive, so the seal appears only after the
			// first move ends.
			yield return new WaitWhile(Globals.moveCamScript.IsActive);
			selloAlquimico.SetActive(true);
			selloAlquimico.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(1f);
			SoundManager.StopEvent(sonidoPoderBuhonero, SoundManager.SoundEvent.MODE.FADE);
			buhoneroAnim.Play("BuhoneroQuieto");
			Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1f);
			yield return new WaitWhile(Globals.moveCamScript.IsActive);
			// The astral plane is checked first, so if both flags are set only that state is left.
			// ready is cleared before starting the routine so the wait cannot pass on a stale
			// true.
			if (CaminanteObjetosScript.planoAstral)
			{
				CaminanteObjetosScript.ready = false;
				StartCoroutine(Globals.caminanteScript.caminanteObjetos.AbandonarPlanoAstral(false));
				yield return new WaitUntil(() => CaminanteObjetosScript.ready);
				Globals.SetIdleAuto(buhonero.objetoEscenario.transform);
			}
			else if (CaminanteObjetosScript.invisible)
			{
				CaminanteObjetosScript.ready = false;
				StartCoroutine(Globals.caminanteScript.caminanteObjetos.QuitarCapaEterea(false));
				yield return new WaitUntil(() => CaminanteObjetosScript.ready);
				Globals.SetIdleAuto(buhonero.objetoEscenario.transform);
			}
		}
		buhoneroAnim.Play("BuhoneroHablar");
		Settings.characters["BuhoneroOcaso"].textId = "text:/DBUHCARR4";
		buhonero.GetComponent<PersonajeScript>().Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		buhoneroAnim.Play("BuhoneroQuieto");
		// After the closing line the player walks back to the start point and exits through the
		// door; abortAction is cleared last.
		NavegacionScript.objectPos = posicionInicial.position;
		NavegacionScript.gotoObject = true;
		NavegacionScript.autoNavigation = true;
		yield return new WaitWhile(() => NavegacionScript.autoNavigation);
		Globals.SetIdle();
		puerta.Salir(true);
		Globals.abortAction = false;
	}
}
