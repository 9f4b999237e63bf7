/*
 * Handles rubble in the amphitheatre that the MartilloQuebrador breaks open. The state is stored
 * under ruinas.objectName and defaults to "CERRADO". Reset chooses the open or closed sprite, the
 * matching shadow, the path collider, interactivity and the item that can be used on it.
 * UsarMartillo plays the hammer strike and then saves "COMBINADO_CON_IMARTILLO".
 */
using System.Collections;
using UnityEngine;

public class DerrumbeAnfiteatroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript ruinas;
    public GameObject martillo;
    public GameObject sombraCerrado;
    public GameObject sombraAbierto;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(ruinas.objectName))
        {
            Settings.sceneryObjects.Add(ruinas.objectName, new ObjetoEstado(ruinas.status ?? "CERRADO", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        // Registers this script's entry and the object's own entry; the first one added wins, so
        // this default applies when this runs first.
        ruinas.RegisterStatus();

        // Broken: open sprite and shadow, no collider, not interactive, no item. Otherwise closed,
        // blocking, and usable with MartilloQuebrador.
        if ("COMBINADO_CON_IMARTILLO".Equals(Settings.sceneryObjects[ruinas.objectName].Status))
        {
            ruinas.SetInteractiveOnScenery(false);
            ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("DerrumbeAbierto");
            ruinas.objetoEscenarioScript.SetUsableWithObject(null);
            ruinas.pathCollider.enabled = false;
            sombraCerrado.SetActive(false);
            sombraAbierto.SetActive(true);
        }
        else
        {
            ruinas.SetInteractiveOnScenery(true);
            ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("DerrumbeCerrado");
            ruinas.objetoEscenarioScript.SetUsableWithObject("MartilloQuebrador");
            ruinas.pathCollider.enabled = true;
            sombraCerrado.SetActive(true);
            sombraAbierto.SetActive(false);
        }
    }

    public void UsarMartillo()
    {
        StartCoroutine(UsarMartilloSub());
    }

    private IEnumerator UsarMartilloSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        Globals.caminanteAnimator.Play("Telekinesis/Front");
        yield return new WaitForSeconds(0.5f);

        // Rewinds the hammer to frame 0 before showing and fading it in, so the strike starts from
        // the first frame.
        martillo.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
        martillo.SetActive(true);
        martillo.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        martillo.GetComponent<tk2dSpriteAnimator>().Play("imartillo_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/MartilloQuebrador/RomperPiedra");
        yield return new WaitForSeconds(0.86f);

        Globals.SetIdle();
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
        // The sprite and shadows switch 0.86 s into the strike; the status is saved 2 s later,
        // after the hammer is hidden.
        ruinas.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("DerrumbeAbierto");
        sombraCerrado.SetActive(false);
        sombraAbierto.SetActive(true);
        yield return new WaitForSeconds(2);

        martillo.GetComponent<FadeOutScript>().SetInmediate();
        martillo.SetActive(false);
        Globals.SetIdle();
        Settings.sceneryObjects[ruinas.objectName].SetStatus("COMBINADO_CON_IMARTILLO");
        ruinas.objetoEscenarioScript.SetUsableWithObject(null);
        ruinas.pathCollider.enabled = false;
        ruinas.SetInteractiveOnScenery(false);

        // ANIMACION FINAL COMPLETADA
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        ruinas.objetoEscenarioScript.doing = false;
        ruinas.objetoEscenarioScript.ready = true;
    }
}
