/*
 * Shows or hides a scenery object according to the time-of-day alpha from TimeScript, reading
 * 'Day' for light objects and 'DayObject' otherwise, where an alpha of exactly 1 means hidden.
 * OnEnable snaps straight to the matching state, while Update fades toward it once per change,
 * guarded by the fadeIn and fadeOut flags. Each switch toggles, together, the object's
 * interactivity or visibility, the optional character movement script, the meditation marker's
 * ready flag and the sound emitter.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Alters scenery objects states depending on the time of day. This script is core-coupled.
/// </summary>
public class ObjetoNoche : MonoBehaviour
{
	public PersonajeMovimientoScript personajeMovimiento;
    public ObjetoMeditacionScript objetoMeditacionScript;
    public SoundEventEmitter sound;
    /// <summary>
    /// Picks the 'Day' alpha instead of 'DayObject' when deciding visibility.
    /// </summary>
    public bool lightObject;
    private tk2dSprite sprite;
    private bool fadeIn;
    private bool fadeOut;

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
    }

	private void OnEnable()
	{
        // An alpha of exactly 1 hides the object at once; any other value shows it at once, with
        // no fade either way.
        if ((lightObject ? TimeScript.GetAlpha("Day") : TimeScript.GetAlpha("DayObject")) == 1f)
        {
			fadeOut = true;
			fadeIn = false;
            GetComponent<FadeInScript>().enabled = false;
            GetComponent<FadeOutScript>().SetInmediate();
            // Objects with a collider are toggled interactive and visible together; ones without
            // only change visibility.
            if (GetComponent<Collider2D>() != null)
            {
                GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(false);
            }
            else
            {
                GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
            }
            if (personajeMovimiento != null)
            {
                personajeMovimiento.Stop();
                personajeMovimiento.enabled = false;
            }
            if (objetoMeditacionScript != null)
            {
                objetoMeditacionScript.ready = false;
            }
            if (sound != null)
            {
                sound.enabled = false;
            }
        }
		else
		{
            fadeOut = false;
            fadeIn = true;
            GetComponent<FadeOutScript>().enabled = false;
            GetComponent<FadeInScript>().SetInmediate();
            if (GetComponent<Collider2D>() != null)
            {
                GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
            }
            else
            {
                GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
            }
            if (personajeMovimiento != null)
            {
                personajeMovimiento.enabled = true;
            }
            if (objetoMeditacionScript != null)
            {
                objetoMeditacionScript.ready = true;
            }
            if (sound != null)
            {
                sound.enabled = true;
            }
        }
    }

    /// <summary>
    /// Unity method called every frame. Checks whether or not the object should partially or totally disappear/appear due to a new timezone.
    /// </summary>
	private void Update()
    {
        // Nothing changes during a scenery transition or while the object is busy with an action.
        if (Globals.transicionEscenario || GetComponent<ObjetoEscenarioScript>().doing)
        {
            return;
        }
        // Any alpha other than 1 counts as shown; fadeIn makes this branch act once per change
        // rather than every frame.
        if ((lightObject ? TimeScript.GetAlpha("Day") : TimeScript.GetAlpha("DayObject")) != 1f)
        {
            if (!fadeIn)
            {
                fadeIn = true;
                fadeOut = false;
                if (GetComponent<Collider2D>() != null)
                {
                    GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
                }
                else
                {
                    GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
                }
                if (personajeMovimiento != null)
                {
                    personajeMovimiento.enabled = true;
                }
                // The fade-in starts only if the sprite is below the fade's maximum alpha.
                if (sprite.color.a < GetComponent<FadeInScript>().maxAlpha)
                {
                    GetComponent<FadeInScript>().enabled = true;
                }
                if (objetoMeditacionScript != null)
                {
                    objetoMeditacionScript.ready = true;
                }
                if (sound != null)
                {
                    sound.enabled = true;
                }
            }
        }
        else if (!fadeOut)
        {
            fadeOut = true;
            fadeIn = false;
            // When hiding, only interactivity is cut at once; visibility waits for the fade to
            // finish in Hide.
            if (GetComponent<Collider2D>() != null)
            {
                GetComponent<ObjetoEscenarioScript>().SetInteractiveOnScenery(false);
            }
            if (personajeMovimiento != null)
            {
                personajeMovimiento.Stop();
                personajeMovimiento.enabled = false;
            }
            // A sprite already at alpha 0 starts no fade and no Hide.
            if (sprite.color.a > 0f)
            {
                FadeOutScript f = GetComponent<FadeOutScript>();
                f.enabled = true;
                StartCoroutine(Hide(f.duration));
            }
            if (objetoMeditacionScript != null)
            {
                objetoMeditacionScript.ready = false;
            }
            if (sound != null)
            {
                sound.enabled = false;
            }
        }
    }

    private IEnumerator Hide(float wait)
    {
        // Waits the fade's duration plus 0.1 seconds, so the object is marked invisible only after
        // it has faded out.
        yield return new WaitForSeconds(wait + 0.1f);
        GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
        yield break;
    }
}
