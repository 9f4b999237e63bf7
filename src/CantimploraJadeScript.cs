/*
 * Drives a jade canteen that appears in two scenery placements, told apart by
 * cantimplora.objectName: one where it can be picked up and one where it is placed at an idol.
 * RegisterStatus seeds shared progress entries in Settings.sceneryObjects. Reset reads those
 * entries to set visibility, actions, the bone meshes, the path collider and the monolith.
 * AbrirInterfaz fills four buttons from the entries and starts a one-second fade-in that Update
 * animates; Update then waits for input, and CerrarInterfaz starts the matching fade-out, which
 * returns control to the player when it ends. DejarSub places the canteen and solves the puzzle
 * once all four flags read "true".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class CantimploraJadeScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    /// <summary>
    /// The objectName of this object picks which placement branch runs in Reset, RecogerSub and
    /// IsEssenceActive, and its status seeds the saved entry.
    /// </summary>
    public ObjetoScript cantimplora;
    public GameObject interfaz;
    public SpriteRenderer fondo;
    /// <summary>
    /// Target alpha of the black background when the panel is fully open; both fades interpolate
    /// between 0 and this value.
    /// </summary>
    public float fondoAlpha;
    /// <summary>
    /// Update casts this to tk2dSlicedSprite on every fade frame, so any other sprite type makes
    /// that cast throw.
    /// </summary>
    public tk2dBaseSprite marco;
    public GameObject botones;
    public GameObject botonRemanso;
    public GameObject botonFronda;
    public GameObject botonIncuria;
    public GameObject botonRefugio;
    /// <summary>
    /// Exactly one of the two bone meshes is rendered at a time, chosen by the "PuzzleIdoloSordo"
    /// status.
    /// </summary>
    public GameObject huesosAbajo;
    public GameObject huesosArriba;
    /// <summary>
    /// Enabled only while the puzzle is unsolved.
    /// </summary>
    public Collider2D pathCollider;
    /// <summary>
    /// Shown and interactive only once the puzzle is solved.
    /// </summary>
    public ObjetoScript monolito;
    [HideInInspector]
    public bool waitingInput;
    bool fadeIn, fadeOut;
    /// <summary>
    /// Seconds elapsed in the current fade; both AbrirInterfaz and CerrarInterfaz reset it to 0.
    /// </summary>
    float t;

    /// <summary>
    /// Adds defaults only for missing keys, so saved progress is left unchanged and repeated calls
    /// have no effect. The canteen's own entry takes its status, or "" when that is null. The four
    /// song flags start as "false", the puzzle as "", and the dialogue as "INICIO".
    /// </summary>
    public void RegisterStatus()
    {
        // Registramos el timplito
        if (!Settings.sceneryObjects.ContainsKey(cantimplora.objectName))
            Settings.sceneryObjects.Add(cantimplora.objectName, new ObjetoEstado(cantimplora.status != null ? cantimplora.status : "", false)); // RECOGIDO

        if (!Settings.sceneryObjects.ContainsKey("CantimploraJadeRemanso"))
            Settings.sceneryObjects.Add("CantimploraJadeRemanso", new ObjetoEstado("false", true));

        if (!Settings.sceneryObjects.ContainsKey("CantimploraJadeFronda"))
            Settings.sceneryObjects.Add("CantimploraJadeFronda", new ObjetoEstado("false", true));

        if (!Settings.sceneryObjects.ContainsKey("CantimploraJadeIncuria"))
            Settings.sceneryObjects.Add("CantimploraJadeIncuria", new ObjetoEstado("false", true));

        if (!Settings.sceneryObjects.ContainsKey("CantimploraJadeRefugio"))
            Settings.sceneryObjects.Add("CantimploraJadeRefugio", new ObjetoEstado("false", true));

        if (!Settings.sceneryObjects.ContainsKey("PuzzleIdoloSordo"))
            Settings.sceneryObjects.Add("PuzzleIdoloSordo", new ObjetoEstado("", false)); // RESUELTO

        if (!Settings.sceneryObjects.ContainsKey("DialogoSonadorCantimploraJade"))
            Settings.sceneryObjects.Add("DialogoSonadorCantimploraJade", new ObjetoEstado("INICIO", true));
    }

    public void Reset()
    {
        // Registration comes first so that the dictionary lookups below find their keys. Names
        // other than the two placements get only registration and the cleared flags.
        RegisterStatus();
        cantimplora.RegisterStatus();

        fadeIn = false;
        fadeOut = false;
        waitingInput = false;
        
        if (cantimplora.objectName.Equals("CantimploraJadeZonaQue"))
        {
            // A canteen already picked up here stays hidden and cannot be interacted with.
            if ("RECOGIDO".Equals(Settings.sceneryObjects["CantimploraJadeZonaQue"].Status))
                cantimplora.SetInteractiveAndVisibleOnScenery(false);
            else
                cantimplora.SetInteractiveAndVisibleOnScenery(true);
        }

        if (cantimplora.objectName.Equals("CantimploraJadeIdolo"))
        {
            // Once placed, the canteen is visible and offers use and take with no accepted object.
            // Otherwise it is hidden and the spot only accepts the item "CantimploraJade", the
            // same state that RecogerSub restores.
            if ("COMBINADO_CON_ICJADE".Equals(Settings.sceneryObjects["CantimploraJadeIdolo"].Status))
            {
                cantimplora.SetVisibleOnScenery(true);
                cantimplora.objetoEscenarioScript.AddAction("usar");
                cantimplora.objetoEscenarioScript.AddAction("coger");
                cantimplora.objetoEscenarioScript.SetUsableWithObject(null);
            }
            else
            {
                cantimplora.SetVisibleOnScenery(false);
                cantimplora.objetoEscenarioScript.RemoveAction("usar");
                cantimplora.objetoEscenarioScript.RemoveAction("coger");
                cantimplora.objetoEscenarioScript.SetUsableWithObject("CantimploraJade");
            }

            // The puzzle state is restored only in the idol placement, because only there are the
            // bones, collider and monolith shown.
            if ("RESUELTO".Equals(Settings.sceneryObjects["PuzzleIdoloSordo"].Status))
            {
                huesosAbajo.GetComponent<MeshRenderer>().enabled = false;
                huesosArriba.GetComponent<MeshRenderer>().enabled = true;
                pathCollider.enabled = false;
                monolito.SetInteractiveAndVisibleOnScenery(true);
            }
            else
            {
                huesosAbajo.GetComponent<MeshRenderer>().enabled = true;
                huesosArriba.GetComponent<MeshRenderer>().enabled = false;
                pathCollider.enabled = true;
                monolito.SetInteractiveAndVisibleOnScenery(false);
            }
        }
    }

    void Update()
    {
        // Runs a three-way state machine: fadeIn first, then fadeOut, then waitingInput. Each fade
        // lasts one second, split into two halves of 0.5 s.
        if (fadeIn)
        {
            t += Time.deltaTime;

            // In the first half the frame grows to 120x160 in steps of 10 as
            // Ceil(Lerp(0,12,p))*10. At t=0.1, p=0.2, giving width Ceil(2.4)*10=30 and height
            // Ceil(3.2)*10=40.
            if (t < 0.5f)
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(0f, 12f, t / 0.5f)) * 10f, Mathf.Ceil(Mathf.Lerp(0f, 16f, t / 0.5f)) * 10f);
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fondoAlpha), t / 0.5f);
                marco.color = new Color(1f, 1f, 1f, t / 0.5f);
            }
            else if (t >= 0.5f && t < 1f)
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(120f, 160f);
                // The second half snaps the frame to full size and fades in the button texts and
                // images.
                fondo.color = new Color(0f, 0f, 0f, fondoAlpha);
                marco.color = Color.white;

                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, (t - 0.5f) / 0.5f);
                    // The regex replaces every pair of hex digits that sits directly before '>',
                    // such as the alpha byte of a rich-text <color=#rrggbbaa> tag, so coloured
                    // spans fade together with the Text alpha. At t=0.75 the value is
                    // RoundToInt(0.5*255)=128, which writes "80>".
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt(((t - 0.5f) / 0.5f) * 255f).ToString("X2") + ">");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    // Images under this whole object, not just under botones, rise only to a
                    // quarter alpha: (1-0.5)/0.5/4 = 0.25 at t=1.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, (t - 0.5f) / 0.5f / 4f);
                }
            }
            else
            {
                // Past one second the final values are set explicitly, because the last deltaTime
                // can skip past the end of the ramp.
                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "ff>");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0.25f);
                }

                // fadeIn is cleared as waitingInput is set, so the next frame enters the input
                // branch.
                fadeIn = false;
                Globals.punteroScript.SetPuntero("Puntero");
                waitingInput = true;
            }
        }
        else if (fadeOut)
        {
            // The fade-out mirrors the fade-in in reverse: texts and images fade during the first
            // half, then the frame shrinks during the second.
            t += Time.deltaTime;

            if (t < 0.5f)
            {
                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 1f - (t / 0.5f));
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", Mathf.RoundToInt((1f - (t / 0.5f)) * 255f).ToString("X2") + ">");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    // Images go from 0.25 down to 0 over the first half.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0.25f - ((t / 0.5f) / 4f));
                }
            }
            else if (t >= 0.5f && t < 1f)
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(Mathf.Ceil(Mathf.Lerp(12f, 0f, (t - 0.5f) / 0.5f)) * 10f, Mathf.Ceil(Mathf.Lerp(16f, 0f, (t - 0.5f) / 0.5f)) * 10f);
                // The frame shrinks with Lerp(12,0) and Lerp(16,0). At t=0.75, p=0.5, so the size
                // is Ceil(6)*10=60 by Ceil(8)*10=80.
                fondo.color = Color.Lerp(new Color(0f, 0f, 0f, fondoAlpha), new Color(0f, 0f, 0f, 0f), (t - 0.5f) / 0.5f);
                marco.color = new Color(1f, 1f, 1f, 1f - (t - 0.5f) / 0.5f);
                
                foreach (Text text in botones.GetComponentsInChildren<Text>())
                {
                    // Texts and images are held at zero for the whole second half.
                    text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
                    text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "00>");
                }

                foreach (Image image in GetComponentsInChildren<Image>())
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
                }
            }
            else
            {
                ((tk2dSlicedSprite)marco).dimensions = new Vector2(0f, 0f);
                // At the end the panel is hidden and control goes back: navigation on,
                // interactionLock off, and the scenery object marked not doing and ready.
                fondo.color = new Color(0f, 0f, 0f, 0f);
                marco.color = new Color(1f, 1f, 1f, 0f);

                fadeOut = false;
                botones.SetActive(false);
                interfaz.SetActive(false);
                NavegacionScript.navigation = true;
                InterfacesCaminanteScript.interactionLock = false;
                cantimplora.objetoEscenarioScript.doing = false;
                cantimplora.objetoEscenarioScript.ready = true;
            }
        }
        else if (waitingInput)
        {
            // Inside the background the default pointer is kept unless the "Puntero-detecta" clip
            // is playing. Outside it the close pointer shows and a left click closes. Escape
            // closes from anywhere.
            if (Globals.Get2DBounds(fondo.bounds).Contains(Globals.GetMousePosition()))
            {
                if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta"))
                    Globals.punteroScript.SetPuntero("Puntero");
            }
            else
            {
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");

                if (InputManager.MouseLeftClick())
                    CerrarInterfaz();
            }
            if(InputManager.Escape())
            {
                CerrarInterfaz();
            }
        }
    }

    public void AbrirInterfaz()
    {
        // On the first open the status moves to "INICIADO" and the dialogue plays;
        // TalkAtFirstSub(true) then calls this method again, which now reaches the else branch.
        if ("INICIO".Equals(Settings.sceneryObjects["DialogoSonadorCantimploraJade"].Status))
        {
            Settings.sceneryObjects["DialogoSonadorCantimploraJade"].SetStatus("INICIADO", true, true);
            StartCoroutine(TalkAtFirstSub(true));
        }
        else
        {
            // Registration ensures the four flag keys exist before they are read.
            RegisterStatus();

            // REMANSO DE PAZ
            if ("true".Equals(Settings.sceneryObjects["CantimploraJadeRemanso"].Status))
            {
                // Each button has three states. When its flag is "true" it is active and shows row
                // 1 of its texts. When the flag is not "true" but "ref:T24QUE:1" is in textRefs it
                // is inactive and shows row 0. Otherwise it is inactive and shows "?".
                botonRemanso.GetComponent<ButtonEvents>().active = true;
                botonRemanso.GetComponent<Text>().text = Globals.GetTexts("CJADE_REMANSO")[1, 0];
            }
            else if (Settings.textRefs.Contains("ref:T24QUE:1"))
            {
                botonRemanso.GetComponent<ButtonEvents>().active = false;
                botonRemanso.GetComponent<Text>().text = Globals.GetTexts("CJADE_REMANSO")[0, 0];
            }
            else
            {
                botonRemanso.GetComponent<ButtonEvents>().active = false;
                botonRemanso.GetComponent<Text>().text = "?";
            }

            // CANTO DE LA FRONDA
            if ("true".Equals(Settings.sceneryObjects["CantimploraJadeFronda"].Status))
            {
                botonFronda.GetComponent<ButtonEvents>().active = true;
                botonFronda.GetComponent<Text>().text = Globals.GetTexts("CJADE_FRONDA")[1, 0];
            }
            else if (Settings.textRefs.Contains("ref:T24QUE:1"))
            {
                botonFronda.GetComponent<ButtonEvents>().active = false;
                botonFronda.GetComponent<Text>().text = Globals.GetTexts("CJADE_FRONDA")[0, 0];
            }
            else
            {
                botonFronda.GetComponent<ButtonEvents>().active = false;
                botonFronda.GetComponent<Text>().text = "?";
            }

            // ECO DE LA INCURIA
            if ("true".Equals(Settings.sceneryObjects["CantimploraJadeIncuria"].Status))
            {
                botonIncuria.GetComponent<ButtonEvents>().active = true;
                botonIncuria.GetComponent<Text>().text = Globals.GetTexts("CJADE_INCURIA")[1, 0];
            }
            else if (Settings.textRefs.Contains("ref:T24QUE:1"))
            {
                botonIncuria.GetComponent<ButtonEvents>().active = false;
                botonIncuria.GetComponent<Text>().text = Globals.GetTexts("CJADE_INCURIA")[0, 0];
            }
            else
            {
                botonIncuria.GetComponent<ButtonEvents>().active = false;
                botonIncuria.GetComponent<Text>().text = "?";
            }

            // SUSURRO DEL REFUGIO
            if ("true".Equals(Settings.sceneryObjects["CantimploraJadeRefugio"].Status))
            {
                botonRefugio.GetComponent<ButtonEvents>().active = true;
                botonRefugio.GetComponent<Text>().text = Globals.GetTexts("CJADE_REFUGIO")[1, 0];
            }
            else if (Settings.textRefs.Contains("ref:T24QUE:1"))
            {
                botonRefugio.GetComponent<ButtonEvents>().active = false;
                botonRefugio.GetComponent<Text>().text = Globals.GetTexts("CJADE_REFUGIO")[0, 0];
            }
            else
            {
                botonRefugio.GetComponent<ButtonEvents>().active = false;
                botonRefugio.GetComponent<Text>().text = "?";
            }
        
            // The fade state is set here, and Update starts animating from the next frame.
            Globals.SetIdle();
            t = 0f;
            fadeIn = true;
            interfaz.SetActive(true);
            botones.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");

            // Every text starts at alpha 0 with its tag bytes at "00", so the first fade-in frame
            // does not flash at full opacity.
            foreach (Text text in botones.GetComponentsInChildren<Text>())
            {
                text.text = Regex.Replace(text.text, @"[0-9a-fA-F]{2}>", "00>");
                text.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    void CerrarInterfaz()
    {
        // Clearing waitingInput stops the input branch at once; from here the fadeOut branch does
        // the rest and restores control at its end.
        waitingInput = false;
        t = 0f;
        fadeOut = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    public void Recoger()
    {
        // Nothing happens when the inventory is full. This method only changes scenery state.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
            StartCoroutine(RecogerSub());
    }

    IEnumerator RecogerSub()
    {
        // Waits until any current interaction releases the lock.
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock);

        // On the first pickup the dialogue plays first. The lock and disabled navigation set here
        // are released by TalkAtFirstSub(false), which ends this wait.
        if ("INICIO".Equals(Settings.sceneryObjects["DialogoSonadorCantimploraJade"].Status))
        {
            Settings.sceneryObjects["DialogoSonadorCantimploraJade"].SetStatus("INICIADO", true, true);
            InterfacesCaminanteScript.interactionLock = true;
            NavegacionScript.navigation = false;
            StartCoroutine(TalkAtFirstSub(false));
            yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock);
        }

        if (cantimplora.objectName.Equals("CantimploraJadeZonaQue"))
        {
            // Reset reads "RECOGIDO" to keep this placement hidden.
            Settings.sceneryObjects["CantimploraJadeZonaQue"].SetStatus("RECOGIDO", true, true);
        }
        else if (cantimplora.objectName.Equals("CantimploraJadeIdolo"))
        {
            // Clearing the status returns the idol spot to the state Reset uses when the canteen
            // is not placed: hidden, still interactive, and accepting only "CantimploraJade".
            Settings.sceneryObjects["CantimploraJadeIdolo"].SetStatus("", true, true);
            cantimplora.SetVisibleOnScenery(false);
            cantimplora.SetInteractiveOnScenery(true);
            cantimplora.objetoEscenarioScript.RemoveAction("usar");
            cantimplora.objetoEscenarioScript.RemoveAction("coger");
            cantimplora.objetoEscenarioScript.SetUsableWithObject("CantimploraJade");
        }
    }

    public void Dejar()
    {
        StartCoroutine(DejarSub());
    }

    IEnumerator DejarSub()
    {
        // Turns the walker toward the canteen: a positive x difference means the canteen is to the
        // right.
        if (transform.position.x - Globals.caminante.transform.position.x > 0f)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("Giving");

        yield return new WaitForSeconds(0.75f);

        // The item leaves the inventory 1.05 s in, after the give animation has started.
        Settings.inventoryObjects.Remove("CantimploraJade");
        
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        cantimplora.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        cantimplora.SetVisibleOnScenery(true);
        cantimplora.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        cantimplora.objetoEscenarioScript.efectos.SetActive(true);
        cantimplora.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoDejarObjeto");
        cantimplora.objetoEscenarioScript.aura.SetActive(true);
        cantimplora.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.5f);

        Globals.SetIdle();
        cantimplora.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        cantimplora.objetoEscenarioScript.efectos.SetActive(false);
        cantimplora.objetoEscenarioScript.aura.SetActive(false);
        // The placed status and the use and take actions are set only after the effects end,
        // matching the placed state that Reset restores.
        Settings.sceneryObjects["CantimploraJadeIdolo"].SetStatus("COMBINADO_CON_ICJADE", true, true);
        cantimplora.objetoEscenarioScript.AddAction("usar");
        cantimplora.objetoEscenarioScript.AddAction("coger");
        cantimplora.objetoEscenarioScript.SetUsableWithObject(null);

        // The puzzle solves only if it is not already "RESUELTO" and all four flags are "true". A
        // sound plays, and after 1 s the bones cross-fade; after another 1.1 s the lower mesh
        // hides, the collider turns off and the monolith appears.
        if (!"RESUELTO".Equals(Settings.sceneryObjects["PuzzleIdoloSordo"].Status)
            && "true".Equals(Settings.sceneryObjects["CantimploraJadeRemanso"].Status)
            && "true".Equals(Settings.sceneryObjects["CantimploraJadeFronda"].Status)
            && "true".Equals(Settings.sceneryObjects["CantimploraJadeIncuria"].Status)
            && "true".Equals(Settings.sceneryObjects["CantimploraJadeRefugio"].Status))
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto");
            Settings.sceneryObjects["PuzzleIdoloSordo"].SetStatus("RESUELTO", true, true);
            yield return new WaitForSeconds(1f);
            SoundManager.PlayOneShot("event:/FX/Escenarios/ZonaQue/MovimientoHuesos");
            huesosArriba.GetComponent<FadeOutScript>().SetInmediate();
            huesosArriba.GetComponent<MeshRenderer>().enabled = true;
            huesosArriba.GetComponent<FadeInScript>().enabled = true;
            huesosAbajo.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(1.1f);
            huesosAbajo.GetComponent<MeshRenderer>().enabled = false;
            pathCollider.enabled = false;
            monolito.SetInteractiveAndVisibleOnScenery(true);
        }

        // Control is handed back on every path through DejarSub, whether or not the puzzle solved.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        cantimplora.objetoEscenarioScript.doing = false;
        cantimplora.objetoEscenarioScript.ready = true;
    }

    IEnumerator TalkAtFirstSub(bool openInterface)
    {
        // Brings in the sonadorNino character with a fade and a 3D sound, plays a look animation,
        // then runs its dialogue and waits while the dialogue interface is active before fading
        // the character out over 1 s.
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);

        Globals.caminanteScript.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Look/Down/Front");
        yield return new WaitForSeconds(0.5f);

        PersonajeScript script = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        // textId is set before Execute so that this dialogue is the one shown.
        Settings.characters["SonadorNino"].textId = "text:/DSONNQUE5";
        script.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

        yield return new WaitForSeconds(1f);

        Globals.caminanteScript.sonadorNino.SetActive(false);

        // With true, AbrirInterfaz runs again and, as the status is now "INICIADO", opens the
        // panel. With false, the lock and navigation set by RecogerSub are released.
        if (openInterface)
        {
            AbrirInterfaz();
        }
        else
        {
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }
    }

    public bool IsEssenceActive()
    {
        // Returns true for any placement other than the idol. For the idol it is true only while
        // the canteen is placed there ("COMBINADO_CON_ICJADE").
        return !cantimplora.objectName.Equals("CantimploraJadeIdolo") || "COMBINADO_CON_ICJADE".Equals(Settings.sceneryObjects["CantimploraJadeIdolo"].Status);
    }
}
