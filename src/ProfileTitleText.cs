/*
 * Label showing the current profile's name, read again on each enable.
 */
using UnityEngine;

public class ProfileTitleText : MenuText {

	void OnEnable () {
		Refresh();
	}
	
	public void Refresh(){
		text.text = Settings.GetCurrentProfile().name;
	}
}
