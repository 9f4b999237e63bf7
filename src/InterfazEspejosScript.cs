/*
 * Runs the mirror travel panel: AbrirInterfaz sets the icons, buttons and paths from the
 * discovered reflections, then Update plays a one-second fade-in, waits for input and plays a
 * one-second fade-out. The shared timer t and the flags fadeIn, fadeOut and waitingInput make
 * Update a small state machine in which only one branch runs per frame. Viajar picks the
 * destination mirror and closes with travel, while Escape or a click outside the background closes
 * without it. After fade-out the panel deactivates itself and either calls Viajar on espejoOrigen
 * or hands navigation back, so espejoOrigen must be set before opening.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

//! Script de la interfaz de espejos.
public class InterfazEspejosScript : MonoBehaviour {
    //! Fondo de la escena.
    public SpriteRenderer fondo;
    //! Opacidad máxima del fondo.
    public float fondoAlpha;
    //! Marco de la interfaz.
    public tk2dBaseSprite marco;
    //! Título de la interfaz.
    public tk2dSprite titulo;
    //! Icono "Enlaces directos".
    public tk2dSprite enlacesDirectos;
    //! Icono "Caminos fijos".
    public tk2dSprite caminosFijos;
    //! Icono "Área de conexión".
    public tk2dSprite area;
    //! Padre de los iconos de los escenarios.
    public GameObject iconos;
    //! Padre de los botones de los escenarios
    public GameObject botones;
    //! Padre de los caminos entre escenarios.
    public GameObject caminos;
    //! Script del espejo al Anfiteatro.
    public SendaEspejoScript espejoAnfiteatro;
    //! Script del espejo al Faro.
    public SendaEspejoScript espejoFaro;
    //! Script del espejo a la Llanura.
    public SendaEspejoScript espejoLlanura;
    //! Script del espejo al Palacio.
    public SendaEspejoScript espejoPalacio;
    //! Script del espejo al Pálpito.
    public SendaEspejoScript espejoPalpito;
    //! Script del espejo a La Tundra.
    public SendaEspejoScript espejoTundra;
    //! Script del espejo desde el Lago al Anfiteatro.
    public SendaEspejoScript reflejoLagoAnfiteatro;
    //! Script del espejo desde el Lago al Faro.
    public SendaEspejoScript reflejoLagoFaro;
    //! Script del espejo desde el Lago a la Llanura.
    public SendaEspejoScript reflejoLagoLlanura;
    //! Script del espejo desde el Lago al Palacio.
    public SendaEspejoScript reflejoLagoPalacio;
    //! Script del espejo desde el Lago al Pálpito.
    public SendaEspejoScript reflejoLagoPalpito;
    //! Script del espejo desde el Lago a La Tundra.
    public SendaEspejoScript reflejoLagoTundra;
    //! Espejo desde el que se abre esta interfaz.
    public static SendaEspejoScript espejoOrigen;
    //! Espejo de destino.
    public static SendaEspejoScript espejoDestino;

    //! Texto de la interfaz.
    private static TextMesh texto;
    //! Está el fade in en marcha.
    private bool fadeIn;
    //! Está el fade out en marcha.
    private bool fadeOut;
    //! Estado de espera del jugador.
    private bool waitingInput;
    //! Controla que hay que viajar al cerrar.
    private bool viajar;
    //! Tiempo transcurrido.
    private float t;

    void Awake() {
        // texto is static and is shared by SetDefaultText and SetText, so those only work after
        // Awake has run on an instance.
        texto = titulo.GetComponentInChildren<TextMesh>();
        // Putting the text on the title's sorting layer, one order above it, keeps the text drawn
        // over the title sprite.
        texto.GetComponent<MeshRenderer>().sortingLayerID = titulo.GetComponent<MeshRenderer>().sortingLayerID;
        texto.GetComponent<MeshRenderer>().sortingOrder = titulo.GetComponent<MeshRenderer>().sortingOrder + 1;
    }

    void Update() {
        if (fadeIn) {
            t += Time.deltaTime;
            // First half second of fade-in: the frame grows and the background darkens. The frame
            // size moves in steps of 10 units; at t = 0.25 the ratio is 0.5, Lerp gives 17.5 and
            // 11, Ceil gives 18 and 11, so the frame is 180 by 110, ending at 350 by 220.
            if (t < .5f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0, 35, t/.5f))*10, Mathf.Ceil(Mathf.Lerp(0, 22, t/.5f))*10);
                fondo.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, fondoAlpha), t/(.5f));
                marco.color = new Color(1, 1, 1, t/(.5f));
            }
            else if (t >= .5f && t < 1) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(350, 220);
                // Second half second: the frame and background are held at their final values
                // while the title, text, icons and paths fade from alpha 0 to their targets (0.33
                // for caminosFijos, 0.5 for area, 1 for the rest).
                fondo.color = new Color(0, 0, 0, fondoAlpha);
                marco.color = Color.white;
                titulo.color =  new Color(1, 1, 1, (t - .5f) / (.5f));
                texto.color = new Color(1, 1, 1, (t - .5f) / (.5f));
                // Every pair of hex digits followed by '>' in the text is replaced by the current
                // alpha as two uppercase hex digits, so tags ending that way fade with the text
                // color; at t = 0.6 the ratio is 0.2, and 0.2 × 255 = 51 is written as 33.
                texto.text = Regex.Replace(texto.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt(((t - .5f) / (.5f))*255).ToString("X2") + ">");
                enlacesDirectos.color = new Color(0, 0, 0, (t - .5f) / (.5f));
                // Lerp between two colors that differ only in alpha keeps the sprite's own RGB and
                // fades just the alpha.
                caminosFijos.color = Color.Lerp(new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0), new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, .33f), (t - .5f) / (.5f));
                area.color = Color.Lerp(new Color(area.color.r, area.color.g, area.color.b, 0), new Color(area.color.r, area.color.g, area.color.b, .5f), (t - .5f) / (.5f));
                // Icons keep the RGB chosen in AbrirInterfaz for their state and only gain alpha.
                foreach (tk2dSprite icono in iconos.GetComponentsInChildren<tk2dSprite>()) {
                    icono.color = new Color(icono.color.r, icono.color.g, icono.color.b, (t - .5f) / (.5f));
                }
                foreach (tk2dSprite camino in caminos.GetComponentsInChildren<tk2dSprite>()) {
                    camino.color = new Color(camino.color.r, camino.color.g, camino.color.b, (t - .5f) / (.5f));
                }
            }
            else {
                // Once t reaches 1, everything is snapped to its final value, because the last
                // frame's t rarely lands exactly on 1.
                titulo.color = Color.white;
                texto.color = Color.white;
                texto.text = Regex.Replace(texto.text, "[0-9a-fA-F]{2}>", "ff>");
                enlacesDirectos.color = new Color(0, 0, 0, 1);
                caminosFijos.color = new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, .33f);
                area.color = new Color(area.color.r, area.color.g, area.color.b, .5f);
                foreach (tk2dSprite icono in iconos.GetComponentsInChildren<tk2dSprite>()) {
                    icono.color = new Color(icono.color.r, icono.color.g, icono.color.b, 1);
                }
                foreach (tk2dSprite camino in caminos.GetComponentsInChildren<tk2dSprite>()) {
                    camino.color = new Color(camino.color.r, camino.color.g, camino.color.b, 1);
                }
                // Clearing fadeIn before setting waitingInput moves Update to the input branch on
                // the next frame; the buttons and BotonEspejo.interaction stay off until here, so
                // nothing can be clicked during the animation.
                fadeIn = false;
                botones.SetActive(true);
                BotonEspejo.interaction = true;
                Globals.punteroScript.SetPuntero("Puntero");
                waitingInput = true;
            }
        }
        else if (fadeOut) {
            // Fade-out runs in the reverse order: the contents fade first, then the frame shrinks
            // and the background clears.
            t += Time.deltaTime;
            if (t < .5f) {
                // Title and text keep their current RGB and lose alpha linearly over the first
                // half second.
                titulo.color = new Color(titulo.color.r, titulo.color.g, titulo.color.b, 1 - t / (.5f));
                texto.color = new Color(texto.color.r, texto.color.g, texto.color.b, 1 - t / (.5f));
                texto.text = Regex.Replace(texto.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt((1 - t/(.5f))*255).ToString("X2") + ">");
                enlacesDirectos.color = new Color(0, 0, 0, 1 - t / (.5f));
                caminosFijos.color = Color.Lerp(new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, .33f), new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0f), t/(.5f));
                area.color = Color.Lerp(new Color(area.color.r, area.color.g, area.color.b, .5f), new Color(area.color.r, area.color.g, area.color.b, 0), t / (.5f));
                foreach (tk2dSprite icono in iconos.GetComponentsInChildren<tk2dSprite>()) {
                    icono.color = new Color(icono.color.r, icono.color.g, icono.color.b, 1 - t / (.5f));
                }
                foreach (tk2dSprite camino in caminos.GetComponentsInChildren<tk2dSprite>()) {
                    camino.color = new Color(camino.color.r, camino.color.g, camino.color.b, 1 - t / (.5f));
                }
            }
            else if (t >= .5f && t < 1) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(35, 0, (t - .5f) / (.5f))) * 10, Mathf.Ceil(Mathf.Lerp(22, 0, (t - .5f) / (.5f))) * 10);
                fondo.color = Color.Lerp(new Color(0, 0, 0, fondoAlpha), new Color(0, 0, 0, 0), (t - .5f) / (.5f));
                marco.color = new Color(1, 1, 1, 1 - (t - .5f) / (.5f));
                // Contents are forced to alpha 0 here, since the first half second can end between
                // frames.
                titulo.color = new Color(1, 1, 1, 0);
                texto.color = new Color(1, 1, 1, 0);
                texto.text = Regex.Replace(texto.text, "[0-9a-fA-F]{2}>", "00>");
                enlacesDirectos.color = new Color(0, 0, 0, 0);
                caminosFijos.color = new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0);
                area.color = new Color(area.color.r, area.color.g, area.color.b, 0);
                foreach (tk2dSprite icono in iconos.GetComponentsInChildren<tk2dSprite>()) {
                    icono.color = new Color(icono.color.r, icono.color.g, icono.color.b, 0);
                }
                foreach (tk2dSprite camino in caminos.GetComponentsInChildren<tk2dSprite>()) {
                    camino.color = new Color(camino.color.r, camino.color.g, camino.color.b, 0);
                }
                // The text is emptied here, and AbrirInterfaz refills it through SetDefaultText on
                // the next opening.
                texto.text = "";
            }
            else {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(0, 0);
                fondo.color = new Color(0, 0, 0, 0);
                marco.color = new Color(1, 1, 1, 0);
                // With all three flags false, Update does nothing until AbrirInterfaz runs again.
                fadeOut = false;
                // viajar was stored by CerrarInterfaz and is true only when the close came from
                // Viajar, which has already chosen espejoDestino.
                if (viajar) {
                    espejoOrigen.Viajar(espejoDestino);
                }
                else {
                    // Without travel, navigation and interaction are handed back, and the origin
                    // mirror's scenery object is marked as no longer busy and ready again.
                    NavegacionScript.navigation = true;
                    InterfacesCaminanteScript.interactionLock = false;
                    espejoOrigen.espejo.objetoEscenarioScript.doing = false;
                    espejoOrigen.espejo.objetoEscenarioScript.ready = true;
                }
                // Deactivating the panel stops its Update until it is activated again.
                gameObject.SetActive(false);
            }
        }
        else if (waitingInput) {
            // Inside the background the pointer goes back to the plain pointer, unless it is
            // showing the detect or error clip, so those clips are not overwritten.
            if (Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition())) {
                if (
                    !Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta")
                    &&
                    !Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-error")
                    ) {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            }
            else {
                // Outside the background the pointer shows the close cursor, and a left click
                // closes without travelling.
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick()) {
                    CerrarInterfaz(false);
                }
            }

            // Escape closes without travelling, wherever the pointer is.
            if (InputManager.Escape()) {
                CerrarInterfaz(false);
            }
        }
    }

    //! Llama a esta función para abrir la interfaz.
    public void AbrirInterfaz() {
        // The walker is set idle at the origin mirror's reflection, and the text is reset to its
        // header before the icons, buttons and paths are set up.
        Globals.SetIdleAuto(espejoOrigen.reflejoCaminante.transform.position);
        SetDefaultText();
        foreach (tk2dSprite icono in iconos.GetComponentsInChildren<tk2dSprite>()) {
            // Each icon's RGB marks its state and its alpha starts at 0 for the fade-in: the
            // current scenery is light blue; the lake, and any scenery whose REFLEJO_ key exists
            // in Settings.sceneryObjects, is white; the rest are black.
            if (icono.gameObject.name.Equals(EscenariosScript.dictionary[Settings.scenery].textId)) {
                icono.color = new Color32(0x19, 0xB2, 0xe5, 0x00);
            }
            else if (Settings.sceneryObjects.ContainsKey("REFLEJO_" + icono.gameObject.name) || icono.gameObject.name.Equals("ESCENARIO_LAGO_ESPEJADO")) {
                icono.color = new Color(1, 1, 1, 0);
            }
            else {
                icono.color = new Color(0, 0, 0, 0);
            }
        }
        foreach (BotonEspejo boton in botones.GetComponentsInChildren<BotonEspejo>()) {
            // The lake button is enabled from any scenery but the lake itself; other buttons need
            // a discovered reflection and must not be the current scenery, so the player cannot
            // pick the place they are in.
            if (boton.gameObject.name.Equals("ESCENARIO_LAGO_ESPEJADO") && !"ESCENARIO_LAGO_ESPEJADO".Equals(EscenariosScript.dictionary[Settings.scenery].textId)) {
                boton.active = true;
            }
            else if (Settings.sceneryObjects.ContainsKey("REFLEJO_" + boton.gameObject.name) && !boton.gameObject.name.Equals(EscenariosScript.dictionary[Settings.scenery].textId)) {
                boton.active = true;
            }
            else {
                boton.active = false;
            }
        }
        foreach (MeshRenderer camino in caminos.GetComponentsInChildren<MeshRenderer>()) {
            // Paths are shown or hidden by enabling their MeshRenderer, keyed by the same REFLEJO_
            // prefix plus the object name.
            if (Settings.sceneryObjects.ContainsKey("REFLEJO_" + camino.gameObject.name)) {
                camino.enabled = true;
            }
            else {
                camino.enabled = false;
            }
        }
        // Resetting t matters because the fade-in phases are chosen by t alone.
        t = 0;
        fadeIn = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");
    }

    //! Función interna para cerrar la interfaz.
    //! \param viajar si no se viaja a ningún escenario reanudar las navegación.
    private void CerrarInterfaz(bool viajar) {
        // Turning waitingInput off first stops further clicks or Escape from closing again, and t
        // restarts for the fade-out phases.
        waitingInput = false;
        t = 0;
        fadeOut = true;
        // this.viajar is needed because the parameter has the same name as the field.
        this.viajar = viajar;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        // Buttons are disabled at once, before the fade-out, so no destination can be chosen while
        // the panel closes.
        BotonEspejo.interaction = false;
        botones.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    //! Pone el texto informativo por defecto.
    public static void SetDefaultText() {
        // The header is entry [2, 0] of the E_SENDA_ESPEJO text table plus a newline, which leaves
        // an empty second line for SetText to fill.
        texto.text = Globals.GetTexts("E_SENDA_ESPEJO")[2, 0] + "\n";
    }

    //! Pone el texto pasado como parámetro.
    //! \param text texto informativo.
    public static void SetText(string text) {
        // Same header as SetDefaultText followed by the given text; the fade loops rewrite this
        // text in place, so text set during a fade still gets the current alpha.
        texto.text = Globals.GetTexts("E_SENDA_ESPEJO")[2, 0] + "\n" + text;
    }

    //! Viaja a otro escenario.
    //! \param destino ID del espejo de destino.
    public void Viajar(string destino) {
        // Each REFLEJO_ id maps to the mirror field for that scenery; an id that matches no case
        // leaves espejoDestino as it was.
        switch (destino) {
            case "REFLEJO_ESCENARIO_ANFITEATRO":
                espejoDestino = espejoAnfiteatro;
                break;
            case "REFLEJO_ESCENARIO_FARO":
                espejoDestino = espejoFaro;
                break;
            case "REFLEJO_ESCENARIO_LLANURA":
                espejoDestino = espejoLlanura;
                break;
            case "REFLEJO_ESCENARIO_PALACIO":
                espejoDestino = espejoPalacio;
                break;
            case "REFLEJO_ESCENARIO_PALPITO":
                espejoDestino = espejoPalpito;
                break;
            case "REFLEJO_ESCENARIO_TUNDRA":
                espejoDestino = espejoTundra;
                break;
            case "REFLEJO_ESCENARIO_LAGO_ESPEJADO":
                // The lake has one reflection field per scenery, and the one chosen matches
                // espejoOrigen.transportId, so the player arrives at the lake reflection named for
                // the scenery they came from.
                switch(espejoOrigen.transportId) {
                    case "REFLEJO_ESCENARIO_ANFITEATRO":
                        espejoDestino = reflejoLagoAnfiteatro;
                        break;
                    case "REFLEJO_ESCENARIO_FARO":
                        espejoDestino = reflejoLagoFaro;
                        break;
                    case "REFLEJO_ESCENARIO_LLANURA":
                        espejoDestino = reflejoLagoLlanura;
                        break;
                    case "REFLEJO_ESCENARIO_PALACIO":
                        espejoDestino = reflejoLagoPalacio;
                        break;
                    case "REFLEJO_ESCENARIO_PALPITO":
                        espejoDestino = reflejoLagoPalpito;
                        break;
                    case "REFLEJO_ESCENARIO_TUNDRA":
                        espejoDestino = reflejoLagoTundra;
                        break;
                }
                break;
        }
        // Travel itself waits: CerrarInterfaz(true) starts the fade-out, and espejoOrigen.Viajar
        // runs only once t passes 1.
        CerrarInterfaz(true);
    }
}
