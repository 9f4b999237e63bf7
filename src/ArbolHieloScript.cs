/*
 * Plays a listening sequence on a scenery object, then records what was heard. It zooms and raises
 * the camera, shows the object's aura and effect, and plays each entry of sonidos, waiting the
 * matching entry of duraciones. It then marks the object as listened in Settings.sceneryObjects
 * and stores its formula in Settings.formulas. Control returns to the player only after the camera
 * is reset. objetoEscenarioScript is cached in Start, so Execute relies on Start having run.
 */
using System.Collections;
using UnityEngine;

public class ArbolHieloScript : MonoBehaviour, IEventoSonido
{
    /// <summary>
    /// Paired by index with duraciones, which needs at least as many entries as sonidos.
    /// </summary>
    public string[] sonidos;
    public float[] duraciones;
    public string formula;
    public Transform listenPoint;

    private ObjetoEscenarioScript objetoEscenarioScript;

    public string[] GetEventosSonido()
    {
        return sonidos;
    }

    private void Start()
    {
        objetoEscenarioScript = GetComponent<ObjetoEscenarioScript>();
    }

    public void Execute()
    {
        StartCoroutine(ExecuteSub());
    }

    private IEnumerator ExecuteSub()
    {
        // The walker idles facing listenPoint when one is assigned, otherwise this object.
        if (listenPoint != null)
        {
            Globals.SetIdleAuto(listenPoint);
        }
        else
        {
            Globals.SetIdleAuto(transform);
        }

        Globals.zoomScript.Zoom(0.7f, 0.4f);
        // IsActive is passed as the wait condition, so each camera step finishes before the next
        // one starts.
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        Globals.moveCamScript.Move(new Vector2(0f, 1.4f), 1.0f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        objetoEscenarioScript.aura.SetActive(true);
        objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        objetoEscenarioScript.efectos.SetActive(true);
        objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoTercerOido");

        for (int i = 0; i < sonidos.Length; i++)
        {
            SoundManager.PlayOneShot(sonidos[i], true);
            // Each sound gets its own wait, so the total sequence length is the sum of duraciones.
            yield return new WaitForSeconds(duraciones[i]);
        }

        objetoEscenarioScript.efectos.SetActive(false);
        objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        objetoEscenarioScript.aura.SetActive(false);

        // añadir el estado al objeto escenario
        Settings.sceneryObjects[objetoEscenarioScript.objScript.objectName].listened = true;

        // añadir la fórmula
        if (formula != null && !formula.Equals("") && !Settings.forgedObjects.Contains(formula))
        {
            ObjetoScript objetoScript = GetComponent<ObjetoEscenarioScript>().objScript;
            string meditationObjectName = string.IsNullOrEmpty(objetoScript.meditationObjectName) ? objetoScript.objectName : objetoScript.meditationObjectName;

            if (Settings.formulas.ContainsKey(formula))
            {
                // Overwriting an existing formula refreshes its value without requesting an
                // autosave; only a newly added formula sets autosave.
                Settings.formulas[formula] = objetoScript.objectName + "#" + meditationObjectName + "#" + objetoScript.escenarioTextoId + "#" + Settings.scenery;
            }
            else
            {
                Settings.formulas.Add(formula, objetoScript.objectName + "#" + meditationObjectName + "#" + objetoScript.escenarioTextoId + "#" + Settings.scenery);
                Settings.autosave = true;
            }
        }

        Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1.0f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        Globals.zoomScript.Zoom(1.0f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // Clearing doing and setting ready lets the object be used again once the navigation and
        // interaction locks are lifted.
        objetoEscenarioScript.doing = false;
        objetoEscenarioScript.ready = true;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }
}
