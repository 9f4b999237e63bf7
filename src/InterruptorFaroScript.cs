/*
 * Toggles the lighthouse power between ENCENDIDO and APAGADO and drives a 3D machinery sound
 * placed at the button. The sound event is built in Awake, started by OnEnable when powered, and
 * stopped by OnDisable and Reset. Refresh swaps the on and off sprites, then calls
 * GeneradorFaroScript.Refresh, which in turn refreshes BotonFaroScript, so one call redraws
 * switch, generator, button and beam. Reset redraws silently, while UsarSub stores the new status
 * and redraws with sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InterruptorFaroScript : SoundEvent3D, IObjetoDinamico
{
    public ObjetoScript interruptor;
    public ObjetoScript generador;
    public ObjetoScript boton;
    public MeshRenderer spriteOn;
    public MeshRenderer spriteOff;

    /// <summary>
    /// Null until Awake runs; StopEvents checks for that.
    /// </summary>
    private SoundManager.SoundEvent sonidoMaquinaria;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(interruptor.objectName))
        {
            // Power starts on when the switch has no stored status.
            Settings.sceneryObjects.Add(interruptor.objectName, new ObjetoEstado("ENCENDIDO"));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        interruptor.RegisterStatus();
        generador.RegisterStatus();
        boton.RegisterStatus();
        // Stops the machinery loop before the silent redraw, which never starts it; OnEnable is
        // what restarts it.
        StopEvents();
        Refresh(false);
    }

    private void Awake()
    {
        // Built from the ambient sounds of the scene keyed by scenery, and placed at the button's
        // position with soundOffsetY.
        sonidoMaquinaria = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Escenarios/Faro/FaroActivado_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1);
        SoundManager.Set3DAttributes(sonidoMaquinaria, boton.transform.position, soundOffsetY);
    }

    private void OnEnable()
    {
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            SoundManager.StartEvent(sonidoMaquinaria, SoundManager.SoundEvent.MODE.FADE);
        }
    }

    private void OnDisable()
    {
        StopEvents();
    }

    private void Refresh(bool sound)
    {
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            spriteOn.enabled = true;
            spriteOff.enabled = false;
            // sound is false when called from Reset, so loading a state draws sprites without
            // playing the lever sound or starting the loop.
            if (sound)
            {
                SoundManager.StartEvent(sonidoMaquinaria, SoundManager.SoundEvent.MODE.FADE);
                SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/Palanca");
                SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/FaroEncender");
            }
        }
        else
        {
            spriteOn.enabled = false;
            spriteOff.enabled = true;
            if (sound)
            {
                SoundManager.StopEvent(sonidoMaquinaria, SoundManager.SoundEvent.MODE.FADE);
                SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/Palanca");
                SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/FaroApagar");
            }
        }
        generador.GetComponent<GeneradorFaroScript>().Refresh();
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        Globals.SetIdleLeft();
        yield return new WaitForSeconds(0.3f);
        Globals.moveCamScript.Move(new Vector2(0,0.8f));
        yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Interact");
        yield return new WaitForSeconds(0.45f);
        // Any status other than ENCENDIDO, including an empty one, turns the power on.
        if (Settings.sceneryObjects[interruptor.objectName].Status.Equals("ENCENDIDO"))
        {
            Settings.sceneryObjects[interruptor.objectName].SetStatus("APAGADO", true, true);
        }
        else
        {
            Settings.sceneryObjects[interruptor.objectName].SetStatus("ENCENDIDO", true, true);
        }
        Refresh(true);
        yield return new WaitForSeconds(0.45f);
        Globals.SetIdle();
        Globals.moveCamScript.Move(new Vector2(0,0.25f));
        yield return new WaitWhile(() => Globals.moveCamScript.IsActive());
        interruptor.objetoEscenarioScript.doing = false;
        interruptor.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    private void StopEvents()
    {
        if (sonidoMaquinaria != null)
        {
            SoundManager.StopEvent(sonidoMaquinaria, SoundManager.SoundEvent.MODE.FADE);
        }
    }

    /// <summary>
    /// Lists the single event path this component plays as a 3D sound.
    /// </summary>
    public override string[] GetEventosSonido()
    {
        return new string[] { "event:/FX/Escenarios/Faro/FaroActivado_3D" };
    }
}
