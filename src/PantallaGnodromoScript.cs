using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Clase de lógica para la pantalla "gnodrómica"
/// del observatorio
/// </summary>
public class PantallaGnodromoScript : MonoBehaviour, IObjetoDinamico
{
	/// <summary>
	/// Referencia a la pantalla
	/// </summary>
	public ObjetoScript pantalla;
	/// <summary>
	/// Referencia al túnel cuantico
	/// </summary>
	public ObjetoScript tunelCuantico;
	/// <summary>
	/// Referencia al transistor operativo cuando está
	/// en la pantalla principal
	/// </summary>
	public GameObject transistorOperativo;
	/// <summary>
	/// Referencia al transistor optimizado cuando está
	/// en la pantalla gnodrómica
	/// </summary>
	public GameObject transistorOptimizado;
	/// <summary>
	/// Referencia al transistor operativo cuando está
	/// en la plataforma
	/// </summary>
	public GameObject transistorOperativoPlataforma;
	/// <summary>
	/// Referencia al transistor optimizado cuando está
	/// en la plataforma
	/// </summary>
	public GameObject transistorOptimizadoPlataforma;
	/// <summary>
	/// Referencia al sprite que pone los códigos de coordenadas
	/// </summary>
	public tk2dSprite coordenadas;
	/// <summary>
	/// Referencia a la plataforma donde debe llegar el ascensor
	/// </summary>
	public GameObject plataforma;
	/// <summary>
	/// Referencia a la baliza de la plataforma
	/// </summary>
	public GameObject circuitos;
	/// <summary>
	/// Referencia al sonador niño
	/// </summary>
	public GameObject sonadorNino;

	/// <summary>
	/// Set in Awake from the platform. Both UsarObjetoSub and its wait time depend on it.
	/// </summary>
	private MovingScript movimientoPlataforma;

	/// <summary>
	/// Método usado para trata de registrar los estados de los objetos de la clase
	/// y en caso de que ya exista no hace nada
	/// </summary>
	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey(pantalla.objectName)) {
			Settings.sceneryObjects.Add(pantalla.objectName, new ObjetoEstado("", pantalla.ignoreMementoMori));
		}
		// The dialogue entry starts at "INICIO" and ignores Memento Mori, so the dreamer scene
		// after the platform arrives plays only once.
		if (!Settings.sceneryObjects.ContainsKey("DialogoSonadorTunelCuantico"))
		{
			Settings.sceneryObjects.Add("DialogoSonadorTunelCuantico", new ObjetoEstado("INICIO", true));
		}
		if (!Settings.sceneryObjects.ContainsKey("TunelCuanticoObservatorio")) {
			Settings.sceneryObjects.Add("TunelCuanticoObservatorio", new ObjetoEstado("", false));
		}
	}

	/// <summary>
	/// Resetea los estados de los objetos del módulo de la clase
	/// </summary>
	public void Reset() {
		RegisterStatus();
		pantalla.RegisterStatus();
		tunelCuantico.RegisterStatus();

		// The combined state shows the platform at y 2.3 with its circuits lit. Any other state
		// puts it back at y 3.29, hidden. These are the start and end positions used in
		// UsarObjetoSub.
		if (Settings.sceneryObjects[pantalla.objectName].Status.Equals("COMBINADO_CON_ITRANSISTOR")) {
			pantalla.objetoEscenarioScript.SetUsableWithObject(null);
			plataforma.transform.localPosition = new Vector3(1.07f, 2.3f, 0);
			plataforma.GetComponent<MeshRenderer>().enabled = true;
			circuitos.GetComponent<MeshRenderer>().enabled = true;
			tunelCuantico.objetoEscenarioScript.AddAction("usar");
		} else {
			// Until the combination is saved, the screen accepts both transistors.
			pantalla.objetoEscenarioScript.SetUsableWithObject("TransistorOperativo+TransistorOptimizado");
			plataforma.transform.localPosition = new Vector3(1.07f, 3.29f, 0);
			plataforma.GetComponent<MeshRenderer>().enabled = false;
			circuitos.GetComponent<MeshRenderer>().enabled = false;
			tunelCuantico.objetoEscenarioScript.RemoveAction("usar");
		}
	}

	/// <summary>
	/// Obtiene el <see cref="MovingScript"/> de la plataforma.
	/// </summary>
	private void Awake()
	{
		movimientoPlataforma = plataforma.GetComponent<MovingScript>();
	}

	/// <summary>
	/// Método que es llamado cuando usamos un objeto con ella.
	/// La secuencia de pasos es la siguiente:
	///	1.- Cambiamos la animación del caminante para que lance el objeto.
	///	2.- Hacemos visible el transistor usado en la interfaz
	///	3.- Iniciamos un sonido de que algo nuevo ocurre
	///	4.- Actualizamos los displays de la pantalla principal
	///	5.- Hacemos invisible el transistor de la pantalla principal e iniciamos
	///		su animación en la plataforma de la pantalla gnodrómica.
	///	6.- La plataforma sube.
	///	7.- Hacemos aparecer y se inicia el parpadeo de los circuitos
	/// </summary>
	public void UsarObjeto() {
		StartCoroutine (UsarObjetoSub());
	}

	/// <summary>
	/// Sub función con lógica presentada en la función principal <see cref="UsarObjeto"/> mediante
	/// corutinas
	/// </summary>
	/// <returns></returns>
	private IEnumerator UsarObjetoSub() {
		Globals.SetIdleRight ();
		yield return new WaitForSeconds(0.5f);

		// realiza los sonidos de lanzamiento
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play ("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);

		GameObject transistor = null;
		GameObject transistorEnPlataforma = null;
		String secuenciaInterfaz = null;
		String secuenciaPlataforma = null;
		// Any value other than "TransistorOperativo", null included, takes the optimized
		// transistor branch.
		if ("TransistorOperativo".Equals (ObjetosScript.usingObjectWith)) {
			transistor = transistorOperativo;
			transistorEnPlataforma = transistorOperativoPlataforma;
			secuenciaInterfaz = "Transistor/26";
			secuenciaPlataforma = "Transistor/12";
		} else {
			transistor = transistorOptimizado;
			transistorEnPlataforma = transistorOptimizadoPlataforma;
			secuenciaInterfaz = "Transistor/27";
			secuenciaPlataforma = "Transistor/24";
		}

		transistor.SetActive (true);
		transistor.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.5f);

		SoundManager.PlayOneShot ("event:/FX/Objetos/TransistorBeep", true);
		// Three blinks of 0.8 s each, about 2.4 s in total, switch the transistor sprite and the
		// coordinates display in step.
		for (int i = 0; i < 3; i++) {
			transistor.GetComponent<tk2dSprite> ().SetSprite (secuenciaInterfaz);
			coordenadas.SetSprite ("DisplayVacio");
			yield return new WaitForSeconds (0.4f);
			transistor.GetComponent<tk2dSprite> ().SetSprite (secuenciaPlataforma);
			coordenadas.SetSprite ("DisplayGnodromo");
			yield return new WaitForSeconds (0.4f);
		}

		transistor.GetComponent<FadeOutScript> ().enabled = true;
		yield return new WaitForSeconds(0.6f);

		transistor.SetActive (false);
		transistorEnPlataforma.GetComponent<tk2dSprite> ().SetSprite (secuenciaPlataforma);
		transistorEnPlataforma.SetActive (true);
		transistorEnPlataforma.GetComponent<FadeInScript> ().enabled = true;
		yield return new WaitForSeconds(0.5f);

		SoundManager.PlayOneShot ("event:/FX/Objetos/TransistorUsar", true);
		transistorEnPlataforma.GetComponent<tk2dSpriteAnimator> ().Play();
		yield return new WaitForSeconds(1.5f);

		SoundManager.PlayOneShot ("event:/FX/Entorno/Ascensor_1", true);
		yield return new WaitForSeconds (1f);

		// The platform is reset to its start position and to zero alpha before it fades in, so
		// MovingScript always starts its move from y 3.29.
		plataforma.transform.localPosition = new Vector3(1.07f, 3.29f, 0);
		plataforma.GetComponent<FadeOutScript> ().SetInmediate ();
		plataforma.GetComponent<MeshRenderer> ().enabled = true;
		plataforma.GetComponent<FadeInScript> ().enabled = true;
		movimientoPlataforma.enabled = true;
		transistorEnPlataforma.GetComponent<FadeOutScript> ().enabled = true;

		yield return new WaitForSeconds(0.6f);
		transistorEnPlataforma.SetActive (false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Globals.SetIdleRight ();

		// ASCENSOR
		yield return new WaitForSeconds(movimientoPlataforma.duration + 0.1f);

		// This runs only after the platform move's duration plus 0.1 s. For example, a duration of
		// 2 waits 2.1 s, and only then are the circuits shown.
		movimientoPlataforma.enabled = false;
		circuitos.GetComponent<FadeOutScript> ().SetInmediate ();
		circuitos.GetComponent<MeshRenderer> ().enabled = true;
		circuitos.GetComponent<FadeInScript> ().enabled = true;
		SoundManager.PlayOneShot3D ("event:/FX/Entorno/BalizaOn_3D", circuitos.transform.position, 0f, true);
		// The status moves to "INICIADO" before the dialogue starts, so the dreamer appears only
		// the first time the platform arrives.
		if (Settings.sceneryObjects["DialogoSonadorTunelCuantico"].Status.Equals("INICIO")) {
			Settings.sceneryObjects["DialogoSonadorTunelCuantico"].SetStatus("INICIADO", true, true);
			sonadorNino.SetActive(true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(1);
			PersonajeScript script = sonadorNino.GetComponent<PersonajeScript>();
			Settings.characters["SonadorNino"].textId = "text:/DSONNOBS2";
			script.Execute();
			// Waits until the dialogue interface is closed before the dreamer fades out.
			yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
			sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
			yield return new WaitForSeconds(1);
			sonadorNino.SetActive(false);
		}

		// REGISTRO
		Settings.sceneryObjects [pantalla.objectName].SetStatus ("COMBINADO_CON_ITRANSISTOR", true, true);
		// The combination is saved only after the whole sequence and dialogue. If the coroutine
		// stops earlier, Reset still shows the screen as not combined.
		pantalla.objetoEscenarioScript.SetUsableWithObject (null);
		Settings.sceneryObjects ["TunelCuanticoObservatorio"].SetStatus ("ACTIVADO", true, true);
		tunelCuantico.objetoEscenarioScript.AddAction("usar");

		// Input, navigation and the screen's doing flag are released only at the very end. Until
		// then the player stays locked.
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		pantalla.objetoEscenarioScript.doing = false;
		pantalla.objetoEscenarioScript.ready = true;
	}
}
