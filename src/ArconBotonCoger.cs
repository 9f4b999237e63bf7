/*
 * Button in the vault interface that moves the selected vault item into the inventory. Slot
 * indices at or above Globals.inventoryMax belong to the vault and those below it to the
 * inventory. Hovering a vault selection lights the back sprite and shows the take text with the
 * item's description. Any other selection shows the error pointer. A click moves one unit and asks
 * the interface to refresh its icons.
 */
using UnityEngine;

public class ArconBotonCoger : MonoBehaviour {
	
	public InterfazArconScript arcon;
	public GameObject back;

	/// <summary>
	/// Clears the highlight whenever this object is disabled, so it is not still lit the next time
	/// the interface opens.
	/// </summary>
	private void OnDisable(){
		back.SetActive(false);
	}

	private void OnMouseOver(){
		if(InterfazArconScript.opened){
			if(arcon.selectedIndex >= Globals.inventoryMax){
				back.SetActive(true);
				Globals.punteroScript.SetPunteroExt("Puntero-detecta");
				// Objects tracked as scenery show their current description row, and others fall
				// back to row 0.
				if(Settings.sceneryObjects.ContainsKey(arcon.slots[arcon.selectedIndex].objectName)){
	                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/ACCION_COGER")[0, 0] + " " + ObjetosScript.dictionary[arcon.slots[arcon.selectedIndex].objectName].descriptions[Settings.sceneryObjects[arcon.slots[arcon.selectedIndex].objectName].currentDescription, 0];
				}else{
	                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/ACCION_COGER")[0, 0] + " " + ObjetosScript.dictionary[arcon.slots[arcon.selectedIndex].objectName].descriptions[0, 0];
				}
				Globals.interfazIdentificacion.SetActive(true);
				return;
			}
			Globals.punteroScript.SetPuntero("Puntero-error"); 
			return;
		}
	}

	private void OnMouseExit(){
		if(InterfazArconScript.opened){
			back.SetActive(false);
			Globals.punteroScript.SetPuntero("Puntero");
			Globals.interfazIdentificacion.SetActive(false);
		}
	}

	private void OnMouseUpAsButton(){
		if(InterfazArconScript.opened && arcon.selectedIndex >= Globals.inventoryMax){
			// Runs first to clear the hover visuals before the slot contents change.
			OnMouseExit();
            Settings.inventoryObjects.Add(arcon.slots[arcon.selectedIndex].objectName);
            // The vault keeps a count per name. Above 1 the count is decremented, and at 1 the
            // entry is removed, so a stored count never drops to 0.
            if (Settings.vaultObjects[arcon.slots[arcon.selectedIndex].objectName] > 1) {
                Settings.vaultObjects[arcon.slots[arcon.selectedIndex].objectName]--;
            }else{
                Settings.vaultObjects.Remove(arcon.slots[arcon.selectedIndex].objectName);
            }
			arcon.RefreshIcons(arcon.slots[arcon.selectedIndex].objectName, "inventory");
		}
	}
}
