/*
 * Drives the options and controls screens through a HostSession by clicking menu entries and
 * pressing keys, then checks the current profile in Settings and the widgets of the menu script or
 * the ControlsPanel. Each test starts from WithProfile("ana") on menu 1; Opciones opens menu 2 and
 * Controles opens menu 3. To check what was stored, a test either starts a new HostSession or
 * nulls Settings.serializableSettings and calls InitGameStore. Some tests add texts with key rules
 * to Globals.texts, which GetTexts expands by the profile's controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options (language, volumes, darkness) and the controls screen.
public class OptionsTests : GameTest
{
	// The chosen language's colour.
	private static readonly Color Chosen = new Color(240f / 255f, 198f / 255f, 116f / 255f, 1f);

	/// <summary>
	/// Sends the key `times` times through the session, each as its own press; a count of zero or
	/// less sends nothing.
	/// </summary>
	private static void Press(HostSession s, KeyCode key, int times = 1)
	{
		for (int i = 0; i < times; i++) s.Key(key);
	}

	[Fact]
	public void OptionsAreSavedToTheProfile()
	{
		HostSession s = WithProfile("ana");
		Click(s, Get<MenuEvents>(s, 1, "Opciones"));
		WaitMenu(s, 2);
		MenuEvents es = Get<MenuEvents>(s, 2, "Espanol");
		Click(s, es);
		// The language applies on the click itself, before leaving the screen, and its label takes
		// the Chosen colour, compared here on the green channel to four decimals.
		Assert.Equal("es", Settings.GetCurrentProfile().lang);
		Assert.Equal(Chosen.g, es.GetComponent<Text>().color.g, 4);

		// From the back button up to the sliders: darkness, music and FX each a step or two down.
		MenuScript ms = s.Scene.menuScript;
		Press(s, KeyCode.UpArrow, 3);
		Press(s, KeyCode.LeftArrow);
		Press(s, KeyCode.UpArrow);
		Press(s, KeyCode.LeftArrow);
		Press(s, KeyCode.UpArrow);
		Press(s, KeyCode.LeftArrow, 2);
		// Worked numbers: two left presses take FX from 100 to 80, and one press takes darkness
		// from 0.8 to 0.78, the alpha of the darkness image.
		Assert.Equal("80", ms.textFX.text);
		Assert.Equal(0.78f, ms.imageDarkness.color.a, 4);
		Click(s, Get<MenuEvents>(s, 2, "Volver"));
		WaitMenu(s, 1);

		// A new start reads them back into the profile and the sliders.
		s = new HostSession(TextWriter.Null);
		WaitMenu(s, 1);
		SerializableSettings.Profile p = Settings.GetCurrentProfile();
		Assert.Equal("es", p.lang);
		Assert.Equal(0.8f, p.volFX, 4);
		Assert.Equal(0.8f, p.volAmbient, 4);
		Assert.Equal(0.9f, p.volMusic, 4);
		Assert.Equal(0.78f, p.darkness, 4);
		// The FX slider shows the volume as a percentage (0.8 gives 80), but the darkness slider
		// does not: darkness 0.78 sits at 90, one step of 10 below 100.
		Assert.Equal(80f, s.Scene.menuScript.sliderFX.value, 3);
		Assert.Equal(90f, s.Scene.menuScript.sliderDarkness.value, 3);
	}

	[Fact]
	public void RestoreVolumesAndDarkness()
	{
		HostSession s = WithProfile("ana");
		Click(s, Get<MenuEvents>(s, 1, "Opciones"));
		WaitMenu(s, 2);
		Press(s, KeyCode.UpArrow, 3);
		Press(s, KeyCode.LeftArrow, 5);
		Press(s, KeyCode.UpArrow);
		Press(s, KeyCode.LeftArrow, 5);
		// Five steps each: darkness falls 0.02 a step (0.8 to 0.7) and music 0.1 a step (1 to
		// 0.5), which matches the single steps of the first test.
		Assert.Equal(0.7f, Settings.GetCurrentProfile().darkness, 4);
		Assert.Equal(0.5f, Settings.GetCurrentProfile().volMusic, 4);

		Click(s, Get<MenuEvents>(s, 2, "RestaurarVolumen"));
		Click(s, Get<MenuEvents>(s, 2, "RestaurarOscuridad"));
		// The two restore buttons set music back to 1 and darkness to 0.8, which the darkness
		// slider's text shows as "100".
		Assert.Equal(1f, Settings.GetCurrentProfile().volMusic, 4);
		Assert.Equal(0.8f, Settings.GetCurrentProfile().darkness, 4);
		Assert.Equal("100", s.Scene.menuScript.textDarkness.text);
	}

	/// A text of the game's kind with key rules: %KEY% names the control of each controller.
	private static void KeyText()
	{
		// Each rule line is "key:<controller>:<name>", with controller 0 the keyboard and 1 the
		// pad. The same table goes under both languages, so the result does not hang on the
		// profile's lang.
		string[,] t = { { "PRESS %KEY%", "key:0:ESC\nkey:1:START" } };
		Globals.texts.Add("T_TECLA", new Dictionary<string, string[,]> { { "en", t }, { "es", t } });
	}

	private static ControlsPanel Controls(HostSession s)
	{
		Click(s, Get<MenuEvents>(s, 1, "Controles"));
		WaitMenu(s, 3);
		return s.Scene.menuScript.menus[3].menu.GetComponent<ControlsPanel>();
	}

	private static void ChooseController(HostSession s, string name)
	{
		Click(s, Get<MenuEvents>(s, 3, "Cambiar"));
		Click(s, Get<MenuEvents>(s, 3, name));
	}

	[Fact]
	public void ControllerChangesTheKeyNames()
	{
		HostSession s = WithProfile("ana");
		KeyText();
		// With the keyboard (controller 0) the rule "key:0:ESC" fills %KEY%, and the title reads
		// CONTROL_TECLADO.
		Assert.Equal("PRESS ESC", Globals.GetTexts("text:/T_TECLA")[0, 0]);
		ControlsPanel cp = Controls(s);
		Assert.Equal("CONTROL_TECLADO", cp.title.text);

		ChooseController(s, "Mando");
		Assert.Equal(1, Settings.GetCurrentProfile().controller);
		Assert.Equal("CONTROL_MANDO", cp.title.text);
		Assert.True(cp.controllers[1].activeSelf);
		Assert.False(cp.controllers[0].activeSelf);
		Assert.Equal("PRESS START", Globals.GetTexts("text:/T_TECLA")[0, 0]);

		// Dropping the loaded settings and calling InitGameStore reads the profile again, so the
		// controller asserted next is the stored one.
		Settings.serializableSettings = null;
		Settings.InitGameStore();
		Assert.Equal(1, Settings.GetCurrentProfile().controller);
	}

	[Fact]
	public void KeyRulesWithSeveralKeys()
	{
		WithProfile("ana");
		// A rule with several names fills %KEY1%, %KEY2% in order, and only the current
		// controller's rule counts: the keyboard's Q and E are used, not X and Y. The second row
		// has no rules, so it keeps %KEY%.
		string[,] t = { { "%KEY1% OR %KEY2%", "key:1:X:Y\nkey:0:Q:E" }, { "NO %KEY%", null } };
		Globals.texts.Add("T_TECLAS", new Dictionary<string, string[,]> { { "en", t } });
		string[,] got = Globals.GetTexts("text:/T_TECLAS");
		Assert.Equal("Q OR E", got[0, 0]);
		Assert.Equal("NO %KEY%", got[1, 0]);
		// The stored texts keep their placeholders.
		Assert.Equal("%KEY1% OR %KEY2%", t[0, 0]);
	}

	[Fact]
	public void TestModeHighlightsThePressedControl()
	{
		HostSession s = WithProfile("ana");
		ControlsPanel cp = Controls(s);
		KeyboardMouseController keyboard = cp.controllers[0].GetComponent<KeyboardMouseController>();

		// LeftControl turns test mode on and hides none of the disable buttons; then each key is
		// named in infoText, and its drawing turns green until the next key returns it to red 1.
		s.Key(KeyCode.LeftControl);
		Assert.True(ControlsPanel.testMode);
		Assert.Equal("CONTROL_TECLADO_TEST", cp.infoText.text);
		Assert.False(cp.disableButtons[1].activeSelf);
		s.Key(KeyCode.Tab);
		Assert.Equal("TAB", cp.infoText.text);
		Assert.Equal(Color.green.g, keyboard.tab.GetComponentInChildren<Image>().color.g);
		s.Key(KeyCode.Alpha2);
		Assert.Equal("N2", cp.infoText.text);
		Assert.Equal(1f, keyboard.tab.GetComponentInChildren<Image>().color.r);

		// Its button stays, relabelled, and leaves test mode.
		Assert.Equal("CONTROL_MODO_TEST_OFF", cp.testModeButton.text);
		Click(s, cp.testModeButton.GetComponent<MenuEvents>());
		Assert.False(ControlsPanel.testMode);
		Assert.Equal("CONTROL_TECLADO_INFO", cp.infoText.text);
		Assert.True(cp.disableButtons[1].activeSelf);

		// The pad's diagram: its first button is the left click.
		ChooseController(s, "Mando");
		s.Key(KeyCode.LeftControl);
		Assert.Equal("CONTROL_MANDO_TEST", cp.infoText.text);
		// On the pad diagram, button 0 reads LCLICK, while a keyboard key such as PageDown is
		// still named (PGDN).
		s.Key(KeyCode.Joystick1Button0);
		Assert.Equal("LCLICK", cp.infoText.text);
		s.Key(KeyCode.PageDown);
		Assert.Equal("PGDN", cp.infoText.text);
	}
}
