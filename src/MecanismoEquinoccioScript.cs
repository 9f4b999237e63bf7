/*
 * MecanismoEquinoccioScript.cs
 * 
 * Clase encargada de la lógica del mecanismo de la estatua de Equinoccio. Abre y desbloquea el camino para las
 * puertas de las Entreplantas, encendiendo los monolitos del escenario mediante partículas y activando un Sonador
 * Niño en el correspondiente a la Entreplanta Sur.
 * También altera la red de navegación, cambiando las localizaciones de las transiciones y los caminos.
 */

using UnityEngine;

/// <summary>
/// Same flow as MecanismoAntanoScript, but with fixed keys and scene name. It also marks the palace
/// exit as started and, unless mementoMori is set, plays a title reveal, a spirit dialogue and a
/// one-time clock display.
/// </summary>
public class MecanismoEquinoccioScript : MonoBehaviour, IObjetoDinamico, IAjusteTransiciones {
	public GameObject pilar;				// Objeto que hace de columna central
	public GameObject lente;				// Objeto que representa el lente correspondiente al mecanismo
	public GameObject aperturaPuerta;		// Especie de cúpula que se abre para que la luz llegue al mecanismo
	public PuertaAutoScript scriptPuerta;		// Puerta que abrir
	public PuertaAutoSombraScript scriptSombraPuerta;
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
	public Transicion[] transicionesSalida;		// Transiciones cuyo origen es este escenario
	public GameObject logo;						// Logo que se muestra como transición entre el escenario del mecanismo y el escenario anterior
	private PersonajeMovimientoScript caminanteMovimiento;		// Script del movimiento del Caminante, para definir su destino y caminar automáticamente desde la Entreplanta Sur hasta la Norte
	private tk2dSpriteAnimator anim;		// Animador del pilar
	private ObjetoEscenarioScript script;	// Script del mecanismo

	/*
	 * Registra los estados sobre los dos objetos de escenario relacionados con el mecanismo.
	 */
	public void RegisterStatus() {
		// The keys are hard-coded, so only one mechanism of this type is supported.
		if(!Settings.sceneryObjects.ContainsKey("MecanismoEquinoccio")) {
			Settings.sceneryObjects.Add("MecanismoEquinoccio", new ObjetoEstado("", true));
		}
		if(!Settings.sceneryObjects.ContainsKey("PuertaEquinoccio")) {
			Settings.sceneryObjects.Add("PuertaEquinoccio", new ObjetoEstado("", true));
		}
	}

	/*
	 * Si los objetos de escenario del mecanismo y de la puerta están marcados con el estado especial del
	 * colocado del lente, activa el mecanismo y desbloquea el acceso a las Entreplantas. En caso contrario,
	 * lo desactiva y bloquea el acceso.
	 */
	public void Reset() {
		RegisterStatus();
		if(script == null) {
			anim = pilar.GetComponent<tk2dSpriteAnimator>();
			script = pilar.GetComponent<ObjetoEscenarioScript>();
		}
		if(caminanteMovimiento == null) {
			caminanteMovimiento = GetComponent<PersonajeMovimientoScript>();
		}
		caminanteMovimiento.point = 0;
		// The status string must match the one written in ActivateSub exactly, or a reload will
		// show the mechanism locked.
		if("COMBINADO_CON_ILENTE_E".Equals(Settings.sceneryObjects["MecanismoEquinoccio"].Status)) {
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
			// Unlike the Antaño variant, no "usar" action is added or removed on a door here.
			aperturaPuerta.SetActive(true);
			EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].navegacionActiva = navegacionActivado;
			EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].caminoActivo = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
			script.SetUsableWithObject(null);
			anim.Play("MecanismoActivar");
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
			EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].navegacionActiva = navegacionDesactivado;
			EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].caminoActivo = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
			// The lens name must match the inventory key that ActivateSub removes.
			script.SetUsableWithObject("LenteEquinoccio");
			anim.Play("MecanismoDesactivar");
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
	 * puerta de la Entreplanta Norte, haciendo caminar al Caminante automáticamente y, si corresponde, mostrando
	 * el logo del escenario y el diálogo del Sonador Niño antes de desbloquear el logro.
	 * @return IEnumerator
	 */
	private System.Collections.IEnumerator ActivateSub() {
		Settings.sceneryObjects["MecanismoEquinoccio"].SetStatus("COMBINADO_CON_ILENTE_E", true, true);
		Settings.sceneryObjects["PuertaEquinoccio"].SetStatus("COMBINADO_CON_ILENTE_E", true, true);
		// Assumes "SalidaPalacio" is already registered, because the indexer throws
		// KeyNotFoundException if the key is absent.
		Settings.sceneryObjects["SalidaPalacio"].SetStatus("INICIADO", true, true);
		Globals.SetIdleRight();
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);
		lente.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Objetos/LenteUsar", true);
		lente.GetComponent<tk2dSpriteAnimator>().Play("Ilente_e_usar");
		yield return new WaitForSeconds(3.5f);
		anim.Play("MecanismoActivar");
		yield return new WaitForSeconds(1f);
		lente.SetActive(false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Settings.inventoryObjects.Remove("LenteEquinoccio");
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
		navegacionActivado.SetActive(true);
		EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].navegacionActiva = navegacionActivado;
		EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].caminoActivo = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
		// The new path becomes visible immediately, because the hero walks on it after the 2.5 s
		// wait.
		EscenariosScript.dictionary["Antano/Palacio/Entreplanta"].caminoActivo.SetActive(true);
		scriptPuerta.distance = 5f;
		scriptSombraPuerta.distance = 5f;
		Globals.SetIdle();
		yield return new WaitForSeconds(2.5f);
		caminanteMovimiento.enabled = true;
		yield return new WaitWhile(() => caminanteMovimiento.enabled);
		NavegacionScript.SetAuto(false);
		Globals.SetIdle();
		scriptPuerta.distance = 0.3f;
		scriptSombraPuerta.distance = 0.3f;
		// The whole cinematic is skipped when mementoMori is set, which then jumps straight to the
		// achievement and unlock.
		if(!Settings.mementoMori) {
			yield return new WaitForSeconds(1f);
			// The sequence zooms, pans the camera down by 7, shows the title, pans back up by 0.25
			// and zooms out to 1. Each step waits for IsActive to clear, so the steps never
			// overlap.
			Globals.zoomScript.Zoom(0.5f, 0.3f);
			yield return new WaitWhile(Globals.zoomScript.IsActive);
			yield return new WaitForSeconds(1f);
			Globals.moveCamScript.Move(new Vector2(0f, -7f), 1f);
			yield return new WaitWhile(Globals.moveCamScript.IsActive);
			yield return new WaitForSeconds(1.5f);
			logo.SetActive(true);
			// The title is held for 4.5 s before its hide clip starts. The object is deactivated
			// only after the return pan finishes, so the hide clip has that long to play.
			logo.GetComponent<tk2dSpriteAnimator>().Play("TituloAparece");
			SoundManager.PlayOneShot("event:/FX/Interfaz/Titulos/TextoIn", true);
			yield return new WaitForSeconds(4.5f);
			logo.GetComponent<tk2dSpriteAnimator>().Play("TituloDesaparece");
			SoundManager.PlayOneShot("event:/FX/Interfaz/Titulos/TextoOut", true);
			Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1f);
			yield return new WaitWhile(Globals.moveCamScript.IsActive);
			logo.SetActive(false);
			yield return new WaitForSeconds(1f);
			Globals.zoomScript.Zoom(1f, 0.3f);
			yield return new WaitWhile(Globals.zoomScript.IsActive);
			yield return new WaitForSeconds(1f);
			Globals.caminanteScript.sonadorNino.SetActive(true);
			// The 3D sound is positioned at the spirit and uses its own vertical offset, so the
			// spirit must carry a SoundEvent3D component.
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(0.5f);
			Globals.caminanteAnimator.Play("Look/Down/Front");
			yield return new WaitForSeconds(0.5f);
			PersonajeScript p = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			// The text id is set on the shared character entry before Execute, so the spirit
			// speaks this line rather than its default one.
			Settings.characters["SonadorNino"].textId = "text:/DSONNANT5B";
			p.Execute();
			// Waits on the dialogue UI closing rather than on a fixed delay, so the pace follows
			// the player.
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			yield return new WaitForSeconds(1f);
			Globals.caminanteScript.sonadorNino.SetActive(false);
			// Runs only the first time memento becomes true, then sets it, so the clock bar is
			// introduced once per save.
			if(!Settings.memento) {
				Globals.SetIdle();
				BarraSuperiorScript barraSup = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
				// Both sprites are made transparent and their fade-ins are disabled before Show,
				// so they stay hidden while the bar slides in.
				barraSup.interfazReloj.GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0f);
				barraSup.reloj.GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0f);
				Settings.memento = true;
				barraSup.interfazReloj.GetComponent<FadeInScript>().enabled = false;
				barraSup.reloj.GetComponent<FadeInScript>().enabled = false;
				StartCoroutine(barraSup.Show());
				// Waits for the bar's move duration plus 0.1 s margin, so the fade-in starts only
				// after the slide has finished.
				yield return new WaitForSeconds(barraSup.canvasObject.GetComponent<MovingScript>().duration + 0.1f);
				barraSup.interfazReloj.GetComponent<FadeInScript>().enabled = true;
				barraSup.reloj.GetComponent<FadeInScript>().enabled = true;
			}
		}
		// Reached on both paths, so the achievement and unlock happen whether or not the cinematic
		// ran.
		Settings.SaveAchievement("LOGRO_PALACIO");
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.path.Clear();
		NavegacionScript.navigation = true;
		script.SetUsableWithObject(null);
		script.doing = false;
		script.ready = true;
	}

	/*
	 * Enciende las partículas de las líneas de la Entreplanta Sur y los monolitos.
	 * @param inmediate	Indica si el encendido es inmediato, en cuyo caso se reproduce directamente el último frame del clip
	 */
	public void EfectosPuertaON(bool inmediate) {
		if(inmediate) {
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
	 * Obtiene una cadena de texto con la lista de transiciones del escenario del mecanismo (Antaño/Palacio/Entreplanta),
	 * separadas entre las de llegada y salida.
	 * @return string
	 */
	public string ObtenerTransiciones() {
		// The scene name here duplicates the literal used elsewhere in the class, so all of them
		// must change together.
		string texto = "Escenario: Antano/Palacio/Entreplanta\nTransiciones de llegada:\n";
		foreach(Transicion transicion in transicionesLlegada) {
			texto += "    "+Globals.GetGameObjectPath(transicion.transform)+"\n";
		}
		texto += "\nTransiciones de salida:\n";
		foreach(Transicion transicion in transicionesSalida) {
			texto += "    "+Globals.GetGameObjectPath(transicion.transform)+"\n";
		}
		return texto.TrimEnd('\n');
	}

	/*
	 * Reajusta las transiciones del escenario del mecanismo, buscando todas las transiciones que lo usan como
	 * destino y como origen.
	 */
	public void ReajustarTransiciones() {
		System.Collections.Generic.List<Transicion> listaTransicionSalida = new System.Collections.Generic.List<Transicion>();
		System.Collections.Generic.List<Transicion> listaTransicionLlegada = new System.Collections.Generic.List<Transicion>();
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
		if(t != null && t.origen != null && t.destino != null) {
			// The scene match is against a fixed name, so the search must run on a scene that
			// really contains Antano/Palacio/Entreplanta.
			if(t.destino.escenario.Equals("Antano/Palacio/Entreplanta")) {
				listaTransicionesLlegada.Add(t);
			} else
			if(t.origen.escenario.Equals("Antano/Palacio/Entreplanta")) {
				listaTransicionesSalida.Add(t);
			}
		}
		foreach(Transform child in node) {
			SearchForTransitions(child, listaTransicionesLlegada, listaTransicionesSalida);
		}
	}
}
