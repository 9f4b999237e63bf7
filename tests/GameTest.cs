using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests: a clean engine, the game's statics as a new process has them, and a fresh working
/// folder (the game writes gamedata/ there). A test fails on any error or exception the game logs (the player
/// loop logs them and goes on, as Unity does), unless it takes them with TakeLogged.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string previousDirectory;
	protected readonly string workDirectory;
	// The stand-in's Debug writes errors and exceptions to the console's error stream, which a new
	// scene (Engine.Reset) leaves as it is, unlike Application.logMessageReceived.
	private readonly TextWriter previousError;
	private readonly StringWriter logged = new StringWriter();
	private readonly TextWriter log;

	protected GameTest()
	{
		Engine.Reset();
		HostSession.ResetGameStatics();
		previousDirectory = Directory.GetCurrentDirectory();
		workDirectory = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(workDirectory);
		Directory.SetCurrentDirectory(workDirectory);
		previousError = Console.Error;
		log = TextWriter.Synchronized(logged);
		Console.SetError(log);
	}

	/// <summary>Runs frames of the player loop for the given game time.</summary>
	protected static void RunSeconds(float seconds, float frame = 1f / 30f)
	{
		for (float t = 0; t < seconds; t += frame) Engine.RunFrame(frame);
	}

	// --- the player at the menus -----------------------------------------------------------------------------

	/// <summary>The host's scene built (build adds the objects of the job's scenery before it loads), then loaded, and a
	/// profile typed in and created at the first menu, up to the game menu.</summary>
	protected static HostSession WithProfile(string name = "Ana", Action<GameScene> build = null)
	{
		HostSession s = new HostSession(TextWriter.Null, false);
		if (build != null) build(s.Scene);
		return WithProfile(s, name);
	}

	/// <summary>The session's scene loaded, and a profile typed in and created, up to the game menu.</summary>
	protected static HostSession WithProfile(HostSession s, string name)
	{
		s.Scene.Activate();
		WaitMenu(s, 0);
		s.Type(name);
		Click(s, Get<CreateProfileButton>(s, 0, "Crear"));
		WaitMenu(s, 1);
		return s;
	}

	/// <summary>A game under way as the player reaches it: a profile (WithProfile), "new game" from the game menu, its intro
	/// lines and the wake-up dialogues until the walker can walk, and a second and a half more.</summary>
	protected static HostSession NewGame(Action<GameScene> build = null)
	{
		HostSession s = WithProfile("Ana", build);
		NewGame(s);
		s.RunSeconds(1.5f);
		return s;
	}

	/// <summary>From the game menu: a new game, its intro lines (Return) and the wake-up dialogues (Space), until the
	/// walker can be walked.</summary>
	protected static void NewGame(HostSession s)
	{
		Click(s, Get<MenuEvents>(s, 1, "NuevaPartida"));
		WaitMenu(s, 4);
		Until(s, () => NavegacionScript.navigation, 120f, true);
	}

	/// <summary>Runs frames until the condition holds (fails after the given game time); with talk, it goes on through
	/// menu lines (Return) and dialogues (Space) as they come.</summary>
	protected static void Until(HostSession s, Func<bool> condition, float seconds = 30f, bool talk = false)
	{
		for (int i = 0; !condition(); i++)
		{
			Assert.True(i < seconds / HostSession.FrameTime, "timed out");
			if (talk && MenuScript.interaction && s.Scene.menuScript.gameObject.activeInHierarchy) s.Key(KeyCode.Return);
			else if (talk && Globals.interfazDialogos.activeSelf) s.Key(KeyCode.Space);
			else s.Frame();
		}
	}

	/// <summary>Frames until the menu of that MenuScript.menus index takes input, and one more (its focus settles).</summary>
	protected static void WaitMenu(HostSession s, int index)
	{
		Until(s, () => MenuScript.interaction && s.Scene.menuScript.gameObject.activeInHierarchy && s.Scene.menuScript.menus[index].menu.gameObject.activeSelf);
		s.Frame();
	}

	/// <summary>The control named so under the menu of that index (inactive ones too).</summary>
	protected static T Get<T>(HostSession s, int menu, string name) where T : Component
	{
		return s.Scene.menuScript.menus[menu].menu.GetComponentsInChildren<T>(true).First(c => c.name == name);
	}

	/// <summary>A mouse click on the middle of a menu control.</summary>
	protected static void Click(HostSession s, Component control)
	{
		Rect r = control.GetComponent<IMenuEvents>().GetRect();
		ClickAt(s, new Vector3((r.xMin + r.xMax) / 2f, (r.yMin + r.yMax) / 2f, 0f));
	}

	/// <summary>A click on a walkable point of the scenery, then frames until the walker stands on the grid point
	/// nearest to it.</summary>
	protected static void WalkTo(HostSession s, float x, float y)
	{
		ClickAt(s, new Vector3(x, y, 0f));
		Vector3 to = Globals.navegacionEscenarioActivo.Nearest(new Vector3(x, y, 0f), Globals.navegacionEscenarioActivo.navigationPoints);
		Until(s, () => Vector2.Distance(Globals.caminante.transform.position, to) < 0.01f && Globals.IsIdle());
	}

	/// <summary>Esc during the game: frames until the game menu takes input.</summary>
	protected static void Pause(HostSession s)
	{
		s.Key(KeyCode.Escape);
		WaitMenu(s, 1);
	}

	/// <summary>Pauses, clicks the save button, and resumes; the id of the new save.</summary>
	protected static string Save(HostSession s)
	{
		Pause(s);
		var before = Settings.GetCurrentProfile().gameStore.Keys.ToList();
		Click(s, Get<SaveGameButton>(s, 1, "Guardar"));
		Click(s, Get<ContinueButton>(s, 1, "Continuar"));
		Until(s, () => NavegacionScript.navigation && !Globals.menu.activeSelf);
		return Settings.GetCurrentProfile().gameStore.Keys.Single(k => !before.Contains(k));
	}

	// --- the player in the scenery ------------------------------------------------------------------------

	/// <summary>The pointer over a world point (two frames, as the host's `mouse` rests there).</summary>
	protected static void PointAt(HostSession s, Vector3 world)
	{
		Vector3 p = Globals.cam.WorldToScreenPoint(world);
		s.Mouse(p.x, p.y);
		s.RunFrames(2);
	}

	/// <summary>The pointer to a world point and a left click there.</summary>
	protected static void ClickAt(HostSession s, Vector3 world)
	{
		PointAt(s, world);
		s.Click();
	}

	/// <summary>The player's way to an object's action: the pointer over it, then a click.</summary>
	protected static void Act(HostSession s, ObjetoScript o) { ClickAt(s, o.objetoEscenario.transform.position); }

	/// <summary>The walker may walk and act.</summary>
	protected static bool Free() { return NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock; }

	/// <summary>The description shown of what the pointer is over, or null.</summary>
	protected static string Shown() { return Globals.interfazIdentificacion.activeSelf ? Globals.textoIdentificacion.GetComponent<TextMesh>().text : null; }

	/// <summary>The pointer's clip.</summary>
	protected static string PointerClip() { return Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

	// --- what the jobs' sceneries hold (blank art), added to the host's scene before it loads -----------------

	/// <summary>A text of the texts resource (the same in both languages): rows "text" or "text|rules".</summary>
	protected static void AddText(string id, params string[] rows)
	{
		string[,] t = new string[rows.Length, 2];
		for (int i = 0; i < rows.Length; i++)
		{
			string[] p = rows[i].Split('|');
			t[i, 0] = p[0];
			t[i, 1] = p.Length > 1 ? p[1] : null;
		}
		Globals.texts[id] = new Dictionary<string, string[,]> { { "en", t }, { "es", (string[,])t.Clone() } };
	}

	/// <summary>
	/// A scenery object among the scenery's objects (the first scenery's unless given): its ObjetoScript and its scenery
	/// form (the scene's, GameScene.SceneryObject) at (x, y), with the actions it allows.
	/// </summary>
	protected static ObjetoScript SceneryObject(GameScene g, string name, float x, float y, string textId = "ESCENARIO_LLANURA", string[] actions = null, ConfiguracionEscenario scenery = null)
	{
		ObjetoScript os = g.SceneryObject(scenery ?? g.firstScenery, name, textId);
		GameScene.At(os.objetoEscenario, x, y);
		os.objetoEscenario.GetComponent<ObjetoEscenarioScript>().allowedActions = actions ?? new string[0];
		return os;
	}

	/// <summary>What taking a scenery object (SceneryObject) needs: the take action, within reach, and the take script.</summary>
	protected static ObjetoCogerScript Takeable(ObjetoScript os)
	{
		ObjetoEscenarioScript oe = os.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
		oe.allowedActions = new[] { "coger" };
		oe.maxDistance = 0.3f;
		ObjetoCogerScript take = GameScene.Add<ObjetoCogerScript>(os.objetoEscenario);
		oe.accionCoger.AddPersistentListener(take.Execute);
		return take;
	}

	/// <summary>The pointer up to the top edge until the bar with the inventory is down.</summary>
	protected static InventarioObjetosScript OpenBar(HostSession s)
	{
		s.Mouse(960f, 1075f);
		Until(s, () => BarraSuperiorScript.opened, 3f);
		return Globals.inventarioObjetos.GetComponent<InventarioObjetosScript>();
	}

	/// <summary>The pointer over a slot or button of the bar (a frame for the bar to answer), then maybe a click.</summary>
	protected static void Press(HostSession s, GameObject go, bool click = true)
	{
		PointAt(s, go.transform.position);
		s.Frame();
		if (click) s.Click();
	}

	protected static GameObject Button(BarraSuperiorScript.BUTTONS b) { return Globals.barraOpciones.GetComponent<BarraSuperiorScript>().buttons[(int)b]; }

	// --- the developer tools' IMGUI ----------------------------------------------------------------------------

	/// <summary>
	/// A click where `show` puts a control (kind and text, e.g. <c>button "Save"</c>): on its first match, or with
	/// nth on another (counted from the end when negative; the developer tools' toolbar comes last); then a frame, which
	/// draws what the click opened.
	/// </summary>
	protected static void Press(HostSession s, string control, int nth = 0)
	{
		MatchCollection found = Regex.Matches(s.Show(), "gui " + Regex.Escape(control) + " @(\\d+) (\\d+)");
		Assert.True(found.Count > 0, control + " is not on screen");
		Match at = found[nth < 0 ? found.Count + nth : nth];
		s.Run("mouse " + at.Groups[1].Value + " " + at.Groups[2].Value);
		s.Run("click");
		s.Frame();
	}

	/// <summary>The errors and exceptions the game has logged so far, which then no longer fail the test.</summary>
	protected string TakeLogged()
	{
		lock (log)
		{
			string text = logged.ToString();
			logged.GetStringBuilder().Clear();
			return text;
		}
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Console.SetError(previousError);
		Directory.SetCurrentDirectory(previousDirectory);
		try { Directory.Delete(workDirectory, true); } catch (IOException) { }
		// Each message once: a fault in an Update logs at every frame.
		string[] messages = Regex.Split(logged.ToString(), "(?m)^(?=Error: |Exception: )").Where(m => m != "").Distinct().ToArray();
		Assert.True(messages.Length == 0, "The game logged:\n" + string.Join("", messages));
	}
}
