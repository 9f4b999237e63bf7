/*
 * Runs underground travel from a tunnel. UsarMapa opens the tunnel map interface with no origin
 * tunnel; Viajar and Regresar run the departure (walk up, fade to black) and pass the destination
 * to that interface; Llegar runs the arrival at the destination. Regresar uses the transport id
 * last stored under "TransporteSubterraneo". The forced-navigation flags are raised for each walk
 * and lowered before the next step, and Globals.teletransporteEscenario stays true from departure
 * until the arrival finishes.
 */
using System.Collections;
using UnityEngine;

public class TunelPrincipalGuaridaScript : MonoBehaviour
{
    [HideInInspector]
    public ObjetoScript objScript;

    private void Awake()
    {
        // Uses the ObjetoScript on this object when none is assigned.
        if (objScript == null)
        {
            objScript = GetComponent<ObjetoScript>();
        }
    }

    public void UsarMapa()
    {
        Globals.interfazTuneles.SetActive(true);
        // Clears the static origin tunnel before the interface opens.
        InterfazTunelesScript.tunel = null;
        Globals.interfazTuneles.GetComponent<InterfazTunelesScript>().AbrirInterfaz();
    }

    public void Viajar(string destino)
    {
        StartCoroutine(ViajarSub(destino));
    }

    public void Regresar()
    {
        StartCoroutine(ViajarSub(Settings.sceneryObjects["TransporteSubterraneo"].Status));
    }

    /// <summary>
    /// Walks up for 1.5 s, stops ambient sound and music, and fades to black over 0.6 s. It then
    /// resets the scenery being left before asking the tunnel interface to arrive at the
    /// destination.
    /// </summary>
    private IEnumerator ViajarSub(string destino)
    {
        Globals.teletransporteEscenario = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forceUp = true;
        yield return new WaitForSeconds(1.5f);
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        NavegacionScript.forceUp = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.SetIdle();
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.interfazTuneles.GetComponent<InterfazTunelesScript>().Llegar(destino, null);
        objScript.objetoEscenarioScript.doing = false;
        objScript.objetoEscenarioScript.ready = true;
    }

    public void Llegar(string transportId)
    {
        StartCoroutine(LlegarSub(transportId));
    }

    /// <summary>
    /// Crawl sound, then after 2 s a forced walk down while the black filter fades out. The ambient
    /// sound and music of the now current scenery are restored, and 1.5 s later control is handed
    /// back.
    /// </summary>
    private IEnumerator LlegarSub(string transportId)
    {
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Arrastrarse", true);
        yield return new WaitForSeconds(2f);
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forceDown = true;
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(1.5f);
        NavegacionScript.forceDown = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.SetIdle();

        // The first arrival at a transport id registers it as "ON" and refreshes the map; later
        // arrivals skip this.
        if(!Settings.sceneryObjects.ContainsKey(transportId))
        {
            Settings.sceneryObjects.Add(transportId, new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
        }

        // Stores the last transport id used, which Regresar later travels back to.
        if (!Settings.sceneryObjects.ContainsKey("TransporteSubterraneo"))
        {
            Settings.sceneryObjects.Add("TransporteSubterraneo", new ObjetoEstado(transportId, false));
        }
        else
        {
            Settings.sceneryObjects["TransporteSubterraneo"].SetStatus(transportId, true, false);
        }

        // Autosave is requested only after both transport entries are updated.
        Settings.autosave = true;

        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
