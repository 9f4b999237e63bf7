/*
 * Switches the TeleportadorFaro status to OPERATIVO only if it is not set yet, refreshing each
 * listed teleporter through Reset, then releases the navigation, interaction and sketch locks.
 */
using UnityEngine;

public class ViejoBocetoScript : MonoBehaviour {

    public ObjetoEscenarioScript boceto;
    public TeleportadorFaroScript[] teleportadores;

    public void ActivarTeleportadores() {

        if (!Settings.sceneryObjects["TeleportadorFaro"].Status.Equals("OPERATIVO")) {

            Settings.sceneryObjects["TeleportadorFaro"].SetStatus("OPERATIVO", true, true);

            foreach (TeleportadorFaroScript tp in teleportadores) {
                tp.Reset();
            }
        }

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        boceto.doing = false;
        boceto.ready = true;
    }
}
