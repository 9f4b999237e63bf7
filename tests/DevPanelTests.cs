using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools' IMGUI as the player reaches it: the pointer in GUI points (origin top left), found by
/// pressing (a press over a control is used by it, and nothing else reads a press the devices never made).
/// </summary>
internal static class Imgui
{
	public static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
	}

	/// The pointer over a GUI point, then a left click. Two frames first: the panel under the pointer is found
	/// as the GUI repaints, and the game learns it (DevController.mouseOverDevPanel, so it does not walk there) a
	/// frame later.
	public static void Click(HostSession s, float x, float y)
	{
		s.Mouse(x, Screen.height - y);
		s.RunFrames(2);
		s.Click();
	}

	/// Whether an IMGUI control lies under the GUI point: one frame whose event is a press there.
	public static bool ControlAt(HostSession s, float x, float y)
	{
		s.Mouse(x, Screen.height - y);
		Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(x, y) };
		Engine.RunFrame(HostSession.FrameTime);
		bool used = Event.current.type == EventType.Used;
		Event.current = new Event();
		return used;
	}

	/// The runs of points taking a press going down the column x (controls placed one right below the other
	/// make one run): their tops and bottoms.
	public static List<Vector2> Runs(HostSession s, float x, float from, float to, float step = 2f)
	{
		List<Vector2> runs = new List<Vector2>();
		bool inside = false;
		for (float y = from; y < to; y += step)
		{
			bool hit = ControlAt(s, x, y);
			if (hit && !inside) runs.Add(new Vector2(y, y));
			if (hit) runs[runs.Count - 1] = new Vector2(runs[runs.Count - 1].x, y);
			inside = hit;
		}
		return runs;
	}

	/// The size the layout gives a button of that text and style.
	public static Vector2 ButtonSize(string text, GUIStyle style = null)
	{
		GUILayout.BeginVertical();
		GUILayout.Button(text, style ?? GUI.skin.button);
		Rect r = GUILayoutUtility.GetLastRect();
		GUILayout.EndVertical();
		return new Vector2(r.width, r.height);
	}
}

/// <summary>
/// The developer tools (DevController) over a game under way: F12, and each panel opened from the toolbar
/// (or from the panel that lists it) by a click where `show` puts its button, checked by what it computes; the
/// console is in ConsoleTests.
/// </summary>
public class DevPanelTests : GameTest
{
	private string Saved(string file) { return File.ReadAllText(Path.Combine(workDirectory, "gamedata", file)); }

	/// <summary>A click on the toolbar's button of that panel (it opens or closes the panel).</summary>
	private static void Toolbar(HostSession s, string panel) { Press(s, "button \"" + panel + "\"", -1); }

	[Fact]
	public void TheConfigAndGraphicsPanelsExportTheirSettingsAndTheCameraPanelSetsTheResolution()
	{
		HostSession s = NewGame();
		DevController dev = s.Scene.main.GetComponent<DevController>();
		s.Key(KeyCode.F12);
		Assert.True(dev.active);

		// Config: the time settings after the export's header, each period that may be edited on a line.
		Toolbar(s, "Config");
		Press(s, "button \"Export\"");
		string export = Directory.GetFiles(Path.Combine(workDirectory, "gamedata"), "*_time_settings.txt").Single();
		Assert.Equal(new[] { "dayLength = " + TimeScript.dayLength, "inicioJuego = " + TimeScript.inicioJuego, "finJuego = " + TimeScript.finJuego }
			.Concat(TimeScript.timePeriods.Where(p => !p.Value.readOnly).Select(p => p.Key + " = " + p.Value)), File.ReadAllLines(export).Skip(1));
		Toolbar(s, "Config");

		// Graphics: a layer chosen gets a colour of its own (its sprite's), which the export then writes.
		Toolbar(s, "Graphics");
		Press(s, "button \"Show/Hide layers\"");
		Press(s, "button \"Llanura / Base\"");
		Press(s, "button \"Export\"");
		Assert.Equal("Antano/Llanura/Exterior\nLlanura\nBase\nColor: RGBA (255, 255, 255, 255)\n", Saved("AntanoLlanuraExterior.txt"));
		Toolbar(s, "Graphics");
		// Both exports are then opened with the program that shows text files: none here.
		Assert.Equal(2, Regex.Matches(TakeLogged(), "start process").Count);

		Toolbar(s, "Camera/Screen");
		Assert.Contains("gui label \"1920 x 1080 (16:9) windowed\"", s.Show());
		Press(s, "button \"1280 x 720\"");
		Assert.Equal((1280, 720), (Screen.width, Screen.height));
		Assert.Contains("gui label \"1280 x 720 (16:9) windowed\"", s.Show());

		s.Key(KeyCode.F12);
		Assert.False(dev.active);
	}

	[Fact]
	public void TheInteractionProgressEssencesInventoryTimelineAndRecorderPanelsChangeTheGame()
	{
		ObjetoScript tinaja = null;
		HostSession s = NewGame(g =>
		{
			tinaja = SceneryObject(g, "Tinaja", -1.2f, -0.3f, actions: new[] { "observar" });
			ObjetoEscenarioScript oe = tinaja.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			oe.accionObservar.AddPersistentListener(oe.GetComponent<ObjetoObservarScript>().Execute);
		});
		s.Key(KeyCode.F12);

		// Interaction: an object's button puts the walker at the point nearest its navigation point.
		Toolbar(s, "Interaction");
		Press(s, "button \"Tinaja\"");
		s.RunSeconds(1f);
		Vector3 at = Globals.navegacionEscenarioActivo.Nearest(tinaja.objetoEscenarioScript.navigationPoint.transform.position, Globals.navegacionEscenarioActivo.navigationPoints);
		Assert.Equal((Vector2)at, (Vector2)Globals.caminante.transform.position);
		Toolbar(s, "Interaction");
		Until(s, () => !InterfacesCaminanteScript.interactionLock, 5f);

		// Shortcuts: the keys that work now (in a safe game status, with the recorder on).
		Toolbar(s, "Shortcuts");
		Assert.Contains("gui label \"F5 - New game\"", s.Show());
		Assert.Contains("gui label \"F3 - Start/Stop recording\"", s.Show());
		Toolbar(s, "Shortcuts");

		// Progress: a save, listed under the autosave, and deleted again.
		Toolbar(s, "Progress");
		Assert.Contains("gui label \"Current profile: ANA\"", s.Show());
		Press(s, "button \"Save\"");
		Assert.Single(Settings.GetCurrentProfile().gameStore);
		Assert.Contains("/ " + GameScene.FirstScenery + "\" @", s.Show().Split("button \"Overwrite\"")[1]);
		Press(s, "button \"Delete\"");
		Assert.Empty(Settings.GetCurrentProfile().gameStore);
		Toolbar(s, "Progress");

		// Essences: one more of every essence.
		Toolbar(s, "Essences");
		Press(s, "button \"Show/Hide\"");
		Press(s, "button \"+\"");
		string[] essences = Globals.objetos.GetComponent<ObjetosScript>().essences;
		Assert.NotEmpty(essences);
		Assert.All(essences, e => Assert.Equal(1, Settings.essences[e]));
		Toolbar(s, "Essences");

		// Inventory: the count of each object, and + takes one more.
		Toolbar(s, "Inventory");
		Until(s, () => !InterfacesCaminanteScript.interactionLock, 5f);
		Assert.Contains("gui label \"0 items\"", s.Show());
		Press(s, "button \"+\"");
		Assert.Equal(new List<string> { "AbanicoAtmosferico" }, Settings.inventoryObjects);
		Assert.Contains("gui label \"1 items\"", s.Show());
		Toolbar(s, "Inventory");
		Until(s, () => !InterfacesCaminanteScript.interactionLock, 5f);

		// Timeline: an hour button (placed in the panel's scroll view) and the start of a game period set the clock there.
		Toolbar(s, "Timeline");
		Vector3 walker = Globals.caminante.transform.position;
		Press(s, "button \"12\"");
		Assert.Equal(TimeScript.HourToGameSeconds(12f), Settings.seconds, 0);
		Assert.Equal(walker, Globals.caminante.transform.position);
		Press(s, "button \"Dusk\"");
		Assert.Equal(TimeScript.HourToGameSeconds(TimeScript.timePeriods["GameDusk"].inStart), Settings.seconds, 0);
		Toolbar(s, "Timeline");

		// Recorder: a named take, one picture a frame.
		Toolbar(s, "Recorder");
		Press(s, "field \"\"");
		s.Type("toma");
		Press(s, "button \"Start\"");
		s.RunFrames(3);
		Assert.Contains("gui label \"Recording\"", s.Show());
		Press(s, "button \"Stop\"");
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(workDirectory, "gamedata", "recordings", "toma"), "*.png"));
	}

	[Fact]
	public void TheSoundPanelTreesTheEventTableShowsAnEventAndExportsThePendingEventsReport()
	{
		HostSession s = NewGame();
		s.Key(KeyCode.F12);
		Toolbar(s, "Sound");
		// The scenery's music and ambients, green as they play.
		Assert.Contains("gui area \"<color=#ff99e6>Antano/Llanura/Exterior</color> / <color=#66ff66>Musica/Llanura</color> / <color=#66ff66>Ambientes/AmbienteLlanura</color> / <color=#66ff66>Ambientes/AmbienteLlanuraPajaros</color>\"", s.Show());

		// The event paths as folding trees: pending, the first scenery's music and ambient layers; the studio's,
		// the interface sounds.
		Press(s, "button \"+\"");
		Press(s, "button \"+\"", -1);
		string shown = s.Show();
		Assert.Equal(new[] { "Pending events", "Musica", "Ambientes", "FMOD events", "FX" }, Regex.Matches(shown, "gui box \"([^\"]*)\"").Select(m => m.Groups[1].Value));

		// An event opens its panels: its path with the tree of its calls, and its path with its description.
		Press(s, "button \"+\"");
		Press(s, "button \"Llanura\"");
		shown = s.Show();
		Assert.Contains("gui area \"<color=#ff99e6>Musica</color> / <color=#ff99e6>  Llanura</color>\" @", shown);
		Assert.Contains("gui box \"Event calls\"", shown);
		Assert.Contains("gui area \"<color=#ff99e6>Musica</color> / <color=#ff99e6>  Llanura</color> /  / <color=#cc88ff>2D Event</color>", shown);

		Press(s, "button \"Export to file\"");
		string report = Saved("fmod_pending_events.txt");
		foreach (string path in new[] { "Musica/Llanura", "Ambientes/AmbienteLlanura", "Ambientes/AmbienteLlanuraPajaros" })
			Assert.Contains(string.Join("\n",
				"Event: " + path,
				new string('=', 120),
				"2D Event",
				"Play mode: LOOP",
				"Length: 0",
				"Max. instances: Infinite",
				"Stealing: ",
				"",
				"Object path: GameInit",
				new string('-', 21),
				"Scenery: " + GameScene.FirstScenery,
				"Component/script: EnvironmentSoundManager",
				"", ""), report);
		// The report is then opened with the program that shows text files: none here.
		Assert.Contains("start process '" + workDirectory + "/gamedata//fmod_pending_events.txt'", TakeLogged());

		// The sound log: what the sound layer did while the tools were on.
		Press(s, "button \"Sound log\"");
		Assert.Contains("<color=#66ff66>Start event:/Musica/Llanura (GLOBAL, FADE)</color>", s.Show());
	}

	[Fact]
	public void WithTheSceneryFilterOnAnEventShowsTheCallsOfThisSceneryAndItsDescription()
	{
		HostSession s = NewGame(g =>
		{
			// The plain's birds are also called from the walker, a call the scan found in no scenery.
			FMODEvents.FMODEvent pajaros = g.main.GetComponentInChildren<FMODEvents>(true).pending.Single(e => e.eventPath == "Ambientes/AmbienteLlanuraPajaros");
			pajaros.calls = pajaros.calls.Append(new FMODEvents.FMODEvent.EventCall { objectPath = g.caminante.name, script = typeof(CaminanteScript).Name, gameObject = g.caminante }).ToArray();
		});
		s.Key(KeyCode.F12);
		Toolbar(s, "Sound");
		Press(s, "toggle off \" Current scenery\"");
		Press(s, "button \"Refresh\"");
		Press(s, "button \"+\"");
		Press(s, "button \"+\"");
		Press(s, "button \"+\"");
		Press(s, "button \"AmbienteLlanuraPajaros\"");

		// Its calls unfolded: the scenery's only. Its description, with no instance limit (the studio's metadata of
		// the event is missing here).
		Input.SetKey(KeyCode.LeftControl, true);
		Press(s, "button \"+\"");
		Input.SetKey(KeyCode.LeftControl, false);
		string shown = s.Show();
		Assert.Contains("gui box \"Event calls\"", shown);
		string calls = shown.Split("gui box \"Event calls\"")[1].Split("gui label \"Current event call\"")[0];
		Assert.Equal(new[] { "Antano", "Llanura", "Exterior" }, Regex.Matches(calls, "gui (?:box|button) \"(\\w+)\"").Select(m => m.Groups[1].Value));
		Assert.Contains("<color=#cc88ff>Length: 0</color>\"", shown);
		Assert.DoesNotContain("Max. instances", shown);
	}

	[Fact]
	public void TheStatsPanelsCountTheScriptsTheSceneAndTheBanks()
	{
		Directory.CreateDirectory("Scripts");
		File.WriteAllText("Scripts/Uno.cs", "class Uno\n{\n\tstring s = \"event:/FX/Uno\";\n}\n");
		HostSession s = NewGame();
		DevController dev = s.Scene.main.GetComponent<DevController>();
		s.Key(KeyCode.F12);

		// Stats, which no button opens (its panel is no tool): the code files and lines, the scene's objects.
		Imgui.Field<List<string>>(dev, "verticalPanels").Add("stats");
		s.Frame();
		Press(s, "button \"Run\"");
		string shown = s.Show();
		Assert.Contains("gui label \" Code files: 1\"", shown);
		Assert.Contains("gui label \" Lines of code: 4\"", shown);
		Assert.DoesNotContain("gui label \" Unity objects in Hierarchy: 0\"", shown);

		// Sound stats, from the Sound panel: the banks and their events (the studio's metadata is missing here,
		// so the events get no instance lines), then the errors, such as the script's event that no bank holds.
		Toolbar(s, "Sound");
		Press(s, "button \"Sound stats\"");
		Toolbar(s, "Sound");
		Press(s, "button \"Run\"", -1);
		shown = s.Show();
		Assert.Matches("gui label \"    bank:/Master: [1-9][0-9]* events\"", shown);
		Assert.Matches("gui label \" Errors: [1-9][0-9]*\"", shown);
	}

	[Fact]
	public void ACtrlClickOnATreeNodeFoldsOrUnfoldsAllBelowItAndAPlainClickOnlyThatNode()
	{
		HostSession s = NewGame();
		s.Key(KeyCode.F12);
		Toolbar(s, "Sceneries");

		// The sceneries tree, one node per part of each scenery's path: / > Antano > Llanura > Exterior,
		// / > Gnodromo > Exterior, / > Nevada > ZonaQue > Exterior.
		Assert.Equal("/ Antano Gnodromo Nevada", Tree(s));
		Input.SetKey(KeyCode.LeftControl, true);
		Press(s, "button \"-\"");
		Assert.Equal("/", Tree(s));
		Press(s, "button \"+\"");
		Assert.Equal("/ Antano Llanura button:Exterior Gnodromo button:Exterior Nevada ZonaQue button:Exterior", Tree(s));
		Input.SetKey(KeyCode.LeftControl, false);
		Press(s, "button \"-\"");
		Assert.Equal("/", Tree(s));
		Press(s, "button \"+\"");
		Assert.Equal("/ Antano Llanura button:Exterior Gnodromo button:Exterior Nevada ZonaQue button:Exterior", Tree(s));
		// A leaf takes the walker to its scenery.
		Press(s, "button \"Exterior\"", 2);
		Assert.Equal("Nevada/ZonaQue/Exterior", Settings.scenery);
	}

	[Fact]
	public void ALongPanelKeepsToTheScreenAndScrollsWithTheWheelAndAColourSwatchOpensItsPicker()
	{
		HostSession s = NewGame();
		s.Key(KeyCode.F12);

		// Config with its advanced options runs past the screen: the panel keeps above the toolbar, and its last
		// buttons come into view with the wheel over it.
		Toolbar(s, "Config");
		Press(s, "button \"Show/Hide Advanced Options\"");
		Assert.DoesNotContain("gui button \"Ending\"", s.Show());
		Assert.Contains("gui button \"Config\" @147 16", s.Show());
		s.Run("mouse 100 500");
		s.Run("wheel -3");
		Press(s, "button \"Ending\"");
		Assert.Equal(TimeScript.HourToGameSeconds(TimeScript.timePeriods["GameNight"].outEnd), Settings.seconds, 0);
		Toolbar(s, "Config");

		// Graphics: a chosen layer's colour swatch (a button with no text) opens the colour picker.
		Toolbar(s, "Graphics");
		Press(s, "button \"Show/Hide layers\"");
		Press(s, "button \"Llanura / Base\"");
		Press(s, "button \"\"");
		Assert.Contains("gui label \"RGB: \"", s.Show());
	}

	/// <summary>The sceneries tree as shown: its nodes' boxes, and its leaves' buttons.</summary>
	private static string Tree(HostSession s)
	{
		string panel = s.Show().Split("gui label \"Sceneries\"")[1];
		return string.Join(" ", Regex.Matches(panel, "gui (box|button) \"([^\"+-]+)\" @\\d+ (\\d+)").Where(m => m.Groups[3].Value != "16" && m.Groups[2].Value != " X").Select(m => (m.Groups[1].Value == "box" ? "" : "button:") + m.Groups[2].Value));
	}
}
