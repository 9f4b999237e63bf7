/*
 * Shows a scenery object only while one of its named periods is fully active, meaning
 * TimeScript.GetAlpha returns exactly 1 for it, and hides it otherwise. OnEnable applies the
 * current state at once by snapping the fade scripts, while Update checks every frame and plays
 * fades when the state changes. The fadeIn and fadeOut flags record which state was last applied,
 * so each change toggles visibility, collider, the character movement, the meditation ready flag,
 * the sound emitter and the extra objects only once.
 */
using System.Collections;
using UnityEngine;

public class ObjetoPeriodoScript : MonoBehaviour
{
    /// <summary>
    /// Period names are checked in order, and the first one at alpha 1 makes the object show; with
    /// an empty array the object always stays hidden.
    /// </summary>
    public string[] periodos;
    public GameObject[] extraObjects;
    public PersonajeMovimientoScript personajeMovimiento;
    public ObjetoMeditacionScript objetoMeditacionScript;
    public SoundEventEmitter sound;

    private tk2dSprite sprite;
    /// <summary>
    /// After OnEnable exactly one of these is true, and Update uses them to run each show or hide
    /// transition once rather than on every frame.
    /// </summary>
    private bool fadeIn;
    private bool fadeOut;

    void Awake(){
        sprite = GetComponent<tk2dSprite>();
    }

    void OnEnable() {
        foreach (string equipoHorario in periodos)
        {
            if (TimeScript.GetAlpha(equipoHorario) == 1)
            {
                fadeOut = false;
                fadeIn = true;
                GetComponent<FadeOutScript>().enabled = false;
                GetComponent<FadeInScript>().SetInmediate();
                // Objects without a Collider2D only get their visibility changed.
                if(GetComponent<Collider2D>() != null) {
                    GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
                } else {
                    GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
                }
                if(personajeMovimiento != null) {
                    personajeMovimiento.enabled = true;
                }
                if(objetoMeditacionScript != null) {
                    objetoMeditacionScript.ready = true;
                }
                if(sound != null) {
                    sound.enabled = true;
                }
                foreach (GameObject extraObject in extraObjects)
                {
                    extraObject.SetActive(true);
                }
                return;
            }
        }
        
        fadeOut = true;
        fadeIn = false;
        GetComponent<FadeInScript>().enabled = false;
        GetComponent<FadeOutScript>().SetInmediate();
        if(GetComponent<Collider2D>() != null) {
            GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(false);
        } else {
            GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
        }
        if(personajeMovimiento != null) {
            personajeMovimiento.Stop();
            personajeMovimiento.enabled = false;
        }
        if(objetoMeditacionScript != null) {
            objetoMeditacionScript.ready = false;
        }
        if(sound != null) {
            sound.enabled = false;
        }
        foreach (GameObject extraObject in extraObjects)
        {
            extraObject.SetActive(false);
        }
    }

    void Update() {
        // During a scenery transition, or while the object is busy with an action, nothing changes
        // and the flags keep their values, so a pending change is applied on a later frame.
        if(Globals.transicionEscenario || GetComponent<ObjetoEscenarioScript>().doing) {
            return;
        }
        foreach (string equipoHorario in periodos)
        {
            if (TimeScript.GetAlpha(equipoHorario) == 1)
            {
                if(!fadeIn) {
                    fadeIn = true;
                    fadeOut = false;
                    if(GetComponent<Collider2D>() != null) {
                        GetComponent<ObjetoEscenarioScript>().SetInteractiveAndVisibleOnScenery(true);
                    } else {
                        GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(true);
                    }
                    if(personajeMovimiento != null) {
                        personajeMovimiento.enabled = true;
                    }
                    // A fade-in starts only if the sprite is below the FadeInScript maximum alpha,
                    // so an object that is already fully shown is not faded again.
                    if(sprite.color.a < GetComponent<FadeInScript>().maxAlpha) {
                        GetComponent<FadeInScript>().enabled = true;
                    }
                    if(objetoMeditacionScript != null) {
                        objetoMeditacionScript.ready = true;
                    }
                    if (sound != null)
                    {
                        sound.enabled = true;
                    }
                    foreach (GameObject extraObject in extraObjects)
                    {
                        extraObject.SetActive(true);
                    }

                }
                return;
            }
        }

        if(!fadeOut) {
            fadeOut = true;
            fadeIn = false;
            // On hiding, the collider is switched off at once so the object cannot be clicked
            // while it fades, and when a fade runs the renderer is turned off later by Hide.
            if(GetComponent<Collider2D>() != null) {
                GetComponent<ObjetoEscenarioScript>().SetInteractiveOnScenery(false);
            }
            if(personajeMovimiento != null) {
                personajeMovimiento.Stop();
                personajeMovimiento.enabled = false;
            }
            if(sprite.color.a > 0f) {
                FadeOutScript fadeOutScript = GetComponent<FadeOutScript>();
                fadeOutScript.enabled = true;
                StartCoroutine(Hide(fadeOutScript.duration));
            }
            if(objetoMeditacionScript != null) {
                objetoMeditacionScript.ready = false;
            }
            if(sound != null) {
                sound.enabled = false;
            }
            foreach (GameObject extraObject in extraObjects)
            {
                extraObject.SetActive(false);
            }
        }
    }

    private IEnumerator Hide(float wait)
    {
        // With a 0.6 second fade, the renderer is disabled after 0.7 seconds.
        yield return new WaitForSeconds(wait + 0.1f);
        GetComponent<ObjetoEscenarioScript>().SetVisibleOnScenery(false);
    }
}
