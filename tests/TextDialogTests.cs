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

	/// Loads the scene, waits for the main menu and starts a new game (intro lines skipped).
	protected void StartGame()
	{
		scene.Activate();
		RunUntil(() => MenuScript.interaction && session.CurrentMenu() != null, 20f);
		DevController._skipIntro = true;
		for (int i = 0; i < 2000 && !Globals.gameStarted; i++)
		{
			if (MenuScript.interaction) scene.menuScript.ComenzarPartida();
			session.Frame();
		}
		Assert.True(RunUntil(Free, 20f), "the new game never gave the walker control");
	}

	protected static bool Free() { return NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock; }

	/// Runs frames until the condition holds (true) or the game time runs out (false).
	protected bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += HostSession.FrameTime)
		{
			if (condition()) return true;
			session.Frame();
		}
		return condition();
	}

	/// The pointer over a world point (two frames for the hover).
	protected void PointAt(Vector3 world)
	{
		Vector3 p = Globals.cam.WorldToScreenPoint(world);
		session.Mouse(p.x, p.y);
		session.Frame();
		session.Frame();
	}

	/// The pointer over a world point, then a left click there.
	protected void ClickAt(Vector3 world)
	{
		PointAt(world);
		session.Click();
	}

	protected void ClickOn(GameObject go) { ClickAt(go.transform.position); }

	/// A scenery object of the first scenery (before StartGame): the object and its scenery sprite with a
	/// collider, the actions it allows and its description.
	protected ObjetoScript SceneryObject(string name, Vector2 position, params string[] actions)
	{
		GameObject root = scene.Obj(name, scene.firstScenery.baseObjetosActiva);
		ObjetoScript os = GameScene.Add<ObjetoScript>(root);
		os.objectName = name;
		os.escenario = GameScene.FirstScenery;
		os.escenarioTextoId = "E_D_MAR";
		GameObject esc = scene.Fading("Escenario", root);
		esc.transform.localPosition = position;
		GameScene.Add<BoxCollider2D>(esc).size = new Vector2(0.3f, 0.3f);
		ObjetoEscenarioScript oe = GameScene.Add<ObjetoEscenarioScript>(esc);
		oe.allowedActions = actions;
		oe.navigationPoint = scene.Obj("PuntoNavegacion", esc);
		oe.efectos = scene.Fading("Efectos", esc, false);
		GameScene.Add<tk2dSpriteAnimator>(oe.efectos);
		oe.aura = scene.Fading("Aura", esc, false);
		GameScene.Add<ObjetoObservarScript>(esc);
		os.objetoEscenario = esc;
		return os;
	}

	/// A text of the given pages in every language, as the texts resource holds it.
	protected static void AddText(string id, params string[] pages)
	{
		string[,] rows = new string[pages.Length, 2];
		for (int i = 0; i < pages.Length; i++) rows[i, 0] = pages[i];
		Globals.texts[id] = new Dictionary<string, string[,]> { { "en", rows }, { "es", rows } };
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
		Assert.True(RunUntil(() => panel.opened, 5f));
		Assert.Equal("TDEMO", panel.texto.GetComponent<TextMesh>().text);
		SerializableSettings.Text read = Assert.Single(Settings.texts);
		Assert.Equal(("Pergamino", "TDEMO", "ESCENARIO_LLANURA"), (read.objectName, read.textId, read.scenery));
		Assert.Contains(read, Settings.GetCurrentProfile().texts);
		Assert.Contains("ref:TDEMO:1", Settings.textRefs);

		session.Key(KeyCode.Escape);
		Assert.True(RunUntil(() => !panel.gameObject.activeSelf, 3f));
		Assert.True(Free());
		Assert.True(pergamino.GetComponent<ObjetoEscenarioScript>().ready);
	}

	[Fact]
	public void TalkingShowsTheCharactersLinesAndRecordsTheDialog()
	{
		StartGame();
		GameObject box = Globals.interfazDialogos;
		ClickOn(anciano.GetComponent<ObjetoScript>().objetoEscenario);
		Assert.True(RunUntil(() => box.activeSelf, 3f));
		TextMesh texto = box.GetComponent<InterfazDialogosScript>().texto;
		Assert.True(RunUntil(() => texto.text == "DALGANY1A", 5f));
		SerializableSettings.Text said = Assert.Single(Settings.dialogs);
		Assert.Equal(("Anciano", "DALGANY1A", "ESCENARIO_LLANURA"), (said.objectName, said.textId, said.scenery));
		Assert.Contains("ref:DALGANY1A:1", Settings.GetCurrentProfile().textRefs);
		Assert.False(Free());

		session.Key(KeyCode.Space);
		Assert.True(RunUntil(() => !box.activeSelf, 3f));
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
		Assert.True(RunUntil(() => panel.opened, 5f));
		TextMesh pagina = panel.pagina.GetComponent<TextMesh>();
		Assert.Equal(("uno", "1/2"), (panel.texto.GetComponent<TextMesh>().text, pagina.text));
		Assert.Contains("LOGRO_MANFORJA", Settings.achievements);

		// The page buttons and the keys turn the pages; a click a little off centre leaves the text open.
		ClickOn(panel.GetComponentInChildren<InterfazTextosDownScript>().gameObject);
		Assert.True(RunUntil(() => !panel.paging, 3f));
		Assert.Equal(("dos", "2/2"), (panel.texto.GetComponent<TextMesh>().text, pagina.text));
		Assert.Contains("ref:T59ANT:2", Settings.textRefs);
		session.Key(KeyCode.PageDown);
		Assert.False(panel.paging);
		Assert.Equal(1, panel.currentDesc);
		ClickOn(panel.GetComponentInChildren<InterfazTextosUpScript>().gameObject);
		Assert.True(RunUntil(() => !panel.paging, 3f));
		Assert.Equal(("uno", 0), (panel.texto.GetComponent<TextMesh>().text, panel.currentDesc));
		session.Key(KeyCode.PageDown);
		Assert.True(RunUntil(() => !panel.paging, 3f));
		session.Key(KeyCode.PageUp);
		Assert.True(RunUntil(() => !panel.paging && panel.currentDesc == 0, 3f));
		ClickAt(panel.transform.position + new Vector3(1f, 0.5f, 0f));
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
		Assert.True(RunUntil(() => box.texto.text.Length > 0, 3f));
		Assert.NotEqual("una linea bastante larga para escribirse despacio", box.texto.text);

		session.Key(KeyCode.Space);
		Assert.Equal("una linea bastante larga para escribirse despacio", box.texto.text);
		Assert.DoesNotContain("ref:DANCIANO:2", Settings.textRefs);
		session.Key(KeyCode.Space);
		Assert.True(RunUntil(() => box.texto.text == "otra", 3f));

		session.Key(KeyCode.Escape);
		Assert.True(InterfazDialogosScript.aborted);
		Assert.True(RunUntil(() => !box.gameObject.activeSelf, 3f));
		Assert.True(Free());
	}
}
