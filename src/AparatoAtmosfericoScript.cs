/*
 * Runs a scenery device whose stored status is either empty (off) or "COMBINADO_CON_IABANICO"
 * (on). A fan interaction coroutine switches that status. Each frame, Update reacts to the status
 * by starting or stopping clouds and rain, and by showing or fading a rainbow during the game day.
 * Reset registers the device and rainbow entries in Settings.sceneryObjects and rebuilds the
 * visuals from the stored status, so it must run before Update or OnEnable read those entries. The
 * raining and rainbow fields record what has already been started, so each transition fires once
 * rather than every frame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class AparatoAtmosfericoScript : SoundEvent3D, IObjetoDinamico
{
    public ObjetoScript aparato;
    public GameObject rayos;
    public GameObject abanicoI;
    public GameObject abanicoD;
    public GameObject arcoiris;
    public ObjetoScript arcoirisScript;
    /// <summary>
    /// Scenery names in which the device and its rays are visible and interactive; the rainbow also
    /// only appears while the current scenery is listed here.
    /// </summary>
    public string[] escenarios;

    /// <summary>
    /// Adds an entry for the device and one for the rainbow only when missing, so repeated calls
    /// keep any saved status; a null status is stored as an empty string.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(aparato.objectName))
        {
            Settings.sceneryObjects.Add(aparato.objectName, new ObjetoEstado(aparato.status != null ? aparato.status : "", aparato.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(arcoirisScript.objectName))
        {
            Settings.sceneryObjects.Add(arcoirisScript.objectName, new ObjetoEstado(arcoirisScript.status != null ? arcoirisScript.status : "", arcoirisScript.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        aparato.RegisterStatus();

        // Fades out the fan and ray sounds before picking the visual state; the on branch below
        // restores the animation and rays object but does not restart those sounds.
        StopEvents();

        // Any status other than "COMBINADO_CON_IABANICO", including the empty string, falls to the
        // off branch.
        switch (Settings.sceneryObjects[aparato.objectName].Status)
        {
            case "COMBINADO_CON_IABANICO":
                aparato.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("AparatoOn");
                rayos.SetActive(true);
                break;
            default:
                aparato.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("AparatoOff");
                rayos.SetActive(false);
                break;
        }
    }

    private void Awake()
    {
        // Both events use the current scenery's ambient sound group and are placed at the device
        // position with the inherited soundOffsetY; StopEvents null-checks them in case they do
        // not exist yet.
        sonidoVentilador = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Objetos/AparatoAtmosferico/Ventilador_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        SoundManager.Set3DAttributes(sonidoVentilador, aparato.transform.position, soundOffsetY);
        sonidoRayos = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Objetos/AparatoAtmosferico/Rayo_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        SoundManager.Set3DAttributes(sonidoRayos, aparato.transform.position, soundOffsetY);
    }

    private void Update()
    {
        //Casos
        if(escenarios.Contains(Settings.scenery))
        {
            // The device and its rays' renderer follow the scenery list every frame, independent
            // of the on/off status.
            aparato.SetInteractiveAndVisibleOnScenery(true);
            rayos.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            aparato.SetInteractiveAndVisibleOnScenery(false);
            rayos.GetComponent<MeshRenderer>().enabled = false;
        }

        // Rain starts only on the transition from not raining to on, and stops only when the
        // status is exactly empty. Example: the status becomes "COMBINADO_CON_IABANICO", so on the
        // next frame raining is set true and RainOn runs once; later frames skip both branches.
        if (!raining && Settings.sceneryObjects[aparato.objectName].Status.Equals("COMBINADO_CON_IABANICO"))
        {
            raining = true;
            StartCoroutine(RainOn());
        }
        else if (raining && Settings.sceneryObjects[aparato.objectName].Status.Equals(""))
        {
            raining = false;
            StartCoroutine(RainOff());
        }

        // The rainbow shows when it is raining, the period is "GameDay", the scenery is listed and
        // the rainbow entry is not "COMBINADO_CON_IARCOIRIS"; otherwise an already shown rainbow
        // fades out. Example: rain stops while the rainbow is up, so raining is false, rainbow is
        // true and the else branch fades it once.
        if(raining || rainbow)
        {
            if(raining && TimeScript.GetCurrentGamePeriod().Equals("GameDay") && escenarios.Contains(Settings.scenery) && !Settings.sceneryObjects[arcoirisScript.objectName].Status.Equals("COMBINADO_CON_IARCOIRIS"))
            {
                if(!rainbow)
                {
                    rainbow = true;
                    arcoiris.GetComponent<FadeInScript>().enabled = true;
                    arcoirisScript.SetInteractiveAndVisibleOnScenery(true);
                }
            }
            else
            {
                if(rainbow)
                {
                    rainbow = false;
                    arcoiris.GetComponent<FadeOutScript>().enabled = true;
                    arcoirisScript.SetInteractiveAndVisibleOnScenery(false);
                }
            }
        }
    }

    private void OnEnable()
    {
        // Resumes both device sounds with a fade when the object is re-enabled while the device is
        // on.
        if(Settings.sceneryObjects[aparato.objectName].Status.Equals("COMBINADO_CON_IABANICO"))
        {
            SoundManager.StartEvent(sonidoVentilador, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.StartEvent(sonidoRayos, SoundManager.SoundEvent.MODE.FADE);
        }
    }

    private void OnDisable()
    {
        // Clears the weather directly instead of through the RainOff coroutine. Resetting raining
        // lets Update start the rain again after re-enabling if the status is still on.
        if(raining)
        {
            StopEvents();
            raining = false;
            WeatherScript.Rain(false);
            WeatherScript.Cloudy(false);
        }
    }

    public void UsarAbanico()
    {
        StartCoroutine(UsarAbanicoSub());
    }

    /// <summary>
    /// The walker idles facing the device, then plays the telekinesis sound and animation. The
    /// branch follows the stored status: on turns off, anything else turns on. The status is
    /// written late in each branch, so Update's rain reaction happens only then. Both branches end
    /// by releasing the object and the interaction locks.
    /// </summary>
    public IEnumerator UsarAbanicoSub()
    {
        Globals.SetIdleAuto(aparato.objetoEscenario.transform);
        yield return new WaitForSeconds(.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        // A walker higher on screen than the device plays the front animation; otherwise it plays
        // the back one.
        if(Globals.caminante.transform.position.y > aparato.objetoEscenario.transform.position.y)
        {
            Globals.caminanteAnimator.Play("Telekinesis/Front");
        }
        else
        {
            Globals.caminanteAnimator.Play("Telekinesis/Back");
        }
        yield return new WaitForSeconds(.5f);

        if(Settings.sceneryObjects[aparato.objectName].Status.Equals("COMBINADO_CON_IABANICO"))
        {
            //COMBINADO YA: Apagar
            abanicoD.SetActive(true);
            abanicoD.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("Iabanico_usar", 0);
            SoundManager.PlayOneShot("event:/FX/Objetos/AbanicoAtmosfericoUsar", true);

            yield return new WaitForSeconds(3.25f);

            StopEvents();
            aparato.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("AparatoOff");
            rayos.SetActive(false);
            SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

            yield return new WaitForSeconds(.6f);

            Globals.SetIdle();

            yield return new WaitForSeconds(.9f);

            abanicoD.SetActive(false);
            Settings.sceneryObjects[aparato.objectName].SetStatus("", true, true);

            yield return new WaitForSeconds(2f);
        }
        else
        {
            //Encender
            abanicoI.SetActive(true);
            abanicoI.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("Iabanico_usar", 0);
            SoundManager.PlayOneShot("event:/FX/Objetos/AbanicoAtmosfericoUsar", true);

            yield return new WaitForSeconds(3.25f);

            // Turning on uses the left-hand fan object: the fan sound and on-animation start after
            // 3.25 s, and the ray sound and rays object after a further 1.5 s.
            SoundManager.StartEvent(sonidoVentilador, SoundManager.SoundEvent.MODE.FADE);
            aparato.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("AparatoOn");
            SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

            yield return new WaitForSeconds(.6f);

            Globals.SetIdleAuto(aparato.objetoEscenario.transform);

            yield return new WaitForSeconds(.9f);

            SoundManager.StartEvent(sonidoRayos, SoundManager.SoundEvent.MODE.FADE);
            rayos.SetActive(true);
            abanicoI.SetActive(false);

            // Zooms to 0.7, then raises the camera by 2, waiting for each to finish. The status is
            // set while the camera is raised, so Update starts clouds and rain then; 3 s later the
            // camera returns to a 0.25 offset and zoom 1.
            Globals.zoomScript.Zoom(.7f, .4f);
            yield return new WaitWhile(Globals.zoomScript.IsActive);
            Globals.moveCamScript.Move(new Vector3(0, 2), 1);
            yield return new WaitWhile(Globals.moveCamScript.IsActive);

            Settings.sceneryObjects[aparato.objectName].SetStatus("COMBINADO_CON_IABANICO", true, true);

            yield return new WaitForSeconds(3);

            Globals.moveCamScript.Move(new Vector3(0, .25f), 1);
            yield return new WaitWhile(Globals.moveCamScript.IsActive);
            Globals.zoomScript.Zoom(1, .4f);
            yield return new WaitWhile(Globals.zoomScript.IsActive);
        }

        // Reached by both branches: marks the scenery object as not busy and ready, and hands
        // control back to the player.
        aparato.objetoEscenarioScript.doing = false;
        aparato.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    /// Clouds first and rain 2 s later; RainOff reverses the order, with a 1 s gap.
    /// </summary>
    private IEnumerator RainOn()
    {
        WeatherScript.Cloudy(true);
        yield return new WaitForSeconds(2f);
        WeatherScript.Rain(true);
        yield return new WaitForSeconds(1f);
    }

    private IEnumerator RainOff()
    {
        WeatherScript.Rain(false);
        yield return new WaitForSeconds(1f);
        WeatherScript.Cloudy(false);
        yield return new WaitForSeconds(1f);
    }

    #region Sound
    private SoundManager.SoundEvent sonidoVentilador;
    private SoundManager.SoundEvent sonidoRayos;

    private bool raining;
    private bool rainbow;

    /// <summary>
    /// Fades out whichever of the two device sounds has been created.
    /// </summary>
    private void StopEvents()
    {
        if (sonidoVentilador != null)
        {
            SoundManager.StopEvent(sonidoVentilador, SoundManager.SoundEvent.MODE.FADE);
        }

        if (sonidoRayos != null)
        {
            SoundManager.StopEvent(sonidoRayos, SoundManager.SoundEvent.MODE.FADE);
        }
    }

    /// <summary>
    /// Lists the same two event paths that Awake creates.
    /// </summary>
    public override string[] GetEventosSonido()
    {
        return new string[] { "event:/FX/Objetos/AparatoAtmosferico/Ventilador_3D", "event:/FX/Objetos/AparatoAtmosferico/Rayo_3D" };
    }
    #endregion
}
