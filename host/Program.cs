// The program's start: builds the game's scene and runs it on the commands read from standard input (see
// HostSession), until `quit`, the game's quitting or the end of input. `--animations` starts the animation
// tool instead of the game (AnimationScene).
using System;
using System.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		HostSession session = args.Contains("--animations") ? HostSession.Animations() : new HostSession();
		session.RunScript(Console.In);
		return 0;
	}
}
