/*
 * Serves as a "next page" button for the heard-formula list, mirroring the up button. It works
 * only while another page of formulas remains after the current one. Hovering highlights it and
 * shows a hint, and clicking raises the shared page counter, has the parent inventory redraw the
 * list and then clears the flash and hover flag.
 */
using UnityEngine;
using System.Collections;


public class FormulasEscuchadasDownScript : MonoBehaviour {

	private InventarioEsenciasScript sc;
	private SpriteRenderer back;

	 private bool mousein = false;

	// Use this for initialization
	void Start () {
		sc = Globals.inventarioEsencias.GetComponent("InventarioEsenciasScript") as InventarioEsenciasScript;
		back = GetComponent<SpriteRenderer> ();
	}
	
	
	 void OnMouseOver(){
		
		// The button is live only if the current page plus one, times the per-page count, is below
		// the total formula count; with 4 per page and 10 formulas, pages 0 and 1 pass (4 and 8)
		// but page 2 fails (12), so 2 is the last page.
		if ( !mousein && InterfacesCaminanteScript.interactionLock == false &&  ((sc.paginaEscuchadas+1)*sc.formulasEscuchadas.Count < Settings.formulas.Count)) {
			mousein = true;
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_SIGUIENTE")[0,0];
			back.color = new Color(1f,1f,1f,0.25f);
		}
	}
	
	
	 void OnMouseExit(){
		mousein = false;
		if ( InterfacesCaminanteScript.interactionLock == false &&  ((sc.paginaEscuchadas+1)*sc.formulasEscuchadas.Count < Settings.formulas.Count)) {
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
			back.color = new Color(1f,1f,1f,0f);
		}
	}
	
	 void OnMouseUpAsButton(){
		// The click repeats the same test, so the counter cannot be pushed past the last page.
		if (InterfacesCaminanteScript.interactionLock == false &&  ((sc.paginaEscuchadas+1)*sc.formulasEscuchadas.Count < Settings.formulas.Count)) {
			StartCoroutine(Down());
		}
	}
	
	IEnumerator Down(){
		Globals.punteroScript.SetPuntero("Puntero");
		Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		back.color = new Color(1f,1f,1f,0.5f);
		
		sc.paginaEscuchadas++;
		GetComponentInParent<InventarioEsenciasScript>().RefreshFormulasEscuchadas();
		
		yield return new WaitForSeconds (0.1f);
		
		back.color = new Color(1f,1f,1f,0f);
		mousein = false;
	}
}
