using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer console (DevController.Execute and its commands) over a game under way.
/// </summary>
public class ConsoleTests : GameTest
{
	private HostSession s;
	private DevController dev;

	/// <summary>
	/// A game under way, with two scenery objects (Tinaja, Tintero), an inventory
	/// object (Cantimplora) and the light essence.
	/// </summary>
	private void StartGame()
	{
		s = NewGame(g =>
		{
			SceneryObject(g, "Tinaja", 1f, 0.3f);
			SceneryObject(g, "Tintero", -1f, 0.3f);
			GameObject holder = new GameObject("Inventario");
			holder.SetActive(false);
			ObjetoScript cantimplora = GameScene.Add<ObjetoScript>(holder);
			cantimplora.objectName = "Cantimplora";
			ObjetosScript objetos = g.objetos.GetComponent<ObjetosScript>();
			objetos.inventoryObjects = new[] { cantimplora };
			objetos.essences = new[] { "Luz" };
		});
		dev = s.Scene.main.GetComponent<DevController>();
	}

	private string Log { get { return Imgui.Field<string>(dev, "log"); } }

	/// <summary>A script run as the console's script Execute button runs it.</summary>
	private void RunScript(string script)
	{
		dev.StartCoroutine((IEnumerator)Imgui.Call(dev, "Execute", script, true, true));
	}

	[Fact]
	public void AScriptChangesTheGameAsAskedWaitsAndLogsTheUsageOfABadLine()
	{
		StartGame();
		float midDawn = TimeScript.timePeriods["GameDawn"].inStart + 2.25f;
		RunScript(string.Join("\n",
			"# a script",
			"getobj Tinaja",
			"setobj Tinaja status ROTA",
			"inventory add Cantimplora",
			"invessences add Luz 3",
			"time mid-dawn",
			"locate 0.5 -0.2",
			"fade in",
			"wait 2",
			"setobj Tintero listened true"));

		Assert.Contains("<color=#" + FColor.green + ">Tinaja</color>", Log);
		Assert.Contains("status: \n", Log.Replace("</color>", ""));
		Assert.Equal("ROTA", Settings.sceneryObjects["Tinaja"].Status);
		Assert.Equal(new List<string> { "Cantimplora" }, Settings.inventoryObjects);
		Assert.Equal(3, Settings.essences["Luz"]);
		Assert.Equal(TimeScript.HourToGameSeconds(midDawn), Settings.seconds, 0);
		Assert.Equal(new Vector2(0.5f, -0.2f), (Vector2)Globals.caminante.transform.position);
		Assert.Contains("<color=#" + FColor.red + ">Bad syntax: missing parameters</color>\n<color=#" + FColor.yellow + ">Usage: fade", Log);

		// The line after the wait runs two seconds later.
		s.RunSeconds(1.5f);
		Assert.False(Settings.sceneryObjects["Tintero"].listened);
		s.RunSeconds(1f);
		Assert.True(Settings.sceneryObjects["Tintero"].listened);
	}

	[Fact]
	public void TheToolbarOpensTheConsoleWhereTabCompletesAnObjectReturnRunsTheLineAndUpArrowStepsBack()
	{
		StartGame();
		Vector3 walker = Globals.caminante.transform.position;
		// The console's button, as the screen text gives it, on the toolbar at the bottom: the click stays with the
		// tools (the walker has not set off once the pointer leaves).
		s.Run("mouse 960 540");
		s.Run("key F12");
		Match button = Regex.Match(s.Show(), "gui button \"Console\" @(\\d+) (\\d+)");
		Assert.True(int.Parse(button.Groups[2].Value) < 46);
		s.Run("mouse " + button.Groups[1].Value + " " + button.Groups[2].Value);
		s.Run("click");
		s.Run("mouse 960 540");
		s.RunSeconds(1f);
		Assert.Equal(walker, Globals.caminante.transform.position);

		s.Type("getobj Ti");
		s.Key(KeyCode.Tab);
		// Both objects start so: the line goes as far as they agree, and both are listed.
		Assert.Equal("getobj Tin", Imgui.Field<string>(dev, "command"));
		Assert.Contains("> getobj Tin</color>", Log);
		Assert.Contains("Tinaja", Log);
		Assert.Contains("Tintero", Log);
		s.Type("a");
		s.Key(KeyCode.Tab);
		Assert.Equal("getobj Tinaja", Imgui.Field<string>(dev, "command"));
		s.Key(KeyCode.Return);
		Assert.Contains("> getobj Tinaja</color>", Log);
		Assert.Contains("initial status: ", Log);
		Assert.Equal("", Imgui.Field<string>(dev, "command"));

		s.Type("getobj Tintero");
		s.Key(KeyCode.Return);
		s.Key(KeyCode.UpArrow);
		Assert.Equal("getobj Tintero", Imgui.Field<string>(dev, "command"));
		s.Key(KeyCode.UpArrow);
		Assert.Equal("getobj Tinaja", Imgui.Field<string>(dev, "command"));

		// A log longer than the panel stays in its scroll view, out of the line's way: a click on the line types there.
		for (int i = 0; i < 3; i++) { s.Key(KeyCode.Return); s.Type("help"); }
		s.Key(KeyCode.Return);
		Press(s, "field \"\"");
		s.Type("getobj Tintero");
		s.Key(KeyCode.Return);
		Assert.Equal(2, Regex.Matches(Log, "> getobj Tintero<").Count);
	}

	[Fact]
	public void WrongLinesChangeNothingAndSayWhy()
	{
		StartGame();
		Vector3 walker = Globals.caminante.transform.position;
		float seconds = Settings.seconds;
		RunScript(string.Join("\n",
			"getobj Nada",
			"setobj Nada status X",
			"setobj Tinaja estado X",
			"inventory add Nada",
			"inventory take Cantimplora",
			"list essences",
			"sculpt Nada",
			"invessences remove Luz",
			"invessences add Luz muchas",
			"time mediodia",
			"locate a 0",
			"locate 1",
			"wanderer Nada",
			"frobnicate"));
		Assert.Contains("> getobj Nada</color>\n<color=#" + FColor.purple + ">Object 'Nada' does not exist", Log);
		Assert.Contains("> setobj Nada status X</color>\n<color=#" + FColor.purple + ">Object 'Nada' does not exist", Log);
		Assert.Contains("Bad syntax: unknown parameter 'estado'</color>\n<color=#" + FColor.yellow + ">Usage: setobj", Log);
		Assert.Contains("Bad syntax: unknown parameter 'take'</color>\n<color=#" + FColor.yellow + ">Usage: inventory", Log);
		Assert.Contains("> list essences</color>\n<color=#" + FColor.purple + ">There are no essences", Log);
		Assert.Contains("> sculpt Nada</color>\n<color=#" + FColor.purple + ">Statue 'Nada' does not exist", Log);
		Assert.Contains("Essence 'Luz' is not in the inventory", Log);
		Assert.Contains("Bad syntax: incorrect value 'muchas'. Use an integer</color>\n<color=#" + FColor.yellow + ">Usage: invessences", Log);
		Assert.Contains("Moment 'mediodia' does not exist", Log);
		Assert.Contains("Bad syntax: incorrect value 'a'. Use a float", Log);
		Assert.Contains("Bad syntax: missing parameters</color>\n<color=#" + FColor.yellow + ">Usage: locate", Log);
		Assert.Contains("Animation 'Nada' does not exist", Log);
		Assert.EndsWith("<color=#" + FColor.red + ">Command not found</color>", Log);
		Assert.Equal("", Settings.sceneryObjects["Tinaja"].Status);
		Assert.Empty(Settings.inventoryObjects);
		Assert.False(Settings.essences.ContainsKey("Luz") && Settings.essences["Luz"] != 0);
		Assert.Equal(seconds, Settings.seconds, 1);
		Assert.Equal(walker, Globals.caminante.transform.position);

		// The inventory takes no more than its slots.
		for (int i = 0; i < Globals.inventoryMax + 1; i++) RunScript("inventory add Cantimplora");
		Assert.Equal(Globals.inventoryMax, Settings.inventoryObjects.Count);
		Assert.EndsWith("Inventory is full</color>", Log);
	}
}
