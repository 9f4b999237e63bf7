using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 12 (issue 10): acting on a scenery object. The pointer over it shows its description, a click runs its one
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
		return DayTests.NewGame(g =>
		{
			Props.Text("O_PIEDRA", "PIEDRA_1", "PIEDRA_2", "PIEDRA_3|status:ROTA");
			Props.Text("O_LLAVE", "LLAVE_1");
			GameObject prefabs = Props.Prefabs();
			g.objetos.GetComponent<ObjetosScript>().inventoryObjects = new[] { Props.Item(g, prefabs, "Llave", "O_LLAVE") };
			piedra = Props.Thing(g, "Piedra", x, y, "O_PIEDRA", actions);
			ObjetoEscenarioScript oe = piedra.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			oe.accionObservar.AddPersistentListener(oe.GetComponent<ObjetoObservarScript>().Execute);
			oe.accionUsar.AddPersistentListener(() => used.Add(Globals.caminante.transform.position));
			oe.accionCombinar.AddPersistentListener(() => combined.Add(ObjetosScript.usingObjectWith));
		});
	}

	private static string Shown() { return Globals.interfazIdentificacion.activeSelf ? Globals.textoIdentificacion.GetComponent<TextMesh>().text : null; }

	private static string PointerClip() { return Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

	private static void Until(HostSession s, Func<bool> condition, float seconds = 20f)
	{
		for (float t = 0; t < seconds && !condition(); t += HostSession.FrameTime) s.Frame();
		Assert.True(condition());
	}

	private static bool Free() { return NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock; }

	/// The pointer onto the object, and the action menu it opens on a click.
	private void OpenMenu(HostSession s)
	{
		DayTests.Act(s, piedra);
		Until(s, () => piedra.objetoEscenarioScript.actionMenu, 2f);
	}

	[Fact]
	public void TheDescriptionShowsOnHoverAndTheMenusObserveStepsIt()
	{
		HostSession s = NewGame(1.4f, 0.3f, "observar", "usar");
		DayTests.PointAt(s, piedra.objetoEscenario.transform.position);
		Assert.Equal("PIEDRA_1", Shown());
		Assert.Equal("Puntero-detecta", PointerClip());

		s.Click();
		Until(s, () => piedra.objetoEscenarioScript.actionMenu, 2f);
		Assert.False(NavegacionScript.navigation);
		Assert.True(Globals.menuAcciones.activeSelf);
		Assert.True(Globals.acciones["observar"].gameObject.activeSelf);
		Assert.True(Globals.acciones["usar"].gameObject.activeSelf);
		Assert.False(Globals.acciones["coger"].gameObject.activeSelf);

		DayTests.PointAt(s, Globals.acciones["observar"].transform.position);
		Assert.Equal("ACCION_OBSERVAR PIEDRA_1", Shown());
		s.Click();
		Assert.Equal("PIEDRA_2", Shown());
		Assert.Equal(1, Settings.sceneryObjects["Piedra"].currentDescription);
		s.RunSeconds(1.2f);
		// Observing leaves the menu open for another action; a click beside it closes it.
		Assert.True(piedra.objetoEscenarioScript.actionMenu);
		DayTests.ClickAt(s, new Vector3(-1f, -1f, 0f));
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
		DayTests.PointAt(s, piedra.objetoEscenario.transform.position);
		Assert.Equal("ACCION_OBSERVAR PIEDRA_1", Shown());
		Assert.Equal("AccionPrimaria/Observar", PointerClip());

		void Observe()
		{
			DayTests.Act(s, piedra);
			Until(s, () => !piedra.objetoEscenarioScript.ready, 1f);
			Until(s, Free, 3f);
			Assert.False(Globals.acciones["observar"].gameObject.activeSelf);
			DayTests.PointAt(s, new Vector3(-1f, -1f, 0f));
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
		DayTests.ClickAt(s, Globals.acciones["usar"].transform.position);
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
		DayTests.ClickAt(s, Globals.acciones["usar"].transform.position);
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
		piedra.objetoEscenarioScript.usableWithObject = "Cuerda+Llave";
		Settings.inventoryObjects.Add("Llave");
		// With an item to combine, the one action is no longer run at once: the menu opens.
		OpenMenu(s);
		ObjetoAccionScript entry = Globals.acciones["Llave"];
		Assert.True(entry.gameObject.activeSelf);
		Assert.Equal("ILlave", entry.icon.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.False(Globals.acciones.ContainsKey("Cuerda"));

		DayTests.PointAt(s, entry.transform.position);
		Assert.Equal("ACCION_USAR LLAVE_1 ACCION_COMBINAR PIEDRA_1", Shown());
		s.Click();
		Until(s, () => combined.Count > 0, 3f);
		Assert.Equal(new[] { "Llave" }, combined);
		Assert.False(Globals.acciones.ContainsKey("Llave"));
		Assert.True(entry == null);
		Assert.Equal(5, Globals.acciones.Count);
	}
}

/// <summary>
/// The objects the jobs' scenes hold (blank art), added to the host's scene before it loads.
/// </summary>
internal static class Props
{
	/// <summary>A text of the texts resource (the same in both languages): rows "text" or "text|rules".</summary>
	internal static void Text(string id, params string[] rows)
	{
		string[,] t = new string[rows.Length, 2];
		for (int i = 0; i < rows.Length; i++)
		{
			string[] p = rows[i].Split('|');
			t[i, 0] = p[0];
			t[i, 1] = p.Length > 1 ? p[1] : null;
		}
		Globals.texts[id] = new Dictionary<string, string[,]> { { "en", t }, { "es", (string[,])t.Clone() } };
	}

	/// <summary>The holder of prefabs: inactive, so the prefabs (active themselves) only live as clones.</summary>
	internal static GameObject Prefabs()
	{
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		return prefabs;
	}

	/// <summary>
	/// An inventory object's prefab (ObjetosScript.inventoryObjects): its inventory form, and its scenery form to
	/// pick it up again (aura and effects, the take script on "coger").
	/// </summary>
	internal static ObjetoScript Item(GameScene g, GameObject prefabs, string name, string textId, bool selfUsable = false)
	{
		GameObject root = new GameObject(name);
		root.transform.SetParent(prefabs.transform, false);
		ObjetoScript os = GameScene.Add<ObjetoScript>(root);
		os.objectName = name;
		os.prefab = root.transform;
		os.spriteInventario = "I" + name;
		os.inventarioTextoId = textId;
		os.escenarioTextoId = textId;
		os.objetoInventario = g.Obj("Inventario", root, false);
		GameScene.Add<ObjetoInventarioScript>(os.objetoInventario).selfUsable = selfUsable;
		os.objetoEscenario = g.Fading("Escenario", root, false);
		Takeable(g, os);
		return os;
	}

	/// <summary>
	/// A scenery object among the scenery's objects (the first scenery's unless given): its ObjetoScript and its
	/// scenery form at (x, y) (blank sprite with fades, a 0.2-unit collider, ObjetoEscenarioScript with its actions
	/// and navigation point, the observe script).
	/// </summary>
	internal static ObjetoScript Thing(GameScene g, string name, float x, float y, string textId, string[] actions, ConfiguracionEscenario scenery = null)
	{
		scenery = scenery ?? g.firstScenery;
		GameObject root = g.Obj(name, scenery.baseObjetosActiva);
		ObjetoScript os = GameScene.Add<ObjetoScript>(root);
		os.objectName = name;
		os.escenario = scenery.escenario;
		os.escenarioTextoId = textId;
		os.objetoEscenario = g.Fading(name + "Escenario", root);
		GameScene.At(os.objetoEscenario, x, y);
		GameScene.Add<BoxCollider2D>(os.objetoEscenario).size = new Vector2(0.2f, 0.2f);
		ObjetoEscenarioScript oe = GameScene.Add<ObjetoEscenarioScript>(os.objetoEscenario);
		oe.allowedActions = actions;
		oe.navigationPoint = g.Obj("PuntoNavegacion", os.objetoEscenario);
		GameScene.Add<ObjetoObservarScript>(os.objetoEscenario);
		return os;
	}

	/// <summary>What taking an object needs on its scenery form: the collider, aura, effects and the take script.</summary>
	internal static ObjetoCogerScript Takeable(GameScene g, ObjetoScript os)
	{
		GameObject esc = os.objetoEscenario;
		if (esc.GetComponent<BoxCollider2D>() == null) GameScene.Add<BoxCollider2D>(esc).size = new Vector2(0.2f, 0.2f);
		ObjetoEscenarioScript oe = esc.GetComponent<ObjetoEscenarioScript>() ?? GameScene.Add<ObjetoEscenarioScript>(esc);
		if (oe.navigationPoint == null) oe.navigationPoint = g.Obj("PuntoNavegacion", esc);
		if (esc.GetComponent<ObjetoObservarScript>() == null) GameScene.Add<ObjetoObservarScript>(esc);
		oe.allowedActions = new[] { "coger" };
		oe.maxDistance = 0.3f;
		oe.efectos = g.Fading("Efectos", esc, false);
		GameScene.Add<tk2dSpriteAnimator>(oe.efectos);
		oe.aura = g.Fading("Aura", esc, false);
		ObjetoCogerScript take = GameScene.Add<ObjetoCogerScript>(esc);
		oe.accionCoger.AddPersistentListener(take.Execute);
		return take;
	}
}
