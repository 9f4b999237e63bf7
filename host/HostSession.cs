// The host's part of Unity at run time: it starts the scene (GameScene) and runs the player loop at a fixed
// frame time, turning command lines into device input: `key NAME [SECONDS]`, `type TEXT`, `mouse X Y`,
// `click` / `click right`, `wheel STEPS`, `wait SECONDS`, `show`, `quit`. Tests drive the game through the same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HostSession
{
	public const float FrameTime = 1f / 30f;

	/// The game's scene (null in the animation tool).
	public readonly GameScene Scene;
	/// The animation tool (only with Animations).
	public readonly TK2DAnimationManager AnimationTool;
	public readonly TextWriter Output;

	/// Resets the engine and the game's static state (as a new process starts) and builds the scene; start runs
	/// its activation (the scene load).
	public HostSession(TextWriter output = null, bool start = true)
	{
		Output = output ?? Console.Out;
		Engine.Reset();
		ResetGameStatics();
		Scene = GameScene.Build();
		if (start) Scene.Activate();
	}

	private HostSession(TextWriter output, TK2DAnimationManager tool)
	{
		Output = output ?? Console.Out;
		AnimationTool = tool;
	}

	/// The animation tool's scene instead of the game's (the program's --animations).
	public static HostSession Animations(TextWriter output = null)
	{
		Engine.Reset();
		ResetGameStatics();
		return new HostSession(output, AnimationScene.Build());
	}

	/// The game's static fields back to their first values, as in a new process: cleared, then each class's static
	/// initializer run again (the game keeps texts, settings and flags in statics; the runtime lets a type
	/// initializer run only once through reflection, so a small dynamic method calls it).
	public static void ResetGameStatics()
	{
		foreach (Type t in typeof(GameInit).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null) continue;
			DynamicMethod rerun = new DynamicMethod("cctor", null, System.Type.EmptyTypes, t.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
	}

	/// True once the game has called Application.Quit.
	public bool Quitting { get { return Application.isQuitting; } }

	public void Frame() { Frame(null); }

	/// One frame; the device event (a key or mouse button going down or up) also reaches OnGUI as Event.current.
	private void Frame(Event e)
	{
		e = e ?? new Event();
		e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		Event.current = e;
		Engine.RunFrame(FrameTime);
		Event.current = new Event();
	}

	public void RunFrames(int n) { for (int i = 0; i < n && !Quitting; i++) Frame(); }

	public void RunSeconds(float seconds) { RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

	/// A key pressed for one frame (or held for the given seconds), then released for one frame; Tab and Return
	/// carry their characters, as Unity's key events do.
	public void Key(KeyCode key, float seconds = 0f)
	{
		Input.SetKey(key, true);
		char ch = key == KeyCode.Tab ? '\t' : key == KeyCode.Return || key == KeyCode.KeypadEnter ? '\n' : '\0';
		Frame(new Event { type = EventType.KeyDown, keyCode = key, character = ch });
		if (seconds > 0f) RunSeconds(seconds - FrameTime);
		Input.SetKey(key, false);
		Frame(new Event { type = EventType.KeyUp, keyCode = key });
	}

	/// A key by its KeyCode name (Return, RightArrow, F12…) or one of Unity's key names (right, enter, [1]…).
	public void Key(string name, float seconds = 0f)
	{
		KeyCode key;
		if (Enum.TryParse(name, true, out key) && !char.IsDigit(name[0])) { Key(key, seconds); return; }
		Input.SetKey(name, true);
		Frame();
		if (seconds > 0f) RunSeconds(seconds - FrameTime);
		Input.SetKey(name, false);
		Frame();
	}

	/// Each character as one key press (pressed and released within one frame), one frame per character.
	public void Type(string text)
	{
		foreach (char ch in text)
		{
			KeyCode key = ch == ' ' ? KeyCode.Space : ch == '_' ? KeyCode.Minus : (KeyCode)char.ToLowerInvariant(ch);
			bool shift = char.IsUpper(ch) || ch == '_';
			if (shift) Input.SetKey(KeyCode.LeftShift, true);
			Input.SetKey(key, true);
			Input.SetKey(key, false);
			Frame(new Event { type = EventType.KeyDown, keyCode = key, character = ch });
			if (shift) Input.SetKey(KeyCode.LeftShift, false);
		}
	}

	/// The pointer, in screen pixels (origin at the bottom left, 1920x1080).
	public void Mouse(float x, float y) { Input.SetMousePosition(new Vector3(x, y, 0f)); }

	public void Click(bool right = false)
	{
		int button = right ? 1 : 0;
		Input.SetMouseButton(button, true);
		Frame(new Event { type = EventType.MouseDown, button = button });
		Input.SetMouseButton(button, false);
		Frame(new Event { type = EventType.MouseUp, button = button });
	}

	/// Runs one command line; false for `quit` (or once the game has quit).
	public bool Run(string line)
	{
		string[] p = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0 || p[0].StartsWith("#")) return !Quitting;
		string arg = p.Length > 1 ? p[1] : "";
		try { return Command(p[0], arg, line); }
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			Output.WriteLine("bad command: " + line + " (" + e.Message + ")");
			return !Quitting;
		}
	}

	private bool Command(string command, string arg, string line)
	{
		switch (command)
		{
			case "key":
				string[] k = arg.Split(' ');
				Key(k[0], k.Length > 1 ? Num(k[1]) : 0f);
				break;
			case "type":
				// All after the word and one space, leading and trailing spaces included.
				string typed = line.TrimStart();
				Type(typed.Length > 5 ? typed.Substring(5) : "");
				break;
			case "mouse":
				string[] xy = arg.Split(' ');
				Mouse(Num(xy[0]), Num(xy[1]));
				// The pointer rests there two frames, as it does before a hand clicks: hovers (and the developer
				// tools' mouse-over, read a frame after the GUI finds it) answer first.
				RunFrames(2);
				break;
			case "click": Click(arg == "right"); break;
			case "wheel":
				Input.SetScrollDelta(new Vector2(0f, Num(arg)));
				Frame(new Event { type = EventType.ScrollWheel });
				break;
			case "wait": RunSeconds(Num(arg)); break;
			case "show": Output.Write(Show()); break;
			case "quit": return false;
			default: Output.WriteLine("unknown command: " + line); break;
		}
		return !Quitting;
	}

	/// Runs commands from the reader until `quit`, the game's quitting, or the end of input.
	public void RunScript(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
			if (!Run(line)) break;
	}

	private static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }


	// --- what is on screen ------------------------------------------------------------------------------

	/// The current menu (its MenuScript.menus index and object) or "none", or null when the menu is off.
	public string CurrentMenu()
	{
		MenuScript ms = Scene == null ? null : Scene.menuScript;
		if (ms == null || !ms.gameObject.activeInHierarchy) return null;
		for (int i = 0; i < ms.menus.Length; i++)
			if (ms.menus[i].menu.gameObject.activeSelf) return i + " (" + ms.menus[i].menu.name + ")";
		return "none";
	}

	/// What the player sees, as text: the menu and scenery, then every TextMesh, UI Text and tk2dTextMesh active
	/// in the hierarchy and not hidden by its renderer, with its object path (a menu button adds the screen point to
	/// click it), each pointer trigger of the scene on screen (the top bar's buttons and slots) with its path and point, then
	/// the IMGUI controls of the last GUI pass (kind, text and the screen point to click).
	public string Show()
	{
		StringBuilder sb = new StringBuilder();
		if (AnimationTool != null)
		{
			tk2dSpriteAnimator a = AnimationTool.animator;
			sb.AppendLine("animation: " + (a.Library == null || a.CurrentClip == null ? "none" : a.Library.name + " / " + a.CurrentClip.name + " frame " + (a.CurrentFrame + 1) + "/" + a.CurrentClip.frames.Length + (a.Playing && !a.Paused ? " (playing)" : "")));
		}
		else
		{
			string menuNow = CurrentMenu();
			sb.AppendLine("menu: " + (menuNow ?? "off") + (menuNow == null || MenuScript.interaction ? "" : " (waiting)"));
			string scenery = Settings.scenery ?? "none";
			if (Settings.scenery != null && EscenariosScript.dictionary != null && EscenariosScript.dictionary.ContainsKey(Settings.scenery))
				scenery += " - " + Globals.GetTexts(EscenariosScript.dictionary[Settings.scenery].textId)[0, 0];
			sb.AppendLine("scenery: " + scenery + (NavegacionScript.navigation ? " (walking)" : ""));
			if (Globals.caminante != null && Settings.scenery != null)
			{
				Vector3 p = Globals.caminante.transform.position;
				sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "walker: {0:0.00} {1:0.00}", p.x, p.y));
			}
		}
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			foreach (TextMesh t in root.GetComponentsInChildren<TextMesh>()) Line(sb, t, t.text);
			foreach (tk2dTextMesh t in root.GetComponentsInChildren<tk2dTextMesh>()) Line(sb, t, t.text);
			foreach (Text t in root.GetComponentsInChildren<Text>()) Line(sb, t, t.text);
			foreach (HostMouseEvents e in root.GetComponentsInChildren<HostMouseEvents>())
			{
				Collider2D col = e.GetComponent<Collider2D>();
				if (!e.gameObject.activeInHierarchy || col == null || !col.enabled || Camera.main == null) continue;
				Vector3 p = Camera.main.WorldToScreenPoint(col.bounds.center);
				if (p.x < 0f || p.y < 0f || p.x > Screen.width || p.y > Screen.height) continue;
				sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0} @{1:0} {2:0}", Globals.GetGameObjectPath(e.gameObject), p.x, p.y));
			}
		}
		foreach (KeyValuePair<string, Rect> c in GUILayoutUtility.LastPassControls)
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  gui {0} @{1:0} {2:0}", c.Key.Replace("\n", " / "), c.Value.x + c.Value.width / 2f, Screen.height - c.Value.y - c.Value.height / 2f));
		return sb.ToString();
	}

	private static void Line(StringBuilder sb, Component c, string text)
	{
		Renderer shown = c.GetComponent<Renderer>();
		if (string.IsNullOrEmpty(text) || !c.gameObject.activeInHierarchy || (shown != null && !shown.enabled)) return;
		string where = "";
		IMenuEvents ev = c.GetComponent<IMenuEvents>();
		if (ev != null && Globals.cam != null)
		{
			Rect r = ev.GetRect();
			Vector3 s = Globals.cam.WorldToScreenPoint(new Vector3((r.xMin + r.xMax) / 2f, (r.yMin + r.yMax) / 2f, 0f));
			where = string.Format(CultureInfo.InvariantCulture, " @{0:0} {1:0}{2}", s.x, s.y, ev.IsActive() ? "" : " (off)");
		}
		sb.AppendLine("  " + Globals.GetGameObjectPath(c.gameObject) + ": " + text.Replace("\n", " / ") + where);
	}
}
