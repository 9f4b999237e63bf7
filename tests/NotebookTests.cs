using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The notebook (InterfazTextosLogrosScript on Globals.interfazTextosLogros) over a game under way,
/// opened with the keys CaminanteScript reads: 1 the map, 2 the texts, 3 the achievements.
/// </summary>
public class NotebookTests : GameTest
{
	private HostSession s;
	private InterfazTextosLogrosScript notebook;
	private GameObject lakeMap;

	/// <summary>
	/// A game under way whose scene holds a map image of the mirror lake path (named after the entry that
	/// reveals it), and in whose game a text and a dialogue were read, an achievement obtained and a part of
	/// another done.
	/// </summary>
	private void StartGame()
	{
		s = NewGame(g =>
		{
			InterfazTextosLogrosScript itl = g.interfaces.GetComponentInChildren<InterfazTextosLogrosScript>(true);
			lakeMap = g.Obj("SendaEspejoLago", itl.paginas[0]);
			GameScene.Add<SpriteRenderer>(lakeMap);
			itl.imagenesMapa = new[] { lakeMap };
		});
		notebook = Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>();
		Settings.texts.Add(new SerializableSettings.Text { objectName = "Pergamino", descId = "E_D_MAR", scenery = "ESCENARIO_LLANURA", textId = "TDEMO" });
		Settings.dialogs.Add(new SerializableSettings.Text { objectName = "Cande", descId = "E_D2_MAR", scenery = "ESCENARIO_JARDINES", textId = "DCANANT1", color = new SerializableSettings.Vector3(new Vector3(1f, 0.5f, 0f)) });
		Settings.achievements.Add("LOGRO_FANTASMAS");
		Settings.achievementProgress["LOGRO_CONFIANZA"].Add("Cande");
	}

	/// <summary>The key, and the notebook's opening (or closing) time.</summary>
	private void Press(KeyCode key)
	{
		s.Key(key);
		s.RunSeconds(0.7f);
	}

	[Fact]
	public void EachKeyOpensTheNotebookOnItsTabListingWhatWasReadAndObtained()
	{
		StartGame();

		Press(KeyCode.Alpha2);
		Assert.True(Globals.interfazTextosLogros.activeSelf && notebook.opened);
		Assert.Equal("Textos", notebook.tab);
		Assert.True(notebook.paginas[1].activeSelf && !notebook.paginas[0].activeSelf && !notebook.paginas[2].activeSelf);
		Assert.True(InterfacesCaminanteScript.interactionLock);
		Assert.False(NavegacionScript.navigation);
		// One page a text, then a page a dialogue (the wake-up's too) in its speaker's colour.
		Assert.Equal("ESCENARIO_LLANURA - E_D_MAR\n\nTDEMO", notebook.texto.text);
		Assert.Equal("1/" + (1 + Settings.dialogs.Count), notebook.pagina.text);
		Assert.Contains("ESCENARIO_JARDINES - E_D2_MAR\n\n<color=#ff7f00ff>DCANANT1</color>", notebook.listado);

		// The same key closes it, and gives the walker back.
		Press(KeyCode.Alpha2);
		Assert.False(Globals.interfazTextosLogros.activeSelf);
		Assert.False(InterfacesCaminanteScript.interactionLock);
		Assert.True(NavegacionScript.navigation);

		// The obtained achievements first (the first scenery's too), then the others greyed with their parts done.
		Press(KeyCode.Alpha3);
		Assert.Equal("Logros", notebook.tab);
		List<string> lines = new List<string>(notebook.texto.text.Split('\n'));
		Assert.InRange(lines.IndexOf("LOGRO_FANTASMAS"), 0, lines.FindIndex(l => l.StartsWith("<color")) - 1);
		Assert.Contains("<color=#808080ff>LOGRO_CONFIANZA 1/3</color>", lines);
		Assert.Contains("<color=#808080ff>LOGRO_MUERTES 0/9</color>", lines);
		Press(KeyCode.Escape);
		Assert.False(Globals.interfazTextosLogros.activeSelf);

		// The map only once the platforms are open; its place shows once the entry that reveals it is there.
		Press(KeyCode.Alpha1);
		Assert.False(Globals.interfazTextosLogros.activeSelf);
		Settings.sceneryObjects["Plataformas"] = new ObjetoEstado("ABIERTAS", false);
		Press(KeyCode.Alpha1);
		Assert.Equal("Mapa", notebook.tab);
		Assert.True(notebook.paginas[0].activeSelf);
		Assert.False(lakeMap.activeSelf);
		// The first scenery's button: its name as the map's title under the pointer, lit by a click.
		BotonMapa llanura = notebook.paginas[0].GetComponentInChildren<BotonMapa>();
		ClickAt(s, llanura.transform.position);
		Assert.Equal("ESCENARIO_LLANURA", notebook.tituloMapa.text);
		Assert.Equal(Color.white, llanura.icon.color);
		Press(KeyCode.Alpha1);
		Settings.sceneryObjects.Add("SendaEspejoLago", new ObjetoEstado("ON", true));
		Press(KeyCode.Alpha1);
		Assert.True(lakeMap.activeSelf);
	}

	[Fact]
	public void InsideTheNotebookTabSkipsTheClosedMapPageDownTurnsAPageAClickOnAHeaderShowsItsTabAndOneOutsideClosesIt()
	{
		StartGame();
		Press(KeyCode.Alpha2);
		int pages = notebook.listado.Count;
		s.Key(KeyCode.PageDown);
		Assert.Equal("2/" + pages, notebook.pagina.text);
		Assert.Equal(notebook.listado[1], notebook.texto.text);

		s.Key(KeyCode.Tab);
		Assert.Equal("Logros", notebook.tab);
		s.Key(KeyCode.Tab);
		Assert.Equal("Textos", notebook.tab);
		Assert.Equal("1/" + pages, notebook.pagina.text);
		// A click on a tab's header shows it; one beside the notebook closes it.
		ClickAt(s, notebook.pestanas[2].transform.position);
		Assert.Equal("Logros", notebook.tab);
		Assert.True(notebook.opened);

		ClickAt(s, notebook.fondo.transform.position + new Vector3(2.5f, 1f, 0f));
		s.RunSeconds(0.7f);
		Assert.False(Globals.interfazTextosLogros.activeSelf);
		Assert.True(NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock);
	}

	/// <summary>
	/// The great-grandmother's ninth dialogue, as the silver seal starts it (SelloMaranaScript, on her status
	/// DIALOGO8) and waits on dialogo9Sub: she says it, and her status moves on to DIALOGO8_DEF.
	/// </summary>
	[Fact]
	public void TheGreatGrandmothersNinthDialogueHoldsTheSealWhileSheSpeaks()
	{
		BisabuelaScript dorotea = null;
		s = NewGame(g =>
		{
			ObjetoScript os = SceneryObject(g, "Bisabuela", 1f, 0.3f);
			PersonajeScript personaje = GameScene.Add<PersonajeScript>(os.gameObject);
			personaje.characterName = "Bisabuela";
			personaje.textId = "text:/DDORVMAR1";
			personaje.restoreInteraction = true;
			dorotea = GameScene.Add<BisabuelaScript>(os.gameObject);
			dorotea.personaje = personaje;
			dorotea.anim = GameScene.Add<tk2dSpriteAnimator>(os.objetoEscenario);
		});
		Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO8");

		dorotea.Dialogo9();
		Assert.True(dorotea.dialogo9Sub);
		Assert.Equal("DIALOGO8_DEF", Settings.sceneryObjects["Bisabuela"].Status);
		s.RunSeconds(2f);
		Assert.True(Globals.interfazDialogos.activeSelf);
		Assert.Equal("DDORVMAR9", Globals.interfazDialogos.GetComponent<InterfazDialogosScript>().texto.text);
		Assert.Equal("BisabuelaViejaHabla", dorotea.anim.CurrentClip.name);
		Assert.True(dorotea.dialogo9Sub);

		Until(s, () => !dorotea.dialogo9Sub, 10f, true);
		Assert.False(Globals.interfazDialogos.activeSelf);
		Assert.Equal("BisabuelaViejaEspera", dorotea.anim.CurrentClip.name);
		Assert.Equal("DIALOGO8_DEF", Settings.sceneryObjects["Bisabuela"].Status);
	}
}
