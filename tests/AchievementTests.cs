using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements: progress parts (AchievementsManager.AddProgress / AddProfileProgress), the achievement
/// saved to the game and the profile (Settings.SaveAchievement / SaveProfileAchievement), and the notification
/// queue (InterfazNotificacionLogroScript).
/// </summary>
public class AchievementTests : GameTest
{
	/// <summary>A game under way (the scene's AchievementsManager lists the achievements with their parts; its second
	/// scenery, not yet visited, keeps the sceneries' achievements from completing at the start).</summary>
	private static HostSession NewGame(bool demo = false)
	{
		return GameTest.NewGame(g => g.main.GetComponent<AppInit>().buildDemo = demo);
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

		// The ghosts: the wagon's and Miragro; Torvo is a part of another achievement.
		am.CallAddProgress("LOGRO_FANTASMAS#Miragro");
		am.CallAddProgress("LOGRO_FANTASMAS#Miragro");
		am.CallAddProgress("LOGRO_FANTASMAS#Torvo");
		s.Frame();
		Assert.Equal(new[] { "Miragro" }, Settings.achievementProgress["LOGRO_FANTASMAS"]);
		Assert.DoesNotContain("LOGRO_FANTASMAS", Settings.achievements);
		Assert.False(Notification().gameObject.activeSelf);

		am.CallAddProgress("LOGRO_FANTASMAS#FantasmasCarromato");
		s.Frame();
		Assert.Contains("LOGRO_FANTASMAS", Settings.achievements);
		Assert.Contains("LOGRO_FANTASMAS", Settings.GetCurrentProfile().achievements);
		Assert.True(Notification().gameObject.activeSelf);
		Assert.Equal("LOGRO_FANTASMAS", Notification().texto.text);
		s.Frame();
		Assert.Contains("LOGRO_FANTASMAS", Settings.GetCurrentProfile().autosaved.achievements);
		Assert.Equal(2, Settings.GetCurrentProfile().autosaved.achievementProgress["LOGRO_FANTASMAS"].Count);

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
		Click(s, System.Array.Find(s.Scene.menu.GetComponentsInChildren<MenuEvents>(), b => b.name == "Continuar"));
		Until(s, () => NavegacionScript.navigation);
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
		// Every death the game tells of.
		string[] deaths = Array.Find(s.Scene.main.GetComponent<AchievementsManager>().achievements, a => a.id == "LOGRO_MUERTES").parts;
		foreach (string death in deaths) AchievementsManager.AddProfileProgress("LOGRO_MUERTES", death);
		Assert.Contains("LOGRO_MUERTES", Settings.GetCurrentProfile().achievements);
		// The deaths achievement alone asks for no autosave.
		Settings.autosave = false;
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteRotura");
		Assert.False(Settings.autosave);
		s.RunSeconds(8f);

		// A new game: the game's list starts empty, the profile's keeps both.
		Settings.NewGame();
		Assert.Empty(Settings.achievements);
		Assert.False(Settings.achievementProgress.ContainsKey("LOGRO_MUERTES"));
		Assert.Equal(deaths.Length, Settings.GetCurrentProfile().achievementProgress["LOGRO_MUERTES"].Count);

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
		AchievementsManager.AddProgress("LOGRO_FANTASMAS", "Miragro");
		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteRotura");
		Assert.Empty(Settings.achievementProgress["LOGRO_FANTASMAS"]);
		Assert.Equal(new[] { "MuerteRotura" }, Settings.GetCurrentProfile().achievementProgress["LOGRO_MUERTES"]);
	}
}
