using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 13 (issue 10): the object inventory. Taking a scenery object (ObjetoCogerScript, refused at
/// Globals.inventoryMax), dropping it and using it on oneself from the top bar's inventory (InventarioObjetosScript),
/// and the chest (ArconLongevo, InterfazArconScript, ArconSlot, ArconBotonCoger, ArconBotonDejar).
/// </summary>
public class InventoryTests : GameTest
{
	private ObjetoScript llave;
	private ObjetoScript arcon;
	private InterfazArconScript chest;

	/// <summary>
	/// A game under way whose scenery holds a key to take (next to where the walker wakes up) and a chest (the scene's
	/// jade flask in ZonaQue registers the spots a dropped object is checked against); the key, a rope and the night
	/// lamp are inventory objects.
	/// </summary>
	private HostSession NewGame()
	{
		return GameTest.NewGame(g =>
		{
			AddText("O_LLAVE", "LLAVE_1");
			AddText("O_CUERDA", "CUERDA_1");
			AddText("O_LAMPARA", "LAMPARA_1");
			GameObject prefabs = Prefabs();
			g.objetos.GetComponent<ObjetosScript>().inventoryObjects = new[]
			{
				Item(g, prefabs, "Llave", "O_LLAVE"),
				Item(g, prefabs, "Cuerda", "O_CUERDA"),
				Item(g, prefabs, "LamparaNocturna", "O_LAMPARA", true),
			};

			llave = SceneryObject(g, "Llave", 1.6f, -0.2f, "O_LLAVE", new string[0]);
			Takeable(g, llave);

			arcon = SceneryObject(g, "ArconLongevo", 0.6f, 0.6f, "O_CUERDA", new[] { "usar" });
			ArconLongevo al = GameScene.Add<ArconLongevo>(arcon.objetoEscenario);
			al.anim = GameScene.Add<tk2dSpriteAnimator>(arcon.objetoEscenario);
			al.arcon = arcon.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			al.arcon.accionUsar.AddPersistentListener(al.OpenVault);
			chest = g.gameInit.interfazArcon.GetComponent<InterfazArconScript>();
		});
	}

	private static List<ObjetoScript> Dropped()
	{
		List<ObjetoScript> list = new List<ObjetoScript>();
		foreach (Transform t in Globals.objetos.transform) list.Add(t.GetComponent<ObjetoScript>());
		return list;
	}

	/// <summary>The pointer up to the top edge until the bar with the inventory is down.</summary>
	private InventarioObjetosScript OpenBar(HostSession s)
	{
		s.Mouse(960f, 1075f);
		Until(s, () => BarraSuperiorScript.opened, 3f);
		return Globals.inventarioObjetos.GetComponent<InventarioObjetosScript>();
	}

	/// <summary>The pointer over a slot or button of the bar (a frame for the bar to answer), then maybe a click.</summary>
	private static void Press(HostSession s, GameObject go, bool click = true)
	{
		PointAt(s, go.transform.position);
		s.Frame();
		if (click) s.Click();
	}

	private static GameObject Button(BarraSuperiorScript.BUTTONS b) { return Globals.barraOpciones.GetComponent<BarraSuperiorScript>().buttons[(int)b]; }

	[Fact]
	public void ATakenObjectGoesIntoTheInventoryAndADroppedOneLiesAtTheWalkersFeet()
	{
		HostSession s = NewGame();
		Act(s, llave);
		Until(s, () => Settings.inventoryObjects.Contains("Llave") && Free());
		Assert.False(llave.IsVisibleOnScenery());
		Assert.False(llave.IsInteractiveOnScenery());
		Until(s, () => Settings.GetCurrentProfile().autosaved.inventoryObjects.Count > 0, 2f);
		Assert.Equal(new List<string> { "Llave" }, Settings.GetCurrentProfile().autosaved.inventoryObjects);

		InventarioObjetosScript inventory = OpenBar(s);
		// The slot pointed at describes the key, a click selects it, and the bar's drop button drops it.
		Press(s, inventory.slots[0], false);
		Assert.Equal("LLAVE_1", Globals.textoDescripcionInv.GetComponent<TextMesh>().text);
		Press(s, inventory.slots[0]);
		Assert.True(BarraSuperiorScript.soltar);
		Press(s, Button(BarraSuperiorScript.BUTTONS.SOLTAR), false);
		Assert.Equal("BOTON_SOLTAR LLAVE_1", Shown());
		Press(s, Button(BarraSuperiorScript.BUTTONS.SOLTAR));
		Until(s, () => Free() && Dropped().Count == 1, 8f);
		Assert.Empty(Settings.inventoryObjects);
		ObjetoScript dropped = Dropped()[0];
		Assert.Equal("Llave", dropped.objectName);
		Assert.Equal(GameScene.FirstScenery, dropped.escenario);
		Assert.Equal((Vector2)Globals.caminante.transform.position, (Vector2)dropped.transform.position);
		Assert.True(dropped.objetoEscenario.activeInHierarchy);
		s.RunSeconds(1f);
		Assert.True(dropped.objetoEscenarioScript.ready);
		Assert.False(dropped.objetoEscenarioScript.aura.activeSelf);
	}

	[Fact]
	public void AFullInventoryRefusesTheObject()
	{
		HostSession s = NewGame();
		for (int i = 0; i < Globals.inventoryMax; i++) Settings.inventoryObjects.Add("Cuerda");
		Act(s, llave);
		Until(s, () => Shown() == "INVENTARIO_LLENO", 5f);
		Until(s, Free, 4f);
		Assert.Equal(Globals.inventoryMax, Settings.inventoryObjects.Count);
		Assert.DoesNotContain("Llave", Settings.inventoryObjects);
		Assert.True(llave.IsInteractiveAndVisibleOnScenery());
		Assert.True(llave.objetoEscenarioScript.ready);
		Assert.False(Globals.interfazIdentificacion.activeSelf);
	}

	[Fact]
	public void OnlyASelfUsableObjectIsUsedOnOneself()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("Cuerda");
		Settings.inventoryObjects.Add("LamparaNocturna");
		InventarioObjetosScript inventory = OpenBar(s);
		// Sorted: the rope first, which is not for oneself.
		Press(s, inventory.slots[0]);
		Assert.False(BarraSuperiorScript.usarEnMi);
		Press(s, Button(BarraSuperiorScript.BUTTONS.USAR_EN_MI));
		s.Frame();
		Assert.True(Free());

		Press(s, inventory.slots[1]);
		Assert.True(BarraSuperiorScript.usarEnMi);
		Press(s, Button(BarraSuperiorScript.BUTTONS.USAR_EN_MI));
		Assert.False(NavegacionScript.navigation);
		Until(s, () => CaminanteObjetosScript.planoAstral, 15f);
		Until(s, Free, 3f);
		Assert.False(Globals.caminanteScript.caminanteObjetos.lamparaNocturna.activeSelf);
		Assert.False(BarraSuperiorScript.opened);
	}

	[Fact]
	public void TheBarsButtonsShowTheirNamesAndStartFastForwardMementoMoriAndThePauseMenu()
	{
		HostSession s = NewGame();
		Settings.memento = Settings.mementoMori = true;
		OpenBar(s);
		Press(s, Button(BarraSuperiorScript.BUTTONS.DORMIR), false);
		Assert.Equal("BOTON_AVANZAR", Shown());
		Press(s, Button(BarraSuperiorScript.BUTTONS.DORMIR));
		Until(s, () => TimeScript.doingFastForward, 5f);
		s.Click();
		Until(s, () => !TimeScript.doingFastForward && Free(), 10f);

		OpenBar(s);
		Press(s, Button(BarraSuperiorScript.BUTTONS.MEMENTO_MORI));
		Until(s, () => TimeScript.doingMemento, 5f);
		Until(s, () => NavegacionScript.navigation, 60f, true);
		Assert.Contains("LOGRO_RESETEAR", Settings.achievements);

		OpenBar(s);
		Press(s, Button(BarraSuperiorScript.BUTTONS.SALIR));
		Until(s, () => Globals.menu.activeSelf && MenuScript.interaction, 10f);
	}

	[Fact]
	public void TheChestTakesAndGivesObjectsAndSavesWhenTheInventoryChanged()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("Llave");
		Settings.vaultObjects.Add("Cuerda", 2);
		Act(s, arcon);
		Until(s, () => InterfazArconScript.opened, 6f);
		Assert.Equal(8 + 102, chest.slots.Count);
		Assert.Equal("Llave", chest.slots[0].objectName);
		Assert.Equal("Cuerda", chest.slots[8].objectName);
		Assert.Equal("2", chest.slots[8].amount.text);

		// Into the chest: the key's slot, then the drop button.
		PointAt(s, chest.slots[0].transform.position);
		Assert.Equal("LLAVE_1", Globals.textoDescripcionInv.GetComponent<TextMesh>().text);
		ClickAt(s, chest.slots[0].transform.position);
		Assert.Equal(0, chest.selectedIndex);
		ClickAt(s, chest.botonDejar.transform.position);
		Assert.Empty(Settings.inventoryObjects);
		Assert.Equal(1, Settings.vaultObjects["Llave"]);
		Assert.Equal(9, chest.selectedIndex);

		// Out of it: one of the two ropes.
		ClickAt(s, chest.slots[8].transform.position);
		ClickAt(s, chest.botonCoger.transform.position);
		Assert.Equal(new List<string> { "Cuerda" }, Settings.inventoryObjects);
		Assert.Equal(1, Settings.vaultObjects["Cuerda"]);
		Assert.Equal("", chest.slots[8].amount.text);
		// The take button has nothing to take while an inventory slot is selected.
		ClickAt(s, chest.slots[0].transform.position);
		ClickAt(s, chest.botonCoger.transform.position);
		Assert.Equal(new List<string> { "Cuerda" }, Settings.inventoryObjects);

		s.Key(KeyCode.Escape);
		Until(s, () => !Globals.interfazArcon.activeSelf && Free(), 6f);
		Assert.Contains("LOGRO_ARCON", Settings.achievements);
		Until(s, () => Settings.GetCurrentProfile().autosaved.vaultObjects.Count > 1, 2f);
		Assert.Equal(new List<string> { "Cuerda" }, Settings.GetCurrentProfile().autosaved.inventoryObjects);
		Assert.Equal(1, Settings.GetCurrentProfile().autosaved.vaultObjects["Llave"]);
		Assert.True(arcon.objetoEscenarioScript.ready);
	}
}
