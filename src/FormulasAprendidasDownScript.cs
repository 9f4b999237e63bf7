/*
 * A button that moves the learned formulas list of the essences inventory forward by one page. It
 * is active only while another page exists: with 6 slots, page 0 and 7 forged objects, 1 × 6 < 7,
 * so it is active. With 6 forged objects it is not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Boton del inventario de esencias para avanzar de pagina las formulas aprendidas.
 * */
public class FormulasAprendidasDownScript : MonoBehaviour {
    
    private InventarioEsenciasScript sc;
	private SpriteRenderer back;

	private bool mousein;

    
    // Asignar controlador.
    void Start () {
        // The controller is looked up through Globals when the button starts.
        sc = Globals.inventarioEsencias.GetComponent<InventarioEsenciasScript>();
		back = GetComponent<SpriteRenderer>();
    }
    
	void OnMouseOver() {
		if (!mousein && !InterfacesCaminanteScript.interactionLock && (sc.paginaAprendidas + 1) * sc.formulasAprendidas.Count < Settings.forgedObjects.Count) {
			mousein = true;
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_SIGUIENTE", null)[0, 0];
			back.color = new Color(1, 1, 1, 0.25f);
		}
	}
	
    void OnMouseExit() {
		mousein = false;
        if (!InterfacesCaminanteScript.interactionLock && (sc.paginaAprendidas + 1) * sc.formulasAprendidas.Count < Settings.forgedObjects.Count) {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
			back.color = new Color(1, 1, 1, 0);
        }
    }
    
    // Avanzar de pagina las formulas aprendidas.
    void OnMouseUpAsButton() {
        if (!InterfacesCaminanteScript.interactionLock && (sc.paginaAprendidas + 1) * sc.formulasAprendidas.Count < Settings.forgedObjects.Count) {
            StartCoroutine(Down());
        }
    }

    private IEnumerator Down() {

		Globals.punteroScript.SetPuntero("Puntero");
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		// The 0.5 tint shows for 0.1 seconds as click feedback, then the button goes back to
		// clear.
		back.color = new Color(1, 1, 1, 0.5f);
        sc.paginaAprendidas += 1;
        GetComponentInParent<InventarioEsenciasScript>().RefreshFormulasAprendidas();
		yield return new WaitForSeconds(0.1f);
		back.color = new Color(1, 1, 1, 0);
        // Cleared after the flash, so the next hover checks again whether a further page exists.
        mousein = false;
    }

}
