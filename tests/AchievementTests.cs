using UnityEngine;
using Xunit;

/// <summary>
/// Achievements (job 22): progress parts (AchievementsManager.AddProgress / AddProfileProgress), the achievement
/// saved to the game and the profile (Settings.SaveAchievement / SaveProfileAchievement), and the notification
/// queue (InterfazNotificacionLogroScript).
/// </summary>
public class AchievementTests : GameTest
{
	/// <summary>A game under way whose AchievementsManager lists, as the scene's inspector does, two achievements with parts.</summary>
	private static HostSession NewGame(bool demo = false)
	{
		return DayTests.NewGame(g =>
		{
			g.main.GetComponent<AppInit>().buildDemo = demo;
			// A second scenery, not yet visited, so the sceneries' achievements are not complete at the start.
			ConfiguracionEscenario faro = GameScene.Add<ConfiguracionEscenario>(g.Obj("Faro", g.escenarios));
			faro.escenario = "Rocosa/Faro/Exterior";
			faro.textId = "ESCENARIO_FARO";
			faro.baseObjetosActiva = g.Obj("Objetos", faro.gameObject, false);
			AchievementsManager am = g.main.GetComponent<AchievementsManager>();
			am.achievements = new[] {
				new AchievementsManager.Achievement { id = "LOGRO_ESPEJOS", parts = new[] { "REFLEJO_ESCENARIO_FARO", "REFLEJO_ESCENARIO_TUNDRA" } },
				new AchievementsManager.Achievement { id = "LOGRO_MUERTES", parts = new[] { "MuerteFinalDia", "MuerteTorvo" } },
			};
		});
	}

	private static NotificacionLogroScript Notification()
	{
		return Globals.interfazNotificacionLogro.notification;
	}

	[Fact]
	public void TheLastPartGivesTheAchievementWithItsNotificationAndAnAutosave()
	{
		HostSession s = NewGame();
		AchievementsManager am = s.Scene.main.GetComponent<AchievementsManager>();

		am.CallAddProgress("LOGRO_ESPEJOS#REFLEJO_ESCENARIO_FARO");
		am.CallAddProgress("LOGRO_ESPEJOS#REFLEJO_ESCENARIO_FARO");
		am.CallAddProgress("LOGRO_ESPEJOS#REFLEJO_ESCENARIO_LLANURA");
		s.Frame();
		Assert.Equal(new[] { "REFLEJO_ESCENARIO_FARO" }, Settings.achievementProgress["LOGRO_ESPEJOS"]);
		Assert.DoesNotContain("LOGRO_ESPEJOS", Settings.achievements);
		Assert.False(Notification().gameObject.activeSelf);

		am.CallAddProgress("LOGRO_ESPEJOS#REFLEJO_ESCENARIO_TUNDRA");
		s.Frame();
		Assert.Contains("LOGRO_ESPEJOS", Settings.achievements);
		Assert.Contains("LOGRO_ESPEJOS", Settings.GetCurrentProfile().achievements);
		Assert.True(Notification().gameObject.activeSelf);
		Assert.Equal("LOGRO_ESPEJOS", Notification().texto.text);
		s.Frame();
		Assert.Contains("LOGRO_ESPEJOS", Settings.GetCurrentProfile().autosaved.achievements);
		Assert.Equal(2, Settings.GetCurrentProfile().autosaved.achievementProgress["LOGRO_ESPEJOS"].Count);

		s.RunSeconds(4f);
		Assert.False(Notification().gameObject.activeSelf);
	}

	[Fact]
	public void NotificationsWaitForTheWalkerAndShowOneAtATime()
	{
		HostSession s = NewGame();
		s.Key(KeyCode.Escape);
		s.RunSeconds(1f);
		Settings.SaveAchievement("LOGRO_TRANSPORTE");
		Settings.SaveAchievement("LOGRO_TUNELES");
		s.RunSeconds(1f);
		Assert.False(Notification().gameObject.activeSelf);

		// Back to the game from the pause menu.
		DayTests.ClickOn(s, System.Array.Find(s.Scene.menu.GetComponentsInChildren<MenuEvents>(), b => b.name == "Continuar"));
		DayTests.Until(s, () => NavegacionScript.navigation);
		s.Frame();
		Assert.True(Notification().gameObject.activeSelf);
		Assert.Equal("LOGRO_TRANSPORTE", Notification().texto.text);
		s.RunSeconds(3.8f);
		Assert.Equal("LOGRO_TUNELES", Notification().texto.text);
	}

	[Fact]
	public void AGameAchievementIsShownAgainInANewGameButAProfileOneOnlyOnce()
	{
		HostSession s = NewGame();
		Settings.SaveAchievement("LOGRO_TRANSPORTE");
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteFinalDia");
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteTorvo");
		Assert.Contains("LOGRO_MUERTES", Settings.GetCurrentProfile().achievements);
		// The deaths achievement alone asks for no autosave.
		Settings.autosave = false;
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteTorvo");
		Assert.False(Settings.autosave);
		s.RunSeconds(8f);

		// A new game: the game's list starts empty, the profile's keeps both.
		Settings.NewGame();
		Assert.Empty(Settings.achievements);
		Assert.False(Settings.achievementProgress.ContainsKey("LOGRO_MUERTES"));
		Assert.Equal(2, Settings.GetCurrentProfile().achievementProgress["LOGRO_MUERTES"].Count);

		Settings.SaveAchievement("LOGRO_TRANSPORTE");
		Settings.SaveProfileAchievement("LOGRO_MUERTES");
		Assert.Equal(new[] { "LOGRO_TRANSPORTE" }, Settings.achievements);
		Assert.Single(Settings.GetCurrentProfile().achievements, "LOGRO_TRANSPORTE");
		s.RunSeconds(1f);
		Assert.Equal("LOGRO_TRANSPORTE", Notification().texto.text);
		s.RunSeconds(4f);
		Assert.False(Notification().gameObject.activeSelf);
	}

	[Fact]
	public void UnknownIdsGiveNothing()
	{
		HostSession s = NewGame();
		Settings.SaveAchievement("LOGRO_NINGUNO");
		Settings.SaveProfileAchievement("LOGRO_NINGUNO");
		AchievementsManager.AddProgress("LOGRO_NINGUNO", "X");
		s.RunSeconds(1f);
		Assert.Empty(Settings.achievements);
		Assert.Empty(Settings.GetCurrentProfile().achievements);
		Assert.False(Notification().gameObject.activeSelf);
	}

	[Fact]
	public void TheDemoBuildCountsOnlyItsOwnAchievements()
	{
		HostSession s = NewGame(true);
		AchievementsManager.AddProgress("LOGRO_ESPEJOS", "REFLEJO_ESCENARIO_FARO");
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteTorvo");
		Assert.Empty(Settings.achievementProgress["LOGRO_ESPEJOS"]);
		Assert.Equal(new[] { "MuerteTorvo" }, Settings.GetCurrentProfile().achievementProgress["LOGRO_MUERTES"]);
	}
}
