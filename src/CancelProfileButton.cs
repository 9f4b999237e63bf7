/*
 * On enable, the button is active only when a current profile is set, and its colours are
 * refreshed to match.
 */
using UnityEngine;

public class CancelProfileButton : MenuEvents, IMenuEvents {

	void OnEnable () {
		Refresh();
		mouseIn = false;
		
		if (Settings.serializableSettings.currentProfile == null)
			active = false;
		else
			active = true;
		
		RefreshTextColor();
		RefreshBackColor();
	}

}
