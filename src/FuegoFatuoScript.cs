/*
 * Runs the will-o'-the-wisp's two scripted sequences, and both of them lock input and restore it
 * at the end. The first time the walker comes within one unit while the wisp's status is INICIO,
 * Update sets the status to INICIADO and TalkAtFirst shows a spirit character, runs its dialogue
 * and fades it out. Whenever the walker is in the astral plane inside resetCollider, ResetSub
 * moves the wisp onto the walker, fades the walker out, returns the wisp, places the walker at
 * posicionInicio and fades it back in. Update indexes sceneryObjects directly, so the entry that
 * RegisterStatus adds must exist before Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuegoFatuoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript fatuo;
    public Collider2D resetCollider;
    public Transform posicionInicio;
    private Vector3 auxPos;
    /// <summary>
    /// Length in seconds of each of the two position lerps in ResetSub.
    /// </summary>
    private float duration = 0.3f;

    public void RegisterStatus()
    {
        // The entry is added only when absent, so a saved status survives repeated Reset calls.
        if (!Settings.sceneryObjects.ContainsKey(fatuo.objectName))
            Settings.sceneryObjects.Add(fatuo.objectName, new ObjetoEstado("INICIO", true));
    }

    public void Reset()
    {
        RegisterStatus();
        fatuo.RegisterStatus();
    }

    void Update()
    {
        // Primer encuentro con el sonador
        if (!Globals.teletransporteEscenario && NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock
            && "INICIO".Equals(Settings.sceneryObjects[fatuo.objectName].Status)
            && Vector2.Distance((Vector2)Globals.caminante.transform.position, (Vector2)transform.position) < 1)
        {
            // The status changes to INICIADO before the coroutine starts, so the INICIO check
            // fails from the next frame on and the talk runs once.
            Settings.sceneryObjects[fatuo.objectName].SetStatus("INICIADO", true, true);
            StartCoroutine(TalkAtFirst());
        }

        // Reseteo al entrar en plano astral
        if (NavegacionScript.navigation && CaminanteObjetosScript.planoAstral && resetCollider.OverlapPoint(Globals.caminante.transform.position))
            StartCoroutine(ResetSub());
    }

    private IEnumerator TalkAtFirst()
    {
        // ready stays false for the whole sequence and is set back at its end.
        fatuo.objetoEscenarioScript.ready = false;
        
        Globals.abortAction = true;
        // As with the barrier, navigation and interaction are cleared one frame after abortAction
        // is raised.
        yield return new WaitForEndOfFrame();
        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Ocultar la barra superior
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        // The zoom starts only after the top bar has been hidden, and it is awaited before the
        // spirit appears.
        Globals.zoomScript.Zoom(1, 0.4f);

        yield return new WaitWhile(Globals.zoomScript.IsActive);

        Globals.caminanteScript.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;


        yield return new WaitForSeconds(0.5f);

        // Outside the astral plane the walker also turns to look down at the spirit.
        if (!CaminanteObjetosScript.planoAstral)
            Globals.caminanteAnimator.Play("Look/Down/Front");

        yield return new WaitForSeconds(0.5f);

        PersonajeScript sonadorScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        // The text id is written into the shared character entry before Execute; the coroutine
        // then waits until the dialogue interface is no longer active.
        Settings.characters["SonadorNino"].textId = "text:/DSONNQUE2";
        sonadorScript.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1);

        Globals.caminanteScript.sonadorNino.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
        fatuo.objetoEscenarioScript.ready = true;
    }

    private IEnumerator ResetSub()
    {
        fatuo.objetoEscenarioScript.ready = false;
        
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();
        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        Globals.caminanteAnimator.Play("Astral/Down");

        // auxPos keeps the wisp's starting point so the second lerp can bring it back there.
        auxPos = transform.position;
        float t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            // t / duration climbs from about 0 to at least 1. With duration 0.3 and 60 fps frames
            // of about 0.0167 s this takes about 18 frames, and Lerp clamps the final overshoot,
            // so the wisp ends exactly on the walker.
            transform.position = Vector3.Lerp(auxPos, Globals.caminante.transform.position, t / duration);
            yield return new WaitForEndOfFrame();
        }

        // Sorting order is raised to 1 while the wisp overlaps the walker and set back to 0 after
        // the fade.
        fatuo.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 1;
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminante.transform.position, 0.38f, true);
        // The walker fades only to 0.7; maxAlpha is set back to 1 once each fade's 0.6 seconds
        // have passed.
        Globals.caminanteSprite.GetComponent<FadeOutScript>().maxAlpha = 0.7f;
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.caminanteSprite.GetComponent<FadeOutScript>().maxAlpha = 1f;
        fatuo.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 0;

        t = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(Globals.caminante.transform.position, auxPos, t / duration);
            yield return new WaitForEndOfFrame();
        }
        // The walker is moved to posicionInicio only after the wisp has returned, while it is
        // still faded out.
        Globals.caminante.transform.position = posicionInicio.position;

        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminante.transform.position, 0.38f, true);
        Globals.caminanteSprite.GetComponent<FadeInScript>().maxAlpha = 0.7f;
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.caminanteSprite.GetComponent<FadeInScript>().maxAlpha = 1f;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
        fatuo.objetoEscenarioScript.ready = true;
    }
}
