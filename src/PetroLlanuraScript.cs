/*
 * Runs a six-tile colour puzzle tied to a scenery character, `petro`, moving it through the stored
 * states INICIO, INICIADO, PUZZLE_ACTIVADO and PUZZLE_RESUELTO in `Settings.sceneryObjects`.
 * `Talk` moves INICIO to INICIADO. `UsarJuramento` then plays a scene and either shows the tiles
 * or lays them out already solved. While the puzzle is active, `Update` cycles the colours of
 * unsolved tiles and records the current colour name. `UsarLosa` compares that name with the
 * tile's expected colour: a match advances the puzzle, a miss kills the walker. `Reset` rebuilds
 * every object's visuals, paths and actions from the stored states, so it must run before `Update`
 * or the coroutines read those states.
 */
using System.Collections;
using UnityEngine;


public class PetroLlanuraScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript petro;
	/// <summary>
	/// Tiles in walking order: `losas[k]` must be the object stored under "LosaLlanura" + (k+1),
	/// because `Update` and `UsarLosaSub` look up states by that name and index `losas` with it.
	/// </summary>
	public ObjetoScript[] losas;
	/// <summary>
	/// Camera target for the puzzle reveal; the move is an offset from the walker, not an absolute
	/// position.
	/// </summary>
	public Transform posicionCamara;
	public tk2dSprite ojos;
	public GameObject juramento;
	public Collider2D pathCollider1;
	public Collider2D pathCollider2;

	/// <summary>
	/// Seconds into the 12-second colour cycle in `Update`; it only advances while the puzzle is
	/// active.
	/// </summary>
	float t;
	/// <summary>
	/// Name of the colour last set by the cycle, compared against `solucion` when a tile is used.
	/// </summary>
	string currentColor = "cian";
	readonly Color cian = new Color32(128, 255, 255, 255);
	readonly Color magenta = new Color32(255, 128, 255, 255);
	readonly Color amarillo = new Color32(255, 255, 128, 255);

	/// <summary>
	/// Filled in `Reset` because C# field initialisers cannot read the instance colour fields
	/// above; it stays null until `Reset` runs.
	/// </summary>
	Color[] solucionColores;
	/// <summary>
	/// Expected colour name per tile, index-aligned with `solucionColores`; "blanco" pairs with
	/// `Color.white`.
	/// </summary>
	readonly string[] solucion = { "blanco", "amarillo", "amarillo", "magenta", "cian", "cian" };

	SoundManager.SoundEvent sonidoJuramento;


	/// <summary>
	/// Adds entries only when missing, so saved states survive repeated calls. `petro` starts at
	/// INICIO and tiles start empty. The shared puzzle key passes true, whereas the others pass
	/// their object's own `ignoreMementoMori`.
	/// </summary>
	public void RegisterStatus ()
	{
		if (!Settings.sceneryObjects.ContainsKey (petro.objectName)) Settings.sceneryObjects.Add (petro.objectName, new ObjetoEstado ("INICIO", petro.ignoreMementoMori));
		foreach (ObjetoScript losa in losas)
			if (!Settings.sceneryObjects.ContainsKey (losa.objectName)) Settings.sceneryObjects.Add (losa.objectName, new ObjetoEstado ("", losa.ignoreMementoMori));
		if (!Settings.sceneryObjects.ContainsKey ("PUZZLE_PETRO_ESTADO")) Settings.sceneryObjects.Add ("PUZZLE_PETRO_ESTADO", new ObjetoEstado ("", true));
	}


	/// <summary>
	/// Rebuilds the scene from stored state. Entries are registered first because every branch
	/// below indexes `Settings.sceneryObjects` directly.
	/// </summary>
	public void Reset ()
	{
		solucionColores = new [] { Color.white, amarillo, amarillo, magenta, cian, cian };

		RegisterStatus ();
		petro.RegisterStatus ();
		foreach (ObjetoScript losa in losas) losa.RegisterStatus ();


		// In INICIO, `petro` takes "usar" with no object, its two path colliders are on, and all
		// tiles are hidden and unwalkable.
		if (Settings.sceneryObjects[petro.objectName].Status.Equals ("INICIO"))
		{
			petro.objetoEscenarioScript.AddAction ("usar");
			petro.objetoEscenarioScript.SetUsableWithObject (null);
			pathCollider1.enabled = true;
			pathCollider2.enabled = true;
			foreach (ObjetoScript losa in losas)
			{
				losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.white;
				losa.SetInteractiveAndVisibleOnScenery (false);
				losa.pathCollider.enabled = false;
				losa.objetoEscenarioScript.RemoveAction ("usar");
			}
		}
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("INICIADO"))
		{
			// Same as INICIO, except `petro` can now be used with "Juramento".
			petro.objetoEscenarioScript.AddAction ("usar");
			petro.objetoEscenarioScript.SetUsableWithObject ("Juramento");
			pathCollider1.enabled = true;
			pathCollider2.enabled = true;
			foreach (ObjetoScript losa in losas)
			{
				losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.white;
				losa.SetInteractiveAndVisibleOnScenery (false);
				losa.pathCollider.enabled = false;
				losa.objetoEscenarioScript.RemoveAction ("usar");
			}
		}
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("PUZZLE_ACTIVADO"))
		{
			petro.objetoEscenarioScript.AddAction ("usar");
			petro.objetoEscenarioScript.SetUsableWithObject (null);
			pathCollider1.enabled = false;
			pathCollider2.enabled = false;
			// Gives "usar" only to the first unsolved tile in order. Solved tiles keep "usar" and
			// their final colour. For example, with tiles 1–2 solved, tile 3 gets "usar" and tiles
			// 4–6 lose it.
			var funcional = false;
			var i = 0;
			foreach (ObjetoScript losa in losas)
			{
				losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.white;
				losa.SetInteractiveAndVisibleOnScenery (true);
				if (Settings.sceneryObjects[losa.objectName].Status.Equals (""))
				{
					losa.pathCollider.enabled = true;
					if (funcional) losa.objetoEscenarioScript.RemoveAction ("usar");
					else { losa.objetoEscenarioScript.AddAction ("usar"); funcional = true; }
				}
				else if (Settings.sceneryObjects[losa.objectName].Status.Equals ("COLOR_ACERTADO"))
				{
					// `i` is the zero-based tile index, matching `solucionColores`.
					losa.objetoEscenario.GetComponent<tk2dSprite> ().color = solucionColores[i];
					losa.pathCollider.enabled = false;
					losa.objetoEscenarioScript.AddAction ("usar");
				}
				i++;
			}
		}
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("PUZZLE_RESUELTO"))
		{
			// Solved: `petro` loses "usar" and the tiles stay visible in their solution colours
			// but are not interactive.
			petro.objetoEscenarioScript.RemoveAction ("usar");
			petro.objetoEscenarioScript.SetUsableWithObject (null);
			pathCollider1.enabled = false;
			pathCollider2.enabled = false;
			var i = 0;
			foreach (ObjetoScript losa in losas)
			{
				losa.objetoEscenario.GetComponent<tk2dSprite> ().color = solucionColores[i];
				losa.SetVisibleOnScenery (true);
				losa.SetInteractiveOnScenery (false);
				losa.pathCollider.enabled = false;
				losa.objetoEscenarioScript.RemoveAction ("usar");
				i++;
			}
		}
	}


	private void Awake ()
	{
		// Built once so the same event instance can be started and later stopped in
		// `UsarJuramentoSub`.
		sonidoJuramento = new SoundManager.SoundEvent ("all", "event:/FX/Objetos/JuramentoUsar", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
	}


	private void Update ()
	{
		// Matches both INICIO and INICIADO. `petro.pathCollider` is swapped to the collider
		// belonging to whichever scenery is loaded.
		if (Settings.sceneryObjects[petro.objectName].Status.StartsWith ("INI"))
		{
			if (Settings.scenery.Equals ("Antano/Llanura/Exterior") && !petro.pathCollider.Equals (pathCollider1)) petro.pathCollider = pathCollider1;
			else if (Settings.scenery.Equals ("Antano/Llanura/CupulaExterior") && !petro.pathCollider.Equals (pathCollider2)) petro.pathCollider = pathCollider2;
		}
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("PUZZLE_ACTIVADO"))
		{
			var i = 0;
			foreach (var losa in losas)
			{
				// Incremented before use, so the state key is 1-based ("LosaLlanura1" for
				// `losas[0]`).
				i++;
				if ("COLOR_ACERTADO".Equals (Settings.sceneryObjects["LosaLlanura" + i].Status)) continue;
				// Timeline: 0–1 fades white→cian, 3–4 cian→magenta, 6–7 magenta→amarillo, 9–10
				// amarillo→white, and at 12 or more `t` wraps to 0. Between fades the name keeps
				// its last value; at t=2 it is still "cian". During a gap, a tile whose script is
				// not ready returns early, which skips the increment and freezes the cycle.
				if (t <= 1.0f) { currentColor = "cian"; losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.Lerp (Color.white, cian, t); }
				else if (t >= 3.0f && t <= 4.0f) { currentColor = "magenta"; losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.Lerp (cian, magenta, t - 3.0f); }
				else if (t >= 6.0f && t <= 7.0f) { currentColor = "amarillo"; losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.Lerp (magenta, amarillo, t - 6.0f); }
				else if (t >= 9.0f && t <= 10.0f) { currentColor = "blanco"; losa.objetoEscenario.GetComponent<tk2dSprite> ().color = Color.Lerp (amarillo, Color.white, t - 9.0f); }
				else if (t >= 12.0f) { t = 0.0f; }
				else if (!losa.objetoEscenarioScript.ready) return;
			}
			// Frame-rate independent: each frame adds its real duration.
			t += Time.deltaTime;
		}
	}


	/// <summary>
	/// `index` is 1-based, matching the "LosaLlanura" names and `solucion[index-1]`.
	/// </summary>
	public void UsarLosa (int index)
	{
		StartCoroutine (UsarLosaSub (index));
	}
	IEnumerator UsarLosaSub (int index)
	{
		Globals.SetIdle ();
		yield return new WaitForSeconds (0.3f);

		// An already-solved tile skips straight to releasing the locks at the end.
		if ("".Equals (Settings.sceneryObjects["LosaLlanura" + index].Status))
		{
			// Reads the colour name `Update` set at the moment of use, not the tile's sprite
			// colour.
			if (currentColor.Equals (solucion[(index - 1)]))
			{
				Settings.sceneryObjects["LosaLlanura" + index].SetStatus ("COLOR_ACERTADO", true, false);
				losas[(index - 1)].objetoEscenario.GetComponent<tk2dSprite> ().color = solucionColores[(index - 1)];
				losas[(index - 1)].pathCollider.enabled = false;

				// Tile 6 is last; solving it sets both `petro`'s state and the shared puzzle key.
				if (index == 6)
				{
					SoundManager.PlayOneShot ("event:/FX/Interfaz/PuzzleResuelto", true);
					Settings.sceneryObjects[petro.objectName].SetStatus ("PUZZLE_RESUELTO", true, true);
					Settings.sceneryObjects["PUZZLE_PETRO_ESTADO"].SetStatus ("RESUELTO", true, true);
					foreach (ObjetoScript losa in losas)
					{
						losa.SetInteractiveOnScenery (false);
						losa.objetoEscenarioScript.RemoveAction ("usar");
					}
				}
				else
				{
					SoundManager.PlayOneShot ("event:/FX/Interfaz/AvancePuzzle", true);
					// `losas[index]` is the next tile in zero-based terms. For example, solving
					// tile 2 (index 2) enables `losas[2]`, which is tile 3.
					losas[index].objetoEscenarioScript.AddAction ("usar");
				}
			}
			else
			{
				// Wrong colour: all tiles fade out, the walker falls, progress is saved and the
				// death menu opens.
				SoundManager.PlayOneShot ("event:/FX/Escenarios/Llanura/DerrumbePuente", true);
				foreach (ObjetoScript losa in losas)
					losa.objetoEscenario.GetComponent<FadeOutScript> ().enabled = true;
				yield return new WaitForSeconds (0.3f);
				Globals.caminanteAnimator.Play ("Falling");
				SoundManager.PlayOneShot ("event:/FX/Personajes/Caminante/CaidaLibre", true);
				yield return new WaitForSeconds (1.0f);
				Globals.filtroNegro.SetActive (true);
				Globals.filtroNegro.GetComponent<FadeInScript> ().enabled = true;
				yield return new WaitForSeconds (0.6f);
				AchievementsManager.AddProfileProgress ("LOGRO_MUERTES", "MuerteCaida");
				Settings.SaveGameStore ();
				Globals.punteroScript.SetPuntero ("Puntero");
				Globals.caminante.GetComponent<InterfacesCaminanteScript> ().enabled = false;
				foreach (var losa in losas)
					losa.objetoEscenario.GetComponent<FadeInScript> ().SetInmediate ();
				losas[(index - 1)].objetoEscenarioScript.doing = false;
				losas[(index - 1)].objetoEscenarioScript.ready = true;
				SoundManager.ModeMenu (true);
				Globals.menu.SetActive (true);
				Globals.menu.GetComponent<MenuScript> ().Muerte ("text:/T_INTRO3");
				yield return new WaitForSeconds (0.6f);
				Globals.filtroNegro.GetComponent<FadeOutScript> ().SetInmediate ();
				Globals.filtroNegro.SetActive (false);
				// Ends here, so the navigation and interaction flags below are not reset on this
				// path.
				yield break;
			}
		}
		// Releases the input locks and marks the tile idle so it can be used again.
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		losas[(index - 1)].objetoEscenarioScript.doing = false;
		losas[(index - 1)].objetoEscenarioScript.ready = true;
	}


	public void Talk ()
	{
		// INICIO advances to INICIADO and enables giving "Juramento"; every state picks its
		// dialogue text before the talk coroutine starts.
		if (Settings.sceneryObjects[petro.objectName].Status.Equals ("INICIO"))
		{
			petro.objetoEscenarioScript.SetUsableWithObject ("Juramento");
			Settings.sceneryObjects[petro.objectName].SetStatus ("INICIADO", true, true);
			Settings.characters[petro.objectName].textId = "text:/DPETCUP1A";
		}
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("INICIADO"))
			Settings.characters[petro.objectName].textId = "text:/DPETCUP1A";
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("PUZZLE_ACTIVADO"))
			Settings.characters[petro.objectName].textId = "text:/DPETCUP3A";
		else if (Settings.sceneryObjects[petro.objectName].Status.Equals ("PUZZLE_RESUELTO"))
			Settings.characters[petro.objectName].textId = "text:/DPETCUP3B";

		StartCoroutine (TalkSub ());
	}
	IEnumerator TalkSub ()
	{
		Globals.SetIdleUp ();
		yield return new WaitForSeconds (0.3f);

		// Eyes start transparent and fade in while the dialogue plays.
		ojos.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		ojos.GetComponent<FadeBetweenColors> ().enabled = true;
		ojos.GetComponent<SoundEventEmitter> ().enabled = true;
		petro.GetComponent<PersonajeScript>().Execute();

		// Waits first for the dialogue to close, then for the eyes to fade back to zero alpha,
		// before disabling their fader and releasing input.
		yield return new WaitWhile (() => Globals.interfazDialogos.activeSelf);
		yield return new WaitWhile (() => ojos.color.a > 0.0f);

		ojos.GetComponent<FadeBetweenColors> ().enabled = false;
		ojos.GetComponent<SoundEventEmitter> ().enabled = false;

		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		petro.objetoEscenarioScript.doing = false;
		petro.objetoEscenarioScript.ready = true;
	}


	public void UsarJuramento ()
	{
		StartCoroutine (UsarJuramentoSub ());
	}
	IEnumerator UsarJuramentoSub ()
	{
		Globals.SetIdleUp ();
		yield return new WaitForSeconds (0.3f);

		// The give animation is paused mid-pose while the juramento effect and dialogue play, then
		// resumed after the effect fades out.
		Globals.caminanteAnimator.Play ("Giving");
		yield return new WaitForSeconds (0.8f);
		Globals.caminanteAnimator.Pause ();

		juramento.SetActive (true);
		juramento.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (0);
		juramento.GetComponent<FadeInScript> ().SetInmediate ();

		SoundManager.StartEvent (sonidoJuramento, SoundManager.SoundEvent.MODE.IMMEDIATE);

		yield return new WaitForSeconds (2.0f);

		Settings.characters[petro.objectName].textId = "text:/DPETCUP2";
		ojos.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		ojos.GetComponent<FadeBetweenColors> ().enabled = true;
		ojos.GetComponent<SoundEventEmitter> ().enabled = true;
		petro.GetComponent<PersonajeScript>().Execute();

		yield return new WaitWhile (() => Globals.interfazDialogos.activeSelf);
		yield return new WaitWhile (() => ojos.color.a > 0.0f);

		ojos.GetComponent<FadeBetweenColors> ().enabled = false;
		ojos.GetComponent<SoundEventEmitter> ().enabled = false;

		juramento.GetComponent<FadeOutScript> ().enabled = true;
		SoundManager.StopEvent (sonidoJuramento, SoundManager.SoundEvent.MODE.FADE);

		yield return new WaitForSeconds (0.6f);

		Globals.caminanteAnimator.Resume ();

		yield return new WaitForSeconds (0.5f);
		Globals.SetIdleUp ();

		// If the shared key already says RESOLVED, the tiles are laid out solved instead of
		// starting the puzzle again.
		if (Settings.sceneryObjects["PUZZLE_PETRO_ESTADO"].Status.Equals ("RESUELTO")) StartCoroutine (ResolverPuzzle ());
		else StartCoroutine (ActivarPuzzle ());
	}


	IEnumerator ActivarPuzzle ()
	{
		// Offset from walker to target. For example, target (5,2) and walker (1,1) give a move of
		// (4,1) over 1 second.
		var xMove = posicionCamara.position.x - Globals.caminante.transform.position.x;
		var yMove = posicionCamara.position.y - Globals.caminante.transform.position.y;
		Globals.moveCamScript.Move (new Vector2 (xMove, yMove), 1.0f);
		yield return new WaitWhile (Globals.moveCamScript.IsActive);

		SoundManager.PlayOneShot ("event:/FX/Escenarios/Llanura/PuenteAparece", true);

		foreach (ObjetoScript losa in losas)
		{
			losa.objetoEscenario.GetComponent<FadeOutScript> ().SetInmediate ();
			losa.SetInteractiveAndVisibleOnScenery (true);
			losa.objetoEscenario.GetComponent<FadeInScript> ().enabled = true;
			losa.pathCollider.enabled = true;
			losa.objetoEscenarioScript.RemoveAction ("usar");
		}
		// Only the first tile is usable at first; each correct step in `UsarLosaSub` enables the
		// next one.
		losas[0].objetoEscenarioScript.AddAction ("usar");
		yield return new WaitForSeconds (1.0f);
		Globals.moveCamScript.Move (new Vector2 (0.0f, 0.25f), 1.0f);
		yield return new WaitWhile (Globals.moveCamScript.IsActive);

		Settings.characters[petro.objectName].textId = "text:/DPETCUP3A";
		ojos.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		ojos.GetComponent<FadeBetweenColors> ().enabled = true;
		ojos.GetComponent<SoundEventEmitter> ().enabled = true;
		petro.GetComponent<PersonajeScript>().Execute();

		yield return new WaitWhile (() => Globals.interfazDialogos.activeSelf);
		yield return new WaitWhile (() => ojos.color.a > 0.0f);

		ojos.GetComponent<FadeBetweenColors> ().enabled = false;
		ojos.GetComponent<SoundEventEmitter> ().enabled = false;

		// The state is set only after the dialogue ends, so `Update` does not start the colour
		// cycle during the reveal.
		Settings.sceneryObjects[petro.objectName].SetStatus ("PUZZLE_ACTIVADO", true, true);
		petro.objetoEscenarioScript.SetUsableWithObject (null);
		pathCollider1.enabled = false;
		pathCollider2.enabled = false;

		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		petro.objetoEscenarioScript.doing = false;
		petro.objetoEscenarioScript.ready = true;
	}


	/// <summary>
	/// Mirrors `ActivarPuzzle`, but marks every tile COLOR_ACERTADO, shows the solution colours and
	/// goes straight to PUZZLE_RESUELTO.
	/// </summary>
	IEnumerator ResolverPuzzle ()
	{
		var xMove = posicionCamara.position.x - Globals.caminante.transform.position.x;
		var yMove = posicionCamara.position.y - Globals.caminante.transform.position.y;
		Globals.moveCamScript.Move (new Vector2 (xMove, yMove), 1.0f);
		yield return new WaitWhile (Globals.moveCamScript.IsActive);

		var i = 0;
		foreach (ObjetoScript losa in losas)
		{
			// The third argument is false here, as in `UsarLosaSub`, while `petro`'s state changes
			// pass true.
			Settings.sceneryObjects[losa.objectName].SetStatus ("COLOR_ACERTADO", true, false);
			losa.objetoEscenario.GetComponent<FadeOutScript> ().SetInmediate ();
			losa.objetoEscenario.GetComponent<tk2dSprite> ().color = solucionColores[i];
			losa.SetVisibleOnScenery (true);
			losa.objetoEscenario.GetComponent<FadeInScript> ().enabled = true;
			losa.pathCollider.enabled = false;
			losa.SetInteractiveOnScenery (false);
			losa.objetoEscenarioScript.RemoveAction ("usar");
			i++;
		}

		yield return new WaitForSeconds (1.0f);

		SoundManager.PlayOneShot ("event:/FX/Interfaz/PuzzleResuelto", true);

		Globals.moveCamScript.Move (new Vector2 (0.0f, 0.25f), 1.0f);
		yield return new WaitWhile (Globals.moveCamScript.IsActive);

		Settings.sceneryObjects[petro.objectName].SetStatus ("PUZZLE_RESUELTO", true, true);
		petro.objetoEscenarioScript.SetUsableWithObject (null);
		pathCollider1.enabled = false;
		pathCollider2.enabled = false;

		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		petro.objetoEscenarioScript.doing = false;
		petro.objetoEscenarioScript.ready = true;
	}
}
