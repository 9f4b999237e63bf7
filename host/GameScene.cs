// The game's one scene, as the host builds it: the start objects with the game's real components and the
// inspector values the code reads, blank where the scene had art (no sprites, sounds or fonts). Each root is
// built inactive, so nothing is woken while its components are added and wired; Activate then switches the
// roots on in the order the game needs, as a scene load would (see Activate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameScene
{
	/// The first scenery: the one GameInit.escenarioInicial names and a new game starts in.
	public const string FirstScenery = "Antano/Llanura/Exterior";

	// Roots, in activation order.
	public GameObject camera, canvas, caminante, interfaces, escenarios, objetos, menu, main;
	// The components other code reaches most.
	public GameInit gameInit;
	public MenuScript menuScript;
	public ConfiguracionEscenario firstScenery;
	public NavegacionScript firstNavigation;
	public Camera mainCamera;
	private readonly List<GameObject> roots = new List<GameObject>();

	// --- building helpers -------------------------------------------------------------------------------

	/// A GameObject under parent (a root when null); roots start inactive until Activate.
	public GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent == null) { go.SetActive(false); roots.Add(go); }
		else { go.transform.SetParent(parent, false); go.SetActive(active); }
		return go;
	}

	public GameObject Obj(string name, GameObject parent, bool active = true) { return Obj(name, parent.transform, active); }

	/// AddComponent, then the values a scene file gives every public field it does not set: "" for strings, empty
	/// arrays and lists, new UnityEvents and new [Serializable] class instances (as Unity deserializes a scene).
	public static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		if (c.GetType().Assembly == typeof(GameInit).Assembly) SerializedDefaults(c, 0);
		return c;
	}

	/// A component the scene has disabled (Awake still runs on activation; Start/Update wait for enabling).
	public static T Off<T>(T b) where T : Behaviour { b.enabled = false; return b; }

	private static void SerializedDefaults(object o, int depth)
	{
		for (Type t = o.GetType(); t != null && t.Assembly == typeof(GameInit).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic || f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				object v = null;
				if (ft == typeof(string)) v = "";
				else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
				else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) v = Activator.CreateInstance(ft);
				else if (depth < 7 && ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
				{
					v = Activator.CreateInstance(ft);
					SerializedDefaults(v, depth + 1);
				}
				if (v != null) f.SetValue(o, v);
			}
	}

	/// A sprite with fade-in/out components, both off (the game enables them to fade).
	public GameObject Fading(string name, GameObject parent, bool active = true, bool tk2d = true)
	{
		GameObject go = Obj(name, parent, active);
		if (tk2d) { Add<tk2dSprite>(go); Add<MeshRenderer>(go); }
		else Add<SpriteRenderer>(go);
		Off(Add<FadeInScript>(go));
		Off(Add<FadeOutScript>(go));
		return go;
	}

	/// A TextMesh with its renderer and text fades, off.
	public TextMesh TextMeshObj(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		Add<MeshRenderer>(go);
		Off(Add<FadeInTextScript>(go));
		Off(Add<FadeOutTextScript>(go));
		return Add<TextMesh>(go);
	}

	/// A uGUI Text of the given UI size at a local position (world units).
	public Text TextObj(string name, GameObject parent, string text = "", bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		Text t = Add<Text>(go);
		t.text = text;
		((RectTransform)go.transform).sizeDelta = new Vector2(120f, 16f);
		return t;
	}

	public static void At(GameObject go, float x, float y) { go.transform.localPosition = new Vector3(x, y, 0f); }

	/// A square collider of the given side with the scene's pointer trigger on it (see HostMouseEvents).
	public static HostMouseEvents Trigger(GameObject go, float size)
	{
		Add<BoxCollider2D>(go).size = new Vector2(size, size);
		return Add<HostMouseEvents>(go);
	}

	/// A listener that hands a mouse message on to a component of another object.
	public static UnityAction Message(MonoBehaviour target, string message)
	{
		MethodInfo m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return () => m.Invoke(target, null);
	}

	/// A menu button: a Text label (a MenuText of textId unless null), a background Image child, the MenuEvents
	/// kind T, a ButtonNavigation with that index, and the listener the scene wires to its onClick.
	public T Button<T>(string name, GameObject parent, string textId, int index, float y, UnityAction onClick, bool profileText = false, bool navigation = true) where T : MenuEvents
	{
		Text label = TextObj(name, parent, textId ?? name);
		GameObject go = label.gameObject;
		At(go, 0.3f, y);
		if (textId != null)
		{
			MenuText mt = profileText ? Add<ProfileMenuText>(go) : Add<MenuText>(go);
			mt.textId = textId;
		}
		Add<Image>(Obj("Fondo", go)).color = new Color(1f, 1f, 1f, 0.125f);
		T events = Add<T>(go);
		if (onClick != null) events.onClick.AddPersistentListener(onClick);
		if (navigation) Add<ButtonNavigation>(go).index = index;
		return events;
	}

	/// Up/down (and left/right) neighbours in a cycle, in the given order.
	public static void Chain(params Component[] buttons)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			ButtonNavigation b = buttons[i].GetComponent<ButtonNavigation>();
			b.upButton = b.leftButton = buttons[(i + buttons.Length - 1) % buttons.Length].GetComponent<ButtonNavigation>();
			b.downButton = b.rightButton = buttons[(i + 1) % buttons.Length].GetComponent<ButtonNavigation>();
		}
	}

	/// A blank walk mask: a sprite of transparent (not white, so walkable) pixels, 100 pixels per unit.
	public static SpriteRenderer Mask(GameObject go, int width, int height)
	{
		SpriteRenderer r = Add<SpriteRenderer>(go);
		Texture2D tex = new Texture2D(width, height);
		r.sprite = Sprite.Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
		return r;
	}

	// --- the scene --------------------------------------------------------------------------------------

	public static GameScene Build()
	{
		GameScene s = new GameScene();
		s.BuildAll();
		return s;
	}

	private void BuildAll()
	{
		// Camera: the tk2d camera the game zooms and pans (960x540 native: 200 screen pixels per world unit
		// on the 1920x1080 screen), and the camera that renders the save-game shots.
		camera = Obj("Camera");
		camera.tag = "MainCamera";
		mainCamera = Add<Camera>(camera);
		tk2dCamera tkCam = Add<tk2dCamera>(camera);
		tkCam.nativeResolutionWidth = 960;
		tkCam.nativeResolutionHeight = 540;
		camera.transform.localPosition = new Vector3(0f, 0f, -10f);
		GameObject interfacesCamara = Obj("InterfacesCamara", camera);
		ZoomScript zoom = Add<ZoomScript>(camera);
		zoom.interfacesCamara = interfacesCamara;
		MoveCameraScript move = Add<MoveCameraScript>(camera);
		Off(Add<CameraShake>(camera));
		GameObject cameraBack = Obj("CameraBack", camera, false);
		GameObject gameshot = Obj("GameshotCam", camera);
		Camera gameshotCam = Add<Camera>(gameshot);
		gameshotCam.targetTexture = new RenderTexture(480, 270, 24);

		// Screen-space anchors (RectTransform positions in screen pixels) for the objects placed on screen.
		canvas = Obj("Canvas");
		Add<RectTransform>(canvas);
		RectTransform Anchor(string name, float x, float y)
		{
			RectTransform rt = Add<RectTransform>(Obj(name, canvas));
			rt.position = new Vector3(x, y, 0f);
			return rt;
		}

		// Backgrounds and filters (GameInit hides them until the menu has shown).
		GameObject fondos = Obj("Fondos");
		Add<NubesScript>(Obj("Nubes", fondos));
		GameObject filtros = Obj("Filtros");
		move.fondos = fondos;
		move.filtros = filtros;

		// The walker.
		caminante = Obj("Caminante");
		CaminanteScript cs = Add<CaminanteScript>(caminante);
		CaminantePasosScript pasos = Add<CaminantePasosScript>(caminante);
		pasos.pasoIzq = Obj("PasoIzq", caminante); Add<tk2dSpriteAnimator>(pasos.pasoIzq);
		pasos.pasoDer = Obj("PasoDer", caminante); Add<tk2dSpriteAnimator>(pasos.pasoDer);
		pasos.pasoIzqAtras = Obj("PasoIzqAtras", caminante); Add<tk2dSpriteAnimator>(pasos.pasoIzqAtras);
		pasos.pasoDerAtras = Obj("PasoDerAtras", caminante); Add<tk2dSpriteAnimator>(pasos.pasoDerAtras);
		InterfacesCaminanteScript ic = Off(Add<InterfacesCaminanteScript>(caminante));
		Off(Add<MovingScript>(caminante));
		CaminanteObjetosScript co = Add<CaminanteObjetosScript>(caminante);
		// The items the walker uses on himself: sprites with their animations and fades; the smoke bomb and the
		// night lamp rise from his hands.
		foreach (string n in new[] { "bombaHumo", "capaEterea", "escaramurjo", "haloAstral", "fondoAstral", "lamparaNocturna", "transistor", "tunelCuantico" })
		{
			GameObject item = Fading(n, caminante, false);
			Add<tk2dSpriteAnimator>(item);
			if (n == "bombaHumo" || n == "lamparaNocturna") Off(Add<MovingScript>(item)).duration = 0.5f;
			typeof(CaminanteObjetosScript).GetField(n).SetValue(co, item);
		}
		GameObject sprite = Obj("Sprite", caminante);
		tk2dClippedSprite walkerSprite = Add<tk2dClippedSprite>(sprite);
		Add<MeshRenderer>(sprite);
		Off(Add<FadeInScript>(sprite));
		Off(Add<FadeOutScript>(sprite));
		tk2dSpriteAnimator walkerAnim = Add<tk2dSpriteAnimator>(sprite);
		// His library holds the clips the game plays on him by name (blank): a name it lacks is missing.
		walkerAnim.Library = Add<tk2dSpriteAnimation>(sprite);
		walkerAnim.Library.clips = Array.ConvertAll(new[]
		{
			"Astral/Down", "Astral/Left", "Astral/Right", "Astral/Up", "Death/Blood", "Death/Corruption", "Death/Electrocute",
			"Death/Venom", "Denying", "Faint", "Falling", "Giving", "HandsDown", "HandsUp", "Hopeless", "Idle/Down",
			"Idle/Down/Inside", "Idle/Down2", "Idle/Right", "Idle/Right/Inside", "Idle/Right2", "Idle/Up", "Idle/Up/Inside",
			"Idle/Up/Right", "Idle/Up2", "Interact", "InteractDown", "InteractUp", "Look/Down/Front", "Look/Down/RightR",
			"Look/RightR", "Look/Up/Front", "Meditation", "SadHeadFront", "Seated", "SitMeditation", "Sitting", "SleepBreathing",
			"StandUp", "Taking", "Taking/Error", "Telekinesis/Back", "Telekinesis/Front", "Telekinesis/RightR", "TeleportGround",
			"TeleportOff", "UpFromMeditation", "Walk/Down", "Walk/Right", "Walk/Up", "Walking/Down", "Walking/Left",
			"Walking/Right", "Walking/Up", "Whistling",
		}, tk2dSpriteAnimationClip.Placeholder);
		GameObject reflejo = Obj("Reflejo", sprite);
		Add<tk2dSprite>(reflejo);
		Add<MeshRenderer>(reflejo);
		Off(Add<FadeOutScript>(reflejo));
		Off(Add<FadeInScript>(reflejo));
		Add<CaminanteReflejoScript>(reflejo).sprite = walkerSprite;
		// The night shadow's CaminanteFiltroNoche copies frames cut from art (Resources/CaminanteUnitySprites):
		// without art only its renderer is kept.
		GameObject filtroNoche = Obj("FiltroNoche", caminante);
		Add<SpriteRenderer>(filtroNoche);
		PersonajeNavegacionScript walkerNav = Off(Add<PersonajeNavegacionScript>(caminante));
		walkerNav.sprite = walkerSprite;
		walkerNav.animator = walkerAnim;
		walkerNav.up = "Walk/Up"; walkerNav.down = "Walk/Down"; walkerNav.left = "Walk/Right_FLIPPED"; walkerNav.right = "Walk/Right";
		walkerNav.idle = "Idle/Down";
		walkerNav.speed = 0.5f;
		walkerNav.pasosObj = caminante;
		walkerNav.scenery = FirstScenery;
		PersonajeMovimientoScript inicio = Off(Add<PersonajeMovimientoScript>(caminante));
		inicio.personaje = caminante.transform;
		inicio.sprite = walkerSprite;
		inicio.animator = walkerAnim;
		inicio.animations = new[] { "StandUp" };
		inicio.scenery = FirstScenery;
		cs.cam = mainCamera;
		cs.cameraBack = cameraBack;
		cs.gameshotCam = gameshotCam;
		cs.caminanteObjetos = co;
		cs.sonadorNino = Spirit("SonadorNino");
		cs.sonadorNinoInicio = Spirit("SonadorNinoInicio");
		cs.objetoInventario = Fading("ObjetoInventario", caminante, false);
		Off(Add<MovingScript>(cs.objetoInventario));
		cs.caminanteMovimientoInicio = inicio;
		cs.caminanteReflejo = reflejo;
		cs.caminanteFiltroNoche = filtroNoche;

		// Pointer.
		GameObject puntero = Obj("Puntero");
		Add<tk2dSprite>(puntero);
		Add<MeshRenderer>(puntero);
		Add<tk2dSpriteAnimator>(puntero);
		PunteroScript ps = Add<PunteroScript>(puntero);
		ps.fondoPuntero = Obj("FondoPuntero", puntero); Add<SpriteRenderer>(ps.fondoPuntero);
		ps.fondoPunteroExt = Obj("FondoPunteroExt", puntero, false); Add<SpriteRenderer>(ps.fondoPunteroExt);
		ps.fondoAccion = Obj("FondoAccion", puntero, false); Add<SpriteRenderer>(ps.fondoAccion);

		// Interfaces (all hidden until the game shows them).
		interfaces = Obj("Interfaces");
		GameObject barra = Obj("BarraOpciones", interfaces, false);
		BarraSuperiorScript bs = Add<BarraSuperiorScript>(barra);
		bs.waitForOpen = 0.5f; bs.waitForClose = 1.5f;
		bs.canvasObject = Obj("Canvas", barra);
		At(bs.canvasObject, 0f, 157f); // closed: the bar slides it down to 113 and back
		Off(Add<MovingScript>(bs.canvasObject)).duration = 0.4f;
		bs.interfazReloj = Fading("InterfazReloj", bs.canvasObject);
		bs.reloj = Add<tk2dClippedSprite>(Obj("Reloj", bs.canvasObject));
		Off(Add<FadeInScript>(bs.reloj.gameObject)); Off(Add<FadeOutScript>(bs.reloj.gameObject));
		bs.barraReloj = Add<tk2dClippedSprite>(Obj("BarraReloj", bs.canvasObject));
		bs.barraRelojPosition = Anchor("BarraRelojPosition", 960f, 1060f);
		string[] botones = Enum.GetNames(typeof(BarraSuperiorScript.BUTTONS));
		bs.buttons = new GameObject[botones.Length];
		bs.backs = new GameObject[botones.Length];
		for (int i = 0; i < botones.Length; i++)
		{
			bs.buttons[i] = Fading(botones[i], bs.canvasObject);
			bs.backs[i] = Obj("Back", bs.buttons[i], false);
			Add<SpriteRenderer>(bs.backs[i]);
		}
		GameObject inventarioObjetos = Obj("InventarioObjetos", bs.canvasObject);
		Add<tk2dSprite>(inventarioObjetos);
		Add<tk2dSpriteAnimator>(inventarioObjetos);
		InventarioObjetosScript inv = Add<InventarioObjetosScript>(inventarioObjetos);
		inv.slots = new GameObject[Globals.inventoryMax];
		inv.backs = new GameObject[Globals.inventoryMax];
		for (int i = 0; i < Globals.inventoryMax; i++)
		{
			inv.slots[i] = Obj("Slot" + i, inventarioObjetos);
			inv.backs[i] = Obj("Back" + i, inventarioObjetos);
			Add<SpriteRenderer>(inv.backs[i]);
		}
		ic.inventarioObjetos = inventarioObjetos;
		// The bar hangs from the top edge of the screen (placed there each frame), in native pixels (scale 0.01):
		// as it opens its canvas slides 44 pixels down, which brings the buttons and slots into the pointer's zone.
		PosicionamientoInventarioScript barraPos = Add<PosicionamientoInventarioScript>(barra);
		barraPos.canvasPosition = Anchor("BarraPosition", 960f, 1080f);
		barraPos.update = true;
		barra.transform.localPosition = new Vector3(0f, -1.13f, 0f);
		barra.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		// The scene's event triggers on the bar: a button shows its name while pointed at and runs its action on a
		// click (the notebook opens on the button's tab); a slot is hovered and selected; the eye describes the
		// selected object.
		void Notebook(string tab)
		{
			if (InterfacesCaminanteScript.interactionLock || !BarraSuperiorScript.opened || BarraSuperiorScript.closing) return;
			Globals.interfazIdentificacion.SetActive(false);
			bs.StartCoroutine(bs.Hide());
			Globals.interfazTextosLogros.SetActive(true);
			cs.StartCoroutine(Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().AbrirInterfazSub(tab));
		}
		UnityAction[] acciones =
		{
			() => main.GetComponent<TimeScript>().MementoMori(), () => main.GetComponent<TimeScript>().FastForward(),
			inv.DropObject, inv.UseObject, ic.StartMeditation,
			() => Notebook("Mapa"), () => Notebook("Textos"), () => Notebook("Logros"), cs.ShowMenu,
		};
		for (int i = 0; i < botones.Length; i++)
		{
			int b = i;
			At(bs.buttons[i], i < 5 ? -440f + i * 50f : 240f + (i - 4) * 50f, -22f);
			HostMouseEvents e = Trigger(bs.buttons[i], 40f);
			e.over = () => bs.MouseOverButton(b);
			e.exit = () => bs.MouseExitButton(b);
			e.click = acciones[i];
		}
		for (int i = 0; i < inv.slots.Length; i++)
		{
			int n = i;
			At(inv.slots[i], -175f + i * 50f, -22f);
			At(inv.backs[i], -175f + i * 50f, -22f);
			HostMouseEvents e = Trigger(inv.slots[i], 40f);
			e.enter = () => inv.MouseOverObject(n);
			e.exit = () => inv.MouseExitObject(n);
			e.click = () => inv.SelectObject(n);
		}
		GameObject ojo = Obj("Ojo", inventarioObjetos);
		At(ojo, 215f, -22f);
		HostMouseEvents ojoEvents = Trigger(ojo, 40f);
		ojoEvents.enter = inv.MouseOverEye;
		ojoEvents.exit = inv.MouseExitEye;

		GameObject meditacion = Obj("InterfazMeditacion", interfaces);
		ic.meditacionHalo = Obj("Halo", meditacion, false); Add<tk2dSpriteAnimator>(ic.meditacionHalo);
		ic.meditacionCaminante = Obj("Caminante", meditacion, false); Add<BoxCollider2D>(ic.meditacionCaminante).enabled = false;
		// The halo and the meditating walker show where the walker sits; the pointer on the meditating walker
		// reaches the walker's InterfacesCaminanteScript, whose mouse messages open and close the essences.
		Add<PosicionamientoInventarioScript>(ic.meditacionHalo);
		Add<PosicionamientoInventarioScript>(ic.meditacionCaminante);
		HostMouseEvents walkerEvents = Add<HostMouseEvents>(ic.meditacionCaminante);
		walkerEvents.over = Message(ic, "OnMouseOver");
		walkerEvents.exit = Message(ic, "OnMouseExit");
		walkerEvents.click = Message(ic, "OnMouseUpAsButton");
		Add<tk2dSprite>(ic.meditacionCaminante);
		Add<tk2dSpriteAnimator>(ic.meditacionCaminante);
		Off(Add<FadeOutScript>(ic.meditacionCaminante));
		ic.meditacionFondo = Fading("Fondo", meditacion, false);
		ic.meditacionFiltro = Fading("Filtro", meditacion, false);
		Add<MeditacionFiltroScript>(ic.meditacionFiltro);
		ic.inventarioEsencias = EssenceInventory();
		ic.interfazFormulas = Obj("InterfazFormulas", interfaces, false);
		Add<tk2dSprite>(ic.interfazFormulas);
		Off(Add<FadeInScript>(ic.interfazFormulas));
		Off(Add<FadeOutScript>(ic.interfazFormulas));

		// The description panel (the forge fades it).
		GameObject descripciones = Obj("InterfazDescripciones", interfaces, false);
		Add<tk2dSprite>(descripciones);
		Add<MeshRenderer>(descripciones);
		Off(Add<FadeInScript>(descripciones));
		Off(Add<FadeOutScript>(descripciones));
		TextMesh textoDescripcion = TextMeshObj("Texto", descripciones);
		GameObject identificacion = Obj("InterfazIdentificacion", interfaces, false);
		Add<MeshRenderer>(identificacion);
		Add<tk2dSpriteAnimator>(identificacion);
		TextMesh textoIdentificacion = TextMeshObj("Texto", identificacion);

		GameObject dialogos = Obj("InterfazDialogos", interfaces, false);
		Add<SpriteRenderer>(dialogos);
		Off(Add<FadeInScript>(dialogos)); Off(Add<FadeOutScript>(dialogos));
		Add<PosicionamientoInventarioScript>(dialogos);
		InterfazDialogosScript ids = Add<InterfazDialogosScript>(dialogos);
		ids.fondo = Fading("Fondo", dialogos, true, false);
		ids.texto = TextMeshObj("Texto", dialogos);
		ids.speed = 40f;

		GameObject notificaciones = Obj("InterfazNotificaciones", interfaces, false);
		NotificacionTextoScript nt = Add<NotificacionTextoScript>(Obj("Notificacion", notificaciones, false));
		nt.fondo = Fading("Fondo", nt.gameObject, true, false);
		nt.texto = TextMeshObj("Texto", nt.gameObject);
		Add<InterfazNotificacionesScript>(notificaciones).textNotification = nt;

		GameObject cuadroTexto = Obj("InterfazCuadroTexto", interfaces, false);
		Add<PosicionamientoInventarioScript>(cuadroTexto).canvasPosition = Anchor("CuadroTextoPosition", 960f, 1000f);
		CuadroTextoScript cts = Add<CuadroTextoScript>(Obj("TextoSuperior", cuadroTexto, false));
		cts.fondo = Fading("Fondo", cts.gameObject, true, false);
		cts.texto = TextMeshObj("Texto", cts.gameObject);
		Add<InterfazCuadroTextoScript>(cuadroTexto).textoSuperior = cts;

		GameObject notificacionLogro = Obj("InterfazNotificacionLogro", interfaces, false);
		NotificacionLogroScript nl = Add<NotificacionLogroScript>(Obj("Notificacion", notificacionLogro, false));
		nl.fondo = Fading("Fondo", nl.gameObject, true, false);
		nl.icono = Fading("Icono", nl.gameObject).GetComponent<tk2dSprite>();
		nl.texto = TextMeshObj("Texto", nl.gameObject);
		Add<InterfazNotificacionLogroScript>(notificacionLogro).notification = nl;

		// The notebook: a blank 4.4 x 3 units background (whose bounds close it on a click beside it), the tab
		// headers along its top edge, and on the map page a button for the first scenery.
		GameObject textosLogros = Obj("InterfazTextosLogros", interfaces, false);
		InterfazTextosLogrosScript itl = Add<InterfazTextosLogrosScript>(textosLogros);
		itl.fondo = Add<SpriteRenderer>(Obj("Fondo", textosLogros));
		itl.fondo.sprite = Sprite.Create(new Texture2D(440, 300), new Rect(0f, 0f, 440f, 300f), new Vector2(0.5f, 0.5f), 100f);
		itl.paginas = new GameObject[InterfazTextosLogrosScript.tabs.Length];
		itl.pestanas = new tk2dSprite[InterfazTextosLogrosScript.tabs.Length];
		for (int i = 0; i < itl.paginas.Length; i++)
		{
			itl.paginas[i] = Obj(InterfazTextosLogrosScript.tabs[i], textosLogros, false);
			itl.pestanas[i] = Add<tk2dSprite>(Obj("Pestana" + InterfazTextosLogrosScript.tabs[i], textosLogros));
			itl.pestanas[i].dimensions = new Vector2(100f, 30f);
			At(itl.pestanas[i].gameObject, -1.5f + i * 1.1f, 1.3f);
			Add<MeshRenderer>(itl.pestanas[i].gameObject);
		}
		itl.tituloMapa = TextMeshObj("TituloMapa", itl.paginas[0]);
		GameObject botonMapa = Obj("BotonLlanura", itl.paginas[0]);
		((RectTransform)Add<RectTransform>(botonMapa)).sizeDelta = new Vector2(40f, 40f);
		BotonMapa llanuraMapa = Add<BotonMapa>(botonMapa);
		llanuraMapa.textId = "ESCENARIO_LLANURA";
		llanuraMapa.icon = Add<tk2dSprite>(Obj("Icono", botonMapa));
		itl.texto = TextMeshObj("Texto", textosLogros);
		itl.pagina = TextMeshObj("Pagina", textosLogros);

		GameObject iconoGuardado = Obj("IconoGuardado", interfaces, false);
		Add<tk2dSprite>(iconoGuardado);
		Add<tk2dSpriteAnimator>(iconoGuardado);

		// The action menu: one ObjetoAccionScript per action, shown by ObjetoEscenarioScript (the renderer's bounds
		// close it on a click beside it).
		GameObject menuAcciones = Obj("MenuAcciones", interfaces, false);
		Add<tk2dSlicedSprite>(menuAcciones);
		Add<MeshRenderer>(menuAcciones);
		Off(Add<FadeInScript>(menuAcciones));
		Off(Add<FadeOutScript>(menuAcciones));
		GameObject accionesObj = Obj("Acciones", menuAcciones);
		foreach (string a in new[] { "observar", "usar", "coger", "escuchar", "combinar" })
		{
			GameObject go = Obj(a, accionesObj, false);
			Add<tk2dSprite>(go);
			Add<tk2dSpriteAnimator>(go);
			Add<BoxCollider2D>(go).size = new Vector2(0.14f, 0.14f);
			ObjetoAccionScript oa = Add<ObjetoAccionScript>(go);
			oa.action = a;
			oa.animationIn = "Accion_" + a + "_In"; oa.animationOut = "Accion_" + a + "_Out"; oa.animationClick = "Accion_" + a + "_Click";
			oa.back = Obj("Back", go, false);
			Add<tk2dSprite>(oa.back);
			oa.icon = Obj("Icono", go);
			Add<tk2dSprite>(oa.icon);
			Off(Add<FadeInScript>(oa.icon));
			Off(Add<FadeOutScript>(oa.icon));
		}

		GameObject filtroNegro = Fading("FiltroNegro", interfaces, false);

		// Sceneries: the first one; ZonaQue, which holds the jade flask whose dynamic object registers the
		// statuses every drop reads (InventarioObjetosScript.DropObjectSub); Gnodromo, which holds the quantum
		// tunnel (its field fading in and out as the walker comes) that registers the transistor's return point,
		// and where the walker arrives. Nothing else of them was kept.
		escenarios = Obj("Escenarios");
		Add<EscenariosScript>(escenarios);
		firstScenery = Scenery("Llanura", FirstScenery, "Antano/Llanura/Musica", out firstNavigation);
		firstScenery.textId = "ESCENARIO_LLANURA";
		GameObject llanura = firstScenery.gameObject;
		ConfiguracionEscenario zonaQue = Scenery("ZonaQue", "Nevada/ZonaQue/Exterior", "Nevada/ZonaQue/Musica", out _);
		zonaQue.textId = "ESCENARIO_ZONAQUE";
		ObjetoScript flask = SceneryObject(zonaQue, "CantimploraJadeZonaQue", "ICANTIMPLORAJADE");
		Add<CantimploraJadeScript>(flask.gameObject).cantimplora = flask;
		ConfiguracionEscenario gnodromo = Scenery("Gnodromo", "Gnodromo/Exterior", "Gnodromo/Musica", out _);
		gnodromo.textId = "ESCENARIO_GNODROMO";
		ObjetoScript tunel = SceneryObject(gnodromo, "TunelCuantico", "");
		At(tunel.objetoEscenario, 0.8f, 0.2f);
		TunelCuanticoGnodromoScript t = Add<TunelCuanticoGnodromoScript>(tunel.gameObject);
		t.tunel = tunel;
		t.tunelScript = tunel.objetoEscenario.GetComponent<ObjetoEscenarioScript>();
		t.campo = Fading("Campo", tunel.gameObject, false);
		GameObject posicionGnodromo = Obj("PosicionGnodromo", gnodromo.gameObject);
		At(posicionGnodromo, 0.4f, -0.5f);
		co.tunelGnodromo = t;
		co.posicionGnodromo = posicionGnodromo.transform;
		GameObject posicionInicial = Obj("PosicionInicial", llanura);
		At(posicionInicial, 0f, -0.5f);
		cs.posicionInicial = posicionInicial.transform;
		GameObject cabana = Obj("Cabana", llanura);
		At(cabana, 1f, 0.3f);
		inicio.points = new[] { cabana.transform };
		inicio.navegacion = firstNavigation;
		walkerNav.navegacion = firstNavigation;
		// The weather's layers, hidden until the day's weather (or the console) shows them.
		WeatherScript weather = Add<WeatherScript>(Obj("Weather", escenarios));
		weather.nublado = Fading("Nublado", weather.gameObject, false);
		Add<DiaNocheColorScript>(weather.nublado);
		weather.lluviaFondo = Obj("LluviaFondo", weather.gameObject, false);
		weather.lluviaFiltro = Obj("LluviaFiltro", weather.gameObject, false);
		weather.niebla = Fading("Niebla", weather.gameObject, false);
		weather.sol = Obj("Sol", weather.gameObject, false);

		objetos = Obj("Objetos");
		ObjetosScript objetosScript = Add<ObjetosScript>(objetos);
		// The essences the formulas name, and a blank inventory object for each object they make (prefabs: assets,
		// outside the scene).
		List<string> esencias = new List<string>();
		List<ObjetoScript> forjables = new List<ObjetoScript>();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		foreach (Formula f in Globals.GetFormulas())
		{
			foreach (string e in f.recipe.Split('+')) if (!esencias.Contains(e)) esencias.Add(e);
			forjables.Add(InventoryObject(f.result, prefabs));
		}
		esencias.Sort();
		objetosScript.essences = esencias.ToArray();
		objetosScript.inventoryObjects = forjables.ToArray();

		GameObject pointPrefab = Obj("PointPrefab", interfaces, false);
		Add<SpriteRenderer>(pointPrefab);

		BuildMenu(Anchor("MenuPosition", 960f, 540f));

		// The object carrying the start scripts.
		main = Obj("GameInit");
		AppInit appInit = Add<AppInit>(main);
		appInit.startDebugHUD = true;
		appInit.notebookDemoInfo = Obj("NotebookDemoInfo", main, false);
		DevController dev = Add<DevController>(main);
		dev.debugHUDObj = TextObj("DebugHUD", main, "", false).gameObject;
		Add<ScreenRecorder>(main);
		Add<FullscreenController>(main);
		// The developer tools' sound-event table: pending, the layers the first scenery plays (its rows of
		// EnvironmentSoundManager.config, each with the call that plays it); the studio's, the interface sounds the
		// game plays everywhere (FMODEvents keeps no calls for them). Then the Sound panel's animation preview.
		FMODEvents fmodEvents = Add<FMODEvents>(Obj("FMODEvents", main));
		List<FMODEvents.FMODEvent> firstSceneryEvents = new List<FMODEvents.FMODEvent>();
		foreach (EnvironmentSoundManager.SceneryEvent e in EnvironmentSoundManager.config)
			if (e.scenery == FirstScenery)
				firstSceneryEvents.Add(SoundEvent(e.eventPath, "LOOP", new FMODEvents.FMODEvent.EventCall { objectPath = main.name, scenery = FirstScenery, script = typeof(EnvironmentSoundManager).Name, gameObject = main }));
		fmodEvents.pending = firstSceneryEvents.ToArray();
		fmodEvents.events = Array.ConvertAll(new[] { "FX/Interfaz/Acciones/Click", "FX/Interfaz/Acciones/MenuAcciones/ActionOn", "FX/Interfaz/Acciones/MenuAcciones/MenuAccionesAbrir",
			"FX/Interfaz/Acciones/MenuAcciones/MenuAccionesCerrar", "FX/Interfaz/Esencias/EsenciaError", "FX/Interfaz/Menu/MenuClick" }, p => SoundEvent(p, "ONESHOT"));
		dev.animatorPreview = Obj("AnimatorPreview", main, false);
		Add<tk2dSprite>(dev.animatorPreview);
		Add<tk2dSpriteAnimator>(dev.animatorPreview);
		Add<SpriteRenderer>(Obj("Fondo", dev.animatorPreview));
		gameInit = Add<GameInit>(main);
		TimeScript ts = Add<TimeScript>(main);
		ts.debugHUD = dev.debugHUDObj;
		ts.fondoFinal = Fading("FondoFinal", main, false);
		ts.nieblaFinal = Fading("NieblaFinal", main, false);
		ts.nieblaFinal2 = Fading("NieblaFinal2", main, false);
		Add<EnvironmentSoundManager>(main);
		// The achievements whose parts the game's code names as it sends them (AchievementsManager.AddProgress and
		// AddProfileProgress); the world's belong to one scenery. Those whose parts only the sceneries' content names
		// (lenses, braziers, mirrors, engravings...) were not kept.
		AchievementsManager achievements = Add<AchievementsManager>(main);
		achievements.achievements = new[]
		{
			Achievement("LOGRO_BABILONIA", "TransporteMaranaJardines", "TransporteMaranaRemanso", "TransporteMaranaFaro", "TransporteMaranaOasis", "TransporteMaranaZonaQue"),
			Achievement("LOGRO_CONFIANZA", "Torvo", "Cande", "Umbra"),
			Achievement("LOGRO_FANTASMAS", "FantasmasCarromato", "Miragro"),
			Achievement("LOGRO_MUERTES", "MuerteFinalDia", "MuerteBarreraEnergia", "MuerteContencionPergamino", "MuerteEsferaAlquimica", "MuerteGuardaespaldas",
				"MuerteCaida", "MuerteRotura", "MuerteSendaOscura", "MuerteAtaqueTorvo"),
		};
		achievements.worldAchievements = new[]
		{
			Achievement("LOGRO_8ESTATUAS", "EstatuaMinistrosCripta", "EstatuaReyCripta", "EstatuaForasteroCripta", "EstatuaReinaCripta", "EstatuaDemiurgosCripta",
				"EstatuaPrincipeCripta", "EstatuaSalvajesCripta", "EstatuaPrincesaCripta"),
		};

		GameInit gi = gameInit;
		gi.escenarioInicial = FirstScenery;
		gi.caminante = caminante;
		gi.caminanteSprite = sprite;
		gi.caminantePreview = Obj("CaminantePreview", interfaces, false);
		gi.puntero = puntero;
		gi.barraOpciones = barra;
		gi.interfazMeditacion = meditacion;
		// The scene's meditation switch (a new game copies it to Settings.meditation).
		dev.meditation = true;
		gi.inventarioEsencias = ic.inventarioEsencias;
		gi.inventarioObjetos = inventarioObjetos;
		gi.interfazDescripciones = descripciones;
		gi.textoDescripcionInv = textoDescripcion.gameObject;
		gi.interfazIdentificacion = identificacion;
		gi.textoIdentificacion = textoIdentificacion.gameObject;
		gi.interfazTextos = TextsPanel();
		gi.interfazDialogos = dialogos;
		gi.interfazNotificaciones = notificaciones;
		gi.interfazCuadroTexto = cuadroTexto;
		gi.interfazArcon = Chest();
		gi.interfazTransportes = TravelMaps(out gi.interfazTuneles, out gi.interfazEspejos);
		gi.interfazMonolito = MonolithPanel();
		gi.interfazTextosLogros = textosLogros;
		gi.interfazNotificacionLogro = notificacionLogro;
		gi.iconoGuardado = iconoGuardado;
		gi.menuAcciones = menuAcciones;
		gi.filtroNegro = filtroNegro;
		gi.fondos = fondos;
		gi.filtros = filtros;
		gi.escenarios = escenarios;
		gi.objetos = objetos;
		gi.menu = menu;
		gi.pointPrefab = pointPrefab;
	}

	// A scenery under Escenarios: its configuration (ambient sound named as the scenery), a blank base, its navigation
	// with a blank walkable mask 6.4 x 3.6 units around the origin, its path and its objects' base.
	private ConfiguracionEscenario Scenery(string name, string escenario, string musica, out NavegacionScript navigation)
	{
		ConfiguracionEscenario c = Add<ConfiguracionEscenario>(Obj(name, escenarios));
		c.escenario = c.sonidosAmbiente = escenario;
		c.musica = musica;
		c.basesVisibles = new[] { Obj("Base", c.gameObject) };
		Add<tk2dSprite>(c.basesVisibles[0]);
		c.navegacionActiva = Obj("Navegacion", c.gameObject, false);
		navigation = Add<NavegacionScript>(c.navegacionActiva);
		navigation.identificador = name;
		navigation.escenario = escenario;
		navigation.caminos = Mask(Obj("Caminos", c.navegacionActiva), 640, 360);
		navigation.objetos = Mask(Obj("Objetos", c.navegacionActiva), 640, 360);
		c.caminoActivo = Obj("Camino", c.gameObject, false);
		c.baseObjetosActiva = Obj("Objetos", c.gameObject, false);
		return c;
	}

	/// An object in a scenery's objects' base: its ObjetoScript with a scenery form.
	public ObjetoScript SceneryObject(ConfiguracionEscenario scenery, string name, string textId)
	{
		ObjetoScript o = Add<ObjetoScript>(Obj(name, scenery.baseObjetosActiva));
		o.objectName = name;
		o.escenario = scenery.escenario;
		o.escenarioTextoId = textId;
		o.objetoEscenario = SceneryForm(o.gameObject, true);
		return o;
	}

	// An object's scenery form: a blank sprite with its fades, a 0.2-unit collider, ObjetoEscenarioScript with its
	// navigation point, effects and aura, and the observe script.
	private GameObject SceneryForm(GameObject root, bool active)
	{
		GameObject esc = Fading("Escenario", root, active);
		Add<BoxCollider2D>(esc).size = new Vector2(0.2f, 0.2f);
		ObjetoEscenarioScript oe = Add<ObjetoEscenarioScript>(esc);
		oe.navigationPoint = Obj("PuntoNavegacion", esc);
		oe.efectos = Fading("Efectos", esc, false);
		Add<tk2dSpriteAnimator>(oe.efectos);
		oe.aura = Fading("Aura", esc, false);
		Add<ObjetoObservarScript>(esc);
		return esc;
	}

	// The chest's interface: background (a blank 4.4 x 3 units sprite, whose bounds close it on a click beside it),
	// both grids' templates, the two buttons.
	private GameObject Chest()
	{
		GameObject ui = Obj("InterfazArcon", interfaces, false);
		Add<tk2dSprite>(ui);
		Add<tk2dSpriteAnimator>(ui);
		InterfazArconScript ia = Add<InterfazArconScript>(ui);
		ia.fondo = Fading("Fondo", ui, true, false);
		ia.fondo.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(440, 300), new Rect(0f, 0f, 440f, 300f), new Vector2(0.5f, 0.5f), 100f);
		ia.inventarioObjetos = Obj("InventarioObjetos", ui);
		Add<tk2dSprite>(ia.inventarioObjetos);
		Add<tk2dSpriteAnimator>(ia.inventarioObjetos);
		ia.slotsArcon = Obj("SlotsArcon", ui).transform;
		ia.slotIcon = Fading("SlotIcon", ui, false);
		GameObject amount = Obj("Cantidad", ia.slotIcon);
		Add<tk2dTextMesh>(amount);
		Off(Add<FadeInTextScript>(amount));
		Off(Add<FadeOutTextScript>(amount));
		ia.slotButton = Fading("SlotButton", ui, false, false);
		At(ia.slotButton, -1f, 0.9f);
		Add<BoxCollider2D>(ia.slotButton).size = new Vector2(0.1f, 0.1f);
		Add<ArconSlot>(ia.slotButton).arcon = ia;
		ia.botonDejar = Fading("BotonDejar", ui, false);
		At(ia.botonDejar, 1.2f, 0.9f);
		Add<BoxCollider2D>(ia.botonDejar).size = new Vector2(0.15f, 0.15f);
		ArconBotonDejar dejar = Add<ArconBotonDejar>(ia.botonDejar);
		dejar.arcon = ia;
		dejar.back = Obj("Back", ia.botonDejar, false);
		ia.botonCoger = Fading("BotonCoger", ui, false);
		At(ia.botonCoger, 1.2f, 0.6f);
		Add<BoxCollider2D>(ia.botonCoger).size = new Vector2(0.15f, 0.15f);
		ArconBotonCoger coger = Add<ArconBotonCoger>(ia.botonCoger);
		coger.arcon = ia;
		coger.back = Obj("Back", ia.botonCoger, false);
		// The eye beside the carried objects: it describes the selected one.
		GameObject ojo = Obj("Ojo", ia.inventarioObjetos);
		At(ojo, 0f, 0.9f);
		Add<BoxCollider2D>(ojo).size = new Vector2(0.1f, 0.1f);
		Add<ArconOjo>(ojo).arcon = ia;
		return ui;
	}

	// The text panel: a blank 5 x 3.4 units sprite (a click beside it closes the text), the text, its page counter,
	// background and page buttons.
	private GameObject TextsPanel()
	{
		GameObject go = Obj("InterfazTextos", interfaces, false);
		Add<tk2dSprite>(go).dimensions = new Vector2(500f, 340f);
		Add<MeshRenderer>(go);
		Add<tk2dSpriteAnimator>(go);
		InterfazTextosScript panel = Add<InterfazTextosScript>(go);
		panel.texto = TextMeshObj("Texto", go).gameObject;
		panel.pagina = TextMeshObj("Pagina", go).gameObject;
		panel.fondo = Fading("Fondo", go, true, false);
		GameObject arriba = Obj("Arriba", go);
		At(arriba, 2.2f, 1.4f);
		Add<BoxCollider2D>(arriba).size = new Vector2(0.3f, 0.3f);
		Add<InterfazTextosUpScript>(arriba).interfazTextos = panel;
		GameObject abajo = Obj("Abajo", go);
		At(abajo, 2.2f, -1.4f);
		Add<BoxCollider2D>(abajo).size = new Vector2(0.3f, 0.3f);
		Add<InterfazTextosDownScript>(abajo).interfazTextos = panel;
		return go;
	}

	// The essence inventory, placed at the walker as it opens (he sits in its middle): six essence slots, the
	// three-slot recipient, the page and confirm buttons, its mask (all white: the whole panel) and the heard and
	// learnt formula grids with their page buttons.
	private GameObject EssenceInventory()
	{
		GameObject inv = Obj("InventarioEsencias", interfaces, false);
		Add<PosicionamientoInventarioScript>(inv);
		Add<tk2dSprite>(inv);
		Add<MeshRenderer>(inv);
		Add<tk2dSpriteAnimator>(inv);
		InventarioEsenciasScript s = Add<InventarioEsenciasScript>(inv);
		s.essences = new GameObject[6];
		for (int i = 0; i < s.essences.Length; i++)
		{
			GameObject e = Fading("Esencia" + i, inv);
			At(e, -1.5f + i * 0.3f, 0.7f);
			Add<tk2dSpriteAnimator>(e);
			Add<BoxCollider2D>(e).size = new Vector2(0.2f, 0.2f);
			EsenciaScript es = Add<EsenciaScript>(e);
			es.cantidad = TextMeshObj("Cantidad", e).gameObject;
			Add<tk2dTextMesh>(es.cantidad);
			s.essences[i] = e;
		}
		s.recipient = new GameObject[3];
		for (int i = 0; i < s.recipient.Length; i++)
		{
			GameObject r = Fading("Ingrediente" + i, inv);
			At(r, -0.6f + i * 0.3f, -0.7f);
			Add<tk2dSpriteAnimator>(r);
			Add<BoxCollider2D>(r).size = new Vector2(0.2f, 0.2f);
			IngredienteScript ing = Add<IngredienteScript>(r);
			ing.back = Obj("Back", r, false);
			Add<SpriteRenderer>(ing.back);
			s.recipient[i] = r;
		}
		s.upButton = PageButton<InventarioEsenciasUpScript>("Arriba", inv, -1.8f, 0.7f, false);
		s.downButton = PageButton<InventarioEsenciasDownScript>("Abajo", inv, 0.3f, 0.7f, false);
		s.confirmButton = Obj("Confirmar", inv, false);
		At(s.confirmButton, 0.6f, -0.7f);
		Add<BoxCollider2D>(s.confirmButton).size = new Vector2(0.2f, 0.2f);
		Add<InventarioEsenciasConfirmScript>(s.confirmButton);
		Texture2D white = new Texture2D(400, 200);
		Color[] pixels = new Color[400 * 200];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		white.SetPixels(pixels);
		s.mask = Add<SpriteRenderer>(Obj("Mascara", inv));
		s.mask.sprite = Sprite.Create(white, new Rect(0f, 0f, 400f, 200f), new Vector2(0.5f, 0.5f), 100f);
		s.slotsLeft = Obj("FormulasEscuchadas", inv).transform;
		s.slotsLeft.localPosition = new Vector3(-1.9f, 0.35f, 0f);
		TextMeshObj("Titulo", s.slotsLeft.gameObject);
		s.slotsRight = Obj("FormulasAprendidas", inv).transform;
		s.slotsRight.localPosition = new Vector3(1f, 0.35f, 0f);
		TextMeshObj("Titulo", s.slotsRight.gameObject);
		PageButton<FormulasEscuchadasUpScript>("EscuchadasArriba", inv, -1.75f, -0.75f);
		PageButton<FormulasEscuchadasDownScript>("EscuchadasAbajo", inv, -1.15f, -0.75f);
		PageButton<FormulasAprendidasUpScript>("AprendidasArriba", inv, 1.15f, -0.75f);
		PageButton<FormulasAprendidasDownScript>("AprendidasAbajo", inv, 1.75f, -0.75f);
		s.botonEscuchada = Fading("BotonEscuchada", inv, false, false);
		Add<BoxCollider2D>(s.botonEscuchada).size = new Vector2(0.12f, 0.15f);
		Add<FormulaEscuchadaSlot>(s.botonEscuchada).inventory = s;
		s.iconoEscuchada = Fading("IconoEscuchada", inv, false);
		s.botonAprendida = Fading("BotonAprendida", inv, false, false);
		Add<BoxCollider2D>(s.botonAprendida).size = new Vector2(0.12f, 0.15f);
		Add<FormulaAprendidaSlot>(s.botonAprendida).inventory = s;
		s.iconoAprendida = Fading("IconoAprendida", inv, false);
		return inv;
	}

	// A page button of the essence inventory: its highlight sprite, a collider and its script.
	private GameObject PageButton<T>(string name, GameObject parent, float x, float y, bool active = true) where T : MonoBehaviour
	{
		GameObject go = Obj(name, parent, active);
		At(go, x, y);
		Add<SpriteRenderer>(go);
		Add<BoxCollider2D>(go).size = new Vector2(0.2f, 0.2f);
		Add<T>(go);
		return go;
	}

	// A blank inventory object (the prefab the forge, the inventory and a drop copy): its inventory form, its scenery
	// form to take it (collider, effects, aura, levitation, the take script) and its meditation form (the forge's
	// effect and a closed essence). Its texts are its inventory text (I + the name in capitals).
	private ObjetoScript InventoryObject(string name, GameObject holder)
	{
		GameObject root = Obj(name, holder);
		ObjetoScript os = Add<ObjetoScript>(root);
		os.objectName = name;
		os.prefab = root.transform;
		os.spriteInventario = "I" + name;
		os.inventarioTextoId = os.escenarioTextoId = "I" + name.ToUpperInvariant();
		os.objetoInventario = Obj("Inventario", root, false);
		// The objects InventarioObjetosScript.UseObject uses on the walker.
		string[] selfUsable = { "BombaHumo", "CantimploraJade", "CapaEterea", "LamparaNocturna", "TransistorOptimizado" };
		Add<ObjetoInventarioScript>(os.objetoInventario).selfUsable = Array.IndexOf(selfUsable, name) >= 0;
		GameObject esc = os.objetoEscenario = SceneryForm(root, false);
		ObjetoEscenarioScript oe = esc.GetComponent<ObjetoEscenarioScript>();
		oe.allowedActions = new[] { "coger" };
		oe.maxDistance = 0.3f;
		Off(Add<ObjetoLevitacionScript>(esc));
		oe.accionCoger.AddPersistentListener(Add<ObjetoCogerScript>(esc).Execute);
		GameObject med = os.objetoMeditacion = Fading("Meditacion", root, false);
		Add<BoxCollider2D>(med).size = new Vector2(0.2f, 0.2f);
		ObjetoMeditacionScript m = Add<ObjetoMeditacionScript>(med);
		m.tipoEsenciaInicial = "cerrada";
		m.efectos = Fading("Efectos", med, false);
		Add<tk2dSpriteAnimator>(m.efectos);
		m.aura = Fading("Aura", med, false);
		m.efectoForjado = Obj("EfectoForjado", med, false);
		Add<tk2dSpriteAnimator>(m.efectoForjado);
		m.esenciaObj = Fading("Esencia", med, false);
		Add<tk2dSpriteAnimator>(m.esenciaObj);
		Off(Add<MovingScript>(m.esenciaObj));
		if (name == "CantimploraJade") JadeFlaskMenu(os);
		return os;
	}

	// The jade flask's melody menu, which its use on the walker opens (CantimploraJadeScript): a blank 2.4 x 3.2 units
	// background (a click beside it closes the menu), its frame, and the four melodies' buttons.
	private void JadeFlaskMenu(ObjetoScript os)
	{
		CantimploraJadeScript c = Add<CantimploraJadeScript>(os.gameObject);
		c.cantimplora = os;
		c.interfaz = Obj("Interfaz", os.gameObject, false);
		c.fondo = Mask(Obj("Fondo", c.interfaz), 240, 320);
		c.fondoAlpha = 0.8f;
		c.marco = Add<tk2dSlicedSprite>(Obj("Marco", c.interfaz));
		c.botones = Obj("Botones", c.interfaz, false);
		GameObject[] melodies = Array.ConvertAll(new[] { "Remanso", "Fronda", "Incuria", "Refugio" }, n => TextObj(n, c.botones).gameObject);
		for (int i = 0; i < melodies.Length; i++)
		{
			At(melodies[i], 0.3f, 0.6f - i * 0.4f);
			Add<Image>(Obj("Fondo", melodies[i]));
			Add<ButtonEvents>(melodies[i]);
		}
		c.botonRemanso = melodies[0];
		c.botonFronda = melodies[1];
		c.botonIncuria = melodies[2];
		c.botonRefugio = melodies[3];
	}

	// The essence monolith's panel: the player's nine essences above (with their amounts), the monolith's nine
	// slots below, confirm; the background is a blank 4 x 2.4 units sprite.
	private GameObject MonolithPanel()
	{
		GameObject go = Obj("InterfazMonolito", interfaces, false);
		Add<tk2dSpriteAnimator>(go);
		InterfazMonolitoScript panel = Add<InterfazMonolitoScript>(go);
		panel.fondo = Obj("Fondo", go);
		Mask(panel.fondo, 400, 240);
		Off(Add<FadeOutScript>(panel.fondo));
		int n = 9;
		panel.botonesInventario = new GameObject[n];
		panel.iconosInventario = new GameObject[n];
		panel.cantidadesInventario = new GameObject[n];
		panel.botonesMonolito = new GameObject[n];
		panel.iconosMonolito = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			float x = -1.6f + i * 0.4f;
			panel.botonesInventario[i] = MonolithSlot<MonolitoEsencia>("Esencia" + i, go, x, 0.5f, i, out panel.iconosInventario[i]);
			panel.cantidadesInventario[i] = TextMeshObj("Cantidad" + i, go).gameObject;
			Add<tk2dTextMesh>(panel.cantidadesInventario[i]);
			panel.botonesMonolito[i] = MonolithSlot<MonolitoIngrediente>("Ingrediente" + i, go, x, -0.2f, i, out panel.iconosMonolito[i]);
		}
		panel.botonConfirmar = Fading("Confirmar", go, false);
		At(panel.botonConfirmar, 0f, -0.8f);
		Add<BoxCollider2D>(panel.botonConfirmar).size = new Vector2(0.3f, 0.2f);
		Add<MonolitoBotonConfirmar>(panel.botonConfirmar).back = Obj("Back", panel.botonConfirmar, false);
		return go;
	}

	private GameObject MonolithSlot<T>(string name, GameObject parent, float x, float y, int index, out GameObject icon) where T : MonoBehaviour
	{
		GameObject button = Fading(name, parent, true, false);
		At(button, x, y);
		Add<BoxCollider2D>(button).size = new Vector2(0.3f, 0.3f);
		icon = Fading("Icono", button);
		tk2dSpriteAnimator anim = Add<tk2dSpriteAnimator>(icon);
		T slot = Add<T>(button);
		typeof(T).GetField("index").SetValue(slot, index);
		typeof(T).GetField("animator").SetValue(slot, anim);
		return button;
	}

	// The three travel maps (transport platforms, tunnels, mirrors): each a frame, title and layers over a blank
	// 4 x 3 units background; the sceneries add their icons, routes and buttons.
	private GameObject TravelMaps(out GameObject tuneles, out GameObject espejos)
	{
		GameObject transportes = Obj("InterfazTransportes", interfaces, false);
		InterfazTransportesScript it = Add<InterfazTransportesScript>(transportes);
		MapPanel(transportes, out it.fondo, out it.marco, out it.titulo, out it.enlacesDirectos);
		it.fondoAlpha = 0.8f;
		it.areas = Obj("Areas", transportes);
		it.iconos = Obj("Iconos", transportes);
		it.caminos = Obj("Caminos", transportes);
		it.botones = Obj("Botones", transportes, false);

		tuneles = Obj("InterfazTuneles", interfaces, false);
		InterfazTunelesScript itu = Add<InterfazTunelesScript>(tuneles);
		MapPanel(tuneles, out itu.fondo, out itu.marco, out itu.titulo, out itu.enlacesDirectos);
		itu.fondoAlpha = 0.8f;
		itu.caminosFijos = Add<tk2dSprite>(Obj("CaminosFijos", tuneles));
		itu.area = Add<tk2dSprite>(Obj("Area", tuneles));
		itu.iconos = Obj("Iconos", tuneles);
		itu.caminos = Obj("Caminos", tuneles);
		itu.botones = Obj("Botones", tuneles, false);

		espejos = Obj("InterfazEspejos", interfaces, false);
		InterfazEspejosScript ie = Add<InterfazEspejosScript>(espejos);
		MapPanel(espejos, out ie.fondo, out ie.marco, out ie.titulo, out ie.enlacesDirectos);
		ie.fondoAlpha = 0.8f;
		ie.caminosFijos = Add<tk2dSprite>(Obj("CaminosFijos", espejos));
		ie.area = Add<tk2dSprite>(Obj("Area", espejos));
		ie.iconos = Obj("Iconos", espejos);
		ie.caminos = Obj("Caminos", espejos);
		ie.botones = Obj("Botones", espejos, false);
		return transportes;
	}

	private void MapPanel(GameObject ui, out SpriteRenderer fondo, out tk2dBaseSprite marco, out tk2dSprite titulo, out tk2dSprite enlaces)
	{
		fondo = Mask(Obj("Fondo", ui), 400, 300);
		marco = Add<tk2dSlicedSprite>(Obj("Marco", ui));
		titulo = Add<tk2dSprite>(Obj("Titulo", ui));
		Add<MeshRenderer>(titulo.gameObject);
		TextMeshObj("Texto", titulo.gameObject);
		enlaces = Add<tk2dSprite>(Obj("EnlacesDirectos", ui));
	}

	// A spirit the walker meets (the dreamer child): a character with its fades and 3D sound settings.
	private GameObject Spirit(string name)
	{
		GameObject go = Fading(name, caminante, false);
		SoundEvent3D se = Add<SoundEvent3D>(go);
		se.scenery = FirstScenery;
		se.soundOffsetY = 0.2f;
		PersonajeScript p = Add<PersonajeScript>(go);
		p.characterName = "SonadorNino";
		p.textId = "text:/DSONNANT1A";
		At(go, 0.3f, 0.1f);
		return go;
	}

	private static AchievementsManager.Achievement Achievement(string id, params string[] parts)
	{
		return new AchievementsManager.Achievement { id = id, parts = parts };
	}

	// A 2D sound event of the table, with an instance limit (65: none, so no stealing) and its calls.
	private static FMODEvents.FMODEvent SoundEvent(string path, string playMode, params FMODEvents.FMODEvent.EventCall[] calls)
	{
		return new FMODEvents.FMODEvent { eventPath = path.Replace("event:/", ""), playMode = playMode, maxInstances = 65, stealing = "", calls = calls };
	}

	// --- the main menu ----------------------------------------------------------------------------------

	// The MenuScript and its menus (MenuScript.menus indices): 0 profile creation, 1 the game menu, 2 options,
	// 3 controls, 4 the new-game intro lines, 5 death, 6 the continue intro, 7 profiles and saved games,
	// 9 loading a chosen save (shows the continue intro, as 6), 11 the game menu after a profile is created
	// (as 1). Nothing in the code names 8 or 10: they are blank.
	private void BuildMenu(RectTransform anchor)
	{
		menu = Obj("Menu");
		Add<PosicionamientoInventarioScript>(menu).canvasPosition = anchor;
		MenuScript ms = menuScript = Add<MenuScript>(menu);
		ms.speed = 0.1f;
		ms.fadeTime = 0.3f;
		ms.logoSolmeTo = Fading("LogoSolmeTo", menu, false);
		ms.mensajeAdvertencia = Obj("MensajeAdvertencia", menu, false);
		ms.fondo = Fading("Fondo", menu);
		ms.fondoEstrellas = Obj("FondoEstrellas", menu);
		Add<tk2dSprite>(ms.fondoEstrellas);
		Add<EstrellasScript>(ms.fondoEstrellas);
		ms.fondoEstrellasAux = Obj("FondoEstrellasAux", menu);
		Add<tk2dSprite>(ms.fondoEstrellasAux);
		Add<EstrellasScript>(ms.fondoEstrellasAux);
		GameObject anim = Obj("Animacion", menu);
		ms.sprite = Add<tk2dSprite>(anim);
		ms.animator = Add<tk2dSpriteAnimator>(anim);

		GameObject[] m = new GameObject[12];
		string[] names = { "Perfil", "Juego", "Opciones", "Controles", "IntroNueva", "Muerte", "IntroContinuar", "Partidas", "Menu8", "Menu9", "Menu10", "Menu11" };
		for (int i = 0; i < m.Length; i++) if (i != 9 && i != 11) m[i] = Obj(names[i], menu, false);
		m[9] = m[6];
		m[11] = m[1];
		int[] depth = { 2, 0, 1, 1, 1, 0, 1, 1, 1, 2, 1, 0 };
		ms.menus = new MenuGroup[12];
		for (int i = 0; i < 12; i++)
			ms.menus[i] = new MenuGroup { menu = m[i].transform, index = depth[i], animationIn = "MenuPpal_" + names[i] + "_In", animationOut = "MenuPpal_" + names[i] + "_Out" };

		// 0: profile creation.
		ProfilePanel pp = Add<ProfilePanel>(m[0]);
		Text titulo = TextObj("Titulo", m[0]);
		At(titulo.gameObject, 0.3f, 0.9f);
		Add<ProfileMenuText>(titulo.gameObject).textId = "PERFIL_TITULO";
		GameObject inputGo = Button<MenuEvents>("Nombre", m[0], null, 0, 0.6f, null, false, false).gameObject;
		InputNavigation input = Add<InputNavigation>(inputGo);
		input.text = TextObj("Texto", inputGo);
		input.placeholder = TextObj("Placeholder", inputGo);
		Add<ProfileMenuText>(input.placeholder.gameObject).textId = "PERFIL_NOMBRE";
		input.caret = Add<Image>(Obj("Caret", inputGo));
		input.error = Obj("Error", inputGo, false);
		Add<ProfileMenuText>(TextObj("Texto", input.error).gameObject).textId = "PERFIL_EXISTE";
		inputGo.GetComponent<Text>().text = "";
		pp.input = input;
		MenuEvents en = Button<MenuEvents>("English", m[0], null, 1, 0.45f, () => pp.SetLanguage("en"));
		MenuEvents es = Button<MenuEvents>("Espanol", m[0], null, 2, 0.3f, () => pp.SetLanguage("es"));
		pp.langButtons = new[] { en.GetComponent<Text>(), es.GetComponent<Text>() };
		CreateProfileButton ok = Button<CreateProfileButton>("Crear", m[0], "PERFIL_CREAR", 3, 0.15f, pp.CreateProfile, true);
		CancelProfileButton cancel = Button<CancelProfileButton>("Cancelar", m[0], "PERFIL_CANCELAR", 4, 0f, input.Cancel, true);
		input.okButton = ok.GetComponent<ButtonNavigation>();
		Chain(input, en, es, ok, cancel);
		ms.menus[0].defaultButton = input;

		// 1 (and 11): the game menu.
		Text perfil = TextObj("Perfil", m[1]);
		At(perfil.gameObject, 0.3f, 0.9f);
		Add<ProfileTitleText>(perfil.gameObject);
		SaveGameButton save = Button<SaveGameButton>("Guardar", m[1], "MENU_GUARDAR", 0, 0.6f, null);
		save.onClick.AddPersistentListener(save.SaveGame);
		ContinueButton cont = Button<ContinueButton>("Continuar", m[1], "MENU_CONTINUAR", 1, 0.45f, ms.ContinuarPartida);
		MenuEvents nueva = Button<MenuEvents>("NuevaPartida", m[1], "MENU_NUEVA_PARTIDA", 2, 0.3f, ms.NuevaPartida);
		GamesButton partidas = Button<GamesButton>("Partidas", m[1], "MENU_PARTIDAS", 3, 0.15f, () => ms.ChangeMenu(7));
		MenuEvents opciones = Button<MenuEvents>("Opciones", m[1], "MENU_OPCIONES", 4, 0f, () => ms.ChangeMenu(2));
		MenuEvents controles = Button<MenuEvents>("Controles", m[1], "MENU_CONTROLES", 5, -0.15f, () => ms.ChangeMenu(3));
		MenuEvents salir = Button<MenuEvents>("Salir", m[1], "MENU_SALIR", 6, -0.3f, ms.Salir);
		Chain(save, cont, nueva, partidas, opciones, controles, salir);
		foreach (int i in new[] { 1, 11 })
		{
			ms.menus[i].defaultButton = cont.GetComponent<ButtonNavigation>();
			ms.menus[i].auxButton = nueva.GetComponent<ButtonNavigation>();
		}

		BuildOptions(ms, m[2]);
		BuildControls(ms, m[3]);

		// 4, 5, 6 (and 9): lines shown one at a time; a click or Return goes on.
		ms.fraseInicial = Intro<MenuText>(m[4], "T_INTRO1", ms.ComenzarPartida);
		ms.fraseMuerte = Intro<MenuText>(m[5], "T_INTRO2", ms.FraseMuerteNext);
		ms.fraseContinuar = Intro<ContinueIntroText>(m[6], "T_INTRO4", ms.CargarPartida);

		BuildGames(ms, m[7]);
	}

	private T Intro<T>(GameObject menuGo, string textId, UnityAction onClick) where T : MenuText
	{
		Text text = TextObj("Frase", menuGo);
		((RectTransform)text.transform).sizeDelta = new Vector2(600f, 200f);
		At(text.gameObject, 1.5f, 0.5f);
		T mt = Add<T>(text.gameObject);
		mt.textId = textId;
		Add<IntroText>(text.gameObject);
		Add<Button>(text.gameObject).onClick.AddPersistentListener(onClick);
		return mt;
	}

	// 2: options (language, volumes, darkness).
	private void BuildOptions(MenuScript ms, GameObject m)
	{
		OptionsPanel op = Add<OptionsPanel>(m);
		MenuEvents en = Button<MenuEvents>("English", m, null, 0, 0.75f, () => op.SetLanguage("en"));
		MenuEvents es = Button<MenuEvents>("Espanol", m, null, 1, 0.6f, () => op.SetLanguage("es"));
		op.langButtons = new[] { en.GetComponent<Text>(), es.GetComponent<Text>() };
		MenuSlider MakeSlider(string name, int index, float y, UnityAction onChange, out Text value)
		{
			MenuEvents ev = Button<MenuEvents>(name, m, "OPCIONES_" + name.ToUpperInvariant(), index, y, null, false, false);
			MenuSlider s = Add<MenuSlider>(ev.gameObject);
			s.maxValue = 100f;
			s.wholeNumbers = true;
			s.onValueChanged.AddPersistentListener(v => onChange());
			Add<SliderNavigation>(ev.gameObject).index = index;
			value = TextObj("Valor", ev.gameObject);
			Add<Image>(Obj("SliderHandle", ev.gameObject));
			return s;
		}
		ms.sliderFX = MakeSlider("VolumenFX", 2, 0.45f, ms.SetVolFX, out ms.textFX);
		ms.sliderMusic = MakeSlider("VolumenMusica", 3, 0.3f, ms.SetVolMusic, out ms.textMusic);
		ms.sliderDarkness = MakeSlider("Oscuridad", 4, 0.15f, ms.SetDarkness, out ms.textDarkness);
		ms.imageDarkness = Add<RawImage>(Obj("Darkness", m));
		MenuEvents resetVol = Button<MenuEvents>("RestaurarVolumen", m, "OPCIONES_RESTAURAR_VOLUMEN", 5, 0f, ms.ResetVolumes);
		MenuEvents resetDark = Button<MenuEvents>("RestaurarOscuridad", m, "OPCIONES_RESTAURAR_OSCURIDAD", 6, -0.15f, ms.ResetDarkness);
		MenuEvents back = Button<MenuEvents>("Volver", m, "MENU_VOLVER", 7, -0.3f, ms.SaveGameStore);
		back.onClick.AddPersistentListener(() => ms.ChangeMenu(1));
		back.GetComponent<ButtonNavigation>().backButton = true;
		Chain(en, es, ms.sliderFX, ms.sliderMusic, ms.sliderDarkness, resetVol, resetDark, back);
		ms.menus[2].defaultButton = back.GetComponent<ButtonNavigation>();
	}

	// 3: controls (the controller diagrams, the controller list and the test mode).
	private void BuildControls(MenuScript ms, GameObject m)
	{
		ControlsPanel cp = Add<ControlsPanel>(m);
		cp.fadeTime = 0.3f;
		cp.title = TextObj("Titulo", m);
		cp.infoText = TextObj("Info", m);
		cp.testModeInfo = TextObj("TestInfo", m);
		cp.textIds = new[] { "CONTROL_TECLADO", "CONTROL_MANDO" };
		cp.defaultTextIds = new[] { "CONTROL_TECLADO_INFO", "CONTROL_MANDO_INFO" };
		cp.testModeTextIds = new[] { "CONTROL_TECLADO_TEST", "CONTROL_MANDO_TEST" };
		cp.controllersGroup = Obj("Controladores", m);
		cp.controllers = new[] { Obj("Teclado", cp.controllersGroup, false), Obj("Mando", cp.controllersGroup, false) };
		Component[] diagrams = { Add<KeyboardMouseController>(cp.controllers[0]), Add<SteamController>(cp.controllers[1]) };
		foreach (Component d in diagrams)
		{
			int j = 0;
			foreach (FieldInfo f in d.GetType().GetFields())
				if (f.FieldType == typeof(ControlEvents))
				{
					Text label = TextObj(f.Name, d.gameObject, f.Name.ToUpperInvariant());
					At(label.gameObject, -2.8f + j % 4 * 0.7f, 0.9f - j++ / 4 * 0.2f);
					Add<Image>(Obj("Fondo", label.gameObject));
					ControlEvents ce = Add<ControlEvents>(label.gameObject);
					ce.text = label;
					f.SetValue(d, ce);
				}
		}
		MenuEvents cambiar = Button<MenuEvents>("Cambiar", m, "CONTROL_CAMBIAR", 3, 0.3f, cp.OpenControllersList);
		MenuEvents test = Button<MenuEvents>("ModoTest", m, null, 4, 0.15f, cp.ToggleTestMode);
		cp.testModeButton = test.GetComponent<Text>();
		MenuEvents back = Button<MenuEvents>("Volver", m, "MENU_VOLVER", 5, 0f, () => ms.ChangeMenu(1));
		back.GetComponent<ButtonNavigation>().backButton = true;
		Chain(cambiar, test, back);
		// The test mode's button stays: it leaves test mode. The list's entries are placed above it.
		cp.disableButtons = new[] { cambiar.gameObject, back.gameObject };
		cp.controllersDialog = Obj("ListaControladores", m, false);
		MenuEvents teclado = Button<MenuEvents>("Teclado", cp.controllersDialog, "CONTROL_TECLADO", 10, 0.6f, () => cp.SetController(0));
		MenuEvents mando = Button<MenuEvents>("Mando", cp.controllersDialog, "CONTROL_MANDO", 11, 0.45f, () => cp.SetController(1));
		Chain(teclado, mando);
		teclado.GetComponent<ButtonNavigation>().backButton = true;
		cp.controllersButtons = new[] { teclado.GetComponent<Text>(), mando.GetComponent<Text>() };
		ms.menus[3].defaultButton = back.GetComponent<ButtonNavigation>();
	}

	// 7: profiles and their saved games (GamesManager numbers the entries and buttons itself).
	private void BuildGames(MenuScript ms, GameObject m)
	{
		GamesManager gm = Add<GamesManager>(m);
		gm.frame = Obj("Marco", m);
		GameObject scroll = Obj("Lista", gm.frame);
		RectTransform viewport = Add<RectTransform>(scroll);
		viewport.sizeDelta = new Vector2(400f, 200f);
		At(scroll, -0.5f, 0.6f);
		gm.profileContent = Add<RectTransform>(Obj("Perfiles", scroll));
		At(gm.profileContent.gameObject, -0.8f, 0f);
		gm.gameContent = Add<RectTransform>(Obj("Partidas", scroll));
		At(gm.gameContent.gameObject, 0.6f, 0f);
		Add<HostListLayout>(gm.profileContent.gameObject);
		Add<HostListLayout>(gm.gameContent.gameObject);
		GameObject Entry(string name, RectTransform content, UnityAction<GameObject> onClick)
		{
			Text t = TextObj(name, content.gameObject, "", false);
			Add<Image>(Obj("Fondo", t.gameObject)).color = new Color(1f, 1f, 1f, 0.125f);
			ListOptionEvents le = Add<ListOptionEvents>(t.gameObject);
			le.scrollView = viewport;
			le.itemSize = 16;
			Add<HostListener>(t.gameObject).action = onClick;
			Add<ButtonNavigation>(t.gameObject);
			return t.gameObject;
		}
		gm.profile = Entry("Perfil", gm.profileContent, gm.SetCurrentProfile);
		gm.game = Entry("Partida", gm.gameContent, gm.SetCurrentGame);
		gm.image = Add<RawImage>(Obj("Imagen", gm.frame));
		gm.gameScenery = TextObj("Escenario", gm.frame);
		gm.gameDate = TextObj("Fecha", gm.frame);
		gm.deleteButton = Button<MenuEvents>("Borrar", gm.frame, "MENU_BORRAR", 0, -0.15f, gm.ShowDialog).GetComponent<ButtonNavigation>();
		gm.backButton = Button<MenuEvents>("Volver", gm.frame, "MENU_VOLVER", 0, -0.3f, () => ms.ChangeMenu(1)).GetComponent<ButtonNavigation>();
		gm.backButton.backButton = true;
		gm.loadButton = Button<MenuEvents>("Cargar", gm.frame, "MENU_CARGAR", 0, -0.45f, gm.LoadGame).GetComponent<ButtonNavigation>();
		// Creating a profile starts here (and its cancel comes back here); the mouse reaches it.
		Button<MenuEvents>("NuevoPerfil", gm.frame, "MENU_NUEVO_PERFIL", 99, -0.6f, () => ms.ChangeMenu(0));
		gm.dialog = Obj("Dialogo", m, false);
		Add<MenuText>(TextObj("Pregunta", gm.dialog).gameObject).textId = "MENU_BORRAR_CONFIRMAR";
		MenuEvents si = Button<MenuEvents>("Si", gm.dialog, "MENU_SI", 1, 0.15f, gm.DeleteGame);
		MenuEvents no = Button<MenuEvents>("No", gm.dialog, "MENU_NO", 2, 0f, gm.HideDialog);
		no.GetComponent<ButtonNavigation>().backButton = true;
		Chain(si, no);
	}

	// --- start -------------------------------------------------------------------------------------------

	/// Switches the roots on as the scene load does: the camera and the walker first (CaminanteScript.Awake sets
	/// Globals.cam, which Globals.Init reads), the other objects, and last the object with the start scripts,
	/// whose GameInit.Awake sets up texts, settings and sceneries (AchievementsManager, after it on the same
	/// object, reads the scenery registry). The menu stays off: GameInit.Start shows it.
	public void Activate()
	{
		foreach (GameObject go in roots)
			if (go != menu && go != main) go.SetActive(true);
		main.SetActive(true);
	}
}

/// The inspector listener of a list entry that passes the entry itself (as GamesManager.SetCurrentProfile(GameObject)
/// on a profile entry): each clone GamesManager makes of the entry template calls back with itself.
public class HostListener : MonoBehaviour
{
	public UnityAction<GameObject> action;

	void Awake() { GetComponent<IMenuEvents>().GetOnClick().AddListener(() => action(gameObject)); }
}

/// A scene's event trigger on a collider: the pointer entering it, staying over it (each frame), leaving it and
/// clicking it call the listeners the scene wires (as on an inventory slot or a bar button).
public class HostMouseEvents : MonoBehaviour
{
	public UnityAction enter, over, exit, click;

	void OnMouseEnter() { enter?.Invoke(); }
	void OnMouseOver() { over?.Invoke(); }
	void OnMouseExit() { exit?.Invoke(); }
	void OnMouseUpAsButton() { click?.Invoke(); }
}

/// The layout group of a scene list: stacks the active entries downwards, one entry's hit box (twice its
/// height, see MenuEvents) apart.
public class HostListLayout : MonoBehaviour
{
	void LateUpdate()
	{
		int i = 0;
		foreach (Transform entry in transform)
			if (entry.gameObject.activeSelf)
				entry.localPosition = new Vector3(0f, -i++ * 2f * ((RectTransform)entry).sizeDelta.y / 200f, 0f);
	}
}
