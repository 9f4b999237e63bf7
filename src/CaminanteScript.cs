/*
 * Runs the player character's scripted sequences: the new-game wake-up cutscene or a short
 * stand-up on resume, the pause menu, the floating item-pickup animation, the memento reveal,
 * teleport travel along paths, and PNG snapshots for save profiles. Update polls input only while
 * the static flags InterfacesCaminanteScript.interactionLock, NavegacionScript.navigation and the
 * CaminanteObjetosScript states allow it. Most sequences clear navigation and set the lock when
 * they start; WakeUp, Resume, ActivateMemento and TeleportToSub give control back when they
 * finish. Many coroutines wait on other components by polling their state with WaitWhile.
 * Settings.autosave acts as a one-shot request that sequences raise and Update consumes by taking
 * a gameshot and saving.
 */
using System.Collections;
using UnityEngine;


public class CaminanteScript : MonoBehaviour {
    public Camera cam;
    public GameObject cameraBack;
    public Camera gameshotCam;
    public CaminanteObjetosScript caminanteObjetos;
    public GameObject sonadorNino;
    public GameObject sonadorNinoInicio;
    public GameObject objetoInventario;
    public PersonajeMovimientoScript caminanteMovimientoInicio;
    public Transform posicionInicial;
    public GameObject caminanteReflejo;
    public GameObject caminanteFiltroNoche;


    /// <summary>
    /// These are public, but Awake replaces all four with new SoundEvent instances, so values set
    /// in the inspector are not kept.
    /// </summary>
    public SoundManager.SoundEvent telekinesis;
    public SoundManager.SoundEvent durmiendo;
    public SoundManager.SoundEvent teletransporte;
    public SoundManager.SoundEvent levitacion;

    /// <summary>
    /// Set by TeleportMovement when Escape is pressed during a teleport; TeleportToSub reads it to
    /// leave its loops and jump straight to the destination.
    /// </summary>
    private bool skipTeleport;
    /// <summary>
    /// Starts at -1, which no animation frame matches, so the first idle frame always counts as
    /// new.
    /// </summary>
    private int lastSoundFrame = -1;

    void Awake ()	{
        // Published in Awake so that other scripts reading Globals.cam find it before Init runs.
        Globals.cam = this.cam;
        this.cameraBack.SetActive(true);
        this.telekinesis = new SoundManager.SoundEvent("all", "event:/FX/Personajes/Caminante/Telekinesis", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
        this.durmiendo = new SoundManager.SoundEvent("all", "event:/FX/Personajes/Caminante/Durmiendo", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
        this.teletransporte = new SoundManager.SoundEvent("all", "event:/FX/Personajes/Caminante/TeleportLoop", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
        this.levitacion = new SoundManager.SoundEvent("all", "event:/FX/Personajes/Caminante/Levitar", SoundManager.SoundEvent.TYPE.ENTITY, 0.5f);
    }

    public void Init() {
        SaveGameButton.saved = false;
        GamesManager.lastProfile = null;
    
        // Only a new game with the intro not skipped by DevController._skipIntro plays the WakeUp
        // cutscene; every other start, including a loaded save, takes the short Resume path.
        if (Globals.newGame && !DevController._skipIntro) {
            StartCoroutine(WakeUp());
        } else {
            StartCoroutine(Resume());
        }
    }

    void Update () {
        // The whole input block is skipped while a sequence holds the lock, while navigation is
        // off, and in the astral plane or invisible states.
        if  (!InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation && !CaminanteObjetosScript.planoAstral && !CaminanteObjetosScript.invisible) {
            // autosave
            if (Settings.autosave) {
                // The request is cleared first, so one request produces exactly one gameshot and
                // one save, even though the icon stays up for another second.
                Settings.autosave = false;
                Globals.iconoGuardado.SetActive(true);
                Globals.iconoGuardado.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);

                // The snapshot is written before Settings.SaveGame and is named after the current
                // profile, so each autosave overwrites that profile's single PNG.
                Globals.caminanteScript.TakeGameshot(Settings.GetCurrentProfile().name);
                Settings.SaveGame(true);

                StartCoroutine(HideSavingIcon());
            }

            // mostrar menu
            if (InputManager.Escape() && !Globals.menu.activeSelf) {
                // Escape opens the menu only when it isn't already showing. Because this is an
                // else-if chain, at most one of these actions starts per frame, tested in this
                // order.
                ShowMenuSub();
            } else if (Settings.meditation && InputManager.Meditation()) {
                // The meditation input can come from a right click; only in that case is the click
                // sound played here.
                if (InputManager.MouseRightClick()) {
                    SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
                }
                StartCoroutine(Globals.caminante.GetComponent<InterfacesCaminanteScript>().StartMeditationSub());
                
            } else if (Settings.mementoMori && InputManager.MementoMoriReset()) {
                StartCoroutine(Globals.timeScript.MementoMoriSub());
            } else if (Settings.mementoMori && BarraSuperiorScript.dormir && InputManager.MementoMoriForward()) {
                StartCoroutine(Globals.timeScript.FastForwardSub());
                
            } else if (InputManager.Map() && (DevController._mementoMori || (Settings.sceneryObjects.ContainsKey("Plataformas") && "ABIERTAS".Equals(Settings.sceneryObjects["Plataformas"].Status)))) {
                // The map opens only in DevController._mementoMori mode or once the "Plataformas"
                // scenery object has the status "ABIERTAS".
                Globals.interfazTextosLogros.SetActive(true);
                StartCoroutine(Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().AbrirInterfazSub("Mapa"));
            } else if (InputManager.Texts()) {
                Globals.interfazTextosLogros.SetActive(true);
                StartCoroutine(Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().AbrirInterfazSub("Textos"));
            } else if (InputManager.Achievements()) {
                Globals.interfazTextosLogros.SetActive(true);
                StartCoroutine(Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().AbrirInterfazSub("Logros"));
            } else if (InputManager.MenuTab()) {
                Globals.interfazTextosLogros.SetActive(true);
                // The null tab name is passed on to AbrirInterfazSub unchanged.
                StartCoroutine(Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().AbrirInterfazSub(null));

            } if (!Settings.memento && !InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation && TimeScript.hour > TimeScript.timePeriods["GameDawn"].outEnd) {
                // This is a separate if, not part of the else-if chain. The repeated
                // interactionLock check stops it when a menu opened earlier in this same frame.
                // ActivateMemento sets the lock before its first yield, and it later sets
                // Settings.memento, so the sequence starts only once.
                StartCoroutine(ActivateMemento());
            }
        }


        // sonidos random segun escenario
        if (Settings.scenery != null && Globals.IsIdle()) {
            // Frame 32 plays a wind cloth sound in windy scenery; otherwise frame 35 of the inside
            // idle clip plays the waiting sound. Since Update runs every rendered frame, a sound
            // plays only when the animation frame first becomes a matching one.
            int currentFrame = Globals.caminanteAnimator.CurrentFrame;
            // lastSoundFrame is updated only while idle. If the character leaves idle and comes
            // back on the same frame number, that frame is not counted as new and plays no sound.
            bool newFrame = currentFrame != this.lastSoundFrame;
            this.lastSoundFrame = currentFrame;
            if (newFrame && EscenariosScript.dictionary[Settings.scenery].wind && currentFrame == 32) {
                SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/CapaViento", false);
            } else if (newFrame && Globals.caminanteAnimator.CurrentClip.name.Equals("Idle/Down/Inside") && currentFrame == 35) {
                SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Espera", false);
            }
        }
    }

    /// <summary>
    /// The icon is hidden a fixed second after the save call returns, however long the save itself
    /// took.
    /// </summary>
    public IEnumerator HideSavingIcon() {
        yield return new WaitForSeconds(1.0f);
        Globals.iconoGuardado.SetActive(false);
    }
    
 
    // LLAMADO DESDE UI
    public void ShowMenu() {

        // From the UI, the menu opens only while the top bar is fully open and not closing. The
        // Escape path in Update does not need the bar.
        if  (!InterfacesCaminanteScript.interactionLock && BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
            ShowMenuSub();
        }
    }

    private void ShowMenuSub() {

        // Clearing navigation and setting the lock stops Update from polling input. Neither flag
        // is restored here; this path ends with SleepToMenu opening the menu.
        NavegacionScript.navigation = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.interfazIdentificacion.SetActive(false);

        Globals.punteroScript.SetPuntero("Puntero");
        Globals.SetIdle();

        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;

        // The bar is hidden only if it is open and not already closing, so Hide is never started
        // twice.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
        }
        
        StartCoroutine(SleepToMenu());
    }

    /// <summary>
    /// Runs the new-game intro as a chain of waits: sleeping sound, spirit fade-in, first dialog,
    /// item pickup, a brief look at the object inventory, second dialog, spirit fade-out, and a
    /// scripted walk. Each WaitWhile polls another component, so if a dialog panel, the item icon
    /// or the walk script never turns itself off, the sequence stalls and control is never given
    /// back.
    /// </summary>
    IEnumerator WakeUp() {
        SoundManager.StartEvent(this.durmiendo, SoundManager.SoundEvent.MODE.FADE);
        Globals.caminanteAnimator.Play("SleepBreathing");
        yield return new WaitForSeconds(1f);

        this.sonadorNinoInicio.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNinoInicio.transform.position, sonadorNinoInicio.GetComponent<SoundEvent3D>().soundOffsetY, true);
        this.sonadorNinoInicio.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);

        var sonadorNinoScript = this.sonadorNinoInicio.GetComponent<PersonajeScript>();
        // The character's textId is set before Execute so that the same PersonajeScript speaks a
        // different line each time. The wait ends when the dialog panel deactivates.
        Settings.characters["SonadorNino"].textId = "text:/DSONNANT1A";
        sonadorNinoScript.Execute();
        yield return new WaitWhile(IsDialogInterfaceActive);

        // obtener objeto
        GetInventoryObjectSleeping("Icremallera", null, new Vector2(0.01f, 0f));
        yield return new WaitWhile(() => objetoInventario.activeSelf);

        // abrir inventariobjetos
        var barraSuperiorScript = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
        // Features are set before the bar is activated. After one end-of-frame wait, the canvas is
        // forced to local y 113, overriding the position it had.
        barraSuperiorScript.SetFeatures();
        Globals.barraOpciones.SetActive(true);
        yield return new WaitForEndOfFrame();

        var barraPosition = barraSuperiorScript.canvasObject.transform.localPosition;
        barraPosition.y = 113f;
        barraSuperiorScript.canvasObject.transform.localPosition = barraPosition;

        foreach (var fadeIn in Globals.barraOpciones.GetComponentsInChildren<FadeInScript>()) {
            fadeIn.enabled = true;
        }

        // Plays the inventory open animation together with its zipper and opening sounds, then
        // leaves it visible for two seconds before Hide runs.
        Globals.inventarioObjetos.GetComponent<tk2dSpriteAnimator>().Play("InventarioObjetos/Abrir");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/Cremallera", true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioObjetosAbrir", true);
        yield return new WaitForSeconds(2f);

        // cerrar inventariobjetos
        StartCoroutine(barraSuperiorScript.Hide());
        // Hide runs as its own coroutine, so this one-second wait is what keeps the second dialog
        // from starting mid-slide.
        yield return new WaitForSeconds(1f);

        Settings.characters["SonadorNino"].textId = "text:/DSONNANT1B";
        sonadorNinoScript.Execute();
        yield return new WaitWhile(IsDialogInterfaceActive);

        // sonadorNino OUT
        this.sonadorNinoInicio.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNinoInicio.transform.position, sonadorNinoInicio.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1f);
        
        this.sonadorNinoInicio.SetActive(false);
        SoundManager.StopEvent(this.durmiendo, SoundManager.SoundEvent.MODE.FADE);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/RascarLevantarse", true);
        
        // caminar hasta cabana
        this.GetComponent<PersonajeNavegacionScript>().pathFinding = false;

        // Path-finding is switched off while caminanteMovimientoInicio walks the character. The
        // walk ends when that script disables itself, and path-finding is then switched back on.
        this.caminanteMovimientoInicio.Reset();
        this.caminanteMovimientoInicio.enabled = true;
        yield return new WaitWhile(() => this.caminanteMovimientoInicio.enabled);
        
        this.GetComponent<PersonajeNavegacionScript>().pathFinding = true;

        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = true;
        // Marks the game as started, requests the first autosave, and only then returns navigation
        // and input to the player.
        Globals.gameStarted = true;


        Settings.autosave = true;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }


    /// <summary>
    /// Kept as a method so it can be passed straight to WaitWhile as a predicate.
    /// </summary>
    private bool IsDialogInterfaceActive() {
        return Globals.interfazDialogos.activeSelf;
    }

    /// <summary>
    /// Skips the cutscene: after the 0.8 s stand-up animation it shows the top bar and hands
    /// control back, without requesting an autosave.
    /// </summary>
    IEnumerator Resume() {
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Levantarse", true);
        Globals.caminanteAnimator.Play("StandUp");        
        yield return new WaitForSeconds(0.8f);

        Globals.barraOpciones.SetActive(true);

        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = true;
        NavegacionScript.navigation = true;
        Globals.gameStarted = true;

        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// Waits for any running zoom to finish before sitting the character and opening the menu. The
    /// sound mode switches to menu only 0.6 s later.
    /// </summary>
    IEnumerator SleepToMenu () {
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse", true);
        Globals.caminanteAnimator.Play("Sitting");

        Globals.menu.SetActive(true);
        Globals.menu.GetComponent<MenuScript>().Init();

        yield return new WaitForSeconds(0.6f);


        SoundManager.ModeMenu(true);
        Globals.mouseOverObject = false;
    }

    /// <summary>
    /// Sleeping heights, local to the icon's parent: the icon rises from y 0.35 to y 0.05. A null
    /// offset becomes zero.
    /// </summary>
    public void GetInventoryObjectSleeping(string inventoryIcon, string objectName, Vector2? offset = null){
        var from = new Vector2(0f, 0.35f);
        var to = new Vector2(0f, 0.05f);
        StartCoroutine(GetInventoryObject(from, to, inventoryIcon, objectName, offset ?? Vector2.zero));
    }

    /// <summary>
    /// Standing heights: the icon goes from y 0.6 to y 0.3, with the same offset handling as the
    /// sleeping variant.
    /// </summary>
    public void GetInventoryObjectUp(string inventoryIcon, string objectName, Vector2? offset = null){
        var from = new Vector2(0f, 0.6f);
        var to = new Vector2(0f, 0.3f);
        StartCoroutine(GetInventoryObject(from, to, inventoryIcon, objectName, offset ?? Vector2.zero));
    }

    /// <summary>
    /// The offset shifts both ends of the path. The icon waits 0.5 s at from, then MovingScript
    /// carries it. The move counts as done when the icon's world position is within 0.01 of the
    /// character's position, sampled once at the start of the move, plus to.
    /// </summary>
    IEnumerator GetInventoryObject(Vector2 from, Vector2 to, string inventoryIcon, string objectName, Vector2 offset) {
        from += offset;
        to += offset;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RecibirObjeto", true);

        this.objetoInventario.transform.localPosition = from;
        // A null icon name leaves whatever sprite objetoInventario already shows.
        if (inventoryIcon != null) {
            this.objetoInventario.GetComponent<tk2dSprite>().SetSprite(inventoryIcon);
        }
        
        this.objetoInventario.SetActive(true);
        
        yield return new WaitForSeconds(.5f);
        MovingScript script = this.objetoInventario.GetComponent<MovingScript>();
        script.from = from;
        script.to = to;
        script.enabled = true;
        var caminantePos = (Vector2) Globals.caminante.transform.position;
        
        yield return new WaitWhile(() => Vector2.Distance(caminantePos + to, this.objetoInventario.transform.position) > 0.01f);
        script.enabled = false;

        
        // When the inventory count equals Globals.inventoryMax, a prefab for objectName is spawned
        // at the icon's position, tied to the current scenery and parented under Globals.objetos.
        // Its scenery object runs ForgeObject, and 0.6 s later ForgeObjectEffect, while the icon
        // vanishes at once.
        if (Settings.inventoryObjects.Count == Globals.inventoryMax) {
            Globals.caminante.GetComponent<InterfacesCaminanteScript>().SetForgeCollider();
            var objeto = Instantiate(ObjetosScript.dictionary[objectName].prefab, this.objetoInventario.transform.position, Quaternion.identity);
            objeto.GetComponent<ObjetoScript>().escenario = Settings.scenery;
            objeto.SetParent(Globals.objetos.transform);
            var objetoScript = objeto.gameObject.GetComponent<ObjetoScript>();
            var objEsc = objetoScript.objetoEscenario;
            objEsc.GetComponent<ObjetoEscenarioScript>().ForgeObject(0.3f);
            objEsc.SetActive(true);
            yield return new WaitForSeconds(.6f);
            objEsc.GetComponent<ObjetoEscenarioScript>().ForgeObjectEffect();
            this.objetoInventario.GetComponent<FadeOutScript>().SetInmediate();
        } else {
            // In the normal case the icon fades out and the 0.6 s wait gives the fade time to
            // finish before deactivation.
            this.objetoInventario.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(.6f);
        }
        
        
        // Deactivating the icon is the signal that callers such as WakeUp wait for.
        this.objetoInventario.SetActive(false);
    }

    /// <summary>
    /// Shows the spirit's memento dialog with the waiting cursor, then reveals the clock on the top
    /// bar and requests an autosave.
    /// </summary>
    public IEnumerator ActivateMemento() {
        NavegacionScript.navigation = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");
        Globals.SetIdle();

        this.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        this.sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1f);


        var sonadorNinoScript = this.sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONNANT5";
        sonadorNinoScript.Execute();
        yield return new WaitWhile(IsDialogInterfaceActive);


        this.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1f);

        this.sonadorNino.SetActive(false);

        var barraSup = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
        // Both clock sprites are made fully transparent before their fade scripts are enabled.
        barraSup.interfazReloj.GetComponent<tk2dBaseSprite>().color = new Color(1, 1, 1, 0);
        barraSup.reloj.GetComponent<tk2dBaseSprite>().color = new Color(1, 1, 1, 0);
            
        
        
        // Setting memento here is what stops the trigger in Update from firing again.
        Settings.memento = true;

        // If the bar is closed, the clock fades are held off until the bar has slid in: the wait
        // is the bar's MovingScript duration plus 0.1 s. If the bar is already open, its features
        // are refreshed and the clock fades in at once.
        if (!BarraSuperiorScript.opened) {
            barraSup.interfazReloj.GetComponent<FadeInScript>().enabled = false;
            barraSup.reloj.GetComponent<FadeInScript>().enabled = false;
            StartCoroutine(barraSup.Show());
            yield return new WaitForSeconds(barraSup.canvasObject.GetComponent<MovingScript>().duration + 0.1f);
            barraSup.interfazReloj.GetComponent<FadeInScript>().enabled = true;
            barraSup.reloj.GetComponent<FadeInScript>().enabled = true;
        } else {
            barraSup.SetFeatures();
            barraSup.interfazReloj.GetComponent<FadeInScript>().enabled = true;
            barraSup.reloj.GetComponent<FadeInScript>().enabled = true;
        }

        Settings.autosave = true;
        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// The achievement and the path progress are recorded as soon as the teleport starts, not when
    /// it ends. A "Bisabuela" status of DIALOGO8_DEF is moved on to DIALOGO10.
    /// </summary>
    public void TeleportTo(string tipoSenda, TransicionTeletransporte[] transiciones, string animacionCaminanteOff) {
        StartCoroutine(TeleportToSub(transiciones, animacionCaminanteOff));
        Settings.SaveAchievement("LOGRO_TRANSPORTE");
        AchievementsManager.AddProgress("LOGRO_4SENDAS", tipoSenda);
        if (Settings.sceneryObjects.ContainsKey("Bisabuela") && "DIALOGO8_DEF".Equals(Settings.sceneryObjects["Bisabuela"].Status)) {
            Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO10", true, true);
        }
    }

    /// <summary>
    /// Globals.teletransporteEscenario stays true for the whole trip. skipTeleport is reset first,
    /// so an Escape from an earlier trip has no effect here.
    /// </summary>
    IEnumerator TeleportToSub(TransicionTeletransporte[] transiciones, string animacionCaminanteOff) {
        Globals.teletransporteEscenario = true;
        this.skipTeleport = false;

        var barraSuperior = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
        barraSuperior.barraReloj.gameObject.SetActive(false);

        Globals.interfazNotificaciones.ShowTextNotification("text:/OPCIONES_TRANSPORTE", 80, 16);

        // caminante moving to path
        foreach (var transicion in transiciones) {
            // TeleportMovement runs every frame, point by point through each transition in array
            // order. A skip breaks the inner loop, but the outer loop still waits for that
            // transition's doing flag to clear before it breaks as well.
            for (int i = 0; i < transicion.points.Length; i++) {
                yield return new WaitWhile(() => TeleportMovement(transicion, i));
                if (this.skipTeleport) {
                    break;
                }
            }

            yield return new WaitWhile(() => transicion.doing);
            if (this.skipTeleport) {
                break;
            }
        }

        Globals.interfazNotificaciones.HideTextNotification("text:/OPCIONES_TRANSPORTE");

        // On a skip, the screen fades to black over 0.6 s. The old scenery is reset, the character
        // is placed on the last point of the last transition (with two transitions, the second
        // having three points, that is transiciones[1].points[2]), the scenery switches to that
        // transition's destination, and the screen fades back in.
        if (this.skipTeleport) {
            Globals.filtroNegro.SetActive(true);
            Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(.6f);

            EscenariosScript.dictionary[Settings.scenery].Reset();
            Globals.caminante.transform.position = transiciones[transiciones.Length - 1].points[transiciones[transiciones.Length - 1].points.Length-1].position;
            Settings.scenery = transiciones[transiciones.Length-1].destino.escenario;
            EscenariosScript.dictionary[Settings.scenery].Init();
            Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(.6f);

            Globals.filtroNegro.SetActive(false);
        }

        // Restores the clock bar, zooms back to 1 over 0.4 s, and returns the character sprite to
        // the PersonajesYObjetos layer at order 0.
        barraSuperior.barraReloj.gameObject.SetActive(true);
        Globals.zoomScript.Zoom(1f, .4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().SortingOrder = 0;

        // Stops the teleport loop sound and plays the arrival animation. Control returns after 1.5
        // s, together with an autosave request.
        SoundManager.StopEvent(Globals.caminanteScript.teletransporte, SoundManager.SoundEvent.MODE.FADE);
        Globals.caminanteAnimator.Play(animacionCaminanteOff);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportIn", true);
        yield return new WaitForSeconds(1.5f);

        Globals.teletransporteEscenario = false;

        Settings.autosave = true;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }


    /// <summary>
    /// Returns true while the character is still travelling, which keeps the caller's WaitWhile
    /// waiting. Escape returns false so the wait ends at once.
    /// </summary>
    private bool TeleportMovement(TransicionTeletransporte transition, int index) {
        if (InputManager.Escape()) {
            this.skipTeleport = true;
            return false;
        }
        // Each call moves at most deltaTime times that point's speed. For example, a speed of 2 at
        // 60 fps moves about 0.033 units per frame.
        Globals.caminante.transform.position = Vector3.MoveTowards(Globals.caminante.transform.position, transition.points[index].position, Time.deltaTime * transition.speeds[index]);
        // Once the character is within 0.05 of the transition's own position and the transition is
        // not already doing anything, its effect is started.
        if (!transition.doing && Vector2.Distance(Globals.caminante.transform.position, transition.transform.position) < .05f) {
            StartCoroutine(TeleportTransition(transition));
        }
        // A point counts as reached within 0.01.
        return Vector2.Distance(Globals.caminante.transform.position, transition.points[index].position) > .01f;
    }

    /// <summary>
    /// Enables the transition and marks it active, then waits until both active and doing are false
    /// before disabling it again.
    /// </summary>
    IEnumerator TeleportTransition(TransicionTeletransporte transicion) {
        transicion.enabled = true;
        transicion.active = true;
        yield return new WaitWhile(() => transicion.active || transicion.doing);

        transicion.enabled = false;
    }

    /// <summary>
    /// Renders gameshotCam into its target texture, then points RenderTexture.active at that
    /// texture so that ReadPixels copies it. The previously active texture is restored afterwards.
    /// The PNG goes to Globals.datapath/gameshots/&lt;id&gt;.png, overwriting any earlier file with
    /// that name. The gameshots folder must already exist, or WriteAllBytes throws.
    /// </summary>
    public void TakeGameshot(string id) {
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = Globals.caminanteScript.gameshotCam.targetTexture;
        Globals.caminanteScript.gameshotCam.Render();
        Texture2D image = new Texture2D(Globals.caminanteScript.gameshotCam.targetTexture.width, Globals.caminanteScript.gameshotCam.targetTexture.height);
        image.ReadPixels(new Rect(0, 0, Globals.caminanteScript.gameshotCam.targetTexture.width, Globals.caminanteScript.gameshotCam.targetTexture.height),0,0);
        image.Apply();
        RenderTexture.active = rt;
        var bytes = image.EncodeToPNG();
        // The temporary Texture2D is destroyed once encoded, so each autosave does not leave one
        // behind.
        Destroy(image);
        System.IO.File.WriteAllBytes(Globals.datapath + "/gameshots/" + id + ".png", bytes);
    }

}
