using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class WalkTests : GameTest
{
	private readonly ITestOutputHelper log;
	public WalkTests(ITestOutputHelper log) { this.log = log; }

	[Fact]
	public void Explore2() { Explore(); }
	[Fact]
	public void Explore()
	{
		HostSession s = new HostSession(TextWriter.Null);
		for (int i = 0; i < 600 && !(MenuScript.interaction && s.CurrentMenu() != null); i++) s.Frame();
		log.WriteLine("menu " + s.CurrentMenu() + " t=" + Time.time);
		DevController._skipIntro = true;
		for (int i = 0; i < 2000 && !Globals.gameStarted; i++)
		{
			if (MenuScript.interaction) s.Scene.menuScript.ComenzarPartida();
			s.Frame();
		}
		log.WriteLine("started " + Globals.gameStarted + " nav=" + NavegacionScript.navigation + " t=" + Time.time + " scenery=" + Settings.scenery);
		log.WriteLine(s.Show());
	}
}
