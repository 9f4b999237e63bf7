/*
 * Manages the reflections puzzle overlay and the prism it unlocks. Reset rebuilds the scene from
 * the saved status, which is one of ESENCIA_EXTRAIDA, the solved ABCDEFGHIJKL, an empty string
 * before the puzzle is started, or a scrambled order while it is in progress. Refresh draws the
 * twelve tiles and the reflections from that string. AbrirInterfaz starts a fade-in that Update
 * drives; once it ends, Update waits for a click outside the background or for Escape, then fades
 * out and hands control back. Resolver is started by a tile when the puzzle is solved: it closes
 * the overlay without restoring control, plays the prism effects and a dialogue, and restores
 * control itself at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InterfazPuzzleReflejos : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript puzzle;
    public ObjetoScript prisma;
    public MeshRenderer pantallas, esenciaRenovacionRota;
    public tk2dSprite[] imagenes, reflejos;
    public GameObject interfaz;
    public SpriteRenderer fondo;
    /// <summary>
    /// Background alpha reached at the end of the fade-in.
    /// </summary>
    public float fondoAlpha;
    private BoxCollider2D fondoCollider;
    private bool fadeIn, fadeOut, waitingInput;
    /// <summary>
    /// Set by CerrarInterfaz; when false, the fade-out leaves the overlay active and input locked
    /// so Resolver can finish its sequence.
    /// </summary>
    private bool restoreInteraction;
    private float t;
    private SoundManager.SoundEvent latidoEsenciaAbierta;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puzzle.objectName))
            Settings.sceneryObjects.Add(puzzle.objectName, new ObjetoEstado(puzzle.status ?? "", puzzle.ignoreMementoMori));
    }

    public void Reset()
    {
        RegisterStatus();
        puzzle.RegisterStatus();
        prisma.RegisterStatus();

        // Only the extracted state hides the broken essence, both solved states open the prism,
        // and only the empty state turns off the screens and makes the puzzle non-interactive.
        if ("ESENCIA_EXTRAIDA".Equals(Settings.sceneryObjects[puzzle.objectName].Status))
        {
            esenciaRenovacionRota.enabled = false;
            prisma.objetoMeditacionScript.SetTipoEsencia("abierta");
            puzzle.SetInteractiveOnScenery(true);
            pantallas.enabled = true;
        }

        else if ("ABCDEFGHIJKL".Equals(Settings.sceneryObjects[puzzle.objectName].Status))
        {
            esenciaRenovacionRota.enabled = true;
            prisma.objetoMeditacionScript.SetTipoEsencia("abierta");
            puzzle.SetInteractiveOnScenery(true);
            pantallas.enabled = true;
        }

        else if ("".Equals(Settings.sceneryObjects[puzzle.objectName].Status))
        {
            esenciaRenovacionRota.enabled = true;
            prisma.objetoMeditacionScript.SetTipoEsencia("cerrada");
            puzzle.SetInteractiveOnScenery(false);
            pantallas.enabled = false;
        }

        else
        {
            esenciaRenovacionRota.enabled = true;
            prisma.objetoMeditacionScript.SetTipoEsencia("cerrada");
            puzzle.SetInteractiveOnScenery(true);
            pantallas.enabled = true;
        }

        Refresh();
    }

    public void Refresh()
    {
        int j = 0;
        string status = Settings.sceneryObjects[puzzle.objectName].Status;

        // ESENCIA_EXTRAIDA is drawn as solved and the empty status as the fixed starting order
        // JIACBDGFEHKL, so both give twelve letters to read.
        if (status.Equals("ESENCIA_EXTRAIDA"))
            status = "ABCDEFGHIJKL";
        else if (status.Equals(""))
            status = "JIACBDGFEHKL";

        // j counts only non-empty tiles, so the reflections show the letters in order with the
        // empty slot skipped; for JIACBDGFEHKL, reflejos 0 to 10 get J, I, A, C, B, D, G, F, E, H
        // and K.
        for (int i = 0; i < 12; i++)
        {
            imagenes[i].SetSprite(status.Substring(i, 1));

            if (!status.Substring(i, 1).Equals("L"))
            {
                reflejos[j].SetSprite(status.Substring(i, 1));
                j++;
            }
        }
    }

    private void Awake() {
        fondoCollider = fondo.GetComponent<BoxCollider2D>();
        latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta", SoundManager.SoundEvent.TYPE.ENTITY, 1);
    }

    void Update()
    {
        if (fadeIn)
        {
            // t counts seconds from 0; each fade lasts one second, and t also serves as the tiles'
            // alpha.
            t += Time.deltaTime;
            if (t < 1) {
                fondo.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, fondoAlpha), t);
                for (int i = 0; i < 12; i++)
                    imagenes[i].color = new Color(imagenes[i].color.r, imagenes[i].color.g, imagenes[i].color.b, t);
            }
            else {
                // The end values are set outright because the last lerped frame had t below 1.
                fondo.color = new Color(0, 0, 0, fondoAlpha);
                for (int i = 0; i < 12; i++)
                    imagenes[i].color = new Color(imagenes[i].color.r, imagenes[i].color.g, imagenes[i].color.b, 1f);
                fadeIn = false;
                Globals.punteroScript.SetPuntero("Puntero");
                waitingInput = true;
            }
        }
        else if (fadeOut)
        {
            t += Time.deltaTime;
            if (t < 1) {
                for (int i = 0; i < 12; i++)
                    imagenes[i].color = new Color(imagenes[i].color.r, imagenes[i].color.g, imagenes[i].color.b, 1f - t);
                fondo.color = Color.Lerp(new Color(0, 0, 0, fondoAlpha), new Color(0, 0, 0, 0), t);
            }
            else {
                fondo.color = new Color(0, 0, 0, 0);
                for (int i = 0; i < 12; i++)
                    imagenes[i].color = new Color(imagenes[i].color.r, imagenes[i].color.g, imagenes[i].color.b, 0f);
                fadeOut = false;
                // Only a close made by the player hands control back here; Resolver does this
                // itself after its sequence.
                if (restoreInteraction)
                {
                    interfaz.SetActive(false);
                    puzzle.objetoEscenarioScript.doing = false;
                    puzzle.objetoEscenarioScript.ready = true;
                    InterfacesCaminanteScript.interactionLock = false;
                    NavegacionScript.navigation = true;
                }
            }
        }

        // Gestiona cerrar la interfaz
        else if (waitingInput)
        {
            if (IsMouseOverBackground())
            {
                // The tiles' hover pointer is kept instead of being reset to the normal pointer
                // every frame.
                if (!Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-detecta"))
                    Globals.punteroScript.SetPuntero("Puntero");
            }
            else
            {
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick())
                    CerrarInterfaz(true);
            }

            // Escape closes the overlay wherever the mouse is.
            if (InputManager.Escape())
                CerrarInterfaz(true);
        }
    }

    public void AbrirInterfaz()
    {
        Globals.SetIdleUp();
        t = 0;
        // Update runs the fade, and only when it finishes is the pointer made normal and input
        // awaited.
        fadeIn = true;
        interfaz.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
    }

    private void CerrarInterfaz(bool restoreInteraction)
    {
        waitingInput = false;
        // t is reset so that Update runs the fade-out for a full second.
        t = 0;
        fadeOut = true;
        this.restoreInteraction = restoreInteraction;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    public IEnumerator Resolver()
    {
        // Update stops handling close input during the two-second pause after the solved sound.
        waitingInput = false;
        SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto", true);
        yield return new WaitForSeconds(2f);
        CerrarInterfaz(false);
        // Waits for Update to finish the fade-out; because restoreInteraction is false, the
        // overlay stays active and input stays locked.
        yield return new WaitWhile(() => fadeOut);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // The prism is marked as listened and its essence opened, then the aura and effects show
        // for about 3.2 seconds (0.6 + 2 + 0.6).
        Settings.sceneryObjects[prisma.objectName].listened = true;
        prisma.objetoMeditacionScript.SetTipoEsencia("abierta");
        prisma.objetoEscenarioScript.aura.SetActive(true);
        prisma.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);
        prisma.objetoEscenarioScript.efectos.SetActive(true);
        prisma.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
        // The heartbeat event plays from here until the aura's fade-out wait has ended.
        SoundManager.StartEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
        yield return new WaitForSeconds(2f);
        prisma.objetoEscenarioScript.efectos.SetActive(false);
        prisma.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
        prisma.objetoEscenarioScript.aura.SetActive(false);

        Globals.caminanteScript.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.5f);

        if (!CaminanteObjetosScript.planoAstral)
            Globals.caminanteAnimator.Play("Look/Down/Front");

        yield return new WaitForSeconds(0.5f);

        PersonajeScript sonadorScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        // The same spirit sequence as the wisp's first talk, with a different text id.
        Settings.characters["SonadorNino"].textId = "text:/DSONNQUE4";
        sonadorScript.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1);

        Globals.caminanteScript.sonadorNino.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero");
        puzzle.objetoEscenarioScript.doing = false;
        puzzle.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        // The overlay is deactivated last, after control and the puzzle's flags have been
        // restored.
        interfaz.SetActive(false);
    }

    public void ExtraerEsenciaAlba()
    {
        // The saved status becomes ESENCIA_EXTRAIDA, which Reset and Refresh treat as solved with
        // the broken essence hidden.
        Settings.sceneryObjects[puzzle.objectName].SetStatus("ESENCIA_EXTRAIDA", true, true);
        esenciaRenovacionRota.enabled = false;
    }

    private bool IsMouseOverBackground()
    {
        // The mouse counts as over the overlay when it lies inside the background's BoxCollider2D,
        // which Awake caches.
        return fondoCollider.OverlapPoint(Globals.GetMousePosition());
    }
}
