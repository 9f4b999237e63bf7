/*
 * Runs the controls screen, showing the current profile's controller diagram and texts, a dialog
 * for picking another controller, and a test mode toggled by the TestController input. The
 * profile's controller number indexes controllers, textIds, defaultTextIds and testModeTextIds, so
 * each array needs an entry for every controller value. The static testMode makes ControlEvents
 * ignore hover and clicks. The dialog and test mode steer focus by writing fixed values into
 * MenuScript.currentButton.
 */
using UnityEngine;
using UnityEngine.UI; // Text
using System.Text.RegularExpressions; // Regex

public class ControlsPanel : MonoBehaviour, ITexto {

	public UnityEngine.UI.Text title;
	public UnityEngine.GameObject controllersDialog;
	public UnityEngine.UI.Text[] controllersButtons;
	public UnityEngine.GameObject controllersGroup;
	public UnityEngine.UI.Text infoText;
	public UnityEngine.UI.Text testModeButton;
	public UnityEngine.UI.Text testModeInfo;
	public UnityEngine.GameObject[] controllers;
	public string[] textIds;
	public string[] defaultTextIds;
	public string[] testModeTextIds;
	public UnityEngine.GameObject[] disableButtons;
	public float fadeTime;
	public static ControlEvents selectedControlEvent;
	public static bool testMode;
	private Color color;

	/// <summary>
	/// Returns textIds, defaultTextIds and testModeTextIds joined in that order, with duplicates
	/// kept.
	/// </summary>
	public string[] GetTextIds(){ System.Collections.Generic.List<string> textIds_ = new System.Collections.Generic.List<string>(); textIds_.AddRange( this.textIds ); textIds_.AddRange( this.defaultTextIds ); textIds_.AddRange( this.testModeTextIds ); return textIds_.ToArray(); }

	void Awake () {
		// The true argument includes inactive children, so hidden dialog entries also get opaque
		// text and images at alpha 0.125.
		foreach (UnityEngine.UI.Text txt in this.controllersDialog.GetComponentsInChildren<UnityEngine.UI.Text>(true))
			txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1f);

		foreach (UnityEngine.UI.Image img in this.controllersDialog.GetComponentsInChildren<UnityEngine.UI.Image>(true))
			img.color = new Color(img.color.r, img.color.g, img.color.b, 0.125f);
	}
	
	void Start () {
		this.testModeButton.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_ON")[0, 0];
		this.testModeInfo.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_INFO_ON")[0, 0];
		// Every two hex digits followed by '>' become "00>", so "7F>" turns into "00>". Start runs
		// after the first OnEnable, so on first show these texts overwrite the ones
		// ShowControllersGroup set. Later updates set texts without this replacement.
		this.testModeInfo.text = Regex.Replace(this.testModeInfo.text, "[0-9a-fA-F]{2}>", "00>");
		this.infoText.text = Globals.GetTexts(defaultTextIds[Settings.GetCurrentProfile().controller])[0, 0];
		this.infoText.text = Regex.Replace(this.infoText.text, "[0-9a-fA-F]{2}>", "00>");

		// Diagrams of controllers other than the current one get the dialog's opacity treatment;
		// the current diagram keeps its colours.
		for (int i=0; i<controllers.Length; i++) {
			if (i != Settings.GetCurrentProfile().controller) {
				foreach (UnityEngine.UI.Text txt in this.controllers[i].GetComponentsInChildren<UnityEngine.UI.Text>(true))
					txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1f);

				foreach (UnityEngine.UI.Image img in this.controllers[i].GetComponentsInChildren<UnityEngine.UI.Image>(true))
					img.color = new Color(img.color.r, img.color.g, img.color.b, 0.125f);
			}
		}
	}
	
	void OnEnable () {
		ShowControllersGroup();
	}
	
	void Update () {
		if (MenuScript.interaction){ if (InputManager.TestController()) ToggleTestMode(); }
	}
	
	public void EnableButtons () {
		foreach (GameObject go in this.disableButtons) go.SetActive(true);
	}
	
	public void DisableButtons () {
		foreach (GameObject go in this.disableButtons) go.SetActive(false);
	}
	
	public void OpenControllersList () {
		this.DisableButtons();
		this.HideControllersGroup();
		// Focus goes to index 10 while the dialog is open and back to 3 when it closes.
		MenuScript.currentButton = 10;
        this.SelectController(Settings.GetCurrentProfile().controller);
        this.controllersDialog.SetActive(true);
	}
	
	public void CloseControllersList () {
		this.controllersDialog.SetActive(false);
		MenuScript.currentButton = 3;
		this.EnableButtons();
		this.ShowControllersGroup();
	}
	
	public void SetController (int id) {
        // The old diagram is deactivated before the controller number changes, because the old
        // index is lost afterwards. CloseControllersList then shows the new diagram through
        // ShowControllersGroup, so id must be a valid index into every controller array.
        this.controllers[Settings.GetCurrentProfile().controller].SetActive(false);
        Settings.GetCurrentProfile().controller = id;
		Settings.SaveGameStore();
		this.CloseControllersList();
	}
	
	public void ToggleTestMode () {
		if (testMode)  {
			// Both branches restore the selected hotspot's colours, but the static reference to it
			// stays set.
			if (selectedControlEvent != null) selectedControlEvent.Unselect();
			MenuScript.currentButton = 3;
			this.testModeInfo.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_INFO_ON")[0, 0];
			this.testModeButton.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_ON")[0, 0];
			this.testModeButton.GetComponent<ButtonNavigation>().enabled = true;
			this.infoText.text = Globals.GetTexts(defaultTextIds[Settings.GetCurrentProfile().controller])[0, 0];
			this.EnableButtons();
			testMode=false;
		}
		else {
			if (selectedControlEvent != null) selectedControlEvent.Unselect();
			// With currentButton at -1, ButtonNavigation unselects every button with another
			// index. The test button's own ButtonNavigation is disabled and can no longer unselect
			// it, hence the direct Unselect call.
			MenuScript.currentButton=-1;
			this.testModeInfo.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_INFO_OFF")[0, 0];
			this.testModeButton.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_OFF")[0, 0];
			this.testModeButton.GetComponent<ButtonNavigation>().enabled = false;
			this.testModeButton.GetComponent<MenuEvents>().Unselect();
            this.infoText.text = Globals.GetTexts(testModeTextIds[Settings.GetCurrentProfile().controller])[0, 0];
			this.DisableButtons();
			testMode = true;
		}
	}

	private void ShowControllersGroup () {
        this.title.text = Globals.GetTexts(this.textIds[Settings.GetCurrentProfile().controller])[0, 0];
        this.infoText.text = Globals.GetTexts(defaultTextIds[Settings.GetCurrentProfile().controller])[0, 0];
		this.testModeInfo.text = Globals.GetTexts("text:/CONTROL_MODO_TEST_INFO_ON")[0, 0];
        this.controllers[Settings.GetCurrentProfile().controller].SetActive(true);
		this.controllersGroup.SetActive(true);
	}
	
	private void HideControllersGroup () {
		this.controllersGroup.SetActive(false);
	}

	private void SelectController (int id) {
		// All entries are reset to white with alpha kept, then the chosen one is tinted (240, 198,
		// 116)/255.
		foreach (UnityEngine.UI.Text txt in this.controllersButtons) {
			color = txt.color;
			color.r = color.g = color.b = 1;
			txt.color = color;
		}
		color = this.controllersButtons[id].color;
		color.r = 240.0f/255.0f;
		color.g = 198.0f/255.0f;
		color.b = 116.0f/255.0f;
		this.controllersButtons[id].color = color;
	}
	
}
