/*
 * Handles the weed that blocks the mirror. Until its status is COMBINADO_CON_IDAGA, the weed is
 * shown and interactive and the espejo is not interactive; after that, the reverse. UsarDaga runs
 * a timed coroutine: two dagger animations, a weed fade-out, then the status change. It then asks
 * lagoAmbar to refresh and activate navigation, because the lake's navigation choice depends on
 * the "MalezaEspejo" status.
 */
using System.Collections;
using UnityEngine;

public class MalezaEspejoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript malezaEspejo;
    public GameObject daga1;
    public GameObject daga2;
    public ObjetoEscenarioScript espejo;
    public LagoAmbarScript lagoAmbar;
    
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(malezaEspejo.objectName))
        {
            // LagoAmbarScript also registers "MalezaEspejo" with "" and true. If objectName is
            // that key, whichever registers first sets the starting status.
            Settings.sceneryObjects.Add(malezaEspejo.objectName, new ObjetoEstado(malezaEspejo.status ?? "", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();

        if ("COMBINADO_CON_IDAGA".Equals(Settings.sceneryObjects[malezaEspejo.objectName].Status))
        {
            malezaEspejo.SetInteractiveAndVisibleOnScenery(false);
            espejo.SetInteractiveOnScenery(true);
        }
        else
        {
            malezaEspejo.SetInteractiveAndVisibleOnScenery(true);
            espejo.SetInteractiveOnScenery(false);
        }
    }

    public void UsarDaga()
    {
        StartCoroutine(UsarDagaSub());
    }
    
    private IEnumerator UsarDagaSub()
    {
        Globals.SetIdleAuto(transform);
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);

        // A walker above the object plays Front; a walker below it, or at the same height, plays
        // Back.
        if (Globals.caminante.transform.position.y > transform.position.y)
            Globals.caminanteAnimator.Play("Telekinesis/Front");
        else
            Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);
        daga1.SetActive(true);
        daga1.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarMaleza", true);

        // The sequence totals 0.3 + 0.5 + 3 + 3 + 0.6 = 7.4 seconds before control is returned.
        yield return new WaitForSeconds(3f);
        daga1.SetActive(false);
        daga2.SetActive(true);
        daga2.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarMaleza", true);
        
        yield return new WaitForSeconds(3f);
        daga2.SetActive(false);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        malezaEspejo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        Globals.SetIdle();
        // The status must be set before RefreshNavigations, which reads "MalezaEspejo" to choose
        // an Espejo navigation.
        Settings.sceneryObjects[malezaEspejo.objectName].SetStatus("COMBINADO_CON_IDAGA", true, true);
        malezaEspejo.SetInteractiveAndVisibleOnScenery(false);
        espejo.SetInteractiveOnScenery(true);
        lagoAmbar.RefreshNavigations();
        lagoAmbar.ActivateNavigation();
        malezaEspejo.objetoEscenarioScript.doing = false;
        malezaEspejo.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
