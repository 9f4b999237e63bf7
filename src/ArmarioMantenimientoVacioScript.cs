/*
 * Controls an empty maintenance cabinet that opens with the "usar" action. Its state is the
 * "ArmarioMantenimientoVacio" entry in Settings.sceneryObjects. Reset rebuilds visibility and the
 * action from it, and Open plays the opening and stores "ABIERTO".
 */
using System.Collections;
using UnityEngine;

public class ArmarioMantenimientoVacioScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoEscenarioScript armario;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("ArmarioMantenimientoVacio"))
        {
            Settings.sceneryObjects.Add("ArmarioMantenimientoVacio", new ObjetoEstado("", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        // Opened: visible and no longer usable. Otherwise hidden and offering "usar".
        if ("ABIERTO".Equals(Settings.sceneryObjects["ArmarioMantenimientoVacio"].Status))
        {
            armario.SetVisibleOnScenery(true);
            armario.RemoveAction("usar");
        }
        else
        {
            armario.SetVisibleOnScenery(false);
            armario.AddAction("usar");
        }
    }

    public void Open()
    {
        StartCoroutine(OpenSub());
    }

    private IEnumerator OpenSub()
    {
        Globals.SetIdleLeft();
        // Made visible after SetInmediate on its FadeOutScript, then faded in after the interact
        // animation.
        armario.GetComponent<FadeOutScript>().SetInmediate();
        armario.SetVisibleOnScenery(true);
        yield return new WaitForSeconds(0.5f);

        Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Interact");
        yield return new WaitForSeconds(0.9f);

        Globals.SetIdleLeft();
        SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/TaquillaAbrir");
        armario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        Globals.SetIdle();


        // The action is removed and the status saved before the interaction lock is released.
        armario.RemoveAction("usar");
        Settings.sceneryObjects["ArmarioMantenimientoVacio"].SetStatus("ABIERTO");

        // ANIMACION FINAL COMPLETADA
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        armario.doing = false;
        armario.ready = true;
    }
}
