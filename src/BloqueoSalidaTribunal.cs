/*
 * Each frame, hides the bloqueo object when the period is not GameNight and the puerta's stored
 * status is PRUEBAS_INICIO or PRUEBAS_OK, and shows it in every other case.
 */
using UnityEngine;

public class BloqueoSalidaTribunal : MonoBehaviour
{
    public ObjetoScript bloqueo;
    public ObjetoScript puerta;

    void Update()
    {
        if (!TimeScript.GetCurrentGamePeriod().Equals("GameNight"))
        {
            if ("PRUEBAS_INICIO".Equals(Settings.sceneryObjects[puerta.objectName].Status) ||
                "PRUEBAS_OK".Equals(Settings.sceneryObjects[puerta.objectName].Status))
            {
                // Visibility is only set when it differs from the wanted state, so the setter is
                // not called every frame.
                if (bloqueo.IsVisibleOnScenery())
                {
                    bloqueo.SetVisibleOnScenery(false);
                }
                return;
            }
        }

        if (!bloqueo.IsVisibleOnScenery())
        {
            bloqueo.SetVisibleOnScenery(true);
        }

    }
}
