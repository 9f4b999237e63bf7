/*
 * Runs loose cart planks saved under "TablonesSueltos". "" keeps them hidden with no action.
 * "DESCUBIERTO" keeps them hidden but offers "usar". "ABIERTO" shows the planks and the
 * compartment, and shows the skulls if "CalaverasAdeptos" is still "". Open plays the telekinesis
 * reveal and saves "ABIERTO". Update plays a plank sound while the walker walks over the path
 * collider.
 */
using UnityEngine;
using System.Collections;

public class TablonesSueltosScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript tablones;
    public GameObject compartimento;
    public ObjetoScript calaveras;
    public Collider2D pathCollider;





    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("TablonesSueltos"))
        {
            Settings.sceneryObjects.Add("TablonesSueltos", new ObjetoEstado("", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        tablones.RegisterStatus();
        // The skulls are hidden first in every case. Only the "ABIERTO" branch, with
        // "CalaverasAdeptos" still "", shows them again.
        calaveras.SetInteractiveAndVisibleOnScenery(false);

        if (Settings.sceneryObjects["TablonesSueltos"].Status.Equals(""))
        {
            tablones.SetVisibleOnScenery(false);
            tablones.objetoEscenarioScript.RemoveAction("usar");
            compartimento.GetComponent<FadeOutScript>().SetInmediate();
            compartimento.SetActive(false);
        }
        else if (Settings.sceneryObjects["TablonesSueltos"].Status.Equals("DESCUBIERTO"))
        {
            tablones.SetVisibleOnScenery(false);
            tablones.objetoEscenarioScript.AddAction("usar");
            compartimento.GetComponent<FadeOutScript>().SetInmediate();
            compartimento.SetActive(false);
        }
        else if (Settings.sceneryObjects["TablonesSueltos"].Status.Equals("ABIERTO"))
        {
            tablones.SetVisibleOnScenery(true);
            tablones.objetoEscenarioScript.RemoveAction("usar");
            compartimento.GetComponent<FadeInScript>().SetInmediate();
            compartimento.SetActive(true);

            if (Settings.sceneryObjects["CalaverasAdeptos"].Status.Equals(""))
            {
                calaveras.SetInteractiveAndVisibleOnScenery(true);
            }
        }
    }

    private void Update()
    {
        // A one-shot plays on each frame where the walker's position lies inside the collider and
        // the current clip name starts with "Walking/".
        if (pathCollider.OverlapPoint(Globals.caminante.transform.position) && Globals.caminanteAnimator.CurrentClip.name.StartsWith("Walking/"))
        {
            SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/TablonesSueltos", true);
        }
    }





    public void Open()
    {
        StartCoroutine(OpenSub());
    }

    private IEnumerator OpenSub()
    {
        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/QuitarTablones", true);
        compartimento.SetActive(true);
        compartimento.GetComponent<FadeInScript>().enabled = true;
        // The skulls' fade-out is applied at once before they are shown and faded in.
        calaveras.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        calaveras.SetInteractiveAndVisibleOnScenery(true);
        calaveras.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        // Saving "ABIERTO" here makes Reset rebuild the open layout.
        Settings.sceneryObjects["TablonesSueltos"].SetStatus("ABIERTO", true, true);
        tablones.SetVisibleOnScenery(true);
        tablones.objetoEscenarioScript.RemoveAction("usar");

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        tablones.objetoEscenarioScript.doing = false;
        tablones.objetoEscenarioScript.ready = true;
    }

    public void CogerCalaveras()
    {
        // The pickup is saved only when the inventory has room. With inventoryMax 10 and 10 items,
        // nothing is saved.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects["CalaverasAdeptos"].SetStatus("RECOGIDO", true, true);
        }
    }
}
