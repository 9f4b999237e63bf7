/*
 * Tracks the amber lake scenery's three statuses in Settings.sceneryObjects: the lake's own,
 * "MalezaEspejo" and "PuzzleCande". From them it picks one of eight navigation objects and wires
 * it into the arrival and departure transitions and into this scenery's EscenariosScript entry.
 * Activate runs a timed coroutine that sets the lake to COMBINADO_CON_ICRONO, plays the Cronopason
 * effect and then refreshes and enables navigation. ReajustarTransiciones rebuilds both transition
 * arrays by walking the active scene, and ObtenerTransiciones lists them as text. RegisterStatus
 * must run before RefreshNavigations, which reads the keys unchecked, and RefreshNavigations must
 * run before ActivateNavigation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LagoAmbarScript : MonoBehaviour, IObjetoDinamico, IAjusteTransiciones
{
    /// <summary>
    /// Its objectName keys the lake status in Settings.sceneryObjects, and its escenario keys the
    /// entry in EscenariosScript.dictionary.
    /// </summary>
    public ObjetoScript lago;
    public GameObject cronopason;
    public GameObject navegacionInicio;
    public GameObject navegacionLago;
    public GameObject navegacionRemanso;
    public GameObject navegacionRemansoLago;
    public GameObject navegacionEspejo;
    public GameObject navegacionEspejoLago;
    public GameObject navegacionEspejoRemanso;
    public GameObject navegacionEspejoRemansoLago;
    /// <summary>
    /// RefreshNavigations writes navegacionOn and caminoOn on each arrival transition, and
    /// navegacionOff and caminoOff on each departure transition.
    /// </summary>
    public Transicion[] transicionesLlegada;
    public Transicion[] transicionesSalida;

    /// <summary>
    /// Set only by RefreshNavigations and null until then, so ActivateNavigation called earlier
    /// would dereference null.
    /// </summary>
    private GameObject navegacionActiva;

    /// <summary>
    /// Adds only missing keys, so repeated calls keep statuses already set. The lake starts from
    /// its own status, or "" when that is null.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(lago.objectName))
        {
            Settings.sceneryObjects.Add(lago.objectName, new ObjetoEstado(lago.status ?? "", lago.ignoreMementoMori));
        }
        if (!Settings.sceneryObjects.ContainsKey("MalezaEspejo"))
        {
            Settings.sceneryObjects.Add("MalezaEspejo", new ObjetoEstado("", true));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuzzleCande"))
        {
            Settings.sceneryObjects.Add("PuzzleCande", new ObjetoEstado("", false));
        }
    }

    /// <summary>
    /// Registers the statuses first because RefreshNavigations and the check below index the
    /// dictionary without testing for the key.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        lago.RegisterStatus();
        RefreshNavigations();

        // When the lake has been combined, it is shown and needs no object. Otherwise it is hidden
        // and can only be used with "Cronopason".
        if("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[lago.objectName].Status))
        {
            lago.SetVisibleOnScenery(true);
            lago.objetoEscenarioScript.SetUsableWithObject(null);
        }
        else
        {
            lago.SetVisibleOnScenery(false);
            lago.objetoEscenarioScript.SetUsableWithObject("Cronopason");
        }
    }

    /// <summary>
    /// Every navigation and its caminos are switched off first. Only the chosen one is switched
    /// back on, later, by ActivateNavigation.
    /// </summary>
    public void RefreshNavigations()
    {
        navegacionInicio.SetActive(false);
        navegacionInicio.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionLago.SetActive(false);
        navegacionLago.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionRemanso.SetActive(false);
        navegacionRemanso.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionRemansoLago.SetActive(false);
        navegacionRemansoLago.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionEspejo.SetActive(false);
        navegacionEspejo.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionEspejoLago.SetActive(false);
        navegacionEspejoLago.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionEspejoRemanso.SetActive(false);
        navegacionEspejoRemanso.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionEspejoRemansoLago.SetActive(false);
        navegacionEspejoRemansoLago.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);

        // Three yes/no statuses give eight cases. For example, weed cut, PuzzleCande not RESUELTO
        // and lake combined selects navegacionEspejoLago. With none of the three set,
        // navegacionInicio is selected.
        if ("COMBINADO_CON_IDAGA".Equals(Settings.sceneryObjects["MalezaEspejo"].Status))
        {
            if ("RESUELTO".Equals(Settings.sceneryObjects["PuzzleCande"].Status))
            {
                if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[lago.objectName].Status))
                    navegacionActiva = navegacionEspejoRemansoLago;
                else
                    navegacionActiva = navegacionEspejoRemanso;
            }
            else
            {
                if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[lago.objectName].Status))
                    navegacionActiva = navegacionEspejoLago;
                else
                    navegacionActiva = navegacionEspejo;
            }
        }
        else
        {
            if ("RESUELTO".Equals(Settings.sceneryObjects["PuzzleCande"].Status))
            {
                if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[lago.objectName].Status))
                    navegacionActiva = navegacionRemansoLago;
                else
                    navegacionActiva = navegacionRemanso;
            }
            else
            {
                if ("COMBINADO_CON_ICRONO".Equals(Settings.sceneryObjects[lago.objectName].Status))
                    navegacionActiva = navegacionLago;
                else
                    navegacionActiva = navegacionInicio;
            }
        }

        // Arriving in this scenery switches the chosen navigation on, and leaving switches it off,
        // so the transitions always match the current statuses.
        foreach (Transicion transicion in transicionesLlegada)
        {
            transicion.navegacionOn = navegacionActiva;
            transicion.caminoOn = navegacionActiva.GetComponent<NavegacionScript>().caminos.gameObject;
        }
        foreach (Transicion transicion in transicionesSalida)
        {
            transicion.navegacionOff = navegacionActiva;
            transicion.caminoOff = navegacionActiva.GetComponent<NavegacionScript>().caminos.gameObject;
        }
        // The scenery entry keeps the same pair, and ActivateNavigation reads the camino back from
        // it.
        EscenariosScript.dictionary[lago.escenario].navegacionActiva = navegacionActiva;
        EscenariosScript.dictionary[lago.escenario].caminoActivo = navegacionActiva.GetComponent<NavegacionScript>().caminos.gameObject;
    }

    public void ActivateNavigation()
    {
        navegacionActiva.SetActive(true);
        EscenariosScript.dictionary[lago.escenario].caminoActivo.SetActive(true);
    }

    public void Activate()
    {
        StartCoroutine(ActivateSub());
    }

    private IEnumerator ActivateSub()
    {
        // The status is written at the start, before any delay. The whole sequence takes about 0.5
        // + 0.5 + 3.6 + 1.5 = 6.1 seconds.
        Settings.sceneryObjects[lago.objectName].SetStatus("COMBINADO_CON_ICRONO", true, true);
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.5f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(0.5f);
        cronopason.SetActive(true);
        cronopason.GetComponent<tk2dSpriteAnimator>().Play();
        SoundManager.PlayOneShot("event:/FX/Objetos/Cronopason", true);

        yield return new WaitForSeconds(3.6f);
        // The fade-out is forced to its end state before the lake is made visible and the fade-in
        // is enabled.
        lago.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        lago.SetVisibleOnScenery(true);
        lago.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleRight();
        SoundManager.PlayOneShot("event:/FX/Escenarios/Palpito/CongelarAgua", true);
        yield return new WaitForSeconds(1.5f);

        cronopason.SetActive(false);
        // This runs after the status change, so the refresh picks one of the "Lago" navigation
        // variants.
        RefreshNavigations();
        ActivateNavigation();
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        // Once frozen, the lake no longer requires an object to be used.
        lago.objetoEscenarioScript.SetUsableWithObject(null);

        lago.objetoEscenarioScript.doing = false;
        lago.objetoEscenarioScript.ready = true;
    }

    public string ObtenerTransiciones()
    {
        // When both arrays are empty, the result ends at "Transiciones de salida:" because TrimEnd
        // drops the trailing newline.
        string listaTransiciones = "Escenario: Forestal/Palpito/Exterior\nTransiciones de llegada:\n";
        foreach(Transicion t in transicionesLlegada)
        {
            listaTransiciones = listaTransiciones + "    " + Globals.GetGameObjectPath(t.transform) + "\n";
        }
        listaTransiciones = listaTransiciones + "\nTransiciones de salida:\n";
        foreach (Transicion t in transicionesSalida)
        {
            listaTransiciones = listaTransiciones + "    " + Globals.GetGameObjectPath(t.transform) + "\n";
        }
        return listaTransiciones.TrimEnd('\n');
    }

    /// <summary>
    /// The arrays are replaced, not merged. Only root objects of the active scene are searched, so
    /// transitions in other loaded scenes are left out.
    /// </summary>
    public void ReajustarTransiciones()
    {
        List<Transicion> listaTransicionesLlegada = new List<Transicion>();
        List<Transicion> listaTransicionesSalida = new List<Transicion>();

        Scene scene = SceneManager.GetActiveScene(); // obtenemos un array con los nodos raíz de la escena activa
        GameObject[] rootGameObjects = scene.GetRootGameObjects();
        foreach (GameObject rootGO in rootGameObjects)
        {
            SearchForTransitions(rootGO.transform, listaTransicionesLlegada, listaTransicionesSalida);
        }

        transicionesLlegada = listaTransicionesLlegada.ToArray();
        transicionesSalida = listaTransicionesSalida.ToArray();
    }

    /// <summary>
    /// Depth-first walk that includes inactive children. A transition needs both origen and destino
    /// to be counted. The arrival test comes first, so a transition whose two ends are both in this
    /// scenery counts only as an arrival. Children of a matching node are still searched.
    /// </summary>
    private void SearchForTransitions(Transform node, List<Transicion> listaTransicionesLlegada, List<Transicion> listaTransicionesSalida)
    {
        Transicion t = node.GetComponent<Transicion>();
        if (t != null && t.origen != null && t.destino != null)
        {
            if (t.destino.escenario.Equals("Forestal/Palpito/Exterior"))
            {
                listaTransicionesLlegada.Add(t);
            }
            else if (t.origen.escenario.Equals("Forestal/Palpito/Exterior"))
            {
                listaTransicionesSalida.Add(t);
            }
        }
        foreach (Transform child in node)
        {
            SearchForTransitions(child, listaTransicionesLlegada, listaTransicionesSalida);
        }
    }
}
