/*
 * Moves a lift vertically between posicionAbajo and posicionArriba, each tied to a scenery name,
 * and carries the walker on it. Usar snaps the walker onto the lift, raises both to the "Filtros"
 * sorting layer and sets doing. Update interpolates y over duration and clears doing on arrival;
 * the coroutine then restores sorting and releases the locks. The direction comes from
 * currentScenery, which Update keeps in step with Settings.scenery while idle.
 */
using System.Collections;
using UnityEngine;

public class PlataformaPiramideScript : MonoBehaviour
{
    public ObjetoScript ascensor;
    public float duration;
    public string escenarioAbajo, escenarioArriba;
    public float posicionAbajo, posicionArriba;
    public GameObject parcheNoche;
    bool doing;
    Vector2 pos;
    /// <summary>
    /// The endpoint the lift is at. It picks the travel direction and is flipped on arrival.
    /// </summary>
    string currentScenery;
    float t;

    void Update()
    {
        if (doing)
        {
            if (escenarioAbajo.Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = (Vector2)transform.localPosition;
                if (t < duration)
                {
                    // Linear travel. For example, posicionAbajo 0, posicionArriba 10, duration 5
                    // and t = 2 give y = 4.
                    pos.y = Mathf.Lerp(posicionAbajo, posicionArriba, t / duration);
                }
                else
                {
                    // Arrival snaps to the exact end, resets t and flips currentScenery. A
                    // duration of 0 or less ends on the first frame.
                    t = 0;
                    doing = false;
                    currentScenery = escenarioArriba;
                    pos.y = posicionArriba;
                }

                transform.localPosition = (Vector3)pos;
                // The walker follows the lift's own world position, read after this frame's local
                // move.
                pos = (Vector2)transform.position;
                Globals.caminante.transform.position = (Vector3)pos;
            }
            else if (escenarioArriba.Equals(currentScenery))
            {
                t += Time.deltaTime;
                pos = (Vector2)transform.localPosition;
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

                transform.localPosition = (Vector3)pos;
                pos = (Vector2)transform.position;
                Globals.caminante.transform.position = (Vector3)pos;
            }
        }
        else
        {
            pos = (Vector2)transform.localPosition;
            // While idle, y snaps to the current scenery's endpoint only when currentScenery
            // differs from it.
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

            transform.localPosition = (Vector3)pos;
        }
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    IEnumerator UsarSub()
    {
        pos = (Vector2)transform.position;
        Globals.caminante.transform.position = (Vector3)pos;
        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Entorno/Ascensor_1", true);
        yield return new WaitForSeconds(0.5f);

        t = 0;
        doing = true;
        parcheNoche.SetActive(true);
        // During the ride the lift and walker use the "Filtros" layer at orders 300 and 301, so
        // the walker draws over the lift. Afterwards they go back to -1 and 0 on
        // "PersonajesYObjetos".
        ascensor.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "Filtros";
        ascensor.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 300;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingLayerName = "Filtros";
        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().SortingOrder = 301;
        // Update clears doing when the ride ends.
        yield return new WaitWhile(() => doing);

        ascensor.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        ascensor.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = -1;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().SortingOrder = 0;
        parcheNoche.SetActive(false);

        ascensor.objetoEscenarioScript.doing = false;
        ascensor.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        doing = false;
    }
}
