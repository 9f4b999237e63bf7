/*
 * Runs one creature encounter as a state machine. Its state lives in persistent status strings in
 * Settings.sceneryObjects: the creature's own entry, plus "TorvoFrondaGlobal", "TenazCarromato",
 * "TorvoDetectaEspectro" and "TorvoCueva". Reset and OnEnable turn the saved statuses into
 * animation, visibility and usable items through SetTorvoSettings. Update checks the walker's
 * distance, the time periods and the invisible or astral flags, then starts one scripted
 * coroutine. Each coroutine locks navigation and interaction through static flags, plays dialogue,
 * writes the next status and releases the locks. Interactuar and UsarObjeto are the entry points
 * from the object system, and scenes with two speakers step through string[,] tables via
 * MultiDialogoSub.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TorvoFrondaScript : MonoBehaviour, IObjetoDinamico {

    /// <summary>
    /// The creature's scenery object; its objectName is the key of its own status entry, and its
    /// meditation and scenery scripts get the essence type, the aura and the usable-item list.
    /// </summary>
    public ObjetoScript torvo;
    public PersonajeScript dialogo;
    public tk2dSpriteAnimator anim;
    /// <summary>
    /// reflejo is shown while the creature is above ground. perfume is the animation played during
    /// UsarPerfume. efectoPerfume stays visible while the own status is ATONTADO.
    /// </summary>
    public GameObject reflejo, perfume, efectoPerfume;

    /// <summary>
    /// An empty own status starts an encounter when the walker is within this distance of
    /// posicionActivacion. The cave check uses a fixed 2 units and the stalking retreat uses a
    /// fixed 1 unit instead.
    /// </summary>
    public float radioActivacion;
    /// <summary>
    /// puntoSeguro is copied to the walker's objects script whenever stalking starts or is
    /// restored.
    /// </summary>
    public Transform posicionActivacion, puntoSeguro;

    /// <summary>
    /// The walker is moved here after dying in Atacar, before the autosave, so the saved game
    /// resumes at this point.
    /// </summary>
    public Transform puntoGuardado;
    /// <summary>
    /// A movement component that Activar resets and enables; the coroutine then waits until it
    /// switches itself off.
    /// </summary>
    public PersonajeMovimientoScript movimientoCaminante;
    /// <summary>
    /// Optional. When assigned, Activar walks it into place and picks different lines, and
    /// DialogoAstral is never started.
    /// </summary>
    public GameObject clamadreja;

    /// <summary>
    /// Period names for TimeScript.GetAlpha; activation needs at least one of them at exactly 1.
    /// The cave instance replaces this with an empty array after hiding, so Update can no longer
    /// activate it.
    /// </summary>
    public string[] periodos;

    /// <summary>
    /// Marks the cave-entrance instance. It changes how Reset and OnEnable map statuses, enables
    /// the reunion check, and clears periodos after each hide.
    /// </summary>
    public bool torvoEntradaCueva;
    /// <summary>
    /// The walker auto-navigates here before both the reunion and the farewell dialogue.
    /// </summary>
    public Transform posicionReencuentro;
    /// <summary>
    /// Cached in Awake only when tenaz is assigned; the Tenaz rows in MultiDialogoSub and
    /// AddDialogToNotebook depend on it.
    /// </summary>
    private PersonajeScript tenazDialogo;
    /// <summary>
    /// Shown only while a Torvo row of a two-speaker table is on screen.
    /// </summary>
    public GameObject talkIcon;

    public ObjetoScript tenaz;
    public tk2dSpriteAnimator tenazAnim;
    public GameObject tenazIcon;

    /// <summary>
    /// Re-parented to the walker while whistling, then back under torvo.
    /// </summary>
    public GameObject silbato;

    /// <summary>
    /// Cycle indexes into dialogo6 and dialogo7. They wrap with modulo, so repeated talks give A,
    /// B, C, A and so on.
    /// </summary>
    private int contDial6, contDial7;
    private readonly string[] dialogo6 = { "text:/DTORFRON6A", "text:/DTORFRON6B", "text:/DTORFRON6C" };
    private readonly string[] dialogo7 = { "text:/DTORFRON7A", "text:/DTORFRON7B", "text:/DTORFRON7C" };

    /// <summary>
    /// Each row is {speaker key, text id}. Column 0 selects the branch in MultiDialogoSub and the
    /// Settings.characters entry; column 1 becomes that character's textId.
    /// </summary>
    private readonly string[,] dialogoReencuentro =
    {
        {"TorvoFronda", "text:/DTORFRON8" },
        {"TenazFronda", "text:/DTENFRON1"},
        {"TorvoFronda", "text:/DTORFRON9"},
        {"TenazFronda", "text:/DTENFRON2"},
        {"TorvoFronda", "text:/DTORFRON10"},
        {"TenazFronda", "text:/DTENFRON3"},
        {"TorvoFronda", "text:/DTORFRON11"},
        {"TenazFronda", "text:/DTENFRON4"},
        {"TorvoFronda", "text:/DTORFRON12"}
    };

    /// <summary>
    /// Played after the whistle is used, in the same row format as dialogoReencuentro.
    /// </summary>
    private readonly string[,] dialogoDespedida =
    {
        {"TorvoFronda", "text:/DTORFRON13" },
        {"TenazFronda", "text:/DTENFRON6"}
    };

    /// <summary>
    /// Update does nothing while this is true. Update sets it before starting Activar, Ocultar,
    /// DialogoAstral or Atacar, and those coroutines clear it. Reencuentro is instead guarded by
    /// the INFORMADO status written before it starts.
    /// </summary>
    private bool doing;
    /// <summary>
    /// Built once in Awake; Reencuentro starts it while the essence effect shows and stops it after
    /// the aura fades.
    /// </summary>
    private SoundManager.SoundEvent latidoEsenciaAbierta;

    /// <summary>
    /// Runs before Reset and the coroutines, so the Tenaz dialogue component and the heartbeat
    /// sound are ready when first needed.
    /// </summary>
    private void Awake() {
        if (tenaz != null) tenazDialogo = tenaz.GetComponent<PersonajeScript>();
        latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta",
                                                           SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    /// <summary>
    /// Adds defaults only for missing keys, so statuses loaded from a save are never overwritten.
    /// The defaults are an empty own status, "INICIO" for spectre detection and "EMBAUCADO" for
    /// Tenaz. OnEnable and Update index these keys directly, so this must have run first.
    /// </summary>
    public void RegisterStatus() {
        if (!Settings.sceneryObjects.ContainsKey(torvo.objectName))
            Settings.sceneryObjects.Add(torvo.objectName, new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("TorvoDetectaEspectro"))
            Settings.sceneryObjects.Add("TorvoDetectaEspectro", new ObjetoEstado("INICIO", false));
        if (!Settings.sceneryObjects.ContainsKey("TorvoFrondaGlobal"))
            Settings.sceneryObjects.Add("TorvoFrondaGlobal", new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("TorvoCueva"))
            Settings.sceneryObjects.Add("TorvoCueva", new ObjetoEstado("", false));
        if (!Settings.sceneryObjects.ContainsKey("TenazCarromato"))
            Settings.sceneryObjects.Add("TenazCarromato", new ObjetoEstado("EMBAUCADO", false));
    }

    /// <summary>
    /// Rebuilds the scene from saved state. It picks the essence type first, then the creature's
    /// visual state in a fixed priority order.
    /// </summary>
    public void Reset() {
        RegisterStatus();
        torvo.RegisterStatus();

        // A synchronized essence (set at the end of Reencuentro) shows as "sincronizada";
        // otherwise the meditation script's initial type is restored.
        if (Settings.essenceObjects.ContainsKey(torvo.meditationObjectName) &&
            Settings.essenceObjects[torvo.meditationObjectName].synchronized)
            torvo.objetoMeditacionScript.SetTipoEsencia("sincronizada");
        else
            torvo.objetoMeditacionScript.SetTipoEsencia(torvo.objetoMeditacionScript.tipoEsenciaInicial);

        // Global INFORMADO or AUSENTE beats everything, then cave plus LIBERADO, then the own
        // status. For example, an own status of ACECHANDO under a global AUSENTE still ends
        // hidden. An own status matching none of these leaves the visuals as they are.
        if ("INFORMADO".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status)) {
            if (torvoEntradaCueva) SetTorvoSettings("TorvoEspera", true, true, false, "SilbatoConclave");
            else SetTorvoSettings("TorvoOculto", false, false, false, null);
        } else if ("AUSENTE".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status))
            SetTorvoSettings("TorvoOculto", false, false, false, null);
        else if (torvoEntradaCueva && "LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
            SetTorvoSettings("TorvoOculto", false, false, false, null);
        else if ("".Equals(Settings.sceneryObjects[torvo.objectName].Status))
            SetTorvoSettings("TorvoOculto", false, false, false, "BombaHumo+PerfumeSugestivo");
        else if ("ACECHANDO".Equals(Settings.sceneryObjects[torvo.objectName].Status)) {
            // Restoring a stalking Torvo also restores the walker's safe point, as Activar does
            // when stalking first begins.
            Globals.caminanteScript.caminanteObjetos.puntoSeguro = puntoSeguro.position;
            SetTorvoSettings("TorvoEspera", true, true, false, "BombaHumo+PerfumeSugestivo");
        } else if ("ATONTADO".Equals(Settings.sceneryObjects[torvo.objectName].Status))
            SetTorvoSettings("TorvoEspera", true, true, true, null);
    }

    /// <summary>
    /// Applies animation, interactivity with visibility, reflection, perfume effect and usable-item
    /// list in one call. usableWithObject joins item names with "+" and is passed straight through;
    /// callers give null for hidden or finished states.
    /// </summary>
    private void SetTorvoSettings(string animation, bool interactiveAndVisible, bool reflejo, bool efectoPerfume,
                                  string usableWithObject) {
        anim.Play(animation);
        torvo.SetInteractiveAndVisibleOnScenery(interactiveAndVisible);
        this.reflejo.SetActive(reflejo);
        this.efectoPerfume.SetActive(efectoPerfume);
        torvo.objetoEscenarioScript.SetUsableWithObject(usableWithObject);
    }

    /// <summary>
    /// Unlike Reset, this also clears the own status to "" in the three "gone" cases. A re-enabled
    /// creature cannot then resume stalking from a stale status. Other cases are left for Reset and
    /// Update.
    /// </summary>
    private void OnEnable() {
        if ("INFORMADO".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status)) {
            Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
            if (torvoEntradaCueva) SetTorvoSettings("TorvoEspera", true, true, false, "SilbatoConclave");
            else SetTorvoSettings("TorvoOculto", false, false, false, null);
        } else if ("AUSENTE".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status)) {
            Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
            SetTorvoSettings("TorvoOculto", false, false, false, null);
        } else if (torvoEntradaCueva && "LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status)) {
            Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
            SetTorvoSettings("TorvoOculto", false, false, false, null);
        }
    }

    /// <summary>
    /// Clears the walker's danger flag, which the stalking branch of Update sets every frame, so it
    /// does not stay set after this object is disabled.
    /// </summary>
    private void OnDisable() => CaminanteObjetosScript.peligro = false;

    private void Update() {
        // Skipped while a scripted sequence runs, during a scenery teleport, or while navigation
        // is locked by any sequence.
        if (doing || Globals.teletransporteEscenario || !NavegacionScript.navigation) return;

        // Once the reunion has happened or Torvo has left, nothing here polls any more.
        if ("INFORMADO".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status) ||
            "AUSENTE".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status))
            return;

        // Condición de entrada en la cueva
        if (torvoEntradaCueva && "LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status) &&
            Vector2.Distance(Globals.caminante.transform.position, posicionActivacion.position) < 2) {
            // INFORMADO is written before the coroutine starts, so the early return above blocks
            // re-entry on the next frame without using doing.
            Settings.sceneryObjects["TorvoFrondaGlobal"].SetStatus("INFORMADO", true, true);
            torvo.objetoEscenarioScript.SetUsableWithObject("SilbatoConclave");
            StartCoroutine(Reencuentro());
            return;
        }

        // An encounter starts only from an empty own status, with a visible walker inside
        // radioActivacion and at least one period fully active.
        if ("".Equals(Settings.sceneryObjects[torvo.objectName].Status) &&
            !CaminanteObjetosScript.invisible &&
            Vector2.Distance(Globals.caminante.transform.position, posicionActivacion.position) < radioActivacion) {
            // The first period at alpha 1 decides. In the astral plane only the first detection,
            // with no clamadreja, starts the spectre dialogue. Otherwise the loop goes on without
            // effect, while outside the astral plane Activar starts.
            foreach (string periodo in periodos)
                if (TimeScript.GetAlpha(periodo) == 1) {
                    if (CaminanteObjetosScript.planoAstral &&
                        "INICIO".Equals(Settings.sceneryObjects["TorvoDetectaEspectro"].Status) &&
                        clamadreja == null) {
                        doing = true;
                        Settings.sceneryObjects["TorvoDetectaEspectro"].SetStatus("INICIADO", true, true);
                        StartCoroutine(DialogoAstral());
                        break;
                    } else if (!CaminanteObjetosScript.planoAstral) {
                        doing = true;
                        StartCoroutine(Activar());
                        break;
                    }
                }
        } else if ("ACECHANDO".Equals(Settings.sceneryObjects[torvo.objectName].Status)) {
            // Set every frame while stalking; cleared by every path that ends the stalk.
            CaminanteObjetosScript.peligro = true;
            // Invisibility is checked before the astral plane, so a walker in both states gets the
            // invisible line.
            if (CaminanteObjetosScript.invisible) {
                doing = true;
                StartCoroutine(Ocultar("text:/DTORFRON14"));
                Settings.SaveAchievement("LOGRO_ATAQUE_TORVO");
            } else if (CaminanteObjetosScript.planoAstral) {
                doing = true;
                StartCoroutine(Ocultar("text:/DTORFRON15"));
                Settings.SaveAchievement("LOGRO_ATAQUE_TORVO");
            } else if (Vector2.Distance(Globals.caminante.transform.position, posicionActivacion.position) > 1) {
                Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
                anim.Play("TorvoOculto");

                if (torvoEntradaCueva) {
                    Settings.sceneryObjects["TorvoCueva"].SetStatus("", true, false);
                    // The cave instance cannot activate again in this scene after it hides.
                    periodos = new string[0];
                }

                torvo.SetInteractiveAndVisibleOnScenery(false);
                reflejo.SetActive(false);
                efectoPerfume.SetActive(false);
                torvo.objetoEscenarioScript.SetUsableWithObject("BombaHumo+PerfumeSugestivo");
                CaminanteObjetosScript.peligro = false;

                doing = false;
            } else if (!torvo.objetoEscenarioScript.doing &&
                       Globals.caminanteAnimator.CurrentClip.name.StartsWith("Walking/")) {
                doing = true;
                StartCoroutine(Atacar());
            }
        }
    }

    /// <summary>
    /// Emergence sequence. It raises abortAction and waits a frame before locking, so any running
    /// action sees the flag first. Afterwards it hides the options bar if open, zooms, then shows
    /// Torvo and its dialogue.
    /// </summary>
    private IEnumerator Activar() {
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            // 0.6 s gives the bar's Hide coroutine time to finish before the zoom begins.
            yield return new WaitForSeconds(0.6f);
        }

        // Moves the first stunned creature among TorvoFronda1..TorvoFronda7 back to stalking; the
        // break limits this to one per activation.
        for (int i = 1; i <= 7; i++) {
            if ("ATONTADO".Equals(Settings.sceneryObjects["TorvoFronda" + i].Status)) {
                Settings.sceneryObjects["TorvoFronda" + i].SetStatus("ACECHANDO", true, false);
                break;
            }
        }

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // Mueve a Clamadreja al lugar deseado si es necesario
        if (clamadreja != null) {
            clamadreja.SetActive(true);
            PersonajeMovimientoScript mov = clamadreja.GetComponent<PersonajeMovimientoScript>();
            PersonajeNavegacionScript nav = clamadreja.GetComponent<PersonajeNavegacionScript>();
            // Movement and navigation may sit on a parent of the clamadreja object, so both are
            // looked up there when missing here.
            if (mov == null) {
                mov = clamadreja.GetComponentInParent<PersonajeMovimientoScript>();
                nav = clamadreja.GetComponentInParent<PersonajeNavegacionScript>();
            }
            mov.Reset();
            mov.enabled = true;
            Globals.SetIdleAuto(clamadreja.transform);
            // Waits for navigation to start and then to end, then for the movement script to
            // switch itself off, before hiding clamadreja.
            yield return new WaitUntil(() => nav.enabled);
            yield return new WaitWhile(() => nav.enabled);
            Globals.SetIdleAuto(clamadreja.transform);
            yield return new WaitWhile(() => mov.enabled);
            clamadreja.SetActive(false);
        }

        Globals.SetIdleAuto(torvo.objetoEscenario.transform);
        torvo.SetInteractiveAndVisibleOnScenery(true);
        reflejo.SetActive(true);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoEmerge");
        anim.Play("TorvoEmerger");
        // 1.75 s matches the emerge animation before switching to the idle loop.
        yield return new WaitForSeconds(1.75f);

        anim.Play("TorvoEspera");
        // Mueve a Torvo a su posición en la fronda si es necesario
        movimientoCaminante.Reset();
        movimientoCaminante.enabled = true;
        yield return new WaitWhile(() => movimientoCaminante.enabled);

        if (((MonoBehaviour)torvo).transform.position.x > Globals.caminante.transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        anim.Play("TorvoHablar");
        // Cave gets DTORFRON18. With clamadreja, DTORFRON4 plays the first time and DTORFRON17
        // once Settings.dialogs records DTORFRON4; without it, DTORFRON1 then DTORFRON16.
        // Settings.dialogs ids carry no "text:/" prefix, as these comparisons show.
        if (torvoEntradaCueva) {
            Settings.characters["TorvoFronda"].textId = "text:/DTORFRON18";
        } else {
            if (clamadreja != null) {
                if (Settings.dialogs.Exists(x => x.textId.Equals("DTORFRON4")))
                    Settings.characters["TorvoFronda"].textId = "text:/DTORFRON17";
                else
                    Settings.characters["TorvoFronda"].textId = "text:/DTORFRON4";
            } else if (Settings.dialogs.Exists(x => x.textId.Equals("DTORFRON1")))
                Settings.characters["TorvoFronda"].textId = "text:/DTORFRON16";
            else
                Settings.characters["TorvoFronda"].textId = "text:/DTORFRON1";
        }
        dialogo.Execute();
        // The dialogue interface stays active until the player finishes the line, so this waits
        // for the whole conversation.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        anim.Play("TorvoEspera");

        // Stalking begins only after the dialogue. Update's ACECHANDO branch takes over once doing
        // and navigation are restored below.
        Settings.sceneryObjects[torvo.objectName].SetStatus("ACECHANDO", true, true);
        Globals.caminanteScript.caminanteObjetos.puntoSeguro = puntoSeguro.position;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        doing = false;
        Globals.abortAction = false;
    }

    /// <summary>
    /// Escape sequence. Torvo says diag, submerges and resets its own status to empty, so it can
    /// emerge again later.
    /// </summary>
    private IEnumerator Ocultar(string diag) {
        NavegacionScript.navigation = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (((MonoBehaviour)torvo).transform.position.x > Globals.caminante.transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        anim.Play("TorvoHablar");
        Settings.characters["TorvoFronda"].textId = diag;
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoSumergir");
        anim.Play("TorvoInmersion");
        // Waits out the 1.75 s submerge animation before changing status and hiding.
        yield return new WaitForSeconds(1.75f);
        Settings.sceneryObjects[torvo.objectName].SetStatus("", true, true);

        // Escaping through the astral plane counts as detection, so DialogoAstral will not play
        // later.
        if ("text:/DTORFRON15".Equals(diag))
            Settings.sceneryObjects["TorvoDetectaEspectro"].SetStatus("INICIADO", true, false);

        anim.Play("TorvoOculto");

        if (torvoEntradaCueva) {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("", true, false);
            periodos = new string[0];
        }

        torvo.SetInteractiveAndVisibleOnScenery(false);
        reflejo.SetActive(false);

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        CaminanteObjetosScript.peligro = false;

        doing = false;
    }

    /// <summary>
    /// Death sequence. Torvo speaks DTORFRON3 and attacks, and the walker dies. The creature resets
    /// to hidden, the walker is moved to puntoGuardado, the game is autosaved and the death menu
    /// opens. Timed waits keep sounds and animations in step.
    /// </summary>
    private IEnumerator Atacar() {
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        if (((MonoBehaviour)torvo).transform.position.x > Globals.caminante.transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        anim.Play("TorvoHablar");
        Settings.characters["TorvoFronda"].textId = "text:/DTORFRON3";
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Raised so the attack animation draws in front of the walker; restored to 0 after the
        // death.
        torvo.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 1;
        anim.Play("TorvoAtacar");
        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoAtaca");
        yield return new WaitForSeconds(0.8f);

        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito");
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Death/Blood");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Muerte");
        yield return new WaitForSeconds(0.8f);

        CaminanteObjetosScript.peligro = false;
        // Cleared before the fade; Update still does nothing because navigation stays locked.
        doing = false;

        torvo.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = 0;

        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteAtaqueTorvo");

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        // The own status returns to empty before saving, so the save holds a hidden, inactive
        // creature.
        Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
        anim.Play("TorvoOculto");

        if (torvoEntradaCueva) {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("", true, false);
            periodos = new string[0];
        }

        torvo.SetInteractiveAndVisibleOnScenery(false);
        reflejo.SetActive(false);

        // The walker is moved before Settings.SaveGame, so the save places the walker at
        // puntoGuardado.
        Globals.caminante.transform.position = Globals.Vector3To2D(puntoGuardado.transform.position);
        Globals.SetIdle();
        Settings.autosave = false;
        // Autoguardado
        Globals.iconoGuardado.SetActive(true);
        Globals.iconoGuardado.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        // The screenshot for the save slot is taken before saving.
        Globals.caminanteScript.TakeGameshot(Settings.GetCurrentProfile().name);
        Settings.SaveGame(true);
        StartCoroutine(Globals.caminanteScript.HideSavingIcon());

        Globals.punteroScript.SetPuntero("Puntero");
        // Disables walker input while the death menu is shown.
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
        SoundManager.ModeMenu();
        Globals.menu.SetActive(true);
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
        yield return new WaitForSeconds(0.6f);

        // The black filter is cleared only after the menu has had 0.6 s to appear over it.
        Globals.filtroNegro.GetComponent<FadeOutScript>().SetInmediate();
        Globals.filtroNegro.SetActive(false);
        Globals.abortAction = false;
    }

    /// <summary>
    /// Called by the object system when the player clicks the creature.
    /// </summary>
    public void Interactuar() => StartCoroutine(InteractuarSub());

    /// <summary>
    /// Three cases: after the reunion the cave instance cycles dialogo7; a stalking creature
    /// attacks; any other case plays the next dialogo6 line if stunned, then unlocks.
    /// </summary>
    private IEnumerator InteractuarSub() {
        if (torvoEntradaCueva && "INFORMADO".Equals(Settings.sceneryObjects["TorvoFrondaGlobal"].Status)) {
            Globals.SetIdleUpRight();
            anim.Play("TorvoHablar");
            Settings.characters["TorvoFronda"].textId = dialogo7[contDial7];
            // After index 2 the counter wraps back to 0, so the fourth talk repeats DTORFRON7A.
            contDial7 = (contDial7 + 1) % dialogo7.Length;
            dialogo.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            anim.Play("TorvoEspera");
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        } else if ("ACECHANDO".Equals(Settings.sceneryObjects[torvo.objectName].Status)) {
            StartCoroutine(Atacar());
        } else {
            if ("ATONTADO".Equals(Settings.sceneryObjects[torvo.objectName].Status)) {
                if (((MonoBehaviour)torvo).transform.position.x > Globals.caminante.transform.position.x)
                    Globals.SetIdleRight();
                else
                    Globals.SetIdleLeft();

                anim.Play("TorvoHablar");
                Settings.characters["TorvoFronda"].textId = dialogo6[contDial6];
                contDial6 = (contDial6 + 1) % dialogo6.Length;
                dialogo.Execute();
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
                anim.Play("TorvoEspera");
            }
            NavegacionScript.navigation = true;
            InterfacesCaminanteScript.interactionLock = false;
        }
        // Holds the object's doing and ready flags until interaction is unlocked or navigation is
        // back, so a new click cannot start over a running sequence.
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock && !NavegacionScript.navigation);
        torvo.objetoEscenarioScript.doing = false;
        torvo.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Called by the object system when an item is used on the creature;
    /// ObjetosScript.usingObjectWith names the item.
    /// </summary>
    public void UsarObjeto() => StartCoroutine(UsarObjetoSub());

    private IEnumerator UsarObjetoSub() {
        // Unrecognised items start nothing; the wait below then only frees the object flags.
        if ("BombaHumo".Equals(ObjetosScript.usingObjectWith))
            StartCoroutine(Globals.caminanteScript.caminanteObjetos.UsarBombaHumo());
        else if ("PerfumeSugestivo".Equals(ObjetosScript.usingObjectWith))
            StartCoroutine(UsarPerfume());
        else if ("SilbatoConclave".Equals(ObjetosScript.usingObjectWith))
            StartCoroutine(UsarSilbato());

        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock && !NavegacionScript.navigation);
        torvo.objetoEscenarioScript.doing = false;
        torvo.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Stuns the creature. The status becomes ATONTADO at once and the item list is cleared, so the
    /// stalking branch stops and the perfume cannot be used twice. The animation then runs about
    /// 4.5 s in total.
    /// </summary>
    private IEnumerator UsarPerfume() {
        if (((MonoBehaviour)torvo).transform.position.x > Globals.caminante.transform.position.x)
            Globals.SetIdleRight();
        else
            Globals.SetIdleLeft();

        Settings.sceneryObjects[torvo.objectName].SetStatus("ATONTADO", true, true);
        torvo.objetoEscenarioScript.SetUsableWithObject(null);
        // 0.5 s before the telekinesis pose, 0.5 s before the perfume appears, 2.5 s of effect,
        // then fade-out and the lasting efectoPerfume.
        yield return new WaitForSeconds(0.5f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");

        yield return new WaitForSeconds(0.5f);
        perfume.SetActive(true);
        perfume.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        SoundManager.PlayOneShot("event:/FX/Objetos/PerfumeSugestivo");

        yield return new WaitForSeconds(2.5f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        yield return new WaitForSeconds(0.5f);
        Globals.SetIdle();

        perfume.SetActive(false);
        efectoPerfume.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        Settings.SaveAchievement("LOGRO_ATAQUE_TORVO");
        // Releases danger and locks; doing is untouched because Update did not set it for this
        // path.
        CaminanteObjetosScript.peligro = false;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// Farewell after the reunion. AUSENTE is written first, which stops Update and makes Reset and
    /// OnEnable hide Torvo. Then the walker whistles and walks to posicionReencuentro, and both
    /// speakers play their lines. Finally Torvo submerges while Tenaz walks off and fades.
    /// </summary>
    private IEnumerator UsarSilbato() {
        Globals.SetIdle();
        Settings.sceneryObjects["TorvoFrondaGlobal"].SetStatus("AUSENTE", true, true);
        torvo.objetoEscenarioScript.SetUsableWithObject(null);
        yield return new WaitForSeconds(0.5f);
        Globals.caminanteAnimator.Play("Whistling");
        silbato.transform.SetParent(Globals.caminante.transform);
        // A local offset on the walker places the whistle sprite while the "Whistling" animation
        // plays for 5 s.
        silbato.transform.localPosition = new Vector2(0.01f, 0.32f);
        silbato.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Objetos/SilbatoConclave");

        yield return new WaitForSeconds(5);
        silbato.SetActive(false);
        silbato.transform.SetParent(torvo.transform);

        NavegacionScript.objectPos = posicionReencuentro.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // autoNavigation turns false when the walker reaches objectPos.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        for (int i = 0; i < dialogoDespedida.GetLength(0); i++) {
            StartCoroutine(MultiDialogoSub(dialogoDespedida, i, i == 0, i == dialogoDespedida.GetLength(0) - 1));
            yield return new WaitWhile(() => dialogSub);
            // If the player aborts, the current row and all later ones go to the notebook.
            // Aborting on row 0 of this two-row table records both rows.
            if (InterfazDialogosScript.aborted) {
                for (int j = i; j < dialogoDespedida.GetLength(0); j++)
                    AddDialogToNotebook(dialogoDespedida[j, 1], dialogoDespedida[j, 0]);
                break;
            }
        }

        Globals.SetIdleUp();
        PersonajeMovimientoScript movimientoTenaz = tenaz.GetComponent<PersonajeMovimientoScript>();
        movimientoTenaz.Reset();
        // Tenaz starts moving, and the code continues without waiting for it. The wait on
        // movimientoTenaz.enabled comes only after Torvo has submerged and Tenaz has faded.
        movimientoTenaz.enabled = true;
        yield return new WaitForSeconds(0.7f);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoSumergir");
        anim.Play("TorvoInmersion");
        yield return new WaitForSeconds(1.75f);
        Settings.sceneryObjects[torvo.objectName].SetStatus("", true, false);
        anim.Play("TorvoOculto");

        if (torvoEntradaCueva) {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("", true, false);
            periodos = new string[0];
        }

        torvo.SetInteractiveAndVisibleOnScenery(false);
        reflejo.SetActive(false);

        yield return new WaitForSeconds(1.3f);
        // Tenaz fades 1.3 s after Torvo hides and is made non-interactive 0.6 s later, once the
        // fade has run.
        tenaz.GetComponentInChildren<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        tenaz.GetComponent<ObjetoScript>().SetInteractiveAndVisibleOnScenery(false);
        yield return new WaitWhile(() => movimientoTenaz.enabled);
        tenaz.GetComponentInChildren<tk2dSpriteAnimator>().Play("TenazEspera");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// Shown once to an astral walker. Torvo becomes visible but not interactive, speaks DTORFRON2
    /// and submerges. The own status stays empty; Update has already set TorvoDetectaEspectro to
    /// INICIADO, so this does not repeat.
    /// </summary>
    private IEnumerator DialogoAstral() {
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        torvo.SetVisibleOnScenery(true);
        reflejo.SetActive(true);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoEmerge");
        anim.Play("TorvoEmerger");
        yield return new WaitForSeconds(1.75f);

        anim.Play("TorvoHablar");
        Settings.characters["TorvoFronda"].textId = "text:/DTORFRON2";
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoSumergir");
        anim.Play("TorvoInmersion");
        yield return new WaitForSeconds(1.75f);
        anim.Play("TorvoOculto");

        if (torvoEntradaCueva) {
            Settings.sceneryObjects["TorvoCueva"].SetStatus("", true, false);
            periodos = new string[0];
        }

        torvo.SetVisibleOnScenery(false);
        reflejo.SetActive(false);

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        doing = false;
        Globals.abortAction = false;
    }

    /// <summary>
    /// Reunion sequence. The walker auto-walks to posicionReencuentro and Torvo emerges for the
    /// nine-row exchange with Tenaz. Afterwards every TorvoFronda1..7 entry is marked listened, the
    /// essence is synchronized and an aura effect plays. Update starts it once INFORMADO has been
    /// set.
    /// </summary>
    public IEnumerator Reencuentro() {
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdleUp();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        NavegacionScript.objectPos = posicionReencuentro.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // The walker must stand at posicionReencuentro, facing up, before zooming, so both
        // speakers are framed.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        Globals.SetIdleUp();
        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        torvo.SetInteractiveAndVisibleOnScenery(true);
        reflejo.SetActive(true);

        SoundManager.PlayOneShot("event:/FX/Personajes/Torvo/TorvoEmerge");
        anim.Play("TorvoEmerger");
        yield return new WaitForSeconds(1.75f);

        anim.Play("TorvoEspera");
        for (int i = 0; i < dialogoReencuentro.GetLength(0); i++) {
            StartCoroutine(MultiDialogoSub(dialogoReencuentro, i, i == 0, i == dialogoReencuentro.GetLength(0) - 1));
            yield return new WaitWhile(() => dialogSub);
            // Aborting on row 3 records rows 3 through 8, six lines, in the notebook and ends the
            // exchange.
            if (InterfazDialogosScript.aborted) {
                for (int j = i; j < dialogoReencuentro.GetLength(0); j++)
                    AddDialogToNotebook(dialogoReencuentro[j, 1], dialogoReencuentro[j, 0]);
                break;
            }
        }

        // All seven creature entries are marked listened, not just this instance.
        for (int i = 1; i <= 7; i++)
            Settings.sceneryObjects["TorvoFronda" + i].listened = true;

        // Written to the persisted essence entry, so later Reset calls choose "sincronizada".
        Settings.essenceObjects[torvo.meditationObjectName].synchronized = true;
        torvo.objetoMeditacionScript.SetTipoEsencia("sincronizada");
        AchievementsManager.AddProgress("LOGRO_CONFIANZA", "Torvo");
        torvo.objetoEscenarioScript.aura.SetActive(true);
        torvo.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
        // Aura fades in for 0.6 s, effects and heartbeat run for 2 s, then the aura fades out for
        // 0.6 s before the sound stops.
        yield return new WaitForSeconds(0.6f);
        torvo.objetoEscenarioScript.efectos.SetActive(true);
        torvo.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
        SoundManager.StartEvent(latidoEsenciaAbierta);
        yield return new WaitForSeconds(2);
        torvo.objetoEscenarioScript.efectos.SetActive(false);
        torvo.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(latidoEsenciaAbierta);
        torvo.objetoEscenarioScript.aura.SetActive(false);
        Settings.SaveAchievement("LOGRO_TORVO_TENAZ");

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        doing = false;
        Globals.abortAction = false;
    }

    /// <summary>
    /// True while MultiDialogoSub runs. StartCoroutine runs the first step at once, so the flag is
    /// already true when the caller's WaitWhile first checks it.
    /// </summary>
    private bool dialogSub;

    /// <summary>
    /// Plays one table row. The speaker key picks the walker's facing, the speaker's animation, the
    /// talk icon and its dialogue component. fadeIn is passed on the first row and fadeOut on the
    /// last. An unknown key plays nothing and clears dialogSub at once. The dialogo parameter hides
    /// the field, hence this.dialogo.
    /// </summary>
    private IEnumerator MultiDialogoSub(string[,] dialogo, int i, bool fadeIn, bool fadeOut) {
        dialogSub = true;

        switch (dialogo[i, 0]) {
            case "TorvoFronda":
                Globals.SetIdleUpRight();
                Settings.characters[dialogo[i, 0]].textId = dialogo[i, 1];
                anim.Play("TorvoHablar");
                talkIcon.SetActive(true);
                this.dialogo.Execute(fadeIn, fadeOut);
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
                anim.Play("TorvoEspera");
                talkIcon.SetActive(false);
                break;
            case "TenazFronda":
                Globals.SetIdleUpLeft();
                Settings.characters[dialogo[i, 0]].textId = dialogo[i, 1];
                tenazAnim.Play("TenazHablar");
                tenazIcon.SetActive(true);
                tenazDialogo.Execute(fadeIn, fadeOut);
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
                tenazAnim.Play("TenazEspera");
                tenazIcon.SetActive(false);
                break;
        }

        dialogSub = false;
    }

    /// <summary>
    /// Adds a skipped line to the notebook with the speaker's scenery object and text colour;
    /// unknown speaker keys are ignored.
    /// </summary>
    private void AddDialogToNotebook(string textId, string character) {
        switch (character) {
            case ("TorvoFronda"):
                InterfazDialogosScript.AddDialogToNotebook(textId, torvo.objetoEscenarioScript, dialogo.textColor);
                break;
            case ("TenazFronda"):
                InterfazDialogosScript.AddDialogToNotebook(textId, tenaz.objetoEscenarioScript, tenazDialogo.textColor);
                break;
        }
    }
}
