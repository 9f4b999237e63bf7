/*
 * Builds games whose first scenery holds a travel object (a transport platform, two mirror paths,
 * or two tunnels), together with blank destination sceneries and map buttons. It then drives them
 * as a player would, with pointer moves, clicks, keys and the top bar, and checks where the walker
 * ends up. Each NewGameWith… helper adds its objects inside the NewGame scene callback and keeps
 * them in fields, so a test must call its helper before reading those fields. The checks cover the
 * scenery, the walker's exact arrival point, the autosave one frame later, achievements,
 * scenery-object states and the registered sound layers.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Travel: the transport platforms (PlataformaSendaScript, InterfazTransportesScript, BotonTransporte,
/// CaminanteScript.TeleportTo), the tunnels (InterfazTunelesScript, BotonTunel) and the mirrors
/// (SendaEspejoScript, InterfazEspejosScript, BotonEspejo), with the demo build's limits, and the transistor's quantum tunnel
/// (CaminanteObjetosScript.UsarTransistorOptimizado, TunelCuanticoGnodromoScript).
/// </summary>
public class TravelTests : GameTest
{
	/// <summary>
	/// The scenery path that Settings.scenery must equal after a palace journey; Scenery stores it
	/// as the configuration's escenario.
	/// </summary>
	private const string Palacio = "Antano/Palacio/Exterior";
	private const string Faro = "Rocosa/Faro/Exterior";

	/// <summary>
	/// These fields are assigned inside the NewGameWithPlatform callback, so they stay null until
	/// that helper has run.
	/// </summary>
	private ObjetoScript plataforma;
	private PlataformaSendaScript plataformaScript;
	private BotonTransporte botonPalacio, botonFaro;
	/// <summary>
	/// The last point of the palace route; both palace journeys must leave the walker exactly here,
	/// Escape skip included.
	/// </summary>
	private Transform llegadaPalacio;

	/// <summary>Another scenery of the world, blank: its configuration and object base.</summary>
	private static ConfiguracionEscenario Scenery(GameScene g, string escenario, string textId, string ambient, string music)
	{
		// The configuration hangs under g.escenarios and takes its textId as its name.
		ConfiguracionEscenario c = GameScene.Add<ConfiguracionEscenario>(g.Obj(textId, g.escenarios));
		c.escenario = escenario;
		c.sonidosAmbiente = ambient;
		c.musica = music;
		c.textId = textId;
		// Each scenery gets its own navigation, path and object roots as children of its
		// configuration.
		c.navegacionActiva = g.Obj("Navegacion", c.gameObject, false);
		c.caminoActivo = g.Obj("Camino", c.gameObject, false);
		c.baseObjetosActiva = g.Obj("Objetos", c.gameObject, false);
		return c;
	}

	/// <summary>A map button of kind T at (x, y): a UI rect of 40 x 40 (0.2 units each way) and its tint image.</summary>
	private static T MapButton<T>(GameScene g, GameObject botones, string name, float x, float y) where T : Component
	{
		// The button sits under the map's button parent, and its world position is the point the
		// tests hover and click.
		GameObject b = g.Obj(name, botones);
		((RectTransform)GameScene.Add<RectTransform>(b)).sizeDelta = new Vector2(40f, 40f);
		b.transform.position = new Vector3(x, y, 0f);
		// The tint image lives on a child named "Tinte", not on the button itself.
		GameScene.Add<Image>(g.Obj("Tinte", b));
		return GameScene.Add<T>(b);
	}

	/// <summary>
	/// A game under way with a transport platform in the first scenery and its map: two routes, to the palace
	/// (a teleport transition over two points) and to the lighthouse.
	/// </summary>
	private HostSession NewGameWithPlatform(bool demo = false)
	{
		// The lambda runs while the scene is being built, before the game starts, which is why the
		// fields below are ready once NewGame returns.
		return NewGame(g =>
		{
			// The demo test sets this flag: the lighthouse then reports itself unavailable, and
			// the palace still travels.
			g.main.GetComponent<AppInit>().buildDemo = demo;
			ConfiguracionEscenario palacio = Scenery(g, Palacio, "ESCENARIO_PALACIO", "Antano/Palacio/Exterior", "Antano/Palacio/Musica");
			ConfiguracionEscenario faro = Scenery(g, Faro, "ESCENARIO_FARO", "Rocosa/Faro/Exterior", "Rocosa/Faro/Musica");

			GameObject ui = g.gameInit.interfazTransportes;
			InterfazTransportesScript it = ui.GetComponent<InterfazTransportesScript>();
			// Both buttons belong to the plain's area; the palace is at (1, 0.5) and the
			// lighthouse at (-1, 0.5), well apart from the outside click at (3, 1.7).
			botonPalacio = MapButton<BotonTransporte>(g, it.botones, "Palacio", 1f, 0.5f);
			botonPalacio.textId = "ESCENARIO_PALACIO";
			botonPalacio.areaId = "ESCENARIO_LLANURA";
			botonFaro = MapButton<BotonTransporte>(g, it.botones, "Faro", -1f, 0.5f);
			botonFaro.textId = "ESCENARIO_FARO";
			botonFaro.areaId = "ESCENARIO_LLANURA";

			// The platform object stands at (1.2, -0.6) in the first scenery.
			plataforma = SceneryObject(g, "TeletransportePublico", 1.2f, -0.6f);
			PlataformaSendaScript p = plataformaScript = GameScene.Add<PlataformaSendaScript>(plataforma.gameObject);
			p.objetoEscenario = plataforma.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
			p.objetoEscenario.accionUsar.AddPersistentListener(p.Usar);
			GameScene.Add<tk2dSpriteAnimator>(plataforma.objetoEscenario);
			p.objectName = "TeletransportePublico";
			// This ties the platform to the GameDawn period: the period test finds "usar" at the
			// start, none at 14:00, and the map opens again at 9:00.
			p.periodos = new[] { "GameDawn" };
			p.animationOn = "PlataformaOn"; p.animationOff = "PlataformaOff";
			p.animacionCaminanteOn = "TeleportOn"; p.animacionCaminanteOff = "TeleportOff";
			p.luz = g.Obj("Luz", plataforma.gameObject, false);
			p.icono = GameScene.Add<tk2dSprite>(g.Obj("Publico", it.iconos));
			p.logotipos = GameScene.Add<tk2dSprite>(g.Obj("Logotipos", ui, false));
			// One destination sprite, the palace area; the first test reads its colour as white
			// once the map is open.
			p.destinos = new[] { GameScene.Add<tk2dSprite>(g.Obj("Palacio", it.areas)) };
			p.caminos = new[] { GameScene.Add<tk2dSprite>(g.Obj("PublicoPalacio", it.caminos)) };
			p.botones = new[] { botonPalacio, botonFaro };
			// Callback i goes with button i and calls Teletransportar(i), which uses
			// transiciones[i], so these arrays must keep the same order.
			p.callbacks = new[] { new UnityEngine.Events.UnityEvent(), new UnityEngine.Events.UnityEvent() };
			p.callbacks[0].AddPersistentListener(() => p.Teletransportar(0));
			p.callbacks[1].AddPersistentListener(() => p.Teletransportar(1));

			// The routes: each a teleport transition (switched on by the journey) with the points the walker flies over.
			p.transiciones = new GameObject[2];
			// Route 0 leads to the palace and route 1 to the lighthouse, by index, like the
			// buttons.
			ConfiguracionEscenario[] destinos = { palacio, faro };
			for (int i = 0; i < 2; i++)
			{
				GameObject ruta = p.transiciones[i] = g.Obj("Ruta" + i, plataforma.gameObject);
				GameObject t = g.Obj("Transicion", ruta);
				GameScene.At(t, 1.5f, -0.2f);
				// The transition runs from the first scenery to destinos[i].
				TransicionTeletransporte tt = GameScene.Off(GameScene.Add<TransicionTeletransporte>(t));
				tt.origen = g.firstScenery;
				tt.destino = destinos[i];
				GameObject a = g.Obj("Punto1", ruta), b = g.Obj("Punto2", ruta);
				GameScene.At(a, 1.5f, -0.2f);
				// The end point is at x = 2.5 + i, so 2.5 for the palace and 3.5 for the
				// lighthouse, which keeps the two arrivals apart.
				GameScene.At(b, 2.5f + i, 0.5f);
				tt.points = new[] { a.transform, b.transform };
				// Each of the two points gets its own speed, here 2 for both.
				tt.speeds = new[] { 2f, 2f };
				if (i == 0) llegadaPalacio = b.transform;
			}
		});
	}

	/// <summary>The platform used by the player (pointer over it, a click), once its time has come.</summary>
	private void OpenPlatformMap(HostSession s)
	{
		// Until both memento flags are set the platform allows no action, as the first test
		// checks; the half second lets the scene pick them up.
		Settings.memento = Settings.mementoMori = true;
		s.RunSeconds(0.5f);
		Act(s, plataforma);
		// Returns once the map's buttons accept input.
		Until(s, () => BotonTransporte.interaction);
	}

	[Fact]
	public void APlatformTakesTheWalkerAlongItsRouteToAnotherScenery()
	{
		HostSession s = NewGameWithPlatform();
		// Before the memento flags are set, the platform offers nothing.
		Assert.Empty(plataforma.objetoEscenarioScript.allowedActions);
		OpenPlatformMap(s);
		Assert.True(Globals.interfazTransportes.activeSelf);
		Assert.Equal(Color.white, plataformaScript.destinos[0].color);

		PointAt(s, botonPalacio.transform.position);
		// The hover text has the area on the first line and the route "from - to" on the second.
		Assert.Equal("ESCENARIO_LLANURA\nESCENARIO_LLANURA - ESCENARIO_PALACIO", Globals.interfazTransportes.GetComponentInChildren<TextMesh>().text);
		ClickAt(s, botonPalacio.transform.position);
		// Map interaction ends at the click itself, before the flight.
		Assert.False(BotonTransporte.interaction);
		Until(s, () => NavegacionScript.navigation);

		Assert.Equal(Palacio, Settings.scenery);
		// The walker lands exactly on the route's end point.
		Assert.Equal(llegadaPalacio.position, Globals.caminante.transform.position);
		Assert.False(Globals.interfazTransportes.activeSelf);
		Assert.False(Globals.teletransporteEscenario);
		Assert.Contains("LOGRO_TRANSPORTE", Settings.achievements);
		// One more frame is needed before the autosave shows the new scenery.
		s.Frame();
		Assert.Equal(Palacio, Settings.GetCurrentProfile().autosaved.scenery);
		// The plain's sound gives way to the palace's (a stopped layer leaves the registered ones).
		Assert.Null(SoundLayerTests.Registered("event:/Ambientes/AmbienteLlanura"));
		// A layer that has stopped is no longer registered, so looking it up gives null.
		Assert.Null(SoundLayerTests.Registered("event:/Musica/Llanura"));
		Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, SoundLayerTests.State(SoundLayerTests.Registered("event:/Ambientes/AmbienteCastillo")));
		Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, SoundLayerTests.State(SoundLayerTests.Registered("event:/Musica/Palacio")));
	}

	[Fact]
	public void EscapeSkipsTheFlightToTheEndOfTheRoute()
	{
		HostSession s = NewGameWithPlatform();
		OpenPlatformMap(s);
		PointAt(s, botonPalacio.transform.position);
		ClickAt(s, botonPalacio.transform.position);
		// Escape is sent only once the teleport flag shows the flight is under way.
		Until(s, () => Globals.teletransporteEscenario);
		s.Key(KeyCode.Escape);
		Until(s, () => NavegacionScript.navigation);
		Assert.Equal(Palacio, Settings.scenery);
		// The skip still ends on the route's last point, not partway along it.
		Assert.Equal(llegadaPalacio.position, Globals.caminante.transform.position);
	}

	[Fact]
	public void ThePlatformIsOffOutOfItsPeriodAndTheMapClosesOnAClickOutside()
	{
		HostSession s = NewGameWithPlatform();
		Settings.memento = Settings.mementoMori = true;
		s.RunSeconds(0.5f);
		// At the start hour "usar" is allowed; setting 14:00 and one frame removes it.
		Assert.Equal(new[] { "usar" }, plataforma.objetoEscenarioScript.allowedActions);
		Settings.seconds = TimeScript.HourToGameSeconds(14f);
		s.Frame();
		Assert.Empty(plataforma.objetoEscenarioScript.allowedActions);

		// 9:00 falls inside the period again, so the map can open.
		Settings.seconds = TimeScript.HourToGameSeconds(9f);
		OpenPlatformMap(s);
		// The point (3, 1.7) misses both buttons; a click there closes the map and leaves the
		// walker in the first scenery.
		ClickAt(s, new Vector3(3f, 1.7f, 0f));
		Until(s, () => NavegacionScript.navigation);
		Assert.False(Globals.interfazTransportes.activeSelf);
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.True(plataforma.objetoEscenarioScript.ready);
		// Closing the map resets the palace button, leaving it inactive with no callback.
		Assert.False(botonPalacio.active);
		Assert.Null(botonPalacio.callback);
	}

	[Fact]
	public void TheDemoBuildTakesOnlyToItsOwnSceneries()
	{
		HostSession s = NewGameWithPlatform(true);
		OpenPlatformMap(s);
		PointAt(s, botonFaro.transform.position);
		// In the demo build the lighthouse's hover line ends with the unavailable text.
		Assert.EndsWith("ESCENARIO_FARO ESCENARIO_NODISPONIBLE", Globals.interfazTransportes.GetComponentInChildren<TextMesh>().text);
		ClickAt(s, botonFaro.transform.position);
		// Two seconds later the map is still open and the scenery unchanged, so the click did
		// nothing.
		s.RunSeconds(2f);
		Assert.True(BotonTransporte.interaction);
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);

		PointAt(s, botonPalacio.transform.position);
		ClickAt(s, botonPalacio.transform.position);
		Until(s, () => NavegacionScript.navigation);
		Assert.Equal(Palacio, Settings.scenery);
	}

	// --- mirrors --------------------------------------------------------------------------------------------

	private const string Lago = "LagoEspejado/Interior";

	/// <summary>
	/// These fields are set in the NewGameWithMirror callback.
	/// </summary>
	private SendaEspejoScript sendaLlanura, sendaLago;
	private BotonEspejo botonLago, botonFaroEspejo, botonOculto;

	/// <summary>A mirror path (SendaEspejoScript on its scenery object) with its floating reflection.</summary>
	private static SendaEspejoScript MirrorPath(GameScene g, ConfiguracionEscenario scenery, string name, string transportId, bool lago)
	{
		// The mirror is at (-1.2, -0.4) in the given scenery; its floating reflection sits 0.2
		// above, at (-1.2, -0.2).
		ObjetoScript espejo = SceneryObject(g, name, -1.2f, -0.4f, scenery: scenery);
		GameScene.Add<SoundEventEmitter>(espejo.gameObject).eventPath = "event:/FX/Escenarios/LagoEspejado/Espejo_3D";
		// The colour fade is added switched off, set to go from white to cyan.
		GameScene.Off(GameScene.Add<FadeBetweenColors>(espejo.objetoEscenario)).colors = new[] { Color.white, Color.cyan };
		SendaEspejoScript senda = GameScene.Add<SendaEspejoScript>(espejo.gameObject);
		senda.espejo = espejo;
		senda.transportId = transportId;
		// lago is true only for the path that stands in the lake scenery.
		senda.lago = lago;
		senda.alturaLevitacion = 0.25f;
		senda.animReflejo = "Levitar";
		senda.reflejoCaminante = g.Fading("ReflejoCaminante", espejo.gameObject, false);
		GameScene.At(senda.reflejoCaminante, -1.2f, -0.2f);
		espejo.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(senda.Execute);
		return senda;
	}

	private HostSession NewGameWithMirror()
	{
		return NewGame(g =>
		{
			ConfiguracionEscenario lago = Scenery(g, Lago, "ESCENARIO_LAGO_ESPEJADO", "LagoEspejado/Interior", "LagoEspejado/Musica");
			// Only the plain's mirror gets "usar" here; the lake's reflection gains it by being
			// reached.
			sendaLlanura = MirrorPath(g, g.firstScenery, "EspejoLlanura", "REFLEJO_ESCENARIO_LLANURA", false);
			sendaLlanura.espejo.objetoEscenario.GetComponent<ObjetoEscenarioScript>().allowedActions = new[] { "usar" };
			sendaLago = MirrorPath(g, lago, "ReflejoLagoLlanura", "REFLEJO_LAGO_LLANURA", true);

			GameObject ui = g.gameInit.interfazEspejos;
			InterfazEspejosScript ie = ui.GetComponent<InterfazEspejosScript>();
			botonLago = MapButton<BotonEspejo>(g, ie.botones, "ESCENARIO_LAGO_ESPEJADO", 0f, 0f);
			botonLago.textId = "ESCENARIO_LAGO_ESPEJADO";
			botonFaroEspejo = MapButton<BotonEspejo>(g, ie.botones, "ESCENARIO_FARO", 1f, 0.5f);
			botonFaroEspejo.textId = "ESCENARIO_FARO";
			// A button hidden on purpose: its reflection unlocked, it stays out of the map.
			botonOculto = MapButton<BotonEspejo>(g, ie.botones, "ESCENARIO_PALACIO", -1f, 0.5f);
			botonOculto.gameObject.SetActive(false);
			// Tells the mirror interface which path the lake journey arrives at.
			ie.reflejoLagoLlanura = sendaLago;
		});
	}

	[Fact]
	public void AMirrorTakesTheWalkerThroughItsMapToTheLake()
	{
		HostSession s = NewGameWithMirror();
		Assert.DoesNotContain("usar", sendaLago.espejo.objetoEscenarioScript.allowedActions);
		// Both mirror tests give the walker EspejoFractal before using the mirror.
		Settings.inventoryObjects.Add("EspejoFractal");
		// The palace reflection is marked ON, yet its button stays off because the button object
		// is inactive.
		Settings.sceneryObjects.Add("REFLEJO_ESCENARIO_PALACIO", new ObjetoEstado("ON", true));

		Act(s, sendaLlanura.espejo);
		Until(s, () => BotonEspejo.interaction);
		// Using the plain's mirror records its own reflection.
		Assert.True(Settings.sceneryObjects.ContainsKey("REFLEJO_ESCENARIO_LLANURA"));
		Assert.True(botonLago.active);
		// The lighthouse reflection was never recorded, so its button stays inactive.
		Assert.False(botonFaroEspejo.active);
		Assert.False(botonOculto.active);

		PointAt(s, botonLago.transform.position);
		Assert.Equal("E_SENDA_ESPEJO_2\nESCENARIO_LAGO_ESPEJADO", Globals.interfazEspejos.GetComponentInChildren<TextMesh>().text);
		ClickAt(s, botonLago.transform.position);
		Until(s, () => NavegacionScript.navigation);

		Assert.Equal(Lago, Settings.scenery);
		Assert.False(Globals.teletransporteEscenario);
		// The reflection the walker arrived by is marked USADO and now allows "usar".
		Assert.Equal("USADO", Settings.sceneryObjects["ReflejoLagoLlanura"].Status);
		Assert.Contains("usar", sendaLago.espejo.objetoEscenarioScript.allowedActions);
		Vector3 punto = sendaLago.espejo.objetoEscenarioScript.navigationPoint.transform.position;
		// Only x and y are compared, to three decimals; z is left out.
		Assert.Equal(punto.x, Globals.caminante.transform.position.x, 3);
		Assert.Equal(punto.y, Globals.caminante.transform.position.y, 3);
		s.Frame();
		Assert.Equal(Lago, Settings.GetCurrentProfile().autosaved.scenery);
	}

	[Fact]
	public void AMirrorPathNotYetUsedIsShutAndEscapeClosesTheMap()
	{
		HostSession s = NewGameWithMirror();
		Settings.inventoryObjects.Add("EspejoFractal");
		Act(s, sendaLlanura.espejo);
		Until(s, () => BotonEspejo.interaction);

		PointAt(s, botonFaroEspejo.transform.position);
		ClickAt(s, botonFaroEspejo.transform.position);
		// The lighthouse path is shut: after a second the map is still open.
		s.RunSeconds(1f);
		Assert.True(BotonEspejo.interaction);

		s.Key(KeyCode.Escape);
		Until(s, () => NavegacionScript.navigation);
		Assert.False(Globals.interfazEspejos.activeSelf);
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.True(sendaLlanura.espejo.objetoEscenarioScript.ready);
	}

	// --- tunnels --------------------------------------------------------------------------------------------

	private const string FaroInterior = "Rocosa/Faro/HabitacionInterior";

	/// <summary>
	/// These fields are set in the NewGameWithTunnels callback.
	/// </summary>
	private SendaOscuraScript tunelLlanura;
	private BotonTunel botonTunelFaro, botonTunelGuarida;
	private Transform posicionFaro;

	/// <summary>A dark path (SendaOscuraScript on its scenery object) with its centipede, eyes and the walk into it.</summary>
	private static SendaOscuraScript Tunnel(GameScene g, ConfiguracionEscenario scenery, string name, string transportId)
	{
		// The tunnel is at (-1.5, 0.4) and its centipede at (-1.6, 0.6), both in the given
		// scenery.
		ObjetoScript tunel = SceneryObject(g, name, -1.5f, 0.4f, scenery: scenery);
		ObjetoScript ciempies = SceneryObject(g, name + "Ciempies", -1.6f, 0.6f, scenery: scenery);
		// The movement is added switched off; it moves the scene's walker to the entrance at
		// (-1.4, 0.3) playing Idle/Up.
		PersonajeMovimientoScript mov = GameScene.Off(GameScene.Add<PersonajeMovimientoScript>(tunel.gameObject));
		mov.personaje = g.caminante.transform;
		mov.sprite = g.caminante.GetComponentInChildren<tk2dClippedSprite>(true);
		mov.animator = mov.sprite.GetComponent<tk2dSpriteAnimator>();
		mov.animations = new[] { "Idle/Up" };
		mov.scenery = scenery.escenario;
		mov.navegacion = g.firstNavigation;
		GameObject entrada = g.Obj("Entrada", tunel.gameObject);
		GameScene.At(entrada, -1.4f, 0.3f);
		mov.points = new[] { entrada.transform };
		SendaOscuraScript senda = GameScene.Add<SendaOscuraScript>(tunel.gameObject);
		senda.ciempies = ciempies;
		senda.ciempiesEscObj = ciempies.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
		senda.ojos = g.Obj("Ojos", tunel.gameObject);
		senda.transportId = transportId;
		// The path uses four named animations in its slots 1, 2, 5 and 6.
		senda.anim1 = "Crouch"; senda.anim2 = "Crawl"; senda.anim5 = "CrawlOut"; senda.anim6 = "Idle/Down";
		ObjetoEscenarioScript oe = tunel.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
		oe.allowedActions = new[] { "usar" };
		oe.accionUsar.AddPersistentListener(senda.Execute);
		return senda;
	}

	private HostSession NewGameWithTunnels()
	{
		return NewGame(g =>
		{
			ConfiguracionEscenario faro = Scenery(g, FaroInterior, "ESCENARIO_FARO", "Rocosa/Faro/Interior", "Rocosa/Faro/Musica");
			// The plain's tunnel is the one used; the lighthouse's becomes a destination once its
			// id is recorded ON.
			tunelLlanura = Tunnel(g, g.firstScenery, "TunelLlanura", "TUNEL_ESCENARIO_LLANURA");
			SendaOscuraScript tunelFaro = Tunnel(g, faro, "TunelFaro", "TUNEL_ESCENARIO_FARO");

			GameObject ui = g.gameInit.interfazTuneles;
			InterfazTunelesScript it = ui.GetComponent<InterfazTunelesScript>();
			botonTunelFaro = MapButton<BotonTunel>(g, it.botones, "ESCENARIO_FARO", 1f, 0.5f);
			botonTunelFaro.textId = "ESCENARIO_FARO";
			botonTunelGuarida = MapButton<BotonTunel>(g, it.botones, "ESCENARIO_LLANURA", -1f, 0.5f);
			botonTunelGuarida.textId = "ESCENARIO_LLANURA";
			it.tunelFaro = tunelFaro;
			GameObject posicion = g.Obj("PosicionFaro", faro.gameObject);
			GameScene.At(posicion, 0.6f, -0.3f);
			// The lighthouse arrival point is at (0.6, -0.3) under the lighthouse scenery; the
			// tunnel test expects the walker there exactly.
			it.posicionFaro = posicionFaro = posicion.transform;
		});
	}

	[Fact]
	public void ATunnelTakesTheWalkerThroughItsMapToAnotherFoundTunnel()
	{
		HostSession s = NewGameWithTunnels();
		Settings.inventoryObjects.Add("MapaSubterraneo");
		// The lighthouse tunnel was found (its map used) earlier in the game.
		Settings.sceneryObjects.Add("TUNEL_ESCENARIO_FARO", new ObjetoEstado("ON", true));

		// "Use" picked in the tunnel's action menu.
		tunelLlanura.objScript.objetoEscenarioScript.DoAction("usar");
		Until(s, () => BotonTunel.interaction);
		// Using the tunnel records the plain's own tunnel id.
		Assert.True(Settings.sceneryObjects.ContainsKey("TUNEL_ESCENARIO_LLANURA"));
		Assert.True(botonTunelFaro.active);
		// The tunnel of the scenery the walker is in is not a destination.
		Assert.False(botonTunelGuarida.active);

		PointAt(s, botonTunelFaro.transform.position);
		// The hover text shows the map's text id, then the destination.
		Assert.Equal("IMAPASUB\nESCENARIO_FARO", Globals.interfazTuneles.GetComponentInChildren<TextMesh>().text);
		ClickAt(s, botonTunelFaro.transform.position);
		Until(s, () => NavegacionScript.navigation);

		Assert.Equal(FaroInterior, Settings.scenery);
		Assert.Equal(posicionFaro.position, Globals.caminante.transform.position);
		Assert.False(Globals.interfazTuneles.activeSelf);
		Assert.False(Globals.teletransporteEscenario);
		s.Frame();
		Assert.Equal(FaroInterior, Settings.GetCurrentProfile().autosaved.scenery);
	}

	// --- the quantum tunnel ---------------------------------------------------------------------------------

	private const string Gnodromo = "Gnodromo/Exterior";

	[Fact]
	public void TheTransistorTakesTheWalkerToGnodromoAndBackToWhereHeLeft()
	{
		HostSession s = NewGame();
		// The Gnodromo arrival point comes from the walker's own object script.
		Transform llegada = Globals.caminante.GetComponent<CaminanteObjetosScript>().posicionGnodromo;
		Settings.inventoryObjects.Add("TransistorOptimizado");
		// The walker first moves to (1, -0.4), so the return check proves he comes back to where
		// he left and not to the start.
		WalkTo(s, 1f, -0.4f);
		Vector3 salida = Globals.caminante.transform.position;

		UseTheTransistor(s);
		Assert.Equal(Gnodromo, Settings.scenery);
		// Positions are compared as Vector2, which ignores z.
		Assert.Equal((Vector2)llegada.position, (Vector2)Globals.caminante.transform.position);
		// Arriving in Gnodromo sets the dreamer's dialogue to INICIADO.
		Assert.Equal("INICIADO", Settings.sceneryObjects["DialogoSonadorGnodromo"].Status);

		UseTheTransistor(s);
		Assert.Equal(GameScene.FirstScenery, Settings.scenery);
		Assert.Equal((Vector2)salida, (Vector2)Globals.caminante.transform.position);
		// After two uses the inventory still holds exactly the transistor.
		Assert.Equal(new[] { "TransistorOptimizado" }, Settings.inventoryObjects);
	}

	/// <summary>The transistor used on the walker from the top bar's inventory (its first slot), until he can walk again.</summary>
	private static void UseTheTransistor(HostSession s)
	{
		// Opens the top bar, presses the first slot, then the use-on-me button.
		Press(s, OpenBar(s).slots[0]);
		Press(s, Button(BarraSuperiorScript.BUTTONS.USAR_EN_MI));
		// Navigation is already off right after the press.
		Assert.False(NavegacionScript.navigation);
		// The wait allows up to 60 seconds for the tunnel animation and the scenery change to
		// finish.
		Until(s, Free, 60f, true);
	}
}
