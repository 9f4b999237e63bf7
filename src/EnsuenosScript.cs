/*
 * Shows or hides a scenery object and its light from a status string kept in
 * Settings.sceneryObjects, and cycles through a list of dialogue text ids on each talk.
 */
using UnityEngine;

public class EnsuenosScript : MonoBehaviour, IObjetoDinamico, ITexto
{
    public ObjetoScript ensueno;
    public PersonajeScript dialogo;
    public GameObject luz;

    public string[] dialogos;
    /// <summary>
    /// Static, so every instance shares one position in the dialogue cycle.
    /// </summary>
    static int contDial = 0;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(ensueno.objectName))
        {
            Settings.sceneryObjects.Add(ensueno.objectName, new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        // Any status other than DESACTIVADO shows the object, including the empty status set on
        // first registration.
        if ("DESACTIVADO".Equals(Settings.sceneryObjects[ensueno.objectName].Status))
        {
            ensueno.SetInteractiveAndVisibleOnScenery(false);
            luz.SetActive(false);
        }
        else
        {
            ensueno.SetInteractiveAndVisibleOnScenery(true);
            luz.SetActive(true);
        }
    }

    public void Talk()
    {
        Globals.SetIdleAuto(ensueno.transform);
        Settings.characters[dialogo.characterName].textId = dialogos[contDial];
        // Wraps with modulo: with three ids the index runs 0, 1, 2, 0.
        contDial = (contDial + 1) % dialogos.Length;
        dialogo.Execute();
    }

    public void Desactivar()
    {
        Settings.sceneryObjects[ensueno.objectName].SetStatus("DESACTIVADO", true, true);
        ensueno.SetInteractiveAndVisibleOnScenery(false);
        luz.SetActive(false);
    }

    public string[] GetTextIds()
    {
        return dialogos;
    }
}
