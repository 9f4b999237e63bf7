/*
 * Controls a maintenance cabinet that the broom stick opens, uncovering a lens. Progress is stored
 * in Settings.sceneryObjects under "ArmarioMantenimiento" and "LenteEquinoccio". Reset rebuilds
 * visibility and usability from those entries, OpenWithStick plays the opening and saves it, and
 * CogerLente records that the lens was picked up.
 */
using System.Collections;
using UnityEngine;

public class ArmarioMantenimientoScript : MonoBehaviour, IObjetoDinamico
{
    public GameObject paloEscoba;
    public ObjetoEscenarioScript armario;
    public ObjetoScript lente;

    public void RegisterStatus()
    {
        // Adds both entries with an empty status only if they are missing, so saved progress is
        // never overwritten.
        if (!Settings.sceneryObjects.ContainsKey("ArmarioMantenimiento"))
        {
            Settings.sceneryObjects.Add("ArmarioMantenimiento", new ObjetoEstado("", false));
        }

        if (!Settings.sceneryObjects.ContainsKey("LenteEquinoccio"))
        {
            Settings.sceneryObjects.Add("LenteEquinoccio", new ObjetoEstado("", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        // Opened: the lens shows only if it has not been picked up, the cabinet is visible and
        // takes no item. Otherwise the cabinet is hidden, the lens is hidden, and the cabinet
        // accepts PaloEscoba.
        if ("COMBINADO_CON_IPALO".Equals(Settings.sceneryObjects["ArmarioMantenimiento"].Status))
        {
            if ("RECOGIDO".Equals(Settings.sceneryObjects["LenteEquinoccio"].Status))
            {
                lente.SetInteractiveAndVisibleOnScenery(false);
            }
            else
            {
                lente.SetInteractiveAndVisibleOnScenery(true);
            }
            armario.SetVisibleOnScenery(true);
            armario.SetUsableWithObject(null);
            paloEscoba.SetActive(false);
        }
        else
        {
            lente.SetInteractiveAndVisibleOnScenery(false);
            armario.SetVisibleOnScenery(false);
            armario.SetUsableWithObject("PaloEscoba");
            paloEscoba.SetActive(false);
        }
    }

    public void OpenWithStick()
    {
        StartCoroutine(OpenWithStickSub());
    }

    private IEnumerator OpenWithStickSub()
    {
        Globals.SetIdleRight();
        // The lens and cabinet are made visible only after SetInmediate on their FadeOutScript;
        // they fade in later, after the stick animation.
        lente.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        lente.SetInteractiveAndVisibleOnScenery(true);
        armario.GetComponent<FadeOutScript>().SetInmediate();
        armario.SetVisibleOnScenery(true);
        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(0.5f);

        paloEscoba.SetActive(true);
        paloEscoba.GetComponent<tk2dSpriteAnimator>().Play("Ipalo_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/PaloEscoba");
        yield return new WaitForSeconds(1.5f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
        Globals.SetIdleRight();
        paloEscoba.GetComponent<tk2dSpriteAnimator>().Play("Ipalo_suelo");
        paloEscoba.SetActive(false);
        SoundManager.PlayOneShot("event:/FX/Escenarios/Antano/TaquillaAbrir");
        armario.GetComponent<FadeInScript>().enabled = true;
        lente.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        // Forces the walker to step left for 0.3 s, then waits one end of frame before saving the
        // result.
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceLeft = true;
        yield return new WaitForSeconds(0.3f);
        NavegacionScript.forceLeft = false;
        yield return new WaitForEndOfFrame();

        // The status is saved and the stick is taken from the inventory only once the animation
        // has played through.
        Settings.sceneryObjects["ArmarioMantenimiento"].SetStatus("COMBINADO_CON_IPALO");
        Settings.inventoryObjects.Remove("PaloEscoba");

        // ANIMACION FINAL COMPLETADA
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        armario.SetUsableWithObject(null);
        armario.doing = false;
        armario.ready = true;
    }

    public void CogerLente()
    {
        // The lens status and achievement progress are recorded only when the inventory has room;
        // otherwise this method does nothing.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects["LenteEquinoccio"].SetStatus("RECOGIDO");
            AchievementsManager.AddProgress("LOGRO_4LENTES", "LenteEquinoccio");
        }
    }
}
