/*
 * MecanismoAntanoScript.cs
 * 
 * Clase encargada de la lógica del mecanismo de las estatuas de Antaño. Abre y
 * desbloquea el camino para las puertas de las Entreplantas, encendiendo los
 * monolitos del escenario mediante partículas.
 * También altera la red de navegación, cambiando las localizaciones de las
 * transiciones y los caminos.
 */

using UnityEngine;

/// <summary>
/// Shared logic for a statue mechanism, configured by inspector fields so one script can serve
/// several scenes. Reset restores the saved state, and Activate plays the lens sequence once and
/// persists the result.
/// </summary>
public class MecanismoAntanoScript : MonoBehaviour, IObjetoDinamico, IAjusteTransiciones {
	public string nombreMecanismo;	// Nombre del mecanismo
	public string nombrePuerta;		// Nombre de la puerta
	public string estadoCombinado;	// Estado que deben de adquirir el mecanismo y la puerta
	public string escenario;
	public string animacionActivar;		// Animación que se reproducirá al activarse el mecanismo
	public string animacionDesactivar;	// Animación que se reproducirá al desactivarse el mecanismo
	public string nombreLente;			// Nombre del último lente empleado para combinar el mecanismo
	public string animacionLente;		// Animación del lente que se mostrará después de emplearlo
	public string logro;				// Nombre del logro que se tiene que desbloquear al usar el lente
	public GameObject pilar;			// Objeto que hace de columna central
	public GameObject lente;			// Objeto que representa el lente correspondiente al mecanismo
	public GameObject aperturaPuerta;	// Especie de cúpula que se abre para que la luz llegue al mecanismo
	public ObjetoEscenarioScript puerta;	// Puerta
	public PuertaAutoScript scriptPuerta;		// Script de la funcionalidad de apertura/cierre de puertas automáticas no usables
	public PuertaAutoSombraScript scriptSombraPuerta;		// Script de la funcionalidad de apertura/cierre de puertas automáticas con sombra
	public tk2dSpriteAnimator lineasAnim;	// Animador de las líneas que aparecen desde las estatuas hasta el mecanismo
	public tk2dSpriteAnimator monolito1Anim;	// Animador del monolito 1
	public tk2dSpriteAnimator monolito2Anim;	// Animador del monolito 2
	public string lineasId;		// Grupo de clips del animador de lineas correspondiente al mecanismo
	public string monolito1Id;	// Grupo de clips del animador del monolito 1 correspondiente al mecanismo
	public string monolito2Id;	// Grupo de clips del animador del monolito 2 correspondiente al mecanismo
	public GameObject navegacionActivado;		// Estructura de navegación que normalmente se tendrá cuando el mecanismo y la puerta estén activados
	public GameObject navegacionDesactivado;	// Estructura de navegación de backup que se usará para borrar la estructura de navegación activada, y poder emplear
												//  de base para activarlo más adelante
	public Transicion[] transicionesLlegada;	// Transiciones cuyo destino es este escenario
	public Transicion[] transicionesSalida;	// Transiciones cuyo origen es este escenario
	private PersonajeMovimientoScript caminanteMovimiento;	// Script del movimiento del Caminante, para definir su destino y caminar automáticamente desde la Entreplanta Sur hasta la Norte
	private tk2dSpriteAnimator anim;	// Animador del pilar
	private ObjetoEscenarioScript script;		// Script del mecanismo de las estatuas

	/*
	 * Registra los estados sobre los dos objetos de escenario relacionados con el mecanismo.
	 */
	public void RegisterStatus() {
		// Registration happens only if the key is missing, so a status already saved for this
		// mechanism is never overwritten by the empty default.
		if(!Settings.sceneryObjects.ContainsKey(nombreMecanismo)) {
			Settings.sceneryObjects.Add(nombreMecanismo, new ObjetoEstado("", true));
		}
		if(!Settings.sceneryObjects.ContainsKey(nombrePuerta)) {
			Settings.sceneryObjects.Add(nombrePuerta, new ObjetoEstado("", true));
		}
	}

	/*
	 * Si los objetos de escenario del mecanismo y de la puerta están marcados con el estado especial del
	 * colocado del lente, activa el mecanismo y desbloquea el acceso a las Entreplantas. En caso contrario,
	 * lo desactiva y bloquea el acceso.
	 */
	public void Reset() {
		// Registering first guarantees the dictionary lookup below finds the key even on a fresh
		// save.
		RegisterStatus();
		// Both cached components come from the pillar, so checking one of them is enough to know
		// whether both were fetched.
		if(script == null) {
			anim = pilar.GetComponent<tk2dSpriteAnimator>();
			script = pilar.GetComponent<ObjetoEscenarioScript>();
		}
		if(caminanteMovimiento == null) {
			caminanteMovimiento = GetComponent<PersonajeMovimientoScript>();
		}
		// Rewinds the auto-walk route so a later activation starts again from its first point.
		caminanteMovimiento.point = 0;
		// Only the mechanism's status decides the branch. The door's status is written alongside
		// it in ActivateSub but is never read here.
		if(estadoCombinado.Equals(Settings.sceneryObjects[nombreMecanismo].Status)) {
			navegacionDesactivado.SetActive(false);
			// The paths object is toggled separately from the navigation root, so both must be
			// switched off to hide the inactive network.
			navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
			// Arrivals swap their incoming network and departures swap their outgoing one. Both
			// sets must point at the same structure, or entering and leaving the scene would load
			// different paths.
			foreach(Transicion t in transicionesLlegada) {
				t.navegacionOn = navegacionActivado;
				t.caminoOn = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
			}
			foreach(Transicion t in transicionesSalida) {
				t.navegacionOff = navegacionActivado;
				t.caminoOff = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
			}
			aperturaPuerta.SetActive(true);
			puerta.AddAction("usar");
			EscenariosScript.dictionary[escenario].navegacionActiva = navegacionActivado;
			EscenariosScript.dictionary[escenario].caminoActivo = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
			// With a null object the pillar no longer accepts any item, so the lens cannot be
			// combined twice.
			script.SetUsableWithObject(null);
			anim.Play(animacionActivar);
		} else {
			navegacionActivado.SetActive(false);
			navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
			foreach(Transicion t in transicionesLlegada) {
				t.navegacionOn = navegacionDesactivado;
				t.caminoOn = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
			}
			foreach(Transicion t in transicionesSalida) {
				t.navegacionOff = navegacionDesactivado;
				t.caminoOff = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
			}
			aperturaPuerta.SetActive(false);
			puerta.RemoveAction("usar");
			EscenariosScript.dictionary[escenario].navegacionActiva = navegacionDesactivado;
			EscenariosScript.dictionary[escenario].caminoActivo = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            // Re-arms the pillar to accept only this lens, which is what later triggers Activate.
            script.SetUsableWithObject(nombreLente);
			anim.Play(animacionDesactivar);
		}
	}

	/*
	 * Ejecuta la corutina de activación de la secuencia de activar el mecanismo.
	 */
	public void Activate() {
		StartCoroutine(ActivateSub());
	}

	/*
	 * Corutina que ejecuta la secuencia de eventos de activar el mecanismo de la Entreplanta Sur y desbloquear la
	 * puerta de la Entreplanta Norte, haciendo caminar al Caminante automáticamente y desbloqueando el logro.
	 * @return IEnumerator
	 */
	private System.Collections.IEnumerator ActivateSub() {
		// Status is persisted before any wait, so if the sequence is interrupted, Reset still
		// restores the activated state.
		Settings.sceneryObjects[nombreMecanismo].SetStatus(estadoCombinado, true, true);
		Settings.sceneryObjects[nombrePuerta].SetStatus(estadoCombinado, true, true);
		Globals.SetIdleRight();
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);
		lente.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Objetos/LenteUsar", true);
		lente.GetComponent<tk2dSpriteAnimator>().Play(animacionLente);
		// The 3.5 s wait plus the 0.5 s before it is meant to let the lens clip play before the
		// pillar animates.
		yield return new WaitForSeconds(3.5f);
		anim.Play(animacionActivar);
		yield return new WaitForSeconds(1f);
		lente.SetActive(false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		// The lens leaves the inventory only after its animation, so it stays visible in the scene
		// until then.
		Settings.inventoryObjects.Remove(nombreLente);
		navegacionDesactivado.SetActive(false);
		navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
		foreach(Transicion t in transicionesLlegada) {
			t.navegacionOn = navegacionActivado;
			t.caminoOn = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
		}
		foreach(Transicion t in transicionesSalida) {
			t.navegacionOff = navegacionActivado;
			t.caminoOff = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
		}
		aperturaPuerta.SetActive(true);
		puerta.AddAction("usar");
		// Unlike Reset, the activated network is switched on explicitly here, because the scene is
		// already live and Reset had turned it off.
		navegacionActivado.SetActive(true);
		EscenariosScript.dictionary[escenario].navegacionActiva = navegacionActivado;
		EscenariosScript.dictionary[escenario].caminoActivo = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
		EscenariosScript.dictionary[escenario].caminoActivo.SetActive(true);
		// A 5-unit trigger distance lets the automatic doors open while the hero is still far away
		// during the scripted walk. It is restored to 0.3 after the walk.
		scriptPuerta.distance = 5f;
		scriptSombraPuerta.distance = 5f;
		Globals.SetIdle();
		yield return new WaitForSeconds(2.5f);
		// Enabling the movement script starts the automatic walk. The coroutine then waits until
		// that script disables itself on arrival.
		caminanteMovimiento.enabled = true;
		yield return new WaitWhile(() => caminanteMovimiento.enabled);
		NavegacionScript.SetAuto(false);
		Globals.SetIdle();
		scriptPuerta.distance = 0.3f;
		scriptSombraPuerta.distance = 0.3f;
		Settings.SaveAchievement(logro);
		// Player control is returned only after the achievement is saved and the doors are reset.
		InterfacesCaminanteScript.interactionLock = false;
		// Any stale path from before the cutscene is cleared so navigation does not resume it.
		NavegacionScript.path.Clear();
		NavegacionScript.navigation = true;
		script.SetUsableWithObject(null);
		// These flags reset the pillar's interaction state so it stops reporting an action in
		// progress.
		script.doing = false;
		script.ready = true;
	}

	/*
	 * Enciende las partículas de las líneas de la Entreplanta Sur y los monolitos.
	 * @param inmediate	Indica si el encendido es inmediato, en cuyo caso se reproduce directamente el último frame del clip
	 */
	public void EfectosPuertaON(bool inmediate) {
		if(inmediate) {
			// Starting at frames.Length jumps past the clip to its final frame, showing the
			// finished state without playing the clip and without any sound.
			lineasAnim.PlayFromFrame(lineasId+"ON", lineasAnim.GetClipByName(lineasId+"ON").frames.Length);
			monolito1Anim.PlayFromFrame(monolito1Id+"ON", monolito1Anim.GetClipByName(monolito1Id+"ON").frames.Length);
			monolito2Anim.PlayFromFrame(monolito2Id+"ON", monolito2Anim.GetClipByName(monolito2Id+"ON").frames.Length);
		} else {
			SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/EstatuasPalacioIn", true);
			lineasAnim.Play(lineasId+"ON");
			monolito1Anim.Play(monolito1Id+"ON");
			monolito2Anim.Play(monolito2Id+"ON");
		}
	}

	/*
	 * Apaga las partículas de las líneas de la Entreplanta Sur y los monolitos.
	 * @param inmediate	Indica si el apagado es inmediato, en cuyo caso se reproduce directamente el último frame del clip
	 */
	public void EfectosPuertaOFF(bool inmediate) {
		if (inmediate) {
			lineasAnim.PlayFromFrame(lineasId+"OFF", lineasAnim.GetClipByName(lineasId+"OFF").frames.Length);
			monolito1Anim.PlayFromFrame(monolito1Id+"OFF", monolito1Anim.GetClipByName(monolito1Id+"OFF").frames.Length);
			monolito2Anim.PlayFromFrame(monolito2Id+"OFF", monolito2Anim.GetClipByName(monolito2Id+"OFF").frames.Length);
		} else {
			SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/EstatuasPalacioOut", true);
            lineasAnim.Play(lineasId+"OFF");
			monolito1Anim.Play(monolito1Id+"OFF");
			monolito2Anim.Play(monolito2Id+"OFF");
		}
	}

	/*
	 * Obtiene una cadena de texto con la lista de transiciones del escenario del mecanismo, separadas entre las de
	 * llegada y salida.
	 * @return string
	 */
	public string ObtenerTransiciones() {
		string texto = "Escenario: "+escenario+"\nTransiciones de llegada:\n";
		foreach(Transicion transicion in transicionesLlegada) {
			texto += "    "+Globals.GetGameObjectPath(transicion.transform)+"\n";
		}
		texto += "\nTransiciones de salida:\n";
		foreach(Transicion transicion in transicionesSalida) {
			texto += "    "+Globals.GetGameObjectPath(transicion.transform)+"\n";
		}
		// Trims only the final newline. When both arrays are empty the text ends with the
		// "Transiciones de salida:" header.
		return texto.TrimEnd('\n');
	}

	/*
	 * Reajusta las transiciones del escenario del mecanismo, buscando todas las transiciones que lo usan como
	 * destino y como origen.
	 */
	public void ReajustarTransiciones() {
		// These are rebuilt from scratch, so transitions that no longer match this scene are
		// dropped from the arrays.
		System.Collections.Generic.List<Transicion> listaTransicionSalida = new System.Collections.Generic.List<Transicion>();
		System.Collections.Generic.List<Transicion> listaTransicionLlegada = new System.Collections.Generic.List<Transicion>();
		// The search covers only the active scene's root objects and their descendants. Inactive
		// children are still reached, since Transform enumeration does not skip them.
		foreach(GameObject nodo in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) {
			SearchForTransitions(nodo.transform, listaTransicionLlegada, listaTransicionSalida);
		}
		transicionesLlegada = listaTransicionLlegada.ToArray();
		transicionesSalida = listaTransicionSalida.ToArray();
	}

	/*
	 * Obtiene recursivamente una lista de transiciones correspondientes al escenario del mecanismo, distinguiendo
	 * entre transiciones de llegada y de salida.
	 * @param node						Base que recorrer
	 * @param listaTransicionesLlegada	Lista de transiciones de llegada
	 * @param listaTransicionesSalida	Lista de transiciones de salida
	 */
	private void SearchForTransitions(Transform node, System.Collections.Generic.List<Transicion> listaTransicionesLlegada, System.Collections.Generic.List<Transicion> listaTransicionesSalida) {
		Transicion t = node.GetComponent<Transicion>();
		// Transitions missing either end are ignored. A transition whose origin and destination
		// are both this scene counts only as an arrival, because of the else.
		if(t != null && t.origen != null && t.destino != null) {
			if(t.destino.escenario.Equals(escenario)) {
				listaTransicionesLlegada.Add(t);
			} else
			if(t.origen.escenario.Equals(escenario)) {
				listaTransicionesSalida.Add(t);
			}
		}
		// The search keeps descending even when a match is found, so nested transitions are
		// collected too.
		foreach(Transform child in node) {
			SearchForTransitions(child, listaTransicionesLlegada, listaTransicionesSalida);
		}
	}
}
