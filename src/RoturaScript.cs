/*
 * Manages a scenery object that can be combined with the "AgujasDestino" object, which stores
 * status COMBINADO_CON_IAGUJAS under `identifier`. `Reset` rebuilds the visuals, usability and
 * active navigation from that status. `Activate` plays the combining sequence and switches the
 * scene to the alternate navigation. `Interact` plays a death sequence and opens the menu.
 * `ObtenerTransiciones` and `ReajustarTransiciones` list or rebuild the arrival and departure
 * transitions by scanning the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine;

public class RoturaScript : MonoBehaviour, IObjetoDinamico, IAjusteTransiciones
{

    /// <summary>
    /// Key of this object's status in `Settings.sceneryObjects`.
    /// </summary>
    public string identifier;
    /// <summary>
    /// Key into `EscenariosScript.dictionary`, also compared against each transition's origin and
    /// destination scenery.
    /// </summary>
    public string scenery;
    public ObjetoScript rotura;
    public GameObject roturaFondo;
    public GameObject agujas;
    /// <summary>
    /// The navigation objects are swapped only when both `navegacionActivado` and
    /// `navegacionDesactivado` are assigned.
    /// </summary>
    public GameObject navegacionActivado;
    public GameObject navegacionDesactivado;
    /// <summary>
    /// Arrival transitions have their On navigation and path rewritten; departure transitions have
    /// their Off ones rewritten.
    /// </summary>
    public Transicion[] transicionesLlegada;
    public Transicion[] transicionesSalida;
    public UnityEvent callback;

    tk2dSpriteAnimator anim;

    public void RegisterStatus() {
        // A new entry takes its flag from `rotura.ignoreMementoMori`.
        if (!Settings.sceneryObjects.ContainsKey(identifier)) Settings.sceneryObjects.Add(identifier, new ObjetoEstado("", rotura.ignoreMementoMori));
    }

    public void Reset() {

        RegisterStatus();
		rotura.RegisterStatus();
        // `anim` is cached only here, and `ActivateSub` plays on it, so `Reset` must run before
        // `Activate`.
        anim = rotura.objetoEscenario.GetComponent<tk2dSpriteAnimator>();
        // Combined state: uses the alternate navigation, hides the background and object, and
        // clears its usable object.
        if ("COMBINADO_CON_IAGUJAS".Equals(Settings.sceneryObjects[identifier].Status)) {
            if(navegacionActivado != null && navegacionDesactivado != null) {
                navegacionActivado.SetActive(false);
                navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
                foreach (Transicion transicion in transicionesLlegada) {
                    transicion.navegacionOn = navegacionDesactivado;
                    transicion.caminoOn = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
                }
                foreach (Transicion transicion in transicionesSalida) {
                    transicion.navegacionOff = navegacionDesactivado;
                    transicion.caminoOff = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
                }
                // The scenery's active navigation and path are recorded so later arrivals use the
                // same pair.
                EscenariosScript.dictionary[scenery].navegacionActiva = navegacionDesactivado;
                EscenariosScript.dictionary[scenery].caminoActivo = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            roturaFondo.SetActive(false);
            rotura.SetInteractiveAndVisibleOnScenery(false);
            rotura.GetComponent<SoundEventEmitter>().enabled = false;
            rotura.objetoEscenarioScript.SetUsableWithObject(null);
        } else {
            if (navegacionActivado != null && navegacionDesactivado != null) {
                navegacionDesactivado.SetActive(false);
                navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
                foreach (Transicion transicion in transicionesLlegada) {
                    transicion.navegacionOn = navegacionActivado;
                    transicion.caminoOn = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
                }
                foreach (Transicion transicion in transicionesSalida) {
                    transicion.navegacionOff = navegacionActivado;
                    transicion.caminoOff = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
                }
                EscenariosScript.dictionary[scenery].navegacionActiva = navegacionActivado;
                EscenariosScript.dictionary[scenery].caminoActivo = navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            roturaFondo.SetActive(true);
            // The background is shown at once, skipping its fade.
            roturaFondo.GetComponent<FadeInScript>().SetInmediate();
            rotura.SetInteractiveAndVisibleOnScenery(true);
            rotura.GetComponent<SoundEventEmitter>().enabled = true;
            anim.Play("RoturaIdle");
            rotura.objetoEscenarioScript.SetUsableWithObject("AgujasDestino");
        }
    }

    public void Activate() {
        StartCoroutine(ActivateSub());
    }

    IEnumerator ActivateSub() {
        // The status is written first, before any wait.
        Settings.sceneryObjects[identifier].SetStatus("COMBINADO_CON_IAGUJAS", true, true); 
        Globals.SetIdleRight();
        yield return new WaitForSeconds(.5f);
        // The telekinesis event started here is stopped with a fade after the object is hidden.
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(.5f);
        agujas.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Objetos/AgujasUsar", true);
        agujas.GetComponent<tk2dSpriteAnimator>().Play("iagujas_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Rotura/RoturaCerrar", true);
        anim.Play("RoturaCosida");
        yield return new WaitForSeconds(1);
        roturaFondo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        agujas.SetActive(false);
        rotura.SetInteractiveAndVisibleOnScenery(false);
        rotura.GetComponent<SoundEventEmitter>().enabled = false;
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        if (navegacionActivado != null && navegacionDesactivado != null) {
            navegacionActivado.SetActive(false);
            navegacionActivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
            foreach (Transicion transicion in transicionesLlegada) {
                transicion.navegacionOn = navegacionDesactivado;
                transicion.caminoOn = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            foreach (Transicion transicion in transicionesSalida) {
                transicion.navegacionOff = navegacionDesactivado;
                transicion.caminoOff = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            // Unlike `Reset`, this branch also activates `navegacionDesactivado` and its path,
            // because the scene is already running.
            navegacionDesactivado.SetActive(true);
            EscenariosScript.dictionary[scenery].navegacionActiva = navegacionDesactivado;
            EscenariosScript.dictionary[scenery].caminoActivo = navegacionDesactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            EscenariosScript.dictionary[scenery].caminoActivo.SetActive(true);
        }
        yield return new WaitForSeconds(.6f);
        roturaFondo.SetActive(false);
        // Achievement progress is keyed by `scenery`.
        AchievementsManager.AddProgress("LOGRO_ROTURAS", scenery);
        if (callback != null) callback.Invoke();
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        // The object is no longer usable with any item, and it is released for further actions.
        rotura.objetoEscenarioScript.SetUsableWithObject(null);
        rotura.objetoEscenarioScript.doing = false;
        rotura.objetoEscenarioScript.ready = true;
    }

    public void Interact() {
        StartCoroutine(InteractSub());
    }

    IEnumerator InteractSub() {
        // Death sequence. It plays the corruption animation with the wanderer flipped for 1.5 s,
        // records the death achievement and saves. It then disables the wanderer's interfaces and
        // opens the menu's death screen.
        Globals.caminanteAnimator.Play("Interact");
        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito", true);
        Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Death/Corruption");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteCorrupcion", true);
        yield return new WaitForSeconds(1.5f);
        Globals.FlipWanderer(false);
        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteRotura");
        // The game store is saved before the menu opens.
        Settings.SaveGameStore();
        Globals.punteroScript.SetPuntero("Puntero");
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
        rotura.objetoEscenarioScript.doing = false;
        rotura.objetoEscenarioScript.ready = true;
        SoundManager.ModeMenu(true);
        Globals.menu.SetActive(true);
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
    }

    /* AJUSTADOR TRANSICIONES */
    public string ObtenerTransiciones() {
        // The result reads "Escenario: X", then one indented object path per arrival, then per
        // departure. With no transitions, the trim leaves it ending at "Transiciones de salida:".
        string cad = "Escenario: " + scenery + "\nTransiciones de llegada:\n";
        foreach (Transicion transicion in transicionesLlegada) {
            cad += "    " + Globals.GetGameObjectPath(transicion.transform) + "\n";
        }
        cad += "\nTransiciones de salida:\n";
        foreach (Transicion transicion in transicionesSalida) {
            cad += "    " + Globals.GetGameObjectPath(transicion.transform) + "\n";
        }
        return cad.TrimEnd('\n');
    }

    public void ReajustarTransiciones() {
        // Without both navigation objects the arrays are left as they are.
        if (navegacionActivado != null && navegacionDesactivado != null) {
            List<Transicion> listaTransicionesLlegada = new List<Transicion>();
            List<Transicion> listaTransicionesSalida = new List<Transicion>();
            // Every root object of the active scene is searched depth-first.
            foreach (GameObject rootGameObject in SceneManager.GetActiveScene().GetRootGameObjects()) {
                SearchForTransitions(rootGameObject.transform, listaTransicionesLlegada, listaTransicionesSalida);
            }
            transicionesLlegada = listaTransicionesLlegada.ToArray();
            transicionesSalida = listaTransicionesSalida.ToArray();
        }
    }

    void SearchForTransitions(Transform node, List<Transicion> listaTransicionesLlegada, List<Transicion> listaTransicionesSalida) {
        Transicion transicion = node.GetComponent<Transicion>();
        // Transitions without an origin or a destination are skipped.
        if (transicion != null && transicion.origen != null && transicion.destino != null) {
            // The destination is tested first, so a transition whose origin and destination are
            // both this scenery counts only as an arrival.
            if (transicion.destino.escenario.Equals(scenery)) {
                listaTransicionesLlegada.Add(transicion);
            } else if (transicion.origen.escenario.Equals(scenery)) {
                listaTransicionesSalida.Add(transicion);
            }
        }
        foreach (Transform child in node) {
            SearchForTransitions(child, listaTransicionesLlegada, listaTransicionesSalida);
        }
    }

}
