using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Listening to an object (its formula learnt), meditating, extracting its essence, and forging with the
/// essence inventory.
/// </summary>
public class EssenceTests : StoryTest
{
	private readonly ObjetoScript farola;
	private readonly InventarioEsenciasScript inventory;
	private readonly GameObject prefabs;

	public EssenceTests()
	{
		// The scene's meditation switch (the dev panel's flag that a new game copies to Settings.meditation).
		scene.main.GetComponent<DevController>().meditation = true;
		inventory = scene.gameInit.inventarioEsencias.GetComponent<InventarioEsenciasScript>();

		// A street lamp that sounds the light-seed formula and holds three light essences.
		farola = SceneryObject("Farola", new Vector2(1.2f, 0.4f), "escuchar");
		ObjetoEscucharScript listen = GameScene.Add<ObjetoEscucharScript>(farola.objetoEscenario);
		listen.sonidos = new[] { "event:/FX/Objetos/Farola" };
		listen.duraciones = new[] { 0.5f };
		listen.formula = "SemillaLuz";
		farola.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionEscuchar.AddPersistentListener(listen.Execute);
		ObjetoMeditacionScript med = MeditationObject(farola, 1.2f, 0.4f);
		med.esencia = "Luz";
		med.cantidad = 3;
		med.tipoEsenciaInicial = "abierta";

		// The forgeable light seed, as the game's inventory objects hold it (a prefab the forge instantiates).
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		ObjetoScript semilla = ForgeableObject("SemillaLuz");
		scene.objetos.GetComponent<ObjetosScript>().inventoryObjects = new[] { semilla };

		// The texts resource has no essence names yet (I_ESENCIA_*): placeholders for the ones shown here.
		foreach (string e in new[] { "Luz", "Fluido", "Inocencia", "Metal" }) AddText("I_ESENCIA_" + e.ToUpper(), e);
		// Its inventory text: the name, then the description.
		AddText("ISEMILLALUZ", "Semilla de luz", "Una semilla que brilla");
	}

	[Fact]
	public void ListeningTeachesTheFormulaAndMeditationExtractsTheEssence()
	{
		StartGame();
		ClickOn(farola.objetoEscenario);
		Assert.True(RunUntil(() => Settings.sceneryObjects["Farola"].listened && Free(), 5f));
		Assert.Equal("Farola#Farola#E_D_MAR#" + GameScene.FirstScenery, Settings.formulas["SemillaLuz"]);

		session.Key(KeyCode.M);
		BoxCollider2D essence = farola.objetoMeditacion.GetComponent<BoxCollider2D>();
		Assert.True(RunUntil(() => essence.enabled && !InterfacesCaminanteScript.interactionLock, 8f));
		ClickOn(farola.objetoMeditacion);
		Assert.True(RunUntil(() => !farola.objetoMeditacion.activeSelf && !InterfacesCaminanteScript.interactionLock, 10f));
		Assert.Equal(3, Settings.essences["Luz"]);
		Assert.Equal(0, Settings.essenceObjects["Farola"].amount);

		session.Key(KeyCode.Escape);
		Assert.True(RunUntil(Free, 5f));
		Assert.False(InterfacesCaminanteScript.meditation);
	}

	[Fact]
	public void ForgingTheRightEssencesMakesTheObject()
	{
		StartGame();
		Settings.formulas["SemillaLuz"] = "Farola#Farola#E_D_MAR#" + GameScene.FirstScenery;
		foreach (string e in new[] { "Fluido", "Inocencia", "Luz" }) Settings.AddEssence(e, 2);
		OpenInventory();

		for (int i = 0; i < 3; i++) ClickOn(inventory.essences[i]);
		Assert.Equal(new List<string> { "Fluido", "Inocencia", "Luz" }, inventory.formula);
		Assert.True(inventory.confirmButton.activeSelf);
		ClickOn(inventory.confirmButton);

		Assert.True(RunUntil(() => Free() && !InterfacesCaminanteScript.meditation, 10f));
		Assert.Equal(new List<string> { "SemillaLuz" }, Settings.forgedObjects);
		Assert.False(Settings.formulas.ContainsKey("SemillaLuz"));
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 1 }, { "Inocencia", 1 }, { "Luz", 1 } }, Settings.essences);
		ObjetoScript forged = Assert.Single(Globals.objetos.GetComponentsInChildren<ObjetoScript>());
		Assert.Equal(("SemillaLuz", GameScene.FirstScenery), (forged.objectName, forged.escenario));
		Assert.True(forged.objetoEscenarioScript.forged);
		Assert.True(Settings.sceneryObjects["SemillaLuz"].listened);
	}

	[Fact]
	public void AFailedForgeSpendsTheEssences()
	{
		StartGame();
		foreach (string e in new[] { "Fluido", "Inocencia", "Metal" }) Settings.AddEssence(e, 1);
		OpenInventory();

		for (int i = 0; i < 3; i++) ClickOn(inventory.essences[i]);
		ClickOn(inventory.confirmButton);
		Assert.True(RunUntil(() => !InterfacesCaminanteScript.interactionLock, 5f));
		Assert.Empty(Settings.essences);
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
		Assert.True(RunUntil(() => InterfacesCaminanteScript.meditation && !InterfacesCaminanteScript.interactionLock, 8f));
		Assert.False(farola.objetoMeditacion.activeSelf);
		session.Key(KeyCode.Escape);
		Assert.True(RunUntil(Free, 5f));
		Assert.Empty(Settings.essences);
	}

	[Fact]
	public void AnIngredientClickedGoesBackAndALearntFormulaFillsTheRecipient()
	{
		StartGame();
		Settings.forgedObjects.Add("SemillaLuz");
		foreach (string e in new[] { "Fluido", "Inocencia", "Luz", "Metal" }) Settings.AddEssence(e, 1);
		OpenInventory();

		ClickOn(inventory.essences[3]);
		Assert.Equal(0, Settings.essences["Metal"]);
		ClickOn(inventory.recipient[0]);
		Assert.Empty(inventory.formula);
		Assert.Equal(1, Settings.essences["Metal"]);

		// A learnt formula swaps what is in the recipient for its own essences, taken from the stock.
		ClickOn(inventory.essences[3]);
		ClickOn(inventory.formulasAprendidas[0].gameObject);
		Assert.Equal(new List<string> { "Fluido", "Inocencia", "Luz" }, inventory.formula);
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 0 }, { "Inocencia", 0 }, { "Luz", 0 }, { "Metal", 1 } }, Settings.essences);
		Assert.True(inventory.confirmButton.activeSelf);

		// Closing the inventory gives the recipient's essences back.
		session.Key(KeyCode.Escape);
		Assert.True(RunUntil(() => !InterfacesCaminanteScript.essencesInv && !InterfacesCaminanteScript.interactionLock, 8f));
		Assert.Equal(new Dictionary<string, int> { { "Fluido", 1 }, { "Inocencia", 1 }, { "Luz", 1 }, { "Metal", 1 } }, Settings.essences);
	}

	// --- the scene's parts ------------------------------------------------------------------------------

	private void OpenInventory()
	{
		session.Key(KeyCode.M);
		Assert.True(RunUntil(() => InterfacesCaminanteScript.meditation && !InterfacesCaminanteScript.interactionLock, 8f));
		session.Key(KeyCode.M);
		Assert.True(RunUntil(() => InterfacesCaminanteScript.essencesInv && !InterfacesCaminanteScript.interactionLock, 8f));
	}

	/// The object's meditation form (hidden until meditation shows it): its collider, effects, aura and the
	/// essence that flies to the walker.
	private ObjetoMeditacionScript MeditationObject(ObjetoScript os, float x, float y)
	{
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
		os.objetoMeditacion = med;
		return m;
	}

	/// An inventory object the forge makes: its prefab with the scenery and meditation forms.
	private ObjetoScript ForgeableObject(string name)
	{
		GameObject root = new GameObject(name);
		root.transform.SetParent(prefabs.transform, false);
		ObjetoScript os = GameScene.Add<ObjetoScript>(root);
		os.objectName = name;
		os.prefab = root.transform;
		os.spriteInventario = "I" + name;
		os.inventarioTextoId = "I" + name.ToUpper();
		os.escenarioTextoId = "E_D_MAR";
		GameObject esc = scene.Fading("Escenario", root, false);
		GameScene.Add<BoxCollider2D>(esc).size = new Vector2(0.3f, 0.3f);
		ObjetoEscenarioScript oe = GameScene.Add<ObjetoEscenarioScript>(esc);
		oe.allowedActions = new[] { "coger" };
		oe.navigationPoint = scene.Obj("PuntoNavegacion", esc);
		oe.efectos = scene.Fading("Efectos", esc, false);
		GameScene.Add<tk2dSpriteAnimator>(oe.efectos);
		oe.aura = scene.Fading("Aura", esc, false);
		GameScene.Add<ObjetoObservarScript>(esc);
		GameScene.Off(GameScene.Add<ObjetoLevitacionScript>(esc));
		os.objetoEscenario = esc;
		ObjetoMeditacionScript med = MeditationObject(os, 0f, 0f);
		med.tipoEsenciaInicial = "cerrada";
		return os;
	}
}
