/*
 * Swaps a floor slab for a tunnel entrance. RegisterStatus adds default entries for both objects
 * to Settings.sceneryObjects when they are missing. Reset calls it first and then sets visibility
 * from the slab's stored status, where RETIRADO means the slab has been moved aside. Move plays
 * the telekinesis sequence that saves that status and performs the same swap with fades, then
 * releases interaction and navigation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LosaOrnamentalScript : MonoBehaviour, IObjetoDinamico
{

    public ObjetoScript suelo;
    public ObjetoScript tunel;
    public GameObject losaRetirada;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(suelo.objectName))
        {
            // A null status is stored as an empty string, and existing entries are never
            // overwritten, so a saved status survives repeated calls.
            Settings.sceneryObjects.Add(suelo.objectName, new ObjetoEstado(suelo.status ?? "", suelo.ignoreMementoMori));
        }
        if (!Settings.sceneryObjects.ContainsKey(tunel.objectName))
        {
            Settings.sceneryObjects.Add(tunel.objectName, new ObjetoEstado(tunel.status ?? "", tunel.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        suelo.RegisterStatus();
        tunel.RegisterStatus();

        // Any other status, including the empty default, shows the slab, hides the tunnel and
        // hides the moved-aside slab.
        if ("RETIRADO".Equals(Settings.sceneryObjects[suelo.objectName].Status))
        {
            suelo.SetInteractiveAndVisibleOnScenery(false);
            tunel.SetInteractiveAndVisibleOnScenery(true);
            losaRetirada.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            suelo.SetInteractiveAndVisibleOnScenery(true);
            tunel.SetInteractiveAndVisibleOnScenery(false);
            losaRetirada.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    public void Move()
    {
        StartCoroutine(MoveSub());
    }

    IEnumerator MoveSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        // The status is saved at the very start, so a Reset that runs during the animation already
        // shows the final layout.
        Settings.sceneryObjects[suelo.objectName].SetStatus("RETIRADO", true, true);
        suelo.SetInteractiveOnScenery(false);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        yield return new WaitForSeconds(0.3f);
        tunel.SetInteractiveAndVisibleOnScenery(true);
        SoundManager.PlayOneShot("event:/FX/Escenarios/Llanura/ArrastrarLosa", true);
        suelo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        suelo.SetVisibleOnScenery(false);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        losaRetirada.GetComponent<FadeOutScript>().SetInmediate();
        losaRetirada.GetComponent<MeshRenderer>().enabled = true;
        losaRetirada.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;

        // The slab's doing and ready flags are cleared last, after the interaction lock and
        // navigation are released.
        suelo.objetoEscenarioScript.doing = false;
        suelo.objetoEscenarioScript.ready = true;
    }
}
