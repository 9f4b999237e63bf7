/*
 * Tracks a fur buried in a bed under the fixed key "PelajeTorvo", with three states: buried, dug
 * up or picked up. Reset sets the bed's "usar" action and the fur's visibility to match the state.
 * Desenterrar saves the dug-up state and then plays the reveal; Recoger saves the picked-up state.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Lecho Torvo
   - Pelaje Torvo
*/
public class LechoTorvoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript lecho;
    public ObjetoScript pelaje;

    public void RegisterStatus()
    {
        // Uses a fixed key rather than an object name; a new entry starts as "ENTERRADO", and an
        // existing entry is kept.
        if (!Settings.sceneryObjects.ContainsKey("PelajeTorvo"))
        {
            Settings.sceneryObjects.Add("PelajeTorvo", new ObjetoEstado("ENTERRADO"));
        };
    }

    public void Reset()
    {
        RegisterStatus();

        // A status matching none of the three branches leaves the action and the fur as they are.
        if (Settings.sceneryObjects["PelajeTorvo"].Status.Equals("ENTERRADO"))
        {
            lecho.objetoEscenarioScript.AddAction("usar");
            pelaje.SetInteractiveAndVisibleOnScenery(false);
        }
        else if (Settings.sceneryObjects["PelajeTorvo"].Status.Equals("DESENTERRADO"))
        {
            lecho.objetoEscenarioScript.RemoveAction("usar");
            pelaje.SetInteractiveAndVisibleOnScenery(true);
        }
        else if (Settings.sceneryObjects["PelajeTorvo"].Status.Equals("RECOGIDO"))
        {
            lecho.objetoEscenarioScript.RemoveAction("usar");
            pelaje.SetInteractiveAndVisibleOnScenery(false);
        }
    }

    public void Desenterrar()
    {
        // The status is saved before the animation starts, so a Reset during it already shows the
        // dug-up fur.
        Settings.sceneryObjects["PelajeTorvo"].SetStatus("DESENTERRADO", true, true);

        StartCoroutine(DesenterrarSub());
    }

    public void Recoger()
    {
        // The status changes only while the inventory has room; when Count equals inventoryMax,
        // the call does nothing.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax) {
            Settings.sceneryObjects["PelajeTorvo"].SetStatus("RECOGIDO", true, true);
        }
    }

    private IEnumerator DesenterrarSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("Interact");

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Fronda/RemoverPaja");

        pelaje.SetInteractiveAndVisibleOnScenery(true);
        pelaje.objetoEscenario.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        // Lecho desactiva acción de flecha usar
        lecho.objetoEscenarioScript.RemoveAction("usar");

        // Clearing the flags, the lock and navigation at the end lets the walker act again.
        lecho.objetoEscenarioScript.doing = false;
        lecho.objetoEscenarioScript.ready = true;

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
