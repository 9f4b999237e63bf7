using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
public class ScratchTests : GameTest
{
	[Fact]
	public void Dump()
	{
		ObjetoScript tinaja = null;
		HostSession s = DayTests.NewGame(g =>
		{
			tinaja = DayTests.SceneryObject(g, "Tinaja", -1.2f, -0.3f);
			tinaja.objetoEscenario.GetComponent<ObjetoEscenarioScript>().allowedActions = new[] { "observar" };
		});
		s.Key(KeyCode.F12);
		string o = string.Join(",", tinaja.objetoEscenarioScript.allowedActions) + "\n";
		Press(s, "button \"Interaction\"", -1);
		o += s.Show();
		File.WriteAllText("/tmp/dump.txt", o + TakeLogged());
	}
}
