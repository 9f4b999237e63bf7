using FMOD.Studio;
using UnityEngine;
using Xunit;

/// <summary>
/// Ambient sound and music follow the scenery, the time of day and the menus: the scene's EnvironmentSoundManager
/// over SoundManager, read back from the FMOD stand-in's playback states.
/// </summary>
public class SoundLayerTests : GameTest
{
	private const string Ambient = "event:/Ambientes/AmbienteLlanura";
	private const string Birds = "event:/Ambientes/AmbienteLlanuraPajaros";
	private const string Music = "event:/Musica/Llanura";
	private const string MenuMusic = "event:/Musica/Principal";

	// The registered event of that path, as the dev panel finds it.
	internal static SoundManager.SoundEvent Registered(string path)
	{
		return SoundManager.ambientEvents.Find(e => e.path == path);
	}

	internal static PLAYBACK_STATE State(SoundManager.SoundEvent e)
	{
		PLAYBACK_STATE state;
		e.fmodEvent.getPlaybackState(out state);
		return state;
	}

	private static float Volume(SoundManager.SoundEvent e)
	{
		float volume;
		e.fmodEvent.getVolume(out volume);
		return volume;
	}

	[Fact]
	public void ANewGamePlaysItsScenerysLayersAndTheDayLayerStopsAtEightPm()
	{
		HostSession s = NewGame();
		SoundManager.SoundEvent global = Registered(Ambient), day = Registered(Birds), music = Registered(Music);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(day));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(music));
		Assert.Null(Registered(MenuMusic));

		// The clock runs past 20:00 (the midday spirit has given the memento): the day layer stops, the scenery's other
		// layers go on.
		Settings.memento = true;
		Settings.seconds = TimeScript.HourToGameSeconds(20f) - 1f;
		s.Frame();
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(day));
		s.RunSeconds(2f);
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(day));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(music));

		// Back at midday the day layer starts again.
		Settings.seconds = TimeScript.HourToGameSeconds(12f);
		s.Frame();
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(day));

		// The last seconds of the day: every layer of the scenery stops, the music gives way to the day's end.
		Settings.seconds = TimeScript.HourToGameSeconds(TimeScript.finJuego) + TimeScript.periodoGracia - 3f;
		s.Frame();
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(global));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(day));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(music));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(Registered("event:/Musica/EndDay")));
	}

	[Fact]
	public void ThePauseMenuSwapsTheMusicAndItsSliderTurnsAmbientAndNotMusic()
	{
		HostSession s = NewGame();
		SoundManager.SoundEvent global = Registered(Ambient), music = Registered(Music);

		Pause(s);
		SoundManager.SoundEvent menuMusic = Registered(MenuMusic);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(menuMusic));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(music));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));

		// The options' effects slider a step down, which sets the ambient volume too.
		Click(s, Get<MenuEvents>(s, 1, "Opciones"));
		WaitMenu(s, 2);
		for (int i = 0; i < 5; i++) s.Key(KeyCode.UpArrow);
		s.Key(KeyCode.LeftArrow);
		Assert.Equal(0.9f, Volume(global), 4);
		Assert.Equal(0.9f, Volume(Registered(Birds)), 4);
		Assert.Equal(1f, Volume(menuMusic));
		Click(s, Get<MenuEvents>(s, 2, "Volver"));
		WaitMenu(s, 1);

		// Resumed: the scenery's music again, at the music volume.
		Click(s, Get<ContinueButton>(s, 1, "Continuar"));
		Until(s, () => NavegacionScript.navigation && !Globals.menu.activeSelf);
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(menuMusic));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(music));
		Assert.Equal(1f, Volume(music));
		Assert.Equal(0.9f, Volume(global), 4);
	}
}
