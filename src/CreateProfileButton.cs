/*
 * On enable, the button is always inactive and drawn with its inactive colours.
 */
using UnityEngine;

public class CreateProfileButton : MenuEvents, IMenuEvents {
	void OnEnable () {
		Refresh();
		mouseIn = false;
		active = false;
		RefreshTextColor();
		RefreshBackColor();
	}
}
