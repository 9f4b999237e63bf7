/*
 * Builds a game whose first scenery holds a door, a character and an essence object, each wired by
 * hand to its dynamic script, and checks what those scripts do on a new game, an action, a save
 * and load, and memento mori. The NewGame here shadows GameTest.NewGame: its callback fills the
 * fields that the tests and AssertClosed read afterwards. Combine runs a "combinar" action and
 * waits for the game to settle. AssertClosed holds the first states that both a new game and
 * memento mori must restore.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The scenery objects' own scripts, the IObjetoDinamico ones: RegisterStatus and Reset on a new game,
/// a load and memento mori (Settings.ResetDynamicObjects), and one action each of a door (PuertaMiradorScript),
/// a character (AdeptoPandilleroScript) and an essence object (BulboSinapticoScript).
/// </summary>
public class DynamicObjectTests : GameTest
{
	/// <summary>
	/// Set inside the NewGame callback, so they are valid only after NewGame has run in the same
	/// test.
	/// </summary>
	private ObjetoScript puerta, adepto, bulbo;
	private PuertaMiradorScript puertaScript;
	private BulboSinapticoScript bulboScript;

	/// <summary>A game under way whose first scenery holds the three objects, wired as the scene wires them.</summary>
	private HostSession NewGame()
	{
		// The callback runs while the game scene is built, so every object and listener is in
		// place before the game starts and its dynamic objects are registered.
		return GameTest.NewGame(g =>
		{
			puerta = SceneryObject(g, "PuertaMirador", 1f, 0.5f);
			puertaScript = GameScene.Add<PuertaMiradorScript>(puerta.gameObject);
			puertaScript.puerta = puerta;
			puertaScript.id = "Mirador";
			// The key is a child of the door, created inactive; AssertClosed expects the door's
			// usable object to be "LlavePlata".
			puertaScript.llavePlata = g.Fading("LlavePlata", puerta.gameObject, false);
			GameScene.Add<tk2dSpriteAnimator>(puertaScript.llavePlata);
			GameScene.Add<BoxCollider2D>(puerta.gameObject).size = new Vector2(0.1f, 0.1f);
			// Without this listener a "combinar" action on the door would not reach AbrirPuerta,
			// and the door status would stay "".
			puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionCombinar.AddPersistentListener(puertaScript.AbrirPuerta);

			adepto = SceneryObject(g, "AdeptoPandillero", -1f, 0.3f);
			// The status starts as "DIALOGO1". The character test then expects "usar" to move it
			// to "DIALOGO2A" and then to "DIALOGO2B".
			adepto.status = "DIALOGO1";
			AdeptoPandilleroScript ap = GameScene.Add<AdeptoPandilleroScript>(adepto.gameObject);
			GameScene.Add<SoundEventEmitter>(adepto.gameObject).eventPath = "event:/FX/Personajes/AdeptoPandillero_3D";
			ap.pandillero = adepto.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			GameScene.Add<tk2dSpriteAnimator>(adepto.objetoEscenario);
			ap.dialogo = GameScene.Add<PersonajeScript>(adepto.objetoEscenario);
			ap.dialogo.characterName = "AdeptoPandillero";
			ap.dialogo.textId = "text:/DADPABUR1";
			// "usar" on the character reaches Talk through this listener, which is how
			// DoAction("usar") starts the dialogue.
			ap.pandillero.accionUsar.AddPersistentListener(ap.Talk);

			bulbo = SceneryObject(g, "BulboSinaptico", 0.5f, -0.8f);
			bulboScript = GameScene.Add<BulboSinapticoScript>(bulbo.gameObject);
			bulboScript.bulbo = bulbo;
			bulboScript.anim = GameScene.Add<tk2dSpriteAnimator>(bulbo.objetoEscenario);
			bulboScript.frasco = g.Obj("Frasco", bulbo.gameObject, false);
			GameScene.Add<tk2dSpriteAnimator>(bulboScript.frasco);
			bulboScript.mascaraNoche = g.Obj("MascaraNoche", bulbo.gameObject);
			bulboScript.mascaraNocheFlores = g.Obj("MascaraNocheFlores", bulbo.gameObject, false);
			GameObject flor = g.Fading("Flor", bulbo.gameObject);
			bulboScript.flores = new[] { flor.GetComponent<MeshRenderer>() };
			// The listener goes on the scenery object that holds the animator, because that
			// object's ObjetoEscenarioScript gets the "combinar" action.
			bulboScript.anim.gameObject.GetComponent<ObjetoEscenarioScript>().accionCombinar.AddPersistentListener(bulboScript.UsarFrasco);
		});
	}

	/// <summary>
	/// Reads the status saved under the object's name, not the live ObjetoScript, so the checks
	/// show what a save would hold.
	/// </summary>
	private static string Status(string name) { return Settings.sceneryObjects[name].Status; }

	private static void Combine(HostSession s, ObjetoScript o, string inventoryObject)
	{
		o.objetoEscenarioScript.DoAction("combinar", inventoryObject);
		// Waits up to 60 seconds until navigation is back and the object is ready again, which
		// means the walk and the action have both finished.
		Until(s, () => NavegacionScript.navigation && o.objetoEscenarioScript.ready, 60f, true);
	}

	private void AssertClosed()
	{
		Assert.Equal("", Status("PuertaMirador"));
		Assert.Equal("LlavePlata", puerta.objetoEscenarioScript.usableWithObject);
		Assert.True(puerta.IsInteractiveOnScenery());
		Assert.Same(puerta.objetoEscenario.GetComponent<BoxCollider2D>(), puerta.pathCollider);
		Assert.Equal("FrascoAguaEncantada", bulbo.objetoEscenarioScript.usableWithObject);
		Assert.True(bulboScript.mascaraNoche.activeSelf);
		Assert.False(bulboScript.flores[0].enabled);
		Assert.False(bulboScript.IsEssenceActive());
	}

	[Fact]
	public void ANewGameRegistersAndResetsEveryDynamicObject()
	{
		NewGame();
		// Theirs, the scene's jade flask in ZonaQue and its quantum tunnel in Gnodromo.
		Assert.Equal(5, EscenariosScript.objetosDinamicos.Count);
		AssertClosed();
		Assert.Equal("BulboCerrado", bulboScript.anim.CurrentClip.name);
		Assert.Equal("DIALOGO1", Status("AdeptoPandillero"));
	}

	[Fact]
	public void TheDoorOpensWithTheKeyAndTheEssenceObjectBloomsWithTheFlask()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("FrascoAguaEncantada");

		Combine(s, puerta, "LlavePlata");
		Assert.Equal("COMBINADO_CON_ILLAVE", Status("PuertaMirador"));
		Assert.Null(puerta.objetoEscenarioScript.usableWithObject);
		Assert.False(puerta.IsInteractiveOnScenery());
		Assert.Same(puerta.GetComponent<BoxCollider2D>(), puerta.pathCollider);

		Combine(s, bulbo, "FrascoAguaEncantada");
		Assert.True(bulboScript.IsEssenceActive());
		Assert.DoesNotContain("FrascoAguaEncantada", Settings.inventoryObjects);
		Assert.True(bulboScript.flores[0].enabled);
		Assert.False(bulboScript.mascaraNoche.activeSelf);
	}

	[Fact]
	public void TheCharacterTalksItsLinesInTurnAndALoadBringsBackTheSavedTurn()
	{
		HostSession s = NewGame();
		ObjetoEscenarioScript oe = adepto.objetoEscenarioScript;

		oe.DoAction("usar");
		s.RunSeconds(1f);
		Assert.True(Globals.interfazDialogos.activeSelf);
		Assert.Equal("text:/DADPABUR1", Settings.characters["AdeptoPandillero"].textId);
		Until(s, () => NavegacionScript.navigation && oe.ready, 60f, true);
		Assert.Equal("DIALOGO2A", Status("AdeptoPandillero"));
		// The returned string is the whole saved game, and Settings.LoadGame takes it back later.
		string saved = Settings.SaveGame();

		oe.DoAction("usar");
		Until(s, () => NavegacionScript.navigation && oe.ready, 60f, true);
		Assert.Equal("text:/DADPABUR2A", Settings.characters["AdeptoPandillero"].textId);
		Assert.Equal("DIALOGO2B", Status("AdeptoPandillero"));

		Settings.LoadGame(saved);
		// The test calls the current scenery's Init itself after the load, and the state checks
		// that follow depend on it.
		EscenariosScript.dictionary[Settings.scenery].Init();
		Assert.Equal("DIALOGO2A", Status("AdeptoPandillero"));
		AssertClosed();
	}

	[Fact]
	public void ALoadAndMementoMoriResetTheObjectsToTheirStates()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("FrascoAguaEncantada");
		Combine(s, puerta, "LlavePlata");
		Combine(s, bulbo, "FrascoAguaEncantada");
		string saved = Settings.SaveGame();

		// Memento mori takes them back to their first states.
		Settings.memento = Settings.mementoMori = true;
		// With both memento flags set, R starts memento mori; the test then waits up to 60 seconds
		// for navigation to come back.
		s.Key(KeyCode.R);
		Until(s, () => NavegacionScript.navigation, 60f, true);
		AssertClosed();

		// The save made before brings the open door and the bloomed bulb back.
		Settings.LoadGame(saved);
		EscenariosScript.dictionary[Settings.scenery].Init();
		Assert.Equal("COMBINADO_CON_ILLAVE", Status("PuertaMirador"));
		Assert.False(puerta.IsInteractiveOnScenery());
		Assert.True(bulboScript.IsEssenceActive());
		Assert.Equal("BulboAbierto", bulboScript.anim.CurrentClip.name);
		Assert.True(bulboScript.flores[0].enabled);
	}
}
