using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
/// Issue 7: the developer tools (DevController) over a game under way: F12, every panel, and the folding trees
/// (the console's completion of identifiers is in ConsoleTests).
/// </summary>
public class DevPanelTests : GameTest
{
	/// <summary>A game under way (the scene holds the developer tools' sound-event table).</summary>
	internal static HostSession Game()
	{
		return DayTests.NewGame();
	}

	[Fact]
	public void F12ShowsTheOverlayWhereEveryPanelDrawsAndHidesItAgain()
	{
		HostSession s = Game();
		DevController dev = s.Scene.main.GetComponent<DevController>();
		Assert.False(dev.active);

		s.Key(KeyCode.F12);
		Assert.True(dev.active);
		// The panels that wait for a safe game status draw their bodies.
		Assert.True((bool)Imgui.Call(dev, "IsGameStatusSafe"));

		// Each panel opened on its own, as its toolbar button (or the button of the panel that opens it) does.
		Dictionary<string, Panel> panels = Imgui.Field<Dictionary<string, Panel>>(dev, "panels");
		List<string> vertical = Imgui.Field<List<string>>(dev, "verticalPanels"), horizontal = Imgui.Field<List<string>>(dev, "horizontalPanels");
		foreach (string key in panels.Keys.ToList())
		{
			if (panels[key].type.Contains("horizontal")) horizontal.Add(key); else vertical.Add(key);
			s.Frame();
			vertical.Clear();
			horizontal.Clear();
		}

		s.Key(KeyCode.F12);
		Assert.False(dev.active);
	}

	[Fact]
	public void ACtrlClickOnATreeNodeFoldsOrUnfoldsAllBelowItAndAPlainClickOnlyThatNode()
	{
		HostSession s = Game();
		DevController dev = s.Scene.main.GetComponent<DevController>();
		s.Key(KeyCode.F12);
		Imgui.Field<List<string>>(dev, "verticalPanels").Add("sceneries");
		s.Frame();

		// The sceneries tree, one node per part of each scenery's path: / > Antano > Llanura > Exterior.
		Tree<string> root = Imgui.Field<Tree<string>>(dev, "sceneriesTree");
		Tree<string> antano = root.children.Single(), llanura = antano.children.Single(), exterior = llanura.children.Single();
		Assert.Equal(new[] { "Antano", "Llanura", "Exterior" }, new[] { antano.id, llanura.id, exterior.id });
		Assert.Equal(GameScene.FirstScenery, exterior.leaf);
		Assert.True(root.opened);

		// The root's fold button is the first control of the panel's left column.
		Vector2 button = Imgui.Runs(s, 27f, 0f, 200f)[0];
		float y = button.x + 4f;
		Input.SetKey(KeyCode.LeftControl, true);
		Imgui.Click(s, 27f, y);
		Assert.False(root.opened || antano.opened || llanura.opened || exterior.opened);
		Imgui.Click(s, 27f, y);
		Assert.True(root.opened && antano.opened && llanura.opened && exterior.opened);
		Input.SetKey(KeyCode.LeftControl, false);
		Imgui.Click(s, 27f, y);
		Assert.False(root.opened);
		Assert.True(antano.opened && llanura.opened);
	}
}
