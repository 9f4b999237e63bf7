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

	/// Frames until the menu of that MenuScript.menus index takes input, and one more (its focus settles).
	public static void WaitMenu(HostSession s, int index)
	{
		Until(s, () => MenuScript.interaction && s.Scene.menuScript.gameObject.activeInHierarchy && s.Scene.menuScript.menus[index].menu.gameObject.activeSelf);
		s.Frame();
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

	/// A click on a walkable point of the scenery, then frames until the walker stands on the grid point nearest to it.
	public static void WalkTo(HostSession s, float x, float y)
	{
		Vector3 p = Globals.cam.WorldToScreenPoint(new Vector3(x, y, 0f));
		s.Mouse(p.x, p.y);
		s.Frame();
		s.Click();
		Vector3 to = Globals.navegacionEscenarioActivo.Nearest(new Vector3(x, y, 0f), Globals.navegacionEscenarioActivo.navigationPoints);
		Until(s, () => Vector2.Distance(Globals.caminante.transform.position, to) < 0.01f && Globals.IsIdle());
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
		Until(s, () => NavegacionScript.navigation && !Globals.menu.activeSelf);
		return Settings.GetCurrentProfile().gameStore.Keys.Single(k => !before.Contains(k));
	}
}

// Jobs 2 and 3 (issue 10): creating a profile, and the profiles and saved games screen (GamesManager).
public class ProfileTests : GameTest
{
	private static string Typed(HostSession s)
	{
		return s.Scene.menuScript.menus[0].menu.GetComponentInChildren<InputNavigation>().text.text;
	}

	/// The games screen's list entry of that profile name or save id.
	private static ListOptionEvents Entry(HostSession s, string text)
	{
		return s.Scene.menuScript.menus[7].menu.GetComponentsInChildren<ListOptionEvents>().Single(e => e.name == text || e.GetComponent<Text>().text == text);
	}

	/// From the game menu (with an autosave or a second profile), to the profiles and saved games screen.
	private static GamesManager Games(HostSession s)
	{
		MenuPlay.Click(s, MenuPlay.Get<GamesButton>(s, 1, "Partidas"));
		MenuPlay.WaitMenu(s, 7);
		return s.Scene.menuScript.menus[7].menu.GetComponent<GamesManager>();
	}

	[Fact]
	public void CreateProfile()
	{
		HostSession s = new HostSession(TextWriter.Null);
		MenuPlay.WaitMenu(s, 0);
		CreateProfileButton create = MenuPlay.Get<CreateProfileButton>(s, 0, "Crear");
		Assert.False(create.IsActive());

		s.Type("ana");
		Assert.Equal("ANA", Typed(s));
		Assert.True(create.IsActive());
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 0, "Espanol"));
		MenuPlay.Click(s, create);

		MenuPlay.WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.serializableSettings.currentProfile);
		Assert.True(File.Exists(Path.Combine(workDirectory, "gamedata", "savedgames.dat")));

		// A new start reads the profile back and goes straight to the game menu.
		s = new HostSession(TextWriter.Null);
		MenuPlay.WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.GetCurrentProfile().name);
		Assert.Equal("es", Settings.GetCurrentProfile().lang);
	}

	[Fact]
	public void CreateOnlyANewNonEmptyNameKeepingTheController()
	{
		HostSession s = MenuPlay.WithProfile("ana");
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 1, "Controles"));
		MenuPlay.WaitMenu(s, 3);
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 3, "Cambiar"));
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 3, "Mando"));
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 3, "Volver"));
		MenuPlay.WaitMenu(s, 1);
		MenuPlay.NewGame(s);
		s.Frame();
		MenuPlay.Pause(s);
		Games(s);
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 7, "NuevoPerfil"));
		MenuPlay.WaitMenu(s, 0);
		CreateProfileButton create = MenuPlay.Get<CreateProfileButton>(s, 0, "Crear");
		GameObject error = s.Scene.menuScript.menus[0].menu.GetComponentInChildren<InputNavigation>().error;

		// A taken name, also with spaces around it, is refused.
		s.Type(" ana ");
		Assert.Equal(" ANA ", Typed(s));
		Assert.False(create.IsActive());
		Assert.True(error.activeSelf);
		for (int i = 0; i < 5; i++) s.Key(KeyCode.Backspace);
		Assert.Equal("", Typed(s));
		Assert.False(create.IsActive());
		Assert.False(error.activeSelf);

		// Spaces alone are no name (issue 16).
		s.Type("   ");
		Assert.False(create.IsActive());
		for (int i = 0; i < 3; i++) s.Key(KeyCode.Backspace);

		// At most 16 characters.
		s.Type("bob12345678901234567");
		Assert.Equal("BOB1234567890123", Typed(s));
		Assert.True(create.IsActive());
		MenuPlay.Click(s, create);
		MenuPlay.WaitMenu(s, 11);
		Assert.Equal("BOB1234567890123", Settings.GetCurrentProfile().name);
		Assert.Equal(1, Settings.GetCurrentProfile().controller);
		Assert.False(Globals.gameStarted);
		Assert.Equal(2, Settings.serializableSettings.profiles.Count);
	}

	[Fact]
	public void SwitchProfile()
	{
		HostSession s = MenuPlay.WithProfile("ana");
		MenuPlay.NewGame(s);
		s.Frame();
		MenuPlay.Pause(s);
		Games(s);
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 7, "NuevoPerfil"));
		MenuPlay.WaitMenu(s, 0);
		s.Type("bob");
		MenuPlay.Click(s, MenuPlay.Get<CreateProfileButton>(s, 0, "Crear"));
		MenuPlay.WaitMenu(s, 1);
		Assert.False(MenuPlay.Get<ContinueButton>(s, 1, "Continuar").IsActive());

		Games(s);
		Assert.Equal("BOB", Settings.serializableSettings.currentProfile);
		// BOB has no games: nothing to delete or load (issue 16).
		Assert.False(MenuPlay.Get<MenuEvents>(s, 7, "Borrar").IsActive());
		Assert.False(MenuPlay.Get<MenuEvents>(s, 7, "Cargar").IsActive());
		Assert.Null(s.Scene.menuScript.menus[7].menu.GetComponentsInChildren<ListOptionEvents>().FirstOrDefault(e => e.GetComponent<Text>().text.EndsWith("AUTO")));
		// Back to the profile whose game runs: its saves are listed and the running game can be continued.
		MenuPlay.Click(s, Entry(s, "ANA"));
		Assert.Equal("ANA", Settings.serializableSettings.currentProfile);
		Assert.True(Globals.gameStarted);
		Assert.NotNull(Entry(s, Settings.GetCurrentProfile().autosaved.id));
		MenuPlay.Click(s, Entry(s, "BOB"));
		Assert.Equal("BOB", Settings.serializableSettings.currentProfile);
		Assert.False(Globals.gameStarted);
	}

	/// A game with an autosave and two saves, the walker elsewhere at each; the games screen open.
	private static (string first, Vector3 firstAt, string second) TwoSaves(out HostSession s)
	{
		s = MenuPlay.WithProfile("ana");
		MenuPlay.NewGame(s);
		MenuPlay.WalkTo(s, -1f, -0.5f);
		Vector3 at = Globals.caminante.transform.position;
		string first = MenuPlay.Save(s);
		MenuPlay.WalkTo(s, 0.5f, -1f);
		string second = MenuPlay.Save(s);
		MenuPlay.Pause(s);
		Games(s);
		return (first, at, second);
	}

	[Fact]
	public void LoadAChosenSave()
	{
		var (first, at, second) = TwoSaves(out HostSession s);
		// The newest save is chosen at first; the player picks the older one and loads it.
		Assert.Equal(MenuPlay.Get<MenuEvents>(s, 7, "Cargar").GetComponent<ButtonNavigation>().index, MenuScript.currentButton);
		Assert.Equal(Entry(s, second).GetComponent<Text>().text, MenuPlay.Get<Text>(s, 7, "Fecha").text);
		MenuPlay.Click(s, Entry(s, first));
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 7, "Cargar"));
		MenuPlay.WaitMenu(s, 9);
		MenuPlay.PlayUntilWalking(s);

		Assert.Null(s.CurrentMenu());
		Assert.Equal(at, Globals.caminante.transform.position);
	}

	[Fact]
	public void DeleteASave()
	{
		var (first, at, second) = TwoSaves(out HostSession s);
		MenuPlay.Click(s, Entry(s, first));
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 7, "Borrar"));
		MenuPlay.Click(s, MenuPlay.Get<MenuEvents>(s, 7, "Si"));

		Assert.Equal(new[] { second }, Settings.GetCurrentProfile().gameStore.Keys);
		Assert.Null(s.Scene.menuScript.menus[7].menu.GetComponentsInChildren<ListOptionEvents>().FirstOrDefault(e => e.name == first));
		Settings.serializableSettings = null;
		Settings.InitGameStore();
		Assert.Equal(new[] { second }, Settings.GetCurrentProfile().gameStore.Keys);

		// The autosave cannot be deleted.
		MenuPlay.Click(s, Entry(s, Settings.GetCurrentProfile().autosaved.id));
		Assert.False(MenuPlay.Get<MenuEvents>(s, 7, "Borrar").IsActive());
	}
}
