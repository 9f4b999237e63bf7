/*
 * Menu button with a white back colour that refreshes on enable. When disabled without fade, it
 * also runs its pointer-exit handling.
 */
using UnityEngine;

public class BotonAccionMapa : MenuEvents, IMenuEvents {

	void Awake(){
		backColor = Color.white;
	}

	void OnEnable(){
		Refresh();
		mouseIn = false;
	}

	public void Disable(bool fade){
		active = false;
		RefreshBackColor();
		RefreshTextColor();
		if(!fade) OnPointerExit();
	}
}
