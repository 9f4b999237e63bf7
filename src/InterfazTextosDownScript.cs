/*
 * Drives the next-page arrow of the text panel: hovering shows a down-arrow pointer, and a click
 * or the PageDown key calls PageDown, in each case only while the panel is opened, not paging and
 * not on its last description.
 */
using UnityEngine;

//! Script del botón de siguiente texto.
public class InterfazTextosDownScript : MonoBehaviour {
    //! Script de la interfaz de los textos.
    public InterfazTextosScript interfazTextos;
    //! El ratón está encima del botón.
    private bool mouseIn;
    //! Script padre de la interfaz de los textos.
    private InterfazTextosScript interfaz;

    void Awake() {
        interfaz = GetComponentInParent<InterfazTextosScript>();
    }

    void OnMouseOver() {
        // currentDesc below descriptions.GetLength(0) - 1 means a later page exists; with 3
        // descriptions, indexes 0 and 1 qualify. mouseIn keeps the pointer from being set again on
        // every frame.
        if (interfaz.opened && !interfaz.paging && !mouseIn && Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc < Globals.interfazTextos.GetComponent<InterfazTextosScript>().descriptions.GetLength(0) - 1) {
            mouseIn = true;
            Globals.punteroScript.SetPunteroAccion("PunteroTexto/Abajo");
        }
    }

    void OnMouseExit() {
        mouseIn = false;
        if (Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc < Globals.interfazTextos.GetComponent<InterfazTextosScript>().descriptions.GetLength(0) - 1) {
            Globals.punteroScript.SetPuntero("Puntero");
        }
    }

    void OnMouseUpAsButton() {
        mouseIn = false;
        if (interfaz.opened && !interfaz.paging && Globals.interfazTextos.GetComponent<InterfazTextosScript>().currentDesc < Globals.interfazTextos.GetComponent<InterfazTextosScript>().descriptions.GetLength(0) - 1) {
            Globals.punteroScript.SetPunteroAccion("PunteroTexto/AbajoClick");
            interfazTextos.PageDown();
        }
    }

    void Update() {
        // The PageDown key reuses the click handler, so the same checks apply.
        if (InputManager.PageDown()) {
            OnMouseUpAsButton();
        }
    }
}
