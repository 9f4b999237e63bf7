/*
 * Drives Cande in the gardens scenery through a status string in Settings.sceneryObjects. The
 * status starts as INICIO and moves to CAMINOS_CERRADOS in normal mode or to CAMINOS_ABIERTOS in
 * mementoMori. Reset and OnEnable set the essence type and the day periods in which Cande is
 * visible. In normal mode, the first time the walker enters the candeInicio area, Update starts
 * TalkAtFirst: Cande walks up, the camera zooms, the dialogue plays and the essence-opening effect
 * follows. After that, Talk picks a line from the current status and runs TalkSub. Both coroutines
 * end by releasing navigation and the interaction lock.
 */
using UnityEngine;

public class CandeJardinesScript : MonoBehaviour, IObjetoDinamico {

	public ObjetoScript cande;
	public Transform candeInicio;
	public PersonajeMovimientoScript movimientoCande, movimientoCandeDialogo;
	public PersonajeScript dialogo;
	public tk2dSprite sprite;
	public tk2dSpriteAnimator candeAnimator;

	int contDial2, contDial3;
	readonly string[] dialogo2 = new string[] { "text:/DCANANT2A", "text:/DCANANT2B", "text:/DCANANT2C", "text:/DCANANT3" };
	readonly string[] dialogo3 = new string[] { "text:/DCANANT2A", "text:/DCANANT2B", "text:/DCANANT2C" };
	SoundManager.SoundEvent latidoEsenciaAbierta;

	// ESTADOS DEL OBJETO
	public void RegisterStatus() {
		// Adds an INICIO entry only when none exists, so a status that is already stored is kept.
		if(!Settings.sceneryObjects.ContainsKey(cande.objectName)) {
			Settings.sceneryObjects.Add(cande.objectName, new ObjetoEstado("INICIO", false));
		}
	}

	// CARGA INICIAL
	public void Reset() {
		RegisterStatus();
		cande.RegisterStatus();

		// ajustamos el tipo de esencia segun el estado de Cande
		if(Settings.essenceObjects.ContainsKey(cande.meditationObjectName) && Settings.essenceObjects[cande.meditationObjectName].synchronized) {
			cande.objetoMeditacionScript.SetTipoEsencia("sincronizada");
		} else {
			cande.objetoMeditacionScript.SetTipoEsencia(cande.objetoMeditacionScript.tipoEsenciaInicial);
		}

		// ajustamos los periodos de visibilidad
		if(Settings.mementoMori) {
			cande.objetoEscenario.GetComponent<ObjetoPeriodoScript>().periodos = new string[] { "GameDawn" };
		} else {
			cande.objetoEscenario.GetComponent<ObjetoPeriodoScript>().periodos = new string[] { "GameDawn", "GameDay", "GameDusk", "GameNight" };
		}
	}

	// AL ARRANCAR ->
	void Awake () {
		// The event is built once and reused, so StopEvent in either coroutine targets the same
		// instance that StartEvent began.
		latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
	}

	/// <summary>
	/// Repeats the period choice from Reset on every enable, so a change to Settings.mementoMori
	/// between activations takes effect.
	/// </summary>
	void OnEnable() {
		// ajustamos los periodos de visibilidad
		if(Settings.mementoMori) {
			cande.objetoEscenario.GetComponent<ObjetoPeriodoScript>().periodos = new string[] { "GameDawn" };
		} else {
			cande.objetoEscenario.GetComponent<ObjetoPeriodoScript>().periodos = new string[] { "GameDawn", "GameDay", "GameDusk", "GameNight" };
		}
	}

	void Update () {
		// abrimos el Profundo del Ermitaño la primera vez que entremos a su zona (durante la charla)
		if(!Globals.teletransporteEscenario && !Settings.mementoMori && Settings.sceneryObjects[cande.objectName].Status.Equals("INICIO")) {
			if(candeInicio.GetComponent<BoxCollider2D>().bounds.Contains(Globals.caminante.transform.position)) {
				Settings.sceneryObjects[cande.objectName].SetStatus("CAMINOS_CERRADOS", true, true);  // esencia en foco la 1ª vez
                Settings.sceneryObjects[cande.objectName].listened = true;
				Settings.essenceObjects[cande.meditationObjectName].synchronized = true;
				cande.objetoMeditacionScript.SetTipoEsencia("sincronizada");
				AchievementsManager.AddProgress("LOGRO_CONFIANZA", "Cande");
				StartCoroutine(TalkAtFirst());
			}
		}
	}

	// en la primera charla -> no hay objetivo
	System.Collections.IEnumerator TalkAtFirst() {
		// iniciamos una acción
		Globals.abortAction = true;
		// Raises abortAction and yields to the end of the frame. Only then does it clear
		// navigation, lock interaction and show the wait pointer for the rest of the sequence.
		yield return new WaitForEndOfFrame();
		NavegacionScript.navigation = false;
		NavegacionScript.maxDistance = 0;
		NavegacionScript.gotoObject = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.interfazIdentificacion.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");

		// A temporary transform that serves as the target of movimientoCandeDialogo. It is
		// destroyed once that movement ends.
		GameObject go = new GameObject();
		Vector3 newPosition = Globals.caminante.transform.position;

		// seleccionamos la posición a la que se acerca Cande
		if (Globals.caminante.transform.position.y > transform.position.y) {
			Globals.SetIdle();
			newPosition.y -= 0.3f;
		} else {
			Globals.SetIdleUp();
			newPosition.y += 0.4f;
		}

		go.transform.position = newPosition;

		// ocultamos la barra solar y llevamos a cabo la acción
		if(BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds(.6f);
		}

		// convergencia de Cande
		movimientoCande.Stop();
		movimientoCande.enabled = false;
		movimientoCandeDialogo.points[0] = go.transform;
		movimientoCandeDialogo.Reset();
		movimientoCandeDialogo.enabled = true;
		yield return new WaitWhile(() => { return movimientoCandeDialogo.enabled; });

		Destroy(go);

		// Cande mira al caminante
		if (Globals.caminante.transform.position.y > transform.position.y) {
			if(!CaminanteObjetosScript.planoAstral) {
				Globals.caminanteAnimator.Play("Look/Down/Front");
			}
			candeAnimator.Play("CandeHablarAtras");
		} else {
			candeAnimator.Play("CandeHablarFrente");
		}

		// zoom
		Globals.zoomScript.Zoom(1f, 0.4f);
		// IsActive is passed as the predicate, so the coroutine resumes when the zoom reports it
		// is no longer active.
		yield return new WaitWhile(Globals.zoomScript.IsActive);

		// empieza la charla
		Settings.characters[cande.objectName].textId = "text:/DCANANT1";
		dialogo.Execute();

		// esperamos hasta que la charla acabe
		yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

		candeAnimator.Play("CandeEspera");

		// aparece el aura al lado de Cande
		cande.objetoEscenarioScript.aura.SetActive(true);
		cande.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(.6f);

		// secuencia de desbloqueo de esencias de Profundo del Ermitaño
		cande.objetoEscenarioScript.efectos.SetActive(true);
		cande.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
		SoundManager.StartEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
		yield return new WaitForSeconds(2f);

		// desaparecen las ondas luminosas y el aura
		cande.objetoEscenarioScript.efectos.SetActive(false);
		cande.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(.6f);

		SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
		cande.objetoEscenarioScript.aura.SetActive(false);
        movimientoCande.enabled = true;

		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		// Cande becomes interactive only after this first sequence, and abortAction is cleared
		// last.
		cande.SetInteractiveOnScenery(true);

		Globals.abortAction = false;
	}

	public void Talk() {
		// At INICIO in mementoMori, the first talk moves the status to CAMINOS_ABIERTOS, marks it
		// listened, syncs the essence and runs TalkSub with the essence effect.
		if(Settings.mementoMori && Settings.sceneryObjects[cande.objectName].Status.Equals("INICIO")) {
			Settings.sceneryObjects[cande.objectName].SetStatus("CAMINOS_ABIERTOS", true, true);   // esencia al fondo la 1ª vez
            Settings.sceneryObjects[cande.objectName].listened = true;
			Settings.essenceObjects[cande.meditationObjectName].synchronized = true;
			cande.objetoMeditacionScript.SetTipoEsencia("sincronizada");
			AchievementsManager.AddProgress("LOGRO_CONFIANZA", "Cande");
			Settings.characters[cande.objectName].textId = "text:/DCANANT1B";
			StartCoroutine(TalkSub(true));
		}  else if(Settings.sceneryObjects[cande.objectName].Status.Equals("CAMINOS_CERRADOS")) {
			Settings.characters[cande.objectName].textId = dialogo2 [contDial2];
			// The index wraps with the modulo, so the four lines of dialogo2 repeat in order:
			// after DCANANT3 (index 3) it returns to index 0.
			contDial2 = (contDial2 + 1) % dialogo2.Length;
			StartCoroutine(TalkSub());
		} else if(Settings.sceneryObjects[cande.objectName].Status.Equals("CAMINOS_ABIERTOS")) {
			Settings.characters[cande.objectName].textId = dialogo3 [contDial3];
			// dialogo3 has three entries, so its cycle lacks DCANANT3.
			contDial3 = (contDial3 + 1) % dialogo3.Length;
			StartCoroutine(TalkSub());
		}
	}

	System.Collections.IEnumerator TalkSub(bool openEssence = false) {
		// rotX greater than 0 means Cande is right of the walker. rotY compares the z of Cande's
		// scenery object with the z of the walker's sprite.
		float rotX = cande.transform.position.x - Globals.caminante.transform.position.x;
		float rotY = cande.objetoEscenario.transform.position.z - Globals.caminanteSprite.transform.position.z;
		sprite.scale = Vector3.one;
		movimientoCande.enabled = false;

		// Turns the walker toward a point 0.05 above Cande.
		Globals.SetIdleAuto(new Vector2(cande.transform.position.x, cande.transform.position.y + 0.05f));

		// enunciado con Cande
		if(Globals.caminanteAnimator.CurrentClip.name.Contains("Right")) {
			if(rotX > 0) {
				candeAnimator.Play("CandeHablarIzqda");
			} else {
				candeAnimator.Play("CandeHablarDcha");
			}
		} else {
			if(rotY > 0) {
				candeAnimator.Play("CandeHablarFrente");
			} else {
				candeAnimator.Play("CandeHablarAtras");
			}
		}
		dialogo.Execute();

		// esperamos hasta que la charla acabe
		yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

		candeAnimator.Play("CandeEspera");

		// secuencia de desbloqueo de esencias de Profundo del Ermitaño
		if(openEssence) {
			cande.objetoEscenarioScript.aura.SetActive(true);
			cande.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(.6f);

			cande.objetoEscenarioScript.efectos.SetActive(true);
			cande.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
			SoundManager.StartEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
			yield return new WaitForSeconds(2f);

			cande.objetoEscenarioScript.efectos.SetActive(false);
			cande.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
			yield return new WaitForSeconds(.6f);

			SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
			cande.objetoEscenarioScript.aura.SetActive(false);
		}

		movimientoCande.enabled = true;

		// Releasing doing, ready and the locks comes last, so the player regains control only
		// after every effect has finished.
		cande.objetoEscenarioScript.doing = false;
		cande.objetoEscenarioScript.ready = true;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
	}
}
