using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The animation tool (TK2DAnimationManager, started by the host instead of the game
/// with --animations) (the sound-events report is in DevPanelTests); the sound-event table's checks;
/// the screen recorder and the HUD.
/// </summary>
public class ToolTests : GameTest
{
	/// <summary>
	/// The encoder the tool runs from the working folder (ffmpeg/ffmpeg.exe): the stand-in in stubs/ffmpeg, which
	/// hands on to the system's ffmpeg.
	/// </summary>
	private void Encoder([CallerFilePath] string source = "")
	{
		Directory.CreateSymbolicLink(Path.Combine(workDirectory, "ffmpeg"), Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "../stubs/ffmpeg")));
	}

	/// <summary>What ffprobe reads in a video: its codec, its size and the frames it decodes.</summary>
	private static string Probe(string file)
	{
		Process p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -count_frames -show_entries stream=codec_name,width,height,nb_read_frames -of compact=p=0 \"" + file + "\"") { RedirectStandardOutput = true });
		string info = p.StandardOutput.ReadToEnd().Trim();
		p.WaitForExit();
		return info;
	}

	[Fact]
	public void TheAnimationToolBrowsesTheLibrariesPlaysStepsAndExportsTheFrames()
	{
		Encoder();
		HostSession s = HostSession.Animations(TextWriter.Null);
		TK2DAnimationManager tool = s.AnimationTool;
		tk2dSpriteAnimator animator = tool.animator;

		// Browse: the library folders, one below the other; the first (Personajes) opens on a click and lists
		// its library's clips under it.
		Vector2 folders = Imgui.Runs(s, 100f, 0f, 300f)[0];
		Imgui.Click(s, 100f, folders.x + 4f);
		List<Vector2> left = Imgui.Runs(s, 100f, 0f, 600f);
		Assert.Equal(2, left.Count);
		float clipRow = Imgui.ButtonSize("Idle/Down").y;
		Imgui.Click(s, 100f, left[1].x + clipRow + 4f);
		Assert.Equal("Caminante", animator.Library.name);
		Assert.Equal("Idle/Up", animator.CurrentClip.name);
		Assert.Equal(0, animator.CurrentFrame);
		Assert.True(animator.gameObject.activeSelf);

		// The clip's panel on the right: the frame buttons |< < > >| and, below, Pause (or Resume) and Play.
		float x = Screen.width - 295 + 10 + 4;
		Vector2 controls = Imgui.Runs(s, x, 0f, 400f)[0];
		float steps = controls.x + 4f, playRow = controls.x + Imgui.ButtonSize("|<").y + 4f;
		float first = Imgui.ButtonSize("|<").x, back = Imgui.ButtonSize("<").x, next = Imgui.ButtonSize(">").x;
		Imgui.Click(s, x + (animator.Paused ? Imgui.ButtonSize("Resume").x : Imgui.ButtonSize("Pause").x), playRow);
		Assert.True(animator.Playing && !animator.Paused);
		s.RunSeconds(0.35f);
		Assert.InRange(animator.CurrentFrame, 3, 5);

		Imgui.Click(s, x, steps);
		Assert.Equal(0, animator.CurrentFrame);
		Assert.True(animator.Paused);
		Imgui.Click(s, x + first + back, steps);
		Imgui.Click(s, x + first + back, steps);
		Assert.Equal(2, animator.CurrentFrame);
		Imgui.Click(s, x + first, steps);
		Assert.Equal(1, animator.CurrentFrame);
		// Back from the first frame goes round to the last, and on from the last to the first.
		Imgui.Click(s, x + first, steps);
		Imgui.Click(s, x + first, steps);
		Assert.Equal(animator.CurrentClip.frames.Length - 1, animator.CurrentFrame);
		Imgui.Click(s, x + first + back, steps);
		Assert.Equal(0, animator.CurrentFrame);
		s.RunSeconds(0.5f);
		Assert.Equal(0, animator.CurrentFrame);
		Imgui.Click(s, x + first + back + next, steps);
		Assert.Equal(animator.CurrentClip.frames.Length - 1, animator.CurrentFrame);

		// Export two clips ticked in the tree (their boxes lie right of the 245-wide clip buttons): each is captured
		// one frame a picture, then ffmpeg makes its video (at 24 fps) and its GIF of them.
		List<Vector2> boxes = Imgui.Runs(s, 272f, left[1].x, left[1].y);
		Imgui.Click(s, 272f, boxes[0].x + 4f);
		Imgui.Click(s, 272f, boxes[1].x + 4f);
		Vector2 export = Imgui.Runs(s, 15f, Screen.height - 150f, Screen.height)[0];
		Imgui.Click(s, 15f + Imgui.ButtonSize("Export").x + 4f, export.x + 4f);
		s.RunSeconds(1f);
		string folder = Path.Combine(tool.exportPath, "Caminante");
		foreach (string clip in new[] { "Idle-Down", "Idle-Up" })
		{
			Assert.Equal("codec_name=h264|width=400|height=400|nb_read_frames=16", Probe(Path.Combine(folder, clip + ".mp4")));
			Assert.Equal("codec_name=gif|width=400|height=400|nb_read_frames=8", Probe(Path.Combine(folder, clip + ".gif")));
		}
		// The frames are gone once encoded, and the tool shows itself again.
		Assert.Empty(Directory.GetFiles(folder, "*.png"));
		Assert.True(tool.captureArea.gameObject.activeSelf);
		Assert.True(Imgui.ControlAt(s, 15f, export.x + 4f));
	}

	/// <summary>
	/// The developer tools' sound-event table (FMODEvents): an event added with no calls yet is checked and found
	/// unused, and the cleanup's scan of the game scripts passes over a comment naming an event and leaves it
	/// with no calls.
	/// </summary>
	[Fact]
	public void TheSoundEventTableFindsAnEventWithNoCallsUnusedAndTheScriptScanPassesOverAComment()
	{
		Directory.CreateDirectory("Scripts");
		File.WriteAllText("Scripts/Farola.cs", "class Farola\n{\n\t// Plays event:/FX/Objetos/Farola when listened to.\n\tstring s = \"event:/FX/Objetos/Farola\";\n}\n");
		WithProfile();
		// The street lamp's sound, added to the table before any scan gave it calls.
		FMODEvents table = FMODEvents.instance;
		FMODEvents.FMODEvent farola = new FMODEvents.FMODEvent { eventPath = "FX/Objetos/Farola", playMode = "ONESHOT", maxInstances = 65, stealing = "" };
		table.events = table.events.Append(farola).ToArray();

		Assert.Equal(new List<string> { "1#Event is unused (0 calls)" }, farola.GetErrors(true));
		table.CleanCalls();
		Assert.Empty(farola.calls);
	}

	/// <summary>The developer switches the scene has on: F3 records the screen, F9 shows the HUD's figures.</summary>
	[Fact]
	public void F3RecordsTheScreenUnderTheRecordingsFolderAndF9ShowsTheHUDsFigures()
	{
		HostSession s = NewGame();
		s.Key(KeyCode.F3);
		s.Key(KeyCode.F3);
		string take = Assert.Single(Directory.GetDirectories(Path.Combine(workDirectory, "gamedata", "recordings")));
		Assert.NotEmpty(Directory.GetFiles(take, "*.png"));

		UnityEngine.UI.Text hud = s.Scene.main.GetComponent<DevController>().debugHUDObj.GetComponent<UnityEngine.UI.Text>();
		s.Key(KeyCode.F9);
		s.RunSeconds(2f);
		Assert.StartsWith("<color=#ffffffff>TJ: 8:", hud.text);
		Assert.EndsWith("RES: 1920x1080 16/9 FPS: <color=#00ff00ff>30</color>", hud.text);
	}
}
