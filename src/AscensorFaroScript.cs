/*
 * Moves an elevator between two fixed local heights and carries the walker with it. Usar starts
 * UsarSub, which places Globals.caminante on the lift, waits half a second, then sets doing.
 * Update sees doing and interpolates the height over duration seconds, copying the lift's world
 * position to the walker every frame, and clears doing on arrival. UsarSub waits for that flag,
 * then hides the transition objects and filter and releases interaction and navigation. While
 * idle, Update snaps the lift to the end matching Settings.scenery.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AscensorFaroScript : MonoBehaviour
{
    public ObjetoScript ascensor;
    public float duration;
    public string escenarioAbajo;
    public string escenarioArriba;
    public float posicionAbajo;
    public float posicionArriba;
    public GameObject transicionSubida;
    public GameObject transicionBajada;
    public MeshRenderer filtro;

    /// <summary>
    /// Set by UsarSub and cleared by Update when the ride ends; UsarSub blocks on it with
    /// WaitWhile.
    /// </summary>
    private bool doing;
    /// <summary>
    /// This is a Vector2, so copying a position into it drops z, and writing it back stores z as 0.
    /// </summary>
    private Vector2 pos;
    /// <summary>
    /// Which end the lift currently rests at, which selects the direction of the next ride; it is
    /// null until Update first matches Settings.scenery.
    /// </summary>
    private string currentScenery;
    /// <summary>
    /// Seconds elapsed in the current ride, reset to 0 at both start and end.
    /// </summary>
    private float t;

    private void Update()
    {
        if (doing)
        {
            if (escenarioAbajo.Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = transform.localPosition;
                if (t < duration)
                {
                    // Example: with duration 2 and t 0.5, the lift is a quarter of the way from
                    // posicionAbajo to posicionArriba.
                    pos.y = Mathf.Lerp(posicionAbajo, posicionArriba, t / duration);
                }
                else
                {
                    // On the frame t reaches duration, the height snaps to the exact end and
                    // currentScenery flips, so the next ride goes the other way.
                    t = 0;
                    doing = false;
                    currentScenery = escenarioArriba;
                    pos.y = posicionArriba;
                }
                transform.localPosition = pos;
                // The world position, not the local one, is copied so the walker stands where the
                // lift appears.
                pos = transform.position;
                Globals.caminante.transform.position = pos;
            }
            else if (escenarioArriba.Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = transform.localPosition;
                if (t < duration)
                {
                    pos.y = Mathf.Lerp(posicionArriba, posicionAbajo, t / duration);
                }
                else
                {
                    t = 0;
                    doing = false;
                    currentScenery = escenarioAbajo;
                    pos.y = posicionAbajo;
                }
                transform.localPosition = pos;
                pos = transform.position;
                Globals.caminante.transform.position = pos;
            }
        }
        else
        {
            pos = transform.localPosition;
            // Only a change of scene moves the lift, placing it at the end the walker arrived at;
            // a scene matching neither name leaves it where it is.
            if (!escenarioAbajo.Equals(currentScenery) && Settings.scenery.Equals(escenarioAbajo))
            {
                currentScenery = escenarioAbajo;
                pos.y = posicionAbajo;
            }
            else if (!escenarioArriba.Equals(currentScenery) && Settings.scenery.Equals(escenarioArriba))
            {
                currentScenery = escenarioArriba;
                pos.y = posicionArriba;
            }
            transform.localPosition = pos;
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        pos = transform.position;
        Globals.caminante.transform.position = pos;
        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Entorno/Ascensor_1");
        yield return new WaitForSeconds(0.5f);
        t = 0;
        doing = true;
        // currentScenery still holds the starting end here, because Update flips it only on
        // arrival, so this picks the transition for the direction of travel.
        if (transicionSubida != null && escenarioAbajo.Equals(currentScenery))
        {
            transicionSubida.SetActive(true);
            transicionSubida.GetComponent<TransicionEscenario>().active = true;
        }
        else if (transicionBajada != null && escenarioArriba.Equals(currentScenery))
        {
            transicionBajada.SetActive(true);
            transicionBajada.GetComponent<TransicionEscenario>().active = true;
        }
        if (filtro != null)
        {
            filtro.enabled = true;
        }
        // Resumes once Update has cleared doing at the end of the ride.
        yield return new WaitWhile(() => doing);
        if (transicionSubida != null)
        {
            transicionSubida.SetActive(false);
            transicionSubida.GetComponent<TransicionEscenario>().active = false;
        }
        if (transicionBajada != null)
        {
            transicionBajada.SetActive(false);
            transicionBajada.GetComponent<TransicionEscenario>().active = false;
        }
        if (filtro != null)
        {
            filtro.enabled = false;
        }
        ascensor.objetoEscenarioScript.doing = false;
        ascensor.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }
}
