/*
 * Plays the emblem sequence at the tribunal statues as a timed coroutine: the walker's telekinesis
 * animation and sound, the emblem fading in and animating, then a bell sound. It then sets the
 * PuertaTribunal status, makes both statues accept nothing, and walks the walker to
 * posicionPuerta. Interaction and navigation are released only after that walk ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EstatuaTribunalScript : MonoBehaviour
{

    public ObjetoEscenarioScript estatua;
    public ObjetoEscenarioScript estatua2;
    public GameObject emblema;
    public Transform posicionPuerta;

    public void UsarEmblema()
    {
        StartCoroutine(UsarEmblemaSub());
    }

    IEnumerator UsarEmblemaSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");

        yield return new WaitForSeconds(0.5f);
        emblema.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        emblema.GetComponent<tk2dSpriteAnimator>().Play();
        SoundManager.PlayOneShot("event:/FX/Objetos/EmblemaMinisteriosUsar", true);

        yield return new WaitForSeconds(4.7f);
        emblema.GetComponent<FadeOutScript>().SetInmediate();
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/Campanadas_Final", true);

        // PRUEBAS_INICIO is one of the two statuses that make BloqueoSalidaTribunal hide its
        // blocker outside GameNight.
        Settings.sceneryObjects["PuertaTribunal"].SetStatus("PRUEBAS_INICIO", true, true);
        estatua.SetUsableWithObject(null);
        estatua2.SetUsableWithObject(null);

        NavegacionScript.objectPos = posicionPuerta.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // Suspends until NavegacionScript.autoNavigation is false again; if it never turns false,
        // the flags below are never released.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation == true);

        // Only estatua's doing and ready flags are reset here, not those of estatua2.
        estatua.doing = false;
        estatua.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
