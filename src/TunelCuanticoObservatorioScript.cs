/*
 * Teleports the walker from this observatory tunnel to "Gnodromo/Exterior". It plays light and
 * fade effects, stops ambient sound and music, and records the starting scenery and position in
 * "TunelCuanticoRegistro". It then resets the old scenery, initialises the new one and hands off
 * to the Gnodromo tunnel's Llegada. IsEssenceActive reports whether the tunnel's status is
 * "ACTIVADO".
 */
using System.Collections;
using UnityEngine;

public class TunelCuanticoObservatorioScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript tunel;
    public ObjetoEscenarioScript tunelScript;
    public GameObject campo;
    public TunelCuanticoGnodromoScript tunelGnodromo;
    public Transform posicionGnodromo;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(tunel.objectName))
        {
            Settings.sceneryObjects.Add(tunel.objectName, new ObjetoEstado("", tunel.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
    }

    public void Usar()
    {
        StartCoroutine(UsarSub());
    }

    private IEnumerator UsarSub()
    {
        Globals.teletransporteEscenario = true;
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Entorno/LuzTeleportador", true);
        campo.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportOut", true);
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        campo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.1f);
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        // Stored as scenery#x#y, for example "Forestal/Palpito/Exterior#3.5#-1.2". This key is
        // read without a check, so it has to be registered before Usar runs.
        Settings.sceneryObjects["TunelCuanticoRegistro"].SetStatus(
            Settings.scenery + "#" + Globals.caminante.transform.position.x + "#"
            + Globals.caminante.transform.position.y, true, true);

        // The old scenery is reset while Settings.scenery still names it. The walker is then
        // moved, and the new scenery is initialised by looking up the updated value.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Settings.scenery = "Gnodromo/Exterior";
        Globals.caminante.transform.position = Globals.Vector3To2D(posicionGnodromo.position);
        EscenariosScript.dictionary[Settings.scenery].Init();
        tunelGnodromo.Llegada();

        tunelScript.doing = false;
        tunelScript.ready = true;
    }

    public bool IsEssenceActive()
    {
        // Registration starts the status at "", so this returns false until the status is exactly
        // "ACTIVADO".
        return "ACTIVADO".Equals(Settings.sceneryObjects[tunel.objectName].Status);
    }
}
