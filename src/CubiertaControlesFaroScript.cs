/*
 * Opens a control cover once the drill (Taladro) is used on it. Status COMBINADO_CON_ITALADRO
 * means open. Reset plays the matching animation and makes the cover interactive and usable with
 * Taladro only while it is closed. UsarTaladroSub plays each drill animation in turn, then opens
 * the cover and stores the open status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubiertaControlesFaroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript cubierta;
    public tk2dSpriteAnimator anim;
    public GameObject[] taladros;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(cubierta.objectName))
        {
            // An empty status stands for the closed cover.
            Settings.sceneryObjects.Add(cubierta.objectName, new ObjetoEstado(""));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        cubierta.RegisterStatus();
        if (Settings.sceneryObjects[cubierta.objectName].Status.Equals("COMBINADO_CON_ITALADRO"))
        {
            anim.Play("CubiertaAbierta");
            cubierta.SetInteractiveOnScenery(false);
            cubierta.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else
        {
            anim.Play("CubiertaCerrada");
            cubierta.SetInteractiveOnScenery(true);
            cubierta.objetoEscenarioScript.SetUsableWithObject("Taladro");
        }
    }

    public void UsarTaladro()
    {
        StartCoroutine(UsarTaladroSub());
    }

    private IEnumerator UsarTaladroSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);
        // The drills run one after another, each shown for 4.2 seconds, so three drills take 12.6
        // seconds. SetFrame(0) restarts each animation from its first frame on every use.
        foreach (GameObject taladro in taladros)
        {
            taladro.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
            taladro.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Objetos/Multiherramienta/Desatornillar");
            taladro.GetComponent<tk2dSpriteAnimator>().Play();
            yield return new WaitForSeconds(4.2f);
            taladro.SetActive(false);
        }
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();
        SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/CubiertaSube");
        anim.Play("AbrirCubierta");
        yield return new WaitForSeconds(1);
        // The status is stored after the one-second opening animation, and from then on the cover
        // can no longer be used.
        Settings.sceneryObjects[cubierta.objectName].SetStatus("COMBINADO_CON_ITALADRO", true, true);
        cubierta.SetInteractiveOnScenery(false);
        cubierta.objetoEscenarioScript.SetUsableWithObject(null);
        cubierta.objetoEscenarioScript.doing = false;
        cubierta.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
