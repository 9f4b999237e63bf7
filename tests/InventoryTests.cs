using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The object inventory. Taking a scenery object (ObjetoCogerScript, refused at
/// Globals.inventoryMax), dropping it and using it on oneself from the top bar's inventory (InventarioObjetosScript),
/// and the chest (ArconLongevo, InterfazArconScript, ArconSlot, ArconBotonCoger, ArconBotonDejar).
/// </summary>
public class InventoryTests : GameTest
{
	private ObjetoScript llave;
	private ObjetoScript arcon;
	private InterfazArconScript chest;

	/// <summary>
	/// A game under way whose scenery holds a silver key to take (next to where the walker wakes up) and a chest; the
	/// inventory objects are the scene's (the forgeable ones), and its jade flask in ZonaQue registers the spots a
	/// dropped object is checked against; more adds to the scene what a test needs besides.
	/// </summary>
	private HostSession NewGame(Action<GameScene> more = null)
	{
		return GameTest.NewGame(g =>
		{
			llave = SceneryObject(g, "LlavePlata", 1.6f, -0.2f, "ILLAVEPLATA", new string[0]);
			Takeable(llave);

			arcon = SceneryObject(g, "ArconLongevo", 0.6f, 0.6f, "ESCENARIO_LLANURA", new[] { "usar" });
			ArconLongevo al = GameScene.Add<ArconLongevo>(arcon.objetoEscenario);
			al.anim = GameScene.Add<tk2dSpriteAnimator>(arcon.objetoEscenario);
			al.arcon = arcon.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			al.arcon.accionUsar.AddPersistentListener(al.OpenVault);
			chest = g.gameInit.interfazArcon.GetComponent<InterfazArconScript>();
			if (more != null) more(g);
		});
	}

	private static List<ObjetoScript> Dropped()
	{
		List<ObjetoScript> list = new List<ObjetoScript>();
		foreach (Transform t in Globals.objetos.transform) list.Add(t.GetComponent<ObjetoScript>());
		return list;
	}

	[Fact]
	public void ATakenObjectGoesIntoTheInventoryAndADroppedOneLiesAtTheWalkersFeet()
	{
		HostSession s = NewGame();
		Act(s, llave);
		Until(s, () => Settings.inventoryObjects.Contains("LlavePlata") && Free());
		Assert.False(llave.IsVisibleOnScenery());
		Assert.False(llave.IsInteractiveOnScenery());
		Until(s, () => Settings.GetCurrentProfile().autosaved.inventoryObjects.Count > 0, 2f);
		Assert.Equal(new List<string> { "LlavePlata" }, Settings.GetCurrentProfile().autosaved.inventoryObjects);

		InventarioObjetosScript inventory = OpenBar(s);
		// The slot pointed at describes the key, a click selects it, and the bar's drop button drops it.
		Press(s, inventory.slots[0], false);
		Assert.Equal("ILLAVEPLATA", Globals.textoDescripcionInv.GetComponent<TextMesh>().text);
		Press(s, inventory.slots[0]);
		Assert.True(BarraSuperiorScript.soltar);
		Press(s, Button(BarraSuperiorScript.BUTTONS.SOLTAR), false);
		Assert.Equal("BOTON_SOLTAR ILLAVEPLATA", Shown());
		Press(s, Button(BarraSuperiorScript.BUTTONS.SOLTAR));
		Until(s, () => Free() && Dropped().Count == 1, 8f);
		Assert.Empty(Settings.inventoryObjects);
		ObjetoScript dropped = Dropped()[0];
		Assert.Equal("LlavePlata", dropped.objectName);
		Assert.Equal(GameScene.FirstScenery, dropped.escenario);
		Assert.Equal((Vector2)Globals.caminante.transform.position, (Vector2)dropped.transform.position);
		Assert.True(dropped.objetoEscenario.activeInHierarchy);
		s.RunSeconds(1f);
		Assert.True(dropped.objetoEscenarioScript.ready);
		Assert.False(dropped.objetoEscenarioScript.aura.activeSelf);
	}

	[Fact]
	public void AnObjectOtherThanTheFlaskDroppedWhereAFlaskMelodyPlaysLeavesItsSpotUnfilled()
	{
		// The first scenery plays the Remanso's music, and the key's scenery form has an animator, as the flask's has.
		HostSession s = NewGame(g =>
		{
			g.firstScenery.musica = "Forestal/Remanso/Musica";
			ObjetoScript key = Array.Find(g.objetos.GetComponent<ObjetosScript>().inventoryObjects, o => o.objectName == "LlavePlata");
			GameScene.Add<tk2dSpriteAnimator>(key.objetoEscenario);
		});
		Settings.inventoryObjects.Add("LlavePlata");
		InventarioObjetosScript inventory = OpenBar(s);
		Press(s, inventory.slots[0]);
		Press(s, Button(BarraSuperiorScript.BUTTONS.SOLTAR));
		Until(s, () => Free() && Dropped().Count == 1, 12f);
		Assert.Equal("false", Settings.sceneryObjects["CantimploraJadeRemanso"].Status);
		Assert.Null(Dropped()[0].objetoEscenario.GetComponent<tk2dSpriteAnimator>().CurrentClip);
	}

	[Fact]
	public void AFullInventoryRefusesTheObject()
	{
		HostSession s = NewGame();
		for (int i = 0; i < Globals.inventoryMax; i++) Settings.inventoryObjects.Add("AgujasDestino");
		Act(s, llave);
		Until(s, () => Shown() == "INVENTARIO_LLENO", 5f);
		Until(s, Free, 4f);
		Assert.Equal(Globals.inventoryMax, Settings.inventoryObjects.Count);
		Assert.DoesNotContain("LlavePlata", Settings.inventoryObjects);
		Assert.True(llave.IsInteractiveAndVisibleOnScenery());
		Assert.True(llave.objetoEscenarioScript.ready);
		Assert.False(Globals.interfazIdentificacion.activeSelf);
	}

	[Fact]
	public void OnlyASelfUsableObjectIsUsedOnOneself()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("AgujasDestino");
		Settings.inventoryObjects.Add("LamparaNocturna");
		InventarioObjetosScript inventory = OpenBar(s);
		// Sorted: the needles first, which are not for oneself.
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
	public void TheJadeFlaskOnTheWalkerCallsTheSpiritOnceThenOpensItsMelodiesUntilEscape()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("CantimploraJade");
		for (int use = 0; use < 2; use++)
		{
			InventarioObjetosScript inventory = OpenBar(s);
			Press(s, inventory.slots[0]);
			Press(s, Button(BarraSuperiorScript.BUTTONS.USAR_EN_MI));
			TextMesh dialogue = Globals.interfazDialogos.GetComponent<InterfazDialogosScript>().texto;
			if (use == 0) Until(s, () => Globals.interfazDialogos.activeSelf && dialogue.text == "DSONNQUE5", 5f);
			CantimploraJadeScript flask = null;
			Until(s, () => (flask = Globals.objetos.GetComponentInChildren<CantimploraJadeScript>()) != null && flask.waitingInput, 30f, true);
			Assert.True(flask.interfaz.activeSelf);
			// Each melody is a "?" until the text that names them is read.
			Assert.Equal(use == 0 ? "?" : "CJADE_REMANSO", flask.botonRemanso.GetComponent<Text>().text);
			Assert.False(Free());
			s.Key(KeyCode.Escape);
			Until(s, Free, 3f);
			Assert.Null(Globals.objetos.GetComponentInChildren<CantimploraJadeScript>());
			WalkTo(s, 1.5f - use, -0.5f);
			Settings.textRefs.Add("ref:T24QUE:1");
		}
	}

	[Fact]
	public void TheBarsButtonsShowTheirNamesAndStartFastForwardMementoMoriTheAchievementsAndThePauseMenu()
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

		// The notebook's achievements tab lists both among the obtained, before the pending ones.
		OpenBar(s);
		Press(s, Button(BarraSuperiorScript.BUTTONS.LOGROS));
		InterfazTextosLogrosScript notebook = Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>();
		Until(s, () => notebook.opened, 3f);
		List<string> lines = new List<string>(notebook.texto.text.Split('\n'));
		int pending = lines.FindIndex(l => l.StartsWith("<color"));
		Assert.InRange(lines.IndexOf("LOGRO_ACELERAR"), 0, pending - 1);
		Assert.InRange(lines.IndexOf("LOGRO_RESETEAR"), 0, pending - 1);
		s.Key(KeyCode.Escape);
		Until(s, Free, 3f);

		OpenBar(s);
		Press(s, Button(BarraSuperiorScript.BUTTONS.SALIR));
		Until(s, () => Globals.menu.activeSelf && MenuScript.interaction, 10f);
	}

	[Fact]
	public void TheChestTakesAndGivesObjectsAndSavesWhenTheInventoryChanged()
	{
		HostSession s = NewGame();
		Settings.inventoryObjects.Add("LlavePlata");
		Settings.vaultObjects.Add("AgujasDestino", 2);
		Act(s, arcon);
		Until(s, () => InterfazArconScript.opened, 6f);
		Assert.Equal(8 + 102, chest.slots.Count);
		Assert.Equal("LlavePlata", chest.slots[0].objectName);
		Assert.Equal("AgujasDestino", chest.slots[8].objectName);
		Assert.Equal("2", chest.slots[8].amount.text);

		// Into the chest: the key's slot, then the drop button.
		PointAt(s, chest.slots[0].transform.position);
		Assert.Equal("ILLAVEPLATA", Globals.textoDescripcionInv.GetComponent<TextMesh>().text);
		ClickAt(s, chest.slots[0].transform.position);
		Assert.Equal(0, chest.selectedIndex);
		ClickAt(s, chest.botonDejar.transform.position);
		Assert.Empty(Settings.inventoryObjects);
		Assert.Equal(1, Settings.vaultObjects["LlavePlata"]);
		Assert.Equal(9, chest.selectedIndex);

		// Out of it: one of the two needles.
		ClickAt(s, chest.slots[8].transform.position);
		ClickAt(s, chest.botonCoger.transform.position);
		Assert.Equal(new List<string> { "AgujasDestino" }, Settings.inventoryObjects);
		Assert.Equal(1, Settings.vaultObjects["AgujasDestino"]);
		Assert.Equal("", chest.slots[8].amount.text);
		// The take button has nothing to take while an inventory slot is selected.
		ClickAt(s, chest.slots[0].transform.position);
		ClickAt(s, chest.botonCoger.transform.position);
		Assert.Equal(new List<string> { "AgujasDestino" }, Settings.inventoryObjects);

		s.Key(KeyCode.Escape);
		Until(s, () => !Globals.interfazArcon.activeSelf && Free(), 6f);
		Assert.Contains("LOGRO_ARCON", Settings.achievements);
		Until(s, () => Settings.GetCurrentProfile().autosaved.vaultObjects.Count > 1, 2f);
		Assert.Equal(new List<string> { "AgujasDestino" }, Settings.GetCurrentProfile().autosaved.inventoryObjects);
		Assert.Equal(1, Settings.GetCurrentProfile().autosaved.vaultObjects["LlavePlata"]);
		Assert.True(arcon.objetoEscenarioScript.ready);
	}
}
