using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Creating a profile, and the profiles and saved games screen (GamesManager).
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
		Click(s, Get<GamesButton>(s, 1, "Partidas"));
		WaitMenu(s, 7);
		return s.Scene.menuScript.menus[7].menu.GetComponent<GamesManager>();
	}

	/// From the game menu: a new game, then through the pause menu's games screen to the first menu, for a new profile.
	private static void NewProfileDuringAGame(HostSession s)
	{
		NewGame(s);
		s.Frame();
		Pause(s);
		Games(s);
		Click(s, Get<MenuEvents>(s, 7, "NuevoPerfil"));
		WaitMenu(s, 0);
	}

	[Fact]
	public void CreateProfile()
	{
		HostSession s = new HostSession(TextWriter.Null);
		WaitMenu(s, 0);
		CreateProfileButton create = Get<CreateProfileButton>(s, 0, "Crear");
		Assert.False(create.IsActive());

		s.Type("ana");
		Assert.Equal("ANA", Typed(s));
		Assert.True(create.IsActive());
		Click(s, Get<MenuEvents>(s, 0, "Espanol"));
		Click(s, create);

		WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.serializableSettings.currentProfile);
		Assert.True(File.Exists(Path.Combine(workDirectory, "gamedata", "savedgames.dat")));

		// A new start reads the profile back and goes straight to the game menu.
		s = new HostSession(TextWriter.Null);
		WaitMenu(s, 1);
		Assert.Equal("ANA", Settings.GetCurrentProfile().name);
		Assert.Equal("es", Settings.GetCurrentProfile().lang);
	}

	[Fact]
	public void CreateOnlyANewNonEmptyNameKeepingTheController()
	{
		HostSession s = WithProfile("ana");
		Click(s, Get<MenuEvents>(s, 1, "Controles"));
		WaitMenu(s, 3);
		Click(s, Get<MenuEvents>(s, 3, "Cambiar"));
		Click(s, Get<MenuEvents>(s, 3, "Mando"));
		Click(s, Get<MenuEvents>(s, 3, "Volver"));
		WaitMenu(s, 1);
		NewProfileDuringAGame(s);
		CreateProfileButton create = Get<CreateProfileButton>(s, 0, "Crear");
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

		// Spaces alone are no name.
		s.Type("   ");
		Assert.False(create.IsActive());
		for (int i = 0; i < 3; i++) s.Key(KeyCode.Backspace);

		// At most 16 characters.
		s.Type("bob12345678901234567");
		Assert.Equal("BOB1234567890123", Typed(s));
		Assert.True(create.IsActive());
		Click(s, create);
		WaitMenu(s, 11);
		Assert.Equal("BOB1234567890123", Settings.GetCurrentProfile().name);
		Assert.Equal(1, Settings.GetCurrentProfile().controller);
		Assert.False(Globals.gameStarted);
		Assert.Equal(2, Settings.serializableSettings.profiles.Count);
	}

	[Fact]
	public void SwitchProfile()
	{
		HostSession s = WithProfile("ana");
		NewProfileDuringAGame(s);
		s.Type("bob");
		Click(s, Get<CreateProfileButton>(s, 0, "Crear"));
		WaitMenu(s, 1);
		Assert.False(Get<ContinueButton>(s, 1, "Continuar").IsActive());

		Games(s);
		Assert.Equal("BOB", Settings.serializableSettings.currentProfile);
		// BOB has no games: nothing to delete or load.
		Assert.False(Get<MenuEvents>(s, 7, "Borrar").IsActive());
		Assert.False(Get<MenuEvents>(s, 7, "Cargar").IsActive());
		Assert.Null(s.Scene.menuScript.menus[7].menu.GetComponentsInChildren<ListOptionEvents>().FirstOrDefault(e => e.GetComponent<Text>().text.EndsWith("AUTO")));
		// Back to the profile whose game runs: its saves are listed and the running game can be continued.
		Click(s, Entry(s, "ANA"));
		Assert.Equal("ANA", Settings.serializableSettings.currentProfile);
		Assert.True(Globals.gameStarted);
		Assert.NotNull(Entry(s, Settings.GetCurrentProfile().autosaved.id));
		Click(s, Entry(s, "BOB"));
		Assert.Equal("BOB", Settings.serializableSettings.currentProfile);
		Assert.False(Globals.gameStarted);
	}

	/// A game with an autosave and two saves, the walker elsewhere at each; the games screen open.
	private static (string first, Vector3 firstAt, string second) TwoSaves(out HostSession s)
	{
		s = WithProfile("ana");
		NewGame(s);
		WalkTo(s, -1f, -0.5f);
		Vector3 at = Globals.caminante.transform.position;
		string first = Save(s);
		WalkTo(s, 0.5f, -1f);
		string second = Save(s);
		Pause(s);
		Games(s);
		return (first, at, second);
	}

	[Fact]
	public void LoadAChosenSave()
	{
		var (first, at, second) = TwoSaves(out HostSession s);
		// The newest save is chosen at first; the player picks the older one and loads it.
		Assert.Equal(Get<MenuEvents>(s, 7, "Cargar").GetComponent<ButtonNavigation>().index, MenuScript.currentButton);
		Assert.Equal(Entry(s, second).GetComponent<Text>().text, Get<Text>(s, 7, "Fecha").text);
		Click(s, Entry(s, first));
		Click(s, Get<MenuEvents>(s, 7, "Cargar"));
		WaitMenu(s, 9);
		Until(s, () => NavegacionScript.navigation, 120f, true);

		Assert.Null(s.CurrentMenu());
		Assert.Equal(at, Globals.caminante.transform.position);
	}

	[Fact]
	public void DeleteASave()
	{
		var (first, at, second) = TwoSaves(out HostSession s);
		Click(s, Entry(s, first));
		Click(s, Get<MenuEvents>(s, 7, "Borrar"));
		Click(s, Get<MenuEvents>(s, 7, "Si"));

		Assert.Equal(new[] { second }, Settings.GetCurrentProfile().gameStore.Keys);
		Assert.Null(s.Scene.menuScript.menus[7].menu.GetComponentsInChildren<ListOptionEvents>().FirstOrDefault(e => e.name == first));
		Settings.serializableSettings = null;
		Settings.InitGameStore();
		Assert.Equal(new[] { second }, Settings.GetCurrentProfile().gameStore.Keys);

		// The autosave cannot be deleted.
		Click(s, Entry(s, Settings.GetCurrentProfile().autosaved.id));
		Assert.False(Get<MenuEvents>(s, 7, "Borrar").IsActive());
	}
}
