/*
 * Moves the selected inventory item, a slot index from 0 to Globals.inventoryMax - 1, into the
 * vault. Hovering a valid selection lights the back sprite and shows the drop text with the item's
 * description. Any other selection, including none, shows the error pointer instead. A click
 * removes one copy from the inventory list, adds one to the vault's per-name count and refreshes
 * the icons.
 */
using UnityEngine;

public class ArconBotonDejar : MonoBehaviour {
	
	public InterfazArconScript arcon;
	public GameObject back;

	private void OnDisable(){
		back.SetActive(false);
	}

	private void OnMouseOver(){
		if(InterfazArconScript.opened){
			// A negative selectedIndex means no slot is chosen (Select tests >= 0 before clearing
			// the old slot), hence the lower bound.
			if(arcon.selectedIndex >= 0 && arcon.selectedIndex < Globals.inventoryMax){
				back.SetActive(true);
				Globals.punteroScript.SetPunteroExt("Puntero-detecta");
				if(Settings.sceneryObjects.ContainsKey(arcon.slots[arcon.selectedIndex].objectName)){
	                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/BOTON_SOLTAR")[0, 0] + " " + ObjetosScript.dictionary[arcon.slots[arcon.selectedIndex].objectName].descriptions[Settings.sceneryObjects[arcon.slots[arcon.selectedIndex].objectName].currentDescription, 0];
				}else{
	                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/BOTON_SOLTAR")[0, 0] + " " + ObjetosScript.dictionary[arcon.slots[arcon.selectedIndex].objectName].descriptions[0, 0];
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
		if(InterfazArconScript.opened && arcon.selectedIndex >= 0 && arcon.selectedIndex < Globals.inventoryMax){
			OnMouseExit();
            // List.Remove drops only the first matching entry, so an item held twice loses one
            // copy.
            Settings.inventoryObjects.Remove(arcon.slots[arcon.selectedIndex].objectName);
            // A new name starts at count 1, and an existing one is incremented, e.g. a count of 2
            // becomes 3.
            if (Settings.vaultObjects.ContainsKey(arcon.slots[arcon.selectedIndex].objectName)) {
                Settings.vaultObjects[arcon.slots[arcon.selectedIndex].objectName]++;
            }else{
                Settings.vaultObjects.Add(arcon.slots[arcon.selectedIndex].objectName, 1);
            }
			arcon.RefreshIcons(arcon.slots[arcon.selectedIndex].objectName, "vault"); // "vault" porque ahora toca para la bolsa
		}
	}
}
