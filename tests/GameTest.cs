using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests: a clean engine, the game's statics as a new process has them, and a fresh working
/// folder (the game writes gamedata/ there). A test fails on any error or exception the game logs (the player
/// loop logs them and goes on, as Unity does), unless it takes them with TakeLogged.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string previousDirectory;
	protected readonly string workDirectory;
	// The stand-in's Debug writes errors and exceptions to the console's error stream, which a new
	// scene (Engine.Reset) leaves as it is, unlike Application.logMessageReceived.
	private readonly TextWriter previousError;
	private readonly StringWriter logged = new StringWriter();
	private readonly TextWriter log;

	protected GameTest()
	{
		Engine.Reset();
		HostSession.ResetGameStatics();
		previousDirectory = Directory.GetCurrentDirectory();
		workDirectory = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(workDirectory);
		Directory.SetCurrentDirectory(workDirectory);
		previousError = Console.Error;
		log = TextWriter.Synchronized(logged);
		Console.SetError(log);
	}

	/// <summary>Runs frames of the player loop for the given game time.</summary>
	protected static void RunSeconds(float seconds, float frame = 1f / 30f)
	{
		for (float t = 0; t < seconds; t += frame) Engine.RunFrame(frame);
	}

	/// <summary>
	/// A click where `show` puts a control (kind and text, e.g. <c>button "Save"</c>): on its first match, or with
	/// nth on another (counted from the end when negative; the developer tools' toolbar comes last); then a frame, which
	/// draws what the click opened.
	/// </summary>
	protected static void Press(HostSession s, string control, int nth = 0)
	{
		MatchCollection found = Regex.Matches(s.Show(), "gui " + Regex.Escape(control) + " @(\\d+) (\\d+)");
		Assert.True(found.Count > 0, control + " is not on screen");
		Match at = found[nth < 0 ? found.Count + nth : nth];
		s.Run("mouse " + at.Groups[1].Value + " " + at.Groups[2].Value);
		s.Run("click");
		s.Frame();
	}

	/// <summary>The errors and exceptions the game has logged so far, which then no longer fail the test.</summary>
	protected string TakeLogged()
	{
		lock (log)
		{
			string text = logged.ToString();
			logged.GetStringBuilder().Clear();
			return text;
		}
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Console.SetError(previousError);
		Directory.SetCurrentDirectory(previousDirectory);
		try { Directory.Delete(workDirectory, true); } catch (IOException) { }
		// Each message once: a fault in an Update logs at every frame.
		string[] messages = Regex.Split(logged.ToString(), "(?m)^(?=Error: |Exception: )").Where(m => m != "").Distinct().ToArray();
		Assert.True(messages.Length == 0, "The game logged:\n" + string.Join("", messages));
	}
}
