/*
 * Serves as a "previous page" button for the heard-formula list. Hovering highlights it and shows
 * a hint, and clicking lowers the shared page counter and has the parent inventory redraw that
 * list. Every handler is gated on no interface lock and a page above zero, so the counter stays at
 * zero or above.
 */
using UnityEngine;
using System.Collections;


public class FormulasEscuchadasUpScript : MonoBehaviour {

	private InventarioEsenciasScript sc;
	private SpriteRenderer back;

	 /// <summary>
	 /// Keeps the hover setup from repeating on every OnMouseOver frame until the pointer leaves or
	 /// a click completes.
	 /// </summary>
	 private bool mousein = false;

	// Use this for initialization
	void Start () {
		sc = Globals.inventarioEsencias.GetComponent("InventarioEsenciasScript") as InventarioEsenciasScript;
		back = GetComponent<SpriteRenderer> ();
	}
	
	 void OnMouseOver(){
		
		if ( !mousein && InterfacesCaminanteScript.interactionLock == false &&  sc.paginaEscuchadas > 0) {
			mousein = true;
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_ANTERIOR")[0,0];
			back.color = new Color(1f,1f,1f,0.25f);
		}
	}
	
	
	 void OnMouseExit(){
		mousein = false;
		if (InterfacesCaminanteScript.interactionLock == false && sc.paginaEscuchadas > 0) {
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
			back.color = new Color(1f,1f,1f,0f);
		}
	}
	
	 void OnMouseUpAsButton(){
		if (InterfacesCaminanteScript.interactionLock == false &&  sc.paginaEscuchadas > 0) {
			StartCoroutine(Up());
		}
	}
	
	IEnumerator Up(){
		Globals.punteroScript.SetPuntero("Puntero");
		Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		// Flash shown for 0.1 seconds, then reset along with the hover flag.
		back.color = new Color(1f,1f,1f,0.5f);
		
		sc.paginaEscuchadas--;
		GetComponentInParent<InventarioEsenciasScript>().RefreshFormulasEscuchadas();
		
		yield return new WaitForSeconds (0.1f);
		
		back.color = new Color(1f,1f,1f,0f);
		mousein = false;
	}
}
