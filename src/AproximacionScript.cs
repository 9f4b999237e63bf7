/*
 * Finishing an approach hands control back: navigation and interaction are unlocked and the linked
 * scenery object is marked idle and ready.
 */
using UnityEngine;

public class AproximacionScript : MonoBehaviour
{
    public ObjetoEscenarioScript objetoEscenario;

    public void Usar()
    {
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        objetoEscenario.doing = false;
        objetoEscenario.ready = true;
    }
}
