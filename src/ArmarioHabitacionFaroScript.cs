/*
 * Runs a wardrobe saved under "ArmarioHabitacionFaro". "ABIERTO" shows the open renderer with no
 * "usar" action. Any other value, including the "" default, shows the closed one and offers
 * "usar". Open crossfades the renderers, saves "ABIERTO", then releases the lock and navigation.
 */
using System.Collections;
using UnityEngine;

public class ArmarioHabitacionFaroScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoEscenarioScript armario;
    public MeshRenderer abierto;
    public MeshRenderer cerrado;





    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("ArmarioHabitacionFaro"))
        {
            Settings.sceneryObjects.Add("ArmarioHabitacionFaro", new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        if ("ABIERTO".Equals(Settings.sceneryObjects["ArmarioHabitacionFaro"].Status))
        {
            abierto.enabled = true;
            cerrado.enabled = false;
            armario.RemoveAction("usar");
            armario.SetInteractiveOnScenery(false);
        }
        else
        {
            abierto.enabled = false;
            cerrado.enabled = true;
            armario.AddAction("usar");
            armario.SetInteractiveOnScenery(true);
        }
    }





    public void Open()
    {
        StartCoroutine(OpenSub());
    }

    private IEnumerator OpenSub()
    {
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.5f);

        Globals.caminanteAnimator.Play("Interact");
        yield return new WaitForSeconds(0.45f);

        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaAbrir", true);
        cerrado.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.25f);
        // The fade-out is applied at once to the open sprite before it is enabled and faded in.
        abierto.GetComponent<FadeOutScript>().SetInmediate();
        abierto.enabled = true;
        abierto.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.2f);

        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);

        // The closed renderer is disabled only after its fade-out has had 0.5 s (0.2 + 0.3) to
        // run.
        cerrado.enabled = false;

        armario.RemoveAction("usar");
        armario.SetInteractiveOnScenery(false);
        Settings.sceneryObjects["ArmarioHabitacionFaro"].SetStatus("ABIERTO", true, true);

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        armario.doing = false;
        armario.ready = true;
    }
}
