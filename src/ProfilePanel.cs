/*
 * Profile creation panel. It keeps the chosen language, highlights its button, relabels the child
 * ProfileMenuText labels when the language changes, and creates the profile from the trimmed typed
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ProfilePanel : MonoBehaviour {

	public Text[] langButtons;
	public InputNavigation input;

	[HideInInspector]
	public string langId;

	/// <summary>
	/// Maps a language id to its position in langButtons; any other id throws KeyNotFoundException
	/// in SelectLanguage.
	/// </summary>
	Dictionary<string, int> langs;
	Color color;

	/// <summary>
	/// Awake runs before OnEnable, so the map exists when OnEnable selects a language.
	/// </summary>
	void Awake(){
		langs = new Dictionary<string, int>{
			{"en", 0},
			{"es", 1}
		};
	}

	void OnEnable(){
		if(Settings.serializableSettings.currentProfile == null){
			langId = "en";
		}else{
			langId = Settings.GetCurrentProfile().lang;
		}
		SelectLanguage(langId);
	}

	public void SetLanguage(string langId){
		// Picking the already chosen language skips the relabel, but focus is still set below.
		if(!this.langId.Equals(langId)){
			this.langId = langId;
			SelectLanguage(langId);
			ProfileMenuText[] textArray = GetComponentsInChildren<ProfileMenuText>();
			foreach(ProfileMenuText text in textArray){
				text.Refresh(langId);
			}
		}
		MenuScript.currentButton = input.index;
	}

	public void CreateProfile(){
		if(Settings.serializableSettings.currentProfile == null){
			// With no profile yet the controller setting is 0; otherwise the current profile's
			// controller carries over.
			Settings.CreateProfile(input.text.text.Trim(), langId, 0);
		}else{
			Settings.CreateProfile(input.text.text.Trim(), langId, Settings.GetCurrentProfile().controller);
		}
		Globals.gameStarted = false;
		Globals.menu.GetComponent<MenuScript>().ChangeMenu(11);
	}

	void SelectLanguage(string langId){
		foreach(Text langButton in langButtons){
			color = langButton.color;
			// Every button is reset to white with its alpha kept, then the chosen one gets the
			// tint 240,198,116 out of 255.
			color.r = color.g = color.b = 1;
			langButton.color = color;
		}
		color = langButtons[langs[langId]].color;
		color.r = 240f/255f;
		color.g = 198f/255f;
		color.b = 116f/255f;
		langButtons[langs[langId]].color = color;
	}
}
