/*
 * Lets the walker meditate before a pyramid to reveal its reflected version and pass through it.
 * The object is interactive only while Settings.scenery is "Desertica/Oasis/Exterior", checked
 * once in OnEnable and then on each change in Update. InteractSub cross-fades the Alzada sprites
 * to the Refleja ones and opens the reflected door. It then forces the walker upward with
 * transicionRiot in place of transicionOrd, and restores every sprite and transition.
 * GetEventosSonido reports the two configurable sound events.
 */
using System.Collections;
using UnityEngine;

public class PiramideReflejaScript : MonoBehaviour, IEventoSonido
{
    public ObjetoScript piramideRefleja;
    public GameObject spriteAlzada, spriteRefleja, puertaAlzada, puertaRefleja;
    public TransicionEscenario transicionOrd, transicionRiot;
    public string soundOpen, soundClose;
    /// <summary>
    /// Last interactivity applied. It lets Update call SetInteractiveOnScenery only when the
    /// scenery check changes, not on every frame.
    /// </summary>
    bool active;

    void OnEnable()
    {
        piramideRefleja.RegisterStatus();
        if (Settings.scenery.Equals("Desertica/Oasis/Exterior"))
        {
            active = true;
            piramideRefleja.objetoEscenarioScript.SetInteractiveOnScenery(true);
        }
        else
        {
            active = false;
            piramideRefleja.objetoEscenarioScript.SetInteractiveOnScenery(false);
        }
    }

    void Update()
    {
        if (!active && Settings.scenery.Equals("Desertica/Oasis/Exterior"))
        {
            active = true;
            piramideRefleja.objetoEscenarioScript.SetInteractiveOnScenery(true);
        }
        else if (active && !Settings.scenery.Equals("Desertica/Oasis/Exterior"))
        {
            active = false;
            piramideRefleja.objetoEscenarioScript.SetInteractiveOnScenery(false);
        }
    }

    public void Interact()
    {
        StartCoroutine(InteractSub());
    }

    IEnumerator InteractSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse", true);
        Globals.caminanteAnimator.Play("SitMeditation");
        yield return new WaitForSeconds(1.6f);

        // The meditation loop starts as the raised door closes and is faded out only after the
        // zoom back.
        SoundManager.StartEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound, SoundManager.SoundEvent.MODE.IMMEDIATE);
        SoundManager.PlayOneShot(soundClose, true);
        puertaAlzada.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaCerrar");
        yield return new WaitForSeconds(2);

        Globals.zoomScript.Zoom(0.5f, 0.4f);
        // IsActive is passed as a method group, so the coroutine waits until the zoom reports it
        // has finished.
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // The reflected sprites are first set fully faded out so their fade-in starts from
        // invisible.
        spriteRefleja.GetComponent<FadeOutScript>().SetInmediate();
        spriteRefleja.GetComponent<MeshRenderer>().enabled = true;
        spriteRefleja.GetComponent<FadeInScript>().enabled = true;

        puertaRefleja.GetComponent<FadeOutScript>().SetInmediate();
        puertaRefleja.GetComponent<tk2dSpriteAnimator>().Play("PuertaReflejaCerrada");
        puertaRefleja.GetComponent<MeshRenderer>().enabled = true;
        puertaRefleja.GetComponent<FadeInScript>().enabled = true;

        // The raised sprites get a 2 s fade. The 2.5 s wait lets it finish before the duration is
        // set back to 0.5.
        spriteAlzada.GetComponent<FadeOutScript>().duration = 2;
        spriteAlzada.GetComponent<FadeOutScript>().enabled = true;
        puertaAlzada.GetComponent<FadeOutScript>().duration = 2;
        puertaAlzada.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(2.5f);

        spriteAlzada.GetComponent<FadeOutScript>().duration = 0.5f;
        puertaAlzada.GetComponent<FadeOutScript>().duration = 0.5f;
        puertaAlzada.GetComponent<MeshRenderer>().enabled = false;

        Globals.zoomScript.Zoom(1f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        SoundManager.StopEvent(Globals.caminante.GetComponent<InterfacesCaminanteScript>().meditationSound, SoundManager.SoundEvent.MODE.FADE);

        Globals.caminanteAnimator.Play("UpFromMeditation");
        yield return new WaitForSeconds(0.8f);

        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse", true);
        yield return new WaitForSeconds(0.8f);

        Globals.SetIdleUp();
        SoundManager.PlayOneShot(soundOpen, true);
        puertaRefleja.GetComponent<tk2dSpriteAnimator>().Play("PuertaReflejaAbrir");
        yield return new WaitForSeconds(2);

        // For 1.5 s the Riot transition replaces the ordinary one while navigation is forced
        // upward. The walker leaves through the opened reflected door, and both transitions are
        // swapped back afterwards.
        transicionOrd.enabled = false;
        transicionRiot.enabled = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceUp = true;
        yield return new WaitForSeconds(1.5f);

        NavegacionScript.forceUp = false;
        NavegacionScript.forcedNavigation = false;
        transicionOrd.enabled = true;
        transicionRiot.enabled = false;

        // Hides the reflected set and fades the raised set back in, so the scene returns to its
        // normal look.
        spriteRefleja.GetComponent<MeshRenderer>().enabled = false;
        puertaRefleja.GetComponent<MeshRenderer>().enabled = false;
        puertaAlzada.GetComponent<MeshRenderer>().enabled = true;
        spriteAlzada.GetComponent<FadeInScript>().enabled = true;
        puertaAlzada.GetComponent<FadeInScript>().enabled = true;

        piramideRefleja.objetoEscenarioScript.doing = false;
        piramideRefleja.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public string[] GetEventosSonido()
    {
        // Returns both configured event paths for whatever collects IEventoSonido sounds.
        return new string[] { soundOpen, soundClose };
    }
}
