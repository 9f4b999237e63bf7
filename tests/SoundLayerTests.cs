using FMOD.Studio;
using UnityEngine;
using Xunit;

/// <summary>
/// Ambient sound and music follow the scenery and the time of day: EnvironmentSoundManager over SoundManager,
/// read back from the FMOD stand-in's playback states.
/// </summary>
public class SoundLayerTests : GameTest
{
	private const float Frame = 1f / 30f;
	private readonly EnvironmentSoundManager sound;

	public SoundLayerTests()
	{
		SoundManager.ambientEvents.Clear();
		SoundManager.SetAmbientVolume(1f);
		SoundManager.SetMusicVolume(1f);
		TimeRulesTests.StartClock();
		sound = new GameObject("sound").AddComponent<EnvironmentSoundManager>();
	}

	// The registered event of that path, as the dev panel finds it.
	private static SoundManager.SoundEvent Registered(string path)
	{
		return SoundManager.ambientEvents.Find(e => e.path == path);
	}

	private static PLAYBACK_STATE State(SoundManager.SoundEvent e)
	{
		PLAYBACK_STATE state;
		e.fmodEvent.getPlaybackState(out state);
		return state;
	}

	[Fact]
	public void GlobalLayersStartOnEntryAndDayAndNightLayersSwapWithTheDay()
	{
		TimeScript.hour = 12f;
		sound.SetAmbientEvents("Antano/Jardines");
		SoundManager.SoundEvent global = Registered("event:/Ambientes/AmbienteArroyos");
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));
		Assert.Null(Registered("event:/Ambientes/AmbienteDiaAgua"));

		Engine.RunFrame(Frame);
		SoundManager.SoundEvent day = Registered("event:/Ambientes/AmbienteDiaAgua");
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(day));
		Assert.Null(Registered("event:/Ambientes/AmbienteNoche30S"));

		TimeScript.hour = 22f;
		Engine.RunFrame(Frame);
		SoundManager.SoundEvent night = Registered("event:/Ambientes/AmbienteNoche30S");
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(night));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(day));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));

		TimeScript.hour = 8f;
		Engine.RunFrame(Frame);
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(day));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(night));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(global));
	}

	[Fact]
	public void AnotherSceneryStopsEveryLayerOfTheOldSet()
	{
		TimeScript.hour = 23f;
		sound.SetAmbientEvents("Antano/Jardines");
		Engine.RunFrame(Frame);
		SoundManager.SoundEvent global = Registered("event:/Ambientes/AmbienteArroyos");
		SoundManager.SoundEvent night = Registered("event:/Ambientes/AmbienteNoche30S");

		sound.SetAmbientEvents("Forestal/Fronda");
		Engine.RunFrame(Frame);

		Assert.Equal(PLAYBACK_STATE.STOPPED, State(global));
		Assert.Equal(PLAYBACK_STATE.STOPPED, State(night));
		Assert.Equal(PLAYBACK_STATE.PLAYING, State(Registered("event:/Ambientes/AmbienteFronda")));
		Assert.Equal("Forestal/Fronda", sound.currentAmbient);
	}

	[Fact]
	public void AmbientVolumeTurnsAmbientLayersAndNotMusic()
	{
		TimeScript.hour = 12f;
		sound.SetAmbientEvents("Antano/Jardines");
		sound.SetMusicEvents("Antano/Jardines/Musica");

		SoundManager.SetAmbientVolume(0.25f);
		Engine.RunFrame(Frame);

		float ambient, music, day;
		Registered("event:/Ambientes/AmbienteArroyos").fmodEvent.getVolume(out ambient);
		Registered("event:/Musica/Jardines").fmodEvent.getVolume(out music);
		Registered("event:/Ambientes/AmbienteDiaAgua").fmodEvent.getVolume(out day);
		Assert.Equal(0.25f, ambient);
		Assert.Equal(1f, music);
		Assert.Equal(0.25f, day);
	}
}
