/*
 * Handles the text panel's previous-page control: hovering shows an up cursor, and a click or the
 * PageUp input turns back one page, but only while the panel is open, not turning a page, and past
 * its first page.
 */
using UnityEngine;

public class InterfazTextosUpScript : MonoBehaviour {
	public InterfazTextosScript interfazTextos;

	private bool mouseIn;
	private InterfazTextosScript interfaz;

	void Awake () {
		interfaz = GetComponentInParent<InterfazTextosScript>();
	}

	void OnMouseOver () {
		if (interfaz.opened && !interfaz.paging && !mouseIn) {
			// The page index comes from Globals.interfazTextos, while the open and paging flags
			// come from the parent panel found in Awake.
			if (Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc > 0) {
				// mouseIn stops the cursor from being set again on every hover frame.
				mouseIn = true;
				Globals.punteroScript.SetPunteroAccion("PunteroTexto/Arriba");
			}
		}
	}

	void OnMouseExit () {
		mouseIn = false;
		if (Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc > 0) {
			Globals.punteroScript.SetPuntero("Puntero");
		}
	}

	void OnMouseUpAsButton () {
		mouseIn = false;
		if (interfaz.opened && !interfaz.paging) {
			if (Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc > 0) {
				Globals.punteroScript.SetPunteroAccion("PunteroTexto/ArribaClick");
				interfazTextos.PageUp();
			}
		}
	}

	void Update () {
		// The keyboard input reuses the click handler, so the same guards apply.
		if (InputManager.PageUp()) {
			OnMouseUpAsButton();
		}
	}
}
