using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A new game, continuing and loading, saving, and the pause menu and quitting.
public class GameFlowTests : GameTest
{
	private string Gameshot(string id) { return Path.Combine(workDirectory, "gamedata", "gameshots", id + ".png"); }

	[Fact]
	public void NewGameWakesTheWalkerUp()
	{
		HostSession s = WithProfile("ana");
		NewGame(s);

		Assert.Null(s.CurrentMenu());
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.True(Globals.gameStarted);
		Assert.False(InterfacesCaminanteScript.interactionLock);
		// The wake-up walked the walker from its start to the cabin, after both lines of the dreamer child.
		Assert.Equal(new Vector2(1f, 0.3f), (Vector2)Globals.caminante.transform.position);
		Assert.Equal("text:/DSONNANT1B", Settings.characters["SonadorNino"].textId);
	}

	[Fact]
	public void SaveFromTheMenuAndTheAutosave()
	{
		HostSession s = WithProfile("ana");
		NewGame(s);
		s.Frame();
		SerializableSettings.GameState auto = Settings.GetCurrentProfile().autosaved;
		Assert.NotNull(auto);
		Assert.False(Settings.autosave);
		Assert.Equal(GameScene.FirstScenery, auto.scenery);
		Assert.True(File.Exists(Gameshot("ANA")));

		Pause(s);
		SaveGameButton save = Get<SaveGameButton>(s, 1, "Guardar");
		Assert.True(save.IsActive());
		Click(s, save);
		string id = Settings.GetCurrentProfile().gameStore.Keys.Single();
		Assert.True(File.Exists(Gameshot(id)));
		Assert.Equal(auto.caminantePosition.ToUnityVector3(), Settings.GetCurrentProfile().gameStore[id].caminantePosition.ToUnityVector3());
		// Saved once: the button is off until the game is resumed, and a second click saves nothing.
		Assert.False(save.IsActive());
		Click(s, save);
		Assert.Single(Settings.GetCurrentProfile().gameStore);
	}

	[Fact]
	public void ContinueLoadsTheNewestSaveWithWhatItHolds()
	{
		HostSession s = WithProfile("ana");
		NewGame(s);
		WalkTo(s, -1f, -0.5f);
		Settings.inventoryObjects.Add("SemillaLuz");
		Settings.AddEssence("Luz", 2);
		string id = Save(s);

		// A new start: Continue, then the line before loading.
		s = new HostSession(TextWriter.Null);
		WaitMenu(s, 1);
		Assert.Null(Settings.scenery);
		Click(s, Get<ContinueButton>(s, 1, "Continuar"));
		WaitMenu(s, 6);
		Until(s, () => NavegacionScript.navigation, 120f, true);

		Assert.Null(s.CurrentMenu());
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.False(Globals.newGame);
		Assert.True(Globals.gameStarted);
		Assert.Equal(Settings.GetCurrentProfile().gameStore[id].caminantePosition.ToUnityVector3(), Globals.caminante.transform.position);
		Assert.NotEqual(Settings.GetCurrentProfile().autosaved.caminantePosition.ToUnityVector3(), Globals.caminante.transform.position);
		Assert.Equal(new[] { "SemillaLuz" }, Settings.inventoryObjects);
		Assert.Equal(new Dictionary<string, int> { { "Luz", 2 } }, Settings.essences);
		Assert.Equal("text:/DSONNANT1B", Settings.characters["SonadorNino"].textId);
		// The bar is closed, above the screen, until the pointer brings it down.
		Assert.DoesNotContain("BarraOpciones", s.Show());
		OpenBar(s);
		Assert.Contains("InventarioObjetos/Slot0 @610 1036", s.Show());
	}

	[Fact]
	public void PauseResumeAndQuit()
	{
		HostSession s = WithProfile("ana");
		NewGame(s);
		Vector3 at = Globals.caminante.transform.position;

		Pause(s);
		Assert.False(NavegacionScript.navigation);
		Assert.True(InterfacesCaminanteScript.interactionLock);
		Assert.Equal("Sitting", Globals.caminanteAnimator.CurrentClip.name);

		// Resume: the game goes on where it was.
		Click(s, Get<ContinueButton>(s, 1, "Continuar"));
		Until(s, () => NavegacionScript.navigation && !s.Scene.menuScript.gameObject.activeSelf);
		Assert.False(InterfacesCaminanteScript.interactionLock);
		Assert.Equal(at, Globals.caminante.transform.position);

		Pause(s);
		Click(s, Get<MenuEvents>(s, 1, "Salir"));
		Until(s, () => s.Quitting, 10f);
	}

	[Fact]
	public void EscapeIsIgnoredWhileTheWalkerIsLocked()
	{
		HostSession s = WithProfile("ana");
		Click(s, Get<MenuEvents>(s, 1, "NuevaPartida"));
		WaitMenu(s, 4);
		s.Key(KeyCode.Return);
		// The wake-up's walk to the cabin: navigation and interaction are still locked.
		Until(s, () =>
		{
			if (Globals.interfazDialogos.activeSelf) s.Key(KeyCode.Space);
			return Globals.caminanteScript.caminanteMovimientoInicio.enabled;
		}, 60f);
		s.Key(KeyCode.Escape);
		s.RunSeconds(1f);
		Assert.False(s.Scene.menuScript.gameObject.activeSelf);
	}

	[Fact]
	public void NewGameWithAnAutosaveGoesToTheSavedGames()
	{
		HostSession s = WithProfile("ana");
		NewGame(s);
		s.Frame();
		Pause(s);
		Click(s, Get<MenuEvents>(s, 1, "NuevaPartida"));
		WaitMenu(s, 7);

		// The running game's autosave is listed and chosen, with its date and scenery; it can be loaded, not deleted.
		GamesManager games = s.Scene.menuScript.menus[7].menu.GetComponent<GamesManager>();
		Text auto = Get<Text>(s, 7, Settings.GetCurrentProfile().autosaved.id);
		Assert.EndsWith(" AUTO", auto.text);
		Assert.Equal(auto.text, games.gameDate.text);
		Assert.Equal("ESCENARIO_LLANURA", games.gameScenery.text);
		Assert.True(games.image.enabled);
		Assert.Equal(Get<MenuEvents>(s, 7, "Cargar").GetComponent<ButtonNavigation>().index, MenuScript.currentButton);
		Assert.True(Globals.gameStarted);
		Assert.False(Get<MenuEvents>(s, 7, "Borrar").IsActive());
	}
}
