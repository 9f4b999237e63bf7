using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the story-job tests (texts, dialogs, essences, puzzles): the host's scene, built but not yet
/// started, so a test adds the objects its scenery holds first; StartGame then loads the scene and starts a
/// new game from the main menu as a player does, ending with the walker free to act.
/// </summary>
public abstract class StoryTest : GameTest
{
	protected readonly HostSession session;
	protected readonly GameScene scene;

	protected StoryTest()
	{
		session = new HostSession(TextWriter.Null, false);
		scene = session.Scene;
	}

	/// Loads the scene and starts a new game from the main menu (NewGame), ending with the walker free to act.
	protected void StartGame()
	{
		NewGame(WithProfile(session, "Ana"));
		Until(session, Free, 20f);
	}

	protected void ClickOn(GameObject go) { ClickAt(session, go.transform.position); }

	/// A scenery object of the first scenery (before StartGame), with the actions it allows and its description.
	protected ObjetoScript SceneryObject(string name, Vector2 position, params string[] actions)
	{
		return SceneryObject(scene, name, position.x, position.y, "E_D_MAR", actions);
	}
}

public class TextDialogTests : StoryTest
{
	private InterfazTextosScript panel;
	private ObjetoObservarTextoScript pergamino;
	private PersonajeScript anciano;

	public TextDialogTests()
	{
		panel = scene.gameInit.interfazTextos.GetComponent<InterfazTextosScript>();
		ObjetoScript os = SceneryObject("Pergamino", new Vector2(1f, 0f), "observar");
		pergamino = GameScene.Add<ObjetoObservarTextoScript>(os.objetoEscenario);
		pergamino.textId = "text:/TDEMO";
		os.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionObservar.AddPersistentListener(pergamino.Execute);

		ObjetoScript npc = SceneryObject("Anciano", new Vector2(-1f, 0f), "usar");
		anciano = GameScene.Add<PersonajeScript>(npc.gameObject);
		anciano.characterName = "Anciano";
		anciano.textId = "text:/DALGANY1A";
		anciano.restoreInteraction = true;
		npc.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(anciano.Execute);
	}

	[Fact]
	public void ReadingATextRecordsItAndClosesBackToTheWalk()
	{
		StartGame();
		ClickOn(pergamino.gameObject);
		Until(session, () => panel.opened, 5f);
		Assert.Equal("TDEMO", panel.texto.GetComponent<TextMesh>().text);
		SerializableSettings.Text read = Assert.Single(Settings.texts);
		Assert.Equal(("Pergamino", "TDEMO", "ESCENARIO_LLANURA"), (read.objectName, read.textId, read.scenery));
		Assert.Contains(read, Settings.GetCurrentProfile().texts);
		Assert.Contains("ref:TDEMO:1", Settings.textRefs);

		session.Key(KeyCode.Escape);
		Until(session, () => !panel.gameObject.activeSelf, 3f);
		Assert.True(Free());
		Assert.True(pergamino.GetComponent<ObjetoEscenarioScript>().ready);
	}

	[Fact]
	public void TalkingShowsTheCharactersLinesAndRecordsTheDialog()
	{
		StartGame();
		GameObject box = Globals.interfazDialogos;
		ClickOn(anciano.GetComponent<ObjetoScript>().objetoEscenario);
		Until(session, () => box.activeSelf, 3f);
		TextMesh texto = box.GetComponent<InterfazDialogosScript>().texto;
		Until(session, () => texto.text == "DALGANY1A", 5f);
		// The last record, after the wake-up dialogue's.
		SerializableSettings.Text said = Settings.dialogs[Settings.dialogs.Count - 1];
		Assert.Equal(("Anciano", "DALGANY1A", "ESCENARIO_LLANURA"), (said.objectName, said.textId, said.scenery));
		Assert.Contains("ref:DALGANY1A:1", Settings.GetCurrentProfile().textRefs);
		Assert.False(Free());

		session.Key(KeyCode.Space);
		Until(session, () => !box.activeSelf, 3f);
		Assert.True(Free());
	}

	[Fact]
	public void ATwoPageTextTurnsPagesAndCompletesItsGroup()
	{
		AddText("T59ANT", "uno", "dos");
		StartGame();
		pergamino.textId = "text:/T59ANT";
		// The other text of the forge manual's group was read before.
		Settings.texts.Add(new SerializableSettings.Text { objectName = "Manual", textId = "T_MANUAL_FORJA1", scenery = "ESCENARIO_LLANURA" });

		ClickOn(pergamino.gameObject);
		Until(session, () => panel.opened, 5f);
		TextMesh pagina = panel.pagina.GetComponent<TextMesh>();
		Assert.Equal(("uno", "1/2"), (panel.texto.GetComponent<TextMesh>().text, pagina.text));
		Assert.Contains("LOGRO_MANFORJA", Settings.achievements);

		// The page buttons and the keys turn the pages; a click a little off centre leaves the text open.
		ClickOn(panel.GetComponentInChildren<InterfazTextosDownScript>().gameObject);
		Until(session, () => !panel.paging, 3f);
		Assert.Equal(("dos", "2/2"), (panel.texto.GetComponent<TextMesh>().text, pagina.text));
		Assert.Contains("ref:T59ANT:2", Settings.textRefs);
		session.Key(KeyCode.PageDown);
		Assert.False(panel.paging);
		Assert.Equal(1, panel.currentDesc);
		ClickOn(panel.GetComponentInChildren<InterfazTextosUpScript>().gameObject);
		Until(session, () => !panel.paging, 3f);
		Assert.Equal(("uno", 0), (panel.texto.GetComponent<TextMesh>().text, panel.currentDesc));
		session.Key(KeyCode.PageDown);
		Until(session, () => !panel.paging, 3f);
		session.Key(KeyCode.PageUp);
		Until(session, () => !panel.paging && panel.currentDesc == 0, 3f);
		ClickAt(session, panel.transform.position + new Vector3(1f, 0.5f, 0f));
		Assert.True(panel.opened);
	}

	[Fact]
	public void AKeyFinishesTheTypedLineBeforeGoingOnAndEscapeCutsTheTalkShort()
	{
		AddText("DANCIANO", "una linea bastante larga para escribirse despacio", "otra");
		StartGame();
		Settings.characters["Anciano"].textId = "text:/DANCIANO";
		ClickOn(anciano.GetComponent<ObjetoScript>().objetoEscenario);
		InterfazDialogosScript box = Globals.interfazDialogos.GetComponent<InterfazDialogosScript>();
		Until(session, () => box.texto.text.Length > 0, 3f);
		Assert.NotEqual("una linea bastante larga para escribirse despacio", box.texto.text);

		session.Key(KeyCode.Space);
		Assert.Equal("una linea bastante larga para escribirse despacio", box.texto.text);
		Assert.DoesNotContain("ref:DANCIANO:2", Settings.textRefs);
		session.Key(KeyCode.Space);
		Until(session, () => box.texto.text == "otra", 3f);

		session.Key(KeyCode.Escape);
		Assert.True(InterfazDialogosScript.aborted);
		Until(session, () => !box.gameObject.activeSelf, 3f);
		Assert.True(Free());
	}
}
