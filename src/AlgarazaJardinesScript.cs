using UnityEngine;

/* *************************************************************** *
 *  Script para controlar el estado interactivo de Algaraza
 *  y la representación de entrar y salir de Los Jardines.
 * *************************************************************** */
public class AlgarazaJardinesScript : MonoBehaviour {

	/// <summary>
	/// Algaraza appears only at her listed periods and stays away while any of her traps is active.
	/// </summary>
	public ObjetoScript algaraza;
	public string[] periodos;
	public PersonajeMovimientoScript movimiento;
	public PersonajeScript dialogo;
	public tk2dSprite sprite;
	public tk2dSpriteAnimator anim;

	readonly string[] trampas = new string[] { "TrampaAlgarazaJardines", "TrampaAlgarazaCupula", "TrampaAlgarazaMirador" };
	readonly string[] dialogo1 = new string[] { "text:/DALGANY1A", "text:/DALGANY1B", "text:/DALGANY1C", "text:/DALGANY1D" };
	int contDial;
	PersonajeNavegacionScript nav;
	SoundEventEmitter sound;

	void Awake () {
		nav = GetComponent<PersonajeNavegacionScript>();
		sound = GetComponent<SoundEventEmitter>();
	}

	void OnEnable() {		
		if(AlgarazaPresente()) {
			SetAlgarazaLibre();
		} else {
			SetAlgarazaAusente();
		}
	}

	// manager
	void Update () {
		// The emitter plays only while the navigation component is off.
		sound.enabled = !nav.enabled;
		// Nothing changes during a scene transition or while she is busy, so a fade is never cut
		// off halfway.
		if(Globals.transicionEscenario || algaraza.objetoEscenarioScript.doing) { return; }

		// The visibility flags switch on the first frame, so each fade coroutine starts only once
		// per change.
		if(AlgarazaPresente() && !algaraza.IsVisibleOnScenery()) {
			StartCoroutine(AlgarazaAparece());
		} else if(!AlgarazaPresente() && algaraza.IsInteractiveAndVisibleOnScenery()) {
			StartCoroutine(AlgarazaDesaparece());
		}
	}

    // esta algaraza aparece por un periodo del dia, salvo que alguna de sus trampas esté activada
    bool AlgarazaPresente() {
		// tiene que estar quieta en un sitio por culpa de la ley de la debilidad
		foreach(string trampa in trampas) {
			// Every trap name must already be in sceneryObjects or the lookup throws.
			if(Settings.sceneryObjects[trampa].Status.Equals("ACTIVADA")) {
				return false;
			}
		}
		foreach(string periodo in periodos) {
			// Only a period at full alpha counts, so she is absent during blends between periods.
			if(TimeScript.GetAlpha(periodo) == 1) {
				return true;
			}
		}
		return false;
	}

	void SetAlgarazaAusente() {
		// ajustamos algaraza en la posición de reposo y a la espera de la hora
		algaraza.SetInteractiveAndVisibleOnScenery(false);
		algaraza.GetComponent<PersonajeMovimientoScript>().Stop ();
		algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
		algaraza.transform.position = algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
		anim.Play("AlgarazaEsperaR");
	}

	void SetAlgarazaLibre() {
		// ponemos algaraza disponible
		anim.Play("AlgarazaEsperaR");
		algaraza.transform.position = algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
		algaraza.GetComponent<PersonajeMovimientoScript>().Reset ();
		algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
		algaraza.SetInteractiveAndVisibleOnScenery(true);
	}

	// animaciones de presencia
	// aparece con un fundido de entrada
	System.Collections.IEnumerator AlgarazaAparece() {
		anim.Play ("AlgarazaEsperaR");
		algaraza.transform.position = algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
		algaraza.GetComponent<PersonajeMovimientoScript>().Reset ();
		algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
		// Visible first and interactive only after the 0.6 second fade, so she cannot be clicked
		// mid-fade.
		algaraza.SetVisibleOnScenery(true);
		algaraza.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(.6f);
		algaraza.SetInteractiveOnScenery(true);
	}

	// desaparece con un fundido de salida
	System.Collections.IEnumerator AlgarazaDesaparece() {
		// Not interactive from the start of the fade out.
		algaraza.SetInteractiveOnScenery(false);
		algaraza.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(.6f);
		algaraza.SetVisibleOnScenery(false);
		algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
		algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
		algaraza.transform.position = algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
		anim.Play("AlgarazaEsperaR");
	}

	// ponemos su textId con la siguiente frase de su diálogo
	public void Talk() {
		Settings.characters["Algaraza"].textId = dialogo1[contDial];
		// With four lines the index returns to 0 after the fourth talk.
		contDial = (contDial + 1) % dialogo1.Length;
		StartCoroutine(TalkSub());
	}

	System.Collections.IEnumerator TalkSub() {
		float rotX = algaraza.transform.position.x - Globals.caminante.transform.position.x;
		sprite.scale = Vector3.one;
		movimiento.enabled = false;
		// The sprite is flipped when she stands right of the player, so she faces them.
		if(rotX > 0) {
			sprite.scale = new Vector3(-1, 1, 1);
		}
		anim.Play("AlgarazaEsperaR");
		Globals.SetIdleAuto(algaraza.objetoEscenario.transform);
		dialogo.Execute();
		yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });
		sprite.scale = Vector3.one;
		movimiento.enabled = true;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		algaraza.objetoEscenarioScript.doing = false;
		algaraza.objetoEscenarioScript.ready = true;
	}
}
