/*
 * Controls a seated character who disappears while the "GameDusk" alpha is exactly 1, reappears
 * otherwise, and cycles through dialogue when spoken to. Update polls every frame and starts a
 * teleport coroutine whenever the interactive flag disagrees with the dusk alpha. It does this
 * during free play and also during a memento or fast-forward while interaction is locked. Talk
 * moves a saved status from DIALOGO1 to DIALOGO2 to DIALOGO3 and then rotates through three lines;
 * TalkSub plays the conversation and releases player control. Awake must run first, because Talk
 * and TalkSub use the components it caches.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuhoneroCarromatoScript : MonoBehaviour, IObjetoDinamico
{
	public tk2dSpriteAnimator animLlama;

	/// <summary>
	/// Lines repeated in order once the status has reached DIALOGO3.
	/// </summary>
	private readonly string[] dialogo3 = new string[] { "text:/DBUHCARR8A", "text:/DBUHCARR8B", "text:/DBUHCARR8C" };

	/// <summary>
	/// Index into dialogo3, held only in this component rather than in the saved status, so it
	/// starts at 0 whenever the component is created.
	/// </summary>
	private int contDialog;
	private ObjetoScript buhonero;
	private tk2dSpriteAnimator anim;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("BuhoneroCarromato"))
		{
			Settings.sceneryObjects.Add("BuhoneroCarromato", new ObjetoEstado("DIALOGO1", false));
		}
	}

	public void Reset()
	{
		RegisterStatus();
	}

	private void Awake()
	{
		buhonero = GetComponent<ObjetoScript>();
		anim = buhonero.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
	}

	private void Update()
	{
		if (!InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation)
		{
			// Interactive is switched at once at the start of each teleport, so its check is false
			// on the next frame and the coroutine starts only once per change.
			if (buhonero.IsInteractiveAndVisibleOnScenery() && TimeScript.GetAlpha("GameDusk") == 1f)
			{
				StartCoroutine(TeleportOut());
			}
			else if (!buhonero.IsInteractiveOnScenery() && TimeScript.GetAlpha("GameDusk") != 1f)
			{
				StartCoroutine(TeleportIn());
			}
		}
		else if ((TimeScript.doingMemento || TimeScript.doingFastForward) && buhonero.IsInteractiveAndVisibleOnScenery() && TimeScript.GetAlpha("GameDusk") == 1f)
		{
			StartCoroutine(TeleportOut());
		}
		else if ((TimeScript.doingMemento || TimeScript.doingFastForward) && !buhonero.IsInteractiveOnScenery() && TimeScript.GetAlpha("GameDusk") != 1f)
		{
			StartCoroutine(TeleportIn());
		}
	}

	private IEnumerator TeleportOut()
	{
		buhonero.SetInteractiveOnScenery(false);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica", true);
		animLlama.Play("Teleport");
		// The sprite stays visible for 0.5 s after it stops being interactive, so it vanishes
		// partway through the flame animation.
		yield return new WaitForSeconds(0.5f);
		buhonero.SetVisibleOnScenery(false);
	}

	private IEnumerator TeleportIn()
	{
		buhonero.SetInteractiveOnScenery(true);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/LlamaMagica", true);
		animLlama.Play("Teleport");
		// Interactivity returns at once but the sprite only appears after 0.5 s, in step with the
		// flame animation.
		yield return new WaitForSeconds(0.5f);
		buhonero.SetVisibleOnScenery(true);
	}

	public void Talk()
	{
		// The first two conversations each advance the status one step before choosing their text;
		// DIALOGO3 is final and only rotates lines.
		if (Settings.sceneryObjects["BuhoneroCarromato"].Status.Equals("DIALOGO1"))
		{
			Settings.sceneryObjects["BuhoneroCarromato"].SetStatus("DIALOGO2", true, true);
			Settings.characters["BuhoneroCarromato"].textId = "text:/DBUHCARR2";
		}
		else if (Settings.sceneryObjects["BuhoneroCarromato"].Status.Equals("DIALOGO2"))
		{
			Settings.sceneryObjects["BuhoneroCarromato"].SetStatus("DIALOGO3", true, true);
			Settings.characters["BuhoneroCarromato"].textId = "text:/DBUHCARR3";
		}
		else if (Settings.sceneryObjects["BuhoneroCarromato"].Status.Equals("DIALOGO3"))
		{
			Settings.characters["BuhoneroCarromato"].textId = dialogo3[contDialog];
			// Example: contDialog 2 selects the third text, then (2 + 1) % 3 = 0 wraps back to the
			// first.
			contDialog = (contDialog + 1) % dialogo3.Length;
		}
		StartCoroutine(TalkSub());
	}

	private IEnumerator TalkSub()
	{
		Globals.SetIdleAuto(buhonero.objetoEscenario.transform);
		yield return new WaitForSeconds(0.3f);
		anim.Play("BuhoneroSentadoHablar");
		buhonero.GetComponent<PersonajeScript>().Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		anim.Play("BuhoneroSentadoQuieto");
		// Control goes back to the player only after the dialogue interface has closed.
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		buhonero.objetoEscenarioScript.doing = false;
		buhonero.objetoEscenarioScript.ready = true;
	}
}
