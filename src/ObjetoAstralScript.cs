/*
 * Each frame, shows or hides a scenery object depending on CaminanteObjetosScript.planoAstral when
 * its scene script marks it astral. Otherwise it keeps the object hidden.
 */
using UnityEngine;

public class ObjetoAstralScript : MonoBehaviour
{
    ObjetoScript obj;
    /// <summary>
    /// Last state applied. Fades and visibility change only when planoAstral differs from it.
    /// </summary>
    bool astral = false;

    void Awake()
    {
        obj = GetComponent<ObjetoScript>();
    }

    void Update()
    {
        if (obj.objetoEscenarioScript.objetoAstral)
        {
            if (astral && !CaminanteObjetosScript.planoAstral)
            {
                astral = false;

                obj.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                obj.SetInteractiveAndVisibleOnScenery(false);
            }
            else if (!astral && CaminanteObjetosScript.planoAstral)
            {
                astral = true;

                obj.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                obj.SetInteractiveAndVisibleOnScenery(true);
            }
        }
        else if (obj.IsVisibleOnScenery() || obj.IsInteractiveOnScenery())
        {
            // A non-astral object is hidden whenever it is found visible or interactive.
            obj.SetInteractiveAndVisibleOnScenery(false);
        }
    }
}
