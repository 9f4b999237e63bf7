/*
 * Serves as a "previous page" button for the learned-formula list. While no interface lock is set
 * and the page is above zero, hovering highlights it and shows a hint. Clicking lowers the shared
 * page counter and asks the parent inventory to redraw the list, so this button can never take the
 * page below zero.
 */
using UnityEngine;
using System.Collections;


public class FormulasAprendidasUpScript : MonoBehaviour {

	private InventarioEsenciasScript sc;
	private SpriteRenderer back;

	 /// <summary>
	 /// Set on the first hover frame so the per-frame OnMouseOver work runs once; cleared on exit
	 /// and when the click coroutine ends.
	 /// </summary>
	 private bool mousein = false;

	// Use this for initialization
	void Start () {
		sc = Globals.inventarioEsencias.GetComponent("InventarioEsenciasScript") as InventarioEsenciasScript;
		back = GetComponent<SpriteRenderer> ();
	}
	
	 void OnMouseOver(){
		
		if ( !mousein && InterfacesCaminanteScript.interactionLock == false &&  sc.paginaAprendidas > 0 ) {
			mousein = true;
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_ANTERIOR")[0,0];
			back.color = new Color(1f,1f,1f,0.25f);
		}
	}
	
	
	 void OnMouseExit(){
		mousein = false;
		if (InterfacesCaminanteScript.interactionLock == false && sc.paginaAprendidas > 0) {
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
			back.color = new Color(1f,1f,1f,0f);
		}
	}
	
	 void OnMouseUpAsButton(){
		if (InterfacesCaminanteScript.interactionLock == false &&  sc.paginaAprendidas > 0) {
			StartCoroutine(Up());
		}
	}
	
	IEnumerator Up(){
		Globals.punteroScript.SetPuntero("Puntero");
		Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		// A half-opaque flash marks the press and is cleared after the 0.1 second wait below.
		back.color = new Color(1f,1f,1f,0.5f);
		
		sc.paginaAprendidas--;
		GetComponentInParent<InventarioEsenciasScript>().RefreshFormulasAprendidas();
		
		yield return new WaitForSeconds (0.1f);
		
		back.color = new Color(1f,1f,1f,0f);
		mousein = false;
	}
}
