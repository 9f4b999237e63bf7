/*
 * Menu label shown in the current profile's language, or in English when no profile exists.
 */
using UnityEngine;

public class ProfileMenuText : MenuText {

	void OnEnable () {
		if(Settings.serializableSettings.currentProfile == null){
			Refresh("en");
		}else{
			Refresh(Settings.GetCurrentProfile().lang);
		}
	}
	
	public void Refresh(string langId){
		// Takes row index, column 0 of the returned text table.
		text.text = Globals.GetTexts(textId, langId, 0)[index, 0];
	}
}
