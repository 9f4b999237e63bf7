/*
 * Shows or hides a scenery object depending on whether TimeScript reports the "DayObject" alpha as
 * exactly 1. It switches the object's interaction, an optional mover, meditation readiness and an
 * optional sound emitter to match. OnEnable snaps straight to the current state, while Update
 * fades on each change. The fadeIn and fadeOut flags record which state was last applied, so
 * Update acts once per transition rather than every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjetoDia : MonoBehaviour
{
    public PersonajeMovimientoScript personajeMovimiento;
    public ObjetoMeditacionScript objetoMeditacionScript;
    public SoundEventEmitter sound;

    private tk2dSprite sprite;
    private bool fadeIn;
    private bool fadeOut;

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    void OnEnable()
    {
        if (TimeScript.GetAlpha("DayObject") != 1)
        {
            fadeOut = true;
            fadeIn = false;
            GetComponent<FadeInScript>().enabled = false;
            GetComponent<FadeOutScript>().SetInmediate();
            // Objects without a Collider2D only have their visibility changed; with a collider,
            // interaction is switched as well.
            if (GetComponent<Collider2D>() != null)
                GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(false);
            else
                GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
            if (personajeMovimiento != null)
            {
                personajeMovimiento.Stop();
                personajeMovimiento.enabled = false;
            }
            if (objetoMeditacionScript != null)
                objetoMeditacionScript.ready = false; 
            if (sound != null)
                sound.enabled = false;
        }
        else
        {
            fadeOut = false;
            fadeIn = true;
            GetComponent<FadeOutScript>().enabled = false;
            GetComponent<FadeInScript>().SetInmediate();
            if (GetComponent<Collider2D>() != null)
                GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
            else
                GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
            if (personajeMovimiento != null)
                personajeMovimiento.enabled = true;
            if (objetoMeditacionScript != null)
                objetoMeditacionScript.ready = true;
            if (sound != null)
                sound.enabled = true;
        }
    }

	void Update ()
    {
        // While a scenery transition runs or the object is busy, nothing changes and the flags
        // stay as they are, so a pending change is applied on the first free frame.
        if (Globals.transicionEscenario || GetComponent<ObjetoEscenarioScript>().doing)
            return;

        if (TimeScript.GetAlpha("DayObject") == 1)
        {
            if (!fadeIn)
            {
                fadeIn = true;
                fadeOut = false;
                if (GetComponent<Collider2D>() != null)
                    GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
                else
                    GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
                if (personajeMovimiento != null)
                    personajeMovimiento.enabled = true;
                // The fade-in starts only when the sprite is below the fade's maxAlpha, so an
                // already visible object is not faded again.
                if (sprite.color.a < GetComponent<FadeInScript>().maxAlpha)
                    GetComponent<FadeInScript>().enabled = true;
                if (objetoMeditacionScript != null)
                    objetoMeditacionScript.ready = true;
                if (sound != null)
                    sound.enabled = true;
            }
        }
        else
        {
            if (!fadeOut)
            {
                fadeOut = true;
                fadeIn = false;
                // Interaction is removed at once, but visibility is switched off only by Hide
                // after the fade has played; if alpha is already 0, neither the fade nor Hide is
                // started.
                if (GetComponent<Collider2D>() != null)
                    GetComponent<ObjetoEscenarioScript>().SetInteractiveOnScenery(false);
                if (personajeMovimiento != null)
                {
                    personajeMovimiento.Stop();
                    personajeMovimiento.enabled = false;
                }
                if (sprite.color.a > 0)
                {
                    FadeOutScript fadeOutScript = GetComponent<FadeOutScript>();
                    fadeOutScript.enabled = true;
                    StartCoroutine(Hide(fadeOutScript.duration));
                }
                if (objetoMeditacionScript != null)
                    objetoMeditacionScript.ready = false;
                if (sound != null)
                    sound.enabled = false;
            }
        }
	}

    IEnumerator Hide(float wait)
    {
        // Waits for the fade-out's duration plus 0.1 s, so a 0.5 s fade hides the object after 0.6
        // s.
        yield return new WaitForSeconds(wait + 0.1f);
        GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
    }
}
