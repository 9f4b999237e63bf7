using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Drives the telescope radar puzzle: the player steps a latitude and a longitude through fixed
/// index ranges, and each correct pair advances the RadarTelescopio status one stage until it
/// reaches GNODROMO. Visual state is rebuilt from the statuses in Settings.sceneryObjects, so those
/// strings are the persistent record of progress.
/// </summary>
public class PantallaTelescopioScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica {

	public ObjetoScript pantalla;
	public ObjetoScript botonLatitud;
	public ObjetoScript botonLongitud;
	public ObjetoScript pantallaGnodromo;
	public tk2dSprite spritePantalla;
	public tk2dSprite spriteDisplay;
	public tk2dSprite pantallaInterfaz;
	public MeshRenderer botones;
	public Text textoLatitud;
	public Text textoLongitud;
	public GameObject interfaz;
	public BoxCollider2D fondoCollider;
	public tk2dSprite fondo;
	/// <summary>
	/// Target alpha of the dimming background at the end of the fade-in; the fade-out lerps from it
	/// back to zero.
	/// </summary>
	public float fondoAlpha;
	public BoxCollider2D reset;
	public BoxCollider2D botonLatitudN;
	public BoxCollider2D botonLatitudS;
	public BoxCollider2D botonLongitudO;
	public BoxCollider2D botonLongitudE;
	/// <summary>
	/// Texts whose alpha fades with the interface; their content is also rewritten during fades,
	/// with any two hex digits followed by '&gt;' replaced by the current alpha written in hex.
	/// </summary>
	public Text[] textos;
	public tk2dSprite[] sprites;

	/// <summary>
	/// Index 0 is the northern end and the last index, 18, is the southern end; index 9 shows "0".
	/// The puzzle coordinates are indices into this array, e.g. 4 shows "5 n" and 11 shows "2 s".
	/// </summary>
	private string[] latitudes = new string[]{"9 n","8 n","7 n","6 n","5 n","4 n","3 n","2 n","1 n","0","1 s","2 s","3 s","4 s","5 s","6 s","7 s","8 s","9 s"};
	/// <summary>
	/// Same layout as latitudes, running west to east: index 5 shows "4 w", index 8 shows "1 w" and
	/// index 9 shows "0".
	/// </summary>
	private string[] longitudes = new string[]{"9 w","8 w","7 w","6 w","5 w","4 w","3 w","2 w","1 w","0","1 e","2 e","3 e","4 e","5 e","6 e","7 e","8 e","9 e"};

	/// <summary>
	/// fadeIn, fadeOut and waitingInput select the branch Update runs, checked in that order, so
	/// only one phase acts per frame.
	/// </summary>
	private bool fadeIn;
	private bool fadeOut;
	private bool waitingInput;
	private bool mouseOverButton;
	private bool restoreInteraction;
	/// <summary>
	/// Seconds elapsed in the current fade; it is reset to zero before each fade starts, and a fade
	/// ends on the first frame it reaches 1.
	/// </summary>
	private float t;
	private int currentLatitude;
	private int currentLongitude;
	/// <summary>
	/// Index of the random filler screen shown after a wrong move; ResetPuzzle sets it to 0, so the
	/// first pick may be any of 1 to 5.
	/// </summary>
	private int currentScreen;
	private int nextScreen;

	/// <summary>
	/// Adds a blank entry for each key this script reads, but only when the key is missing, so
	/// saved statuses are kept. Reset, Interactuar and ResetPuzzle index the dictionary directly
	/// and rely on these entries existing.
	/// </summary>
	public void RegisterStatus() {
		if(!Settings.sceneryObjects.ContainsKey(pantalla.objectName)) {
			Settings.sceneryObjects.Add(pantalla.objectName, new ObjetoEstado("", pantalla.ignoreMementoMori));
		}
		if(!Settings.sceneryObjects.ContainsKey("RadarTelescopio")) {
			Settings.sceneryObjects.Add("RadarTelescopio", new ObjetoEstado("", false));
		}
		if(!Settings.sceneryObjects.ContainsKey("PUZZLE_RADAR_ESTADO")) {
			Settings.sceneryObjects.Add("PUZZLE_RADAR_ESTADO", new ObjetoEstado("", true));
		}
		if(!Settings.sceneryObjects.ContainsKey("BotonLatitud")) {
			Settings.sceneryObjects.Add("BotonLatitud", new ObjetoEstado("", false));
		}
		if(!Settings.sceneryObjects.ContainsKey("BotonLongitud")) {
			Settings.sceneryObjects.Add("BotonLongitud", new ObjetoEstado("", false));
		}
	}

	/// <summary>
	/// Rebuilds the scene from stored statuses: the button mesh shows only when the screen status
	/// is ENCENDIDA, and the radar status picks the sprite pair. Interactivity is first set to the
	/// normal layout and is swapped only in the GNODROMO branch.
	/// </summary>
	public void Reset() {
		RegisterStatus();
		pantalla.RegisterStatus();
		pantalla.SetInteractiveOnScenery(true);
		botonLatitud.SetInteractiveOnScenery(true);
		botonLongitud.SetInteractiveOnScenery(true);
		pantallaGnodromo.SetInteractiveOnScenery(false);
		if("ENCENDIDA".Equals(Settings.sceneryObjects[pantalla.objectName].Status)) {
			botones.enabled = true;
		} else {
			botones.enabled = false;
		}
		if("CUMULO_VERDE".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			spritePantalla.SetSprite("PantallazoCumuloVerde");
			spriteDisplay.SetSprite("DisplayCumuloVerde");
		} else if("ESTRELLAS_AZULES".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			spritePantalla.SetSprite("PantallazoEstrellasAzules");
			spriteDisplay.SetSprite("DisplayEstrellasAzules");
		} else if("METEOROS_BLANCOS".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			spritePantalla.SetSprite("PantallazoMeteorosBlancos");
			spriteDisplay.SetSprite("DisplayMeteorosBlancos");
		} else if("ESTRELLA_DORADA".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			spritePantalla.SetSprite("PantallazoEstrellaDorada");
			spriteDisplay.SetSprite("DisplayEstrellaDorada");
		} else if("GNODROMO".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			spritePantalla.SetSprite("PantallazoGnodromo");
			spriteDisplay.SetSprite("DisplayGnodromo");
			pantalla.SetInteractiveOnScenery(false);
			botonLatitud.SetInteractiveOnScenery(false);
			botonLongitud.SetInteractiveOnScenery(false);
			pantallaGnodromo.SetInteractiveOnScenery(true);
		} else {
			// Any other status, such as the blank one RegisterStatus creates, leaves both sprites
			// transparent.
			spritePantalla.SetSprite("transparent");
			spriteDisplay.SetSprite("transparent");
		}
	}
	
	void Update () {
		// Fade-in over one second. With t at 0.25, sprites and texts get alpha 0.25 and the text
		// pattern becomes RoundToInt(63.75) = 64, written "40".
		if(fadeIn) {
			t += Time.deltaTime;
			if(t < 1f) {
				fondo.color = Color.Lerp(new Color(0f,0f,0f,0f),new Color(0f,0f,0f,fondoAlpha),t);
				foreach(tk2dSprite sprite in sprites) {
					sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,t);
				}
				foreach(Text texto in textos) {
					texto.color = new Color(texto.color.r,texto.color.g,texto.color.b,t);
					texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt(t*255f).ToString("X2") + ">");
				}
			} else {
				// t overshoots 1 by up to one frame's time, so the end values are set directly
				// rather than lerped.
				fondo.color = new Color(0f,0f,0f,fondoAlpha);
				foreach(tk2dSprite sprite in sprites) {
					sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,1f);
				}
				foreach(Text texto in textos) {
					texto.color = new Color(texto.color.r,texto.color.g,texto.color.b,1f);
					texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "ff>");
				}
				// Input is accepted only from here on: the pointer returns to normal, button
				// events are re-enabled and Update moves to the waitingInput branch.
				fadeIn = false;
				Globals.punteroScript.SetPuntero("Puntero");
				BasicButtonEvents.interaction = true;
				waitingInput = true;
			}
		} else if(fadeOut) {
			t += Time.deltaTime;
			if(t < 1f) {
				foreach(Text texto in textos) {
					texto.color = new Color(texto.color.r,texto.color.g,texto.color.b,1f-t);
					texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((1f-t)*255f).ToString("X2") + ">");
				}
				foreach(tk2dSprite sprite in sprites) {
					sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,1f-t);
				}
				fondo.color = Color.Lerp(new Color(0f,0f,0f,fondoAlpha),new Color(0f,0f,0f,0f),t);
			} else {
				fondo.color = new Color(0f,0f,0f,0f);
				foreach(tk2dSprite sprite in sprites) {
					sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,0f);
				}
				foreach(Text texto in textos) {
					texto.color = new Color(texto.color.r,texto.color.g,texto.color.b,0f);
					texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "00>");
				}
				fadeOut = false;
				// The interface is deactivated only after alpha reaches zero. When
				// restoreInteraction is false, on the solved path, RefreshPuzzle releases
				// navigation itself after its own wait.
				interfaz.SetActive(false);
				if(restoreInteraction) {
					NavegacionScript.navigation = true;
					InterfacesCaminanteScript.interactionLock = false;
					pantalla.objetoEscenarioScript.doing = false;
					pantalla.objetoEscenarioScript.ready = true;
				}
			}
		} else if(waitingInput) {
			// Inside the background panel the buttons are tested in order. Outside it the pointer
			// shows a close cursor and a click closes the interface. Escape closes in both cases.
			if(IsMouseOverBackground()) {
				mouseOverButton = false;
				if(!mouseOverButton) {
					if(reset.OverlapPoint(Globals.GetMousePosition())) {
						mouseOverButton = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if(InputManager.MouseLeftClick()) {
							SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
							ResetPuzzle();
						}
					} else if(botonLatitudN.OverlapPoint(Globals.GetMousePosition()) && currentLatitude > 0) {
						mouseOverButton = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if(InputManager.MouseLeftClick()) {
							SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
							// Lowering the index moves north, e.g. from 9 ("0") to 8 ("1 n").
							// RefreshPuzzle then checks whether the new pair completes the current
							// stage.
							currentLatitude--;
							StartCoroutine(RefreshPuzzle());
						}
					} else if(botonLatitudS.OverlapPoint(Globals.GetMousePosition()) && currentLatitude < latitudes.Length-1) {
						mouseOverButton = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if(InputManager.MouseLeftClick()) {
							SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
							currentLatitude++;
							StartCoroutine(RefreshPuzzle());
						}
					} else if(botonLongitudO.OverlapPoint(Globals.GetMousePosition()) && currentLongitude > 0) {
						mouseOverButton = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if(InputManager.MouseLeftClick()) {
							SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
							currentLongitude--;
							StartCoroutine(RefreshPuzzle());
						}
					} else if(botonLongitudE.OverlapPoint(Globals.GetMousePosition()) && currentLongitude < longitudes.Length-1) {
						mouseOverButton = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if(InputManager.MouseLeftClick()) {
							SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
							currentLongitude++;
							StartCoroutine(RefreshPuzzle());
						}
					}
				}
				// Restores the default pointer when no live button is under the mouse, including
				// an arrow that is disabled at its limit.
				if(!mouseOverButton) {
					Globals.punteroScript.SetPuntero("Puntero");
				}
				if(InputManager.Escape()) {
					CerrarInterfaz(true);
				}
			} else {
				Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
				if(InputManager.MouseLeftClick()) {
					CerrarInterfaz(true);
				}
				if(InputManager.Escape()) {
					CerrarInterfaz(true);
				}
			}
		}
	}

	/// <summary>
	/// Entry point when the player uses the screen. A screen already ENCENDIDA opens the puzzle
	/// directly; otherwise the screen is switched on first.
	/// </summary>
	public void Interactuar() {
		Globals.SetIdleUp();
		if("ENCENDIDA".Equals(Settings.sceneryObjects[pantalla.objectName].Status)) {
			StartCoroutine(AbrirInterfaz());
		} else {
			StartCoroutine(EncenderPantallaSub());
		}
	}

	/// <summary>
	/// Plays the interact animation, then marks the screen as on and restarts the radar at
	/// CUMULO_VERDE. If PUZZLE_RADAR_ESTADO is already RESUELTO, the puzzle is not reopened and
	/// ResolverPuzzle moves straight to the GNODROMO state.
	/// </summary>
	IEnumerator EncenderPantallaSub() {
		yield return new WaitForSeconds(0.3f);
		Globals.caminanteAnimator.Play("Interact");
		yield return new WaitForSeconds(0.45f);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/EncenderPantalla", true);
		spritePantalla.SetSprite("PantallazoCumuloVerde");
		spriteDisplay.SetSprite("DisplayCumuloVerde");
		botones.enabled = true;
		Settings.sceneryObjects[pantalla.objectName].SetStatus("ENCENDIDA", true, true);
		Settings.sceneryObjects["RadarTelescopio"].SetStatus("CUMULO_VERDE", true, true);
		Settings.sceneryObjects["BotonLatitud"].SetStatus("OPERATIVO", true, true);
		Settings.sceneryObjects["BotonLongitud"].SetStatus("OPERATIVO", true, true);
		yield return new WaitForSeconds(0.45f);
		Globals.SetIdleUp();
		if(Settings.sceneryObjects["PUZZLE_RADAR_ESTADO"].Status.Equals("RESUELTO")) {
			StartCoroutine(ResolverPuzzle());
		} else {
			StartCoroutine(AbrirInterfaz());
		}
	}

	/// <summary>
	/// ResetPuzzle runs before the delay so the coordinates and sprite are in place for the first
	/// fade frame. The text pattern is set to "00&gt;" to match t = 0.
	/// </summary>
	IEnumerator AbrirInterfaz() {
		ResetPuzzle();
		yield return new WaitForSeconds(0.5f);
		t = 0f;
		fadeIn = true;
		interfaz.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
		foreach(Text texto in textos) {
			texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "00>");
		}
	}

	private bool IsMouseOverBackground() {
		return fondoCollider.OverlapPoint(Globals.GetMousePosition());
	}

	/// <summary>
	/// Solved-state path that bypasses the interface. After the telekinesis animation and sound, it
	/// writes the GNODROMO statuses, swaps interactivity to pantallaGnodromo, and releases
	/// navigation and the interaction lock itself.
	/// </summary>
	IEnumerator ResolverPuzzle() {
		yield return new WaitForSeconds(0.5f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Back");
		yield return new WaitForSeconds(2f);
		spritePantalla.SetSprite("PantallazoGnodromo");
		spriteDisplay.SetSprite("DisplayGnodromo");
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Globals.SetIdle();
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto", true);
		yield return new WaitForSeconds(0.5f);
		Settings.sceneryObjects[pantalla.objectName].SetStatus("ENCENDIDA", true, true);
		Settings.sceneryObjects["RadarTelescopio"].SetStatus("GNODROMO", true, true);
		Settings.sceneryObjects["BotonLatitud"].SetStatus("OPERATIVO", true, true);
		Settings.sceneryObjects["BotonLongitud"].SetStatus("OPERATIVO", true, true);
		pantalla.SetInteractiveOnScenery(false);
		botonLatitud.SetInteractiveOnScenery(false);
		botonLongitud.SetInteractiveOnScenery(false);
		pantallaGnodromo.SetInteractiveOnScenery(true);
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		pantalla.objetoEscenarioScript.doing = false;
		pantalla.objetoEscenarioScript.ready = true;
	}

	/// <summary>
	/// Begins the fade-out. waitingInput is cleared at once, so no further clicks are handled
	/// during the fade. The argument is stored for the end of the fade, where true releases
	/// navigation and the scenery object.
	/// </summary>
	private void CerrarInterfaz(bool restoreInteraction) {
		this.restoreInteraction = restoreInteraction;
		BasicButtonEvents.interaction = false;
		waitingInput = false;
		t = 0f;
		fadeOut = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_PUZZLE_COMPASES");
	}

	/// <summary>
	/// Sets the shown coordinates to the pair that reached the current stage, so reopening resumes
	/// where the player was; CUMULO_VERDE starts at (9, 9), showing "0" and "0". A status that
	/// matches no branch leaves the previous indices and sprite unchanged.
	/// </summary>
	public void ResetPuzzle() {
		currentScreen = 0;
		pantallaInterfaz.scale = Vector3.one * 2f;
		if("CUMULO_VERDE".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			pantallaInterfaz.SetSprite("PantallazoCumuloVerde");
			currentLatitude = 9;
			currentLongitude = 9;
		} else if("ESTRELLAS_AZULES".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			pantallaInterfaz.SetSprite("PantallazoEstrellasAzules");
			currentLatitude = 4;
			currentLongitude = 9;
		} else if("METEOROS_BLANCOS".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			pantallaInterfaz.SetSprite("PantallazoMeteorosBlancos");
			currentLatitude = 4;
			currentLongitude = 5;
		} else if("ESTRELLA_DORADA".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			pantallaInterfaz.SetSprite("PantallazoEstrellaDorada");
			currentLatitude = 11;
			currentLongitude = 5;
		} else if("GNODROMO".Equals(Settings.sceneryObjects["RadarTelescopio"].Status)) {
			// The GNODROMO stage draws its X2 sprite at scale 1, unlike the other stages, which
			// use scale 2.
			pantallaInterfaz.scale = Vector3.one;
			pantallaInterfaz.SetSprite("PantallazoGnodromoX2");
			currentLatitude = 11;
			currentLongitude = 8;
		}
		textoLatitud.text = latitudes[currentLatitude];
		textoLongitud.text = longitudes[currentLongitude];
	}

	/// <summary>
	/// Called after each arrow click with the new indices. Each stage advances only on its one
	/// target pair: CUMULO_VERDE at (4, 9), ESTRELLAS_AZULES at (4, 5), METEOROS_BLANCOS at (11, 5)
	/// and ESTRELLA_DORADA at (11, 8). Each target is also the next stage's starting pair in
	/// ResetPuzzle.
	/// </summary>
	public IEnumerator RefreshPuzzle() {
		textoLatitud.text = latitudes[currentLatitude];
		textoLongitud.text = longitudes[currentLongitude];
		pantallaInterfaz.scale = Vector3.one * 2f;
		if("CUMULO_VERDE".Equals(Settings.sceneryObjects["RadarTelescopio"].Status) && currentLatitude==4 && currentLongitude==9) {
			// Input is paused with a waiting cursor for one second, so clicks during the advance
			// sound are ignored by Update.
			waitingInput = false;
			Settings.sceneryObjects["RadarTelescopio"].SetStatus("ESTRELLAS_AZULES", true, true);
			pantallaInterfaz.SetSprite("PantallazoEstrellasAzules");
			spritePantalla.SetSprite("PantallazoEstrellasAzules");
			spriteDisplay.SetSprite("DisplayEstrellasAzules");
			SoundManager.PlayOneShot("event:/FX/Interfaz/AvancePuzzle", true);
			Globals.punteroScript.SetPuntero("Puntero-espera");
			yield return new WaitForSeconds(1f);
			waitingInput = true;
		} else if("ESTRELLAS_AZULES".Equals(Settings.sceneryObjects["RadarTelescopio"].Status) && currentLatitude==4 && currentLongitude==5) {
			waitingInput = false;
			Settings.sceneryObjects["RadarTelescopio"].SetStatus("METEOROS_BLANCOS", true, true);
			pantallaInterfaz.SetSprite("PantallazoMeteorosBlancos");
			spritePantalla.SetSprite("PantallazoMeteorosBlancos");
			spriteDisplay.SetSprite("DisplayMeteorosBlancos");
			SoundManager.PlayOneShot("event:/FX/Interfaz/AvancePuzzle", true);
			Globals.punteroScript.SetPuntero("Puntero-espera");
			yield return new WaitForSeconds(1f);
			waitingInput = true;
		} else if("METEOROS_BLANCOS".Equals(Settings.sceneryObjects["RadarTelescopio"].Status) && currentLatitude==11 && currentLongitude==5) {
			waitingInput = false;
			Settings.sceneryObjects["RadarTelescopio"].SetStatus("ESTRELLA_DORADA", true, true);
			pantallaInterfaz.SetSprite("PantallazoEstrellaDorada");
			spritePantalla.SetSprite("PantallazoEstrellaDorada");
			spriteDisplay.SetSprite("DisplayEstrellaDorada");
			SoundManager.PlayOneShot("event:/FX/Interfaz/AvancePuzzle", true);
			Globals.punteroScript.SetPuntero("Puntero-espera");
			yield return new WaitForSeconds(1f);
			waitingInput = true;
		} else if("ESTRELLA_DORADA".Equals(Settings.sceneryObjects["RadarTelescopio"].Status) && currentLatitude==11 && currentLongitude==8) {
			waitingInput = false;
			Settings.sceneryObjects["RadarTelescopio"].SetStatus("GNODROMO", true, true);
			Settings.sceneryObjects["PUZZLE_RADAR_ESTADO"].SetStatus("RESUELTO", true, true);
			pantallaInterfaz.scale = Vector3.one;
			pantallaInterfaz.SetSprite("PantallazoGnodromoX2");
			spritePantalla.SetSprite("PantallazoGnodromo");
			spriteDisplay.SetSprite("DisplayGnodromo");
			pantalla.SetInteractiveOnScenery(false);
			botonLatitud.SetInteractiveOnScenery(false);
			botonLongitud.SetInteractiveOnScenery(false);
			pantallaGnodromo.SetInteractiveOnScenery(true);
			SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto", true);
			yield return new WaitForSeconds(1f);
			CerrarInterfaz(false);
			yield return new WaitForSeconds(1.5f);
			Globals.SetIdle();
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
			pantalla.objetoEscenarioScript.doing = false;
			pantalla.objetoEscenarioScript.ready = true;
		} else {
			// Random screen
			do {
				// Any move that matches no target shows one of the filler sprites Pantallazo1 to
				// Pantallazo5. Random.Range with int arguments excludes 6, and the loop redraws
				// until the pick differs from the screen already shown.
				nextScreen = Random.Range(1, 6);
			} while(nextScreen == currentScreen);
			currentScreen = nextScreen;
			pantallaInterfaz.SetSprite("Pantallazo" + currentScreen);
		}
	}

	/// <summary>
	/// Reports active exactly while the screen status is ENCENDIDA, which EncenderPantallaSub and
	/// ResolverPuzzle set.
	/// </summary>
	public bool IsEssenceActive () {
		return "ENCENDIDA".Equals(Settings.sceneryObjects[pantalla.objectName].Status);
	}
}
