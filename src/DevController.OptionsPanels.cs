/*
 * Draws the developer option panels with Unity's immediate-mode GUILayout, so every method here
 * runs once per GUI pass and a button's effect is applied in the same pass it is clicked. Panel
 * order lives in the verticalPanels and horizontalPanels lists, which title bars reorder and trim,
 * while the panels dictionary holds each panel's type, colour, label and flags. Text fields keep
 * their edited strings in fields such as speed, hour and dayLength, and these are parsed only when
 * Apply is pressed. Time jumps share one order: set TimeScript.hour, recompute Settings.seconds
 * from it, then call Globals.timeScript.Reset(). Colour slider backgrounds are built as textures,
 * and the saturation and value gradients are cached in the textures dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;

public partial class DevController : MonoBehaviour {
	
	//Makes the title bar of every panel.
	private void Titlebar(string key) {
		// The panel type is matched with Contains, and "vertical" is tested first, so that branch
		// wins if a type string holds both words.
		GUILayout.BeginHorizontal(toolbar);
		
		if(panels[key].type.Contains("vertical")) {
			// Moving a panel takes its index, removes it, then inserts at index-1. Removing shifts
			// only later items, so the old index still points one past the left neighbour. For
			// [a,b,c], moving c left removes it to give [a,b] and inserts at 1, giving [a,c,b].
			if(!verticalPanels[0].Equals(key)) { //The panel isn't the first
				if(Button("<", boldButton, GUILayout.Width(32))) { //Move to left
					int index = verticalPanels.IndexOf(key);
					verticalPanels.Remove(key);
					verticalPanels.Insert(index-1, key);
				}
			}
			// Hiding the right arrow on the last item keeps Insert(index+1) in range. For [a,b,c]
			// with c last, removal leaves two items and index+1 would be 3, which Insert rejects.
			if(!verticalPanels[verticalPanels.Count-1].Equals(key)) { //The panel isn't the last
				if(Button(">", boldButton, GUILayout.Width(32))) { //Move to right
					int index = verticalPanels.IndexOf(key);
					verticalPanels.Remove(key);
					verticalPanels.Insert(index+1, key);
				}
			}
		} else if (panels[key].type.Contains("horizontal")) {
			// Same reordering as the vertical list, applied to the horizontal panel order.
			if(!horizontalPanels[0].Equals(key)) { //The panel isn't the first
				if(Button("<", boldButton, GUILayout.Width(32))) { //Move to left
					int index = horizontalPanels.IndexOf(key);
					horizontalPanels.Remove(key);
					horizontalPanels.Insert(index-1, key);
				}
			}
			if(!horizontalPanels[horizontalPanels.Count-1].Equals(key)) { //The panel isn't the last
				if(Button(">", boldButton, GUILayout.Width(32))) { //Move to right
					int index = horizontalPanels.IndexOf(key);
					horizontalPanels.Remove(key);
					horizontalPanels.Insert(index+1, key);
				}
			}
		}
		
		//Toggle selected panel if horizontal type
		GUI.backgroundColor = colors[panels[key].color];
		// Vertical panels and the current horizontal panel draw an orange, non-clickable title.
		// Any other horizontal panel draws its title as a button that makes it the current one.
		if(panels[key].type.Contains("vertical") || currentHorizontalPanel.Equals(key)) {
			title.normal.textColor = colors["orange_fg"];
			GUILayout.Label(panels[key].label, title);
		} else {
			if(Button(panels[key].label, boldButton)) {
				// Picking the console panel also sets autofocus.
				if(key.Equals("console")) autofocus = true;
				currentHorizontalPanel = key;
			}
		}
		// Resets the tint so later controls are not drawn in this panel's colour.
		GUI.backgroundColor = backgroundColor;
		
		// Closing removes the key from both lists. List.Remove does nothing when the key is
		// absent, so the panel type need not be checked.
		if(Button(" X", boldButton, GUILayout.Width(32))) { //Close panel
			verticalPanels.Remove(key);
			horizontalPanels.Remove(key);
		}
		
		GUILayout.EndHorizontal();
	}
	
	//Shows the keys or shortcuts the user can make use of.
	private void Keys() {
		// The zoom and game-flow keys are listed only while IsGameStatusSafe holds, and F3 only
		// while the screen recorder is enabled. The remaining keys are always listed.
		label.normal.textColor = colors["orange_fg"];
		GUILayout.Label("Function keys", label);
		if (IsGameStatusSafe()) {
			GUILayout.Label("F1 - Apply zoom");
			GUILayout.Label("F2 - Restore zoom");
		}
		if(screenRecorder.enabled) {
			GUILayout.Label("F3 - Start/Stop recording");
		}
		GUILayout.Label("F4 - Show/Hide console");
		if (IsGameStatusSafe()) {
			GUILayout.Label("F5 - New game");
			GUILayout.Label("F6 - Load last game");
			GUILayout.Label("F7 - Ghost/Real mode");
			GUILayout.Label("F8 - Save game");
		}
		GUILayout.Label("F9 - Show/Hide debug HUD");
		GUILayout.Label("F12 - Show/Hide developer options");
	}
	
	//Makes a string that represents a RBG color with an alpha value.
	private string FormatColor(Color color, float alpha) {
		// Alpha comes from the separate argument, not from color.a. Each channel is scaled to
		// 0–255 and rounded. For colour (1, 0.2, 0) with alpha 0.25 the result is "RGBA (255, 51,
		// 0, 64)".
		return string.Format("RGBA ({0}, {1}, {2}, {3})",
		                 Mathf.Round(color.r*255),
		                 Mathf.Round(color.g*255),
		                 Mathf.Round(color.b*255),
		                 Mathf.Round(alpha*255));
	}
	
	//Makes a string that represents a RBG color where each component includes its own alpha value
	private string FormatColorRGBA(Color color) {
		// Same format as FormatColor, but the fourth value is the colour's own alpha channel.
		return string.Format("RGBA ({0}, {1}, {2}, {3})",
		                 Mathf.Round(color.r*255),
		                 Mathf.Round(color.g*255),
		                 Mathf.Round(color.b*255),
		                 Mathf.Round(color.a*255));
	}
	
	//Makes a Texture2D with a defined color.
	private Texture2D MakeBackground(Color color) {
		// A single pixel is enough because GUI styles stretch a background over the whole control.
		// Apply uploads the pixel so the texture can be drawn.
		Texture2D tex = new Texture2D(1, 1);
		tex.SetPixel(0, 0, color);
		tex.Apply();
		return tex;
	}
	
	//Makes a more complex Texture2D with a defined color and a white border.
	private Texture2D MakeTex(Color color) {
		// Fills all 300×20 pixels (6000) with the colour in one SetPixels call. It then paints
		// rows 0 and 19 and columns 0 and 299 white to form a one-pixel border, and calls Apply
		// once at the end.
		Texture2D tex = new Texture2D(300, 20);
		Color[] cols = new Color[tex.width * tex.height];
		for(int i = 0; i < cols.Length; i++) {
			cols[i] = color;
		}
		tex.SetPixels(cols);
		for(int i = 0; i < tex.width; i++) {
			tex.SetPixel(i, 0, Color.white);
			tex.SetPixel(i, tex.height-1, Color.white);
		}
		for(int i = 0; i < tex.height; i++) {
			tex.SetPixel(0, i, Color.white);
			tex.SetPixel(tex.width-1, i, Color.white);
		}
		tex.Apply();
		return tex;
	}
	
	//Makes a two color texture regardless of its size to serve as a thumb in the Slider.
	private Texture2D MakeThumbTex() {
		// Two pixels, black at x 0 and white at x 1, whatever size the thumb is drawn at.
		Texture2D tex = new Texture2D(2, 1);
		tex.SetPixel(0, 0, Color.black);
		tex.SetPixel(1, 0, Color.white);
		tex.Apply();
		return tex;
	}
	
	//Makes a texture to display the full range of hues.
	private Texture2D MakeHueTex() {
		// The texture is one pixel wider than the loop, 301 pixels. Pixel x gets hue x/300, so x
		// 150 is hue 0.5. The extra last pixel is set to hue 1 so the strip ends at the top of the
		// range.
		int width = 300;
		Texture2D tex = new Texture2D(width+1, 1);
		Color col;
		for(int x = 0; x < width; x++) {
			col = Color.HSVToRGB((float)x/width, 1, 1);
			tex.SetPixel(x, 1, col);
		}
		col = Color.HSVToRGB(1, 1, 1);
		tex.SetPixel(width, 1, col);
		tex.Apply();
		return tex;
	}
	
	//Makes a texture to display the full range of saturation.
	private Texture2D MakeSaturationTex(float hue) {
		// If the hue equals the stored aux colour's hue, the cached texture is returned and no
		// rebuild is done. It is rebuilt only when the hue differs.
		if(hue == auxHSVColors["aux"].x) return textures["saturation"];
		int width = 300;
		Texture2D tex = new Texture2D(width+1, 1);
		Color col;
		// Saturation runs from 0 to just under 1 across the 300 pixels at full value, and the
		// extra last pixel is set to saturation 1.
		for(int x = 0; x < width; x++) {
			col = Color.HSVToRGB(hue, (float)x/width, 1);
			tex.SetPixel(x, 1, col);
		}
		col = Color.HSVToRGB(hue, 1, 1);
		tex.SetPixel(width, 1, col);
		tex.Apply();
		// Stores the new texture under "saturation", adding the key on first use and replacing the
		// entry afterwards, so the next call with an unchanged aux hue reuses it.
		if(!textures.ContainsKey("saturation")) {
			textures.Add("saturation", tex);
		} else {
			textures["saturation"] = tex;
		}
		return tex;
	}
	
	//Makes a texture to display the full range of values.
	private Texture2D MakeValueTex(float hue, float sat) {
		// Reuses the cached "value" texture only when both hue and saturation equal the aux
		// colour's x and y. A change in either one forces a rebuild.
		if(hue == auxHSVColors["aux"].x && sat == auxHSVColors["aux"].y) return textures["value"];
		int width = 300;
		Texture2D tex = new Texture2D(width+1, 1);
		Color col;
		for(int x = 0; x < width; x++) {
			col = Color.HSVToRGB(hue, sat, (float)x/width);
			tex.SetPixel(x, 1, col);
		}
		col = Color.HSVToRGB(hue, sat, 1);
		tex.SetPixel(width, 1, col);
		tex.Apply();
		// Adds or replaces the "value" entry in the same way as the saturation cache.
		if(!textures.ContainsKey("value")) {
			textures.Add("value", tex);
		} else {
			textures["value"] = tex;
		}
		return tex;
	}
	
	/// <summary>
	/// Returns true as soon as any panel reports mouseover. It returns false when none do,
	/// including when there are no panels.
	/// </summary>
	public bool IsMouseOver() {
		foreach(string key in panels.Keys) {
			if(panels[key].mouseover) return true;
		}
		return false;
	}
	
	/// <summary>
	/// All four conditions must hold: the game has started, the menu object is inactive, the
	/// interaction lock is off, and a navigation instance exists. Keys uses this to decide which
	/// function keys to list.
	/// </summary>
	private bool IsGameStatusSafe() {
		return Globals.gameStarted && !Globals.menu.activeSelf && !InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation != null;
	}
	
	/// <summary>
	/// Logs only the message, with no stack trace. The advanced time fields call it before falling
	/// back to default values.
	/// </summary>
	private void IgnoreException(Exception ex) {
		UnityEngine.Debug.Log(ex.Message);
	}
	
	//Shows options for the game, including:
	//	- Game language
	//	- Game interfaces to activate
	//	- Path finding points to show within the current scenery
	private void GameConfigOptions() {
		LanguageOptions();
		label.normal.textColor = colors["cyan"];
		GUILayout.Label("Initial config", label);
		
		// Each toggle writes its state back to its field on every pass. Nothing in this method
		// applies these values.
		_memento = GUILayout.Toggle(_memento, " Clock interface");
		_meditation = GUILayout.Toggle(_meditation, " Meditation");
		_mementoMori = GUILayout.Toggle(_mementoMori, " Memento Mori");
		_autoInventory = GUILayout.Toggle(_autoInventory, " Auto inventory");
		
		TimeOptions();

		label.normal.textColor = colors["cyan"];
		GUILayout.Label("Path finding", label);
		// Both debug flags are flipped together, and CreateDebugPoints is then called on the
		// active scenery's navigation.
		if(Button("Show/Hide scenery points")) {
			Globals.navegacionEscenarioActivo.debugNavPoints = !Globals.navegacionEscenarioActivo.debugNavPoints;
			Globals.navegacionEscenarioActivo.debugObjPoints = !Globals.navegacionEscenarioActivo.debugObjPoints;
			Globals.navegacionEscenarioActivo.CreateDebugPoints();
		}
		if(Button("Reset current scenery")) {
			// Removes the stored navigation and object matrices for the active scenery, keyed by
			// prefix plus identifier, before resetting its points.
			Settings.sceneriesData.Remove("navigationMatrix_" + Globals.navegacionEscenarioActivo.identificador);	
			Settings.sceneriesData.Remove("objectMatrix_" + Globals.navegacionEscenarioActivo.identificador);
			Globals.navegacionEscenarioActivo.ResetNavigationPoints();
		}
		if(Button("Reset all sceneries")) {
			// Clears the stored data for every scenery, then resets points on each navigation in
			// the navigations collection.
			Settings.sceneriesData.Clear();
			foreach(NavegacionScript nav in this.navigations) {
				nav.ResetNavigationPoints();
			}
		}
		
		label.normal.textColor = colors["yellow_fg"];
		GUILayout.Label("Reset by identifier", label);
		// Draws the navigation tree starting at depth 0, below the "Reset by identifier" heading.
		NavigationsTree(navigationsTree, 0);
	}
	
	/// <summary>
	/// Static, so it can run with no DevController instance. If there is no current profile, it
	/// creates one named "DEFAULT" with "en" and 0 and turns autosave on. Volumes are then read
	/// from the current profile.
	/// </summary>
	public static void SkipMenu() {
		if (Settings.serializableSettings.currentProfile == null)
		{
			Settings.CreateProfile("DEFAULT", "en", 0);
			Settings.autosave = true;
		}

		SoundManager.SetFXVolume(Settings.GetCurrentProfile().volFX);
		SoundManager.SetMusicVolume(Settings.GetCurrentProfile().volMusic);
		SoundManager.SetAmbientVolume(Settings.GetCurrentProfile().volAmbient);

		MenuScript.initialized = true;

		// The game's scene objects are activated before NewGame and before the caminante script's
		// Init are called.
		Globals.caminanteSprite.SetActive(true);
		Globals.interfazMeditacion.SetActive(true);
		Globals.fondos.SetActive(true);
		Globals.filtros.SetActive(true);
		Globals.escenarios.SetActive(true);
		Globals.objetos.SetActive(true);
		NewGame();
		Globals.caminanteScript.Init();
	}
	
	//Shows the language options.
	private void LanguageOptions() {
		label.normal.textColor = colors["cyan"];
		GUILayout.Label("Language", label);
		GUILayout.BeginHorizontal();
		if(Button("English")) {
			SetLanguage("en");
		}
		if(Button("Español")) {
			SetLanguage("es");
		}
		GUILayout.EndHorizontal();
	}
	
	//Sets the language of the game texts regardless how they were rendered.
	private void SetLanguage(string lang) {
		// Language changes go through the MenuScript on the menu object.
		Globals.menu.GetComponent<MenuScript>().SetLanguage(lang);
	}
	
	//Shows the time options, including: 
	//	- Game pause
	//	- Export some values for further examination
	//	- Game speed
	//	- Game time convertion
	//	- Game (ingame) duration
	//	- Game periods
	//	- Advanced options to modify default game period values and relations between them
	//	- Shows the options to enable or disable the debug HUD
	private void TimeOptions() {
		label.normal.textColor = colors["cyan"];
		GUILayout.Label("Time", label);
		GUILayout.BeginHorizontal();
		// The button's label shows the opposite of the current pause state, and clicking it flips
		// TimeScript.pause.
		if(!TimeScript.pause) {
			if(Button("Pause")) TimeScript.pause = true;
		} else {
			if(Button("Play")) TimeScript.pause = false;
		}
		if(Button("Export")) {
			ExportTimeOptions();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Time scale");
		speed = GUILayout.TextField(speed);
		if(Button("Apply")) {
			float value;
			// Text that fails to parse, such as "abc", resets both the field and the time scale to
			// 1. Input "0.5" sets Time.timeScale to half speed.
			if(!float.TryParse(speed, out value)) {
				speed = "1";
				value = 1;
			}
			Time.timeScale = value;
		}
		if(Button("Restore")) {
			speed = "1";
			Time.timeScale = 1;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Hour");
		hour = GUILayout.TextField(hour);
		if(Button("Apply")) {
			// TryParse writes straight into TimeScript.hour. When it fails, both the field and the
			// hour fall back to the game start value. Settings.seconds is then recomputed from the
			// hour, and the time script is reset.
			if(!float.TryParse(hour, out TimeScript.hour)) {
				hour = TimeScript.inicioJuego.ToString();
				TimeScript.hour = TimeScript.inicioJuego;
			}
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Restore")) {
			hour = TimeScript.inicioJuego.ToString();
			TimeScript.hour = TimeScript.inicioJuego;
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Day Length");
		dayLength = GUILayout.TextField(dayLength);
		if(Button("Apply")) {
			// The parsed day length goes straight into TimeScript.dayLength, with defaultDayLength
			// as the fallback. After any day-length change the hour moves back to game start and
			// the periods are recomputed before Reset.
			if(!int.TryParse(dayLength, out TimeScript.dayLength)) {
				dayLength = defaultDayLength;
				TimeScript.dayLength = int.Parse(dayLength);
			}
			TimeScript.hour = TimeScript.inicioJuego;
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			TimeScript.RefreshTimePeriods();
			Globals.timeScript.Reset();
		}
		if(Button("Restore")) {
			dayLength = defaultDayLength;
			TimeScript.dayLength = int.Parse(defaultDayLength);
			TimeScript.hour = TimeScript.inicioJuego;
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			TimeScript.RefreshTimePeriods();
			Globals.timeScript.Reset();
		}
		GUILayout.EndHorizontal();
		
		// The advtime panel's active flag is used as the expanded state of the advanced section,
		// and the button is tinted in that panel's colour.
		GUI.backgroundColor = colors[panels["advtime"].color];
		if(Button("Show/Hide Advanced Options")) {
			panels["advtime"].active = !panels["advtime"].active;
		}
		GUI.backgroundColor = backgroundColor;
		if(panels["advtime"].active) {
			AdvancedTimeOptions();
		}
		if(Button("Show/Hide Debug HUD")) {
			debugHUDObj.SetActive(!debugHUDObj.activeSelf);
		}
		TimeButtons();
	}
	
	//Shows a list of buttons with game time periods.
	private void TimeButtons() {
		// Each button here jumps the clock to a period boundary. It also writes the new hour back
		// into the hour text field so the field shows it.
		label.normal.textColor = colors["yellow_fg"];
		GUILayout.Label("Start of game periods", label);
		GUILayout.BeginHorizontal();
		if(Button("Dawn")) {
			TimeScript.hour = TimeScript.timePeriods["GameDawn"].inStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Day")) {
			TimeScript.hour = TimeScript.timePeriods["GameDay"].inStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Dusk")) {
			TimeScript.hour = TimeScript.timePeriods["GameDusk"].inStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Night")) {
			TimeScript.hour = TimeScript.timePeriods["GameNight"].inStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		GUILayout.EndHorizontal();
		
		label.normal.textColor = colors["yellow_fg"];
		GUILayout.Label("Middle of game periods", label);
		GUILayout.BeginHorizontal();
		if(Button("Dawn")) {
			// The middle time is the period's inStart plus 2.25. For inStart 6 the clock moves to
			// 8.25.
			TimeScript.hour = TimeScript.timePeriods["GameDawn"].inStart + 2.25f;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Day")) {
			TimeScript.hour = TimeScript.timePeriods["GameDay"].inStart + 2.25f;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Dusk")) {
			TimeScript.hour = TimeScript.timePeriods["GameDusk"].inStart + 2.25f;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Night")) {
			TimeScript.hour = TimeScript.timePeriods["GameNight"].inStart + 2.25f;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		GUILayout.EndHorizontal();
		
		label.normal.textColor = colors["yellow_fg"];
		GUILayout.Label("Middle of FX periods", label);
		GUILayout.BeginHorizontal();
		if(Button("Dawn")) {
			// The FX rows use the outStart of the Dawn, Sun and Dusk entries rather than the game
			// periods.
			TimeScript.hour = TimeScript.timePeriods["Dawn"].outStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Sun")) {
			TimeScript.hour = TimeScript.timePeriods["Sun"].outStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		if(Button("Dusk")) {
			TimeScript.hour = TimeScript.timePeriods["Dusk"].outStart;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
		GUILayout.EndHorizontal();
		
		label.normal.textColor = colors["yellow_fg"];
		GUILayout.Label("Other periods", label);
		if(Button("Ending")) {
			// Ending jumps to the outEnd of GameNight.
			TimeScript.hour = TimeScript.timePeriods["GameNight"].outEnd;
			hour = TimeScript.hour.ToString();
			Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.hour);
			Globals.timeScript.Reset();
		}
	}

	//Shows the advanced time options to set the different part of the time periods
	//and their relations in milliseconds.
	private void AdvancedTimeOptions() {
		GUILayout.BeginHorizontal();
		GUILayout.Label("Game start");
		inicioJuego = GUILayout.TextField(inicioJuego);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Game end");
		finJuego = GUILayout.TextField(finJuego);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		// Apply sets refreshGamePeriods and parses both fields directly into TimeScript. Each
		// field that fails to parse reverts to its default string. RefreshGamePeriods then runs.
		if(Button("Apply")) {
			refreshGamePeriods = true;
			if(!float.TryParse(inicioJuego, out TimeScript.inicioJuego)) {
				inicioJuego = inicioJuegoDefault;
				TimeScript.inicioJuego = float.Parse(inicioJuegoDefault);
			}
			if(!float.TryParse(finJuego, out TimeScript.finJuego)) {
				finJuego = finJuegoDefault;
				TimeScript.finJuego = float.Parse(finJuegoDefault);
			}
			TimeScript.RefreshGamePeriods();
		}
		if(Button("Restore")) {
			refreshGamePeriods = true;
			inicioJuego = inicioJuegoDefault;
			TimeScript.inicioJuego = float.Parse(inicioJuegoDefault);
			finJuego = finJuegoDefault;
			TimeScript.finJuego = float.Parse(finJuegoDefault);
			TimeScript.RefreshGamePeriods();
		}
		GUILayout.EndHorizontal();
		
		// Read-only periods are shown as four boxes. Editable ones get text fields bound to this
		// class's own timePeriods copy, so edits do not reach TimeScript until Apply is pressed.
		foreach(string key in TimeScript.timePeriods.Keys) {
			GUILayout.Label(key);
			GUILayout.BeginHorizontal();
			if(TimeScript.timePeriods[key].readOnly) {
				GUILayout.Box(TimeScript.timePeriods[key].inStart.ToString());
				GUILayout.Box(TimeScript.timePeriods[key].inEnd.ToString());
				GUILayout.Box(TimeScript.timePeriods[key].outStart.ToString());
				GUILayout.Box(TimeScript.timePeriods[key].outEnd.ToString());
			} else {
				try {
					// The field is parsed on every pass. Text that cannot be parsed, such as an
					// empty field, is logged and the value snaps to the entry stored under key +
					// "Default".
					timePeriods[key].inStart = float.Parse(GUILayout.TextField(timePeriods[key].inStart.ToString()));
				} catch(Exception e) {
					IgnoreException(e);
					timePeriods[key].inStart = timePeriods[key + "Default"].inStart;
				}
				try {
					timePeriods[key].inEnd = float.Parse(GUILayout.TextField(timePeriods[key].inEnd.ToString()));
				} catch(Exception e) {
					IgnoreException(e);
					timePeriods[key].inEnd = timePeriods[key + "Default"].inEnd;
				}
				try {
					timePeriods[key].outStart = float.Parse(GUILayout.TextField(timePeriods[key].outStart.ToString()));
				} catch(Exception e) {
					IgnoreException(e);
					timePeriods[key].outStart = timePeriods[key + "Default"].outStart;
				}
				try {
					timePeriods[key].outEnd = float.Parse(GUILayout.TextField(timePeriods[key].outEnd.ToString()));
				} catch(Exception e) {
					IgnoreException(e);
					timePeriods[key].outEnd = timePeriods[key + "Default"].outEnd;
				}
				// Closes the row of fields and opens a row for the buttons. The shared
				// EndHorizontal after the if/else closes whichever row is open, keeping Begin and
				// End calls balanced in both branches.
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				if(Button("Apply")) {
					// Apply sets refreshTimeTextures, copies all four edited values into
					// TimeScript's period, and then calls RefreshTimePeriods.
					refreshTimeTextures = true;
					TimeScript.timePeriods[key].inStart = timePeriods[key].inStart;
					TimeScript.timePeriods[key].inEnd = timePeriods[key].inEnd;
					TimeScript.timePeriods[key].outStart = timePeriods[key].outStart;
					TimeScript.timePeriods[key].outEnd = timePeriods[key].outEnd;
					TimeScript.RefreshTimePeriods();
				}
				if(Button("Restore")) {
					refreshTimeTextures = true;
					// Restore first resets the local copy from the default entry, then copies it
					// into TimeScript, so the fields and the live period match.
					timePeriods[key].inStart = timePeriods[key + "Default"].inStart;
					timePeriods[key].inEnd = timePeriods[key + "Default"].inEnd;
					timePeriods[key].outStart = timePeriods[key + "Default"].outStart;
					timePeriods[key].outEnd = timePeriods[key + "Default"].outEnd;
					
					TimeScript.timePeriods[key].inStart = timePeriods[key].inStart;
					TimeScript.timePeriods[key].inEnd = timePeriods[key].inEnd;
					TimeScript.timePeriods[key].outStart = timePeriods[key].outStart;
					TimeScript.timePeriods[key].outEnd = timePeriods[key].outEnd;
					
					TimeScript.RefreshTimePeriods();
				}
			}
			GUILayout.EndHorizontal();
		}
	}
	
	//Exports the time settings into a file inside the game data directory and opens the file with the system's default program.
	private void ExportTimeOptions() {
		// Builds the text in memory: a title line, then dayLength, game start and game end. After
		// those comes one line per editable period with its ToString output, skipping read-only
		// periods.
		StringWriter sw = new System.IO.StringWriter();
		sw.WriteLine("Therefore time settings");
		sw.WriteLine("dayLength = " + TimeScript.dayLength.ToString());
		sw.WriteLine("inicioJuego = " + TimeScript.inicioJuego.ToString());
		sw.WriteLine("finJuego = " + TimeScript.finJuego.ToString());
		foreach(string key in TimeScript.timePeriods.Keys) {
			if(!TimeScript.timePeriods[key].readOnly) {
				sw.WriteLine(key + " = " + TimeScript.timePeriods[key].ToString());
			}
		}
		string path = Globals.datapath + "/therefore_time_settings.txt";
		// Overwrites the file in the data path on every export, then asks the OS to open it with
		// its default program.
		File.WriteAllText(path, sw.ToString());
		System.Diagnostics.Process.Start(path);
	}
	
	
	//Makes a Texture2D for a specific clock hand.
	//Clock hands have been resigned to use a common color.
	private Texture2D MakeClockThumbTex() {
		// A single red pixel, used as the thumb texture for a clock hand.
		Texture2D tex = new Texture2D(1, 1);
		tex.SetPixel(0, 0, Color.red);
		tex.Apply();
		return tex;
	}
}
