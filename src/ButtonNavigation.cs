/*
 * Moves keyboard and gamepad focus between menu buttons through the shared index
 * MenuScript.currentButton. Each frame, a selected button reads input and either writes a
 * neighbour's index or clicks itself. It then selects or unselects itself to match currentButton,
 * and turning menu interaction off unselects it.
 */
using UnityEngine;

public class ButtonNavigation : MonoBehaviour {
	public int index;
	public ButtonNavigation leftButton;
	public ButtonNavigation rightButton;
	public ButtonNavigation upButton;
	public ButtonNavigation downButton;
	public bool backButton;
	[HideInInspector]public IMenuEvents menuEvents;

	protected bool selected;

	void Awake () {
		menuEvents = GetComponent<IMenuEvents>();
	}
	
	void Update () {
		if (MenuScript.interaction) {
			// A back button answers Escape even when not selected, and plays no click sound.
			if (backButton && InputManager.Escape() && menuEvents.IsActive()) {
				menuEvents.GetOnClick().Invoke();
			} else if (selected) {
				// After the move, the check below unselects this button in the same frame, and the
				// target selects itself in its own Update.
				if (InputManager.MenuLeft() || InputManager.MenuShiftTab()) {
					MenuScript.currentButton = leftButton.index;
				} else if (InputManager.MenuRight() || InputManager.MenuTab()) {
					MenuScript.currentButton = rightButton.index;
				} else if (InputManager.MenuUp() ){
					MenuScript.currentButton = upButton.index;
				} else if (InputManager.MenuDown() ){
					MenuScript.currentButton = downButton.index;
				} else if (InputManager.MenuEnter() || (InputManager.GamepadLeftClick() && !MenuScript.mouseOverButton)) {
					if (menuEvents.IsActive()) {
						SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
						GetComponent<IMenuEvents>().GetOnClick().Invoke();
					}
				}
			}
			if (index == MenuScript.currentButton) {
				if (!selected) Select();
			} else {
				if (selected) Unselect();
			}
		} else {
			if (selected) Unselect();
		}
	}
	
	private void Select() {
		selected = true;
		menuEvents.Select();
	}
	
	private void Unselect() {
		selected = false;
		menuEvents.Unselect();
	}

}
