/*
 * Runs the walker character's meditation mode and the essence inventory opened from it, using
 * public static flags that other scripts can read and set. StartMeditation launches
 * StartMeditationSub, which locks interaction, hides the top bar, moves the character to an
 * allowed spot and zooms, then either refuses on a danger spot or shows the meditation overlay and
 * its objects; EndMedidationSub reverses that. During meditation, mouse events and Update choose
 * between opening or closing the essence inventory and ending meditation. Each transition is a
 * coroutine that holds interactionLock from its first line to its last, so no second transition
 * can start meanwhile. The public coroutine ForgeObject closes the inventory, spawns the forged
 * object and ends meditation.
 */
using UnityEngine;
using System.Collections;

public class InterfacesCaminanteScript : MonoBehaviour
{
    // Generales
    public static bool interactionLock, meditation, essencesInv, objectsInv, actionMenu;

    // Inventario objetos
    public GameObject inventarioObjetos;

    // Inventario esencias
    public GameObject inventarioEsencias, interfazFormulas;

    // Meditación
    public GameObject meditacionHalo, meditacionCaminante, meditacionFondo, meditacionFiltro;
    /// <summary>
    /// Built in Start, started once the meditation overlay is up, and faded out in
    /// EndMedidationSub; HideInInspector keeps this public field out of the inspector.
    /// </summary>
    [HideInInspector] public SoundManager.SoundEvent meditationSound;
    /// <summary>
    /// Static heartbeat events, built in Awake so they exist before any Start runs;
    /// ShowMeditationObjects starts them and HideMeditationObjects fades both out.
    /// </summary>
    public static SoundManager.SoundEvent latidoEsenciaAbierta, latidoEsenciaAbiertaRapido;
    /// <summary>
    /// Box collider taken from meditacionCaminante in Start. It is enabled only once the meditation
    /// overlay is ready and disabled when meditation ends, and it is reshaped by
    /// SetMeditationCollider and SetForgeCollider. Its bounds centre is the spawn point for forged
    /// objects.
    /// </summary>
    private BoxCollider2D triggerCollider;
    /// <summary>
    /// mousein follows OnMouseOver and OnMouseExit, and Update handles outside clicks only while it
    /// is false. clickOut latches once Escape or an outside click starts a close, and it stays set
    /// until CloseEssenceInventory, EndMedidationSub or ForgeObject clears it at the end.
    /// </summary>
    private bool mousein, clickOut;

    // Inicialización
    void Awake()
    {
        // The two heartbeat events differ only in their event path; both use the ENTITY type with
        // a value of 1.
        latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        latidoEsenciaAbiertaRapido = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbiertaRapido", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    void Start()
    {
        // meditacionCaminante must carry a BoxCollider2D; otherwise GetComponent returns null, and
        // the later enabled, size and bounds accesses fail.
        triggerCollider = meditacionCaminante.GetComponent<BoxCollider2D>();
        // Puts the identification text on the same sorting layer as its panel, one order above it,
        // so the text draws over the panel.
        Globals.textoIdentificacion.GetComponent<MeshRenderer>().sortingLayerID = Globals.interfazIdentificacion.GetComponent<MeshRenderer>().sortingLayerID;
        Globals.textoIdentificacion.GetComponent<MeshRenderer>().sortingOrder = Globals.interfazIdentificacion.GetComponent<MeshRenderer>().sortingOrder + 1;
        // Applies the same layering to the inventory description text and its panel.
        Globals.textoDescripcionInv.GetComponent<MeshRenderer>().sortingLayerID = Globals.interfazDescripciones.GetComponent<MeshRenderer>().sortingLayerID;
        Globals.textoDescripcionInv.GetComponent<MeshRenderer>().sortingOrder = Globals.interfazDescripciones.GetComponent<MeshRenderer>().sortingOrder + 1;
        meditationSound = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Acciones/Meditacion", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    // Eventos de ratón
    void OnMouseOver()
    {
        // Set before the lock check so Update's outside-click test stays correct even while a
        // transition is running.
        mousein = true;
        // Hover feedback appears only while meditating and when no transition coroutine holds the
        // lock.
        if (!interactionLock && meditation)
        {
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
            // With the inventory open, hovering shows the close text in the description area;
            // otherwise the halo plays its hover clip and the open label is shown. [0, 0] takes
            // the first entry of the table that GetTexts returns.
            if (essencesInv)
            {
                Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_CERRAR")[0, 0];
            }
            else
            {
                meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioMouseOver");
                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/FORJA_ABRIR")[0, 0];
                Globals.interfazIdentificacion.SetActive(true);
            }
        }
    }

    void OnMouseExit()
    {
        // Always cleared, even when the lock is held, for the same reason as in OnMouseOver.
        mousein = false;
        if (!interactionLock && meditation)
        {
            Globals.punteroScript.SetPuntero("Puntero");
            Globals.interfazIdentificacion.SetActive(false);
            Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
            // The halo returns to its idle clip only when the inventory is closed, because
            // OpenEssenceInventory deactivates the halo while the inventory is shown.
            if (!essencesInv)
            {
                meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioEsencias");
            }
        }
    }

    void OnMouseUpAsButton()
    {
        // A click on the collider toggles the inventory. clickOut is not set here, because the
        // coroutine's own interactionLock blocks a repeat.
        if (!interactionLock && meditation)
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            if (essencesInv)
            {
                StartCoroutine(CloseEssenceInventory());
            }
            else
            {
                StartCoroutine(OpenEssenceInventory());
            }
        }
    }

    // Actualización
    void Update()
    {
        // Escape has priority over the other branches: it closes the inventory if open, otherwise
        // it ends meditation. StartCoroutine runs the coroutine up to its first yield, so
        // interactionLock is already true in the next frame.
        if (InputManager.Escape() && !clickOut && !interactionLock && meditation)
        {
            if (essencesInv)
            {
                Globals.punteroScript.SetPuntero("Puntero");
                clickOut = true;
                StartCoroutine(CloseEssenceInventory());
            }
            else
            {
                Globals.punteroScript.SetPuntero("Puntero");
                clickOut = true;
                StartCoroutine(EndMedidationSub());
            }
        }
        else if (!interactionLock && meditation && !essencesInv && InputManager.Meditation())
        {
            // The meditation key only opens the inventory; with the inventory open, this branch is
            // skipped.
            StartCoroutine(OpenEssenceInventory());
        }
        else if (!mousein && !interactionLock && meditation)
        {
            // With the pointer off the collider and the inventory open, the inventory's mask
            // decides the case. Outside the mask the pointer shows the close icon, and a left
            // click closes the inventory. Back inside the mask, the pointer is reset only if its
            // current clip is the close icon, so other pointer states are left alone.
            if (essencesInv)
            {
                if (!inventarioEsencias.GetComponent<InventarioEsenciasScript>().IsMouseOverMask())
                {
                    Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                    if (InputManager.MouseLeftClick() && !clickOut)
                    {
                        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                        Globals.punteroScript.SetPuntero("Puntero");
                        clickOut = true;
                        StartCoroutine(CloseEssenceInventory());
                    }
                }
                else if (Globals.puntero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name.Equals("Puntero-cerrar"))
                {
                    Globals.punteroScript.SetPuntero("Puntero");
                }
            }
            else if (!Globals.mouseOverObject)
            {
                // With the inventory closed and the pointer over no object, a left click ends
                // meditation. Example: pointer on empty ground, click → clickOut becomes true and
                // EndMedidationSub sets interactionLock and clears meditation, so every later
                // Update branch is skipped.
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick() && !clickOut)
                {
                    Globals.punteroScript.SetPuntero("Puntero");
                    clickOut = true;
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
                    StartCoroutine(EndMedidationSub());
                }
            }
        }
    }

    // Inicio meditación
    public void StartMeditation()
    {
        // Meditation starts only if Settings allows it, no transition is running, and the top bar
        // is fully open (opened and not closing).
        if (Settings.meditation && !interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click");
            StartCoroutine(StartMeditationSub());
        }
    }

    public IEnumerator StartMeditationSub()
    {
        // Navigation is disabled and the flags are set before the first yield, so Update and the
        // mouse handlers ignore input from the very next frame.
        NavegacionScript.navigation = false;
        interactionLock = true;
        meditation = true;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.SetIdle();
        // Oculta la barra superior si está mostrada
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            Globals.interfazIdentificacion.SetActive(false);
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            // Gives the top bar's Hide coroutine 0.6 s before the sequence continues.
            yield return new WaitForSeconds(0.6f);
        }
        // Ajusta la posición del personaje si es necesario
        if (!Globals.navegacionEscenarioActivo.IsObjectAllowed(Globals.caminante.transform.position, true))
        {
            // When the current position is not allowed for object use, the nearest object point
            // becomes the navigation target. The coroutine then waits, frame by frame, until
            // autoNavigation is false again.
            NavegacionScript.objectPos = Globals.navegacionEscenarioActivo.Nearest(Globals.caminante.transform.position, Globals.navegacionEscenarioActivo.objectPoints);
            NavegacionScript.gotoObject = true;
            NavegacionScript.autoNavigation = true;
            yield return new WaitWhile(() => { return NavegacionScript.autoNavigation; });
        }
        // Resets the idle state again, because the character may have just walked.
        Globals.SetIdle();
        Globals.zoomScript.Zoom(1f, 0.4f);
        // Waits for the zoom to 1 over 0.4 to finish before deciding the outcome.
        yield return new WaitWhile(() => { return Globals.zoomScript.IsActive(); });
        // Comprueba lugar de peligro
        if (CaminanteObjetosScript.peligro)
        {
            // On a danger spot, the character plays the refusal clip, and after 1 s the pointer,
            // navigation and both flags are restored. No overlay object was activated on this
            // path.
            Globals.caminanteAnimator.Play("Denying");
            yield return new WaitForSeconds(1f);
            Globals.punteroScript.SetPuntero("Puntero");
            NavegacionScript.navigation = true;
            interactionLock = false;
            meditation = false;
        }
        else
        {
            SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse");
            Globals.caminanteAnimator.Play("SitMeditation");
            // The collider is shaped before the overlay appears, but it stays disabled until the
            // end of the sequence.
            SetMeditationCollider();
            meditacionHalo.SetActive(true);
            meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioEsencias");
            // Copies the character's animation library so the overlay figure can play the
            // "Meditation" clip from the same set.
            meditacionCaminante.GetComponent<tk2dSpriteAnimator>().Library = Globals.caminanteAnimator.Library;
            meditacionCaminante.GetComponent<tk2dSpriteAnimator>().Play("Meditation");
            meditacionCaminante.SetActive(true);
            meditacionFondo.SetActive(true);
            meditacionFiltro.SetActive(true);
            yield return new WaitForSeconds(1f);
            // After 1 s, the meditation sound and sound mode start and the meditation objects are
            // shown.
            SoundManager.StartEvent(meditationSound, SoundManager.SoundEvent.MODE.IMMEDIATE);
            SoundManager.ModeMeditation(true);
            ShowMeditationObjects();
            yield return new WaitForSeconds(1.1f);
            Globals.punteroScript.SetPuntero("Puntero");
            // Hover and click are enabled only after a further 1.1 s, when the collider is
            // switched on and the lock is released.
            triggerCollider.enabled = true;
            interactionLock = false;
        }
    }

    // Fin meditación
    public void EndMeditation()
    {
        StartCoroutine(EndMedidationSub());
    }

    IEnumerator EndMedidationSub()
    {
        interactionLock = true;
        // Clearing meditation at once disables every Update branch and mouse handler, since all of
        // them require it.
        meditation = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.interfazIdentificacion.SetActive(false);
        SoundManager.StopEvent(meditationSound, SoundManager.SoundEvent.MODE.FADE);
        SoundManager.ModeMeditation(false);
        // The collider is disabled before the fades so no hover feedback fires while the overlay
        // disappears.
        triggerCollider.enabled = false;
        HideMeditationObjects();
        Globals.caminanteAnimator.Play("UpFromMeditation");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MandalaDesaparece");
        meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioCerrar");
        meditacionCaminante.GetComponent<FadeOutScript>().enabled = true;
        meditacionFondo.GetComponent<FadeOutScript>().enabled = true;
        meditacionFiltro.GetComponent<MeditacionFiltroScript>().End();
        // The rise sound plays at 0.8 s and the overlay objects are deactivated at 1.6 s.
        yield return new WaitForSeconds(0.8f);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse");
        yield return new WaitForSeconds(0.8f);
        meditacionHalo.SetActive(false);
        meditacionCaminante.SetActive(false);
        meditacionFondo.SetActive(false);
        meditacionFiltro.SetActive(false);
        // Mementos mori
        if (!Settings.mementoMori)
        {
            // Runs only while Settings.mementoMori is false. Each check pairs an essence object
            // key with an essence name and calls MementoMori when the object is present with
            // amount 0 and the essence is not yet held. Example: "Metronomo" at amount 0 with no
            // "Tiempo" entry → MementoMori fires. ContainsKey is tested first so the indexer never
            // meets a missing key. Several checks can fire in one pass.
            if (Settings.essenceObjects.ContainsKey("SelloMarana") && Settings.essenceObjects["SelloMarana"].amount == 0 && !Settings.essences.ContainsKey("Apertura"))
            {
                Settings.essenceObjects["SelloMarana"].MementoMori();
            }
            if (Settings.essenceObjects.ContainsKey("EspacioInfinito") && Settings.essenceObjects["EspacioInfinito"].amount == 0 && !Settings.essences.ContainsKey("Espacio"))
            {
                Settings.essenceObjects["EspacioInfinito"].MementoMori();
            }
            if (Settings.essenceObjects.ContainsKey("Metronomo") && Settings.essenceObjects["Metronomo"].amount == 0 && !Settings.essences.ContainsKey("Tiempo"))
            {
                Settings.essenceObjects["Metronomo"].MementoMori();
            }
            if (Settings.essenceObjects.ContainsKey("CascadaPalacio") && Settings.essenceObjects["CascadaPalacio"].amount == 0 && !Settings.essences.ContainsKey("Fluido"))
            {
                Settings.essenceObjects["CascadaPalacio"].MementoMori();
            }
            if (Settings.essenceObjects.ContainsKey("Cande") && Settings.essenceObjects["Cande"].amount == 0 && !Settings.essences.ContainsKey("Inocencia"))
            {
                Settings.essenceObjects["Cande"].MementoMori();
            }
            if (Settings.essenceObjects.ContainsKey("ArbustosFloridos") && Settings.essenceObjects["ArbustosFloridos"].amount == 0 && !Settings.essences.ContainsKey("Luz"))
            {
                Settings.essenceObjects["ArbustosFloridos"].MementoMori();
            }
        }
        // Navigation, clickOut and the lock are restored last, once the overlay is gone.
        NavegacionScript.navigation = true;
        clickOut = false;
        interactionLock = false;
    }

    // Inventario esencias
    IEnumerator OpenEssenceInventory()
    {
        // Timeline: objects hidden at once, halo close clip at 0.45 s, inventory opening at 1.1 s,
        // and formula and description panels fading in at 2.9 s, when the lock is released.
        interactionLock = true;
        essencesInv = true;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.interfazIdentificacion.SetActive(false);
        HideMeditationObjects();
        yield return new WaitForSeconds(0.45f);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/MandalaDesaparece");
        meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioCerrar");
        yield return new WaitForSeconds(0.65f);
        meditacionHalo.SetActive(false);
        // The forge collider shape is used while the inventory is open.
        SetForgeCollider();
        inventarioEsencias.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioEsencias/InventarioAbrirEsencias");
        inventarioEsencias.GetComponent<tk2dSpriteAnimator>().Play("InventarioEsencias/Abrir");
        yield return new WaitForSeconds(1.8f);
        interfazFormulas.SetActive(true);
        interfazFormulas.GetComponent<FadeInScript>().enabled = true;
        // Clears leftover description text before the panel fades in.
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        Globals.interfazDescripciones.SetActive(true);
        Globals.interfazDescripciones.GetComponent<FadeInScript>().enabled = true;
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().upButton.SetActive(true);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().downButton.SetActive(true);
        // The confirm button starts hidden while the up and down buttons are shown.
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().confirmButton.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero");
        interactionLock = false;
    }

    IEnumerator CloseEssenceInventory()
    {
        interactionLock = true;
        // essencesInv is cleared before any wait, so hover and Update treat the inventory as
        // closed at once; the lock keeps them inert until the end.
        essencesInv = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().upButton.SetActive(false);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().downButton.SetActive(false);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().confirmButton.SetActive(false);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().FadeOut();
        // The inventory script fades out and restores before the close clip plays 0.5 s later.
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().Restore();
        interfazFormulas.GetComponent<FadeOutScript>().enabled = true;
        Globals.interfazDescripciones.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioEsencias/InventarioCerrarEsencias");
        inventarioEsencias.GetComponent<tk2dSpriteAnimator>().Play("InventarioEsencias/Cerrar");
        yield return new WaitForSeconds(1f);
        interfazFormulas.SetActive(false);
        Globals.interfazDescripciones.SetActive(false);
        // Resets the description panel's colour to white before it is next shown.
        Globals.interfazDescripciones.GetComponent<tk2dSprite>().color = Color.white;
        // The halo comes back while the inventory's close clip still runs; the inventory is
        // deactivated 1 s later.
        meditacionHalo.SetActive(true);
        meditacionHalo.GetComponent<tk2dSpriteAnimator>().Play("AccesoInventarioEsencias");
        yield return new WaitForSeconds(1f);
        inventarioEsencias.SetActive(false);
        ShowMeditationObjects();
        yield return new WaitForSeconds(1.1f);
        // The meditation collider shape returns only after the objects are shown again, 3.6 s
        // after the close starts.
        SetMeditationCollider();
        clickOut = false;
        Globals.punteroScript.SetPuntero("Puntero");
        interactionLock = false;
    }

    // Objetos de meditación
    void ShowMeditationObjects()
    {
        // Visits the current scene's objects, then the forged objects under Globals.objetos. Each
        // meditation object that is ready and inside the meditation area is activated, and its
        // StartMeditation coroutine runs on this component. found turns true at the first object
        // of type "abierta" or "sincronizada", and later objects are not tested for it.
        bool found = false;
        // Escenario
        foreach (ObjetoScript obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            if (obj.objetoMeditacion != null && obj.objetoMeditacionScript.IsReady() && IsObjectOnMeditationArea(obj.objetoMeditacion.transform.position))
            {
                obj.objetoMeditacion.SetActive(true);
                StartCoroutine(obj.objetoMeditacionScript.StartMeditation());
                if (!found)
                {
                    if (obj.objetoMeditacionScript.tipoEsencia.Equals("abierta") || obj.objetoMeditacionScript.tipoEsencia.Equals("sincronizada")) found = true;
                }
            }
        }
        // Forjados
        foreach (ObjetoScript obj in Globals.objetos.GetComponentsInChildren<ObjetoScript>())
        {
            if (obj.objetoMeditacion != null && obj.objetoMeditacionScript.IsReady() && IsObjectOnMeditationArea(obj.objetoMeditacion.transform.position))
            {
                obj.objetoMeditacion.SetActive(true);
                StartCoroutine(obj.objetoMeditacionScript.StartMeditation());
                if (!found)
                {
                    if (obj.objetoMeditacionScript.tipoEsencia.Equals("abierta") || obj.objetoMeditacionScript.tipoEsencia.Equals("sincronizada")) found = true;
                }
            }
        }
        // Inicio y fin latido
        if (found)
        {
            // With such an object present, the slow heartbeat fades in while the fast one starts
            // immediately and is paused, leaving it started but silent.
            SoundManager.StartEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.StartEvent(latidoEsenciaAbiertaRapido, SoundManager.SoundEvent.MODE.IMMEDIATE);
            SoundManager.PauseEvent(latidoEsenciaAbiertaRapido);
        }
    }

    void HideMeditationObjects()
    {
        // Escenario
        foreach (ObjetoScript obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            // Every active meditation object is ended, whether or not it is ready or inside the
            // area.
            if (obj.objetoMeditacion != null && obj.objetoMeditacion.activeSelf)
            {
                StartCoroutine(obj.objetoMeditacionScript.EndMeditation(true));
            }
        }
        // Forjados
        foreach (ObjetoScript obj in Globals.objetos.GetComponentsInChildren<ObjetoScript>())
        {
            if (obj.objetoMeditacion != null && obj.objetoMeditacion.activeSelf)
            {
                StartCoroutine(obj.objetoMeditacionScript.EndMeditation(true));
            }
        }
        // Fin latido esencias
        SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.FADE);
        // Both heartbeats are stopped even when ShowMeditationObjects never started them.
        SoundManager.StopEvent(latidoEsenciaAbiertaRapido, SoundManager.SoundEvent.MODE.FADE);
    }

    // ¿El objeto está dentro de los límites actuales del escenario?
    bool IsObjectOnMeditationArea(Vector3 objPos)
    {
        // Maps viewport corners (0.03, 0.06) and (0.97, 0.95) to world space, so the area leaves
        // margins of 3% on the sides, 6% at the bottom and 5% at the top. Example: if the viewport
        // maps to world x 0–10, objects must lie between x 0.3 and 9.7.
        Rect area = new Rect
        {
            min = (Vector2)Globals.cam.ViewportToWorldPoint(new Vector3(0.03f, 0.06f, 0f)),
            max = (Vector2)Globals.cam.ViewportToWorldPoint(new Vector3(0.97f, 0.95f, 0f))
        };
        // Only x and y count; z is ignored by the 2D Rect.
        return area.Contains(objPos);
    }

    // Forjar objeto
    public IEnumerator ForgeObject(string name)
    {
        // essencesInv is cleared at once. The name is added to forgedObjects and removed from
        // formulas only the first time; a repeated name leaves both lists unchanged.
        essencesInv = false;
        if (!Settings.forgedObjects.Contains(name))
        {
            Settings.forgedObjects.Add(name);
            Settings.formulas.Remove(name);
        }
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().upButton.SetActive(false);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().downButton.SetActive(false);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().confirmButton.SetActive(false);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioEsencias/InventarioForjarEsencias");
        inventarioEsencias.GetComponent<tk2dSpriteAnimator>().Play("InventarioEsencias/Forja");
        yield return new WaitForSeconds(0.5f);
        inventarioEsencias.GetComponent<InventarioEsenciasScript>().FadeOut();
        interfazFormulas.GetComponent<FadeOutScript>().enabled = true;
        Globals.interfazDescripciones.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1.25f);
        interfazFormulas.SetActive(false);
        Globals.interfazDescripciones.SetActive(false);
        Globals.interfazDescripciones.GetComponent<tk2dSprite>().color = Color.white;
        // New objects spawn at the collider's centre, except "GloboAerostatico", which spawns at
        // the character's position; z is forced to 0 in both cases.
        Vector3 pos = triggerCollider.bounds.center;
        if (name.Equals("GloboAerostatico"))
        {
            pos = Globals.caminante.transform.position;
        }
        pos.z = 0f;
        // ObjetosScript.dictionary must contain the name, or the lookup throws before anything is
        // spawned.
        Transform obj = Instantiate(ObjetosScript.dictionary[name].prefab, pos, Quaternion.identity);
        obj.GetComponent<ObjetoScript>().escenario = Settings.scenery;
        // Parenting under Globals.objetos puts the object into the forged-object loops of the
        // show, hide and check methods.
        obj.SetParent(Globals.objetos.transform);
        GameObject objEsc = obj.gameObject.GetComponent<ObjetoScript>().objetoEscenario;
        GameObject objMed = obj.gameObject.GetComponent<ObjetoScript>().objetoMeditacion;
        // Marks the sceneryObjects entry under the new object's objectName as listened.
        Settings.sceneryObjects[obj.gameObject.GetComponent<ObjetoScript>().objectName].listened = true;
        objEsc.GetComponent<ObjetoEscenarioScript>().ForgeObject(0.15f);
        objEsc.SetActive(true);
        objMed.SetActive(true);
        StartCoroutine(objMed.GetComponent<ObjetoMeditacionScript>().ForgeObjectEffect());
        yield return new WaitForSeconds(0.5f);
        // The inventory renderer is hidden for 1.5 s and re-enabled just before the object is
        // deactivated, so it is visible the next time the inventory is opened.
        inventarioEsencias.GetComponent<MeshRenderer>().enabled = false;
        yield return new WaitForSeconds(1.5f);
        inventarioEsencias.GetComponent<MeshRenderer>().enabled = true;
        inventarioEsencias.SetActive(false);
        clickOut = false;
        objEsc.GetComponent<ObjetoEscenarioScript>().ForgeObjectEffect();
        // Sets the autosave flag, then ends meditation together with the new object's meditation
        // effect.
        Settings.autosave = true;
        StartCoroutine(EndMedidationSub());
        StartCoroutine(objMed.GetComponent<ObjetoMeditacionScript>().EndMeditation(true));
    }

    // Objetos
    public void OpenObjectInventory()
    {
        objectsInv = true;
        // The object list is sorted before the inventory is opened.
        Settings.inventoryObjects.Sort();
        inventarioObjetos.GetComponent<tk2dSpriteAnimator>().Play("InventarioObjetos/Idle");
        inventarioObjetos.GetComponent<InventarioObjetosScript>().Open();
    }

    public IEnumerator CloseObjectInventory()
    {
        objectsInv = false;
        // The flag is cleared at once, but the inventory is destroyed only after 0.6 s.
        yield return new WaitForSeconds(0.6f);
        inventarioObjetos.GetComponent<InventarioObjetosScript>().Destroy();
    }

    // Ajustar collider del personaje para poder pinchar en los objetos
    public void SetMeditationCollider()
    {
        // Size 0.45 with offset −0.01 spans y from −0.235 to 0.215.
        triggerCollider.size = new Vector2(0.25f, 0.45f);
        triggerCollider.offset = new Vector2(0f, -0.01f);
    }

    public void SetForgeCollider()
    {
        // Size 0.33 with offset −0.07 spans y from −0.235 to 0.095, which keeps the same bottom
        // edge with a lower top.
        triggerCollider.size = new Vector2(0.25f, 0.33f);
        triggerCollider.offset = new Vector2(0f, -0.07f);
    }

    // Hay esencias recolectables al meditar
    public bool CheckForCollectableEssences()
    {
        // Escenario
        foreach (ObjetoScript obj in EscenariosScript.dictionary[Settings.scenery].GetObjetosEscenario())
        {
            // Uses the same filter as ShowMeditationObjects but activates nothing; it returns true
            // at the first open or synchronised object.
            if (obj.objetoMeditacion != null && obj.objetoMeditacionScript.IsReady() && IsObjectOnMeditationArea(obj.objetoMeditacion.transform.position))
            {
                if (obj.objetoMeditacionScript.tipoEsencia.Equals("abierta") || obj.objetoMeditacionScript.tipoEsencia.Equals("sincronizada")) return true;
            }
        }
        // Forjados
        foreach (ObjetoScript obj in Globals.objetos.GetComponentsInChildren<ObjetoScript>())
        {
            if (obj.objetoMeditacion != null && obj.objetoMeditacionScript.IsReady() && IsObjectOnMeditationArea(obj.objetoMeditacion.transform.position))
            {
                if (obj.objetoMeditacionScript.tipoEsencia.Equals("abierta") || obj.objetoMeditacionScript.tipoEsencia.Equals("sincronizada")) return true;
            }
        }
        // Returns false when no ready object inside the area has a collectable type.
        return false;
    }
}
