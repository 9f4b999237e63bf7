/*
 * Opens a door on its own at GameDusk or GameNight while the walker is within distance, and closes
 * it by day or once they move away. OnEnable applies the open or closed state at once. Update does
 * the same check each unlocked frame but animates through AbrirPuerta and CerrarPuerta. The status
 * ABIERTA or empty is written before each coroutine starts, and each coroutine holds
 * interactionLock until its 2 s animation ends. Both sound event names are exposed through
 * GetEventosSonido.
 */
using System.Collections;
using UnityEngine;

public class PuertaFaroScript : MonoBehaviour, IObjetoDinamico, IEventoSonido {

    public ObjetoScript puerta;
    /// <summary>
    /// Opening radius around this transform. Update closes only at distance + 0.2 or more.
    /// </summary>
    public float distance;

    public string soundOpen;
    public string soundClose;

    /// <summary>
    /// Recomputed on every enable and every unlocked frame. auto is true only for GameDusk or
    /// GameNight.
    /// </summary>
    string period;
    bool auto;

    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName)) {
            // Starts from the inspector status, or an empty status when that is null.
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status ?? "", puerta.ignoreMementoMori));
        }
    }

    public void Reset() {

        RegisterStatus();
        puerta.RegisterStatus();

        // Any status other than ABIERTA is treated as closed.
        if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {
            puerta.SetInteractiveOnScenery(false);
            puerta.pathCollider.enabled = false;
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
        } else {
            puerta.SetInteractiveOnScenery(true);
            puerta.pathCollider.enabled = true;
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrada");
        }
    }

    /// <summary>
    /// Same rule as Update but with no animation, and it closes as soon as the walker is beyond
    /// distance, with no 0.2 margin.
    /// </summary>
    void OnEnable() {

        period = TimeScript.GetCurrentGamePeriod();
        auto = period.Equals("GameDusk") || period.Equals("GameNight");
        if (auto) {
            puerta.objetoEscenarioScript.AddAction("usar");
        } else {
            puerta.objetoEscenarioScript.RemoveAction("usar");
        }

        if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status) && auto && Vector2.Distance(Globals.caminante.transform.position, transform.position) <= distance) {

            Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
            puerta.SetInteractiveOnScenery(false);
            puerta.pathCollider.enabled = false;
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
            
        } else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {

            if (!auto || Vector2.Distance(Globals.caminante.transform.position, transform.position) > distance) {

                Settings.sceneryObjects[puerta.objectName].SetStatus("", true, false);
                puerta.SetInteractiveOnScenery(true);
                puerta.pathCollider.enabled = true;
                puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrada");
            }
        }
    }

    /// <summary>
    /// Skipped during a teleport and while interaction is locked. The open and close coroutines
    /// hold that lock, so no new one starts before the current one has finished.
    /// </summary>
    void Update() {
        if (!Globals.teletransporteEscenario && !InterfacesCaminanteScript.interactionLock) {

            period = TimeScript.GetCurrentGamePeriod();

            auto = period.Equals("GameDusk") || period.Equals("GameNight");
            if (auto) {
                puerta.objetoEscenarioScript.AddAction("usar");
            } else {
                puerta.objetoEscenarioScript.RemoveAction("usar");
            }

            if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status) && auto && Vector2.Distance(Globals.caminante.transform.position, transform.position) <= distance) {

                // The status is written before the coroutine starts, so the next frame takes the
                // ABIERTA branch instead of opening again.
                Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);

                StartCoroutine(AbrirPuerta());

            } else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {

                // Hysteresis: with distance 2 the door opens at 2 or less and closes at 2.2 or
                // more, so between 2 and 2.2 it stays as it is.
                if (!auto || Vector2.Distance(Globals.caminante.transform.position, transform.position) >= (distance+0.2f)) {

                    Settings.sceneryObjects[puerta.objectName].SetStatus("", true, false);

                    StartCoroutine(CerrarPuerta());
                }
               
            }
        }
    }

    /// <summary>
    /// Takes over control for the opening. It raises abortAction and waits to the end of the frame,
    /// then stops navigation, locks interaction and shows the wait pointer.
    /// </summary>
    System.Collections.IEnumerator AbrirPuerta() {

        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdleAuto(transform.position);
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // If the top bar is open and not already closing, it is hidden and the door waits 0.6 s
        // for it.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        SoundManager.PlayOneShot(soundOpen, true);

        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbrir");

        yield return new WaitForSeconds(2f);

        // The path collider is removed only after the 2 s open animation, so the doorway stays
        // blocked while the clip plays.
        puerta.SetInteractiveOnScenery(false);
        puerta.pathCollider.enabled = false;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        Globals.abortAction = false;
    }

    /// <summary>
    /// Mirror of AbrirPuerta with the close sound and clip. The collider and interactivity come
    /// back once the animation ends.
    /// </summary>
    IEnumerator CerrarPuerta() {

        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdleAuto(transform.position);
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        SoundManager.PlayOneShot(soundClose, true);

        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrar");

        yield return new WaitForSeconds(2f);

        puerta.SetInteractiveOnScenery(true);
        puerta.pathCollider.enabled = true;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        Globals.abortAction = false;
    }

    /// <summary>
    /// Returns both configured sound event names, open first.
    /// </summary>
    public string[] GetEventosSonido() {
        return new string[] { soundOpen, soundClose };
    }

}
