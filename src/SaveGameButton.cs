/*
 * Save button that is active only while a game has started and saved is false. Saving sets saved,
 * disables the button, and shows the saving icon for one second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class SaveGameButton : MenuEvents, IMenuEvents {
	
	/// <summary>
	/// Static, so every instance shares it; this file only ever sets it to true.
	/// </summary>
	public static bool saved;

	void OnEnable(){
		Refresh();
		mouseIn = false;
		if(Globals.gameStarted && !saved){
			active = true;
		}else{
			active = false;
		}
		RefreshTextColor();
		RefreshBackColor();
	}

	public void SaveGame(){
		saved = true;
		Disable();
		Globals.iconoGuardado.SetActive(true);
		Globals.iconoGuardado.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
		// The value returned by Settings.SaveGame(false) is passed on to TakeGameshot.
		Globals.caminanteScript.TakeGameshot(Settings.SaveGame(false));
		MenuScript.currentButton = 1;
		// The coroutine stops if this object is disabled within the second, and then the icon
		// stays visible.
		StartCoroutine(HideSavingIcon());
	}

	IEnumerator HideSavingIcon(){
		yield return new WaitForSeconds(1);
		Globals.iconoGuardado.SetActive(false);
	}
}
