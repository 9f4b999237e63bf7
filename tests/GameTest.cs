using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of the tests: a clean engine, the game's statics as a new process has them, and a fresh working
/// folder (the game writes gamedata/ there).
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string previousDirectory;
	protected readonly string workDirectory;

	protected GameTest()
	{
		Engine.Reset();
		HostSession.ResetGameStatics();
		previousDirectory = Directory.GetCurrentDirectory();
		workDirectory = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(workDirectory);
		Directory.SetCurrentDirectory(workDirectory);
	}

	/// <summary>Runs frames of the player loop for the given game time.</summary>
	protected static void RunSeconds(float seconds, float frame = 1f / 30f)
	{
		for (float t = 0; t < seconds; t += frame) Engine.RunFrame(frame);
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Directory.SetCurrentDirectory(previousDirectory);
		try { Directory.Delete(workDirectory, true); } catch (IOException) { }
	}
}
