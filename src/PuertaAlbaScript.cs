/*
 * Drives a stone door through four saved states: incomplete, completed with chalk, completed with
 * essences, and opened with the sword. Reset rebuilds the sprite, shadow mask, actions, path
 * collider and sound emitter from the status stored in Settings.sceneryObjects under the door's
 * objectName. The coroutines play each transition and then write the next status. The chalk use,
 * the monolith interface and the sword use follow in that order, because each step sets the usable
 * object or action that the next one needs. Every coroutine ends by clearing the door's doing
 * flag, setting ready and unlocking navigation and interaction.
 */
using System.Collections;
using UnityEngine;

public class PuertaAlbaScript : MonoBehaviour, IObjetoDinamico, IMonolitoAntano
{
    public ObjetoScript puerta;

    public tk2dSprite sprite;
    public tk2dClippedSprite sombra;
    public GameObject lineas;
    public GameObject tiza;
    public GameObject huecoEspada;
    public GameObject espada;
    /// <summary>
    /// Essence names handed to the monolith interface through GetEsencias. Its length also sets how
    /// many interface slot rows EsenciasCompletas fades out.
    /// </summary>
    public string[] esencias;
    /// <summary>
    /// Seconds the opening slide takes in UsarEspadaSub. For example, with 2.8, at 1.4 s the factor
    /// is 0.5, so the sprite sits at y 2.51 and the shadow height at 0.5.
    /// </summary>
    public float duration = 2.8f;

    #region OPERATIONS
    public string[] GetEsencias() {
        return esencias;
    }

    public ObjetoScript GetMonolito() {
        return puerta;
    }
    #endregion

    #region IOBJETODINAMICO
    /// <summary>
    /// Adds default entries only when they are absent, so repeated calls keep any saved status. The
    /// door starts with an empty status and the monolith entry with a fixed nine-character status.
    /// </summary>
    public void RegisterStatus() {
        // Almacenar objeto en la lista correspondiente
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName)) {
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado("", false));
        }

        // Almacenar monolito el en la lista correspondiente
        if (!Settings.sceneryObjects.ContainsKey("MonolitoAntanoLaberinto")) {
            Settings.sceneryObjects.Add("MonolitoAntanoLaberinto", new ObjetoEstado("000000000", false));
        }
    }

    /// <summary>
    /// Maps the stored door status to a full visual and interaction setup, so it can be called at
    /// any time to resync with saved data. Any status other than the three checked ones falls
    /// through to the incomplete layout.
    /// </summary>
    public void Reset() {
        // Registrar objetos en la lista si es necesario
        RegisterStatus();
        puerta.RegisterStatus();

        // Obtener rectángulo de máscara
        Rect rect = sombra.ClipRect;

        // Estado: completa de Piedra
        if ("COMBINADO_CON_ITIZA".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {
            // Chalk state: the door is whole, needs no object and offers the direct "usar" action.
            // The chalk lines and sound emitter are on, and the sword hole is hidden.
            sprite.SetSprite("PuertaCompleta");
            sprite.transform.localPosition = new Vector3(0.07f, 3.15f, 0.0f);
            puerta.SetInteractiveOnScenery(true);
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
            puerta.objetoEscenarioScript.AddAction("usar");
            puerta.pathCollider.enabled = true;
            // Height 1 keeps the full shadow mask; the opened state sets 0 to hide it.
            rect.height = 1.0f;

            lineas.SetActive(true);
            huecoEspada.GetComponent<FadeOutScript>().SetInmediate();
            huecoEspada.SetActive(false);
            GetComponent<SoundEventEmitter>().enabled = true;
        }
        // Estado: completa de la esencias
        else if ("COMBINADO_CON_ESENCIAS".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {
            // Essences state: the door now waits for EspadaPiedra, loses the "usar" action and
            // shows the sword hole at its faded-in state.
            sprite.SetSprite("PuertaCompleta");
            sprite.transform.localPosition = new Vector3(0.07f, 3.15f, 0.0f);
            puerta.SetInteractiveOnScenery(true);
            puerta.objetoEscenarioScript.SetUsableWithObject("EspadaPiedra");
            puerta.objetoEscenarioScript.RemoveAction("usar");
            puerta.pathCollider.enabled = true;
            rect.height = 1.0f;

            lineas.SetActive(false);
            huecoEspada.GetComponent<FadeInScript>().SetInmediate();
            huecoEspada.SetActive(true);
            GetComponent<SoundEventEmitter>().enabled = false;
        }

        // Estado: completa de la espada
        else if ("COMBINADO_CON_IPIED_ESPA".Equals(Settings.sceneryObjects[puerta.objectName].Status)) {
            // Opened state: the sprite sits at the lowered y where the opening slide ends, and the
            // door neither takes interaction nor blocks the path collider.
            sprite.SetSprite("PuertaCompletaEspada");
            sprite.transform.localPosition = new Vector3(0.07f, 1.87f, 0.0f);
            puerta.SetInteractiveOnScenery(false);
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
            puerta.objetoEscenarioScript.RemoveAction("usar");
            puerta.pathCollider.enabled = false;
            rect.height = 0.0f;

            lineas.SetActive(false);
            huecoEspada.GetComponent<FadeOutScript>().SetInmediate();
            huecoEspada.SetActive(false);
            GetComponent<SoundEventEmitter>().enabled = false;
        }
        // Estado: incompleta
        else {
            // Default state, which also covers the empty status written by RegisterStatus: the
            // door waits for TizaOnirica.
            sprite.SetSprite("PuertaIncompleta");
            sprite.transform.localPosition = new Vector3(0.07f, 3.15f, 0.0f);
            puerta.SetInteractiveOnScenery(true);
            puerta.objetoEscenarioScript.SetUsableWithObject("TizaOnirica");
            puerta.objetoEscenarioScript.RemoveAction("usar");
            puerta.pathCollider.enabled = true;
            rect.height = 1.0f;

            lineas.SetActive(false);
            huecoEspada.GetComponent<FadeOutScript>().SetInmediate();
            huecoEspada.SetActive(false);
            GetComponent<SoundEventEmitter>().enabled = false;
        }
        // Rect is a struct, so the edited copy must be written back for the mask height to change.
        sombra.ClipRect = rect;
    }

    /// <summary>
    /// Writes to the monolith entry, not the door entry, and passes save for both of the entry's
    /// flags.
    /// </summary>
    public void SetStatus(string status, bool save=true) {
        Settings.sceneryObjects["MonolitoAntanoLaberinto"].SetStatus(status, save, save);
    }
    #endregion

    /// <summary>
    /// Picks the coroutine from the object currently being used. Any other object starts nothing
    /// here.
    /// </summary>
    public void UsarObjeto() {
        if ("TizaOnirica".Equals(ObjetosScript.usingObjectWith)) {
            StartCoroutine(UsarTizaSub());
        } else if ("EspadaPiedra".Equals(ObjetosScript.usingObjectWith)) {
            StartCoroutine(UsarEspadaSub());
        }
    }
    
    /// <summary>
    /// The waits of 0.3, 0.5 and 2.6 seconds put the status save about 3.4 seconds in, and control
    /// returns one second after that.
    /// </summary>
    public IEnumerator UsarTizaSub() {
        // Se gira el puntero
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        // Se usa el poder telequinético
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);

        // Entra la tiza disolviéndose
        tiza.SetActive(true);
        tiza.GetComponent<tk2dSpriteAnimator>().Play("itiza_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Tiza/TizaUsar", true);
        yield return new WaitForSeconds(2.6f);

        // Fin poder telequinético
        tiza.SetActive(false);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();

        // Completar puerta
        sprite.SetSprite("PuertaCompleta");
        // Leaves the door in the same setup that Reset builds for the chalk state.
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        puerta.objetoEscenarioScript.AddAction("usar");
        lineas.SetActive(true);
        GetComponent<SoundEventEmitter>().enabled = true;

        // The status is saved before the locks are released, so a Reset from this point on
        // restores the chalk layout.
        Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_ITIZA", true, true);

        // Liberar objetos
        yield return new WaitForSeconds(1.0f);
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }
    
    public void AbrirInterfaz() {
        StartCoroutine(AbrirInterfazSub());
    }

    /// <summary>
    /// The interface's static target fields are set before the interface object is activated, after
    /// a half-second wait.
    /// </summary>
    private IEnumerator AbrirInterfazSub() {
        // Se gira el puntero
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);

        // Se abre la interfaz asociada a este monolito
        InterfazMonolitoScript.monolitoScript = this;
        InterfazMonolitoScript.objectName = "MonolitoAntanoLaberinto";
        Globals.interfazMonolito.SetActive(true);
    }

    /// <summary>
    /// Marks the interface closed, fades out the confirm button and each slot row, plays the close
    /// animation, fades the backdrop, then reveals the sword hole. About 3.4 seconds (0.6 + 1.2 +
    /// 0.6 + 1.0) pass before both statuses are saved.
    /// </summary>
    public IEnumerator EsenciasCompletas() {
        // Se gira el puntero
        Globals.SetIdleUp();

        InterfazMonolitoScript.opened = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");

        InterfazMonolitoScript.instance.botonConfirmar.GetComponent<FadeOutScript>().enabled = true;
        // Each of the five interface arrays needs at least esencias.Length entries, or indexing
        // fails.
        for (int i=0; i<esencias.Length; i++) {
            InterfazMonolitoScript.instance.botonesInventario[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.iconosInventario[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.cantidadesInventario[i].GetComponent<FadeOutTextScript>().enabled = true;
            InterfazMonolitoScript.instance.botonesMonolito[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.iconosMonolito[i].GetComponent<FadeOutScript>().enabled = true;
        }
        
        yield return new WaitForSeconds(0.6f);

        // Se cierra la interfaz
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
        InterfazMonolitoScript.instance.anim.Play("Cerrar");
        yield return new WaitForSeconds(1.2f);

        InterfazMonolitoScript.instance.fondo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        
        // Mostrar espada-hueco en el monolito
        puerta.objetoEscenarioScript.SetUsableWithObject("EspadaPiedra");
        puerta.objetoEscenarioScript.RemoveAction("usar");
        lineas.SetActive(false);
        // SetInmediate on the fade-out component runs before the fade-in is enabled, so the
        // fade-in starts from that state.
        huecoEspada.GetComponent<FadeOutScript>().SetInmediate();
        huecoEspada.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Objetos/CompartimentoPiedra", true);
        huecoEspada.GetComponent<FadeInScript>().enabled = true;
        GetComponent<SoundEventEmitter>().enabled = false;

        yield return new WaitForSeconds(1.0f);

        // Both entries are updated: the door moves to the essences state for Reset, and the
        // monolith entry becomes ACTIVADO.
        Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_ESENCIAS", true, true);
        Settings.sceneryObjects["MonolitoAntanoLaberinto"].SetStatus("ACTIVADO", true, true);

        // Liberar objetos
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;

        // Esconder la interfaz del monolito
        InterfazMonolitoScript.instance.botonConfirmar.SetActive(false);
        Globals.interfazMonolito.SetActive(false);
    }

    /// <summary>
    /// Fades the stone sword in over the hole, then slides the door sprite down and shrinks the
    /// shadow mask over duration seconds. The status is saved and EspadaPiedra is removed from the
    /// inventory only after the slide ends.
    /// </summary>
    public IEnumerator UsarEspadaSub() {
        // Se gira el puntero
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        // Se usa el poder telequinético
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(0.5f);
        
        espada.GetComponent<FadeOutScript>().SetInmediate();
        espada.SetActive(true);
        espada.GetComponent<FadeInScript>().enabled = true;
        SoundManager.PlayOneShot("event:/FX/Objetos/ObjetoPiedra", true);
        yield return new WaitForSeconds(0.6f);

        // Fin poder telequinético
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdleUp();
        yield return new WaitForSeconds(1.0f);

        // Abren la puerta
        sprite.SetSprite("PuertaCompletaEspada");
        puerta.SetInteractiveOnScenery(false);
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        puerta.objetoEscenarioScript.RemoveAction("usar");
        puerta.pathCollider.enabled = false;
        huecoEspada.SetActive(false);
        huecoEspada.GetComponent<FadeOutScript>().SetInmediate();
        espada.SetActive(false);
        
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaPiedraAbrir", true);
        // time accumulates frame deltas and can overshoot duration on the last step. Mathf.Lerp
        // clamps its factor to 0..1, so the final values are exactly 1.87 and 0.
        float time = 0.0f;
        Vector3 pos = sprite.transform.localPosition;
        Rect rect = sombra.ClipRect;
        while (time < duration) {
            time += Time.deltaTime;
            pos.y = Mathf.Lerp(3.15f, 1.87f, time/duration);
            sprite.transform.localPosition = pos;

            // Height follows the same factor as the slide, so the shadow is gone exactly when the
            // door reaches its lowered position.
            rect.height = Mathf.Lerp(1.0f, 0.0f, time/duration);
            sombra.ClipRect = rect;

            yield return new WaitForEndOfFrame();
        }

        // Saved after the slide, so a Reset during the animation still shows the essences state.
        Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_IPIED_ESPA", true, true);
        Settings.inventoryObjects.Remove("EspadaPiedra");
        
        // Liberar objetos
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }
}
