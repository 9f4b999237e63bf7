/*
 * Works like a card reader but with a lever. The control's stored status decides the state: a
 * usable lever shown down, or a spent lever shown up with the platform's "usar" action enabled.
 * UsarPalanca animates the pull, flips the sprite, stores "ACTIVADO" for both objects and releases
 * the locks.
 */
using System.Collections;
using UnityEngine;

public class MecanismoAccesoPrisionScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript control, plataforma;
    public string ministerio;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(control.objectName))
        {
            Settings.sceneryObjects.Add(control.objectName, new ObjetoEstado(control.status ?? "", control.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(plataforma.objectName))
        {
            Settings.sceneryObjects.Add(plataforma.objectName, new ObjetoEstado(plataforma.status ?? "", plataforma.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        control.RegisterStatus();
        plataforma.RegisterStatus();

        // Only an empty control status counts as unpulled; any other value gives the pulled state.
        if ("".Equals(Settings.sceneryObjects[control.objectName].Status))
        {
            control.objetoEscenarioScript.AddAction("usar");
            plataforma.objetoEscenarioScript.RemoveAction("usar");
            // The sprite name is built from ministerio. For example, ministerio "A" gives
            // "MinisterioAPalancaAccesoPrisionAbajo".
            control.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Ministerio" + ministerio + "PalancaAccesoPrisionAbajo");
        }
        else
        {
            control.objetoEscenarioScript.RemoveAction("usar");
            plataforma.objetoEscenarioScript.AddAction("usar");
            control.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Ministerio" + ministerio + "PalancaAccesoPrisionArriba");
        }
    }

    public void UsarPalanca()
    {
        StartCoroutine(UsarPalancaSub());
    }
    
    IEnumerator UsarPalancaSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("InteractUp");
        yield return new WaitForSeconds(0.45f);

        // The sprite flips to "Arriba" 0.45 s into the pull animation, before the status is
        // stored.
        control.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Ministerio" + ministerio + "PalancaAccesoPrisionArriba");
        SoundManager.PlayOneShot("event:/FX/Escenarios/Faro/Palanca", true);
        yield return new WaitForSeconds(0.45f);

        Globals.SetIdle();
        // Storing "ACTIVADO" sends a later Reset into its else branch, which matches the state set
        // just below.
        Settings.sceneryObjects[control.objectName].SetStatus("ACTIVADO", true, true);
        Settings.sceneryObjects[plataforma.objectName].SetStatus("ACTIVADO", true, true);
        control.objetoEscenarioScript.RemoveAction("usar");
        plataforma.objetoEscenarioScript.AddAction("usar");
        control.objetoEscenarioScript.doing = false;
        control.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
