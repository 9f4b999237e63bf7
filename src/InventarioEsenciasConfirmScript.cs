/*
 * Confirm button in the essence inventory: hovering shows the confirm hint, and clicking asks the
 * parent inventory to Forge and clears the description.
 */
using UnityEngine;

public class InventarioEsenciasConfirmScript : MonoBehaviour {

    void OnMouseOver()
    {
        Globals.punteroScript.SetPunteroExt("Puntero-detecta");
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_CONFIRMAR")[0, 0];
    }

    void OnMouseExit()
    {
        Globals.punteroScript.SetPuntero("Puntero");
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
    }

    void OnMouseUpAsButton()
    {
        GetComponentInParent<InventarioEsenciasScript>().Forge();
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
    }
}
