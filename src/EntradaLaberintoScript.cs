/*
 * Moves the walker from one maze entrance to a linked entrance in another scenery, with a
 * ground-teleport animation and a fade through black. UsarEntrada runs on the source component and
 * ends by calling Llegada on scriptDestino. Llegada fades back in, restores sound and returns
 * control. teletransporteEscenario stays true for the whole trip.
 */
using System.Collections;
using UnityEngine;

public class EntradaLaberintoScript : MonoBehaviour
{
    public ObjetoScript entrada;
    public EntradaLaberintoScript scriptDestino;
    public string escenarioDestino;
    public Transform posicionDestino;

    public void UsarEntrada()
    {
        StartCoroutine(UsarEntradaSub());
    }

    private IEnumerator UsarEntradaSub()
    {
        Globals.teletransporteEscenario = true;
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("TeleportGround");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportGround", true);
        yield return new WaitForSeconds(3f);
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.1f);

        Globals.SetIdle();
        // The old scenery is reset while Settings.scenery still names it; only then is the key
        // switched to escenarioDestino and the new scenery initialised, so swapping these lines
        // would reset the wrong one.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = Globals.Vector3To2D(posicionDestino.position);
        Settings.scenery = escenarioDestino;
        EscenariosScript.dictionary[Settings.scenery].Init();
        entrada.objetoEscenarioScript.doing = false;
        entrada.objetoEscenarioScript.ready = true;

        scriptDestino.Llegada();
    }

    public void Llegada()
    {
        StartCoroutine(LlegadaSub());
    }

    private IEnumerator LlegadaSub()
    {
        Globals.caminanteSprite.GetComponent<FadeInScript>().SetInmediate();
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        // Ambient sound and music are read from the scenery switched to in UsarEntradaSub, so
        // Llegada must only run after that switch.
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(1f);
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
