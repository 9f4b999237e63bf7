/*
 * Shows the tunnel travel map and moves the walker between tunnel scenes. AbrirInterfaz marks each
 * icon, button and path from the current scenery and the unlocked "TUNEL_" keys in
 * Settings.sceneryObjects, then starts a one-second fade-in. Update runs the fade-in, then the
 * input wait, then the fade-out, driven by the shared timer t. Closing without travel hands
 * control back to the walker and the tunnel object. Travel (Viajar) stores a destination that is
 * used once the fade-out ends, and Llegar later places the walker at the chosen tunnel. The static
 * texto is set in Awake, so SetDefaultText and SetText need Awake to have run first.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class InterfazTunelesScript : MonoBehaviour {
    public SpriteRenderer fondo;
    /// <summary>
    /// Alpha the black background reaches at the end of the fade-in; the fade-out starts back down
    /// from it.
    /// </summary>
    public float fondoAlpha;
    public tk2dBaseSprite marco;
    public tk2dSprite titulo;
    public tk2dSprite enlacesDirectos;
    public tk2dSprite caminosFijos;
    public tk2dSprite area;
    public GameObject iconos;
    public GameObject botones;
    public GameObject caminos;
    public TunelPrincipalGuaridaScript tunelGuarida;
    public SendaOscuraScript tunelCupula;
    public SendaOscuraScript tunelFaro;
    public SendaOscuraScript tunelFronda;
    public SendaOscuraScript tunelObservatorio;
    public SendaOscuraScript tunelPalacio;
    public SendaOscuraScript tunelPalpito;
    public SendaOscuraScript tunelRemanso;
    public SendaOscuraScript tunelPiramide;
    public SendaOscuraScript tunelTribunal;
    public SendaOscuraScript tunelZonaQue;
    public Transform posicionGuarida;
    public Transform posicionCupula;
    public Transform posicionFaro;
    public Transform posicionFronda;
    public Transform posicionObservatorio;
    public Transform posicionPalacio;
    public Transform posicionPalpito;
    public Transform posicionRemanso;
    public Transform posicionPiramide;
    public Transform posicionTribunal;
    public Transform posicionZonaQue;

    /// <summary>
    /// Static tunnel the map was opened from; when null, the lair tunnel (tunelGuarida) is used
    /// instead for idling and unlocking.
    /// </summary>
    public static SendaOscuraScript tunel;
    static TextMesh texto;

    /// <summary>
    /// Only one of fadeIn, fadeOut and waitingInput is handled per frame, checked in that order.
    /// </summary>
    bool fadeIn;
    bool fadeOut;
    bool waitingInput;
    /// <summary>
    /// Set by CerrarInterfaz; read when the fade-out ends to choose between travelling and
    /// returning control.
    /// </summary>
    bool viajar;
    /// <summary>
    /// Destination key saved by Viajar and passed on after the fade-out finishes.
    /// </summary>
    string destino;

    /// <summary>
    /// Seconds since the current fade began; each fade is two 0.5 s phases, and t is reset to 0
    /// whenever a fade starts.
    /// </summary>
    float t;

    // Use this for initialization
    void Awake()
    {
        // Draws the title text one sorting order above the title sprite on the same layer, so it
        // stays visible over it.
        texto = titulo.GetComponentInChildren<TextMesh>();
        texto.GetComponent<MeshRenderer>().sortingLayerID = titulo.GetComponent<MeshRenderer>().sortingLayerID;
        texto.GetComponent<MeshRenderer>().sortingOrder = titulo.GetComponent<MeshRenderer>().sortingOrder + 1;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (fadeIn)
        {
            // First half of the fade-in: the frame grows in whole steps of 10 units. At t = 0.25
            // the width is ceil(17.5) * 10 = 180 and the height is ceil(11) * 10 = 110, on the way
            // to 350 x 220. The background and frame fade in at the same time.
            t += Time.deltaTime;
            if (t < 0.5f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0, 35f, t / 0.5f)) * 10f, Mathf.Ceil(Mathf.Lerp(0, 22f, t / 0.5f)) * 10f);
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fondoAlpha), t / 0.5f);
                marco.color = new Color(1, 1, 1, t / 0.5f);
            } else if (t >= 0.5f && t < 1f) {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(350, 220);
                fondo.color = new Color(0f, 0f, 0f, fondoAlpha);
                marco.color = Color.white;
                // Second half: the frame is fixed at full size and the contents fade in, with
                // alpha going from 0 to 1 as t goes from 0.5 to 1.
                titulo.color = new Color(1, 1, 1, (t - 0.5f) / 0.5f);
                texto.color = new Color(1, 1, 1, (t - 0.5f)/ 0.5f);
                // Rewrites every pair of hex digits followed by '>' in the text with the current
                // alpha as two uppercase hex digits. For example, t = 0.75 gives 0.5 * 255 =
                // 127.5, which rounds to 128 and becomes "80>".
                texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((t - 0.5f) / 0.5f * 255f).ToString("X2") + ">");
                enlacesDirectos.color = new Color(0, 0, 0, (t- 0.5f) / 0.5f);
                // The paths stripe only reaches 0.33 alpha and the area only 0.5, while the icons
                // and paths reach full alpha.
                caminosFijos.color = Color.Lerp(new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0), new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0.33f), (t - 0.5f) / 0.5f);
                area.color = Color.Lerp(new Color(area.color.r, area.color.g, area.color.b, 0f), new Color(area.color.r, area.color.g, area.color.b, 0.5f), (t - 0.5f) / 0.5f);
                foreach (tk2dSprite s in iconos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, (t - 0.5f) / 0.5f);
                }
                foreach (tk2dSprite s in caminos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, (t - 0.5f) / 0.5f);
                }
            }
            else
            {
                // Fade-in is done: every value is snapped to its final state, in case the last
                // frame stepped past t = 1.
                titulo.color = Color.white;
                texto.color = Color.white;
                texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "ff>");
                enlacesDirectos.color = new Color(0, 0, 0, 1);
                caminosFijos.color = new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0.33f);
                area.color = new Color(area.color.r, area.color.g, area.color.b, 0.5f);
                foreach (tk2dSprite s in iconos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                }
                foreach (tk2dSprite s in caminos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                }
                fadeIn = false;
                // Buttons and tunnel interaction only become usable here, after the fade-in ends.
                botones.SetActive(true);
                BotonTunel.interaction = true;
                Globals.punteroScript.SetPuntero("Puntero");
                waitingInput = true;
            }
        }
        else if (fadeOut)
        {
            t += Time.deltaTime;
            // The fade-out runs the fade-in in reverse: first the contents fade away, then the
            // frame shrinks.
            if (t < 0.5f) {
                titulo.color = new Color(titulo.color.r, titulo.color.g, titulo.color.b, 1f - (t / 0.5f));
                texto.color = new Color(texto.color.r, texto.color.g, texto.color.b, 1f - (t / 0.5f));
                texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((1f - (t / 0.5f)) * 255f).ToString("X2") + ">");
                enlacesDirectos.color = new Color(0, 0, 0, 1f - (t / 0.5f));
                caminosFijos.color = Color.Lerp(new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0.33f), new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0), t / 0.5f);
                area.color = Color.Lerp(new Color(area.color.r, area.color.g, area.color.b, .5f), new Color(area.color.r, area.color.g, area.color.b, 0f), t / 0.5f);
                foreach (tk2dSprite s in iconos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f - (t / 0.5f));
                }
                foreach (tk2dSprite s in caminos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f - (t / 0.5f));
                }
            }
            else if (t >= 0.5f && t < 1f)
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(35, 0, (t - 0.5f) / 0.5f)) * 10, Mathf.Ceil(Mathf.Lerp(22, 0, (t - 0.5f) / 0.5f)) * 10);
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, fondoAlpha), new Color(0, 0, 0, 0), (t - 0.5f) / 0.5f);
                marco.color = new Color(1, 1, 1, 1f - ((t - 0.5f) / 0.5f));
                titulo.color = new Color(1, 1, 1, 0f);
                texto.color = new Color(1, 1, 1, 0f);
                texto.text = Regex.Replace(texto.text, @"[0-9a-fA-F]{2}>", "00>");
                enlacesDirectos.color = new Color(0, 0, 0, 0);
                caminosFijos.color = new Color(caminosFijos.color.r, caminosFijos.color.g, caminosFijos.color.b, 0f);
                area.color = new Color(area.color.r, area.color.g, area.color.b, 0f);
                foreach (tk2dSprite s in iconos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 0f);
                }
                foreach (tk2dSprite s in caminos.GetComponentsInChildren<tk2dSprite>())
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 0f);
                }
                // Clears the text on every frame of this phase; AbrirInterfaz puts the default
                // text back with SetDefaultText.
                texto.text = "";
            }
            else
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(0, 0);
                fondo.color = new Color(0f, 0f, 0f, 0f);
                marco.color = new Color(1, 1, 1, 0f);
                // Fade-out is done; control either goes to the travelling tunnel or back to the
                // player.
                fadeOut = false;
                if (viajar)
                {
                    // When the current scenery is the lair, the lair tunnel performs the journey;
                    // otherwise the static tunnel does.
                    if ("ESCENARIO_GUARIDA_MIEDO".Equals(EscenariosScript.dictionary[Settings.scenery].textId))
                    {
                        tunelGuarida.Viajar(destino);
                    }
                    else
                    {
                        tunel.Viajar(destino);
                    }
                }
                else
                {
                    // Closed without travel: walker navigation and interface interaction are
                    // unlocked, and the tunnel object is marked ready again.
                    NavegacionScript.navigation = true;
                    InterfacesCaminanteScript.interactionLock = false;
                    if(tunel != null)
                    {
                        tunel.objScript.objetoEscenarioScript.doing = false;
                        tunel.objScript.objetoEscenarioScript.ready = true;
                    }
                    else
                    {
                        tunelGuarida.objScript.objetoEscenarioScript.doing = false;
                        tunelGuarida.objScript.objetoEscenarioScript.ready = true;
                    }
                }
                // Deactivating the object stops Update until the object is enabled again.
                this.gameObject.SetActive(false);
            }
        }
        else if (waitingInput)
        {
            // Inside the background the normal pointer is restored, unless the animator is already
            // playing the detect or error clip.
            if (Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition()))
            {
                if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta") && !Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-error"))
                {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            }
            else
            {
                // Outside the background the pointer shows close, and a left click closes without
                // travel.
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick())
                {
                    CerrarInterfaz(false);
                }
            }
            // Escape closes without travel, wherever the mouse is.
            if (InputManager.Escape())
            {
                CerrarInterfaz(false);
            }
        }
    }

    /// <summary>
    /// Prepares the map and starts the fade-in. Every sprite is given alpha 0 here so that Update
    /// can raise only the alpha and keep each colour.
    /// </summary>
    public void AbrirInterfaz() {
        if (tunel != null)
        {
            Globals.SetIdleAuto(tunel.transform);
        }
        else {
            Globals.SetIdleAuto(tunelGuarida.transform);
        }
        SetDefaultText();
        foreach (tk2dSprite s in iconos.GetComponentsInChildren<tk2dSprite>())
        {
            // The icon for the current scenery is tinted light blue. Unlocked tunnels and the lair
            // are white, and every other icon is black.
            if (s.gameObject.name.Equals(EscenariosScript.dictionary[Settings.scenery].textId))
            {
                s.color = new Color32(25, 178, 229, 0);
            }
            else if (Settings.sceneryObjects.ContainsKey("TUNEL_" + s.gameObject.name) || s.gameObject.name.Equals("ESCENARIO_GUARIDA_MIEDO"))
            {
                s.color = new Color(1f, 1f, 1f, 0f);
            }
            else
            {
                s.color = new Color(0, 0, 0, 0);
            }
        }
        foreach (BotonTunel b in botones.GetComponentsInChildren<BotonTunel>())
        {
            // The lair button is usable from anywhere except the lair. Any other button is usable
            // only if its tunnel is unlocked and it is not the current scenery.
            if (b.gameObject.name.Equals("ESCENARIO_GUARIDA_MIEDO") && !"ESCENARIO_GUARIDA_MIEDO".Equals(EscenariosScript.dictionary[Settings.scenery].textId))
            {
                b.active = true;
            }
            else if (Settings.sceneryObjects.ContainsKey("TUNEL_" + b.gameObject.name) && !b.gameObject.name.Equals(EscenariosScript.dictionary[Settings.scenery].textId))
            {
                b.active = true;
            }
            else
            {
                b.active = false;
            }
        }
        // A path mesh is drawn only when the matching "TUNEL_" key exists.
        foreach (MeshRenderer m in caminos.GetComponentsInChildren<MeshRenderer>())
        {
            if (Settings.sceneryObjects.ContainsKey("TUNEL_" + m.gameObject.name))
            {
                m.enabled = true;
            }
            else
            {
                m.enabled = false;
            }
        }
        t = 0f;
        fadeIn = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
    }

    /// <summary>
    /// Starts the fade-out and blocks the buttons straight away, so no second choice can be made
    /// while the map is closing.
    /// </summary>
    void CerrarInterfaz(bool viajar)
    {
        waitingInput = false;
        t = 0f;
        fadeOut = true;
        this.viajar = viajar;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
        BotonTunel.interaction = false;
        botones.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    /// <summary>
    /// The text is the first entry of the "IMAPASUB" texts plus a newline; SetText adds the given
    /// line after it.
    /// </summary>
    public static void SetDefaultText() {
        texto.text = Globals.GetTexts("IMAPASUB")[0, 0] + "\n";
    }

    public static void SetText(string text) {
        texto.text = Globals.GetTexts("IMAPASUB")[0, 0] + "\n" + text;
    }

    /// <summary>
    /// Travel waits for the fade-out to finish; the destination is used when it ends.
    /// </summary>
    public void Viajar(string destino) {
        this.destino = destino;
        CerrarInterfaz(true);
    }

    /// <summary>
    /// Every case follows the same order. It moves the walker to that tunnel's position and sets
    /// Settings.scenery. It then calls Init on the scenery now looked up by that key, and finally
    /// calls the tunnel's Llegar. Only the lair case passes transportId. An unknown key does
    /// nothing.
    /// </summary>
    public void Llegar(string destino, string transportId) {
        switch (destino) {
            case "TUNEL_ESCENARIO_FRONDA":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionFronda.position);
                Settings.scenery = "Forestal/Fronda/Exterior3";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelFronda.Llegar();
                break;
            case "TUNEL_ESCENARIO_PALPITO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionPalpito.position);
                Settings.scenery = "Forestal/Palpito/Exterior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelPalpito.Llegar();
                break;
            case "TUNEL_ESCENARIO_REMANSO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionRemanso.position);
                Settings.scenery = "Forestal/Remanso/Interior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelRemanso.Llegar();
                break;
            case "TUNEL_ESCENARIO_CUPULA":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionCupula.position);
                Settings.scenery = "Antano/Llanura/CupulaExterior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelCupula.Llegar();
                break;
            case "TUNEL_ESCENARIO_PALACIO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionPalacio.position);
                Settings.scenery = "Antano/Palacio/HabitacionInicio";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelPalacio.Llegar();
                break;
            case "TUNEL_ESCENARIO_FARO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionFaro.position);
                Settings.scenery = "Rocosa/Faro/HabitacionInterior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelFaro.Llegar();
                break;
            case "TUNEL_ESCENARIO_OBSERVATORIO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionObservatorio.position);
                Settings.scenery = "Rocosa/Observatorio/Interior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelObservatorio.Llegar();
                break;
            case "TUNEL_ESCENARIO_PALACIO_JUSTICIA":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionTribunal.position);
                Settings.scenery = "Habitada/Tribunal/Interior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelTribunal.Llegar();
                break;
            case "TUNEL_ESCENARIO_PIRAMIDE":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionPiramide.position);
                Settings.scenery = "Desertica/Oasis/MinisterioRiot";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelPiramide.Llegar();
                break;
            case "TUNEL_ESCENARIO_ZONAQUE":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionZonaQue.position);
                Settings.scenery = "Nevada/AbismoInsondable";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelZonaQue.Llegar();
                break;
            case "TUNEL_ESCENARIO_GUARIDA_MIEDO":
                Globals.caminante.transform.position = Globals.Vector3To2D(posicionGuarida.position);
                Settings.scenery = "GuaridaMiedo/Interior";
                EscenariosScript.dictionary[Settings.scenery].Init();
                tunelGuarida.Llegar(transportId);
                break;
            default:
                break;
        }
    }
}
