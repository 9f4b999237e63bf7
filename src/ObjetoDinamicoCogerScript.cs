/*
 * Registers a collectable object's state in Settings.sceneryObjects and, when auto is set, shows
 * or hides it on reset depending on whether its status is "RECOGIDO".
 */
using UnityEngine;

public class ObjetoDinamicoCogerScript : MonoBehaviour, IObjetoDinamico {
    public bool auto;

    private ObjetoScript script;

    public void RegisterStatus()
    {
        script = GetComponent<ObjetoScript>();
        if (!Settings.sceneryObjects.ContainsKey(script.objectName))
            Settings.sceneryObjects.Add(script.objectName, new ObjetoEstado(script.status == null ? "" : script.status, false));
    }

    public void Reset()
    {
        RegisterStatus();

        if (auto)
        {
            if ("RECOGIDO".Equals(Settings.sceneryObjects[script.objectName].Status))
                script.SetInteractiveAndVisibleOnScenery(false);
            else
                script.SetInteractiveAndVisibleOnScenery(true);
        }
    }

    public void SetStatus()
    {
        // Uses the same room check as the pick-up sequence, so a full inventory leaves the status
        // unchanged.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
            Settings.sceneryObjects[GetComponent<ObjetoScript>().objectName].SetStatus("RECOGIDO");
    }
}
