/*
 * Runs a StoryTest scene with one street lamp that can be listened to and meditated on, and drives
 * it by clicks and keys. Listening stores the lamp's formula in Settings.formulas, meditation
 * shows the lamp's meditation form, and a click on it moves its essences into Settings.essences.
 * In the essence inventory, essences go into a recipient that forging either turns into an object
 * or spends. Each test waits with Until for interaction to be free, then checks Settings and the
 * inventory's slots. OpenInventory and MeditationObject are the helpers the tests and the
 * constructor share.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Listening to an object (its formula learnt), meditating, extracting its essence, and forging with the
/// essence inventory.
/// </summary>
public class EssenceTests : StoryTest
{
	/// <summary>
	/// Built anew for each test, since xUnit constructs the class once per test.
	/// </summary>
	private readonly ObjetoScript farola;
	private readonly InventarioEsenciasScript inventory;

	public EssenceTests()
	{
		inventory = scene.gameInit.inventarioEsencias.GetComponent<InventarioEsenciasScript>();

		// A street lamp that sounds the light-seed formula and holds three light essences.
		farola = SceneryObject("Farola", new Vector2(1.2f, 0.4f), "escuchar");
		ObjetoEscucharScript listen = GameScene.Add<ObjetoEscucharScript>(farola.objetoEscenario);
		listen.sonidos = new[] { "event:/FX/Objetos/Farola" };
		listen.duraciones = new[] { 0.5f };
		listen.formula = "SemillaLuz";
		// Hooks Execute to the lamp's escuchar action, so clicking the lamp runs the listen.
		farola.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionEscuchar.AddPersistentListener(listen.Execute);
		// The meditation form holds three Luz essences for extraction.
		ObjetoMeditacionScript med = MeditationObject(farola, 1.2f, 0.4f);
		med.esencia = "Luz";
		med.cantidad = 3;
		med.tipoEsenciaInicial = "abierta";
	}

	[Fact]
	public void ListeningTeachesTheFormulaAndMeditationExtractsTheEssence()
	{
		StartGame();
		ClickOn(farola.objetoEscenario);
		Until(session, () => Settings.sceneryObjects["Farola"].listened && Free(), 5f);
		// The formula is stored as a '#'-joined record that ends in the first scenery; its third
		// field and the scenery's text are what the heard slot shows later.
		Assert.Equal("Farola#Farola#E_D_MAR#" + GameScene.FirstScenery, Settings.formulas["SemillaLuz"]);

		// The essence's collider is enabled only once meditation has shown it, so the click waits
		// for that.
		session.Key(KeyCode.M);
		BoxCollider2D essence = farola.objetoMeditacion.GetComponent<BoxCollider2D>();
		Until(session, () => essence.enabled && !InterfacesCaminanteScript.interactionLock, 8f);
		ClickOn(farola.objetoMeditacion);
		// Extraction hides the meditation form, moves all three essences to the walker and leaves
		// the lamp with none.
		Until(session, () => !farola.objetoMeditacion.activeSelf && !InterfacesCaminanteScript.interactionLock, 10f);
		Assert.Equal(3, Settings.essences["Luz"]);
		Assert.Equal(0, Settings.essenceObjects["Farola"].amount);

		// The heard formula's slot names the object and where it was heard; a click selects it.
		AddText("FORJA_FORMULA_ESCUCHADA", "{0} - {1}");
		OpenInventory(true);
		FormulaEscuchadaSlot heard = inventory.formulasEscuchadas[0];
		PointAt(session, heard.transform.position);
		// With the format "{0} - {1}", the slot joins the formula's third field and the scenery's
		// text id.
		Assert.Equal("E_D_MAR - ESCENARIO_LLANURA", Globals.textoDescripcionInv.GetComponent<TextMesh>().text);
		ClickOn(heard.gameObject);
		Assert.True(heard.selected);
		Assert.Equal(1, inventory.selectedIndex);

		// Escape closes the inventory, then the meditation.
		session.Key(KeyCode.Escape);
		// The first Escape closes only the inventory; meditation ends with the second.
		Until(session, () => !InterfacesCaminanteScript.essencesInv && !InterfacesCaminanteScript.interactionLock, 8f);
		session.Key(KeyCode.Escape);
		Until(session, Free, 5f);
		Assert.False(InterfacesCaminanteScript.meditation);
	}

	[Fact]
	public void ForgingTheRightEssencesMakesTheObject()
	{
		StartGame();
		// Two of each ingredient are stocked, so one forge leaves one of each.
		Settings.formulas["SemillaLuz"] = "Farola#Farola#E_D_MAR#" + GameScene.FirstScenery;
		foreach (string e in new[] { "Fluido", "Inocencia", "Luz" }) Settings.AddEssence(e, 2);
		OpenInventory();

		// Each click moves one essence into the recipient in click order; a full recipe shows the
		// confirm button.
		for (int i = 0; i < 3; i++) ClickOn(inventory.essences[i]);
		Assert.Equal(new List<string> { "Fluido", "Inocencia", "Luz" }, inventory.formula);
		Assert.True(inventory.confirmButton.activeSelf);
		ClickOn(inventory.confirmButton);

		Until(session, () => Free() && !InterfacesCaminanteScript.meditation, 10f);
		// A successful forge records SemillaLuz as forged, drops its heard formula and creates
		// exactly one object in Globals.objetos, marked forged and already listened to.
		Assert.Equal(new List<string> { "SemillaLuz" }, Settings.forgedObjects);
		Assert.False(Settings.formulas.ContainsKey("SemillaLuz"));
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 1 }, { "Inocencia", 1 }, { "Luz", 1 } }, Settings.essences);
		ObjetoScript forged = Assert.Single(Globals.objetos.GetComponentsInChildren<ObjetoScript>());
		Assert.Equal(("SemillaLuz", GameScene.FirstScenery), (forged.objectName, forged.escenario));
		Assert.True(forged.objetoEscenarioScript.forged);
		Assert.True(Settings.sceneryObjects["SemillaLuz"].listened);
		// It lies beside the walker (under the meditating walker's forge collider), and a click takes it.
		Assert.Equal(0f, Vector2.Distance(Globals.caminante.transform.position + new Vector3(0f, -0.07f, 0f), forged.transform.position), 4);
		ClickOn(forged.objetoEscenario);
		Until(session, () => Settings.inventoryObjects.Contains("SemillaLuz") && Free(), 10f);

		// A recipe wants all its essences, each itself: none, a part or a fragment of one's name make nothing.
		Formula recipe = Globals.formulas.Find(f => f.result == "SemillaLuz");
		Assert.Null(recipe.Cook(new List<string>()));
		Assert.Null(recipe.Cook(new List<string> { "Luz" }));
		Assert.Null(recipe.Cook(new List<string> { "Fluido", "Inocencia", "Lu" }));
	}

	[Fact]
	public void AFailedForgeSpendsTheEssencesAndTheEssencePagesTurn()
	{
		StartGame();
		foreach (string e in new[] { "Amor", "Apertura", "Caos", "Espacio", "Fluido", "Inocencia", "Metal" }) Settings.AddEssence(e, 1);
		OpenInventory();

		// Pointing at an essence names it; the seventh is on the second page.
		TextMesh description = Globals.textoDescripcionInv.GetComponent<TextMesh>();
		PointAt(session, inventory.essences[0].transform.position);
		Assert.Equal("I_ESENCIA_AMOR", description.text);
		ClickOn(inventory.downButton);
		Assert.Equal(1, Globals.essencePage);
		// Slot 0 of page 1 is the seventh essence, so each page holds six.
		PointAt(session, inventory.essences[0].transform.position);
		Assert.Equal("I_ESENCIA_METAL", description.text);
		ClickOn(inventory.essences[0]);
		ClickOn(inventory.upButton);
		Assert.Equal(0, Globals.essencePage);
		// Back on page 0, slots 4 and 5 are Fluido and Inocencia; the recipient keeps click order,
		// so Metal stays first.
		ClickOn(inventory.essences[4]);
		ClickOn(inventory.essences[5]);
		Assert.Equal(new List<string> { "Metal", "Fluido", "Inocencia" }, inventory.formula);
		// No recipe matches, so confirming spends all three: their keys leave Settings.essences,
		// the recipient empties, nothing is forged, the inventory stays open and an autosave is
		// flagged.
		ClickOn(inventory.confirmButton);
		Until(session, () => !InterfacesCaminanteScript.interactionLock, 5f);
		Assert.Equal(new Dictionary<string, int> { { "Amor", 1 }, { "Apertura", 1 }, { "Caos", 1 }, { "Espacio", 1 } }, Settings.essences);
		Assert.Empty(inventory.formula);
		Assert.Empty(Settings.forgedObjects);
		Assert.True(InterfacesCaminanteScript.essencesInv);
		Assert.True(Settings.autosave);
	}

	[Fact]
	public void MeditationShowsNoEssenceOfAnObjectNotListenedTo()
	{
		StartGame();
		session.Key(KeyCode.M);
		Until(session, () => InterfacesCaminanteScript.meditation && !InterfacesCaminanteScript.interactionLock, 8f);
		// The lamp was never listened to, so its meditation form stays hidden and nothing can be
		// extracted.
		Assert.False(farola.objetoMeditacion.activeSelf);
		session.Key(KeyCode.Escape);
		Until(session, Free, 5f);
		Assert.Empty(Settings.essences);
	}

	[Fact]
	public void AnIngredientClickedGoesBackAndALearntFormulaFillsTheRecipient()
	{
		StartGame();
		// Marking SemillaLuz as forged makes it the first learnt formula in the inventory.
		Settings.forgedObjects.Add("SemillaLuz");
		foreach (string e in new[] { "Fluido", "Inocencia", "Luz", "Metal" }) Settings.AddEssence(e, 1);
		OpenInventory();

		// Slot 3 is Metal: clicking it takes it from the stock into the recipient, and clicking
		// the recipient slot puts it back.
		ClickOn(inventory.essences[3]);
		Assert.Equal(0, Settings.essences["Metal"]);
		ClickOn(inventory.recipient[0]);
		Assert.Empty(inventory.formula);
		Assert.Equal(1, Settings.essences["Metal"]);

		// A learnt formula swaps what is in the recipient for its own essences, taken from the stock.
		ClickOn(inventory.essences[3]);
		ClickOn(inventory.formulasAprendidas[0].gameObject);
		// Metal goes back to the stock and the recipe's three are taken, so their counts drop to 0
		// but their keys stay.
		Assert.Equal(new List<string> { "Fluido", "Inocencia", "Luz" }, inventory.formula);
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 0 }, { "Inocencia", 0 }, { "Luz", 0 }, { "Metal", 1 } }, Settings.essences);
		Assert.True(inventory.confirmButton.activeSelf);

		// Closing the inventory gives the recipient's essences back.
		session.Key(KeyCode.Escape);
		Until(session, () => !InterfacesCaminanteScript.essencesInv && !InterfacesCaminanteScript.interactionLock, 8f);
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 1 }, { "Inocencia", 1 }, { "Luz", 1 }, { "Metal", 1 } }, Settings.essences);
	}

	// --- the scene's parts ------------------------------------------------------------------------------

	private void OpenInventory(bool meditating = false)
	{
		// A test that is already meditating passes true, so M is not pressed a second time.
		if (!meditating) session.Key(KeyCode.M);
		Until(session, () => InterfacesCaminanteScript.meditation && !InterfacesCaminanteScript.interactionLock, 8f);
		// The meditating walker, pointed at and clicked, opens the essences.
		ClickAt(session, Globals.caminante.transform.position);
		// Pointing at the meditating walker shows FORJA_ABRIR before the inventory opens.
		Assert.Equal("FORJA_ABRIR", Globals.textoIdentificacion.GetComponent<TextMesh>().text);
		Until(session, () => InterfacesCaminanteScript.essencesInv && !InterfacesCaminanteScript.interactionLock, 8f);
	}

	/// The object's meditation form (hidden until meditation shows it): its collider, effects, aura and the
	/// essence that flies to the walker.
	private ObjetoMeditacionScript MeditationObject(ObjetoScript os, float x, float y)
	{
		// Every part starts inactive, and the collider starts disabled; the extraction test waits
		// for it to be enabled.
		GameObject med = scene.Fading("Meditacion", os.gameObject, false);
		GameScene.At(med, x, y);
		GameScene.Add<BoxCollider2D>(med).size = new Vector2(0.3f, 0.3f);
		med.GetComponent<BoxCollider2D>().enabled = false;
		ObjetoMeditacionScript m = GameScene.Add<ObjetoMeditacionScript>(med);
		m.efectos = scene.Fading("Efectos", med, false);
		GameScene.Add<tk2dSpriteAnimator>(m.efectos);
		m.aura = scene.Fading("Aura", med, false);
		m.efectoForjado = scene.Obj("EfectoForjado", med, false);
		GameScene.Add<tk2dSpriteAnimator>(m.efectoForjado);
		m.esenciaObj = scene.Fading("Esencia", med, false);
		GameScene.Add<tk2dSpriteAnimator>(m.esenciaObj);
		GameScene.Off(GameScene.Add<MovingScript>(m.esenciaObj));
		// Linking the form to the object lets tests reach it through objetoMeditacion.
		os.objetoMeditacion = med;
		return m;
	}
}
