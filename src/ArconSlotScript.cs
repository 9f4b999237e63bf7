/*
 * One slot of the vault interface, which shows an item and handles hover and selection. Hovering
 * tints the back sprite and shows the item's description. Clicking an unselected slot calls
 * Select. Select clears the previously selected slot, enables the drop or the take button to match
 * this slot's index, and records the index on the interface. Slots whose objectName is null react
 * to none of this.
 */
using UnityEngine;

public class ArconSlot : MonoBehaviour {

	public InterfazArconScript arcon;
	[HideInInspector] public tk2dSprite icon;
	[HideInInspector] public tk2dTextMesh amount;
	[HideInInspector] public string objectName;
	[HideInInspector] public int index;
	[HideInInspector] public bool selected;

	private SpriteRenderer back;
	/// <summary>
	/// Guards OnMouseOver, which Unity calls every frame, so the hover work runs once per entry.
	/// </summary>
	private bool mousein;

	private void Awake(){
		back = GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Resets selection and hover state when disabled, so the slot starts unselected when shown
	/// again.
	/// </summary>
	private void OnDisable(){
		selected = false;
		mousein = false;
	}

	private void OnMouseOver(){
		if(!mousein && InterfazArconScript.opened && objectName != null){ // !mousein: evitar que se repita esto todos los frames
			mousein = true;
			// A selected slot keeps its stronger tint and its pointer while hovered.
			if(!selected){
				back.color = new Color(1f, 1f, 1f, 0.25f);
				Globals.punteroScript.SetPunteroExt("Puntero-detecta");
			}
            ObjetosScript.dictionary[objectName].LoadDescriptions(false);
			// For scenery objects the current description index is recomputed and stored before it
			// is used for the text.
			if(Settings.sceneryObjects.ContainsKey(objectName)){
                Settings.sceneryObjects[objectName].currentDescription = Globals.GetObjectCurrentDescription(objectName, ObjetosScript.dictionary[objectName].descriptions, Settings.textRefs);
				Globals.textoDescripcionInv.GetComponent<TextMesh>().text = ObjetosScript.dictionary[objectName].descriptions[Settings.sceneryObjects[objectName].currentDescription, 0];
			}else{
				Globals.textoDescripcionInv.GetComponent<TextMesh>().text = ObjetosScript.dictionary[objectName].descriptions[0, 0];
			}
			Globals.interfazDescripciones.SetActive(true);
		}
	}

	private void OnMouseExit(){
		mousein = false; // Aquí el estado del mouse se resetea
		if(InterfazArconScript.opened && objectName != null){
			if(!selected){
				// 0.0625 * 2 gives 0.125 alpha, the idle tint, which is also used when
				// deselecting.
				back.color = new Color(1f, 1f, 1f, 0.0625f * 2f);
				Globals.punteroScript.SetPuntero("Puntero");
			}
			Globals.interfazDescripciones.SetActive(false);
		}
	}

	private void OnMouseUpAsButton(){
		if(InterfazArconScript.opened && !selected && objectName != null){
			Select();
		}
	}

	public void Select(){
		// desseleccionar el antiguo
		if(arcon.selectedIndex >= 0){
			// The old slot goes back to the idle 0.125 alpha.
			arcon.slots[arcon.selectedIndex].back.color = new Color(1f, 1f, 1f, 0.0625f * 2f);
			arcon.slots[arcon.selectedIndex].selected = false;
		}

		Globals.punteroScript.SetPuntero("Puntero");
		// Indices below inventoryMax are inventory slots, so drop is lit. Others are vault slots,
		// so take is lit. The unavailable button is dimmed to 0.25 alpha.
		if(index < Globals.inventoryMax){
			arcon.botonDejar.GetComponent<tk2dSprite>().color = Color.white;
			arcon.botonCoger.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.25f);
		}else{
			arcon.botonCoger.GetComponent<tk2dSprite>().color = Color.white;
			arcon.botonDejar.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.25f);
		}
		arcon.inventarioObjetos.GetComponent<tk2dSpriteAnimator>().Play("InventarioObjetos/ClickObjeto");
		SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto");

		// Selected alpha 0.5 sits above hover at 0.25 and idle at 0.125.
		back.color = new Color(1f, 1f, 1f, 0.5f);
		selected = true;
		arcon.selectedIndex = index; 
	}
}
