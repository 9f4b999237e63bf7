/*
 * Handles an amphitheatre mirror that the Cronopason repairs. The broken and repaired mirrors are
 * two objects, and only one is shown at a time, chosen by whether the broken mirror's status is
 * "COMBINADO_CON_ICRONO". UsarCronopason plays the effect, fades the broken mirror out, swaps the
 * two and saves the status.
 */
using System.Collections;
using UnityEngine;

public class EspejoAnfiteatroRotoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript espejo;
    public ObjetoScript espejoRoto;
    public GameObject cronopason;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(espejoRoto.objectName))
        {
            // Unlike the other scenery entries here, this one is created with true as the second
            // argument.
            Settings.sceneryObjects.Add(espejoRoto.objectName, new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        espejoRoto.RegisterStatus();
        espejo.RegisterStatus();

        // The Cronopason effect object is always hidden on reset; only the coroutine shows it.
        cronopason.SetActive(false);

        if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[espejoRoto.objectName].Status))
        {
            espejoRoto.SetInteractiveAndVisibleOnScenery(false);
            espejo.SetInteractiveAndVisibleOnScenery(true);
        }
        else
        {
            espejoRoto.SetInteractiveAndVisibleOnScenery(true);
            espejo.SetInteractiveAndVisibleOnScenery(false);
        }
    }

    public void UsarCronopason()
    {
        StartCoroutine(UsarCronopasonSub());
    }

    private IEnumerator UsarCronopasonSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);

        cronopason.SetActive(true);
        cronopason.GetComponent<tk2dSpriteAnimator>().Play();
        SoundManager.PlayOneShot("event:/FX/Objetos/Cronopason");
        yield return new WaitForSeconds(3.6f);

        Globals.SetIdleUp();
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
        // The broken mirror fades for 1.5 s before the swap, so the repaired one appears only
        // after it has gone.
        espejoRoto.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.5f);

        cronopason.SetActive(false);
        espejoRoto.SetInteractiveAndVisibleOnScenery(false);
        espejo.SetInteractiveAndVisibleOnScenery(true);
        Settings.sceneryObjects[espejoRoto.objectName].SetStatus("COMBINADO_CON_ICRONO");

        // ANIMACION FINAL COMPLETADA
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        espejoRoto.objetoEscenarioScript.doing = false;
        espejoRoto.objetoEscenarioScript.ready = true;
    }
}
