/*
 * On enable, the button is active when the current profile has an autosave or more than one
 * profile exists.
 */
using UnityEngine;

public class GamesButton : MenuEvents, IMenuEvents {

	void OnEnable () {
		Refresh();
		mouseIn = false;
		
		if (Settings.GetCurrentProfile().autosaved != null || Settings.serializableSettings.profiles.Count > 1)
			active = true;
		else
			active = false;
		
		RefreshTextColor();
		RefreshBackColor();
	}

}
