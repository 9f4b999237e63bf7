using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// The game's sound layer over FMOD: one-shots, reusable events started and stopped by the
/// scripts, volumes by category (music "event:/Musica/", ambient "event:/Ambientes/", the rest
/// FX) and the mix modes, which are FMOD global parameters. Every call that sounds is written to
/// the dev panel's sound log.
/// </summary>
public static class SoundManager
{
    /// <summary>
    /// An event built once (usually in Awake) and started, stopped, paused and placed as often as
    /// needed. id groups events: "all", a scenery's ambient id or a music or ambient id of
    /// EnvironmentSoundManager.config. value scales the event's category volume.
    /// </summary>
    public class SoundEvent
    {
        public enum TYPE { GLOBAL, DAY, NIGHT, ENTITY }
        public enum MODE { FADE, IMMEDIATE }

        public string id;
        public string path;
        public TYPE type;
        public float value;
        public EventInstance fmodEvent;

        public SoundEvent(string id, string path, TYPE type = TYPE.ENTITY, float value = 1f)
        {
            this.id = id;
            this.path = path;
            this.type = type;
            this.value = value;
            this.fmodEvent = RuntimeManager.CreateInstance(path);
        }
    }

    /// <summary>
    /// Started music and ambient events, and started FX events. Their volumes follow the category
    /// volumes; a stop takes an event out.
    /// </summary>
    public static readonly List<SoundEvent> ambientEvents = new List<SoundEvent>();
    private static readonly List<SoundEvent> fxEvents = new List<SoundEvent>();

    private static float fxVolume = 1f, musicVolume = 1f, ambientVolume = 1f;

    public static void PlayOneShot(string path, bool log = false)
    {
        if (string.IsNullOrEmpty(path))
            return;
        EventInstance instance = RuntimeManager.CreateInstance(path);
        instance.setVolume(GetVolume(path));
        instance.start();
        instance.release();
        if (log)
            Log(FColor.blue, "OneShot " + path);
    }

    /// <summary>
    /// As PlayOneShot, at position lifted by offsetY (depth follows height: z = y).
    /// </summary>
    public static void PlayOneShot3D(string path, Vector3 position, float offsetY = 0f, bool log = false)
    {
        if (string.IsNullOrEmpty(path))
            return;
        EventInstance instance = RuntimeManager.CreateInstance(path);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(Lift(position, offsetY)));
        instance.setVolume(GetVolume(path));
        instance.start();
        instance.release();
        if (log)
            Log(FColor.blue, "OneShot3D " + path + " " + position);
    }

    /// <summary>
    /// Starts the event unless it is already playing, so calling it every frame is harmless. A
    /// stopped event starts again from the beginning.
    /// </summary>
    public static void StartEvent(SoundEvent soundEvent, SoundEvent.MODE mode = SoundEvent.MODE.FADE)
    {
        if (!soundEvent.fmodEvent.isValid())
            soundEvent.fmodEvent = RuntimeManager.CreateInstance(soundEvent.path);
        List<SoundEvent> list = IsAmbient(soundEvent.path) ? ambientEvents : fxEvents;
        if (!list.Contains(soundEvent))
            list.Add(soundEvent);
        soundEvent.fmodEvent.setVolume(GetVolume(soundEvent.path) * soundEvent.value);

        PLAYBACK_STATE state;
        soundEvent.fmodEvent.getPlaybackState(out state);
        if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
            return;
        soundEvent.fmodEvent.start();
        Log(FColor.green, "Start " + soundEvent.path + " (" + soundEvent.type + ", " + mode + ")");
    }

    /// <summary>
    /// Stops the event, letting it fade out with MODE.FADE (IMMEDIATE also cuts a fade-out short).
    /// Harmless on a stopped event.
    /// </summary>
    public static void StopEvent(SoundEvent soundEvent, SoundEvent.MODE mode = SoundEvent.MODE.FADE)
    {
        ambientEvents.Remove(soundEvent);
        fxEvents.Remove(soundEvent);

        PLAYBACK_STATE state;
        soundEvent.fmodEvent.getPlaybackState(out state);
        if (state == PLAYBACK_STATE.STOPPED)
            return;
        soundEvent.fmodEvent.stop(mode == SoundEvent.MODE.FADE ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
        if (state != PLAYBACK_STATE.STOPPING)
            Log(FColor.red, "Stop " + soundEvent.path + " (" + soundEvent.type + ", " + mode + ")");
    }

    public static void PauseEvent(SoundEvent soundEvent)
    {
        SetPaused(soundEvent, true);
    }

    public static void ResumeEvent(SoundEvent soundEvent)
    {
        SetPaused(soundEvent, false);
    }

    /// <summary>
    /// Pause and resume are called every frame by some scripts: only a change is logged.
    /// </summary>
    private static void SetPaused(SoundEvent soundEvent, bool paused)
    {
        bool wasPaused;
        soundEvent.fmodEvent.getPaused(out wasPaused);
        soundEvent.fmodEvent.setPaused(paused);
        if (wasPaused != paused)
            Log(FColor.yellow, (paused ? "Pause " : "Resume ") + soundEvent.path);
    }

    /// <summary>
    /// Takes the events of this id and type out of the bookkeeping, without stopping them.
    /// </summary>
    public static void ClearEvents(string id, SoundEvent.TYPE type)
    {
        ambientEvents.RemoveAll(e => e.id == id && e.type == type);
        fxEvents.RemoveAll(e => e.id == id && e.type == type);
    }

    public static void Set3DAttributes(SoundEvent soundEvent, Vector3 position, float offsetY)
    {
        soundEvent.fmodEvent.set3DAttributes(RuntimeUtils.To3DAttributes(Lift(position, offsetY)));
    }

    public static void SetFXVolume(float volume)
    {
        fxVolume = volume;
        ApplyVolumes("FX", volume);
    }

    public static void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        ApplyVolumes("Music", volume);
    }

    public static void SetAmbientVolume(float volume)
    {
        ambientVolume = volume;
        ApplyVolumes("Ambient", volume);
    }

    /// <summary>
    /// Mix while a menu or a full-screen interface is open.
    /// </summary>
    public static void ModeMenu(bool on = true)
    {
        SetMode("Menu", on);
    }

    /// <summary>
    /// Mix of the astral plane.
    /// </summary>
    public static void ModeGhost(bool on)
    {
        SetMode("Ghost", on);
    }

    public static void ModeMeditation(bool on)
    {
        SetMode("Meditation", on);
    }

    /// <summary>
    /// A scenery's reverb flag, set on entering it.
    /// </summary>
    public static void ModeReverb(bool on)
    {
        SetMode("Reverb", on);
    }

    private static void SetMode(string parameter, bool on)
    {
        RuntimeManager.StudioSystem.setParameterByName(parameter, on ? 1f : 0f);
        Log(FColor.purple, "Mode " + parameter + (on ? " on" : " off"));
    }

    private static void ApplyVolumes(string category, float volume)
    {
        foreach (SoundEvent e in ambientEvents)
            e.fmodEvent.setVolume(GetVolume(e.path) * e.value);
        foreach (SoundEvent e in fxEvents)
            e.fmodEvent.setVolume(GetVolume(e.path) * e.value);
        Log(FColor.cyan, category + " volume " + volume);
    }

    private static bool IsAmbient(string path)
    {
        return path.StartsWith("event:/Musica/") || path.StartsWith("event:/Ambientes/");
    }

    private static float GetVolume(string path)
    {
        if (path.StartsWith("event:/Musica/"))
            return musicVolume;
        return path.StartsWith("event:/Ambientes/") ? ambientVolume : fxVolume;
    }

    private static Vector3 Lift(Vector3 position, float offsetY)
    {
        position.y += offsetY;
        position.z = position.y;
        return position;
    }

    /// <summary>
    /// Only while the dev panel is on, so the log does not grow in a normal game.
    /// </summary>
    private static void Log(string color, string text)
    {
        if (DevController._enabled)
            DevController.LogSound(color, text);
    }
}
