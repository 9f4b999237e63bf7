using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Walking over the scenery's walk mask (a click plans NavegacionScript's A* path, the arrow
/// keys step), and the camera zoom (ZoomScript on Z and the wheel). The first scenery's blank mask gets a wall:
/// a white band x -0.6..-0.4 from the bottom edge up to y 0.6, with walkable ground over it.
/// Walking into a doorway (TransicionEscenario) switches Settings.scenery, the walk mask and the objects.
/// </summary>
public class WalkTests : GameTest
{

	private HostSession NewGame(Action<GameScene> more = null)
	{
		return GameTest.NewGame(g =>
		{
			if (more != null) more(g);
			Texture2D mask = g.firstNavigation.caminos.sprite.texture;
			for (int x = 260; x < 280; x++)
				for (int y = 0; y < 240; y++)
					mask.SetPixel(x, y, Color.white);
		});
	}

	private static bool InWall(Vector3 p) { return p.x > -0.6f && p.x < -0.4f && p.y < 0.6f; }

	/// <summary>
	/// Waits (in real time, no frames) for the A* search a click started on its own thread: the click locks
	/// interaction and the search unlocks it when the path is there.
	/// </summary>
	internal static void Planned()
	{
		for (int i = 0; i < 10000 && InterfacesCaminanteScript.interactionLock; i++) System.Threading.Thread.Sleep(1);
		Assert.False(InterfacesCaminanteScript.interactionLock, "the path search did not end");
	}

	[Fact]
	public void AClickOnTheFarSideOfAWallWalksAroundItToThere()
	{
		HostSession s = NewGame();
		Vector3 goal = Globals.navegacionEscenarioActivo.Nearest(new Vector3(-1.2f, -0.5f, 0f), Globals.navegacionEscenarioActivo.navigationPoints);
		PointAt(s, new Vector3(-1.2f, -0.5f, 0f));
		Assert.Equal("Puntero", PointerClip());
		s.Click();
		Planned();

		float highest = float.MinValue;
		for (int i = 0; i < 30 * 20 && Globals.caminante.transform.position != goal; i++)
		{
			s.Frame();
			Vector3 p = Globals.caminante.transform.position;
			Assert.False(InWall(p), "the walker went through the wall at " + p);
			highest = Math.Max(highest, p.y);
		}
		Assert.Equal(goal, Globals.caminante.transform.position);
		Assert.True(highest > 0.6f, "the path did not go over the wall");
		s.RunSeconds(0.2f);
		Assert.Empty(NavegacionScript.path);
		Assert.False(NavegacionScript.IsAuto());
		Assert.True(NavegacionScript.navigation);
		Assert.False(InterfacesCaminanteScript.interactionLock);
	}

	[Fact]
	public void AClickOnTheMaskWallIsRefusedAndTheWalkerStays()
	{
		HostSession s = NewGame();
		Vector3 start = Globals.caminante.transform.position;
		PointAt(s, new Vector3(-0.5f, -1f, 0f));
		Assert.Equal("Puntero-error", PointerClip());
		s.Click();
		s.RunSeconds(2f);
		Assert.Equal(start, Globals.caminante.transform.position);
		Assert.False(NavegacionScript.IsAuto());
	}

	[Fact]
	public void ADoubleClickWalksFasterThanOneClick()
	{
		HostSession s = NewGame();
		float Walked(bool twice)
		{
			Vector3 from = Globals.caminante.transform.position;
			PointAt(s, new Vector3(from.x > 1.5f ? 0.5f : 2.5f, -1.2f, 0f));
			s.Click();
			if (twice) s.Click();
			Planned();
			s.RunSeconds(1f);
			float d = Vector2.Distance(from, Globals.caminante.transform.position);
			s.RunSeconds(6f);
			return d;
		}
		float normal = Walked(false);
		float fast = Walked(true);
		Assert.InRange(normal, 0.3f, 0.55f);
		Assert.InRange(fast, 0.6f, 0.95f);
	}

	[Fact]
	public void ArrowKeysWalkUntilTheMaskWallBlocks()
	{
		HostSession s = NewGame();
		Vector3 start = Globals.caminante.transform.position;
		Assert.InRange(start.y, -1.5f, 0.5f);

		s.Key(KeyCode.UpArrow, 0.5f);
		Assert.InRange(Globals.caminante.transform.position.y - start.y, 0.15f, 0.3f);
		Assert.Equal(start.x, Globals.caminante.transform.position.x, 3);

		s.Key(KeyCode.LeftArrow, 6f);
		Vector3 stop = Globals.caminante.transform.position;
		Assert.InRange(stop.x, -0.4f, -0.2f);
		Assert.True(Globals.IsIdle());
	}

	[Fact]
	public void ZAndTheWheelZoomBetweenOneAndTheSceneryMinimumOnlyWhileWalking()
	{
		HostSession s = NewGame();
		tk2dCamera cam = Globals.cam.GetComponent<tk2dCamera>();
		Transform interfaces = Globals.zoomScript.interfacesCamara.transform;
		float min = EscenariosScript.dictionary[Settings.scenery].minZoom;
		Assert.Equal(1f, cam.ZoomFactor);

		s.Key(KeyCode.Z);
		Assert.True(Globals.zoomScript.IsActive());
		Assert.Equal(Vector3.zero, interfaces.localScale);
		s.RunSeconds(1f);
		Assert.False(Globals.zoomScript.IsActive());
		Assert.Equal(min, cam.ZoomFactor, 3);
		Assert.Equal(1f / cam.ZoomFactor, interfaces.localScale.x, 3);

		s.Key(KeyCode.Z);
		s.RunSeconds(1f);
		Assert.Equal(1f, cam.ZoomFactor, 3);

		Input.SetScrollDelta(new Vector2(0f, -1f));
		s.RunSeconds(1f);
		Assert.Equal(min, cam.ZoomFactor, 3);
		Input.SetScrollDelta(new Vector2(0f, 1f));
		s.RunSeconds(1f);
		Assert.Equal(1f, cam.ZoomFactor, 3);

		// With the pause menu open the walker does not walk, and neither key nor wheel zooms.
		s.Key(KeyCode.Escape);
		s.RunSeconds(2f);
		Assert.False(NavegacionScript.navigation);
		s.Key(KeyCode.Z);
		Input.SetScrollDelta(new Vector2(0f, -1f));
		s.RunSeconds(1f);
		Assert.Equal(1f, cam.ZoomFactor);
	}

	/// <summary>
	/// Ground clicks whose path searches run while the walk is stopped and the route cleared again and
	/// again, as each frame does while the pointer is over the developer tools. Walls across the ground make the
	/// routes wind. The route seen is only ever none or a whole one, to the clicked point; a search thread that
	/// dies on a cleared route ends the process.
	/// </summary>
	[Fact]
	public void PathSearchesWhileTheWalkIsStoppedHandOverWholeRoutes()
	{
		HostSession s = NewGame(g =>
		{
			Texture2D mask = g.firstNavigation.caminos.sprite.texture;
			foreach (int wall in new[] { 120, 190, 330, 450, 530 })
				for (int x = wall; x < wall + 10; x++)
					for (int y = 0; y < 300; y++)
						mask.SetPixel(x, wall == 190 || wall == 450 ? y : y + 60, Color.white);
		});
		NavegacionScript nav = Globals.navegacionEscenarioActivo;
		for (int i = 0; i < 20; i++)
		{
			PointAt(s, new Vector3(i % 2 == 0 ? -3f : 3f, -1.5f, 0f));
			Vector3 goal = nav.Nearest(Globals.GetMousePosition(), nav.navigationPoints);
			Input.SetMouseButton(0, true);
			Input.SetMouseButton(0, false);
			s.Frame();
			while (InterfacesCaminanteScript.interactionLock)
			{
				NavegacionScript.SetAuto(false);
				List<Vector3> path = NavegacionScript.path;
				int n = path.Count;
				Assert.True(n == 0 || path[n - 1] == goal, "a route in the making");
			}
			s.RunSeconds(0.5f);
		}
	}

	/// <summary>
	/// A stair strip on the diagonals mask along the right edge (x 3.0..3.2, the whole height; its colour: up to
	/// the right, walked up and down, centred across x). The walk grid is worked out as the scene loads, each
	/// point on the strip moved to its middle; the walker walks up to the strip's middle.
	/// </summary>
	[Fact]
	public async Task AStairStripAtTheMaskEdgeIsWalkedToItsMiddle()
	{
		// The scene loads on a task of its own, so that a load that never ends fails the test.
		Task<HostSession> load = Task.Run(() => NewGame(g =>
		{
			SpriteRenderer diagonales = g.firstNavigation.diagonales = GameScene.Mask(g.Obj("Diagonales", g.firstNavigation.gameObject), 640, 360);
			Texture2D mask = diagonales.sprite.texture;
			for (int x = 0; x < 640; x++)
				for (int y = 0; y < 360; y++)
					mask.SetPixel(x, y, x < 620 ? Color.white : new Color(1f, 0.5f, 216f / 255f));
		}));
		Assert.True(await Task.WhenAny(load, Task.Delay(TimeSpan.FromSeconds(30))) == load, "the scenery did not load");
		HostSession s = await load;
		Assert.Contains(Globals.navegacionEscenarioActivo.navigationPoints, p => Math.Abs(p.x - 3.095f) < 0.001f);

		WalkTo(s, 3.1f, -1f);
		Until(s, () => Globals.IsIdle() && !NavegacionScript.IsAuto());
		Assert.Equal(3.095f, Globals.caminante.transform.position.x, 3);
	}

	// --- characters that walk the grid ----------------------------------------------------------------------

	/// <summary>
	/// A character among the first scenery's objects, at (x, y), with its walk (PersonajeNavegacionScript, off
	/// until its script sends it) and its script (PersonajeMovimientoScript, off until the game starts it) over
	/// points at the given places.
	/// </summary>
	private static PersonajeMovimientoScript Character(GameScene g, string name, float x, float y, params Vector2[] places)
	{
		ObjetoScript o = SceneryObject(g, name, 0f, 0f);
		GameScene.At(o.gameObject, x, y);
		tk2dSpriteAnimator animator = GameScene.Add<tk2dSpriteAnimator>(o.objetoEscenario);
		PersonajeNavegacionScript nav = GameScene.Off(GameScene.Add<PersonajeNavegacionScript>(o.gameObject));
		nav.pathFinding = true;
		nav.sprite = animator.GetComponent<tk2dSprite>();
		nav.animator = animator;
		nav.up = "Walk/Up"; nav.down = "Walk/Down"; nav.left = "Walk/Right_FLIPPED"; nav.right = "Walk/Right";
		nav.idle = "Idle";
		nav.speed = 0.5f;
		nav.scenery = GameScene.FirstScenery;
		PersonajeMovimientoScript mov = GameScene.Off(GameScene.Add<PersonajeMovimientoScript>(o.gameObject));
		mov.personaje = o.transform;
		mov.sprite = nav.sprite;
		mov.animator = animator;
		mov.navegacion = g.firstNavigation;
		mov.scenery = GameScene.FirstScenery;
		mov.points = new Transform[places.Length];
		for (int i = 0; i < places.Length; i++)
		{
			GameObject point = g.Obj("Punto" + i, o.gameObject.transform.parent.gameObject);
			GameScene.At(point, places[i].x, places[i].y);
			mov.points[i] = point.transform;
		}
		return mov;
	}

	/// <summary>
	/// A character whose one chain teleports it on (_NEXT) three times over its three looping points: from the
	/// first through the others and back to the first.
	/// </summary>
	[Fact]
	public void ACharacterTeleportedOnThroughItsPointsStartsOverAtTheFirst()
	{
		PersonajeMovimientoScript mov = null;
		HostSession s = NewGame(g =>
		{
			mov = Character(g, "Fantasma", -2f, -1f, new Vector2(-2f, -1f), new Vector2(-1.5f, -0.5f), new Vector2(-1f, -1f));
			mov.auto = false;
			mov.loop = true;
			mov.animations = new[] { "Aparecer_NEXT:0.5+Aparecer_NEXT:0.5+Aparecer_NEXT:0.5" };
		});
		mov.enabled = true;
		List<Vector3> seen = new List<Vector3> { mov.transform.position };
		for (int i = 0; i < 30 * 3; i++)
		{
			s.Frame();
			if (mov.transform.position != seen[seen.Count - 1]) seen.Add(mov.transform.position);
		}
		Assert.Equal(new[] { mov.points[0].position, mov.points[1].position, mov.points[2].position, mov.points[0].position }, seen);
	}

	/// <summary>
	/// A wall across the whole mask (x 1.8..1.9) cuts the grid's right side off: a character sent there first
	/// finds no route, stays, and its script sends it on to its next point.
	/// </summary>
	[Fact]
	public void ACharacterWithNoRouteToItsPointGoesOnToTheNext()
	{
		PersonajeMovimientoScript mov = null;
		HostSession s = NewGame(g =>
		{
			Texture2D mask = g.firstNavigation.caminos.sprite.texture;
			for (int x = 500; x < 510; x++)
				for (int y = 0; y < 360; y++)
					mask.SetPixel(x, y, Color.white);
			mov = Character(g, "Algaraza", 1.2f, -1f, new Vector2(2.5f, -1f), new Vector2(0.6f, -1f));
			mov.animations = new[] { "Idle:0.5" };
		});
		NavegacionScript nav = Globals.navegacionEscenarioActivo;
		Vector3 goal = nav.Nearest(mov.points[1].position, nav.navigationPoints);
		mov.enabled = true;
		// The route searches run on their own thread: frames go on in step with the clock.
		for (int i = 0; i < 3000 && mov.enabled; i++)
		{
			s.Frame();
			System.Threading.Thread.Sleep(2);
		}
		Assert.False(mov.enabled, "the character's script did not end");
		Assert.True(Vector2.Distance(goal, mov.transform.position) < 0.01f, "the character is at " + mov.transform.position);
	}

	/// <summary>
	/// Algaraza in the gardens (AlgarazaJardinesScript), out all day with none of her traps set: talking to her
	/// holds her walk for the dialogue, and its end gives the walker and her back.
	/// </summary>
	[Fact]
	public void AlgarazaInTheGardensTalksAndTheEndOfTheTalkFreesTheWalkerAndHer()
	{
		AlgarazaJardinesScript algaraza = null;
		HostSession s = NewGame(g =>
		{
			PersonajeMovimientoScript mov = Character(g, "Algaraza", 1.2f, -1f, new Vector2(1.2f, -1f));
			mov.animations = new[] { "Idle:0.5" };
			mov.loop = true;
			GameScene.Add<SoundEventEmitter>(mov.gameObject).eventPath = "event:/FX/Personajes/Algaraza_3D";
			algaraza = GameScene.Off(GameScene.Add<AlgarazaJardinesScript>(mov.gameObject));
			algaraza.algaraza = mov.GetComponent<ObjetoScript>();
			algaraza.periodos = new[] { "Day" };
			algaraza.movimiento = mov;
			algaraza.sprite = (tk2dSprite)mov.sprite;
			algaraza.anim = mov.animator;
			algaraza.dialogo = GameScene.Add<PersonajeScript>(mov.gameObject);
			algaraza.dialogo.characterName = "Algaraza";
			algaraza.algaraza.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(algaraza.Talk);
		});
		foreach (string trampa in new[] { "TrampaAlgarazaJardines", "TrampaAlgarazaCupula", "TrampaAlgarazaMirador" })
			Settings.sceneryObjects[trampa] = new ObjetoEstado("DESACTIVADA", false);
		algaraza.enabled = true;
		ObjetoEscenarioScript oe = algaraza.algaraza.objetoEscenarioScript;

		oe.DoAction("usar");
		Until(s, () => Globals.interfazDialogos.activeSelf, 10f);
		Assert.Equal("text:/DALGANY1A", Settings.characters["Algaraza"].textId);
		Assert.False(algaraza.movimiento.enabled);
		Until(s, () => !Globals.interfazDialogos.activeSelf, 30f, true);
		s.RunSeconds(0.5f);
		Assert.True(Free());
		Assert.True(oe.ready && !oe.doing && algaraza.movimiento.enabled);
	}

	// --- into another scenery -------------------------------------------------------------------------------

	private const string Inside = "Antano/Llanura/CupulaInterior";
	private ConfiguracionEscenario cupula;
	private TransicionEscenario entrada, salida;
	private ObjetoScript lampara;

	/// <summary>
	/// A second scenery (the dome's inside, its own blank mask, a lamp among its objects, zoom at least 0.9) that a
	/// doorway at (2.5, 1) of the first leads into; a doorway at (2.5, -1) inside leads back out.
	/// </summary>
	private void Cupula(GameScene g)
	{
		GameObject root = g.Obj("Cupula", g.escenarios);
		cupula = GameScene.Add<ConfiguracionEscenario>(root);
		cupula.escenario = Inside;
		cupula.sonidosAmbiente = Inside;
		cupula.musica = "Antano/Llanura/Musica";
		cupula.textId = "ESCENARIO_LLANURA";
		cupula.minZoom = 0.9f;
		GameObject b = g.Obj("Base", root);
		GameScene.Add<tk2dSprite>(b);
		cupula.basesVisibles = new[] { b };
		cupula.navegacionActiva = g.Obj("Navegacion", root, false);
		NavegacionScript nav = GameScene.Add<NavegacionScript>(cupula.navegacionActiva);
		nav.identificador = "Cupula";
		nav.escenario = Inside;
		nav.caminos = GameScene.Mask(g.Obj("Caminos", cupula.navegacionActiva), 640, 360);
		nav.objetos = GameScene.Mask(g.Obj("Objetos", cupula.navegacionActiva), 640, 360);
		cupula.caminoActivo = g.Obj("Camino", root, false);
		cupula.baseObjetosActiva = g.Obj("Objetos", root, false);
		lampara = SceneryObject(g, "Lampara", 2f, 0.5f, "ESCENARIO_LLANURA", new[] { "observar" }, cupula);
		entrada = Doorway(g, g.firstScenery, cupula, 2.5f, 1f);
		salida = Doorway(g, cupula, g.firstScenery, 2.5f, -1f);
		entrada.activarTransiciones = new[] { salida };
		salida.activarTransiciones = new[] { entrada };
		g.firstScenery.transicionesActivas = new[] { entrada };
		cupula.transicionesActivas = new[] { salida };
	}

	private static TransicionEscenario Doorway(GameScene g, ConfiguracionEscenario from, ConfiguracionEscenario to, float x, float y)
	{
		GameObject go = g.Obj("Transicion" + to.name, from.gameObject, false);
		GameScene.At(go, x, y);
		TransicionEscenario t = GameScene.Add<TransicionEscenario>(go);
		t.rect = new Rect(-0.2f, -0.2f, 0.4f, 0.4f);
		t.origen = from;
		t.destino = to;
		t.navegacionOff = from.navegacionActiva;
		t.navegacionOn = to.navegacionActiva;
		t.caminoOff = from.caminoActivo;
		t.caminoOn = to.caminoActivo;
		t.baseObjetosOff = from.baseObjetosActiva;
		t.baseObjetosOn = to.baseObjetosActiva;
		t.basesOut = from.basesVisibles;
		t.basesIn = to.basesVisibles;
		t.desactivarTransiciones = new[] { t };
		return t;
	}

	private static void WalkTo(HostSession s, float x, float y)
	{
		PointAt(s, new Vector3(x, y, 0f));
		s.Click();
		Planned();
	}

	[Fact]
	public void WalkingIntoTheDoorwaySwitchesTheSceneryItsMaskAndItsObjects()
	{
		HostSession s = NewGame(Cupula);
		Assert.True(entrada.active);
		WalkTo(s, 2.5f, 1f);
		Until(s, () => Settings.scenery == Inside);
		Assert.True(Globals.transicionEscenario);
		Until(s, () => !Globals.transicionEscenario, 3f);

		Assert.Same(cupula.navegacionActiva.GetComponent<NavegacionScript>(), Globals.navegacionEscenarioActivo);
		Assert.False(s.Scene.firstScenery.navegacionActiva.activeSelf);
		Assert.True(cupula.caminoActivo.activeSelf);
		Assert.False(s.Scene.firstScenery.caminoActivo.activeSelf);
		Assert.False(s.Scene.firstScenery.baseObjetosActiva.activeSelf);
		Assert.Equal(1f, cupula.basesVisibles[0].GetComponent<tk2dSprite>().color.a);
		Assert.False(s.Scene.firstScenery.basesVisibles[0].activeSelf);
		Assert.True(lampara.gameObject.activeInHierarchy);
		Assert.True(lampara.objetoEscenarioScript.ready);
		Assert.False(entrada.gameObject.activeSelf);
		Assert.True(salida.gameObject.activeSelf && salida.active);

		// The way back leads out again.
		s.RunSeconds(1f);
		WalkTo(s, 2.5f, -1f);
		Until(s, () => Settings.scenery == GameScene.FirstScenery && !Globals.transicionEscenario);
		Assert.Same(s.Scene.firstNavigation, Globals.navegacionEscenarioActivo);
		Assert.False(lampara.gameObject.activeInHierarchy);
		Assert.True(entrada.active);
	}

	[Fact]
	public void DroppedObjectsFollowTheSceneryTheZoomRisesToItsMinimumAndNoDoorwayOpensInATeleport()
	{
		HostSession s = NewGame(Cupula);
		ObjetoScript Dropped(string scenery, float x)
		{
			ObjetoScript o = UnityEngine.Object.Instantiate(ObjetosScript.dictionary["LlavePlata"].prefab, new Vector3(x, -1.2f, 0f), Quaternion.identity).GetComponent<ObjetoScript>();
			o.transform.SetParent(Globals.objetos.transform);
			o.escenario = scenery;
			o.SetReadyOnSceneryImmediate(scenery == Settings.scenery);
			return o;
		}
		ObjetoScript outside = Dropped(GameScene.FirstScenery, -2f);
		ObjetoScript inside = Dropped(Inside, -1.5f);
		Assert.True(outside.gameObject.activeSelf);
		Assert.False(inside.gameObject.activeSelf);

		Globals.teletransporteEscenario = true;
		WalkTo(s, 2.5f, 1f);
		s.RunSeconds(8f);
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.True(entrada.active);

		// Zoomed out to the first scenery's 0.7, the dome raises it to its own 0.9.
		s.Key(KeyCode.Z);
		s.RunSeconds(1f);
		Assert.Equal(0.7f, Globals.zoomScript.GetZoomFactor(), 3);
		Globals.teletransporteEscenario = false;
		Until(s, () => Settings.scenery == Inside && !Globals.transicionEscenario);
		s.RunSeconds(0.6f);
		Assert.Equal(0.9f, Globals.zoomScript.GetZoomFactor(), 3);
		Assert.True(inside.gameObject.activeSelf);
		Assert.True(inside.objetoEscenarioScript.ready);
		Assert.False(outside.gameObject.activeSelf);
	}
}
