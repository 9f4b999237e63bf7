using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Acting on a scenery object. The pointer over it shows its description, a click runs its one
/// action or opens the action menu (ObjetoEscenarioScript, ObjetoAccionScript), observing steps its description
/// (ObjetoObservarScript); other actions first walk the walker over and hand on to the scene's handlers.
/// </summary>
public class SceneryObjectTests : GameTest
{
	private ObjetoScript piedra;
	private readonly List<Vector3> used = new List<Vector3>();
	private readonly List<string> combined = new List<string>();

	/// A game under way with a stone next to where the walker wakes up (two descriptions, and a third once broken).
	private HostSession NewGame(float x, float y, params string[] actions)
	{
		return GameTest.NewGame(g =>
		{
			AddText("O_PIEDRA", "PIEDRA_1", "PIEDRA_2", "PIEDRA_3|status:ROTA");
			piedra = SceneryObject(g, "Piedra", x, y, "O_PIEDRA", actions);
			ObjetoEscenarioScript oe = piedra.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			oe.accionObservar.AddPersistentListener(oe.GetComponent<ObjetoObservarScript>().Execute);
			oe.accionUsar.AddPersistentListener(() => used.Add(Globals.caminante.transform.position));
			oe.accionCombinar.AddPersistentListener(() => combined.Add(ObjetosScript.usingObjectWith));
		});
	}

	/// The pointer onto the object, and the action menu it opens on a click.
	private void OpenMenu(HostSession s)
	{
		Act(s, piedra);
		Until(s, () => piedra.objetoEscenarioScript.actionMenu, 2f);
	}

	[Fact]
	public void TheDescriptionShowsOnHoverAndTheMenusObserveStepsIt()
	{
		HostSession s = NewGame(1.4f, 0.3f, "observar", "usar");
		PointAt(s, piedra.objetoEscenario.transform.position);
		Assert.Equal("PIEDRA_1", Shown());
		Assert.Equal("Puntero-detecta", PointerClip());

		s.Click();
		Until(s, () => piedra.objetoEscenarioScript.actionMenu, 2f);
		Assert.False(NavegacionScript.navigation);
		Assert.True(Globals.menuAcciones.activeSelf);
		Assert.True(Globals.acciones["observar"].gameObject.activeSelf);
		Assert.True(Globals.acciones["usar"].gameObject.activeSelf);
		Assert.False(Globals.acciones["coger"].gameObject.activeSelf);

		PointAt(s, Globals.acciones["observar"].transform.position);
		Assert.Equal("ACCION_OBSERVAR PIEDRA_1", Shown());
		s.Click();
		Assert.Equal("PIEDRA_2", Shown());
		Assert.Equal(1, Settings.sceneryObjects["Piedra"].currentDescription);
		s.RunSeconds(1.2f);
		// Observing leaves the menu open for another action; a click beside it closes it.
		Assert.True(piedra.objetoEscenarioScript.actionMenu);
		ClickAt(s, new Vector3(-1f, -1f, 0f));
		Until(s, Free, 2f);
		Assert.False(Globals.menuAcciones.activeSelf);
		Assert.False(piedra.objetoEscenarioScript.actionMenu);
		Assert.True(piedra.objetoEscenarioScript.ready);
		Assert.Empty(used);
	}

	[Fact]
	public void OneActionRunsAtOnceAndObservingStepsOnlyToRowsWhoseRulesHold()
	{
		HostSession s = NewGame(1.4f, 0.3f, "observar");
		PointAt(s, piedra.objetoEscenario.transform.position);
		Assert.Equal("ACCION_OBSERVAR PIEDRA_1", Shown());
		Assert.Equal("AccionPrimaria/Observar", PointerClip());

		void Observe()
		{
			Act(s, piedra);
			Until(s, () => !piedra.objetoEscenarioScript.ready, 1f);
			Until(s, Free, 3f);
			Assert.False(Globals.acciones["observar"].gameObject.activeSelf);
			PointAt(s, new Vector3(-1f, -1f, 0f));
		}
		Observe();
		Assert.Equal(1, Settings.sceneryObjects["Piedra"].currentDescription);
		Observe();
		Assert.Equal(1, Settings.sceneryObjects["Piedra"].currentDescription);
		Settings.sceneryObjects["Piedra"].SetStatus("ROTA");
		Observe();
		Assert.Equal(2, Settings.sceneryObjects["Piedra"].currentDescription);
	}

	[Fact]
	public void AFarObjectIsWalkedToBeforeItsActionRuns()
	{
		HostSession s = NewGame(-1.5f, -1f, "observar", "usar");
		piedra.objetoEscenarioScript.maxDistance = 0.3f;
		OpenMenu(s);
		ClickAt(s, Globals.acciones["usar"].transform.position);
		Until(s, () => used.Count > 0);
		Assert.Single(used);
		Assert.InRange(Vector2.Distance(used[0], piedra.objetoEscenarioScript.navigationPoint.transform.position), 0.2f, 0.31f);
		Assert.False(Globals.menuAcciones.activeSelf);
		Assert.Equal(1f, Globals.zoomScript.GetZoomFactor());
	}

	[Fact]
	public void AnArrowKeyOnTheWayCallsTheActionOff()
	{
		HostSession s = NewGame(-1.5f, -1f, "observar", "usar");
		piedra.objetoEscenarioScript.maxDistance = 0.3f;
		OpenMenu(s);
		ClickAt(s, Globals.acciones["usar"].transform.position);
		Until(s, () => piedra.objetoEscenarioScript.waiting, 3f);
		s.RunSeconds(0.5f);
		s.Key(KeyCode.RightArrow, 0.2f);
		s.RunSeconds(3f);
		Assert.Empty(used);
		Assert.True(Free());
		Assert.True(piedra.objetoEscenarioScript.ready);
		Assert.False(piedra.objetoEscenarioScript.doing);
	}

	[Fact]
	public void AHeldItemTheObjectTakesAddsACombineEntryThatHandsItOn()
	{
		HostSession s = NewGame(1.4f, 0.3f, "observar");
		piedra.objetoEscenarioScript.usableWithObject = "Cuerda+LlavePlata";
		Settings.inventoryObjects.Add("LlavePlata");
		// With an item to combine, the one action is no longer run at once: the menu opens.
		OpenMenu(s);
		ObjetoAccionScript entry = Globals.acciones["LlavePlata"];
		Assert.True(entry.gameObject.activeSelf);
		Assert.Equal("ILlavePlata", entry.icon.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.False(Globals.acciones.ContainsKey("Cuerda"));

		PointAt(s, entry.transform.position);
		Assert.Equal("ACCION_USAR ILLAVEPLATA ACCION_COMBINAR PIEDRA_1", Shown());
		s.Click();
		Until(s, () => combined.Count > 0, 3f);
		Assert.Equal(new[] { "LlavePlata" }, combined);
		Assert.False(Globals.acciones.ContainsKey("LlavePlata"));
		Assert.True(entry == null);
		Assert.Equal(5, Globals.acciones.Count);
	}

	[Fact]
	public void AnObjectHiddenAndThenShownAtOnceStaysInTheScenery()
	{
		HostSession s = NewGame(1.4f, 0.3f, "observar");
		// Faded out, and put back without a fade before the fade-out ends.
		piedra.SetReadyOnScenery(false);
		s.RunSeconds(0.2f);
		piedra.SetReadyOnSceneryImmediate(true);
		s.RunSeconds(1f);
		Assert.True(piedra.gameObject.activeSelf, "the stone was switched off");
		Assert.True(piedra.objetoEscenarioScript.ready);
		PointAt(s, piedra.objetoEscenario.transform.position);
		Assert.Equal("ACCION_OBSERVAR PIEDRA_1", Shown());
		Assert.Equal(1f, piedra.objetoEscenario.GetComponent<tk2dBaseSprite>().color.a);
	}
}
