/*
 * Runs a prison door that accepts "LlavePlata" until that object has been used on it, after which
 * its status in Settings.sceneryObjects is "COMBINADO_CON_ILLAVE". Reset sets the usable object
 * from the stored status, and AbrirPuerta plays the key animation, fades the door out, stores the
 * status and releases the locks.
 */
using System.Collections;
using UnityEngine;
using System;

public class PuertaPrisionScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript puerta;
    public GameObject llavePlata;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
        {
            // Adds an entry with an empty status only if none exists, so a stored status survives.
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado("", puerta.ignoreMementoMori));
        }
    }

    public void Reset()
	{
        RegisterStatus();
        puerta.RegisterStatus();
        // Any other status, including an empty one, leaves the door usable with "LlavePlata".
        if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else
        {
            puerta.objetoEscenarioScript.SetUsableWithObject("LlavePlata");
        }
    }

    public void AbrirPuerta()
    {
        StartCoroutine(AbrirPuertaSub());
    }

    private IEnumerator AbrirPuertaSub()
    {
        // In the "pasillo" zone the walker faces up and plays Telekinesis/Back; in any other zone
        // the walker faces front.
        if (ZonasPrisionScript.zona.Equals("pasillo"))
        {
            Globals.SetIdleUp();
        }
        else
        {
            Globals.SetIdle();
        }
        yield return new WaitForSeconds(.5f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play(ZonasPrisionScript.zona.Equals("pasillo") ? "Telekinesis/Back" : "Telekinesis/Front");
        yield return new WaitForSeconds(.5f);
        llavePlata.SetActive(true);
        llavePlata.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        llavePlata.GetComponent<tk2dSpriteAnimator>().Play("Illave_usar");
        // The timed steps add up to 6.1 seconds before the status is written.
        yield return new WaitForSeconds(1.7f);
        SoundManager.PlayOneShot("event:/FX/Objetos/LlavePlata");
        yield return new WaitForSeconds(1.6f);
        llavePlata.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
        if (ZonasPrisionScript.zona.Equals("pasillo"))
        {
            Globals.SetIdleUp();
        }
        else
        {
            Globals.SetIdle();
        }
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaEnergiaAbrir");
        puerta.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        // The status is written only after the door has faded out.
        Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_ILLAVE", true, true);
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        // Clearing the zone means that a later run with no new zone takes the path that is not
        // "pasillo".
        ZonasPrisionScript.zona = "";
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }
}
