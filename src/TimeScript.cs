/*
 * Runs the game's day clock: each frame it adds scaled frame time to Settings.seconds, converts
 * that to an hour, and fills the top bar's clock by clipping its sprites. After the configured end
 * hour, a short grace phase fades in end-of-day overlays, shakes the camera and starts ending
 * music and breathing. When the grace runs out, Muerte plays the death sequence. Static flags
 * shared with other scripts (pause, doingMemento, doingFastForward) switch Update between normal
 * speed, rewinding and fast-forwarding. MementoMori and FastForward start coroutines that set
 * those flags, let Update move the clock, then hand control back. All hour/second conversions
 * depend on the "Day" entry built in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeScript : MonoBehaviour
{
	/// <summary>
	/// Multiplier on Time.deltaTime when Settings.seconds advances; Update overwrites it on every
	/// ticking frame, so a value set from outside does not last.
	/// </summary>
	public static float		speed = 1f;
	/// <summary>
	/// When true the normal clock stops, but rewinding and fast-forward still run because Update
	/// ORs their flags into its condition.
	/// </summary>
	public static bool		pause = false;
	public static bool		doingMemento = false;
	public static bool		doingFastForward = false;

	//CÓDIGO PARA AJUSTAR EL HORARIO DEL JUEGO//
	/*La hora de inicio de juego se debe restablecer SIEMPRE que vuelva a empezar el juego, en
	 *cuyo caso las horas importantes son las que hay en el Settings de inicio, mediodía y final
	 */
	
	//horario flexible (modificable durante la partida)
	public static float		inicioJuego = 8f;
	/// <summary>
	/// End hour, which may fall after midnight: with start 8 and end 2 the playable span wraps
	/// round to 18 hours.
	/// </summary>
	public static float		finJuego = 2f;
	public static float		duracionJuego = 18f;
	/// <summary>
	/// Length of the end-of-day countdown in game seconds; at speed 1 one game second passes per
	/// real second, so 40 means 40 real seconds before death.
	/// </summary>
	public static float		periodoGracia = 40f;

	//sofisticado reloj del año 2720 ^_^ (medido en segundos)
	public static int		dayLength = 3600;

	public GameObject		debugHUD;

	public GameObject		fondoFinal;
	public GameObject		nieblaFinal;
	public GameObject		nieblaFinal2;

	//valores calculados
	public static float		hour;
	/// <summary>
	/// Named time windows with in and out ramp hours, read through GetAlpha; the "Game..." entries
	/// start as zeros and are filled by RefreshGamePeriods.
	/// </summary>
	public static Dictionary<string, TimePeriod> timePeriods;

	/// <summary>
	/// Length in hours of the playable span, used to scale the clock fill; computed once in Awake.
	/// </summary>
	private float			dayHours;
	private BarraSuperiorScript barraScript;
	/// <summary>
	/// reloj and relojFinal record which clock sprite set is showing, so each sprite swap runs only
	/// on the frame a phase is entered; entering one phase clears the other's flag.
	/// </summary>
	private bool			reloj = false;
	private bool			relojFinal = false;
	private tk2dSprite		fondoFinalSprite;
	private tk2dSprite		nieblaFinalSprite;
	/// <summary>
	/// Shared scratch colour; only its alpha is changed, to drive the fades on the end overlays and
	/// the walker sprites.
	/// </summary>
	private Color			auxColor;
	private CameraShake		camShake;
	private SoundManager.SoundEvent sonidoRespiracionFinal;
	/// <summary>
	/// Static so that Update, Reset and MementoMoriSub all see whether the breathing event was
	/// started and must be paused, resumed or stopped.
	/// </summary>
	public static bool		respiracionFinal = false;
	private SoundManager.SoundEvent eventoMusicaFinal;
	public static bool		musicaFinal = false;

	void Awake ()
	{
		// Must exist before RefreshGamePeriods and the seconds conversions below, since all of
		// them read entries from it; "Day" starting at 6 makes 6:00 game second zero.
		timePeriods = new Dictionary<string, TimePeriod> {
			/* day		*/{ "Day",			new TimePeriod(6f, 10f, 18f, 22f) },
			/* dawn		*/ {"Dawn",			new TimePeriod(6f, 8f, 8f, 10f) },
			/* sun		*/ {"Sun",			new TimePeriod(12f, 14f, 14f, 16f) },
			/* dusk		*/ {"Dusk",			new TimePeriod(18f, 20f, 20f, 22f) },
			/* day in	*/ {"DayObject",	new TimePeriod(8f, 8f, 20f, 20f) },

			/* GameDawn */ {"GameDawn",		new TimePeriod( 0f, 0f, 0f, 0f, true )},  
			/* GameDay */ {"GameDay",		new TimePeriod( 0f, 0f, 0f, 0f, true )},
			/* GameDusk */ {"GameDusk",	new TimePeriod( 0f, 0f, 0f, 0f, true )}, 
			/* GameNight */ {"GameNight",	new TimePeriod( 0f, 0f, 0f, 0f, true )}
		};
		RefreshGamePeriods ();

		// With dayLength 3600, each game hour is 150 seconds, so a saved value of 300 gives hour
		// 8.
		hour = GameSecondsToHour (Settings.seconds);
		// C# % keeps the dividend's sign, so the +24 and the second % bring the result into 0–24:
		// (2 − 8) % 24 = −6, plus 24 gives 18.
		dayHours = ( ( finJuego - inicioJuego ) % 24f + 24f ) % 24f;

		fondoFinalSprite = fondoFinal.GetComponent<tk2dSprite> ();
		nieblaFinalSprite = nieblaFinal.GetComponent<tk2dSprite> ();
		auxColor = Color.white;

		sonidoRespiracionFinal = new SoundManager.SoundEvent("all", "event:/FX/Personajes/Caminante/CaminanteAire", SoundManager.SoundEvent.TYPE.ENTITY);
		// These static flags would otherwise keep values from an earlier instance, so they are
		// cleared here as the events are created.
		respiracionFinal = false;

		eventoMusicaFinal = new SoundManager.SoundEvent("all", "event:/Musica/EndDay", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
		musicaFinal = false;
	}

	void Start ()
	{
		// Update and Reset dereference barraScript and camShake, so they rely on Start having run.
		barraScript = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
		camShake = Globals.cam.GetComponent<CameraShake>();

		if (GetComponent<AppInit>().startDebugHUD)
		{
			StartCoroutine(DebugHUD());
		}
	}
	
	void Update ()
	{
		// The clock ticks only while the player can navigate outside "Marana" sceneries, unless a
		// rewind or fast-forward is driving it regardless of pause and navigation.
		if ((!pause && NavegacionScript.navigation && Settings.scenery != null && !Settings.scenery.StartsWith("Marana")) || doingMemento || doingFastForward)
		{
			// A copy of the clock's clip rectangle; only its width changes, and it is written back
			// to both clock sprites after the phase branches.
			Rect clipRect = barraScript.reloj.ClipRect;

			// Normal phase, from day start up to the end hour: 0 to 3000 seconds with an end hour
			// of 2.
			if (Settings.seconds <= HourToGameSeconds( finJuego ))
			{
				if (doingMemento)
				{
					// Rewinds 360 game seconds per real second, so rolling back the 2700 seconds
					// from 8:00 to 2:00 takes 7.5 seconds.
					speed = -dayLength / 10f;
				}
				else if (doingFastForward)
				{
					// Fast-forward runs at 180 game seconds per real second, about 0.83 real
					// seconds per game hour.
					speed = dayLength / 20f;
				}
				else
				{
					speed = 1f;
				}

				Settings.seconds += Time.deltaTime * speed;
				hour = GameSecondsToHour (Settings.seconds);

				if (!reloj)
				{
					reloj = true;
					relojFinal = false;

					barraScript.interfazReloj.GetComponent<tk2dSprite>().SetSprite( "Reloj" );
					barraScript.reloj.SetSprite( "RellenoReloj" );
					barraScript.barraReloj.SetSprite( "RellenoRelojMinimo" );
				}

				// Fill fraction from start to end: (seconds − 300) / (150 × 18) is 0 at 8:00 and
				// reaches 1 at 2:00 (3000 seconds).
				clipRect.width = (Settings.seconds - HourToGameSeconds(inicioJuego)) / ((dayLength/24f) * dayHours);
			}
			else if (Settings.seconds <= HourToGameSeconds(finJuego) + periodoGracia)
			{
				// Grace phase, the periodoGracia seconds after the end hour (3000 to 3040 by
				// default). These calls run on every frame of the phase, and the two coroutines
				// are started whenever their flags are set.
				Settings.SaveAchievement("LOGRO_MADRUGADA");

				if (CaminanteObjetosScript.planoAstral)
				{
					StartCoroutine(Globals.caminanteScript.caminanteObjetos.AbandonarPlanoAstral(true));
				}

				if (CaminanteObjetosScript.invisible)
				{
					StartCoroutine(Globals.caminanteScript.caminanteObjetos.QuitarCapaEterea(true));
				}

				if (doingMemento)
				{
					// Rewinding through the grace is slower, 10 seconds per real second, so 40
					// seconds unwind in 4; fast-forward is not honoured here and falls back to
					// speed 1.
					speed = -periodoGracia / 4f;
				}
				else
				{
					speed = 1f;
				}

				Settings.seconds += Time.deltaTime * speed;
				hour = GameSecondsToHour (Settings.seconds);

				if (!relojFinal)
				{
					relojFinal = true;
					reloj = false;

					barraScript.interfazReloj.GetComponent<tk2dSprite>().SetSprite( "RelojFinal" );
					barraScript.reloj.SetSprite( "RellenoRelojFinal" );
					barraScript.barraReloj.SetSprite( "RellenoRelojMinimoFinal" );
				}

				// The final clock drains instead of filling: (3040 − seconds) / 40 runs from 1 at
				// 3000 down to 0 at 3040.
				clipRect.width = (HourToGameSeconds(finJuego) + periodoGracia - Settings.seconds) / periodoGracia;

				// The first half of the grace (up to 3020 by default) fades in the background
				// overlay; the second half fades in the fog.
				if (Settings.seconds <= HourToGameSeconds(finJuego) + (periodoGracia / 2f))
				{
					// Light shake inside a window around the first quarter, (3007, 3014.5) by
					// default; it is skipped while rewinding and switched off outside the window.
					if (!doingMemento && Settings.seconds > HourToGameSeconds(finJuego) + ((periodoGracia / 2f) / 2f) - 3f &&
						Settings.seconds < HourToGameSeconds(finJuego) + ((periodoGracia / 2f) / 2f) + 4.5f)
					{
						if (!camShake.enabled)
						{
							camShake.shakeAmount = 0.02f;
							camShake.wait = 3f;
							camShake.enabled = true;
						}
					}
					else if (camShake.enabled)
					{
						camShake.enabled = false;
					}

					fondoFinal.SetActive(true);

					// Alpha ramps from 0 to 1 over the first half: 3010 gives (3010 − 3000) / 20 =
					// 0.5.
					auxColor.a = (Settings.seconds - HourToGameSeconds(finJuego)) / (periodoGracia / 2f);
					fondoFinalSprite.color = auxColor;
				}
				else
				{
					// Stronger shake around the third quarter, window (3025, 3034) by default.
					if (!doingMemento && Settings.seconds > HourToGameSeconds(finJuego) + ((periodoGracia / 2f) + (periodoGracia / 2f) / 2f) - 5f &&
						Settings.seconds < HourToGameSeconds(finJuego) + ((periodoGracia / 2f) + (periodoGracia / 2f) / 2f) + 4f)
					{
						if (!camShake.enabled)
						{
							camShake.shakeAmount = 0.05f;
							camShake.wait = 3f;
							camShake.enabled = true;
						}
					}
					else if (camShake.enabled)
					{
						camShake.enabled = false;
					}

					nieblaFinal.SetActive(true);

					// Fog alpha ramps over the second half, from 0 at 3020 to 1 at 3040.
					auxColor.a = (Settings.seconds - HourToGameSeconds(finJuego) - (periodoGracia / 2f)) / (periodoGracia / 2f);
					nieblaFinalSprite.color = auxColor;
				}

				// Breathing starts in the last 6 seconds (after 3034); starting it also stops all
				// ambient sounds, which MementoMoriSub later reinstates.
				if (Settings.seconds > HourToGameSeconds( finJuego ) + periodoGracia - 6f)
				{
					if (!respiracionFinal)
					{
						respiracionFinal = true;

						SoundManager.StartEvent(sonidoRespiracionFinal);
						Globals.environmentSoundManager.StopAllAmbientEvents();
					}

					// Resumed every frame to undo the PauseEvent issued by the inactive branch of
					// Update.
					SoundManager.ResumeEvent(sonidoRespiracionFinal);
				}

				// The end music replaces all other music once, on the first grace frame.
				if (!musicaFinal)
				{
					musicaFinal = true;

					Globals.environmentSoundManager.StopAllMusicEvents();
					SoundManager.StartEvent(eventoMusicaFinal);
				}

				SoundManager.ResumeEvent(eventoMusicaFinal);
			}
			else if (!doingMemento)
			{
				// Past the grace and not rewinding: start the death sequence and return before the
				// clip rectangle is written. Muerte turns navigation off before its first wait, so
				// Update then takes its inactive branch unless a rewind or fast-forward flag is
				// set.
				StartCoroutine(Muerte());
				return;
			}

			barraScript.reloj.ClipRect = clipRect;
			barraScript.barraReloj.ClipRect = clipRect;

			// Fast-forward ends by itself once the clock passes GameNight's outStart, which
			// RefreshGamePeriods sets to the end hour. It also ends when the player presses Escape
			// or clicks.
			if (doingFastForward && (Settings.seconds > HourToGameSeconds(timePeriods["GameNight"].outStart) || InputManager.Escape() || InputManager.MouseLeftClick()))
			{
				if (InputManager.MouseLeftClick())
				{
					SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
				}

				StartCoroutine(StopFastForward());
				return;
			}
		}
		else
		{
			// Inactive branch: grey the clock fill unless the final clock is showing, and pause
			// the end sounds so they can resume where they stopped.
			if (!relojFinal)
			{
				reloj = false;

				barraScript.reloj.SetSprite( "RellenoRelojGris" );
				barraScript.barraReloj.SetSprite( "RellenoRelojMinimoGris" );
			}

			if (musicaFinal)
			{
				SoundManager.PauseEvent(eventoMusicaFinal);
			}
			if (respiracionFinal)
			{
				SoundManager.PauseEvent(sonidoRespiracionFinal);
			}
		}
	}

	/// <summary>
	/// Debug overlay, refreshed every half second while the HUD object is active and polled once
	/// per second while it is hidden.
	/// </summary>
	IEnumerator DebugHUD ()
	{
		while (true)
		{
			if (debugHUD.activeSelf)
			{
				int lastFrameCount = Time.frameCount;
				float lastTime = Time.realtimeSinceStartup;

				yield return new WaitForSeconds(0.5f);
				
				// Frames rendered over the measured real-time span give the frame rate: 30 frames
				// in 0.5 seconds is 60.
				float timeSpan = Time.realtimeSinceStartup - lastTime;
				int frameSpan = Time.frameCount - lastFrameCount;

				string hud = "";
				// Game time shows white inside the playable span and red before the start hour or
				// during the grace.
				if (Settings.seconds >= HourToGameSeconds(inicioJuego) && Settings.seconds <= HourToGameSeconds(finJuego))
				{
					hud = "ffffff";
				}
				else
				{
					hud = "ff0000";
				}

				string aux = "";
				float frameHand = Mathf.RoundToInt (frameSpan / timeSpan);
				// Frame rate is coloured green at 30 or more, red above 10, and yellow at 10 or
				// below.
				if (frameHand >= 30f)
				{
					aux = "00ff00";
				}
				else if (frameHand > 10f)
				{
					aux = "ff0000";
				}
				else
				{
					aux = "ffff00";
				}

				// "TJ" shows the hour and minutes from the fractional hour, so 13.75 appears as
				// 13:45. "TR" shows raw game seconds against dayLength. The resolution is followed
				// by width and height, each divided by DevController.GCD of the two.
				debugHUD.GetComponent<UnityEngine.UI.Text>().text = 
					"<color=#" + hud + "ff>" +
					"TJ: " + Mathf.Floor( hour ).ToString() +
					":" + Mathf.Floor( (hour - Mathf.Floor( hour )) * 60f ).ToString("00") +
					" - TR: (" +
					Mathf.Floor( Settings.seconds ).ToString() + "/" +
					dayLength +
					")" +
					"</color>" +
					"\nRES: " +
					(Screen.width.ToString() + "x" + Screen.height.ToString() +
					" " +
					(Screen.width / DevController.GCD(Screen.width, Screen.height)).ToString() + "/" +
					(Screen.height / DevController.GCD(Screen.width, Screen.height)).ToString()) +
					" FPS: " +
					"<color=#" + aux + "ff>" +
					Mathf.Round( frameHand ) +
					"</color>";
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	/// <summary>
	/// Returns the clock and end-of-day effects to the normal phase for the current
	/// Settings.seconds; MementoMoriSub calls it after rewinding to the day start. Setting reloj
	/// true keeps Update from repeating the sprite swap.
	/// </summary>
	public void Reset ()
	{
		fondoFinal.SetActive(false);
		nieblaFinal.SetActive(false);
		nieblaFinal2.SetActive(false);

		auxColor.a = 0f;
		fondoFinalSprite.color = auxColor;
		nieblaFinalSprite.color = auxColor;
		nieblaFinal2.GetComponent<tk2dSprite>().color = auxColor;

		Rect clipRect = barraScript.reloj.ClipRect;

		reloj = true;
		relojFinal = false;
		barraScript.interfazReloj.GetComponent<tk2dSprite>().SetSprite( "Reloj" );
		barraScript.reloj.SetSprite( "RellenoReloj" );
		barraScript.barraReloj.SetSprite( "RellenoRelojMinimo" );

		// Same fill formula as the normal phase in Update, so at the day start the width is 0.
		clipRect.width = (Settings.seconds - HourToGameSeconds(inicioJuego)) / ((dayLength/24f) * dayHours);
		hour = GameSecondsToHour( Settings.seconds );

		barraScript.reloj.ClipRect = clipRect;
		barraScript.barraReloj.ClipRect = clipRect;

		if (camShake.enabled)
		{
			camShake.enabled = false;
		}

		// Each end sound is faded out only if it was started, and its flag is cleared so the next
		// grace phase starts it afresh.
		if (respiracionFinal)
		{
			respiracionFinal = false;
			SoundManager.StopEvent(sonidoRespiracionFinal, SoundManager.SoundEvent.MODE.FADE);
		}
		if (musicaFinal)
		{
			musicaFinal = false;
			SoundManager.StopEvent(eventoMusicaFinal, SoundManager.SoundEvent.MODE.FADE);
		}

		debugHUD.GetComponent<UnityEngine.UI.Text>().color = Color.white;
		debugHUD.GetComponent<UnityEngine.UI.Text>().text = "Waiting...";
	}

	//calcula las franjas horarias del juego a partir del horario de inicio y fin
	public static void RefreshGamePeriods ()
	{
		// Splits the playable span into four equal parts. With 8 to 2, 18 hours give 4.5-hour
		// periods: dawn 8–12.5, day 12.5–17, dusk 17–21.5 and night 21.5 to the end hour. Each
		// period's in and out ramps collapse to single points, and timePeriods must already exist.
		float jornada = ( ( finJuego - inicioJuego ) % 24f + 24f ) % 24f;
		float periodo = jornada / 4f;

		//amanecer
		timePeriods["GameDawn"].inStart = timePeriods["GameDawn"].inEnd = inicioJuego;
		timePeriods["GameDawn"].outStart = timePeriods["GameDawn"].outEnd = inicioJuego + periodo;

		//día
		timePeriods["GameDay"].inStart = timePeriods["GameDay"].inEnd = inicioJuego + periodo;
		timePeriods["GameDay"].outStart = timePeriods["GameDay"].outEnd = inicioJuego + periodo * 2f;

		//atardecer
		timePeriods["GameDusk"].inStart = timePeriods["GameDusk"].inEnd = inicioJuego + periodo * 2f;
		timePeriods["GameDusk"].outStart = timePeriods["GameDusk"].outEnd = inicioJuego + periodo * 3f;

		//noche
		timePeriods["GameNight"].inStart = timePeriods["GameNight"].inEnd = inicioJuego + periodo * 3f;
		// Night ends at finJuego itself; sums such as start plus three periods can pass 24, which
		// HourToGameSeconds wraps.
		timePeriods["GameNight"].outStart = timePeriods["GameNight"].outEnd = finJuego;

		// Static, so other scripts can call it after changing inicioJuego or finJuego to rebuild
		// the game periods and refresh the other entries.
		RefreshTimePeriods ();
	}

	public static void RefreshTimePeriods ()
	{
		foreach (string key in timePeriods.Keys)
		{
			// Entries whose readOnly flag is set are left as they are.
			if (!timePeriods[key].readOnly)
			{
				timePeriods[key].Refresh();
			}
		}
	}

	/// <summary>
	/// Throws if period is not a key of timePeriods; the value comes from that TimePeriod's own
	/// GetAlpha at hour h.
	/// </summary>
	public static float GetAlpha (float h, string period)
	{
		return timePeriods[period].GetAlpha (h);
	}
	
	public static float GetAlpha (string period)
	{
		return GetAlpha (hour, period);
	}

	public static float GameSecondsToHour (float seconds)
	{
		// Seconds count from the "Day" start hour. With dayLength 3600 and start 6, 3000 seconds
		// is 3000 × 24 / 3600 = 20 hours after 6, which wraps to 2.
		return (((seconds * 24f) / dayLength) + timePeriods["Day"].inStart) % 24f;
	}

	public static float HourToGameSeconds (float hour)
	{
		// Inverse of GameSecondsToHour, mapping an hour into 0 to dayLength: hour 2 gives ((2 +
		// 24) − 6) % 24 = 20, times 150 = 3000. Adding 24 before subtracting keeps the modulus
		// non-negative for hours down to −18.
		return (((hour % 24f + 24f) - timePeriods["Day"].inStart) % 24f) * (dayLength / 24f);
	}

	public static string GetCurrentGamePeriod ()
	{
		// Compares in game seconds rather than hours so periods crossing midnight still order
		// correctly: night 21.5 to 2 becomes 2325 to 3000.
		float h = HourToGameSeconds (hour);
		if (h >= HourToGameSeconds (timePeriods["GameDawn"].inStart) && h < HourToGameSeconds (timePeriods["GameDawn"].outEnd))
		{
			return "GameDawn";
		}
		else if (h >= HourToGameSeconds (timePeriods["GameDay"].inStart) && h < HourToGameSeconds (timePeriods["GameDay"].outEnd))
		{
			return "GameDay";
		}
		else if (h >= HourToGameSeconds (timePeriods["GameDusk"].inStart) && h < HourToGameSeconds (timePeriods["GameDusk"].outEnd))
		{
			return "GameDusk";
		}
		else if (h >= HourToGameSeconds (timePeriods["GameNight"].inStart) && h < HourToGameSeconds (timePeriods["GameNight"].outEnd))
		{
			return "GameNight";
		}

		// Any time outside the four half-open periods, including before the start hour and during
		// the grace, reports "Ending".
		return "Ending";
	}
	
	/// <summary>
	/// Death sequence once the grace runs out. It saves first and locks input and navigation, then
	/// spaces the faint, the fades and the menu with fixed waits.
	/// </summary>
	IEnumerator Muerte ()
	{
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;
		Settings.SaveGame(true);

		Globals.punteroScript.SetPuntero ("Puntero-espera");
		Globals.SetIdle ();

		Globals.caminanteAnimator.Play("Faint");
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Muerte");
		yield return new WaitForSeconds (3f);

		// Characters on the current scenery are marked not ready while the walker fades.
		foreach (ObjetoScript oEscenario in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
		{
			if (oEscenario.GetComponent<PersonajeScript>() != null)
			{
				oEscenario.SetReadyOnScenery(false);
			}
		}

		Globals.caminanteSprite.GetComponent<FadeOutScript> ().enabled = true;
		Globals.caminanteScript.caminanteReflejo.GetComponent<FadeOutScript> ().enabled = true;
		yield return new WaitForSeconds (1f);

		AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteFinalDia");
		Settings.SaveGameStore();

		nieblaFinal2.SetActive (true);
		nieblaFinal2.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds (1f);

		// Sets the walker's sprite back to full alpha and its reflection to a quarter after the
		// fade-outs.
		auxColor.a = 1f;
		Globals.caminanteSprite.GetComponent<tk2dBaseSprite> ().color = auxColor;
		auxColor.a = 0.25f;
		Globals.caminanteSprite.GetComponentInChildren<CaminanteReflejoScript>().GetComponent<tk2dBaseSprite> ().color = auxColor;

		Globals.caminante.GetComponent<InterfacesCaminanteScript> ().enabled = false;

		SoundManager.ModeMenu (true);

		Globals.menu.SetActive (true);
		Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO2");

		yield break;
	}

	/// <summary>
	/// Rewinding is offered only with the top bar fully open, input unlocked and
	/// Settings.mementoMori set.
	/// </summary>
	public void MementoMori ()
	{
		if (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing && Settings.mementoMori)
		{
			SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
			StartCoroutine (MementoMoriSub ());
		}
	}
	
	public IEnumerator MementoMoriSub ()
	{
		// "Marana" sceneries do not rewind; a dialogue plays instead.
		if (Settings.scenery.StartsWith("Marana"))
		{
			StartCoroutine(AbortMementoMori());
			yield break;
		}

		camShake.force = true;
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;

		Globals.punteroScript.SetPuntero ("Puntero-espera");
		Globals.interfazIdentificacion.SetActive(false);
		Globals.SetIdle ();
		yield return new WaitForSeconds (0.5f);

		Globals.zoomScript.Zoom (1f, 0.4f);
		yield return new WaitWhile (() => {return Globals.zoomScript.IsActive();});

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
		Globals.caminanteAnimator.Play ("SitMeditation");
		yield return new WaitForSeconds (1.6f);

		SoundManager.StartEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound);

		if (camShake.enabled)
		{
			camShake.enabled = false;
		}

		// From here Update rewinds the clock even though navigation is off.
		doingMemento = true;

		// Breathing stopped all ambient sounds when it began, so the scenery's ambient set is
		// reinstated.
		if (respiracionFinal)
		{
			SoundManager.StopEvent(sonidoRespiracionFinal, SoundManager.SoundEvent.MODE.FADE);

			Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
		}

		if (musicaFinal)
		{
			SoundManager.StopEvent(eventoMusicaFinal, SoundManager.SoundEvent.MODE.FADE);
		}

		// Clouds reverse direction and speed up while the clock rewinds.
		NubesScript.sign = -NubesScript.sign;
		NubesScript.multiplier = 20;
		// Waits until Update has pulled the clock back to the start hour or before.
		yield return new WaitWhile (() => {return Settings.seconds > HourToGameSeconds (inicioJuego);});

		// Flags are cleared before Reset so it issues no second stop for events already faded
		// above. The clock is then clamped to exactly the start, because the last rewind frame can
		// overshoot.
		respiracionFinal = false;
		musicaFinal = false;
		Settings.seconds = HourToGameSeconds( inicioJuego );
		Reset ();
		doingMemento = false;

		// Freezes the clock for the rest of the sequence; it is released at the end, after the
		// optional first-time dialogue.
		pause = true;

		if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
		{
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds (0.6f);
		}

		Globals.caminanteSprite.GetComponent<MeshRenderer> ().sortingLayerName = "Interfaz";
		
		Globals.filtroNegro.SetActive (true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds (0.6f);

		Globals.fondos.GetComponentInChildren<NubesScript>().SetSpeed ();

		Rect clipRect = Globals.caminanteSprite.GetComponent<tk2dClippedSprite> ().ClipRect;
		clipRect.y = 0f;
		Globals.caminanteSprite.GetComponent<tk2dClippedSprite> ().ClipRect = clipRect;

		SoundManager.StopEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound, SoundManager.SoundEvent.MODE.FADE);

		Globals.caminanteAnimator.Play ("UpFromMeditation");
		yield return new WaitForSeconds (0.8f);

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
		yield return new WaitForSeconds (0.8f);

		Globals.caminanteAnimator.Play ("TeleportGround");
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportGround");
		yield return new WaitForSeconds (3f);

		Globals.caminanteSprite.GetComponent<MeshRenderer> ().sortingLayerName = "PersonajesYObjetos";

		// Game state and scenery are reset while the black filter covers the screen.
		Settings.MementoMori ();
		EscenariosScript.dictionary[Settings.scenery].Init ();

		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds (0.6f);
		Globals.filtroNegro.SetActive (false);

		Globals.caminanteAnimator.Play ("TeleportOff");
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn");
		yield return new WaitForSeconds (1.5f);

		// Only the first rewind plays the spirit dialogue; it records "MementoMori" in
		// sceneryObjects so the dialogue is not shown again.
		if (!Settings.sceneryObjects.ContainsKey ("MementoMori"))
		{
			Globals.SetIdle ();

			Settings.sceneryObjects.Add ("MementoMori", new ObjetoEstado ("EJECUTADO", true));

			Globals.caminanteScript.sonadorNino.SetActive(true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

			yield return new WaitForSeconds (0.5f);

			Globals.caminanteAnimator.Play ("Look/Down/Front");
			yield return new WaitForSeconds (0.5f);

			PersonajeScript npc = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			Settings.characters["SonadorNino"].textId = "text:/DSONNANT6";

			npc.Execute();

			// Waits for the dialogue window to close before fading the spirit out.
			yield return new WaitWhile(() => {return Globals.interfazDialogos.activeSelf;});

			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

			yield return new WaitForSeconds (1f);

			Globals.caminanteScript.sonadorNino.SetActive(false);
		}

		Settings.SaveAchievement("LOGRO_RESETEAR");

		pause = false;
		Globals.punteroScript.SetPuntero ("Puntero");
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		yield break;
	}

	public void FastForward ()
	{
		// Needs BarraSuperiorScript.dormir on top of the conditions for rewinding.
		if (Settings.mementoMori && BarraSuperiorScript.dormir && !InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
		{
			SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
			StartCoroutine(FastForwardSub());
		}
	}
	
	public IEnumerator FastForwardSub ()
	{
		if (Settings.scenery.StartsWith("Marana"))
		{
			StartCoroutine(AbortMementoMori());
			yield break;
		}

		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;

		Globals.punteroScript.SetPuntero ("Puntero-espera");
		Globals.interfazIdentificacion.SetActive(false);
		Globals.SetIdle ();
		yield return new WaitForSeconds (0.5f);

		Globals.zoomScript.Zoom (1f, 0.4f);
		yield return new WaitWhile (() => {return Globals.zoomScript.IsActive();});

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
		Globals.caminanteAnimator.Play ("SitMeditation");
		yield return new WaitForSeconds (1.6f);

		SoundManager.StartEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound);
		Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_AVANZAR", 110, 16);
		Globals.punteroScript.SetPunteroExt("Puntero-cerrar");

		// Unlike the rewind, nothing here waits on the clock; Update advances it and starts
		// StopFastForward when it ends.
		doingFastForward = true;

		NubesScript.multiplier = 10;
		Settings.SaveAchievement("LOGRO_ACELERAR");
		yield break;
	}

	public IEnumerator StopFastForward ()
	{
		Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_AVANZAR");
		Globals.punteroScript.SetPuntero ("Puntero-espera");
		// Cleared first so Update drops to normal speed at once while the stand-up animation
		// plays.
		doingFastForward = false;

		Globals.fondos.GetComponentInChildren<NubesScript>().SetSpeed ();
		SoundManager.StopEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound, SoundManager.SoundEvent.MODE.FADE);

		Globals.caminanteAnimator.Play ("UpFromMeditation");
		yield return new WaitForSeconds (0.8f);

		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
		yield return new WaitForSeconds (0.8f);

		Globals.punteroScript.SetPuntero("Puntero");
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;

		yield break;
	}

	/// <summary>
	/// Replaces rewinding and fast-forward in "Marana" sceneries: the spirit appears, speaks and
	/// leaves, then input is handed back and pause cleared without touching the clock.
	/// </summary>
	IEnumerator AbortMementoMori ()
	{
		NavegacionScript.navigation = false;
		InterfacesCaminanteScript.interactionLock = true;

		Globals.punteroScript.SetPuntero ("Puntero-espera");
		Globals.interfazIdentificacion.SetActive(false);
		Globals.SetIdle ();
		yield return new WaitForSeconds (0.5f);

		Globals.zoomScript.Zoom (1f, 0.4f);
		yield return new WaitWhile (() => { return Globals.zoomScript.IsActive(); });

		Globals.caminanteScript.sonadorNino.SetActive(true);
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
		Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds (0.5f);

		Globals.caminanteAnimator.Play ("Look/Down/Front");
		yield return new WaitForSeconds (0.5f);

		PersonajeScript npc = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
		Settings.characters["SonadorNino"].textId = "text:/DSONNMAR7";

		npc.Execute();

		yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

		Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

		yield return new WaitForSeconds(1f);

		Globals.caminanteScript.sonadorNino.SetActive(false);

		pause = false;
		Globals.punteroScript.SetPuntero("Puntero");
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}
}
