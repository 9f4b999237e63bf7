/*
 * Drives whole games through HostSession, frame by frame or in simulated seconds, and checks
 * TimeScript's clock against Settings.seconds. It covers the clock's rate and pause, the end of
 * the day and its grace period, the weather layers, objects tied to times of day, the midday
 * memento, memento mori and fast-forward. Each test starts a NewGame and most set Settings.seconds
 * straight to a game hour through Seconds, then run frames so the scripts react to the jump.
 * Settings and Globals are static, so each test sets its own flags, such as memento and
 * mementoMori, before moving the clock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The day: TimeScript's clock over a game under way, the end of the day, the weather, the
/// day/night objects, memento mori and fast-forward.
/// </summary>
public class DayTests : GameTest
{
	/// <summary>
	/// Converts a game hour to the value Settings.seconds runs on, so Seconds(21f) jumps the clock
	/// to 21 h.
	/// </summary>
	private static float Seconds(float hour) { return TimeScript.HourToGameSeconds(hour); }

	// --- the day --------------------------------------------------------------------------------------------

	[Fact]
	public void ClockRunsWhileWalkingAndHoldsWhileThePauseMenuIsOpen()
	{
		HostSession s = NewGame();
		float before = Settings.seconds;
		s.RunSeconds(3f);
		Assert.Equal(before + 3f, Settings.seconds, 1);
		// The top bar's clock width is game seconds since inicioJuego over 2700 (150 × 18), so
		// 1350 seconds in gives a width of 0.5.
		Assert.Equal((Settings.seconds - Seconds(TimeScript.inicioJuego)) / (150f * 18f), Globals.barraOpciones.GetComponent<BarraSuperiorScript>().reloj.ClipRect.width, 3);

		// The first two seconds let the pause menu come up; the clock read after them must not
		// move over the next three.
		s.Key(KeyCode.Escape);
		s.RunSeconds(2f);
		float held = Settings.seconds;
		s.RunSeconds(3f);
		Assert.Equal(held, Settings.seconds);
		Assert.True(Globals.menu.activeSelf);
	}

	[Fact]
	public void TheEndOfTheDayFaintsSavesAndOpensTheDeathMenu()
	{
		HostSession s = NewGame();
		// One second before the grace period runs out, so the two seconds below carry the clock
		// past it.
		Settings.seconds = Seconds(TimeScript.finJuego) + TimeScript.periodoGracia - 1f;
		s.RunSeconds(2f);
		Assert.False(NavegacionScript.navigation);
		Assert.Contains("LOGRO_MADRUGADA", Settings.achievements);
		// The autosave of a death is cut back to the start of the night.
		Assert.Equal(Seconds(TimeScript.timePeriods["GameNight"].inStart), Settings.GetCurrentProfile().autosaved.seconds);

		// Six more seconds bring up the death menu, record the death under LOGRO_MUERTES and leave
		// the game no longer started.
		s.RunSeconds(6f);
		Assert.Equal("5 (Muerte)", s.CurrentMenu());
		Assert.Equal(new[] { "MuerteFinalDia" }, Settings.GetCurrentProfile().achievementProgress["LOGRO_MUERTES"]);
		Assert.Contains("T_INTRO2", s.Show());
		Assert.False(Globals.gameStarted);
	}

	[Fact]
	public void TheGracePeriodFadesInTheEndAndAnEarlierSaveKeepsTheEndOfTheDay()
	{
		HostSession s = NewGame();
		// Five seconds into the grace period, one frame shows the end background but not yet the
		// fog.
		Settings.seconds = Seconds(TimeScript.finJuego) + 5f;
		s.Frame();
		Assert.True(Globals.timeScript.fondoFinal.activeSelf);
		Assert.False(Globals.timeScript.nieblaFinal.activeSelf);
		// The bar empties over the grace period.
		Assert.Equal((TimeScript.periodoGracia - 5f - HostSession.FrameTime) / TimeScript.periodoGracia, Globals.barraOpciones.GetComponent<BarraSuperiorScript>().reloj.ClipRect.width, 2);

		// Saving inside the grace period stores every game state at exactly finJuego, not at the
		// later clock time.
		Settings.SaveGame();
		foreach (SerializableSettings.GameState gs in Settings.GetCurrentProfile().gameStore.Values)
			Assert.Equal(Seconds(TimeScript.finJuego), gs.seconds);

		// Three quarters through the grace period the fog is up, yet the walker can still walk.
		Settings.seconds = Seconds(TimeScript.finJuego) + TimeScript.periodoGracia * 0.75f;
		s.Frame();
		Assert.True(Globals.timeScript.nieblaFinal.activeSelf);
		Assert.True(NavegacionScript.navigation);
	}

	[Fact]
	public void WeatherRainsOutdoorsAndOnlyBehindIndoors()
	{
		HostSession s = NewGame();
		float inside;

		// The console's weather command on the scene's layers.
		s.Key(KeyCode.F4);
		s.Type("weather rain on");
		s.Key(KeyCode.Return);
		s.RunSeconds(0.5f);
		Assert.True(WeatherScript.rainBack.activeSelf);
		Assert.True(WeatherScript.rainFront.activeSelf);

		// An indoor scenery hides only the front rain layer and sets the FMOD parameter
		// LluviaInterior to 1; turning it back restores both and sets it to 0.
		EscenariosScript.dictionary[Settings.scenery].indoor = true;
		s.RunSeconds(0.5f);
		Assert.True(WeatherScript.rainBack.activeSelf);
		Assert.False(WeatherScript.rainFront.activeSelf);
		FMODUnity.RuntimeManager.StudioSystem.getParameterByName("LluviaInterior", out inside);
		Assert.Equal(1f, inside);

		EscenariosScript.dictionary[Settings.scenery].indoor = false;
		s.RunSeconds(0.5f);
		Assert.True(WeatherScript.rainFront.activeSelf);
		FMODUnity.RuntimeManager.StudioSystem.getParameterByName("LluviaInterior", out inside);
		Assert.Equal(0f, inside);

		// Cloudy(true) leaves the clouds' day/night colour script off at first and turns it on
		// over the following second.
		WeatherScript.Cloudy(true);
		Assert.False(WeatherScript.cloudy.GetComponent<DiaNocheColorScript>().enabled);
		s.RunSeconds(1f);
		Assert.True(WeatherScript.cloudy.activeSelf);
		Assert.True(WeatherScript.cloudy.GetComponent<DiaNocheColorScript>().enabled);
		WeatherScript.Fog(true);
		WeatherScript.Fog(false);
		s.RunSeconds(1f);
		Assert.False(WeatherScript.fog.activeSelf);
		// With the console still open, the rain layers are off straight after Return, before any
		// frame runs.
		s.Type("weather rain off");
		s.Key(KeyCode.Return);
		Assert.False(WeatherScript.rainBack.activeSelf || WeatherScript.rainFront.activeSelf);
	}

	[Fact]
	public void DayObjectsFadeAwayAtNightAndNightObjectsShow()
	{
		ObjetoScript flor = null, farol = null;
		HostSession s = NewGame(g =>
		{
			flor = SceneryObject(g, "Flor", 0.5f, 0f);
			GameScene.Add<ObjetoDia>(flor.objetoEscenario);
			farol = SceneryObject(g, "Farol", -0.5f, 0f);
			GameScene.Add<ObjetoNoche>(farol.objetoEscenario);
		});
		Assert.True(flor.IsInteractiveAndVisibleOnScenery());
		Assert.False(farol.IsVisibleOnScenery());

		Settings.memento = true;
		// On the first frame at 21 h the day object loses interaction and starts fading; after the
		// one-second fade it is hidden and the night object is shown and interactive.
		Settings.seconds = Seconds(21f);
		s.Frame();
		Assert.False(flor.IsInteractiveOnScenery());
		Assert.True(flor.objetoEscenario.GetComponent<FadeOutScript>().enabled);
		s.RunSeconds(1f);
		Assert.False(flor.IsVisibleOnScenery());
		Assert.True(farol.IsInteractiveAndVisibleOnScenery());
	}

	[Fact]
	public void PeriodObjectsShowOnlyWhileOneOfTheirPeriodsIsFull()
	{
		ObjetoScript sombra = null;
		GameObject extra = null;
		HostSession s = NewGame(g =>
		{
			sombra = SceneryObject(g, "Sombra", 0.5f, 0f);
			// The shadow belongs to GameDawn and GameDusk, and its extra object is switched
			// together with it.
			ObjetoPeriodoScript p = GameScene.Add<ObjetoPeriodoScript>(sombra.objetoEscenario);
			p.periodos = new[] { "GameDawn", "GameDusk" };
			extra = g.Obj("Extra", sombra.objetoEscenario, false);
			p.extraObjects = new[] { extra };
		});
		Settings.memento = true;
		Assert.True(sombra.IsInteractiveAndVisibleOnScenery());
		Assert.True(extra.activeSelf);

		// The game's day quarter (12.5 h to 17 h) is in neither period.
		Settings.seconds = Seconds(14f);
		// Out of its periods, the extra object and interaction go off on the first frame, while
		// the object itself fades over the next second.
		s.Frame();
		Assert.False(sombra.IsInteractiveOnScenery());
		Assert.False(extra.activeSelf);
		s.RunSeconds(1f);
		Assert.False(sombra.IsVisibleOnScenery());

		Settings.seconds = Seconds(19f);
		s.Frame();
		Assert.True(sombra.IsInteractiveAndVisibleOnScenery());
		Assert.True(extra.activeSelf);
	}

	/// <summary>
	/// The peddler at the wagon (BuhoneroCarromatoScript) goes in a flame at dusk and comes back in one after it:
	/// one flame sound each way in the developer tools' sound log.
	/// </summary>
	[Fact]
	public void ThePeddlerGoesAtDuskAndComesBackAfterItInOneFlameEach()
	{
		ObjetoScript buhonero = null;
		HostSession s = NewGame(g =>
		{
			buhonero = SceneryObject(g, "BuhoneroCarromato", 0.5f, 0f);
			GameScene.Add<tk2dSpriteAnimator>(buhonero.objetoEscenario);
			GameScene.Add<BuhoneroCarromatoScript>(buhonero.gameObject).animLlama = GameScene.Add<tk2dSpriteAnimator>(g.Obj("Llama", buhonero.gameObject));
		});
		Settings.memento = true;
		Settings.seconds = Seconds(19f);
		s.RunSeconds(1f);
		Assert.False(buhonero.IsVisibleOnScenery());

		Settings.seconds = Seconds(22f);
		s.RunSeconds(1f);
		Assert.True(buhonero.IsInteractiveAndVisibleOnScenery());
		// DevController's private static soundLog is read by reflection and must hold exactly two
		// flame events, one for each way.
		string log = (string)typeof(DevController).GetField("soundLog", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal(2, Regex.Matches(log, "Carromato/LlamaMagica").Count);
	}

	[Fact]
	public void AtMiddayTheSpiritGivesTheMementoAndTheClockShows()
	{
		HostSession s = NewGame();
		Assert.False(Settings.memento);
		// Just before the midday scene: one second later the walker still walks, and by fifteen
		// seconds the scene has taken control and shows sonadorNino.
		Settings.seconds = Seconds(12.4f);
		s.RunSeconds(1f);
		Assert.True(NavegacionScript.navigation);
		s.RunSeconds(15f);
		Assert.False(NavegacionScript.navigation);
		Assert.True(Globals.caminanteScript.sonadorNino.activeSelf);
		// Waits up to 60 seconds for control to return; the memento must then be set, autosaved a
		// second later, and the clock nearly opaque.
		Until(s, () => NavegacionScript.navigation, 60f, true);
		Assert.True(Settings.memento);
		s.RunSeconds(1f);
		Assert.True(Settings.GetCurrentProfile().autosaved.memento);
		Assert.True(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().reloj.color.a > 0.9f);
	}

	// --- memento mori and fast-forward ----------------------------------------------------------------------

	[Fact]
	public void MementoMoriRewindsTheDayAndTheSceneryAndSendsTheWalkerHome()
	{
		HostSession s = NewGame();
		Settings.memento = Settings.mementoMori = true;
		// Puerta goes from CERRADA to ABIERTA, while Recuerdo is built with the second flag true
		// and set to VISTO; after the rewind only Puerta is back to its first status.
		Settings.sceneryObjects.Add("Puerta", new ObjetoEstado("CERRADA"));
		Settings.sceneryObjects.Add("Recuerdo", new ObjetoEstado("", true));
		Settings.sceneryObjects["Puerta"].SetStatus("ABIERTA");
		Settings.sceneryObjects["Recuerdo"].SetStatus("VISTO");
		Settings.seconds = Seconds(14f);
		Globals.caminante.transform.position = new Vector3(1f, 0.5f, 0f);
		s.RunSeconds(1f);

		// R starts memento mori at once and takes control from the walker until the rewind ends.
		s.Key(KeyCode.R);
		Assert.False(NavegacionScript.navigation);
		Until(s, () => NavegacionScript.navigation, 60f, true);

		Assert.InRange(Settings.seconds, Seconds(TimeScript.inicioJuego), Seconds(TimeScript.inicioJuego) + 1f);
		Assert.Equal(Globals.caminanteScript.posicionInicial.position, Globals.caminante.transform.position);
		Assert.Equal("CERRADA", Settings.sceneryObjects["Puerta"].Status);
		Assert.Equal("VISTO", Settings.sceneryObjects["Recuerdo"].Status);
		Assert.True(Settings.sceneryObjects.ContainsKey("MementoMori"));
		Assert.Contains("LOGRO_RESETEAR", Settings.achievements);
		Assert.False(TimeScript.doingMemento);
		Assert.False(TimeScript.pause);
	}

	[Fact]
	public void MementoMoriNeedsItsPowerAndOutOfTheGracePeriodKeepsTheWalkerAlive()
	{
		HostSession s = NewGame();
		Settings.memento = true;
		Settings.seconds = Seconds(14f);
		// Without mementoMori, R is ignored: the walker keeps control and no rewind starts.
		s.Key(KeyCode.R);
		Assert.True(NavegacionScript.navigation);
		Assert.False(TimeScript.doingMemento);

		Settings.mementoMori = true;
		// Three seconds before fainting, memento mori still wins: no death menu or fog stays, and
		// the clock is back at the start of the day.
		Settings.seconds = Seconds(TimeScript.finJuego) + TimeScript.periodoGracia - 3f;
		s.Key(KeyCode.R);
		Until(s, () => NavegacionScript.navigation, 60f, true);
		Assert.False(Globals.menu.activeSelf);
		Assert.False(Globals.timeScript.nieblaFinal.activeSelf);
		Assert.InRange(Settings.seconds, Seconds(TimeScript.inicioJuego), Seconds(TimeScript.inicioJuego) + 1f);
	}

	[Fact]
	public void FastForwardRunsTheClockUntilAClickStopsIt()
	{
		HostSession s = NewGame();
		Settings.memento = Settings.mementoMori = true;
		s.Key(KeyCode.F);
		s.RunSeconds(3f);
		Assert.True(TimeScript.doingFastForward);
		float from = Settings.seconds;
		s.RunSeconds(2f);
		// Over two real seconds the clock must gain 360 game seconds (2 × 180), give or take 10.
		Assert.InRange(Settings.seconds, from + 2f * 180f - 10f, from + 2f * 180f + 10f);
		Assert.Contains("LOGRO_ACELERAR", Settings.achievements);

		// A click ends fast-forward on the spot; once control is back, the clock returns to one
		// game second per real second.
		s.Click();
		Assert.False(TimeScript.doingFastForward);
		Until(s, () => NavegacionScript.navigation);
		float stopped = Settings.seconds;
		s.RunSeconds(1f);
		Assert.Equal(stopped + 1f, Settings.seconds, 1);
	}

	[Fact]
	public void FastForwardStopsAtTheEndOfTheNightAndIsRefusedAfterIt()
	{
		HostSession s = NewGame();
		Settings.memento = Settings.mementoMori = true;
		// From 1 h, fast-forward runs until it stops by itself, landing within ten seconds past
		// finJuego with no death menu; a second F is then refused.
		Settings.seconds = Seconds(1f);
		s.Key(KeyCode.F);
		Until(s, () => NavegacionScript.navigation && !TimeScript.doingFastForward);
		s.RunSeconds(0.5f);
		Assert.InRange(Settings.seconds, Seconds(TimeScript.finJuego), Seconds(TimeScript.finJuego) + 10f);
		Assert.False(Globals.menu.activeSelf);

		s.Key(KeyCode.F);
		Assert.False(TimeScript.doingFastForward);
		Assert.True(NavegacionScript.navigation);
	}
}
