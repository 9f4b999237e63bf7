// Stand-in for 2D Toolkit's sprite animation (see README): tk2dSpriteAnimator, tk2dSpriteAnimation,
// tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame. Frames advance with Time.deltaTime in the
// animator's Update at the clip's fps, looping, and each shown frame sets the sprite on
// the same GameObject. There is no art: a library the scene fills holds blank placeholder clips (8 frames at
// 12 fps, looping) and lacks any other name; a library left empty makes a placeholder clip for each name asked,
// so CurrentClip.name reads back what was played.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

public class tk2dSpriteAnimationClip
{
	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;

	internal const int PlaceholderFrames = 8;
	internal const float PlaceholderFps = 12f;

	/// <summary>A blank clip of the given name whose frames show the sprites "name/0", "name/1"…</summary>
	public static tk2dSpriteAnimationClip Placeholder(string clipName)
	{
		var clip = new tk2dSpriteAnimationClip { name = clipName, fps = PlaceholderFps, frames = new tk2dSpriteAnimationFrame[PlaceholderFrames] };
		tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.Shared;
		for (int i = 0; i < PlaceholderFrames; i++)
			clip.frames[i] = new tk2dSpriteAnimationFrame { spriteCollection = collection, spriteId = collection.IdOf(clipName + "/" + i) };
		return clip;
	}
}

/// <summary>An animation library: a list of clips.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
	internal bool onDemand;   // left empty by the scene: clips are made as they are asked for

	/// <summary>The clip of that name, or null when the library has none.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
			if (clip != null && clip.name == clipName)
				return clip;
		return null;
	}

	internal tk2dSpriteAnimationClip AddClip(tk2dSpriteAnimationClip clip)
	{
		var list = new List<tk2dSpriteAnimationClip>(clips) { clip };
		clips = list.ToArray();
		return clip;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	private tk2dSpriteAnimation library;

	private tk2dSpriteAnimationClip currentClip;
	private float clipTime;       // frames elapsed since the clip started (fractional)
	private int currentFrame;     // index of the frame shown
	private float fpsOverride;    // ClipFps when set above 0, else the clip's own fps
	private bool playing;
	private bool paused;

	public tk2dSpriteAnimation Library
	{
		get { return library; }
		set { library = value; }
	}

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public int CurrentFrame { get { return currentFrame; } }
	public bool Playing { get { return playing; } }
	public bool Paused { get { return paused; } }

	/// <summary>Playback rate of the current clip; 0 (or less) goes back to the clip's own fps.</summary>
	public float ClipFps
	{
		get { return fpsOverride > 0f ? fpsOverride : (currentClip != null ? currentClip.fps : 0f); }
		set { fpsOverride = value > 0f ? value : 0f; }
	}

	/// <summary>The library's clip of that name: null for a name a library filled by the scene lacks; a library
	/// left empty gets a placeholder clip of that name added.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		if (library == null)
			library = GetComponent<tk2dSpriteAnimation>();
		if (library == null)
			library = gameObject.AddComponent<tk2dSpriteAnimation>();
		tk2dSpriteAnimationClip clip = library.GetClipByName(clipName);
		if (clip != null || (library.clips.Length > 0 && !library.onDemand))
			return clip;
		library.onDemand = true;
		return library.AddClip(tk2dSpriteAnimationClip.Placeholder(clipName));
	}

	/// <summary>Plays the current clip (restarting it when stopped).</summary>
	public void Play()
	{
		if (currentClip != null)
			Play(currentClip);
	}

	public void Play(string clipName)
	{
		Play(GetClipByName(clipName));
	}

	/// <summary>Starts the clip from its first frame unless it is the clip already playing.</summary>
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null || (clip == currentClip && playing))
			return;
		PlayFrom(clip, 0);
	}

	public void PlayFromFrame(int frame)
	{
		if (currentClip != null)
			PlayFrom(currentClip, frame);
	}

	public void PlayFromFrame(string clipName, int frame)
	{
		PlayFrom(GetClipByName(clipName), frame);
	}

	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip != null)
			PlayFrom(clip, frame);
	}

	public void Stop()
	{
		playing = false;
		paused = false;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	/// <summary>Shows the given frame of the current clip; playback goes on from there.</summary>
	public void SetFrame(int frame)
	{
		if (currentClip == null)
			return;
		clipTime = frame;
		ShowFrame(FrameAt(frame));
	}

	private void PlayFrom(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip != currentClip)
			fpsOverride = 0f;
		currentClip = clip;
		playing = true;
		paused = false;
		clipTime = frame;
		ShowFrame(FrameAt(frame));
	}

	private void Update()
	{
		if (!playing || paused || currentClip == null)
			return;
		clipTime += Time.deltaTime * ClipFps;
		ShowFrame(FrameAt((int)(clipTime + 0.0001f)));  // the margin absorbs float drift in the sum
	}

	/// <summary>The frame index shown at a frame count: clips loop.</summary>
	private int FrameAt(int t)
	{
		int n = currentClip.frames.Length;
		if (n == 0 || t < 0)
			return 0;
		return t % n;
	}

	private void ShowFrame(int frame)
	{
		currentFrame = frame;
		if (frame >= currentClip.frames.Length || currentClip.frames[frame] == null)
			return;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null)
			sprite.SetSprite(currentClip.frames[frame].spriteCollection, currentClip.frames[frame].spriteId);
	}
}
