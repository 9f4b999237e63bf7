/*
 * Runs a door puzzle whose progress is a status string in Settings.sceneryObjects under the door's
 * objectName: empty, then "COMBINADO_CON_" plus a letter per inserted compass item (G, R, S), then
 * "INICIO", then "RESUELTO". Reset rebuilds the visuals from that status, UsarCompases appends
 * letters, and AbrirInterfaz picks a character comment, an automatic resolution or the puzzle
 * overlay. Inside the overlay, Update fades in, reads the mouse, and fades out. Placing a held
 * compass on a vertex multiplies two segments' colours by its arm colours. When all nine segments
 * match their targets, AbrirPuerta saves the solved state and opens the door.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class PuertaSubmarinoScript : MonoBehaviour, IObjetoDinamico
{
    /// <summary>
    /// Scenery object whose objectName keys the door's saved status. Its objetoEscenarioScript
    /// holds the "usar" action, the list of accepted inventory items, and the doing/ready flags
    /// that every path ending an interaction resets.
    /// </summary>
    public ObjetoScript puerta;
    /// <summary>
    /// Door layers whose MeshRenderers Reset sets per status. AbrirPuerta and ResolverPuzzle
    /// cross-fade them through their FadeInScript and FadeOutScript components.
    /// </summary>
    public GameObject puertaCerrada;
    public GameObject puertaAbierta;
    public GameObject puertaCompases;
    public GameObject puertaCircuitos;
    /// <summary>
    /// Its tk2dSpriteAnimator plays "Cerrada" or "Abierta" as resting states in Reset, and "Abrir"
    /// or "Cerrar" when the compartment changes during play.
    /// </summary>
    public GameObject panelCompases;
    /// <summary>
    /// Per-item renderers, each shown while the matching letter G, R or S is in the door's status,
    /// and hidden again once the puzzle is solved.
    /// </summary>
    public GameObject compasesGuru;
    public GameObject compasesRestauradora;
    public GameObject compasesSiameses;
    public GameObject circuitos;
    /// <summary>
    /// Root of the puzzle overlay. AbrirInterfaz activates it, and it is deactivated only at the
    /// end of the fade-out in Update.
    /// </summary>
    public GameObject interfaz;
    /// <summary>
    /// Overlay area. With no compass held, a left click or Escape while the pointer is outside it
    /// closes the overlay and returns control.
    /// </summary>
    public BoxCollider2D fondoCollider;
    public tk2dSprite fondo;
    /// <summary>
    /// Alpha the black backdrop reaches at the end of the fade-in and starts from in the fade-out.
    /// </summary>
    public float fondoAlpha;
    /// <summary>
    /// Reset button area. Clicking it runs ResetPuzzle, and it is only tested while no compass is
    /// held and no compass is under the pointer.
    /// </summary>
    public BoxCollider2D reset;
    public Text resetText;
    /// <summary>
    /// Overlay sprites whose alpha follows t during both fades while their RGB is kept.
    /// </summary>
    public tk2dSprite[] sprites;
    /// <summary>
    /// Pickable compasses in the tray. CogerCompas assigns arm colours for indices 0 to 8, and a
    /// placed index is recorded in compasesUsados.
    /// </summary>
    public GameObject[] compases;
    /// <summary>
    /// Drop zone. With a compass held, a left click inside it puts the compass back in the tray
    /// through DejarCompas.
    /// </summary>
    public BoxCollider2D cajaCompases;
    /// <summary>
    /// Held-compass object that follows the mouse. Update activates it while compassIndex is set,
    /// and DejarCompas and ColocarCompas deactivate it.
    /// </summary>
    public GameObject compas;
    public MeshRenderer compasV;
    /// <summary>
    /// Six arm slots around the held compass. Exactly two adjacent slots, (i, i+1) modulo 6, are
    /// visible at a time, and only visible slots carry a non-white colour.
    /// </summary>
    public GameObject[] compasB;
    /// <summary>
    /// Six drop points. Each accepts only certain arm pairs; Update checks the pair and
    /// ColocarCompas applies it.
    /// </summary>
    public GameObject[] vertices;
    /// <summary>
    /// Line segments tinted by multiplication, starting from white. Yellow times cyan gives
    /// Color.green and cyan times magenta gives Color.blue, the two colours the win check compares
    /// against.
    /// </summary>
    public GameObject[] segmentos;
    /// <summary>
    /// Tip markers enabled in pairs next to the two segments a placement colours; ResetPuzzle hides
    /// them all.
    /// </summary>
    public MeshRenderer[] puntas;
    /// <summary>
    /// Both are switched off once the door reaches its solved state, together with the door's
    /// interactivity.
    /// </summary>
    public MeshRenderer fondoPuerta;
    public BoxCollider2D pathCollider;

    /// <summary>
    /// Update modes, tested as an else-if chain in the order fadeIn, fadeOut, waitingInput, so only
    /// one runs per frame.
    /// </summary>
    private bool fadeIn;
    private bool fadeOut;
    private bool waitingInput;
    /// <summary>
    /// Set when something clickable is under the pointer this frame. When it stays false, the
    /// pointer falls back to "Puntero".
    /// </summary>
    private bool mouseover;
    /// <summary>
    /// Stored by CerrarInterfaz. AbrirPuerta passes false so the fade-out does not hand control
    /// back before that coroutine's door animation has finished.
    /// </summary>
    private bool restoreInteraction;
    /// <summary>
    /// Fade clock in seconds, zeroed when a fade starts. Both fades end on the first frame it
    /// reaches 1.
    /// </summary>
    private float t;
    /// <summary>
    /// Indices of compasses already placed, which cannot be picked again. ResetPuzzle creates it,
    /// and AbrirInterfaz calls ResetPuzzle before input is enabled, so Update never reads it before
    /// it exists.
    /// </summary>
    private List<int> compasesUsados;
    /// <summary>
    /// Pure yellow (1,1,0). Unity's Color.yellow is not pure, so its product with cyan would not
    /// equal Color.green and the win check could never pass.
    /// </summary>
    private Color yellow = new Color(1f, 1f, 0f, 1f);
    /// <summary>
    /// Index into compases of the held compass, or -1 when none is held.
    /// </summary>
    private int compassIndex = -1;

    /// <summary>
    /// Adds the three status entries this class reads, each with an empty status, and only when
    /// missing, so saved statuses are kept and later lookups by key find an entry. The puzzle
    /// record always gets true as its second argument; the door uses puerta.ignoreMementoMori.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado("", puerta.ignoreMementoMori));
        if (!Settings.sceneryObjects.ContainsKey("PUZZLE_SUBMARINO_ESTADO"))
            Settings.sceneryObjects.Add("PUZZLE_SUBMARINO_ESTADO", new ObjetoEstado("", true));
        if (!Settings.sceneryObjects.ContainsKey("ObservatorioAbandonado"))
            Settings.sceneryObjects.Add("ObservatorioAbandonado", new ObjetoEstado("", false));
    }

    /// <summary>
    /// Rebuilds the scene from the saved status. Each branch sets every door renderer, the panel
    /// animation, the "usar" action, the accepted items, interactivity, fondoPuerta and
    /// pathCollider, so the result does not depend on the previous state. A status matching none of
    /// the four forms leaves everything as it was.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();

        puerta.RegisterStatus();

        if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            // Puerta del circuito de los compases sin combinar (inicial, nueva partida)
            puertaCerrada.GetComponent<MeshRenderer>().enabled = true;
            puertaAbierta.GetComponent<MeshRenderer>().enabled = false;
            puertaCompases.GetComponent<MeshRenderer>().enabled = false;
            puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
            panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Cerrada");
            compasesGuru.GetComponent<MeshRenderer>().enabled = false;
            compasesRestauradora.GetComponent<MeshRenderer>().enabled = false;
            compasesSiameses.GetComponent<MeshRenderer>().enabled = false;
            circuitos.GetComponent<MeshRenderer>().enabled = false;

            puerta.objetoEscenarioScript.RemoveAction("usar");
            // Empty status: the door accepts all three items and has no "usar" action yet.
            puerta.objetoEscenarioScript.SetUsableWithObject("CompasesGuru+CompasesRestauradora+CompasesSiameses");
            puerta.SetInteractiveAndVisibleOnScenery(true);
            fondoPuerta.enabled = true;
            pathCollider.enabled = true;
        }
        else if (Settings.sceneryObjects[puerta.objectName].Status.StartsWith("COMBINADO_CON_"))
        {
            // Inicio del circuito, se ha metido algún compás pero no todos
            puertaCerrada.GetComponent<MeshRenderer>().enabled = true;
            puertaAbierta.GetComponent<MeshRenderer>().enabled = false;
            puertaCompases.GetComponent<MeshRenderer>().enabled = false;
            puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
            panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Abierta");
            compasesGuru.GetComponent<MeshRenderer>().enabled = false;
            compasesRestauradora.GetComponent<MeshRenderer>().enabled = false;
            compasesSiameses.GetComponent<MeshRenderer>().enabled = false;
            circuitos.GetComponent<MeshRenderer>().enabled = false;

            puerta.objetoEscenarioScript.AddAction("usar");

            // Starts from all three names and cuts out each inserted one. Example: status
            // "COMBINADO_CON_R" removes "CompasesRestauradora+" and leaves
            // "CompasesGuru+CompasesSiameses". Siameses is last in the list, so its leading '+' is
            // what gets removed.
            string usableWithObject = "CompasesGuru+CompasesRestauradora+CompasesSiameses";
            // The prefix "COMBINADO_CON_" contains none of G, R or S, so these Contains checks
            // only see the appended letters.
            if (Settings.sceneryObjects[puerta.objectName].Status.Contains("G"))
            {
                compasesGuru.GetComponent<MeshRenderer>().enabled = true;
                usableWithObject = usableWithObject.Replace("CompasesGuru+", "");
            }
            if (Settings.sceneryObjects[puerta.objectName].Status.Contains("R"))
            {
                compasesRestauradora.GetComponent<MeshRenderer>().enabled = true;
                usableWithObject = usableWithObject.Replace("CompasesRestauradora+", "");
            }
            if (Settings.sceneryObjects[puerta.objectName].Status.Contains("S"))
            {
                compasesSiameses.GetComponent<MeshRenderer>().enabled = true;
                usableWithObject = usableWithObject.Replace("+CompasesSiameses", "");
            }
            puerta.objetoEscenarioScript.SetUsableWithObject(usableWithObject);
            puerta.SetInteractiveAndVisibleOnScenery(true);
            fondoPuerta.enabled = true;
            pathCollider.enabled = true;
        }
        else if ("INICIO".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            // Circuito abierto, con todos los compases metidos
            puertaCerrada.GetComponent<MeshRenderer>().enabled = true;
            puertaAbierta.GetComponent<MeshRenderer>().enabled = false;
            puertaCompases.GetComponent<MeshRenderer>().enabled = false;
            puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
            panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Abierta");
            compasesGuru.GetComponent<MeshRenderer>().enabled = true;
            compasesRestauradora.GetComponent<MeshRenderer>().enabled = true;
            compasesSiameses.GetComponent<MeshRenderer>().enabled = true;
            circuitos.GetComponent<MeshRenderer>().enabled = false;

            puerta.objetoEscenarioScript.AddAction("usar");
            // All three items are in, so no item is accepted any more and only the "usar" action
            // remains.
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
            puerta.SetInteractiveAndVisibleOnScenery(true);
            fondoPuerta.enabled = true;
            pathCollider.enabled = true;
        }
        else if ("RESUELTO".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            // Puerta del circuito de los compases en estado final
            puertaCerrada.GetComponent<MeshRenderer>().enabled = false;
            puertaAbierta.GetComponent<MeshRenderer>().enabled = true;
            puertaCompases.GetComponent<MeshRenderer>().enabled = false;
            puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
            panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Cerrada");
            compasesGuru.GetComponent<MeshRenderer>().enabled = false;
            compasesRestauradora.GetComponent<MeshRenderer>().enabled = false;
            compasesSiameses.GetComponent<MeshRenderer>().enabled = false;
            circuitos.GetComponent<MeshRenderer>().enabled = true;

            puerta.objetoEscenarioScript.RemoveAction("usar");
            puerta.objetoEscenarioScript.SetUsableWithObject(null);
            puerta.SetInteractiveAndVisibleOnScenery(false);
            fondoPuerta.enabled = false;
            pathCollider.enabled = false;
        }
    }

    /// <summary>
    /// Per-frame driver of the overlay. Each fade runs for one second of t. The input branch has
    /// two sub-modes chosen by compassIndex: holding a compass, or browsing the tray, the reset
    /// button and the area outside the overlay, where a click closes it.
    /// </summary>
    void Update()
    {
        if (fadeIn)
        {
            // Example: after 0.25 s the backdrop is at a quarter of fondoAlpha and the sprites at
            // alpha 0.25. The label's hex pairs become "40>", because RoundToInt(63.75) = 64 =
            // 0x40.
            t += Time.deltaTime;

            if (t < 1)
            {
                fondo.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, fondoAlpha), t);
                foreach (tk2dSprite sprite in sprites)
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, t);
                resetText.color = new Color(resetText.color.r, resetText.color.g, resetText.color.b, t);
                // Every group of two hex digits directly followed by '>' in the label text is
                // overwritten with the current alpha in uppercase hex, alongside the alpha of
                // Text.color.
                resetText.text = Regex.Replace(resetText.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt(t * 255).ToString("X2") + ">");
            }
            else
            {
                // Final values are set exactly, because t has usually passed 1 on the last frame
                // and the interpolating branch never runs with t equal to 1.
                fondo.color = new Color(0, 0, 0, fondoAlpha);
                foreach (tk2dSprite sprite in sprites)
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
                resetText.color = new Color(resetText.color.r, resetText.color.g, resetText.color.b, 1);
                resetText.text = Regex.Replace(resetText.text, "[0-9a-fA-F]{2}>", "ff>");

                fadeIn = false;
                // Input opens only here, after the fade completes. The pointer is reset, overlay
                // buttons are enabled and waitingInput is set, so the input branch starts on the
                // next frame.
                Globals.punteroScript.SetPuntero("Puntero");
                BasicButtonEvents.interaction = true;
                waitingInput = true;
            }
        }
        else if (fadeOut)
        {
            // Mirror of the fade-in, using 1 - t for the alphas and the label's hex pairs.
            t += Time.deltaTime;

            if (t < 1)
            {
                resetText.color = new Color(resetText.color.r, resetText.color.g, resetText.color.b, 1 - t);
                resetText.text = Regex.Replace(resetText.text, "[0-9a-fA-F]{2}>", Mathf.RoundToInt((1 - t) * 255).ToString("X2") + ">");
                foreach (tk2dSprite sprite in sprites)
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - t);
                fondo.color = Color.Lerp(new Color(0, 0, 0, fondoAlpha), new Color(0, 0, 0, 0), t);
            }
            else
            {
                fondo.color = new Color(0, 0, 0, 0);
                foreach (tk2dSprite sprite in sprites)
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
                resetText.color = new Color(resetText.color.r, resetText.color.g, resetText.color.b, 0);
                resetText.text = Regex.Replace(resetText.text, "[0-9a-fA-F]{2}>", "00>");

                fadeOut = false;
                // The overlay root is deactivated only after everything has reached alpha 0.
                interfaz.SetActive(false);

                // Only closes started by the player return control here. AbrirPuerta passes false
                // and restores the same four values at the end of its own sequence.
                if (restoreInteraction)
                {
                    NavegacionScript.navigation = true;
                    InterfacesCaminanteScript.interactionLock = false;

                    puerta.objetoEscenarioScript.doing = false;
                    puerta.objetoEscenarioScript.ready = true;
                }
            }
        }
        else if (waitingInput)
        {
            // Mover compás y girar si botón derecho está pulsado
            if (compassIndex != -1)
            {
                // The held compass tracks the mouse every frame. It is activated here and not in
                // CogerCompas, so it appears on the first input frame after a pick.
                compas.transform.position = Globals.GetMousePosition();
                if (!compas.activeSelf)
                    compas.SetActive(true);

                // Right click moves the arm pair one step around the six slots; see GirarCompas.
                if (InputManager.MouseRightClick())
                    GirarCompas();

                // Dejar compás
                if (cajaCompases.OverlapPoint(Globals.GetMousePosition()))
                {
                    Globals.punteroScript.SetPuntero("Puntero-detecta");
                    if (InputManager.MouseLeftClick()) DejarCompas();
                }
                else
                {
                    // Coger compas
                    mouseover = false;
                    // A vertex reacts only if the visible arm pair is one it accepts. These tables
                    // must match the branches in ColocarCompas, or a placement could mark a vertex
                    // and colour nothing. Example: right after CogerCompas the pair is (1,2),
                    // which vertices 0, 1 and 2 accept.
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        if (vertices[i].GetComponent<CircleCollider2D>().OverlapPoint(Globals.GetMousePosition()))
                        {
                            switch (i)
                            {
                                case 0:
                                    if (((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                                case 1:
                                    if (((compasB[0].GetComponent<MeshRenderer>().enabled) && (compasB[1].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                                case 2:
                                    if (((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[2].GetComponent<MeshRenderer>().enabled) && (compasB[3].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                                case 3:
                                    if (((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                                case 4:
                                    if (((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[4].GetComponent<MeshRenderer>().enabled) && (compasB[5].GetComponent<MeshRenderer>().enabled)) ||
                                        ((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                                case 5:
                                    if (((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled))) mouseover = true;
                                    break;
                            }

                            if (mouseover)
                            {
                                Globals.punteroScript.SetPuntero("Puntero-detecta");
                                if (InputManager.MouseLeftClick())
                                {
                                    ColocarCompas(i);
                                    // Stops scanning after a placement, because compassIndex is
                                    // now -1.
                                    break;
                                }
                            }
                        }
                    }

                    if (!mouseover)
                        Globals.punteroScript.SetPuntero("Puntero");
                }

                // Escape cancels the hold the same way as clicking the drop zone.
                if (InputManager.Escape())
                    DejarCompas();
            }
            else
            {
                // With no compass held, the pointer inside the overlay area browses the tray and
                // the reset button. Outside that area, clicking closes the overlay.
                if (IsMouseOverBackground())
                {
                    mouseover = false;

                    for (int i = 0; i < compases.Length; i++)
                    {
                        // Placed compasses are skipped, so each one can be used once per puzzle
                        // round until ResetPuzzle.
                        if ((!compasesUsados.Contains(i)) && compases[i].GetComponent<BoxCollider2D>().OverlapPoint(Globals.GetMousePosition()))
                        {
                            mouseover = true;

                            Globals.punteroScript.SetPuntero("Puntero-detecta");
                            if (InputManager.MouseLeftClick())
                            {
                                CogerCompas(i);
                                break;
                            }
                        }
                    }

                    // The reset button is only considered when no tray compass is under the
                    // pointer.
                    if ((!mouseover) && reset.OverlapPoint((Vector2)Globals.GetMousePosition()))
                    {
                        mouseover = true;
                        Globals.punteroScript.SetPuntero("Puntero-detecta");
                        if (InputManager.MouseLeftClick())
                        {
                            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                            ResetPuzzle();
                        }
                    }

                    if (!mouseover)
                        Globals.punteroScript.SetPuntero("Puntero");

                    if (InputManager.Escape())
                        CerrarInterfaz(restoreInteraction: true);
                }
                else
                {
                    // Outside the overlay area the pointer shows the close cursor. A click and
                    // Escape both close the overlay and return control.
                    Globals.punteroScript.SetPunteroExt("Puntero-cerrar");

                    if (InputManager.MouseLeftClick())
                        CerrarInterfaz(restoreInteraction: true);

                    if (InputManager.Escape())
                        CerrarInterfaz(restoreInteraction: true);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for using a compass item on the door. The work runs as a coroutine so it can
    /// wait between animation steps.
    /// </summary>
    public void UsarCompases()
    {
        StartCoroutine(UsarCompasesSub());
    }

    /// <summary>
    /// Inserts the item named by ObjetosScript.usingObjectWith. It appends that item's letter,
    /// removes its name from the accepted list and removes it from the inventory. Example:
    /// inserting Guru, then Siameses, then Restauradora gives "COMBINADO_CON_G", then
    /// "COMBINADO_CON_GS", then "INICIO".
    /// </summary>
    private IEnumerator UsarCompasesSub()
    {
        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.5f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Back");

        yield return new WaitForSeconds(0.5f);

        // Only the first item inserted finds an empty status. It sets the bare prefix, opens the
        // compartment and adds "usar", then waits 1 s for the animation before its letter is
        // appended.
        if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus("COMBINADO_CON_", true, true);

            SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/AbrirCompartimento");
            panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Abrir");

            puerta.objetoEscenarioScript.AddAction("usar");

            yield return new WaitForSeconds(1f);
        }

        // Read after the first-insertion branch from the door's current accepted list, so it
        // already reflects earlier insertions.
        string usableWithObject = puerta.objetoEscenarioScript.usableWithObject;

        if ("CompasesGuru".Equals(ObjetosScript.usingObjectWith))
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus(Settings.sceneryObjects[puerta.objectName].Status + "G", true, true);
            compasesGuru.GetComponent<MeshRenderer>().enabled = true;
            usableWithObject = usableWithObject.Replace("CompasesGuru+", "");
        }
        else if ("CompasesRestauradora".Equals(ObjetosScript.usingObjectWith))
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus(Settings.sceneryObjects[puerta.objectName].Status + "R", true, true);
            compasesRestauradora.GetComponent<MeshRenderer>().enabled = true;
            usableWithObject = usableWithObject.Replace("CompasesRestauradora+", "");
        }
        else if ("CompasesSiameses".Equals(ObjetosScript.usingObjectWith))
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus(Settings.sceneryObjects[puerta.objectName].Status + "S", true, true);
            compasesSiameses.GetComponent<MeshRenderer>().enabled = true;
            usableWithObject = usableWithObject.Replace("+CompasesSiameses", "");
        }

        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");

        yield return new WaitForSeconds(0.5f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();

        // Once all three letters are present, the status is replaced by "INICIO" and the door
        // stops accepting items.
        if (Settings.sceneryObjects[puerta.objectName].Status.Contains("G") &&
            Settings.sceneryObjects[puerta.objectName].Status.Contains("R") &&
            Settings.sceneryObjects[puerta.objectName].Status.Contains("S"))
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus("INICIO", true, true);
            usableWithObject = null;
        }

        puerta.objetoEscenarioScript.SetUsableWithObject(usableWithObject);

        // The item leaves the inventory only after the new status has been saved.
        Settings.inventoryObjects.Remove(ObjetosScript.usingObjectWith);

        // Hands control back. Every path that ends an interaction with this door resets these same
        // four values.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Routes the door's "usar" action. While some items are missing, a character comment plays. If
    /// the shared puzzle record is already "RESUELTO", the door opens without the overlay.
    /// Otherwise the overlay opens; only this last path starts the fade-in, and ResetPuzzle runs
    /// before any input is possible.
    /// </summary>
    public void AbrirInterfaz()
    {
        Globals.SetIdleUp();

        if (Settings.sceneryObjects[puerta.objectName].Status.StartsWith("COMBINADO_CON_"))
        {
            StartCoroutine(ComentarioSonador());
        }
        else if (Settings.sceneryObjects["PUZZLE_SUBMARINO_ESTADO"].Status.Equals("RESUELTO"))
        {
            StartCoroutine(ResolverPuzzle());
        }
        else
        {
            // Inicializar parámetros iniciales
            t = 0f;
            // t is zeroed here because both fades share it. The label's hex alpha below is also
            // set to 00 so it matches t = 0.
            fadeIn = true;
            interfaz.SetActive(true);

            // Sonido para los textos
            SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir");

            // Fade
            resetText.text = Regex.Replace(resetText.text, "[0-9a-fA-F]{2}>", "00>");

            // Set del puzzle
            ResetPuzzle();

            // Tooltip de keymapping
            Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_PUZZLE_COMPASES", 100, 30);
        }
    }

    /// <summary>
    /// Shows the character and fades it in with a sound, then turns the walker to look down and
    /// sets the character's dialogue id before running it. After the dialogue it fades the
    /// character out, deactivates it 1 s later and returns control.
    /// </summary>
    private IEnumerator ComentarioSonador()
    {
        Globals.caminanteScript.sonadorNino.SetActive(true);

        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.5f);

        Globals.caminanteAnimator.Play("Look/Down/Front");

        yield return new WaitForSeconds(0.5f);

        PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONNOBS3";
        personajeScript.Execute();

        // Polls every frame while the dialogue interface is active, so the fade-out cannot start
        // during the dialogue.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

        yield return new WaitForSeconds(1f);

        Globals.caminanteScript.sonadorNino.SetActive(false);

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Picks the compass at index. It hides it in the tray, shows compasV, resets the visible arm
    /// pair to slots 1 and 2, and colours those two by index. The other four slots are whitened so
    /// GirarCompas only ever carries the two arm colours.
    /// </summary>
    private void CogerCompas(int index)
    {
        compassIndex = index;

        Globals.punteroScript.SetPuntero("Puntero");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SeleccionarObjeto");

        compases[index].GetComponent<MeshRenderer>().enabled = false;
        compasV.enabled = true;

        compasB[0].GetComponent<MeshRenderer>().enabled = false;
        compasB[1].GetComponent<MeshRenderer>().enabled = true;
        compasB[2].GetComponent<MeshRenderer>().enabled = true;
        compasB[3].GetComponent<MeshRenderer>().enabled = false;
        compasB[4].GetComponent<MeshRenderer>().enabled = false;
        compasB[5].GetComponent<MeshRenderer>().enabled = false;

        compasB[0].GetComponent<tk2dSprite>().color = Color.white;
        compasB[3].GetComponent<tk2dSprite>().color = Color.white;
        compasB[4].GetComponent<tk2dSprite>().color = Color.white;
        compasB[5].GetComponent<tk2dSprite>().color = Color.white;

        // Arm colours per compass, slot 1 then slot 2. Example: compass 0 puts yellow on slot 1
        // and magenta on slot 2. Dropped on vertex 0, it multiplies segment 1 by yellow and
        // segment 0 by magenta.
        switch (index)
        {
            case 0:
                compasB[1].GetComponent<tk2dSprite>().color = yellow;
                compasB[2].GetComponent<tk2dSprite>().color = Color.magenta;
                break;

            case 1:
                compasB[1].GetComponent<tk2dSprite>().color = Color.magenta;
                compasB[2].GetComponent<tk2dSprite>().color = yellow;
                break;

            case 2:
                compasB[1].GetComponent<tk2dSprite>().color = Color.cyan;
                compasB[2].GetComponent<tk2dSprite>().color = Color.magenta;
                break;

            case 3:
                compasB[1].GetComponent<tk2dSprite>().color = Color.cyan;
                compasB[2].GetComponent<tk2dSprite>().color = Color.cyan;
                break;

            case 4:
                compasB[1].GetComponent<tk2dSprite>().color = Color.cyan;
                compasB[2].GetComponent<tk2dSprite>().color = Color.cyan;
                break;

            case 5:
                compasB[1].GetComponent<tk2dSprite>().color = Color.cyan;
                compasB[2].GetComponent<tk2dSprite>().color = Color.cyan;
                break;

            case 6:
                compasB[1].GetComponent<tk2dSprite>().color = Color.cyan;
                compasB[2].GetComponent<tk2dSprite>().color = yellow;
                break;

            case 7:
                compasB[1].GetComponent<tk2dSprite>().color = yellow;
                compasB[2].GetComponent<tk2dSprite>().color = Color.cyan;
                break;

            case 8:
                compasB[1].GetComponent<tk2dSprite>().color = yellow;
                compasB[2].GetComponent<tk2dSprite>().color = yellow;
                break;
        }
    }

    /// <summary>
    /// Moves the visible pair one slot forward and carries its colours along. It finds the first
    /// visible slot i, hides it, shows slot (i+2) mod 6, moves the colour of i+1 to i+2 and of i to
    /// i+1, and whitens i. Example: pair (1,2) with A on 1 and B on 2 becomes (2,3) with A on 2 and
    /// B on 3; six turns bring it back.
    /// </summary>
    private void GirarCompas()
    {
        for (int i = 0; i < 6; i++)
        {
            if (compasB[i].GetComponent<MeshRenderer>().enabled)
            {
                // Slot 0 visible together with slot 5 means the wrapped pair (5,0). Handling it as
                // (0,1) would leave slots 5 and 2 visible, which are not adjacent.
                if ((i == 0) && (compasB[5].GetComponent<MeshRenderer>().enabled))
                {
                    i = 5;
                }

                compasB[i].GetComponent<MeshRenderer>().enabled = false;
                compasB[(i + 2) % 6].GetComponent<MeshRenderer>().enabled = true;
                // Order matters: slot i+2 copies slot i+1 before slot i+1 is overwritten from slot
                // i.
                compasB[(i + 2) % 6].GetComponent<tk2dSprite>().color = compasB[(i + 1) % 6].GetComponent<tk2dSprite>().color;
                compasB[(i + 1) % 6].GetComponent<tk2dSprite>().color = compasB[i].GetComponent<tk2dSprite>().color;
                compasB[i].GetComponent<tk2dSprite>().color = Color.white;

                // Returns after one step so the newly shown slot is not moved again later in the
                // same loop.
                return;
            }
        }
    }

    /// <summary>
    /// Returns the held compass to the tray without adding it to compasesUsados, so it can be
    /// picked again. compassIndex must hold a valid index when this is called.
    /// </summary>
    private void DejarCompas()
    {
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");

        compases[compassIndex].GetComponent<MeshRenderer>().enabled = true;

        compas.SetActive(false);
        compassIndex = -1;
    }

    /// <summary>
    /// Places the held compass on a vertex. It marks the vertex and, for the visible arm pair,
    /// multiplies two segments by the two arm colours, then shows those segments and two tips.
    /// Multiplication never raises a channel, so only ResetPuzzle can undo a wrong tint: yellow
    /// times magenta gives red, and no later tint turns red into green or blue.
    /// </summary>
    private void ColocarCompas(int vertice)
    {
        vertices[vertice].GetComponent<MeshRenderer>().enabled = true;

        switch (vertice)
        {
            case 0:
                if (((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled)))
                {
                    // Example: compass 7 (yellow on slot 1, cyan on slot 2) turns white segment 0
                    // cyan and segment 1 yellow here. Each of these segments then needs one more
                    // matching tint to become green.
                    segmentos[0].GetComponent<tk2dSprite>().color = segmentos[0].GetComponent<tk2dSprite>().color * compasB[2].GetComponent<tk2dSprite>().color;
                    segmentos[1].GetComponent<tk2dSprite>().color = segmentos[1].GetComponent<tk2dSprite>().color * compasB[1].GetComponent<tk2dSprite>().color;
                    segmentos[0].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[1].GetComponent<MeshRenderer>().enabled = true;
                    puntas[1].enabled = true;
                    puntas[2].enabled = true;
                }
                break;

            case 1:
                if (((compasB[0].GetComponent<MeshRenderer>().enabled) && (compasB[1].GetComponent<MeshRenderer>().enabled)))
                {
                    segmentos[2].GetComponent<tk2dSprite>().color = segmentos[2].GetComponent<tk2dSprite>().color * compasB[0].GetComponent<tk2dSprite>().color;
                    segmentos[4].GetComponent<tk2dSprite>().color = segmentos[4].GetComponent<tk2dSprite>().color * compasB[1].GetComponent<tk2dSprite>().color;
                    segmentos[2].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[4].GetComponent<MeshRenderer>().enabled = true;
                    puntas[2].enabled = true;
                    puntas[4].enabled = true;
                }
                else if (((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled)))
                {
                    segmentos[3].GetComponent<tk2dSprite>().color = segmentos[3].GetComponent<tk2dSprite>().color * compasB[2].GetComponent<tk2dSprite>().color;
                    segmentos[4].GetComponent<tk2dSprite>().color = segmentos[4].GetComponent<tk2dSprite>().color * compasB[1].GetComponent<tk2dSprite>().color;
                    segmentos[3].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[4].GetComponent<MeshRenderer>().enabled = true;
                    puntas[3].enabled = true;
                    puntas[4].enabled = true;
                }
                else if ((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[0].GetComponent<tk2dSprite>().color = segmentos[0].GetComponent<tk2dSprite>().color * compasB[5].GetComponent<tk2dSprite>().color;
                    segmentos[2].GetComponent<tk2dSprite>().color = segmentos[2].GetComponent<tk2dSprite>().color * compasB[0].GetComponent<tk2dSprite>().color;
                    segmentos[0].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[2].GetComponent<MeshRenderer>().enabled = true;
                    puntas[0].enabled = true;
                    puntas[2].enabled = true;
                }
                break;

            case 2:
                if (((compasB[1].GetComponent<MeshRenderer>().enabled) && (compasB[2].GetComponent<MeshRenderer>().enabled)))
                {
                    segmentos[5].GetComponent<tk2dSprite>().color = segmentos[5].GetComponent<tk2dSprite>().color * compasB[2].GetComponent<tk2dSprite>().color;
                    segmentos[6].GetComponent<tk2dSprite>().color = segmentos[6].GetComponent<tk2dSprite>().color * compasB[1].GetComponent<tk2dSprite>().color;
                    segmentos[5].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[6].GetComponent<MeshRenderer>().enabled = true;
                    puntas[4].enabled = true;
                    puntas[5].enabled = true;
                }
                else if ((compasB[2].GetComponent<MeshRenderer>().enabled) && (compasB[3].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[2].GetComponent<tk2dSprite>().color = segmentos[2].GetComponent<tk2dSprite>().color * compasB[3].GetComponent<tk2dSprite>().color;
                    segmentos[5].GetComponent<tk2dSprite>().color = segmentos[5].GetComponent<tk2dSprite>().color * compasB[2].GetComponent<tk2dSprite>().color;
                    segmentos[2].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[5].GetComponent<MeshRenderer>().enabled = true;
                    puntas[1].enabled = true;
                    puntas[4].enabled = true;
                }
                else if ((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[1].GetComponent<tk2dSprite>().color = segmentos[1].GetComponent<tk2dSprite>().color * compasB[4].GetComponent<tk2dSprite>().color;
                    segmentos[2].GetComponent<tk2dSprite>().color = segmentos[2].GetComponent<tk2dSprite>().color * compasB[3].GetComponent<tk2dSprite>().color;
                    segmentos[1].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[2].GetComponent<MeshRenderer>().enabled = true;
                    puntas[0].enabled = true;
                    puntas[1].enabled = true;
                }
                break;

            case 3:
                if ((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[3].GetComponent<tk2dSprite>().color = segmentos[3].GetComponent<tk2dSprite>().color * compasB[5].GetComponent<tk2dSprite>().color;
                    segmentos[7].GetComponent<tk2dSprite>().color = segmentos[7].GetComponent<tk2dSprite>().color * compasB[0].GetComponent<tk2dSprite>().color;
                    segmentos[3].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[7].GetComponent<MeshRenderer>().enabled = true;
                    puntas[1].enabled = true;
                    puntas[4].enabled = true;
                }
                break;

            case 4:
                if ((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[4].GetComponent<tk2dSprite>().color = segmentos[4].GetComponent<tk2dSprite>().color * compasB[4].GetComponent<tk2dSprite>().color;
                    segmentos[7].GetComponent<tk2dSprite>().color = segmentos[7].GetComponent<tk2dSprite>().color * compasB[3].GetComponent<tk2dSprite>().color;
                    segmentos[4].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[7].GetComponent<MeshRenderer>().enabled = true;
                    puntas[1].enabled = true;
                    puntas[3].enabled = true;
                }
                else if ((compasB[4].GetComponent<MeshRenderer>().enabled) && (compasB[5].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[4].GetComponent<tk2dSprite>().color = segmentos[4].GetComponent<tk2dSprite>().color * compasB[4].GetComponent<tk2dSprite>().color;
                    segmentos[5].GetComponent<tk2dSprite>().color = segmentos[5].GetComponent<tk2dSprite>().color * compasB[5].GetComponent<tk2dSprite>().color;
                    segmentos[4].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[5].GetComponent<MeshRenderer>().enabled = true;
                    puntas[1].enabled = true;
                    puntas[2].enabled = true;
                }
                else if ((compasB[5].GetComponent<MeshRenderer>().enabled) && (compasB[0].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[5].GetComponent<tk2dSprite>().color = segmentos[5].GetComponent<tk2dSprite>().color * compasB[5].GetComponent<tk2dSprite>().color;
                    segmentos[8].GetComponent<tk2dSprite>().color = segmentos[8].GetComponent<tk2dSprite>().color * compasB[0].GetComponent<tk2dSprite>().color;
                    segmentos[5].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[8].GetComponent<MeshRenderer>().enabled = true;
                    puntas[2].enabled = true;
                    puntas[5].enabled = true;
                }
                break;

            case 5:
                if ((compasB[3].GetComponent<MeshRenderer>().enabled) && (compasB[4].GetComponent<MeshRenderer>().enabled))
                {
                    segmentos[6].GetComponent<tk2dSprite>().color = segmentos[6].GetComponent<tk2dSprite>().color * compasB[4].GetComponent<tk2dSprite>().color;
                    segmentos[8].GetComponent<tk2dSprite>().color = segmentos[8].GetComponent<tk2dSprite>().color * compasB[3].GetComponent<tk2dSprite>().color;
                    segmentos[6].GetComponent<MeshRenderer>().enabled = true;
                    segmentos[8].GetComponent<MeshRenderer>().enabled = true;
                    puntas[2].enabled = true;
                    puntas[4].enabled = true;
                }
                break;
        }

        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto");

        compas.SetActive(false);
        // The held compass is spent. It joins compasesUsados, and its tray renderer stays hidden
        // because CogerCompas disabled it.
        compasesUsados.Add(compassIndex);
        compassIndex = -1;

        // Target: green on segments 0, 1, 3, 6, 7 and 8, and blue on 2, 4 and 5. Each green
        // segment needs one yellow and one cyan tint; each blue segment needs one cyan and one
        // magenta tint.
        if ((segmentos[0].GetComponent<tk2dSprite>().color == Color.green)
            && (segmentos[1].GetComponent<tk2dSprite>().color == Color.green)
            && (segmentos[2].GetComponent<tk2dSprite>().color == Color.blue)
            && (segmentos[3].GetComponent<tk2dSprite>().color == Color.green)
            && (segmentos[4].GetComponent<tk2dSprite>().color == Color.blue)
            && (segmentos[5].GetComponent<tk2dSprite>().color == Color.blue)
            && (segmentos[6].GetComponent<tk2dSprite>().color == Color.green)
            && (segmentos[7].GetComponent<tk2dSprite>().color == Color.green)
            && (segmentos[8].GetComponent<tk2dSprite>().color == Color.green))
        {
            StartCoroutine(AbrirPuerta());
        }
    }

    /// <summary>
    /// Runs when the puzzle is solved. It blocks input and saves the solved status for the door,
    /// the shared puzzle record and ObservatorioAbandonado, then makes the door non-interactive.
    /// Next it closes the overlay without returning control, cross-fades the circuits and door
    /// layers, closes the compartment, and only then hands control back.
    /// </summary>
    private IEnumerator AbrirPuerta()
    {
        BasicButtonEvents.interaction = false;
        waitingInput = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Statuses are saved before any waiting, so the solved state is already stored while the
        // animation plays.
        Settings.sceneryObjects[puerta.objectName].SetStatus("RESUELTO", true, true);
        Settings.sceneryObjects["PUZZLE_SUBMARINO_ESTADO"].SetStatus("RESUELTO", true, true);
        Settings.sceneryObjects["ObservatorioAbandonado"].SetStatus("ABIERTO", true, true);

        compasesGuru.GetComponent<MeshRenderer>().enabled = false;
        compasesRestauradora.GetComponent<MeshRenderer>().enabled = false;
        compasesSiameses.GetComponent<MeshRenderer>().enabled = false;
        puertaCompases.GetComponent<MeshRenderer>().enabled = true;

        puerta.objetoEscenarioScript.RemoveAction("usar");
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        puerta.SetInteractiveAndVisibleOnScenery(false);
        fondoPuerta.enabled = false;
        pathCollider.enabled = false;

        SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto");

        yield return new WaitForSeconds(1f);

        // false keeps navigation locked through the fade-out. The 1.5 s wait that follows is
        // longer than the one-second fade.
        CerrarInterfaz(false);

        yield return new WaitForSeconds(1.5f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/EncenderCircuitos");

        // Each layer that fades in gets SetInmediate on its FadeOutScript before its renderer and
        // FadeInScript are enabled. The same order is used for every such layer in both solve
        // sequences.
        puertaCircuitos.GetComponent<FadeOutScript>().SetInmediate();
        puertaCircuitos.GetComponent<MeshRenderer>().enabled = true;
        puertaCircuitos.GetComponent<FadeInScript>().enabled = true;
        circuitos.GetComponent<FadeOutScript>().SetInmediate();
        circuitos.GetComponent<MeshRenderer>().enabled = true;
        circuitos.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/AbrirPuertaSubmarino");

        puertaCerrada.GetComponent<FadeOutScript>().enabled = true;
        puertaCompases.GetComponent<FadeOutScript>().enabled = true;
        puertaCircuitos.GetComponent<FadeOutScript>().enabled = true;
        puertaAbierta.GetComponent<FadeOutScript>().SetInmediate();
        puertaAbierta.GetComponent<MeshRenderer>().enabled = true;
        puertaAbierta.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        // After the cross-fade, the old layers are hidden and their FadeInScript gets
        // SetInmediate, which leaves puertaAbierta as the only visible door layer of the four.
        puertaCerrada.GetComponent<MeshRenderer>().enabled = false;
        puertaCerrada.GetComponent<FadeInScript>().SetInmediate();
        puertaCompases.GetComponent<MeshRenderer>().enabled = false;
        puertaCompases.GetComponent<FadeInScript>().SetInmediate();
        puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
        puertaCircuitos.GetComponent<FadeInScript>().SetInmediate();

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/CerrarCompartimento");
        panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Cerrar");

        yield return new WaitForSeconds(1f);

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// True when the pointer lies inside fondoCollider, the overlay area.
    /// </summary>
    private bool IsMouseOverBackground()
    {
        return fondoCollider.OverlapPoint(Globals.GetMousePosition());
    }

    /// <summary>
    /// Used when the shared "PUZZLE_SUBMARINO_ESTADO" record is "RESUELTO" and the door status is
    /// not a "COMBINADO_CON_" form. After 0.3 s it saves the door and ObservatorioAbandonado as
    /// solved. It then plays the same opening as AbrirPuerta without the overlay, fading
    /// puertaCompases in first.
    /// </summary>
    private IEnumerator ResolverPuzzle()
    {
        yield return new WaitForSeconds(0.3f);

        Settings.sceneryObjects[puerta.objectName].SetStatus("RESUELTO", true, true);
        Settings.sceneryObjects["ObservatorioAbandonado"].SetStatus("ABIERTO", true, true);

        compasesGuru.GetComponent<MeshRenderer>().enabled = false;
        compasesRestauradora.GetComponent<MeshRenderer>().enabled = false;
        compasesSiameses.GetComponent<MeshRenderer>().enabled = false;

        puerta.objetoEscenarioScript.RemoveAction("usar");
        puerta.objetoEscenarioScript.SetUsableWithObject(null);
        puerta.SetInteractiveAndVisibleOnScenery(false);
        fondoPuerta.enabled = false;
        pathCollider.enabled = false;

        SoundManager.PlayOneShot("event:/FX/Interfaz/PuzzleResuelto");

        yield return new WaitForSeconds(0.5f);

        puertaCompases.GetComponent<FadeOutScript>().SetInmediate();
        puertaCompases.GetComponent<MeshRenderer>().enabled = true;
        puertaCompases.GetComponent<FadeInScript>().enabled = true;

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/EncenderCircuitos");

        puertaCircuitos.GetComponent<FadeOutScript>().SetInmediate();
        puertaCircuitos.GetComponent<MeshRenderer>().enabled = true;
        puertaCircuitos.GetComponent<FadeInScript>().enabled = true;
        circuitos.GetComponent<FadeOutScript>().SetInmediate();
        circuitos.GetComponent<MeshRenderer>().enabled = true;
        circuitos.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/AbrirPuertaSubmarino");

        puertaCerrada.GetComponent<FadeOutScript>().enabled = true;
        puertaCompases.GetComponent<FadeOutScript>().enabled = true;
        puertaCircuitos.GetComponent<FadeOutScript>().enabled = true;
        puertaAbierta.GetComponent<FadeOutScript>().SetInmediate();
        puertaAbierta.GetComponent<MeshRenderer>().enabled = true;
        puertaAbierta.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1f);

        puertaCerrada.GetComponent<MeshRenderer>().enabled = false;
        puertaCerrada.GetComponent<FadeInScript>().SetInmediate();
        puertaCompases.GetComponent<MeshRenderer>().enabled = false;
        puertaCompases.GetComponent<FadeInScript>().SetInmediate();
        puertaCircuitos.GetComponent<MeshRenderer>().enabled = false;
        puertaCircuitos.GetComponent<FadeInScript>().SetInmediate();

        SoundManager.PlayOneShot("event:/FX/Escenarios/Observatorio/CerrarCompartimento");
        panelCompases.GetComponent<tk2dSpriteAnimator>().Play("Cerrar");

        yield return new WaitForSeconds(1f);

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Starts the fade-out. Input stops at once and BasicButtonEvents.interaction is cleared.
    /// Update then finishes the fade, deactivates interfaz and, when restoreInteraction is true,
    /// returns control. The parameter has the same name as the field, hence
    /// this.restoreInteraction.
    /// </summary>
    private void CerrarInterfaz(bool restoreInteraction)
    {
        this.restoreInteraction = restoreInteraction;

        BasicButtonEvents.interaction = false;
        waitingInput = false;

        // Inicializar parámetros iniciales
        t = 0f;
        fadeOut = true;

        // Sonido para los textos
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Tooltip de keymapping fuera
        Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_PUZZLE_COMPASES");
    }

    /// <summary>
    /// Returns the overlay to its starting layout: every compass back in the tray and unused, arms
    /// and segments hidden and white, vertices and tips hidden. White matters because segments are
    /// tinted by multiplication and white leaves a colour unchanged. compassIndex is not touched;
    /// the reset button is only tested while no compass is held.
    /// </summary>
    public void ResetPuzzle()
    {
        compasesUsados = new List<int>();
        foreach (GameObject compas in compases)
            compas.GetComponent<MeshRenderer>().enabled = true;
        compasV.enabled = false;

        foreach (GameObject caja in compasB)
        {
            caja.GetComponent<MeshRenderer>().enabled = false;
            caja.GetComponent<tk2dSprite>().color = Color.white;
        }

        foreach (GameObject vertice in vertices)
            vertice.GetComponent<MeshRenderer>().enabled = false;

        foreach (GameObject segmento in segmentos)
        {
            segmento.GetComponent<MeshRenderer>().enabled = false;
            segmento.GetComponent<tk2dSprite>().color = Color.white;
        }

        foreach (MeshRenderer punta in puntas)
            punta.enabled = false;
    }
}
