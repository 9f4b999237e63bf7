using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A player at the main menu: waits for a menu to take input, finds its buttons and clicks them where they
/// are on screen (the point the host's Show gives).
/// </summary>
public static class MenuPlay
{
	/// Runs frames until the condition holds (fails after the given game time).
	public static void Until(HostSession s, Func<bool> done, float seconds = 30f)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < seconds / HostSession.FrameTime, "timed out");
			s.Frame();
		}
	}

	/// Boots to the menu of that MenuScript.menus index, ready for input.
	public static void WaitMenu(HostSession s, int index)
	{
		Until(s, () => MenuScript.interaction && s.Scene.menuScript.gameObject.activeInHierarchy && s.Scene.menuScript.menus[index].menu.gameObject.activeSelf);
	}

	/// The control named so under the menu of that index (inactive ones too).
	public static T Get<T>(HostSession s, int menu, string name) where T : Component
	{
		return s.Scene.menuScript.menus[menu].menu.GetComponentsInChildren<T>(true).First(c => c.name == name);
	}

	/// A mouse click on the middle of a menu control.
	public static void Click(HostSession s, Component control)
	{
		Rect r = control.GetComponent<IMenuEvents>().GetRect();
		Vector3 p = Globals.cam.WorldToScreenPoint(new Vector3((r.xMin + r.xMax) / 2f, (r.yMin + r.yMax) / 2f, 0f));
		s.Mouse(p.x, p.y);
		s.Frame();
		s.Click();
	}

	/// Boots a fresh game and creates a profile by typing its name and clicking the create button.
	public static HostSession WithProfile(string name)
	{
		HostSession s = new HostSession(TextWriter.Null);
		WaitMenu(s, 0);
		s.Type(name);
		Click(s, Get<CreateProfileButton>(s, 0, "Crear"));
		WaitMenu(s, 1);
		return s;
	}

	/// From the game menu: a new game, its intro lines (Return) and the wake-up dialogs (Space), until the
	/// walker can be walked.
	public static void NewGame(HostSession s)
	{
		Click(s, Get<MenuEvents>(s, 1, "NuevaPartida"));
		WaitMenu(s, 4);
		PlayUntilWalking(s);
	}

	/// Goes on through menu lines and dialogs until the walker walks.
	public static void PlayUntilWalking(HostSession s)
	{
		Until(s, () =>
		{
			if (NavegacionScript.navigation) return true;
			if (MenuScript.interaction && s.Scene.menuScript.gameObject.activeInHierarchy) s.Key(KeyCode.Return);
			else if (Globals.interfazDialogos.activeSelf) s.Key(KeyCode.Space);
			return false;
		}, 120f);
	}

	/// A click on a walkable point of the scenery, then frames until the walker stands there.
	public static void WalkTo(HostSession s, float x, float y)
	{
		Vector3 p = Globals.cam.WorldToScreenPoint(new Vector3(x, y, 0f));
		s.Mouse(p.x, p.y);
		s.Frame();
		s.Click();
		Until(s, () => Vector2.Distance(Globals.caminante.transform.position, new Vector2(x, y)) < 0.05f && Globals.IsIdle());
	}

	/// Esc during the game: frames until the game menu takes input.
	public static void Pause(HostSession s)
	{
		s.Key(KeyCode.Escape);
		WaitMenu(s, 1);
	}

	/// Pauses, clicks the save button, and resumes; the id of the new save.
	public static string Save(HostSession s)
	{
		Pause(s);
		var before = Settings.GetCurrentProfile().gameStore.Keys.ToList();
		Click(s, Get<SaveGameButton>(s, 1, "Guardar"));
		Click(s, Get<ContinueButton>(s, 1, "Continuar"));
		Until(s, () => NavegacionScript.navigation);
		return Settings.GetCurrentProfile().gameStore.Keys.Single(k => !before.Contains(k));
	}
}

// Jobs 2 and 3 (issue 10): creating a profile, and the profiles and saved games screen (GamesManager).
public class ProfileTests : GameTest
{
	[Fact]
	public void CreateProfile()
	{
		HostSession s = new HostSession(TextWriter.Null);
		MenuPlay.WaitMenu(s, 0);
		CreateProfileButton create = MenuPlay.Get<CreateProfileButton>(s, 0, "Crear");
		Assert.False(create.IsActive());

		s.Type("ana");
		Assert.Equal("ANA", s.Scene.menuScript.menus[0].menu.GetComponentInChildren<InputNavigation>().text.text);
		Assert.True(create.IsActive());
		MenuPlay.Click(s, create);

		MenuPlay.WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.serializableSettings.currentProfile);
		Assert.True(File.Exists(Path.Combine(workDirectory, "gamedata", "savedgames.dat")));

		// A new start reads the profile back and goes straight to the game menu.
		s = new HostSession(TextWriter.Null);
		MenuPlay.WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.GetCurrentProfile().name);
		Assert.Equal("en", Settings.GetCurrentProfile().lang);
	}
}
