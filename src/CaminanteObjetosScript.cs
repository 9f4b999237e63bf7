/*
 * Plays the walker's inventory-item uses as coroutines, and in Update undoes the astral or
 * invisible state and applies or removes the astral tint. Each coroutine clears the static ready
 * flag when it starts and sets it again at its end. Several of them also finish by restoring the
 * pointer, navigation and interactionLock. The lamp and cloak coroutines set the static
 * planoAstral and invisible flags. Update reads those flags: Escape or right-click starts the
 * matching reverse coroutine, and the scene tint follows planoAstral. The transistor swaps the
 * current scene with "Gnodromo/Exterior" and stores the origin in a scenery-object status string
 * so the next use can return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CaminanteObjetosScript : MonoBehaviour
{
	/// <summary>
	/// Gates the smoke bomb. Only while this is true does UsarBombaHumo play the escape, and a
	/// successful escape clears it again.
	/// </summary>
	public static bool peligro;
	/// <summary>
	/// UsarLamparaNocturna sets this and AbandonarPlanoAstral clears it, both while the black
	/// filter covers the screen. Update watches it to tint or untint the scene.
	/// </summary>
	public static bool planoAstral;
	/// <summary>
	/// UsarCapaEterea sets this and QuitarCapaEterea clears it. Update uses it to pick the reverse
	/// coroutine when planoAstral is false.
	/// </summary>
	public static bool invisible;
	/// <summary>
	/// Each coroutine below sets this false when it starts and true at its end, so it is false
	/// while an item use is in progress.
	/// </summary>
	public static bool ready;

	/// <summary>
	/// Text ids that UsarEscaramurjo assigns in turn on each use, starting from the first.
	/// </summary>
	private readonly string[] dialogoEscaramurjo = new string[]
	{
		"text:/DESCCARR3A",
		"text:/DESCCARR3B",
		"text:/DESCCARR3C"
	};

	/// <summary>
	/// Instance ids of the sprites that currently carry the astral tint. Checking them keeps the
	/// multiply from being applied twice, and only these sprites get divided back. Base sprites are
	/// keyed by their GameObject's id, scene objects by their ObjetoScript component's id.
	/// </summary>
	private readonly List<int> astralIds = new List<int>();

	[Header("Bomba de humo")]
	public GameObject bombaHumo;
	/// <summary>
	/// Destination the smoke bomb moves the walker to while the screen is black.
	/// </summary>
	[HideInInspector] public Vector3 puntoSeguro;

	[Header("Capa eterea")]
	public GameObject capaEterea;

	[Header("Escaramurjo")]
	public GameObject escaramurjo;
	/// <summary>
	/// Index into dialogoEscaramurjo that wraps after each use. With three entries it runs 0, 1, 2,
	/// 0 and so on.
	/// </summary>
	private int contDialogEscaramurjo;

	[Header("Lampara nocturna")]
	public GameObject haloAstral;
	public GameObject fondoAstral;
	public GameObject lamparaNocturna;

	[Header("Transistor optimizado")]
	public GameObject transistor;
	public GameObject tunelCuantico;
	public TunelCuanticoGnodromoScript tunelGnodromo;
	public Transform posicionGnodromo;

    /// <summary>
    /// Handles the exit input for the two toggle states, then keeps the astral tint in step with
    /// planoAstral for every scene that shares the current scene's astral area.
    /// </summary>
    private void Update()
    {
		if (NavegacionScript.navigation)
		{
			// This only acts while navigation is enabled. If both states were on, leaving the
			// astral plane takes priority over removing the cloak.
			if (InputManager.Escape() || InputManager.MouseRightClick())
			{
				if (planoAstral)
				{
					StartCoroutine(AbandonarPlanoAstral());
				}
				else if (invisible)
				{
					StartCoroutine(QuitarCapaEterea());
				}
			}
		}

		// The current-scene lookup is repeated for every entry. A null scenery skips all of them,
		// and only configs whose areaAstral equals the current one's are touched.
		foreach (ConfiguracionEscenario configEscenario in EscenariosScript.dictionary.Values)
		{
			if (Settings.scenery != null && configEscenario.areaAstral.Equals(EscenariosScript.dictionary[Settings.scenery].areaAstral))
			{
				// The per-config astralFX flag turns this into a one-time transition instead of a
				// tint every frame. A config is tinted once when planoAstral turns on and untinted
				// once when it turns off.
				if (planoAstral && !configEscenario.astralFX)
				{
					configEscenario.astralFX = true;
					haloAstral.SetActive(true);
					fondoAstral.SetActive(true);

					foreach (SpriteWrapper spriteWrapper in configEscenario.bases)
					{
						// Sprites with an IColorDinamico component are left unchanged in both
						// directions.
						if (!astralIds.Contains(spriteWrapper.gameObject.GetInstanceID()) && spriteWrapper.gameObject.GetComponent<IColorDinamico>() == null)
						{
							astralIds.Add(spriteWrapper.gameObject.GetInstanceID());
							// RGB is multiplied by colorAstral while alpha is kept. For example, r
							// 0.8 with colorAstral.r 0.5 becomes 0.4, and the later division
							// brings it back to 0.8.
							spriteWrapper.SetColor(new Color(spriteWrapper.GetColor().r * configEscenario.colorAstral.r, spriteWrapper.GetColor().g * configEscenario.colorAstral.g, spriteWrapper.GetColor().b * configEscenario.colorAstral.b, spriteWrapper.GetColor().a));
						}
					}
					foreach (ObjetoScript objetoScript in configEscenario.GetObjetosEscenario())
					{
						// A fresh wrapper is built around objetoEscenario on each pass. Objects
						// whose ObjetoEscenarioScript is marked objetoAstral keep their own color.
						SpriteWrapper objetoSprite = new SpriteWrapper(objetoScript.objetoEscenario);
						if (!astralIds.Contains(objetoScript.GetInstanceID()) && objetoSprite.gameObject.GetComponent<IColorDinamico>() == null && !objetoScript.objetoEscenario.GetComponent<ObjetoEscenarioScript>().objetoAstral)
						{
							astralIds.Add(objetoScript.GetInstanceID());
							objetoSprite.SetColor(new Color(objetoSprite.GetColor().r * configEscenario.colorAstral.r, objetoSprite.GetColor().g * configEscenario.colorAstral.g, objetoSprite.GetColor().b * configEscenario.colorAstral.b, objetoSprite.GetColor().a));
						}
					}
				}
				else if (!planoAstral && configEscenario.astralFX)
				{
					configEscenario.astralFX = false;
					haloAstral.SetActive(false);
					fondoAstral.SetActive(false);

					foreach (SpriteWrapper spriteWrapper in configEscenario.bases)
					{
						if (astralIds.Contains(spriteWrapper.gameObject.GetInstanceID()) && spriteWrapper.gameObject.GetComponent<IColorDinamico>() == null)
						{
							astralIds.Remove(spriteWrapper.gameObject.GetInstanceID());
							// Dividing by the same colorAstral channels undoes the multiply
							// applied when the tint went on.
							spriteWrapper.SetColor(new Color(spriteWrapper.GetColor().r / configEscenario.colorAstral.r, spriteWrapper.GetColor().g / configEscenario.colorAstral.g, spriteWrapper.GetColor().b / configEscenario.colorAstral.b, spriteWrapper.GetColor().a));
						}
					}
					foreach (ObjetoScript objetoScript in configEscenario.GetObjetosEscenario())
					{
						SpriteWrapper objetoSprite = new SpriteWrapper(objetoScript.objetoEscenario);
						if (astralIds.Contains(objetoScript.GetInstanceID()) && objetoSprite.gameObject.GetComponent<IColorDinamico>() == null && !objetoScript.objetoEscenario.GetComponent<ObjetoEscenarioScript>().objetoAstral)
						{
							astralIds.Remove(objetoScript.GetInstanceID());
							objetoSprite.SetColor(new Color(objetoSprite.GetColor().r / configEscenario.colorAstral.r, objetoSprite.GetColor().g / configEscenario.colorAstral.g, objetoSprite.GetColor().b / configEscenario.colorAstral.b, objetoSprite.GetColor().a));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// If peligro is false, the walker shakes their head and nothing is consumed. If it is true,
	/// the bomb rises and smokes, the walker vanishes and is moved to puntoSeguro under a black
	/// fade, then smoke again reveals them. The bomb is then removed from the inventory.
	/// </summary>
	public IEnumerator UsarBombaHumo()
	{
		ready = false;

		if (peligro)
		{
			// The achievement is only recorded in the three Fronda exterior scenes.
			switch (Settings.scenery)
			{
				case "Forestal/Fronda/Exterior1":
				case "Forestal/Fronda/Exterior2":
				case "Forestal/Fronda/Exterior3":
					Settings.SaveAchievement("LOGRO_ATAQUE_TORVO");
					break;
			}
			
			Globals.caminanteAnimator.Play("HandsUp");
			yield return new WaitForSeconds(1.5f);
			SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RecibirObjeto");

			// The bomb appears just left of the walker's feet. Its target is 0.3 units higher,
			// matching the +0.3 given to MovingScript below.
			Vector2 caminantePos = Globals.caminante.transform.position;
			Vector2 bombaHumoPosAbajoCentro = caminantePos + new Vector2(-0.01f, 0f);
			Vector2 bombaHumoPosArriba = caminantePos + new Vector2(-0.01f, 0.3f);

			bombaHumo.transform.position = bombaHumoPosAbajoCentro;
			bombaHumo.SetActive(true);

			yield return new WaitForSeconds(0.5f);
			
			MovingScript desplazamientoBomba = bombaHumo.GetComponent<MovingScript>();
			// MovingScript is fed local positions, while the wait below compares the world
			// position with bombaHumoPosArriba. The wait ends once the bomb is within 0.01 units
			// of that point.
			desplazamientoBomba.from = bombaHumo.transform.localPosition;
			desplazamientoBomba.to = desplazamientoBomba.from + new Vector2(0f, 0.3f);
			desplazamientoBomba.enabled = true;

			yield return new WaitWhile(() => (Vector2.Distance(bombaHumoPosArriba, bombaHumo.transform.position) > 0.01f));
			desplazamientoBomba.enabled = false;

			yield return new WaitForSeconds(0.6f);
			SoundManager.PlayOneShot("event:/FX/Objetos/BombaHumoUsar");
			bombaHumo.GetComponent<tk2dSpriteAnimator>().Play();

			yield return new WaitForSeconds(1.15f);
			// The walker is hidden at the height of the smoke animation, so they appear to vanish
			// into it.
			Globals.caminanteSprite.SetActive(false);

			yield return new WaitForSeconds(1.15f);
			// Rewinding to frame 0 before deactivating means the next Play starts the smoke from
			// its beginning.
			bombaHumo.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
			bombaHumo.SetActive(false);
			Globals.filtroNegro.SetActive(true);
			Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			bombaHumo.SetActive(true);
			// The relocation happens while the black filter is up. Resetting the clip rect's y
			// shows the walker's whole sprite again.
			Globals.caminante.transform.position = puntoSeguro;
			Globals.SetIdle();
			Rect caminanteClipRect = Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect;
			caminanteClipRect.y = 0f;
			Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect = caminanteClipRect;
			Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			Globals.filtroNegro.SetActive(false);
			
			SoundManager.PlayOneShot("event:/FX/Objetos/BombaHumoUsar");
			bombaHumo.GetComponent<tk2dSpriteAnimator>().Play();

			yield return new WaitForSeconds(1.15f);
			Globals.caminanteSprite.SetActive(true);

			yield return new WaitForSeconds(1.15f);
			bombaHumo.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
			bombaHumo.SetActive(false);
			// The item is consumed and peligro cleared only on this success path. Autosave is also
			// requested here.
			Settings.inventoryObjects.Remove("BombaHumo");
			peligro = false;
			Settings.autosave = true;
			Settings.SaveAchievement("LOGRO_BOMBA");
		}
		else
		{
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
		}
		
		// This cleanup runs after both branches and hands control back to the player.
		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		ready = true;
	}

	/// <summary>
	/// This is refused once game time passes finJuego converted to game seconds. Otherwise the lamp
	/// rises and plays, and the walker sinks into the ground. The screen then goes black,
	/// planoAstral turns on, and the walker fades back in as a translucent spirit.
	/// </summary>
	public IEnumerator UsarLamparaNocturna()
	{
		ready = false;

		if (Settings.seconds > TimeScript.HourToGameSeconds(TimeScript.finJuego))
		{
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
		}
		else
		{
			Globals.caminanteAnimator.Play("HandsUp");
			yield return new WaitForSeconds(1.5f);
			SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RecibirObjeto");

			Vector2 caminantePos = Globals.caminante.transform.position;
			Vector2 lamparaNocturnaPosAbajoCentro = caminantePos + new Vector2(-0.01f, 0.12f);
			Vector2 lamparaNocturnaPosArriba = caminantePos + new Vector2(-0.01f, 0.42f);

			lamparaNocturna.transform.position = lamparaNocturnaPosAbajoCentro;
			lamparaNocturna.SetActive(true);

			yield return new WaitForSeconds(0.5f);
			
			MovingScript desplazamientoBrillante = lamparaNocturna.GetComponent<MovingScript>();
			desplazamientoBrillante.from = lamparaNocturna.transform.localPosition;
			desplazamientoBrillante.to = desplazamientoBrillante.from + new Vector2(0f, 0.3f);
			desplazamientoBrillante.enabled = true;

			yield return new WaitWhile(() => (Vector2.Distance(lamparaNocturnaPosArriba, lamparaNocturna.transform.position) > 0.01f));
			desplazamientoBrillante.enabled = false;

			yield return new WaitForSeconds(0.6f);
			SoundManager.PlayOneShot("event:/FX/Objetos/LamparaNocturnaUsar");
			lamparaNocturna.GetComponent<tk2dSpriteAnimator>().Play();

			yield return new WaitForSeconds(1f);
			SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportGround");
			
			yield return new WaitForSeconds(0.17f);
			// The teleport animation starts at frame 2 rather than its first frame.
			Globals.caminanteAnimator.PlayFromFrame("TeleportGround", 2);
			
			yield return new WaitForSeconds(1f);
			// Resetting the clip rect's y shows the walker's whole sprite again.
			Rect caminanteClipRect = Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect;
			caminanteClipRect.y = 0f;
			Globals.caminanteSprite.GetComponent<tk2dClippedSprite>().ClipRect = caminanteClipRect;
			
			yield return new WaitForSeconds(2f);
			lamparaNocturna.GetComponent<FadeOutScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			lamparaNocturna.GetComponent<tk2dSpriteAnimator>().Stop();
			lamparaNocturna.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
			lamparaNocturna.SetActive(false);
			Globals.filtroNegro.SetActive(true);
			Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			// The flag flips while the screen is black, so the tint swap Update runs next frame
			// happens out of sight.
			planoAstral = true;
			SoundManager.ModeGhost(true);
			Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			Globals.filtroNegro.SetActive(false);
			// The sprite is first made fully transparent and then faded in with a 0.7 cap to look
			// ghostly. The cap goes back to 1 after the fade, so later fades with this component
			// reach full opacity.
			Globals.caminanteSprite.GetComponent<FadeOutScript>().SetInmediate();
			Globals.caminanteAnimator.Play("Astral/Down");

			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminante.transform.position);
			Globals.caminanteSprite.GetComponent<FadeInScript>().maxAlpha = 0.7f;
			Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;

			yield return new WaitForSeconds(0.6f);
			Globals.caminanteSprite.GetComponent<FadeInScript>().maxAlpha = 1f;
			Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_ESPECTRO", 78, 12);
		}

		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		ready = true;
	}

	/// <summary>
	/// Reverses UsarLamparaNocturna. Pass false for restoreInteraction to leave navigation and
	/// interactionLock disabled for the caller, which must then restore them itself.
	/// </summary>
	public IEnumerator AbandonarPlanoAstral(bool restoreInteraction = true)
	{
		ready = false;

		InterfacesCaminanteScript.interactionLock = true;
		NavegacionScript.navigation = false;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
		Globals.punteroScript.SetPuntero("Puntero-espera");
		Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_ESPECTRO");
		Globals.interfazIdentificacion.SetActive(false);

		SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminante.transform.position);
		// The fade-out cap of 0.7 matches the spirit's alpha. The cap is reset to 1 once the fade
		// has run.
		Globals.caminanteSprite.GetComponent<FadeOutScript>().maxAlpha = 0.7f;
		Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		Globals.caminanteSprite.GetComponent<FadeOutScript>().maxAlpha = 1f;
		Globals.filtroNegro.SetActive(true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		// The flag is cleared under the black filter, so Update's untint is hidden.
		planoAstral = false;
		SoundManager.ModeGhost(false);
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(false);
		// Playing, stopping and rewinding shows TeleportOff's first frame while the sprite fades
		// in. The full animation runs 0.6 s later.
		Globals.caminanteAnimator.Play("TeleportOff");
		Globals.caminanteAnimator.Stop();
		Globals.caminanteAnimator.SetFrame(0);
		Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn");
		Globals.caminanteAnimator.Play("TeleportOff");

		yield return new WaitForSeconds(1.5f);
		Settings.SaveAchievement("LOGRO_ESPECTRO");
		
		if (restoreInteraction)
		{
			Globals.punteroScript.SetPuntero("Puntero");
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
		}
		ready = true;
	}

	/// <summary>
	/// Uses the same time limit as the lamp. If within it, the walker faces up, the cloak animation
	/// plays, and the walker's sprite drops to half alpha as invisible turns on.
	/// </summary>
	public IEnumerator UsarCapaEterea()
	{
		ready = false;

		if (Settings.seconds > TimeScript.HourToGameSeconds(TimeScript.finJuego))
		{
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
		}
		else
		{
			Globals.SetIdleUp();
			yield return new WaitForSeconds(0.5f);
			SoundManager.PlayOneShot("event:/FX/Objetos/CapaEtereaUsar");
			capaEterea.SetActive(true);
			capaEterea.GetComponent<tk2dSpriteAnimator>().Play("icapa_usar");

			yield return new WaitForSeconds(0.5f);
			// The whole sprite tint is overwritten, not just its alpha. QuitarCapaEterea sets it
			// back to opaque white.
			Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0.5f);
			invisible = true;

			yield return new WaitForSeconds(0.8f);
			capaEterea.SetActive(false);
			Globals.SetIdle();
			Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_INVISIBLE", 100, 12);
		}

		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		ready = true;
	}

	/// <summary>
	/// Reverses UsarCapaEterea. With restoreInteraction false, the walker stays in the up-facing
	/// idle pose and input remains locked.
	/// </summary>
	public IEnumerator QuitarCapaEterea(bool restoreInteraction = true)
	{
		ready = false;

		InterfacesCaminanteScript.interactionLock = true;
		NavegacionScript.navigation = false;
		SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
		Globals.punteroScript.SetPuntero("Puntero-espera");
		Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_INVISIBLE");
		Globals.SetIdleUp();
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayOneShot("event:/FX/Objetos/CapaEtereaUsar");
		capaEterea.SetActive(true);
		capaEterea.GetComponent<tk2dSpriteAnimator>().Play("icapa_quitar");

		yield return new WaitForSeconds(0.6f);
		Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 1f);
		invisible = false;
		
		yield return new WaitForSeconds(0.7f);
		capaEterea.SetActive(false);
		Settings.SaveAchievement("LOGRO_INVISIBLE");
		
		if (restoreInteraction)
		{
			Globals.SetIdle();
			Globals.punteroScript.SetPuntero("Puntero");
			NavegacionScript.navigation = true;
			InterfacesCaminanteScript.interactionLock = false;
		}
		ready = true;
	}

	/// <summary>
	/// Each use shows the next text id from dialogoEscaramurjo.
	/// </summary>
	public IEnumerator UsarEscaramurjo()
	{
		ready = false;

		Globals.SetIdle();
		yield return new WaitForSeconds(0.3f);
		Globals.caminanteAnimator.Play("Giving");
		
		yield return new WaitForSeconds(0.8f);
		Globals.caminanteAnimator.Pause();
		escaramurjo.SetActive(true);

		yield return new WaitForSeconds(0.6f);
		// The character's text id is set before Execute, so this dialogue uses the id chosen here.
		// The index then advances for the next use.
		Settings.characters["Escaramurjo"].textId = dialogoEscaramurjo[contDialogEscaramurjo];
		contDialogEscaramurjo = (contDialogEscaramurjo + 1) % dialogoEscaramurjo.Length;
		escaramurjo.GetComponent<PersonajeScript>().Execute();

		// Waits until the dialogue interface is closed before fading the character out.
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		escaramurjo.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		escaramurjo.SetActive(false);
		Globals.caminanteAnimator.Resume();

		yield return new WaitForSeconds(0.5f);
		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		ready = true;
	}

	/// <summary>
	/// After the tunnel effect, this switches between the current scene and "Gnodromo/Exterior".
	/// Going out, it stores the origin scene and position. From Gnodromo, it restores them and
	/// starts the return sequence. This coroutine never re-enables navigation itself: the return
	/// path does so in RegresoTunelCuanticoSub, and the outgoing path hands control to
	/// tunelGnodromo.Llegada.
	/// </summary>
	public IEnumerator UsarTransistorOptimizado()
	{
		ready = false;

		Globals.SetIdle();
		yield return new WaitForSeconds(0.3f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
		Globals.caminanteAnimator.Play("Telekinesis/Front");

		yield return new WaitForSeconds(0.5f);
		transistor.GetComponent<tk2dSprite>().SetSprite("Transistor/24");
		transistor.SetActive(true);
		transistor.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayOneShot("event:/FX/Objetos/TransistorUsar");
		transistor.GetComponent<tk2dSpriteAnimator>().Play();

		yield return new WaitForSeconds(2.2f);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
		Globals.SetIdle();
		transistor.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		transistor.SetActive(false);
		tunelCuantico.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador");
		tunelCuantico.GetComponent<FadeInScript>().enabled = true;
		
		yield return new WaitForSeconds(1f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportOut");
		Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(1.5f);
		tunelCuantico.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(1.1f);
		tunelCuantico.SetActive(false);
		// Ambient and music stop here. On the return path, RegresoTunelCuanticoSub restarts them
		// from the new scene's config.
		Globals.environmentSoundManager.StopAllAmbientEvents();
		Globals.environmentSoundManager.StopAllMusicEvents();
		Globals.filtroNegro.SetActive(true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		// The current scene is reset before Settings.scenery changes, and the destination scene is
		// initialised after it.
		EscenariosScript.dictionary[Settings.scenery].Reset();

		if (Settings.scenery.Equals("Gnodromo/Exterior"))
		{
			// Reads back the "scene#x#y" string written by the else branch. For example,
			// "A#1.5#-2" gives scene "A" and position (1.5, -2). ToString and float.Parse both use
			// the current culture.
			string[] coordenadaInicial = Settings.sceneryObjects["TunelCuanticoRegistro"].Status.Split("#");
			Settings.scenery = coordenadaInicial[0];
			Globals.caminante.transform.position = new Vector3(float.Parse(coordenadaInicial[1]), float.Parse(coordenadaInicial[2]));
			EscenariosScript.dictionary[Settings.scenery].Init();
			RegresoTunelCuantico();
		}
		else
		{
			// Stores the origin so the next use from Gnodromo can return here.
			Settings.sceneryObjects["TunelCuanticoRegistro"].SetStatus(Settings.scenery + "#" + Globals.caminante.transform.position.x.ToString() + "#" + Globals.caminante.transform.position.y.ToString());
			Settings.scenery = "Gnodromo/Exterior";
			Globals.caminante.transform.position = Globals.Vector3To2D(posicionGnodromo.position);
			EscenariosScript.dictionary[Settings.scenery].Init();
			tunelGnodromo.Llegada();
		}
		// On the return path, ready is set as soon as RegresoTunelCuanticoSub starts, not when it
		// finishes.
		ready = true;
	}

	/// <summary>
	/// A public entry point that runs the return animation on this component.
	/// </summary>
	public void RegresoTunelCuantico()
	{
		StartCoroutine(RegresoTunelCuanticoSub());
	}

	/// <summary>
	/// Runs after the scene switch: it lifts the black filter, restarts the new scene's ambient
	/// sound and music, and shows the tunnel while the walker fades in. Only then does it re-enable
	/// interaction, navigation and autosave.
	/// </summary>
	private IEnumerator RegresoTunelCuanticoSub()
	{
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(false);
		Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
		Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);

		yield return new WaitForSeconds(1f);
		tunelCuantico.SetActive(true);
		SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador");
		tunelCuantico.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(1f);
		SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn");
		Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;

		yield return new WaitForSeconds(1.5f);
		tunelCuantico.GetComponent<FadeOutScript>().enabled = true;

		yield return new WaitForSeconds(1.1f);
		tunelCuantico.SetActive(false);
		Settings.autosave = true;
		// Clears the scene-teleport flag, but leaves the pointer sprite as it is.
		Globals.teletransporteEscenario = false;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

    /// <summary>
    /// Spawns the canteen prefab at the walker's position under the objects root and tags it with
    /// the current scene. Its scene-object script is marked busy and it opens its own interface.
    /// The coroutine waits for interactionLock to clear, then destroys the spawned instance.
    /// </summary>
    public IEnumerator UsarCantimploraJade()
    {
        ready = false;
        var caminantePosition = Globals.caminante.transform.position;
        var newTransform = Instantiate(ObjetosScript.dictionary["CantimploraJade"].prefab as Transform, caminantePosition, Quaternion.identity);
        newTransform.SetParent(Globals.objetos.transform);
        var objetoScript = newTransform.GetComponent<ObjetoScript>();
        objetoScript.escenario = Settings.scenery;
        // With ready false and doing true, the spawned object's script is flagged as busy for as
        // long as its interface is open.
        objetoScript.objetoEscenarioScript.ready = false;
        objetoScript.objetoEscenarioScript.doing = true;
        objetoScript.GetComponent<CantimploraJadeScript>().AbrirInterfaz();
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock);
        Destroy(newTransform.gameObject);
        ready = true;
    }
}
