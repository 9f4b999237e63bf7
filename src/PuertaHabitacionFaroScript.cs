/*
 * Registers a door's status and, each time it is enabled, forces it open: status ABIERTA, path
 * collider off and the open clip, whatever was stored before.
 */
using UnityEngine;

public class PuertaHabitacionFaroScript : MonoBehaviour, IObjetoDinamico {

    public ObjetoScript puerta;

    public void RegisterStatus() {

        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName)) {
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status ?? "", puerta.ignoreMementoMori));
        }
    }

    public void Reset() {

        RegisterStatus();
        puerta.RegisterStatus();
    }

    void OnEnable() {

        Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
        puerta.pathCollider.enabled = false;
        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
    }
}
