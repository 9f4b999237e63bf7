/*
 * Shows the monolith panel, where the player's essences sit beside the monolith's slots. Enabling
 * the object starts Open, which plays the opening animation, has Refresh paint each slot at alpha
 * 0 from the saved status string, enables the fade scripts and only then sets opened, so that
 * Update handles input. Escape or a click outside the background starts Close, which fades the
 * contents, plays the closing animation, fades the background and hands navigation back.
 * objectName and monolitoScript are static and must be set before the object is enabled.
 */
using System;
using System.Collections;
using UnityEngine;

//! Script de la interfaz del monolito.
public class InterfazMonolitoScript : MonoBehaviour {
    //! Fondo de la escena.
    public GameObject fondo;
    //! Botones del inventario.
    public GameObject[] botonesInventario;
    //! Iconos de esencias del inventario.
    public GameObject[] iconosInventario;
    //! Contadores de esencias del inventario.
    public GameObject[] cantidadesInventario;
    //! Botones del monolito.
    public GameObject[] botonesMonolito;
    //! Iconos de esencias del monolito.
    public GameObject[] iconosMonolito;
    //! Botón confirmar.
    public GameObject botonConfirmar;
    //! Esencia seleccionada.
    [HideInInspector]
    public int selectedIndex;

    //! Instancia de la interfaz.
    public static InterfazMonolitoScript instance;
    //! Script del monolito.
    public static IMonolitoAntano monolitoScript;
    //! Nombre del objeto seleccionado.
    public static string objectName;
    //! Estado del objeto seleccionado.
    public static string status;
    //! Booleano que indica si la interfaz está abierta.
    public static bool opened;
    //! Animador de la interfaz.
    [HideInInspector]
    public tk2dSpriteAnimator anim;

    /// <summary>
    /// instance exposes this panel through a static field, and Awake runs before the first
    /// OnEnable.
    /// </summary>
    void Awake() {
        instance = this;
        anim = GetComponent<tk2dSpriteAnimator>();
    }

    void OnEnable() {
        // OnEnable fires on every activation, so each activation, including the one after Close
        // deactivates the panel, replays the whole opening.
        StartCoroutine(Open());
    }

    void Update() {
        // Input is ignored until Open finishes, about 1.8 seconds after enabling, and again from
        // the moment Close starts.
        if (opened) {
            if (InputManager.Escape()) {
                StartCoroutine(Close());
            }
            else {
                // The background bounds are turned into screen pixels so they can be compared with
                // the mouse position; a point exactly on an edge counts as inside.
                Vector2 min = Globals.cam.WorldToScreenPoint(fondo.GetComponent<SpriteRenderer>().bounds.min);
                Vector2 max = Globals.cam.WorldToScreenPoint(fondo.GetComponent<SpriteRenderer>().bounds.max);
                if (
                    InputManager.GetMousePosition().x < min.x
                    || InputManager.GetMousePosition().x > max.x
                    || InputManager.GetMousePosition().y < min.y
                    || InputManager.GetMousePosition().y > max.y
                    ) {
                    Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                    if (InputManager.MouseLeftClick()) {
                        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                        StartCoroutine(Close());
                    }
                }
                else {
                    // Inside the background only the close cursor is reset, so any other pointer
                    // clip stays as it is.
                    if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar")) {
                        Globals.punteroScript.SetPuntero("Puntero");
                    }
                }
            }
        }
    }

    //! Abre la interfaz.
    private IEnumerator Open() {
        // -1 marks that no essence is selected.
        selectedIndex = -1;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");
        anim.Play("Abrir");
        yield return new WaitForSeconds(1.2f);
        // Refresh(true) paints every slot with the right RGB at alpha 0, so the slots start hidden
        // before the FadeIn scripts below are enabled.
        Refresh(true);
        botonConfirmar.SetActive(true);
        for (int i = 0; i < monolitoScript.GetEsencias().Length; i++) {
            botonesInventario[i].GetComponent<FadeInScript>().enabled = true;
            // Play, Stop and SetFrame(0) leave each icon frozen on the first frame of the clip
            // named after its essence.
            iconosInventario[i].GetComponent<tk2dSpriteAnimator>().Play(monolitoScript.GetEsencias()[i]);
            iconosInventario[i].GetComponent<tk2dSpriteAnimator>().Stop();
            iconosInventario[i].GetComponent<tk2dSpriteAnimator>().SetFrame(0);
            iconosInventario[i].GetComponent<FadeInScript>().enabled = true;
            cantidadesInventario[i].GetComponent<FadeInTextScript>().enabled = true;
            botonesMonolito[i].GetComponent<FadeInScript>().enabled = true;
            iconosMonolito[i].GetComponent<tk2dSpriteAnimator>().Play(monolitoScript.GetEsencias()[i]);
            iconosMonolito[i].GetComponent<tk2dSpriteAnimator>().Stop();
            iconosMonolito[i].GetComponent<tk2dSpriteAnimator>().SetFrame(0);
            iconosMonolito[i].GetComponent<FadeInScript>().enabled = true;
        }
        yield return new WaitForSeconds(.6f);
        Globals.punteroScript.SetPuntero("Puntero");
        // opened is set last, after the fade-in wait, so no click or Escape is handled during the
        // animation.
        opened = true;
    }

    //! Refresca los datos de la interfaz.
    //! \param fade si es verdadero los elementos quedan transparentes para aparecer con un efecto.
    public void Refresh(bool fade) {
        // status is read again from Settings on each call; its characters index the essences in
        // order, so it needs at least one character per essence.
        status = Settings.sceneryObjects[objectName].Status;
        // When the status is ACTIVADO, the colors and counts already shown are left unchanged.
        if (!"ACTIVADO".Equals(status)) {
            for (int i = 0; i < monolitoScript.GetEsencias().Length; i++) {
                // Esencia en el monolito.
                if (status.ToCharArray()[i] == '0') {
                    if (Settings.essences.ContainsKey(monolitoScript.GetEsencias()[i]) && Settings.essences[monolitoScript.GetEsencias()[i]] > 0) {
                        botonesInventario[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, fade ? 0 : .125f);
                        iconosInventario[i].GetComponent<tk2dSprite>().color = new Color(1, 1, 1, fade ? 0 : 1);
                    }
                    else {
                        botonesInventario[i].GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, fade ? 0 : .125f);
                        iconosInventario[i].GetComponent<tk2dSprite>().color = new Color(0, 0, 0, fade ? 0 : 1);
                    }
                    botonesMonolito[i].GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, fade ? 0 : .125f);
                    iconosMonolito[i].GetComponent<tk2dSprite>().color = new Color(0, 0, 0, fade ? 0 : 1);
                }
                // Esencia libre.
                else {
                    botonesInventario[i].GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, fade ? 0 : .125f);
                    iconosInventario[i].GetComponent<tk2dSprite>().color = new Color(0, 0, 0, fade ? 0 : 1);
                    botonesMonolito[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, fade ? 0 : .125f);
                    iconosMonolito[i].GetComponent<tk2dSprite>().color = new Color(1, 1, 1, fade ? 0 : 1);
                }
                // The counter shows the amount held, or 0 when the essence is missing from
                // Settings.essences or not above zero.
                if (Settings.essences.ContainsKey(monolitoScript.GetEsencias()[i]) && Settings.essences[monolitoScript.GetEsencias()[i]] > 0) {
                    cantidadesInventario[i].GetComponent<tk2dTextMesh>().text = Settings.essences[monolitoScript.GetEsencias()[i]] + "";
                }
                else {
                    cantidadesInventario[i].GetComponent<tk2dTextMesh>().text = "0";
                }
            }
            // The confirm button is fully opaque only when the status is nine '1' characters;
            // otherwise it is dimmed to 0.25, and maxAlpha is set to the same value.
            if ("111111111".Equals(status)) {
                botonConfirmar.GetComponent<FadeInScript>().maxAlpha = 1;
                botonConfirmar.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, fade ? 0 : 1);
            }
            else {
                botonConfirmar.GetComponent<FadeInScript>().maxAlpha = .25f;
                botonConfirmar.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, fade ? 0 : .25f);
            }
        }
    }

    //! Cierra la interfaz.
    private IEnumerator Close() {
        // Clearing opened first stops Update from handling Escape or clicks, so Close cannot be
        // started twice.
        opened = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        botonConfirmar.GetComponent<FadeOutScript>().enabled = true;
        for (int i = 0; i < monolitoScript.GetEsencias().Length; i++) {
            botonesInventario[i].GetComponent<FadeOutScript>().enabled = true;
            iconosInventario[i].GetComponent<FadeOutScript>().enabled = true;
            cantidadesInventario[i].GetComponent<FadeOutTextScript>().enabled = true;
            botonesMonolito[i].GetComponent<FadeOutScript>().enabled = true;
            iconosMonolito[i].GetComponent<FadeOutScript>().enabled = true;
        }
        // Timings: a 0.6 s content fade, a 1.2 s closing animation and a 0.6 s background fade,
        // 2.4 s in all before control returns.
        yield return new WaitForSeconds(.6f);
        botonConfirmar.SetActive(false);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        anim.Play("Cerrar");
        yield return new WaitForSeconds(1.2f);
        fondo.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        // Only now are the monolith object and navigation released, so the player cannot move or
        // interact while the panel closes.
        monolitoScript.GetMonolito().objetoEscenarioScript.doing = false;
        monolitoScript.GetMonolito().objetoEscenarioScript.ready = true;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        // After deactivation, the next activation runs OnEnable and Open again.
        gameObject.SetActive(false);
    }
}
