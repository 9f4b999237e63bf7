/*
 * Turns a blocked doorway into a usable passage once chalk is drawn on it, and keeps that result
 * across scene reloads. The blocked door, the entrance and the exit all depend on one status,
 * stored under the blocked door's name in Settings.sceneryObjects. Reset reads that status to
 * rebuild the scene, and the UsarTiza coroutine plays the drawing and then writes it. Both paths
 * apply the same changes, so they must be edited together.
 */
using System.Collections;
using UnityEngine;

public class EntradaBloqueadaScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript entradaBloqueada;
    public ObjetoScript entrada;
    public ObjetoScript salida;

    /// <summary>
    /// Adds an entry with an empty status for the blocked door only when none exists, so Reset can
    /// index it safely and a status already saved is kept.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(entradaBloqueada.objectName))
            Settings.sceneryObjects.Add(entradaBloqueada.objectName, new ObjetoEstado("", false));
    }

    public void Reset()
    {
        RegisterStatus();
        entradaBloqueada.RegisterStatus();
        entrada.RegisterStatus();
        salida.RegisterStatus();

        // Only the exact status string unlocks. An empty or any other status falls to the locked
        // branch, which removes the "usar" action and puts the exit back on its other text id.
        if ("COMBINADO_CON_ITIZA".Equals(Settings.sceneryObjects[entradaBloqueada.objectName].Status))
        {
            entradaBloqueada.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("itiza_puerta");
            entradaBloqueada.SetInteractiveOnScenery(false);
            entrada.objetoEscenarioScript.AddAction("usar");
            entrada.SetInteractiveOnScenery(true);
            salida.objetoEscenarioScript.AddAction("usar");
            salida.escenarioTextoId = "E17BQUE";
            salida.LoadDescriptions(true);
        }
        else
        {
            entradaBloqueada.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Transparent");
            entradaBloqueada.SetInteractiveOnScenery(true);
            entrada.objetoEscenarioScript.RemoveAction("usar");
            entrada.SetInteractiveOnScenery(false);
            salida.objetoEscenarioScript.RemoveAction("usar");
            salida.escenarioTextoId = "E8QUE";
            salida.LoadDescriptions(true);
        }
    }

    public void UsarTiza()
    {
        StartCoroutine(UsarTizaSub());
    }

    private IEnumerator UsarTizaSub()
    {
        // The waits pace the walker's telekinesis pose, the door animation and three chalk strokes
        // half a second apart, 4.8 seconds in all (0.3 + 0.5 + 1 + 0.5 + 0.5 + 2) before any state
        // changes.
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);
        entradaBloqueada.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("itiza_usar_puerta");
        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TrazoDeTiza", true);
        yield return new WaitForSeconds(2f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        entradaBloqueada.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("itiza_puerta");
        Globals.SetIdle();

        // Status is written only after the animation ends. The lines after it repeat the unlocked
        // branch of Reset, so both must stay in step.
        Settings.sceneryObjects[entradaBloqueada.objectName].SetStatus("COMBINADO_CON_ITIZA", true, true);
        entradaBloqueada.SetInteractiveOnScenery(false);
        entrada.objetoEscenarioScript.AddAction("usar");
        entrada.SetInteractiveOnScenery(true);

        salida.objetoEscenarioScript.AddAction("usar");
        salida.escenarioTextoId = "E17BQUE";
        salida.LoadDescriptions(true);
        // Clearing doing, setting ready, and lifting interactionLock and navigation hand control
        // back to the player; the same closing steps end every coroutine in these scripts.
        entradaBloqueada.objetoEscenarioScript.doing = false;
        entradaBloqueada.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
