/*
 * Handles a worn engraving that is restored by using Cronopason on it. Reset reads the stored
 * status: after restoration it hides the engraving and offers "usar"; otherwise it shows it and
 * accepts Cronopason. UsarCronopason runs a timed telekinesis animation with the effect object,
 * fades the engraving out, stores COMBINADO_CON_ICRONO and adds achievement progress.
 */
using System.Collections;
using UnityEngine;

public class GrabadoAntanoDesgastadoScript : MonoBehaviour, IObjetoDinamico {

    public GameObject cronopason;
    private ObjetoScript objetoScript;

    /// <summary>
    /// Fetches ObjetoScript lazily, since Reset and the coroutine both rely on it. A new entry
    /// starts with an empty status and the flag true.
    /// </summary>
    public void RegisterStatus() {

        if (objetoScript == null)
            objetoScript = GetComponent<ObjetoScript>();

        if (!Settings.sceneryObjects.ContainsKey(objetoScript.objectName))
            Settings.sceneryObjects.Add(objetoScript.objectName,
                new ObjetoEstado("", true));
    }

    public void Reset() {

        RegisterStatus();
        // The effect object is hidden on every reset and is shown only while the coroutine runs.
        cronopason.SetActive(false);

        if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[objetoScript.objectName].Status)) {

            objetoScript.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(false);
            objetoScript.objetoEscenarioScript.AddAction("usar");
            objetoScript.objetoEscenarioScript.SetUsableWithObject(null);

        } else {

            objetoScript.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            objetoScript.SetVisibleOnScenery(true);
            objetoScript.objetoEscenarioScript.RemoveAction("usar");
            objetoScript.objetoEscenarioScript.SetUsableWithObject("Cronopason");

        }

    }

    public void UsarCronopason() {
        StartCoroutine(UsarCronopasonSub());
    }

    IEnumerator UsarCronopasonSub() {

        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(0.5f);

        cronopason.SetActive(true);
        cronopason.GetComponent<tk2dSpriteAnimator>().Play();

        SoundManager.PlayOneShot("event:/FX/Objetos/Cronopason", true);

        // Waits 3.6 seconds while the effect animation and its sound play before the engraving
        // starts fading.
        yield return new WaitForSeconds(3.6f);

        Globals.SetIdleUp();

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        objetoScript.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(1.5f);

        // These final steps match the restored branch of Reset, so reloading gives the same
        // result.
        cronopason.SetActive(false);
        objetoScript.SetVisibleOnScenery(false);
        objetoScript.objetoEscenarioScript.AddAction("usar");
        objetoScript.objetoEscenarioScript.SetUsableWithObject(null);


        Settings.sceneryObjects[objetoScript.objectName]
            .SetStatus("COMBINADO_CON_ICRONO", true, true);

        AchievementsManager.AddProgress("LOGRO_GRABADOS", objetoScript.objectName);

        // Input and the object's flags are released only after the status has been stored.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        objetoScript.objetoEscenarioScript.doing = false;
        objetoScript.objetoEscenarioScript.ready = true;

    }

}
