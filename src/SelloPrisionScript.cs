/*
 * Drives a prison seal and its door. On reset it colours the seal and sets which item it accepts,
 * based on the seal's stored status, and UsarTarjeta plays a telekinesis card sequence that
 * unlocks the seal. The door opens only once both the Ord and Riot seals are unlocked. The
 * walker's pose depends on ZonasPrisionScript.zona, and clearing that zone at the end makes
 * ZonasPrisionScript re-apply its zone layout with the new statuses on its next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelloPrisionScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript puerta;
    public ObjetoScript sello;
    public GameObject tarjeta;
    public string idTarjeta;
    public Color colorDesactivado;
    public Color colorActivado;
    public string ministerio;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado("", puerta.ignoreMementoMori));
        if (!Settings.sceneryObjects.ContainsKey(sello.objectName))
            Settings.sceneryObjects.Add(sello.objectName, new ObjetoEstado(sello.status, sello.ignoreMementoMori));
    }

    public void Reset()
    {
        RegisterStatus();
        puerta.RegisterStatus();
        sello.RegisterStatus();

        // ACTIVADO accepts idTarjeta with the active colour; DESACTIVADO and DESBLOQUEADO accept
        // nothing, the latter keeping the active colour. Any other status leaves both colour and
        // item untouched.
        if ("DESACTIVADO".Equals(Settings.sceneryObjects[sello.objectName].Status))
        {
            sello.objetoEscenario.GetComponent<tk2dSprite>().color = colorDesactivado;
            sello.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else if ("ACTIVADO".Equals(Settings.sceneryObjects[sello.objectName].Status))
        {
            sello.objetoEscenario.GetComponent<tk2dSprite>().color = colorActivado;
            sello.objetoEscenarioScript.SetUsableWithObject(idTarjeta);
        }
        else if ("DESBLOQUEADO".Equals(Settings.sceneryObjects[sello.objectName].Status))
        {
            sello.objetoEscenario.GetComponent<tk2dSprite>().color = colorActivado;
            sello.objetoEscenarioScript.SetUsableWithObject(null);
        }
    }

    public void UsarTarjeta()
    {
        StartCoroutine(UsarTarjetaSub());
    }

    IEnumerator UsarTarjetaSub()
    {
        // From the corridor the walker faces up and uses the back animation; from any cell it
        // faces front.
        if (ZonasPrisionScript.zona.Equals("pasillo"))
            Globals.SetIdleUp();
        else
            Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play(ZonasPrisionScript.zona.Equals("pasillo") ? "Telekinesis/Back" : "Telekinesis/Front");

        yield return new WaitForSeconds(0.5f);
        tarjeta.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot("event:/FX/Escenarios/Oasis/DesbloquearSello");

        yield return new WaitForSeconds(1f);
        tarjeta.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        if (ZonasPrisionScript.zona.Equals("pasillo"))
            Globals.SetIdleUp();
        else
            Globals.SetIdle();

        sello.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);
        // Both variants of this ministry's seal are marked; for example, ministerio "Ord" unlocks
        // PrisionOrdSelloOrd and PrisionRiotSelloOrd.
        Settings.sceneryObjects["PrisionOrdSello" + ministerio].SetStatus("DESBLOQUEADO");
        Settings.sceneryObjects["PrisionRiotSello" + ministerio].SetStatus("DESBLOQUEADO");
        Settings.sceneryObjects[sello.objectName].SetStatus("DESBLOQUEADO");
        sello.objetoEscenarioScript.SetUsableWithObject(null);
        // The door opens only when the Ord set's Ord seal and the Riot set's Riot seal are both
        // unlocked, and its status is stored after its 0.6 s fade.
        if ("DESBLOQUEADO".Equals(Settings.sceneryObjects["PrisionOrdSelloOrd"].Status) && "DESBLOQUEADO".Equals(Settings.sceneryObjects["PrisionRiotSelloRiot"].Status))
        {
            SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaEnergiaAbrir");
            puerta.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

            yield return new WaitForSeconds(0.6f);
            Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA");
        }

        // An empty zone matches none of the four zones, so ZonasPrisionScript's next Update
        // re-runs the layout for wherever the walker stands, now with this seal hidden as
        // unlocked.
        ZonasPrisionScript.zona = "";
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        sello.objetoEscenarioScript.doing = false;
        sello.objetoEscenarioScript.ready = true;
    }
}
