/*
 * Runs a puzzle where six figures are ferried between two sides, and keeps the scenery in step
 * with the puzzle's saved status. Opening the puzzle moves the camera, fades an overlay in over
 * one second and calls ResetPuzzle. While waiting for input, Update lets the player pick one or
 * two figures on the current side and confirm moving them across, after which CheckPuzzle scores
 * both sides and shows an error for a losing layout. Moving all six to the left starts
 * ResolvePuzzle, which saves RESUELTO and closes the overlay. Closing fades out, then either
 * reveals the monolith or only hands control back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleMonolitoOasisScript : MonoBehaviour, IObjetoDinamico {

	/// <summary>
	/// Scenery object whose saved status (ACTIVADO, RESUELTO or anything else) decides which layout
	/// Reset builds.
	/// </summary>
	public ObjetoScript puzzle;
	public ObjetoScript monolito;
	public ObjetoScript alfombra;
	public Transform efigiesLuna;
	public Transform efigiesSol;
	public MeshRenderer figurasInicio;
	public MeshRenderer figurasFinal;
	public BoxCollider2D pathCollider;
	public GameObject interfaz;
	public GameObject figuras;
	public GameObject error;
	public tk2dSprite interfazSprite;
	public tk2dSprite figurasInicioSprite;
	public tk2dSprite monolitoSprite;
	public SpriteRenderer fondo;
	/// <summary>
	/// Final alpha of the black backdrop; both fades interpolate between 0 and this value.
	/// </summary>
	public float fondoAlpha;
	public PuzzleMonolitoBoton reset;
	public PuzzleMonolitoBoton confirm;
	/// <summary>
	/// Right-side and left-side copies of the same six figures: index i in one array pairs with
	/// index i in the other, and a figure counts as being on a side when that side's copy has its
	/// GameObject active. Every loop reads indices 0 to 5 of both arrays.
	/// </summary>
	public PuzzleMonolitoFigura[] figurasDerecha;
	public PuzzleMonolitoFigura[] figurasIzquierda;
	public Transform indicadorDerecho;
	public Transform indicadorIzquierdo;

	/// <summary>
	/// Backdrop area; clicks outside it close the puzzle without solving it.
	/// </summary>
	BoxCollider2D fondoCollider;
	/// <summary>
	/// Update treats these as exclusive phases, checked in this order: fadeIn, then fadeOut, then
	/// waitingInput.
	/// </summary>
	bool fadeIn;
	bool fadeOut;
	bool waitingInput;
	bool mouseover;
	bool abortPuzzle;
	/// <summary>
	/// Seconds elapsed in the current fade, zeroed before each fade so it also serves as the 0 to 1
	/// lerp factor.
	/// </summary>
	float t;
	/// <summary>
	/// Either DERECHA or IZQUIERDA: the side whose figures can currently be selected and moved.
	/// </summary>
	string puzzleStatus;
	/// <summary>
	/// Indices 0 to 5 of the figures picked on the current side; never more than two, and cleared
	/// after every move or reset.
	/// </summary>
	readonly List<int> selectedFigures = new List<int>();
	Color night = new Color(0.184f, 0.298f, 0.788f);
	Color green = new Color(0f, 79f/255f, 0f);
	Color red = new Color(204f/255f, 0f, 0f);

	/// <summary>
	/// Adds default entries only when they are missing, so the key lookups in Reset, Activar and
	/// ResolvePuzzle don't throw. The shared PUZZLE_MONOLITO_OASIS_ESTADO entry starts empty with
	/// its flag set to true, while the puzzle's own entry copies the object's status and
	/// ignoreMementoMori.
	/// </summary>
	public void RegisterStatus () {

		if (!Settings.sceneryObjects.ContainsKey(puzzle.objectName)) {
			Settings.sceneryObjects.Add(puzzle.objectName, new ObjetoEstado(puzzle.status ?? "", puzzle.ignoreMementoMori));
		}
		if (!Settings.sceneryObjects.ContainsKey("PUZZLE_MONOLITO_OASIS_ESTADO")) {
			Settings.sceneryObjects.Add("PUZZLE_MONOLITO_OASIS_ESTADO", new ObjetoEstado("", true));
		}
	}

	/// <summary>
	/// Rebuilds the scenery from the saved puzzle status. RESUELTO shows the final figures and the
	/// unlocked monolith, with the effigies at x 5.62. ACTIVADO shows the locked monolith with the
	/// puzzle usable. Any other status also leaves the puzzle and carpet non-interactive and turns
	/// pathCollider on. Registration runs first because the lookups below need the entries.
	/// </summary>
	public void Reset () {

		RegisterStatus();
		puzzle.RegisterStatus();
		monolito.RegisterStatus();
		alfombra.RegisterStatus();

		if ("RESUELTO".Equals(Settings.sceneryObjects[puzzle.objectName].Status)) {
			figurasInicio.enabled = false;
			figurasFinal.enabled = true;
			puzzle.SetInteractiveOnScenery(true);
			puzzle.objetoEscenarioScript.RemoveAction("usar");
			monolito.SetInteractiveAndVisibleOnScenery(true);
			monolitoSprite.SetSprite("Monolito");
			alfombra.SetInteractiveOnScenery(true);
			pathCollider.enabled = false;
			efigiesLuna.localPosition = new Vector3(5.62f, 7.905f, 0f);
			efigiesSol.localPosition = new Vector3(5.62f, 7.715f, 0f);
		}
		else if ("ACTIVADO".Equals(Settings.sceneryObjects[puzzle.objectName].Status)) {
			figurasInicio.enabled = true;
			figurasFinal.enabled = false;
			puzzle.SetInteractiveOnScenery(true);
			puzzle.objetoEscenarioScript.AddAction("usar");
			monolito.SetInteractiveAndVisibleOnScenery(false);
			monolitoSprite.SetSprite("MonolitoBloqueado");
			alfombra.SetInteractiveOnScenery(true);
			pathCollider.enabled = false;
			efigiesLuna.localPosition = new Vector3(7.68f, 7.905f, 0f);
			efigiesSol.localPosition = new Vector3(7.68f, 7.715f, 0f);
		}
		else {
			figurasInicio.enabled = true;
			figurasFinal.enabled = false;
			puzzle.SetInteractiveOnScenery(false);
			puzzle.objetoEscenarioScript.AddAction("usar");
			monolito.SetInteractiveAndVisibleOnScenery(false);
			monolitoSprite.SetSprite("MonolitoBloqueado");
			alfombra.SetInteractiveOnScenery(false);
			pathCollider.enabled = true;
			efigiesLuna.localPosition = new Vector3(7.68f, 7.905f, 0f);
			efigiesSol.localPosition = new Vector3(7.68f, 7.715f, 0f);
		}
	}

	/// <summary>
	/// Cached once, because IsMouseOverBackground runs every frame while input is awaited.
	/// </summary>
	void Awake () {
	
		fondoCollider = fondo.GetComponent<BoxCollider2D>();
	}
	
	void Update () {

		// Fade-in: over one second the backdrop goes to fondoAlpha and both sprites go to full
		// alpha. For example, at t = 0.5 with fondoAlpha 0.8, the backdrop alpha is 0.4 and the
		// sprites are at 0.5.
		if (fadeIn) {
			t += Time.deltaTime;
			if (t < 1f) {
				fondo.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fondoAlpha), t);
				interfazSprite.color = new Color(interfazSprite.color.r, interfazSprite.color.g, interfazSprite.color.b, t);
				figurasInicioSprite.color = new Color(figurasInicioSprite.color.r, figurasInicioSprite.color.g, figurasInicioSprite.color.b, t);
			}
			else {
				// Once t reaches 1, the values snap to their end points, interaction is re-enabled
				// and the puzzle is laid out fresh. The static starting-figures sprite is then
				// hidden so only the interactive figures show.
				fondo.color = new Color(0f, 0f, 0f, fondoAlpha);
				interfazSprite.color = new Color(interfazSprite.color.r, interfazSprite.color.g, interfazSprite.color.b, 1f);
				figurasInicioSprite.color = new Color(figurasInicioSprite.color.r, figurasInicioSprite.color.g, figurasInicioSprite.color.b, 1f);
				fadeIn = false;
				Globals.punteroScript.SetPuntero("Puntero");
				BasicButtonEvents.interaction = true;
				ResetPuzzle();
				figurasInicioSprite.gameObject.SetActive(false);
			}
		}

		else if (fadeOut) {
			// Mirrors the fade-in. When it ends, the interface is hidden and abortPuzzle, set by
			// CerrarInterfaz, chooses which coroutine returns control.
			t += Time.deltaTime;
			if (t < 1f) {
				interfazSprite.color = new Color(interfazSprite.color.r, interfazSprite.color.g, interfazSprite.color.b, 1f - t);
				figurasInicioSprite.color = new Color(figurasInicioSprite.color.r, figurasInicioSprite.color.g, figurasInicioSprite.color.b, 1f - t);
				fondo.color = Color.Lerp(new Color(0f, 0f, 0f, fondoAlpha), new Color(0f, 0f, 0f, 0f), t);
			}
			else {
				fondo.color = new Color(0f, 0f, 0f, 0f);
				interfazSprite.color = new Color(interfazSprite.color.r, interfazSprite.color.g, interfazSprite.color.b, 0f);
				figurasInicioSprite.color = new Color(figurasInicioSprite.color.r, figurasInicioSprite.color.g, figurasInicioSprite.color.b, 0f);
				fadeOut = false;
				interfaz.SetActive(false);
				if(abortPuzzle) {
					StartCoroutine(AbortPuzzle());
				}
				else {
					StartCoroutine(DesbloquearMonolito());
				}
			}
		}

		else if (waitingInput) {

			// Inside the backdrop, mouseover starts false each frame and becomes true only when a
			// button is hovered; if nothing is hovered, the cursor is reset at the end.
			if (IsMouseOverBackground()) {
				mouseover = false;
				// Reset stays usable in both phases and after an error, because CheckPuzzle never
				// disables it.
				if (reset.botonCollider.OverlapPoint(Globals.GetMousePosition())) {
					mouseover = true;
					Globals.punteroScript.SetPuntero("Puntero-detecta");
					if (InputManager.MouseLeftClick()) {
						ResetPuzzle();
					}
				}
				// Right-side phase: clicking a visible figure button toggles that figure's
				// selection.
				if (puzzleStatus.Equals("DERECHA")) {
					for (int i = 0; i < 6; i++) {
						if (figurasDerecha[i].boton.activeSelf && figurasDerecha[i].botonCollider.OverlapPoint(Globals.GetMousePosition())) {
							mouseover = true;
							Globals.punteroScript.SetPuntero("Puntero-detecta");
							if (InputManager.MouseLeftClick()) {
								SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
								if (figurasDerecha[i].selected) {
									selectedFigures.Remove(i);
									figurasDerecha[i].selected = false;
								}
								else {
									selectedFigures.Add(i);
									figurasDerecha[i].selected = true;
								}
								for (int j = 0; j < 6; j++) {
									// A button stays visible if its figure is selected, or if
									// fewer than two are selected and the figure is on this side.
									// With indices 1 and 4 selected, every other button hides,
									// which caps the selection at two.
									figurasDerecha[j].boton.SetActive(selectedFigures.Contains(j) || (selectedFigures.Count < 2 && figurasDerecha[j].gameObject.activeSelf));
									figurasDerecha[j].Refresh();
								}
								// The arrow before the count points toward the left side; confirm
								// is clickable only with one or two figures selected.
								confirm.text.text = "◀️" + selectedFigures.Count + "/2";
								confirm.fondo.color = selectedFigures.Count > 0 ? green : red;
								confirm.botonCollider.enabled = selectedFigures.Count > 0;
							}
						}
					}
					if (confirm.botonCollider.enabled && confirm.botonCollider.OverlapPoint(Globals.GetMousePosition())) {
						mouseover = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if (InputManager.MouseLeftClick()) {
							// Moves each selected figure across by deactivating its right copy and
							// activating the left copy at the same index. Selection then passes to
							// the left side and both sides are rescored.
							foreach (int i in selectedFigures) {
								figurasDerecha[i].selected = false;
								figurasDerecha[i].gameObject.SetActive(false);
								figurasIzquierda[i].gameObject.SetActive(true);
								figurasIzquierda[i].Refresh();
							}
							selectedFigures.Clear();
							for (int i = 0; i < 6; i++) {
								figurasDerecha[i].boton.SetActive(false);
								figurasIzquierda[i].boton.SetActive(figurasIzquierda[i].gameObject.activeSelf);
							}
							confirm.text.text = "0/2▶️";
							confirm.fondo.color = red;
							confirm.botonCollider.enabled = false;
							puzzleStatus = "IZQUIERDA";
							CheckPuzzle();
						}
					}
				}
				else if (puzzleStatus.Equals("IZQUIERDA")) {
					for (int i = 0; i < 6; i++) {
						if (figurasIzquierda[i].boton.activeSelf && figurasIzquierda[i].botonCollider.OverlapPoint(Globals.GetMousePosition())) {
							mouseover = true;
							Globals.punteroScript.SetPuntero("Puntero-detecta");
							if (InputManager.MouseLeftClick()) {
								SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
								if (figurasIzquierda[i].selected) {
									selectedFigures.Remove(i);
									figurasIzquierda[i].selected = false;
								}
								else {
									selectedFigures.Add(i);
									figurasIzquierda[i].selected = true;
								}
								for (int j = 0; j < 6; j++) {
									figurasIzquierda[j].boton.SetActive(selectedFigures.Contains(j) || (selectedFigures.Count < 2 && figurasIzquierda[j].gameObject.activeSelf));
									figurasIzquierda[j].Refresh();
								}
								confirm.text.text = selectedFigures.Count + "/2▶️";
								confirm.fondo.color = selectedFigures.Count > 0 ? green : red;
								confirm.botonCollider.enabled = selectedFigures.Count > 0;
							}
						}
					}
					if (confirm.botonCollider.enabled && confirm.botonCollider.OverlapPoint(Globals.GetMousePosition())) {
						mouseover = true;
						Globals.punteroScript.SetPuntero("Puntero-detecta");
						if (InputManager.MouseLeftClick()) {
							foreach (int i in selectedFigures) {
								figurasIzquierda[i].selected = false;
								figurasIzquierda[i].gameObject.SetActive(false);
								figurasDerecha[i].gameObject.SetActive(true);
								figurasDerecha[i].Refresh();
							}
							selectedFigures.Clear();
							for (int i = 0; i < 6; i++) {
								figurasIzquierda[i].boton.SetActive(false);
								figurasDerecha[i].boton.SetActive(figurasDerecha[i].gameObject.activeSelf);
							}
							confirm.text.text = "◀️0/2";
							confirm.fondo.color = red;
							confirm.botonCollider.enabled = false;
							puzzleStatus = "DERECHA";
							CheckPuzzle();
						}
					}
				}
				if (!mouseover) {
					Globals.punteroScript.SetPuntero("Puntero");
				}
				// Escape closes the puzzle without solving it, as does a click outside the
				// backdrop below.
				if (InputManager.Escape()) {
					CerrarInterfaz(true);
				}
			}
			else {
				// Outside the backdrop the cursor switches to the close pointer.
				Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
				if (InputManager.MouseLeftClick()) {
					CerrarInterfaz(true);
				}
				if (InputManager.Escape()) {
					CerrarInterfaz(true);
				}
			}
		}
	}

	/// <summary>
	/// If the shared key already holds RESUELTO, restores the solved layout and sets the puzzle's
	/// own status to RESUELTO. Otherwise sets the status to ACTIVADO and shows the same usable
	/// layout that Reset builds for ACTIVADO.
	/// </summary>
	public void Activar () {

		if (Settings.sceneryObjects["PUZZLE_MONOLITO_OASIS_ESTADO"].Status.Equals("RESUELTO")) {
			figurasInicio.enabled = false;
			figurasFinal.enabled = true;
			puzzle.SetInteractiveOnScenery(true);
			puzzle.objetoEscenarioScript.RemoveAction("usar");
			monolito.SetInteractiveAndVisibleOnScenery(true);
			monolitoSprite.SetSprite("Monolito");
			alfombra.SetInteractiveOnScenery(true);
			pathCollider.enabled = false;
			Settings.sceneryObjects[puzzle.objectName].SetStatus("RESUELTO", true, true);
			efigiesLuna.localPosition = new Vector3(5.62f, 7.905f, 0f);
			efigiesSol.localPosition = new Vector3(5.62f, 7.715f, 0f);
		}
		else {
			figurasInicio.enabled = true;
			figurasFinal.enabled = false;
			puzzle.SetInteractiveOnScenery(true);
			puzzle.objetoEscenarioScript.AddAction("usar");
			monolito.SetInteractiveAndVisibleOnScenery(false);
			monolitoSprite.SetSprite("MonolitoBloqueado");
			alfombra.SetInteractiveOnScenery(true);
			pathCollider.enabled = false;
			Settings.sceneryObjects[puzzle.objectName].SetStatus("ACTIVADO", true, true);
			efigiesLuna.localPosition = new Vector3(7.68f, 7.905f, 0f);
			efigiesSol.localPosition = new Vector3(7.68f, 7.715f, 0f);
		}
	}

	/// <summary>
	/// Puts all six figures on the right with their buttons shown, then clears the selection, the
	/// error panel and the indicator colours, and turns input on. CheckPuzzle then sizes both bars
	/// at 0.5: the right side holds 3 of indices 0 to 2 out of 6 figures, and the empty left side
	/// defaults to 0.5.
	/// </summary>
	void ResetPuzzle () {

		waitingInput = true;
		puzzleStatus = "DERECHA";
		selectedFigures.Clear();
		error.SetActive(false);
		confirm.text.text = "◀️0/2";
		confirm.fondo.color = red;
		confirm.botonCollider.enabled = false;
		for (int i = 0; i < 6; i++) {
			figurasDerecha[i].selected = false;
			figurasDerecha[i].boton.SetActive(true);
			figurasDerecha[i].gameObject.SetActive(true);
			figurasDerecha[i].Refresh();
			figurasIzquierda[i].selected = false;
			figurasIzquierda[i].boton.SetActive(false);
			figurasIzquierda[i].gameObject.SetActive(false);
			figurasIzquierda[i].Refresh();
		}
		figuras.SetActive(true);
		indicadorDerecho.GetComponent<SpriteRenderer>().color = night;
		indicadorIzquierdo.GetComponent<SpriteRenderer>().color = night;
		CheckPuzzle();
	}

	/// <summary>
	/// Scores each side as the share of indices 0 to 2 among the figures on that side; an empty
	/// side scores 0.5. A side fails when its score is above 0.5 while any of indices 3 to 5 is
	/// also there. For example, a right side holding 0, 1 and 3 scores 2/3 ≈ 0.67, so its bar
	/// scales to 40, its x becomes 0.73 + 0.2 = 0.93, and the error is shown.
	/// </summary>
	void CheckPuzzle () {

		// Floats, so the ratios below divide without integer truncation.
		float figurasActivasDerecha = 0, figurasDesiertosDerecha = 0, figurasActivasIzquierda = 0, figurasDesiertosIzquierda = 0;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto", true);
		// The first loop counts right-side indices 0 to 2 into figurasActivasDerecha and left-side
		// indices 0 to 2 into figurasDesiertosIzquierda; the second loop counts indices 3 to 5 on
		// each side.
		for (int i = 0; i < 3; i++) {
			if (figurasDerecha[i].gameObject.activeSelf) {
				figurasActivasDerecha++;
			}
			if (figurasIzquierda[i].gameObject.activeSelf) {
				figurasDesiertosIzquierda++;
			}
		}
		for (int i = 3; i < 6; i++) {
			if (figurasDerecha[i].gameObject.activeSelf) {
				figurasDesiertosDerecha++;
			}
			if (figurasIzquierda[i].gameObject.activeSelf) {
				figurasActivasIzquierda++;
			}
		}
		float puntuacionDerecha;
		if (figurasActivasDerecha == 0 && figurasDesiertosDerecha == 0) {
			puntuacionDerecha = 0.5f;
		}
		else {
			puntuacionDerecha = figurasActivasDerecha / (figurasActivasDerecha + figurasDesiertosDerecha);
		}
		indicadorDerecho.localScale = new Vector3(puntuacionDerecha * 60f, 5f, 1f);
		indicadorDerecho.localPosition = new Vector3(0.73f + puntuacionDerecha * 0.3f, -0.065f, 0f);
		// A failed layout hides every figure button, leaving only reset, shows the error panel and
		// turns confirm off and red. Both sides can fail in the same check.
		if (puntuacionDerecha > 0.5 && figurasDesiertosDerecha > 0) {
			SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleError", true);
			indicadorDerecho.GetComponent<SpriteRenderer>().color = red;
			for (int i = 0; i < 6; i++) {
				figurasDerecha[i].boton.SetActive(false);
				figurasIzquierda[i].boton.SetActive(false);
			}
			error.SetActive(true);
			confirm.text.text = "";
			confirm.fondo.color = red;
			confirm.botonCollider.enabled = false;
		}
		float puntuacionIzquierda;
		if (figurasDesiertosIzquierda == 0 && figurasActivasIzquierda == 0) {
			puntuacionIzquierda = 0.5f;
		}
		else {
			puntuacionIzquierda = figurasDesiertosIzquierda / (figurasDesiertosIzquierda + figurasActivasIzquierda);
		}
		indicadorIzquierdo.localScale = new Vector3(puntuacionIzquierda * 60f, 5f, 1f);
		indicadorIzquierdo.localPosition = new Vector3(-1.33f + puntuacionIzquierda * 0.3f, -0.065f, 0f);
		if (puntuacionIzquierda > 0.5f && figurasActivasIzquierda > 0) {
			SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleError", true);
			indicadorIzquierdo.GetComponent<SpriteRenderer>().color = red;
			for (int i = 0; i < 6; i++) {
				figurasDerecha[i].boton.SetActive(false);
				figurasIzquierda[i].boton.SetActive(false);
			}
			error.SetActive(true);
			confirm.text.text = "";
			confirm.fondo.color = red;
			confirm.botonCollider.enabled = false;
		}
		// The puzzle is solved only when every left-side copy is active, that is, when all six
		// figures have crossed.
		bool todosActivos = true;
		for (int i = 0; i < 6; i++) {
			if (!figurasIzquierda[i].gameObject.activeSelf) {
				todosActivos = false;
			}
		}
		if (todosActivos) {
			StartCoroutine(ResolvePuzzle());
		}
	}

	/// <summary>
	/// Stops input, switches to the final figures and effigy positions, and saves RESUELTO under
	/// both the puzzle's key and the shared key. After one second it closes without aborting, so
	/// DesbloquearMonolito runs when the fade-out ends.
	/// </summary>
	IEnumerator ResolvePuzzle () {

		waitingInput = false;
		figurasInicio.enabled = false;
		figurasFinal.enabled = true;
		confirm.text.text = "";
		confirm.fondo.color = green;
		puzzle.SetInteractiveOnScenery(true);
		puzzle.objetoEscenarioScript.RemoveAction("usar");
		efigiesLuna.localPosition = new Vector3(5.62f, 7.905f, 0f);
		efigiesSol.localPosition = new Vector3(5.62f, 7.715f, 0f);
		Settings.sceneryObjects[puzzle.objectName].SetStatus("RESUELTO", true, true);
		Settings.sceneryObjects["PUZZLE_MONOLITO_OASIS_ESTADO"].SetStatus("RESUELTO", true, true);
		SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto", true);
		yield return new WaitForSeconds(1f);
		CerrarInterfaz(false);
	}

	/// <summary>
	/// Starts a camera move with (0, 3.4), then swaps in the unlocked monolith and holds for two
	/// seconds. After a move with (0, 0.25), it restores navigation and the puzzle object's flags.
	/// </summary>
	IEnumerator DesbloquearMonolito () {

		figurasInicioSprite.transform.localPosition = new Vector3(1.03f, 0.18f, 0f);
		Globals.moveCamScript.Move(new Vector2(0f, 3.4f), 1f);
		// WaitWhile polls IsActive every frame, so the next step starts only after the camera move
		// ends.
		yield return new WaitWhile(Globals.moveCamScript.IsActive);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/EstatuasPalacioIn", true);
		monolitoSprite.SetSprite("Monolito");
		monolito.SetInteractiveAndVisibleOnScenery(true);
		yield return new WaitForSeconds(2f);
		Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1f);
		yield return new WaitWhile(Globals.moveCamScript.IsActive);
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		puzzle.objetoEscenarioScript.doing = false;
		puzzle.objetoEscenarioScript.ready = true;
	}

	/// <summary>
	/// Public entry point; the work runs as a coroutine because it has to wait for the camera.
	/// </summary>
	public void AbrirInterfaz () {

		StartCoroutine(AbrirInterfazSub());
	}

	/// <summary>
	/// The fade-in starts only after the camera move completes; t is zeroed first so Update's fade
	/// begins from transparent.
	/// </summary>
	IEnumerator AbrirInterfazSub () {

		Globals.SetIdleUp();
		Globals.moveCamScript.Move(new Vector2(0f, 0.5f), 1f);
		yield return new WaitWhile(Globals.moveCamScript.IsActive);
		t = 0f;
		fadeIn = true;
		interfaz.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
	}

	/// <summary>
	/// Stores the choice, which Update reads when the fade-out ends. Clearing waitingInput and
	/// setting fadeOut switch Update from input handling to fading on the next frame. The
	/// starting-figures sprite is shown again so it fades out with the interface.
	/// </summary>
	void CerrarInterfaz (bool abortPuzzle) {

		this.abortPuzzle = abortPuzzle;
		if (!abortPuzzle) {
			figurasInicioSprite.transform.localPosition = new Vector3(-1.03f, 0.18f, 0f);
		}
		BasicButtonEvents.interaction = false;
		waitingInput = false;
		t = 0f;
		fadeOut = true;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		figuras.SetActive(false);
		figurasInicioSprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns control without touching the monolith: a camera move with (0, 0.25), then the same
	/// navigation and object flags that DesbloquearMonolito sets at its end.
	/// </summary>
	IEnumerator AbortPuzzle () {

		Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1f);
		yield return new WaitWhile(Globals.moveCamScript.IsActive);
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		puzzle.objetoEscenarioScript.doing = false;
		puzzle.objetoEscenarioScript.ready = true;
	}

	/// <summary>
	/// Hover and click handling for the puzzle runs only inside this area; outside it, a click
	/// closes the puzzle.
	/// </summary>
	bool IsMouseOverBackground () {

		return fondoCollider.OverlapPoint(Globals.GetMousePosition());
	}
}
