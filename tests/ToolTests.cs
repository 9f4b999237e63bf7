using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 10, jobs 24 and 25: the animation tool (TK2DAnimationManager, started by the host instead of the game
/// with --animations) and the sound-events report (FMODEvents, from the developer tools' Sound panel).
/// </summary>
public class ToolTests : GameTest
{
	/// <summary>
	/// The encoder the tool runs from the working folder (ffmpeg/ffmpeg.exe): a stand-in program that notes each
	/// run's arguments and the frames there, and writes the output file it is given.
	/// </summary>
	private string Encoder()
	{
		string dir = Path.Combine(workDirectory, "ffmpeg");
		Directory.CreateDirectory(dir);
		string runs = Path.Combine(dir, "runs.txt");
		string exe = Path.Combine(dir, "ffmpeg.exe");
		File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" >> '" + runs + "'\nfor a; do out=\"$a\"; done\nls \"$(dirname \"$out\")\" >> '" + runs + "'\ntouch \"$out\"\n");
		File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		return runs;
	}

	[Fact]
	public void TheAnimationToolBrowsesTheLibrariesPlaysStepsAndExportsTheFrames()
	{
		string runs = Encoder();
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

		// Export: under the tree, one frame a picture, then the encoder makes the video and the GIF of them.
		Vector2 export = Imgui.Runs(s, 15f, Screen.height - 150f, Screen.height)[0];
		Imgui.Click(s, 15f, export.x + 4f);
		s.RunSeconds(1f);
		string folder = Path.Combine(tool.exportPath, "Caminante");
		Assert.True(File.Exists(Path.Combine(folder, "Idle-Up.mp4")));
		Assert.True(File.Exists(Path.Combine(folder, "Idle-Up.gif")));
		string[] log = File.ReadAllLines(runs);
		Assert.StartsWith("-r 12 -i " + folder + "/Idle-Up_%d.png -c:v libx264", log[0]);
		for (int i = 0; i < 8; i++) Assert.Contains("Idle-Up_" + i + ".png", log);
		// The frames are gone once encoded, and the tool shows itself again.
		Assert.Empty(Directory.GetFiles(folder, "*.png"));
		Assert.True(tool.captureArea.gameObject.activeSelf);
	}

	[Fact]
	public void TheSoundPanelTreesTheEventTableAndItsExportWritesThePendingEventsReport()
	{
		HostSession s = DevPanelTests.Game();
		DevController dev = s.Scene.main.GetComponent<DevController>();
		s.Key(KeyCode.F12);
		Imgui.Field<List<string>>(dev, "verticalPanels").Add("sound");
		s.Frame();

		// The event paths as folding trees, one for the pending events and one for the studio's.
		Tree<FMODEvents.FMODEvent> pending = Imgui.Field<Tree<FMODEvents.FMODEvent>>(dev, "pendingTree");
		Tree<FMODEvents.FMODEvent> studio = Imgui.Field<Tree<FMODEvents.FMODEvent>>(dev, "fmodTree");
		Assert.Same(FMODEvents.instance.pending[0], pending.children.Single().children.Single().children.Single().leaf);
		Assert.Equal(new[] { "Ambientes", "FX" }, studio.children.Select(c => c.id));

		// "Export to file", below "Refresh": a column between their widths meets it last in the panel (then
		// only the toolbar's DevTools button).
		float x = 15f + (Imgui.ButtonSize("Refresh").x + Imgui.ButtonSize("Export to file").x) / 2f;
		List<Vector2> column = Imgui.Runs(s, x, 0f, Screen.height);
		Vector2 export = column[column.Count - 2];
		Imgui.Click(s, x, export.x + 4f);
		Assert.Equal(string.Join("\n",
			"Event: FX/Objetos/Campana",
			new string('=', 120),
			"2D Event",
			"Play mode: ONESHOT",
			"Length: 2",
			"Max. instances: Infinite",
			"Stealing: ",
			"",
			"Object path: Campana",
			new string('-', 20),
			"Scenery: " + GameScene.FirstScenery,
			"Component/script: ObjetoEscucharScript",
			"Notes: Toque",
			"", ""), File.ReadAllText(Path.Combine(workDirectory, "gamedata", "fmod_pending_events.txt")));
		// The report is then opened with the program that shows text files: none here.
		Assert.Contains("start process '" + workDirectory + "/gamedata//fmod_pending_events.txt'", TakeLogged());
	}
}
