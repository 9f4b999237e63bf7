/*
 * Handles the two-way passage between an outdoor scenery and an underground one. Going in,
 * UsarEntrada walks the walker upward under forced navigation while its sprite fades out, fades
 * the screen to black, switches to the fixed scenery "Nevada/AbismoInsondable" and calls
 * LlegadaSubterraneo on scriptDestino. Going out, UsarSalida fades to black, switches to
 * "Nevada/ZonaQue/Exterior" and calls LlegadaExterior, which walks the walker downward as it fades
 * in. Each arrival restores the new scenery's sound and releases the interaction and navigation
 * locks.
 */
using System.Collections;
using UnityEngine;

public class EntradaSubterraneoScript : MonoBehaviour
{
    public ObjetoScript entrada;
    public EntradaSubterraneoScript scriptDestino;
    public Transform posicionDestino;

    public void UsarEntrada()
    {
        StartCoroutine(UsarEntradaSub());
    }

    private IEnumerator UsarEntradaSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);
        // The sprite is drawn at sorting order 1 only while it is forced upward, then set back to
        // 0.
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
        Globals.teletransporteEscenario = true;
        // These three flags drive the walker upward for 0.6 seconds without position checks. They
        // are cleared together afterwards, and any one left set would keep navigation forced.
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceUp = true;
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        NavegacionScript.forceUp = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.1f);

        // Reset runs before Settings.scenery changes, so the scenery being left is the one reset;
        // the destination is then initialised by its key.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = Globals.Vector3To2D(posicionDestino.position);
        Settings.scenery = "Nevada/AbismoInsondable";
        EscenariosScript.dictionary[Settings.scenery].Init();
        entrada.objetoEscenarioScript.doing = false;
        entrada.objetoEscenarioScript.ready = true;

        scriptDestino.LlegadaSubterraneo();
    }

    public void LlegadaSubterraneo()
    {
        StartCoroutine(LLegadaSubterraneoSub());
    }

    private IEnumerator LLegadaSubterraneoSub()
    {
        // The sprite was faded out on the way in, so it is made visible at once before the black
        // filter fades away.
        Globals.caminanteSprite.GetComponent<FadeInScript>().SetInmediate();
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(1f);
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarSalida()
    {
        StartCoroutine(UsarSalidaSub());
    }

    private IEnumerator UsarSalidaSub()
    {
        Globals.teletransporteEscenario = true;
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);

        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.1f);

        // The sprite is hidden at once here, so LlegadaExterior can fade it in as the walker comes
        // up.
        Globals.caminanteSprite.GetComponent<FadeOutScript>().SetInmediate();
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = Globals.Vector3To2D(posicionDestino.position);
        Settings.scenery = "Nevada/ZonaQue/Exterior";
        EscenariosScript.dictionary[Settings.scenery].Init();
        entrada.objetoEscenarioScript.doing = false;
        entrada.objetoEscenarioScript.ready = true;

        scriptDestino.LlegadaExterior();
    }

    public void LlegadaExterior()
    {
        StartCoroutine(LlegadaExteriorSub());
    }

    private IEnumerator LlegadaExteriorSub()
    {
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(0.5f);

        // Same as the entry path but downward: forced movement for 0.6 seconds at sorting order 1,
        // then every flag is cleared before control returns.
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceDown = true;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
        NavegacionScript.forceDown = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;

        Globals.SetIdle();
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
