/*
 * On enable, the button is active if a game has started or the current profile has an autosave.
 */
using UnityEngine;

public class ContinueButton : MenuEvents, IMenuEvents {

	void OnEnable () {
		Refresh();
		mouseIn = false;
		
		if (Globals.gameStarted || !(Settings.GetCurrentProfile().autosaved==null))
			active = true;
		else
			active = false;
		
		RefreshTextColor();
		RefreshBackColor();
	}

}
