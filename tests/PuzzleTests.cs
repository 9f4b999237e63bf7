/*
 * Builds each puzzle by hand in the test scene before StartGame: scenery objects, sprite-less
 * colliders, panel backgrounds, buttons and figure tiles, assigned to the puzzle script's fields
 * and to the object's action events. The tests then click through the puzzle and check Settings:
 * the sceneryObjects statuses, essences, inventoryObjects and dialogs. The statuses take several
 * forms: the essence monolith keeps one character per essence until it reads ACTIVADO, the oasis
 * puzzle goes from ACTIVADO to RESUELTO, and the reflections keep a twelve-letter arrangement. Box
 * and Background give every panel and tile the world size that the clicks hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The puzzles: the essence monolith, the oasis monolith's figures and the mirror reflections.
/// </summary>
public class PuzzleTests : StoryTest
{
	/// <summary>
	/// Order matters: essence i is character i of the monolith's status and inventory button i of
	/// its panel, so Luz, at index 3, shows as "000100000".
	/// </summary>
	private static readonly string[] MonolithEssences = { "Apertura", "Caos", "Espacio", "Luz", "Oscuridad", "Orden", "Relacion", "Sonido", "Tiempo" };

	/// A sprite-less collider box of the given size at a local position.
	private BoxCollider2D Box(string name, GameObject parent, float x, float y, float w = 0.2f, float h = 0.2f)
	{
		// Makes a child object at the given local position with only a BoxCollider2D of w by h
		// world units (0.2 square by default), enough for clicks to hit it.
		GameObject go = scene.Obj(name, parent);
		GameScene.At(go, x, y);
		BoxCollider2D box = GameScene.Add<BoxCollider2D>(go);
		box.size = new Vector2(w, h);
		return box;
	}

	/// A background sprite of w x h world units (blank pixels) centred on its object.
	private static SpriteRenderer Background(GameObject go, float w, float h)
	{
		SpriteRenderer r = GameScene.Add<SpriteRenderer>(go);
		// At 100 pixels per unit, a texture of w*100 by h*100 pixels spans w by h world units; the
		// 4 by 2.4 panels get 400 by 240 pixels, and the 0.5,0.5 pivot centres the sprite on the
		// object.
		Texture2D tex = new Texture2D((int)(w * 100), (int)(h * 100));
		r.sprite = Sprite.Create(tex, new Rect(0f, 0f, w * 100, h * 100), new Vector2(0.5f, 0.5f), 100f);
		return r;
	}

	// --- the essence monolith ---------------------------------------------------------------------------

	private MonolitoAntanoScript Monolith()
	{
		ObjetoScript monolito = SceneryObject("Monolito", new Vector2(2f, -1f), "usar");
		// The monolith and the door get sprite animators; the ball's and the stone's MovingScripts
		// are added switched off, and the stone starts hidden.
		GameScene.Add<tk2dSpriteAnimator>(monolito.objetoEscenario);
		ObjetoScript puerta = SceneryObject("PuertaDimensional", new Vector2(2.4f, -1f), "usar");
		GameScene.Add<tk2dSpriteAnimator>(puerta.objetoEscenario);
		ObjetoScript ovillo = SceneryObject("OvilloDorado", new Vector2(2.8f, -1f), "coger");
		GameScene.Off(GameScene.Add<MovingScript>(ovillo.objetoEscenario));
		MonolitoAntanoScript m = GameScene.Add<MonolitoAntanoScript>(monolito.gameObject);
		m.monolito = monolito;
		m.puertaDimensional = puerta;
		m.ovillo = ovillo;
		m.esencias = MonolithEssences;
		m.objetoPiedra = scene.Fading("PiedraAstral", monolito.gameObject, false);
		GameScene.Off(GameScene.Add<MovingScript>(m.objetoPiedra));
		// Using the monolith opens the essence panel, the same way the scene's event does it.
		monolito.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(m.AbrirInterfaz);
		return m;
	}

	[Fact]
	public void PlacingTheNineEssencesActivatesTheMonolith()
	{
		MonolitoAntanoScript monolith = Monolith();
		StartGame();
		// Before anything is placed, every slot of the status is '0'.
		Assert.Equal("000000000", Settings.sceneryObjects["Monolito"].Status);
		foreach (string e in MonolithEssences) Settings.AddEssence(e, 1);

		ClickOn(monolith.monolito.objetoEscenario);
		Until(session, () => InterfazMonolitoScript.opened, 5f);
		InterfazMonolitoScript panel = InterfazMonolitoScript.instance;
		// Clicking inventory button i places essence i, which sets character i to '1' and takes
		// that essence's count from 1 to 0.
		for (int i = 0; i < MonolithEssences.Length; i++) ClickOn(panel.botonesInventario[i]);
		Assert.Equal("111111111", Settings.sceneryObjects["Monolito"].Status);
		Assert.All(MonolithEssences, e => Assert.Equal(0, Settings.essences[e]));

		// Confirming with all nine placed turns the status into ACTIVADO, and the sequence that
		// follows ends with the stone in the inventory, the panel closed and "usar" removed from
		// the monolith.
		ClickOn(panel.botonConfirmar);
		Until(session, () => Settings.sceneryObjects["Monolito"].Status == "ACTIVADO", 5f);
		// The dreamer child comes to talk once; its line is read to the end.
		Until(session, () => Globals.interfazDialogos.activeSelf, 10f);
		while (Globals.interfazDialogos.activeSelf && Time.time < 60f) session.Key(KeyCode.Space);
		Until(session, Free, 5f);
		Assert.Contains("PiedraAstral", Settings.inventoryObjects);
		Assert.False(Globals.interfazMonolito.activeSelf);
		Assert.False(System.Array.Exists(monolith.monolito.objetoEscenarioScript.allowedActions, a => a == "usar"));
	}

	[Fact]
	public void TakingAnEssenceBackFromTheMonolithReturnsIt()
	{
		MonolitoAntanoScript monolith = Monolith();
		StartGame();
		Settings.AddEssence("Luz", 1);
		ClickOn(monolith.monolito.objetoEscenario);
		Until(session, () => InterfazMonolitoScript.opened, 5f);
		InterfazMonolitoScript panel = InterfazMonolitoScript.instance;

		// Button 0 (Apertura) is clicked with no Apertura held, so nothing is placed and the
		// status stays all zeros.
		ClickOn(panel.botonesInventario[0]);
		Assert.Equal("000000000", Settings.sceneryObjects["Monolito"].Status);
		ClickOn(panel.botonesInventario[3]);
		Assert.Equal("000100000", Settings.sceneryObjects["Monolito"].Status);
		Assert.Equal(0, Settings.essences["Luz"]);
		// Confirming with one essence of nine leaves the status as it was, so the monolith does
		// not activate.
		ClickOn(panel.botonConfirmar);
		session.RunSeconds(0.5f);
		Assert.Equal("000100000", Settings.sceneryObjects["Monolito"].Status);

		// Clicking monolith slot 3 takes Luz back: its character returns to '0' and the count to
		// 1.
		ClickOn(panel.botonesMonolito[3]);
		Assert.Equal("000000000", Settings.sceneryObjects["Monolito"].Status);
		Assert.Equal(1, Settings.essences["Luz"]);
		// Escape closes the panel and gives the walker back.
		session.Key(KeyCode.Escape);
		Until(session, Free, 5f);
	}

	/// The forest pool's monolith: its door, and the ball that rolls under it and back (from its resting spot to the
	/// door), taken as the scene takes it.
	private MonolitoAntanoRemanso PoolMonolith()
	{
		// The ball's MovingScript runs from its resting spot (2.8,-1) to the door (2.4,-0.6).
		// Combining on the monolith calls UsarOvillo, and taking the ball calls CogerOvillo.
		ObjetoScript monolito = SceneryObject("MonolitoRemanso", new Vector2(2f, -1f), "usar");
		ObjetoScript puerta = SceneryObject("PuertaDimensional", new Vector2(2.4f, -0.6f), "usar");
		GameScene.Add<tk2dSpriteAnimator>(puerta.objetoEscenario);
		ObjetoScript ovillo = SceneryObject("OvilloDorado", new Vector2(2.8f, -1f));
		GameScene.Add<tk2dSpriteAnimator>(ovillo.objetoEscenario);
		MovingScript rodar = GameScene.Off(GameScene.Add<MovingScript>(ovillo.objetoEscenario));
		rodar.from = new Vector2(2.8f, -1f);
		rodar.to = new Vector2(2.4f, -0.6f);
		MonolitoAntanoRemanso m = GameScene.Add<MonolitoAntanoRemanso>(monolito.gameObject);
		m.monolito = monolito;
		m.puertaDimensional = puerta;
		m.ovillo = ovillo;
		monolito.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionCombinar.AddPersistentListener(m.UsarOvillo);
		Takeable(ovillo);
		ovillo.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionCoger.AddPersistentListener(m.CogerOvillo);
		return m;
	}

	[Fact]
	public void AfterTheReturnAndTheBallTakenALoadShowsThePoolsDoorClosedAndTheMonolithWantingTheBall()
	{
		MonolitoAntanoRemanso monolith = PoolMonolith();
		StartGame();
		// The ball is put in the inventory by hand and combined with the monolith, which opens the
		// door (ABIERTO).
		Settings.inventoryObjects.Add("OvilloDorado");
		monolith.monolito.objetoEscenarioScript.DoAction("combinar", "OvilloDorado");
		Until(session, Free, 15f);
		Assert.Equal("ABIERTO", Settings.sceneryObjects["PuertaDimensional"].Status);

		// Back from the other side, as the seal hands the walker over: the door opens, the ball rolls out and
		// the door closes behind the walker.
		InterfacesCaminanteScript.interactionLock = true;
		// With interaction locked and navigation off, Regresar runs as it would when the walker
		// comes back: the door ends hidden and the ball can be taken again.
		NavegacionScript.navigation = false;
		monolith.Regresar();
		Until(session, Free, 15f);
		Assert.False(monolith.puertaDimensional.IsVisibleOnScenery());
		ClickOn(monolith.ovillo.objetoEscenario);
		Until(session, () => Settings.inventoryObjects.Contains("OvilloDorado") && Free(), 10f);

		// A save and load round trip followed by the scenery's Init must rebuild the same state:
		// the door hidden and the monolith again wanting the ball.
		Settings.LoadGame(Settings.SaveGame());
		EscenariosScript.dictionary[Settings.scenery].Init();
		Assert.False(monolith.puertaDimensional.IsVisibleOnScenery());
		Assert.Equal("OvilloDorado", monolith.monolito.objetoEscenarioScript.usableWithObject);
	}

	// --- the oasis monolith's figures -------------------------------------------------------------------

	private PuzzleMonolitoOasisScript Oasis()
	{
		ObjetoScript puzzle = SceneryObject("PuzzleMonolitoOasis", new Vector2(-2f, -1f), "usar");
		ObjetoScript monolito = SceneryObject("MonolitoOasis", new Vector2(-2.4f, -1f), "usar");
		ObjetoScript alfombra = SceneryObject("AlfombraOasis", new Vector2(-2.8f, -1f), "usar");
		PuzzleMonolitoOasisScript p = GameScene.Add<PuzzleMonolitoOasisScript>(puzzle.gameObject);
		p.puzzle = puzzle;
		p.monolito = monolito;
		p.alfombra = alfombra;
		p.efigiesLuna = scene.Obj("EfigiesLuna", puzzle.gameObject).transform;
		p.efigiesSol = scene.Obj("EfigiesSol", puzzle.gameObject).transform;
		p.figurasInicio = GameScene.Add<MeshRenderer>(scene.Obj("FigurasInicio", puzzle.gameObject));
		p.figurasFinal = GameScene.Add<MeshRenderer>(scene.Obj("FigurasFinal", puzzle.gameObject));
		// The path collider is a 0.2 box under the puzzle.
		p.pathCollider = Box("Camino", puzzle.gameObject, -2f, -1.4f);
		p.monolitoSprite = monolito.objetoEscenario.GetComponent<tk2dSprite>();
		puzzle.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(p.AbrirInterfaz);

		// The panel: the background (its box is where clicks stay in), the figures on both banks, the
		// buttons and the two balance bars.
		p.interfaz = scene.Obj("InterfazPuzzle", puzzle.gameObject, false);
		// The background and the panel's collider are the same 4 by 2.4 size; fondoAlpha 0.8 is
		// the alpha the background fades to.
		p.fondo = Background(p.interfaz, 4f, 2.4f);
		GameScene.Add<BoxCollider2D>(p.interfaz).size = new Vector2(4f, 2.4f);
		p.fondoAlpha = 0.8f;
		p.interfazSprite = GameScene.Add<tk2dSprite>(scene.Obj("Marco", p.interfaz));
		p.figurasInicioSprite = GameScene.Add<tk2dSprite>(scene.Obj("FigurasInicio", p.interfaz));
		p.figuras = scene.Obj("Figuras", p.interfaz, false);
		p.error = scene.Obj("Error", p.interfaz, false);
		p.reset = Button("Reiniciar", p.interfaz, 0f, 0.9f);
		p.confirm = Button("Confirmar", p.interfaz, 0f, -0.9f);
		p.figurasDerecha = new PuzzleMonolitoFigura[6];
		p.figurasIzquierda = new PuzzleMonolitoFigura[6];
		for (int i = 0; i < 6; i++)
		{
			// Figures 0-2 form the top row (y 0.3) and 3-5 the bottom one (y -0.3), three columns
			// 0.35 apart; on the right x is 0.6, 0.95 and 1.3, and on the left -1.3, -0.95 and
			// -0.6. For example, index 4 sits at (0.95,-0.3). The same index names the same figure
			// on both banks.
			p.figurasDerecha[i] = Figure("Derecha" + i, p.figuras, 0.6f + (i % 3) * 0.35f, i < 3 ? 0.3f : -0.3f, i);
			p.figurasIzquierda[i] = Figure("Izquierda" + i, p.figuras, -1.3f + (i % 3) * 0.35f, i < 3 ? 0.3f : -0.3f, i);
		}
		p.indicadorDerecho = GameScene.Add<SpriteRenderer>(scene.Obj("IndicadorDerecho", p.interfaz)).transform;
		p.indicadorIzquierdo = GameScene.Add<SpriteRenderer>(scene.Obj("IndicadorIzquierdo", p.interfaz)).transform;
		return p;
	}

	private PuzzleMonolitoBoton Button(string name, GameObject parent, float x, float y)
	{
		// A 0.4 by 0.15 click box carrying the background and frame Images and the label the
		// button script uses.
		BoxCollider2D box = Box(name, parent, x, y, 0.4f, 0.15f);
		PuzzleMonolitoBoton b = GameScene.Add<PuzzleMonolitoBoton>(box.gameObject);
		b.botonCollider = box;
		b.fondo = GameScene.Add<Image>(scene.Obj("Fondo", box.gameObject));
		b.marco = GameScene.Add<Image>(scene.Obj("Marco", box.gameObject));
		b.text = scene.TextObj("Texto", box.gameObject);
		return b;
	}

	private PuzzleMonolitoFigura Figure(string name, GameObject parent, float x, float y, int index)
	{
		// A 0.3 square tile with the figure sprite, a button child and a frame child that starts
		// hidden.
		BoxCollider2D box = Box(name, parent, x, y, 0.3f, 0.3f);
		PuzzleMonolitoFigura f = GameScene.Add<PuzzleMonolitoFigura>(box.gameObject);
		f.index = index;
		f.figura = GameScene.Add<tk2dSprite>(box.gameObject);
		f.boton = scene.Obj("Boton", box.gameObject);
		GameScene.Add<tk2dSprite>(f.boton);
		f.marco = scene.Obj("Marco", box.gameObject, false);
		GameScene.Add<tk2dSprite>(f.marco);
		return f;
	}

	/// Opens the figures panel on the activated puzzle (its mechanism already set off) and waits for input.
	private PuzzleMonolitoOasisScript OpenOasis()
	{
		PuzzleMonolitoOasisScript p = Oasis();
		StartGame();
		// The puzzle cannot be used until Activar, which sets ACTIVADO; the helper waits until the
		// figures show and button interaction is on.
		Assert.False(p.puzzle.IsInteractiveOnScenery());
		p.Activar();
		Assert.Equal("ACTIVADO", Settings.sceneryObjects["PuzzleMonolitoOasis"].Status);
		ClickOn(p.puzzle.objetoEscenario);
		Until(session, () => p.figuras.activeSelf && BasicButtonEvents.interaction, 6f);
		return p;
	}

	/// One crossing: the figures of the bank the boat is on, then confirm.
	private void Cross(PuzzleMonolitoOasisScript p, bool fromRight, params int[] figures)
	{
		// Figures are picked from the array of the bank the boat is on, so an index always means
		// the same figure on either side.
		foreach (int i in figures) ClickOn((fromRight ? p.figurasDerecha : p.figurasIzquierda)[i].gameObject);
		ClickOn(p.confirm.gameObject);
	}

	[Fact]
	public void CrossingAllFiguresWithoutOutnumberingSolvesTheOasisMonolith()
	{
		PuzzleMonolitoOasisScript p = OpenOasis();
		// Moons 0-2 must never outnumber suns 3-5 on a bank where suns stand.
		int[][] crossings = { new[] { 0, 1 }, new[] { 0 }, new[] { 0, 2 }, new[] { 0 }, new[] { 3, 4 }, new[] { 1, 3 },
			new[] { 3, 5 }, new[] { 2 }, new[] { 0, 1 }, new[] { 0 }, new[] { 0, 2 } };
		// The boat alternates sides: even crossings start on the right, odd ones on the left.
		// Traced: after crossing 4 (suns 3 and 4 go left), the right bank holds moon 0 and sun 5,
		// and the left holds moons 1 and 2 with suns 3 and 4, so neither bank is outnumbered.
		// Crossing 10 empties the right bank.
		for (int c = 0; c < crossings.Length; c++)
		{
			Cross(p, c % 2 == 0, crossings[c]);
			Assert.False(p.error.activeSelf, "error after crossing " + c);
		}
		Assert.Equal("RESUELTO", Settings.sceneryObjects["PuzzleMonolitoOasis"].Status);
		// The camera pans up to the monolith rising and back (speed 1: over 6 s).
		Until(session, Free, 15f);
		Assert.True(p.monolito.IsInteractiveAndVisibleOnScenery());
		Assert.False(p.interfaz.activeSelf);
		// Solving also sets a second status entry, PUZZLE_MONOLITO_OASIS_ESTADO, to RESUELTO.
		Assert.Equal("RESUELTO", Settings.sceneryObjects["PUZZLE_MONOLITO_OASIS_ESTADO"].Status);
	}

	[Fact]
	public void OutnumberingTheSunsIsAnErrorUntilThePuzzleIsReset()
	{
		PuzzleMonolitoOasisScript p = OpenOasis();
		// Taking suns 3 and 4 first leaves three moons with sun 5 on the right, which is an error.
		// Confirm's collider turns off, and so do the left bank's buttons.
		Cross(p, true, 3, 4);
		Assert.True(p.error.activeSelf);
		Assert.False(p.confirm.botonCollider.enabled);
		Assert.DoesNotContain(p.figurasIzquierda, f => f.boton.activeSelf);

		// Reset puts every figure back on the right bank and clears the error, but the status
		// stays ACTIVADO, also after Escape closes the panel.
		ClickOn(p.reset.gameObject);
		Assert.False(p.error.activeSelf);
		Assert.All(p.figurasDerecha, f => Assert.True(f.gameObject.activeSelf && f.boton.activeSelf));
		Assert.All(p.figurasIzquierda, f => Assert.False(f.gameObject.activeSelf));
		Assert.Equal("ACTIVADO", Settings.sceneryObjects["PuzzleMonolitoOasis"].Status);

		session.Key(KeyCode.Escape);
		Until(session, Free, 5f);
		Assert.Equal("ACTIVADO", Settings.sceneryObjects["PuzzleMonolitoOasis"].Status);
	}

	// --- the reflections --------------------------------------------------------------------------------

	private InterfazPuzzleReflejos Reflections()
	{
		ObjetoScript puzzle = SceneryObject("PuzzleLaberinto", new Vector2(-2f, 1f), "usar");
		ObjetoScript prisma = SceneryObject("PrismaLaberinto", new Vector2(-2.4f, 1f), "escuchar");
		GameObject med = scene.Fading("Meditacion", prisma.gameObject, false);
		// The prism's meditation object starts hidden with its collider off and holds one
		// Renovacion essence; the test reads its tipoEsencia, which goes from cerrada to abierta.
		GameScene.Add<BoxCollider2D>(med).enabled = false;
		ObjetoMeditacionScript m = GameScene.Add<ObjetoMeditacionScript>(med);
		m.efectos = scene.Fading("Efectos", med, false);
		GameScene.Add<tk2dSpriteAnimator>(m.efectos);
		m.aura = scene.Fading("Aura", med, false);
		m.esencia = "Renovacion";
		m.cantidad = 1;
		prisma.objetoMeditacion = med;

		InterfazPuzzleReflejos r = GameScene.Add<InterfazPuzzleReflejos>(puzzle.gameObject);
		r.puzzle = puzzle;
		r.prisma = prisma;
		r.pantallas = GameScene.Add<MeshRenderer>(scene.Obj("Pantallas", puzzle.gameObject));
		r.esenciaRenovacionRota = GameScene.Add<MeshRenderer>(scene.Obj("EsenciaRota", puzzle.gameObject));
		r.interfaz = scene.Obj("InterfazReflejos", puzzle.gameObject, false);
		r.fondo = Background(r.interfaz, 4f, 2.4f);
		GameScene.Add<BoxCollider2D>(r.interfaz).size = new Vector2(4f, 2.4f);
		r.fondoAlpha = 0.8f;
		// Twelve image tiles but only eleven reflections.
		r.imagenes = new tk2dSprite[12];
		r.reflejos = new tk2dSprite[11];
		for (int i = 0; i < 12; i++)
		{
			// Four columns and three rows 0.4 apart, with integer division picking the row; tile
			// 5, for example, sits at (-0.5, 0.2).
			BoxCollider2D box = Box("Imagen" + i, r.interfaz, -0.9f + (i % 4) * 0.4f, 0.6f - (i / 4) * 0.4f, 0.3f, 0.3f);
			r.imagenes[i] = GameScene.Add<tk2dSprite>(box.gameObject);
			ImagenPuzzleReflejos img = GameScene.Add<ImagenPuzzleReflejos>(box.gameObject);
			img.puzzleScript = r;
			img.index = i;
			if (i < 11) r.reflejos[i] = GameScene.Add<tk2dSprite>(scene.Obj("Reflejo" + i, puzzle.gameObject));
		}
		puzzle.objetoEscenario.GetComponent<ObjetoEscenarioScript>().accionUsar.AddPersistentListener(r.AbrirInterfaz);
		return r;
	}

	[Fact]
	public void OrderingTheReflectionsOpensThePrismsEssence()
	{
		InterfazPuzzleReflejos r = Reflections();
		StartGame();
		Assert.Equal("cerrada", r.prisma.objetoMeditacionScript.tipoEsencia);
		Assert.False(r.puzzle.IsInteractiveOnScenery());
		// As the last television tuned leaves it: the starting arrangement, the puzzle usable.
		Settings.sceneryObjects["PuzzleLaberinto"].SetStatus("JIACBDGFEHKL", true, true);
		r.puzzle.SetInteractiveOnScenery(true);
		r.pantallas.enabled = true;
		r.Refresh();

		ClickOn(r.puzzle.objetoEscenario);
		Until(session, () => r.interfaz.activeSelf && r.fondo.color.a >= r.fondoAlpha, 5f);
		Assert.Equal("J", r.imagenes[0].CurrentSprite.name);
		// Tile 11 holds L, the empty place itself, so clicking it leaves the arrangement
		// unchanged.
		ClickOn(r.imagenes[11].gameObject);
		Assert.Equal("JIACBDGFEHKL", Settings.sceneryObjects["PuzzleLaberinto"].Status);

		// Each click swaps a tile with the empty one (L): bring in the letter each empty place wants.
		for (int moves = 0; moves < 30; moves++)
		{
			// If the empty place is not the last one, the letter that belongs there ('A' + place)
			// is brought in. If it is the last, the first misplaced tile goes into it. From
			// "JIACBDGFEHKL", the empty place is 11, so tile 0 (J) is clicked first, and L then
			// sits at 0. Thirty moves bound the loop.
			string status = Settings.sceneryObjects["PuzzleLaberinto"].Status;
			if (status == "ABCDEFGHIJKL") break;
			int empty = status.IndexOf('L');
			int next = empty < 11 ? status.IndexOf((char)('A' + empty)) : FirstMisplaced(status);
			ClickOn(r.imagenes[next].gameObject);
			Assert.Equal('L', Settings.sceneryObjects["PuzzleLaberinto"].Status[next]);
		}
		Assert.Equal("ABCDEFGHIJKL", Settings.sceneryObjects["PuzzleLaberinto"].Status);
		// Once solved, each reflection shows its letter; reflection 0 shows A.
		Assert.Equal("A", r.reflejos[0].CurrentSprite.name);

		// Escape while the solved puzzle still shows closes nothing: the walker stays held for the reward.
		session.Key(KeyCode.Escape);
		Until(session, () => Globals.interfazDialogos.activeSelf || Free(), 10f);
		// After Escape the walker is still held: the prism is marked listened, its essence opens,
		// and the dialog DSONNQUE4 is shown before the panel closes.
		Assert.False(Free());
		Assert.True(Settings.sceneryObjects["PrismaLaberinto"].listened);
		Assert.Equal("abierta", r.prisma.objetoMeditacionScript.tipoEsencia);
		while (Globals.interfazDialogos.activeSelf && Time.time < 60f) session.Key(KeyCode.Space);
		Assert.Contains(Settings.dialogs, d => d.textId == "DSONNQUE4");
		Until(session, Free, 5f);
		Assert.False(r.interfaz.activeSelf);
	}

	private static int FirstMisplaced(string status)
	{
		// Returns the first place whose letter is not 'A' + place, or -1 when every letter is in
		// place.
		for (int i = 0; i < status.Length; i++) if (status[i] != 'A' + i) return i;
		return -1;
	}
}
