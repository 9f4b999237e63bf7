/*
 * Top bar that slides in when the mouse lingers near the top of the screen and slides out when it
 * stays below it. Update does nothing while interaction is locked or meditation is on. Otherwise
 * it refreshes the sleep button, tracks whether the mouse is over the bar and runs the open and
 * close timers. Show and Hide move the bar between y 157 and 113 through MovingScript and open or
 * close the object inventory. Buttons report hover through MouseOverButton and MouseExitButton,
 * and Update turns the stored index into pointer, highlight and label.
 */
using UnityEngine;
using System.Collections;

public class BarraSuperiorScript : MonoBehaviour {

	/// <summary>
	/// Each value indexes both buttons and backs, so both arrays must follow this order.
	/// </summary>
	public enum BUTTONS{MEMENTO_MORI, DORMIR, SOLTAR, USAR_EN_MI, MEDITAR, MAPA, ARCHIVO, LOGROS, SALIR};
	public float waitForOpen, waitForClose;
	public GameObject canvasObject, interfazReloj;
	public tk2dClippedSprite reloj, barraReloj;
	public RectTransform barraRelojPosition;
	public GameObject[] buttons, backs;

	/// <summary>
	/// opening and closing are true only while Show or Hide is running its slide.
	/// </summary>
	public static bool mouseOverTopbar, opened, opening, closing;
	public static bool soltar; // si algún objeto que está en inventario se puede soltar en el escenario, para que se ilumine su botón
	// Si algún objeto que esté en inventario se puede usar sobre mí, para que se ilumine su botón
	// Si se está cerca (5 metros) de arcon y tiene varios objetos
	// Tiene que haber huecos libres en arcon
	// El inventario no puede estar vacío
	public static bool usarEnMi;
	public static bool dormir;

	private MovingScript movingScript;
	private float mousePosY, barraRelojPosY;
	private float t;
	private bool doing;
	/// <summary>
	/// Set by MouseOverButton and reset to -1 at the end of Update whenever the bar is open,
	/// hovered and not closing.
	/// </summary>
	private int overIndex;

	void Awake(){
		movingScript = canvasObject.GetComponent<MovingScript>();
		Reset();
	}

	void Start(){
		barraReloj.gameObject.SetActive(Settings.memento);
	}

	/// <summary>
	/// Both flags are cleared here, so those buttons stay dimmed and show the error pointer until
	/// something sets them true.
	/// </summary>
	private void Reset(){
		soltar = false;
		usarEnMi = false;
		overIndex = -1;
		buttons[(int)BUTTONS.SOLTAR].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.25f);
		buttons[(int)BUTTONS.USAR_EN_MI].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.25f);
		// Loops over buttons.Length but indexes backs, so backs needs at least as many entries.
		for(int i = 0; i < buttons.Length; i++) backs[i].SetActive(false);
	}

	void Update(){
		if (InterfacesCaminanteScript.interactionLock || InterfacesCaminanteScript.meditation) return;

		// Sleeping is allowed while the in-game seconds are before the GameNight period's outStart
		// hour, converted to seconds.
		dormir = Settings.seconds < TimeScript.HourToGameSeconds(TimeScript.timePeriods["GameNight"].outStart); // al estar amananeciendo se puede ir a dormir
		if (dormir) {
			buttons[(int)BUTTONS.DORMIR].GetComponent<tk2dSprite>().color = Color.white;
		} else { 
			buttons[(int)BUTTONS.DORMIR].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.25f);
		}

		mousePosY = Globals.GetMousePosition().y;
		barraRelojPosY = Globals.cam.ScreenToWorldPoint(barraRelojPosition.position).y;
		if(opened || opening){
			// The bar zone is anything above 0.44 world units below the clock bar's y.
			if(mousePosY >= (barraRelojPosY - 0.44f)){
				if(!mouseOverTopbar){
					Globals.punteroScript.SetPuntero("Puntero");
					// Only on first entering the zone are the pointer reset and the identification
					// label hidden.
					Globals.interfazIdentificacion.SetActive(false);
				}
				mouseOverTopbar = true;
			}else{
				mouseOverTopbar = false;
			}
		}else{
			mouseOverTopbar = false;
		}

		if(!doing){
			if(opened){
				// Close timer: t grows while the mouse is below the zone and resets to 0 when it
				// returns; at waitForClose Hide starts.
				if(mousePosY < (barraRelojPosY - 0.44f)){
					t += Time.deltaTime;
				}else{
					t = 0;
				}
				if(t >= waitForClose){
					// Hide sets doing before its first yield, so the coroutine is not started
					// again on the next frame.
					StartCoroutine(Hide());
				}
			}else if (!CaminanteObjetosScript.planoAstral && !CaminanteObjetosScript.invisible) { // En plano Astral no puedes usar la interfaz del tiempo y objetos
				// Opening needs the mouse above 0.04 units under the bar's y, a thinner band than
				// the 0.44 used while open.
				if(mousePosY > barraRelojPosY - 0.04f){
					t += Time.deltaTime;
				}else{
					t = 0f;
				}
				if(t >= waitForOpen){
					StartCoroutine(Show());
				}
			}
		}

		if(opened && mouseOverTopbar && !closing){
			if(overIndex >= 0){
				if(buttons[overIndex].activeSelf){
					// A hovered button whose action is unavailable shows the error pointer, with
					// no highlight or label.
					if((overIndex == (int)BUTTONS.SOLTAR && !soltar) || (overIndex == (int)BUTTONS.USAR_EN_MI && !usarEnMi) || (overIndex == (int)BUTTONS.DORMIR && !dormir)){
						Globals.punteroScript.SetPuntero("Puntero-error");
					}else{
						Globals.punteroScript.SetPunteroExt("Puntero-detecta");
						backs[overIndex].SetActive(true);
						Globals.textoIdentificacion.GetComponent<TextMesh>().text = GetButtonText(overIndex);
						Globals.interfazIdentificacion.SetActive(true);
					}
				}
			}
			// The index is cleared after each use, so the highlight follows only an index that is
			// reported again.
			overIndex = -1;
		}
	}

	public IEnumerator Show(){
		t = 0f;
		doing = true;
		opening = true;
		barraReloj.gameObject.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero");
		Globals.interfazIdentificacion.SetActive(false);

		// Button visibility is set before sliding in, so it reflects the current settings each
		// time.
		SetFeatures();

		Globals.caminante.GetComponent<InterfacesCaminanteScript>().OpenObjectInventory();
		SoundManager.PlayOneShot("event:/FX/Interfaz/BarraSuperiorIn");
		movingScript.enabled = false;
		movingScript.from = new Vector2(0, 157f);
		movingScript.to = new Vector2(0, 113f);
		movingScript.enabled = true;
		// Waits the slide duration plus 0.1 s before marking the bar open.
		yield return new WaitForSeconds(movingScript.duration + 0.1f);

		opened = true;
		opening = false;
		doing = false;
	}

	public void SetFeatures() {
		buttons[(int)BUTTONS.MEDITAR].SetActive(Settings.meditation);
		buttons[(int)BUTTONS.MEMENTO_MORI].SetActive(Settings.mementoMori);
		// The sleep button shares the memento mori setting.
		buttons[(int)BUTTONS.DORMIR].SetActive(Settings.mementoMori);

		// The map appears with the dev flag, or once the Plataformas object has status ABIERTAS.
		if(DevController._mementoMori || (Settings.sceneryObjects.ContainsKey("Plataformas") && "ABIERTAS".Equals(Settings.sceneryObjects["Plataformas"].Status))){
			buttons[(int)BUTTONS.MAPA].SetActive(true);
		}else{
			buttons[(int)BUTTONS.MAPA].SetActive(false);
		}

		interfazReloj.SetActive(Settings.memento);
	}

	public IEnumerator Hide(){
		t = 0f;
		doing = true;
		closing = true;
		Globals.interfazDescripciones.SetActive(false);
		StartCoroutine(Globals.caminante.GetComponent<InterfacesCaminanteScript>().CloseObjectInventory());
		SoundManager.PlayOneShot("event:/FX/Interfaz/BarraSuperiorOut");
		movingScript.enabled = false;
		movingScript.from = new Vector2(0, 113f);
		movingScript.to = new Vector2(0, 157f);
		movingScript.enabled = true;
		yield return new WaitForSeconds(movingScript.duration + 0.1f);

		// Reset runs only after the slide has ended.
		Reset();
		barraReloj.gameObject.SetActive(Settings.memento);
		opened = false;
		closing = false;
		doing = false;
	}

	public void MouseOverButton(int index){
		overIndex = index;
	}

	public void MouseExitButton(int index){
		overIndex = -1; // Por si se abre el menú con el ratón sobre el botón anterior en vez de seguir frente a él, que se desactivara...
		if(!InterfacesCaminanteScript.interactionLock && opened){
			Globals.punteroScript.SetPuntero("Puntero");
			backs[index].SetActive(false);
			Globals.interfazIdentificacion.SetActive(false);
		}
	}

	private string GetButtonText(int index){
		switch(index){
		case (int)BUTTONS.MEMENTO_MORI:
			return Globals.GetTexts("text:/BOTON_MEMENTO")[0, 0];
		case (int)BUTTONS.DORMIR:
			return Globals.GetTexts("text:/BOTON_AVANZAR")[0, 0];
		case (int)BUTTONS.SOLTAR:
			return Globals.GetTexts("text:/BOTON_SOLTAR")[0, 0] + " " + Globals.inventarioObjetos.GetComponent<InventarioObjetosScript>().GetCurrentObjectText();
		case (int)BUTTONS.USAR_EN_MI:
			return Globals.GetTexts("text:/BOTON_USAR_EN_MI")[0, 0] + " " + Globals.inventarioObjetos.GetComponent<InventarioObjetosScript>().GetCurrentObjectText();
		case (int)BUTTONS.MEDITAR:
			return Globals.GetTexts("text:/BOTON_MEDITAR")[0, 0];
		case (int)BUTTONS.MAPA:
			return Globals.GetTexts("text:/BOTON_MAPA")[0, 0];
		case (int)BUTTONS.ARCHIVO:
			return Globals.GetTexts("text:/BOTON_ARCHIVO")[0, 0];
		case (int)BUTTONS.LOGROS:
			return Globals.GetTexts("text:/BOTON_LOGROS")[0, 0];
		case (int)BUTTONS.SALIR:
			return Globals.GetTexts("text:/BOTON_SALIR")[0, 0];
		}
		// Indices outside the enum give an empty label.
		return "";
	}
}
