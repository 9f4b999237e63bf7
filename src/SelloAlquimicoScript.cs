/*
 * Keeps an alchemical seal hidden until it is revealed. RegisterStatus seeds the stored status
 * from the object's own status, Reset shows or hides the seal for "VISIBLE" or "INVISIBLE", and
 * MakeVisible reveals it and stores it as visible.
 */
using System.Collections;
using UnityEngine;

public class SelloAlquimicoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript sello;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(sello.objectName))
        {
            // A null object status is stored as an empty string. That matches neither branch in
            // Reset, so the seal's visibility is left as it is.
            Settings.sceneryObjects.Add(sello.objectName, new ObjetoEstado(sello.status ?? "", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        sello.RegisterStatus();

        if (Settings.sceneryObjects[sello.objectName].Status.Equals("INVISIBLE"))
        {
            sello.SetInteractiveAndVisibleOnScenery(false);
            sello.objetoMeditacionScript.SetTipoEsencia("custom");
        }
        else if (Settings.sceneryObjects[sello.objectName].Status.Equals("VISIBLE"))
        {
            sello.SetInteractiveAndVisibleOnScenery(true);
            sello.objetoMeditacionScript.SetTipoEsencia("abierta");
        }
    }

    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleSub());
    }

    private IEnumerator MakeVisibleSub()
    {
        Globals.punteroScript.SetPuntero("Puntero-espera");
        SoundManager.PlayOneShot("event:/FX/Objetos/RevelarAlquimia", true);

        sello.SetInteractiveAndVisibleOnScenery(true);
        sello.objetoMeditacionScript.SetTipoEsencia("abierta");

        // Waits until the meditation object deactivates before storing VISIBLE, saving the
        // achievement and releasing the interaction lock.
        yield return new WaitWhile(() => { return sello.objetoMeditacion.gameObject.activeSelf; });

        Settings.sceneryObjects[sello.objectName].SetStatus("VISIBLE", true, true);
        Settings.SaveAchievement("LOGRO_SELLO_ALQUIMICO");

        InterfacesCaminanteScript.interactionLock = false;
    }
}
