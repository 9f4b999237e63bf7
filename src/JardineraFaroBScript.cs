/*
 * Sends the walker to posicionFinal when the plant is used, and restores control when this object
 * is enabled again. The static flag JardineraFaroScript.active links the two halves: UsarPlanta
 * sets it, and OnEnable, seeing it set, waits for automatic navigation and any scene transition to
 * finish before releasing the locks and clearing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JardineraFaroBScript : MonoBehaviour
{
    public ObjetoScript jardinera;
    public Transform posicionFinal;

    private void OnEnable()
    {
        jardinera.RegisterStatus();
        // The planter is interactive only with status COMBINADO_CON_IFRASCO.
        if (Settings.sceneryObjects[jardinera.objectName].Status.Equals("COMBINADO_CON_IFRASCO"))
        {
            jardinera.objetoEscenarioScript.SetInteractiveOnScenery(true);
        }
        else
        {
            jardinera.objetoEscenarioScript.SetInteractiveOnScenery(false);
        }
        if (JardineraFaroScript.active)
        {
            StartCoroutine(OnEnableSub());
        }
    }

    private IEnumerator OnEnableSub()
    {
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        Globals.SetIdle();
        yield return new WaitWhile(() => Globals.transicionEscenario);
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        JardineraFaroScript.active = false;
    }

    private void OnDisable()
    {
        jardinera.pathCollider.enabled = true;
        jardinera.objetoEscenarioScript.doing = false;
        jardinera.objetoEscenarioScript.ready = true;
    }

    public void UsarPlanta()
    {
        JardineraFaroScript.active = true;
        StartCoroutine(UsarPlantaSub());
    }

    private IEnumerator UsarPlantaSub()
    {
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.6f);
        // The planter's path collider is turned off so navigation can reach posicionFinal;
        // OnDisable turns it back on.
        jardinera.pathCollider.enabled = false;
        NavegacionScript.objectPos = posicionFinal.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
    }
}
