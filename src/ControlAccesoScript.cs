/*
 * Ties a card reader (control) to a platform and keeps their activated state in
 * Settings.sceneryObjects. Reset rebuilds the interactions from the stored status. UsarTarjeta
 * plays the card animation, writes "ACTIVADO" to both entries and applies the same state Reset
 * would.
 */
using System.Collections;
using UnityEngine;

public class ControlAccesoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript control, plataforma;
    public GameObject tarjeta, luces;
    public string idTarjeta;

    /// <summary>
    /// Adds an entry only when the objectName is missing, storing a null status as "". Repeated
    /// calls therefore keep any existing state.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(control.objectName))
        {
            Settings.sceneryObjects.Add(control.objectName, new ObjetoEstado(control.status ?? "", control.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(plataforma.objectName))
        {
            Settings.sceneryObjects.Add(plataforma.objectName, new ObjetoEstado(plataforma.status ?? "", plataforma.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        control.RegisterStatus();
        plataforma.RegisterStatus();

        // Only the control's status is checked. "" means not activated, and any other value counts
        // as activated.
        if ("".Equals(Settings.sceneryObjects[control.objectName].Status))
        {
            // Not activated: the control accepts the idTarjeta item, the platform has no "usar"
            // action and the lights are off.
            control.objetoEscenarioScript.SetUsableWithObject(idTarjeta);
            plataforma.objetoEscenarioScript.RemoveAction("usar");
            luces.SetActive(false);
        }
        else
        {
            control.objetoEscenarioScript.SetUsableWithObject(null);
            plataforma.objetoEscenarioScript.AddAction("usar");
            luces.SetActive(true);
        }
    }

    public void UsarTarjeta()
    {
        StartCoroutine(UsarTarjetaSub());
    }

    IEnumerator UsarTarjetaSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);

        tarjeta.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Oasis/ActivarPlataforma", true);
        luces.SetActive(true);
        yield return new WaitForSeconds(1);

        tarjeta.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();

        // Both statuses are stored so a later Reset takes the activated branch and rebuilds
        // exactly the state set below.
        Settings.sceneryObjects[control.objectName].SetStatus("ACTIVADO", true, true);
        Settings.sceneryObjects[plataforma.objectName].SetStatus("ACTIVADO", true, true);
        control.objetoEscenarioScript.SetUsableWithObject(null);
        plataforma.objetoEscenarioScript.AddAction("usar");
        // Frees the control and the global locks so the player can act again.
        control.objetoEscenarioScript.doing = false;
        control.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
