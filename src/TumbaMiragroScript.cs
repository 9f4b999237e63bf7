/*
 * Moves a grave through three stored states, "ENTERRADO", "DESENTERRADO" and "NOTA_VISIBLE", one
 * step for each Desenterrar call. Reset sets the open-grave visuals with SetInmediate and sets the
 * grave's "usar" action and the note's interactivity from the state. Each dig coroutine plays the
 * walker animation, fades in the matching visual and releases the busy flags. IsEssenceActive is
 * true once the grave is open.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Tumba Miragro
   - Nota
*/
public class TumbaMiragroScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript tumba;
    public ObjetoScript nota;
    public GameObject tumbaAbierta;
    public GameObject tumbaAbiertaNota;

    public void RegisterStatus()
    {
        // A new entry starts as "ENTERRADO"; an existing status is kept.
        if (!Settings.sceneryObjects.ContainsKey("TumbaMiragro"))
        {
            Settings.sceneryObjects.Add("TumbaMiragro", new ObjetoEstado("ENTERRADO"));
        };
    }

    public void Reset()
    {
        RegisterStatus();

        // Reset calls SetInmediate on the fade components, while the dig coroutines enable them to
        // play.
        if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("ENTERRADO"))
        {
            tumba.objetoEscenarioScript.AddAction("usar");
            nota.SetInteractiveOnScenery(false);
            tumbaAbierta.GetComponent<FadeOutScript>().SetInmediate();
            tumbaAbiertaNota.GetComponent<FadeOutScript>().SetInmediate();
        }
        else if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("DESENTERRADO"))
        {
            // "usar" stays available in this state so a second dig can uncover the note.
            tumba.objetoEscenarioScript.AddAction("usar");
            nota.SetInteractiveOnScenery(false);
            tumbaAbierta.GetComponent<FadeInScript>().SetInmediate();
            tumbaAbiertaNota.GetComponent<FadeOutScript>().SetInmediate();
        }
        else if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("NOTA_VISIBLE"))
        {
            tumba.objetoEscenarioScript.RemoveAction("usar");
            nota.SetInteractiveOnScenery(true);
            tumbaAbierta.GetComponent<FadeInScript>().SetInmediate();
            tumbaAbiertaNota.GetComponent<FadeInScript>().SetInmediate();
        }
    }

    public void Desenterrar()
    {
        // The status is saved before the coroutine starts. Example: the first call moves ENTERRADO
        // to DESENTERRADO, the second moves it to NOTA_VISIBLE, and a third call, or any other
        // status, does nothing.
        if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("ENTERRADO"))
        {
            Settings.sceneryObjects["TumbaMiragro"].SetStatus("DESENTERRADO", true, true);
            StartCoroutine(DesenterrarSub());
        }
        else if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("DESENTERRADO"))
        {
            Settings.sceneryObjects["TumbaMiragro"].SetStatus("NOTA_VISIBLE", true, true);
            StartCoroutine(DesenterrarNotaSub());
        }
    }

    /// <summary>
    /// Unlike the note dig, this keeps "usar" on the grave so it can be dug again.
    /// </summary>
    private IEnumerator DesenterrarSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        // The walker is flipped for the interact animation, then unflipped and turned to face up.
        Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Interact");

        yield return new WaitForSeconds(1f);

        Globals.FlipWanderer(false);
        Globals.SetIdleUp();

        SoundManager.PlayOneShot("event:/FX/Escenarios/Fronda/DesenterrarTumba");

        tumbaAbierta.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1.5f);

        tumba.objetoEscenarioScript.doing = false;
        tumba.objetoEscenarioScript.ready = true;

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    private IEnumerator DesenterrarNotaSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Interact");

        yield return new WaitForSeconds(1f);

        Globals.FlipWanderer(false);
        Globals.SetIdleUp();

        SoundManager.PlayOneShot("event:/FX/Escenarios/Fronda/DesenterrarNota");

        tumbaAbiertaNota.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        // Tumba desactiva acción de flecha usar
        tumba.objetoEscenarioScript.RemoveAction("usar");

        // Nota se vuelve interactuable
        nota.SetInteractiveOnScenery(true);

        tumba.objetoEscenarioScript.doing = false;
        tumba.objetoEscenarioScript.ready = true;

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public bool IsEssenceActive()
    {
        // Both later states count as active; "ENTERRADO" and any other status return false.
        return Settings.sceneryObjects["TumbaMiragro"].Status.Equals("DESENTERRADO")
            || Settings.sceneryObjects["TumbaMiragro"].Status.Equals("NOTA_VISIBLE");
    }
}
