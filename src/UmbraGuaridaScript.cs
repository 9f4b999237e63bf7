/*
 * Drives the Umbra scenery object through a chain of statuses kept as a string in
 * Settings.sceneryObjects["UmbraGuarida"]: INICIO, POZA_1, POZA_2, TERROR_1 to TERROR_3,
 * INVISIBLE_1 to INVISIBLE_3, VISIBLE_1 to VISIBLE_3, FELIZ and AUSENTE. RegisterStatus makes sure
 * the status entries exist, and Reset maps the stored status onto Umbra's position, visibility,
 * voice, astral flags, usable item and essence type. Update starts the opening scene, while
 * DialogoPoza, Interactuar, Revelar and UsarObjeto start coroutines that take over the static
 * NavegacionScript.navigation and InterfacesCaminanteScript.interactionLock flags. Each coroutine
 * plays clips and dialogue, advances the status and then hands control back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress is read from Settings and written back at every step instead of being cached here, so
/// Reset can rebuild the scene from the stored status and the essence's synchronized flag.
/// </summary>
public class UmbraGuaridaScript : MonoBehaviour, IObjetoDinamico {
    /// <summary>
    /// Animator whose clip is switched by name at each step; Reset and the coroutines pick the clip
    /// that matches the current status.
    /// </summary>
    public tk2dSpriteAnimator anim;
    /// <summary>
    /// Dialogue runner for Umbra: each scene first writes
    /// Settings.characters["UmbraGuarida"].textId and then calls Execute. Its soundEvent is
    /// switched between the scared and the talking voice according to the status.
    /// </summary>
    public PersonajeScript dialogo;

    /// <summary>
    /// Umbra's spot in INICIO. POZA_1 and POZA_2 use the pool positions and INVISIBLE_n uses the
    /// matching hidden spot. Every TERROR, VISIBLE, FELIZ and AUSENTE state uses posicionFinal.
    /// </summary>
    public Transform posicionInicial;
    public Transform posicionPoza1;
    public Transform posicionPoza2;
    public Transform posicionFinal;
    public Transform posicionInvisible1;
    public Transform posicionInvisible2;
    public Transform posicionInvisible3;

    /// <summary>
    /// The map shown as the received item in UsarEscaramurjoSub; it is lent to the caminante's
    /// transform and then parented back under this one.
    /// </summary>
    public GameObject mapa;
    /// <summary>
    /// Whistle sprite that UsarSilbato parents to the caminante for five seconds and then parents
    /// to Umbra's transform.
    /// </summary>
    public GameObject silbato;

    /// <summary>
    /// Lines that repeat in VISIBLE_3 and FELIZ; InteractuarSub walks through them in turn using
    /// contDial12 and contDial13.
    /// </summary>
    private readonly string[] dialogo12 = { "text:/DUMBGUA12A", "text:/DUMBGUA12B", "text:/DUMBGUA12C" };
    private readonly string[] dialogo13 = { "text:/DUMBGUA13A", "text:/DUMBGUA13B" };

    /// <summary>
    /// Components on this same GameObject, fetched by RegisterStatus. Almost every other method
    /// here dereferences them, so RegisterStatus has to run first.
    /// </summary>
    private ObjetoScript umbra;
    private ObjetoAstralScript umbraAstral;

    /// <summary>
    /// Built once in Awake; UsarEscaramurjoSub starts and stops it as a pair around the
    /// open-essence effect.
    /// </summary>
    private SoundManager.SoundEvent latidoEsenciaAbierta;

    /// <summary>
    /// Next index into dialogo12 or dialogo13, wrapped with modulo after each use: with three lines
    /// contDial12 goes 0, 1, 2, 0. These are instance fields that are not saved to Settings, so
    /// they start at 0 again whenever the component is created.
    /// </summary>
    private int contDial12;
    private int contDial13;

    /// <summary>
    /// Fetches the components and adds both status entries in INICIO when they are missing, so the
    /// indexers on Settings.sceneryObjects later find their keys. Entries that already exist are
    /// left untouched, so calling this again keeps saved progress.
    /// </summary>
    public void RegisterStatus() {
        umbra = GetComponent<ObjetoScript>();
        umbraAstral = GetComponent<ObjetoAstralScript>();

        // Envoltura para que nunca sea nulo
        if (!Settings.sceneryObjects.ContainsKey("UmbraGuarida")) {
            Settings.sceneryObjects.Add("UmbraGuarida", new ObjetoEstado("INICIO"));
        }

        // Envoltura para que nunca sea nulo
        if (!Settings.sceneryObjects.ContainsKey("SonadorEntradaGuaridaMiedo")) {
            Settings.sceneryObjects.Add("SonadorEntradaGuaridaMiedo", new ObjetoEstado("INICIO", true));
        }
    }

    /// <summary>
    /// Rebuilds Umbra from the stored status alone. RegisterStatus runs first so the keys and
    /// component fields exist before any lookup. A status that matches none of the branches changes
    /// nothing. The Settings.essenceObjects["Umbra"] entry must already exist.
    /// </summary>
    public void Reset() {
        RegisterStatus();
        umbra.RegisterStatus();

        // INICIO and both pool states keep Umbra hidden and non-interactive at its spot; it only
        // appears during the scripted scenes.
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INICIO")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.transform.position = posicionInicial.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraAsustar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            // The essence shows as synchronized once UsarEscaramurjoSub has set the flag, and as
            // closed otherwise; the same choice repeats in most branches below.
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("POZA_1")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.transform.position = posicionPoza1.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraAsustar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("POZA_2")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.transform.position = posicionPoza2.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraAsustar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.StartsWith("TERROR")) {
            anim.Play("UmbraAsustar");
            umbra.SetInteractiveAndVisibleOnScenery(true);
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraAsustar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionInvisible1.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_2")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionInvisible2.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_3")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionInvisible3.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.StartsWith("VISIBLE")) {
            umbra.SetInteractiveAndVisibleOnScenery(true);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("VISIBLE_3")) {
                umbra.objetoEscenarioScript.SetUsableWithObject("Escaramurjo+SilbatoConclave");
            } else {
                umbra.objetoEscenarioScript.SetUsableWithObject(null);
            }
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("FELIZ")) {
            umbra.SetInteractiveAndVisibleOnScenery(true);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject("SilbatoConclave");
            umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("AUSENTE")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        }
    }

    /// <summary>
    /// Only builds the heartbeat sound event; umbra stays null here until RegisterStatus assigns
    /// it.
    /// </summary>
    private void Awake() {
        this.latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta", SoundManager.SoundEvent.TYPE.ENTITY, 1);
    }

    /// <summary>
    /// Reapplies the AUSENTE setup every time the object is enabled. It reads umbra and the status
    /// entry, so RegisterStatus must have run before the object is enabled in that status.
    /// </summary>
    private void OnEnable() {
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("AUSENTE")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            anim.Play("UmbraEsperaFrente");
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
        }
    }

    /// <summary>
    /// Starts the opening scene while the status is still INICIO, navigation is on, the lock is off
    /// and the caminante's y is lower than Umbra's navigation point. The coroutine turns navigation
    /// off within the same frame, so the next Update no longer matches.
    /// </summary>
    private void Update() {
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INICIO") && NavegacionScript.navigation && !InterfacesCaminanteScript.interactionLock && Globals.caminante.transform.position.y < umbra.objetoEscenarioScript.navigationPoint.transform.position.y) {
            StartCoroutine(DialogoInicial());
        }
    }

    /// <summary>
    /// Opening scene: Umbra appears, speaks DUMBGUA1 and vanishes. On the first run, sonadorNino
    /// then fades in, speaks DSONNGUA1 and fades out. The status then moves to POZA_1 and control
    /// is returned.
    /// </summary>
    IEnumerator DialogoInicial() {
        // Raised before the end-of-frame wait and lowered as the very last step, so it spans the
        // whole scene.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();
        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Hides the top bar only if it is open and not already closing, and gives it 0.6 seconds
        // to do so.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        Globals.zoomScript.Zoom(1f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        umbra.SetVisibleOnScenery(true);
        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraAparece");
        anim.Play("UmbraApareceAsustar");

        yield return new WaitForSeconds(1.5f);

        Globals.SetIdleAuto(umbra.transform);

        yield return new WaitForSeconds(0.5f);

        // The text id is set before Execute so that this run shows DUMBGUA1. The WaitWhile then
        // holds the coroutine until the dialogue panel closes.
        Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA1";
        anim.Play("UmbraAsustar");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraIrse");
        anim.Play("UmbraDesapareceAsustar");

        yield return new WaitForSeconds(1.5f);

        umbra.SetVisibleOnScenery(false);

        // Runs only the first time: the entry starts as INICIO and is set to INICIADO right away,
        // so later runs skip the sonadorNino exchange.
        if (Settings.sceneryObjects["SonadorEntradaGuaridaMiedo"].Status.Equals("INICIO")) {
            Settings.sceneryObjects["SonadorEntradaGuaridaMiedo"].SetStatus("INICIADO", true);
            Globals.caminanteScript.sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

            yield return new WaitForSeconds(0.5f);

            // The look-down pose is skipped while the caminante is on the astral plane.
            if (!CaminanteObjetosScript.planoAstral) {
                Globals.caminanteAnimator.Play("Look/Down/Front");
            }

            yield return new WaitForSeconds(0.5f);

            PersonajeScript sonNinoDialogo = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONNGUA1";
            sonNinoDialogo.Execute();

            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);

            // Gives the fade-out one second before the object is deactivated.
            yield return new WaitForSeconds(1f);

            Globals.caminanteScript.sonadorNino.SetActive(false);
        }

        // The status moves on before navigation is restored, so Update cannot start this scene
        // again.
        Settings.sceneryObjects["UmbraGuarida"].SetStatus("POZA_1", true);

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }

    /// <summary>
    /// Entry point for a pool object. The pool is passed in so that its usable item and its
    /// doing/ready flags can be cleared once Umbra's scene ends.
    /// </summary>
    public void DialogoPoza(ObjetoScript poza) {
        StartCoroutine(DialogoPozaSub(poza));
    }

    /// <summary>
    /// Handles the two pool visits. POZA_1 shows DUMBGUA2 and moves to POZA_2; POZA_2 shows
    /// DUMBGUA3 and moves to TERROR_1. The status is written before the dialogue, so the check
    /// after it sees the new value. In any other status the text id stays empty and Umbra stays
    /// where it is.
    /// </summary>
    IEnumerator DialogoPozaSub(ObjetoScript poza) {
        Globals.SetIdle();
        string dialog = "";

        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("POZA_1")) {
            dialog = "text:/DUMBGUA2";
            umbra.transform.position = posicionPoza1.position;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("POZA_2", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("POZA_2")) {
            dialog = "text:/DUMBGUA3";
            umbra.transform.position = posicionPoza2.position;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("TERROR_1", true);
        }

        umbra.SetVisibleOnScenery(true);
        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraAparece");
        anim.Play("UmbraApareceAsustar");

        yield return new WaitForSeconds(1.5f);

        Globals.SetIdleAuto(umbra.transform);

        yield return new WaitForSeconds(0.5f);

        Settings.characters["UmbraGuarida"].textId = dialog;
        anim.Play("UmbraAsustar");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.SetIdle();
        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraIrse");
        anim.Play("UmbraDesapareceAsustar");

        yield return new WaitForSeconds(1.5f);

        umbra.SetVisibleOnScenery(false);

        // Reached only after the second pool: Umbra stays at the final spot, visible and
        // interactive in the scared loop, which is also what Reset builds for the TERROR states.
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("TERROR_1")) {
            umbra.transform.position = posicionFinal.position;
            umbra.SetInteractiveAndVisibleOnScenery(true);
            anim.Play("UmbraAsustar");
        }

        // Releases the caminante and the pool. This coroutine never sets the lock itself; it only
        // clears it.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        poza.objetoEscenarioScript.SetUsableWithObject(null);
        poza.objetoEscenarioScript.doing = false;
        poza.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Entry point for clicking Umbra; all the status handling is in InteractuarSub.
    /// </summary>
    public void Interactuar() {
        StartCoroutine(InteractuarSub());
    }

    /// <summary>
    /// Advances one talk step per click: TERROR_1 to TERROR_2 to TERROR_3 to INVISIBLE_1, and
    /// VISIBLE_1 to VISIBLE_2 to VISIBLE_3. In VISIBLE_3 and FELIZ it cycles stock lines without
    /// changing the status. The new status is written before the dialogue, so the checks after the
    /// WaitWhile see it.
    /// </summary>
    IEnumerator InteractuarSub() {
        Globals.SetIdleAuto(umbra.transform);

        yield return new WaitForSeconds(0.5f);

        string dialog = "";
        string dialogAnim = "";

        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("TERROR_1")) {
            dialog = "text:/DUMBGUA4";
            dialogAnim = "UmbraAsustar";
            umbra.transform.position = posicionFinal.position;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("TERROR_2", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("TERROR_2")) {
            dialog = "text:/DUMBGUA7";
            dialogAnim = "UmbraAsustar";
            umbra.transform.position = posicionFinal.position;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("TERROR_3", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("TERROR_3")) {
            dialog = "text:/DUMBGUA8";
            dialogAnim = "UmbraHablarFrente";
            umbra.transform.position = posicionFinal.position;
            dialogo.soundEvent = "event:/FX/Personajes/Umbra/UmbraHablar";
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("INVISIBLE_1", true);
            SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraIrse");
            anim.Play("UmbraModoAsustarFinal");

            yield return new WaitForSeconds(1f);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.StartsWith("INVISIBLE")) {
            StartCoroutine(DescubrirSub());
            yield break;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("VISIBLE_1")) {
            dialog = "text:/DUMBGUA10";
            dialogAnim = "UmbraHablarFrente";
            umbra.transform.position = posicionFinal.position;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("VISIBLE_2", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("VISIBLE_2")) {
            dialog = "text:/DUMBGUA11";
            dialogAnim = "UmbraHablarFrente";
            umbra.transform.position = posicionFinal.position;
            // Also enables the item use now, the same option Reset gives VISIBLE_3.
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("VISIBLE_3", true);
            umbra.objetoEscenarioScript.SetUsableWithObject("Escaramurjo+SilbatoConclave");
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("VISIBLE_3")) {
            // Example: with contDial12 at 2 this shows DUMBGUA12C and wraps the counter back to 0.
            dialog = dialogo12[contDial12];
            contDial12 = (contDial12 + 1) % dialogo12.Length;
            dialogAnim = "UmbraHablarFrente";
            umbra.transform.position = posicionFinal.position;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("FELIZ")) {
            dialog = dialogo13[contDial13];
            contDial13 = (contDial13 + 1) % dialogo13.Length;
            dialogAnim = "UmbraHablarFrente";
            umbra.transform.position = posicionFinal.position;
        }

        // When no branch matched, as in INICIO, the pool states or AUSENTE, both strings are still
        // empty and the dialogue runs with an empty id.
        Settings.characters["UmbraGuarida"].textId = dialog;
        anim.Play(dialogAnim);
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Completes the TERROR_3 step: the invisible clip plays, then Umbra switches to the astral
        // setup at the first hidden spot, as Reset does for INVISIBLE_1.
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraInvisible");
            anim.Play("UmbraInvisible");

            yield return new WaitForSeconds(1.2f);

            umbra.SetInteractiveAndVisibleOnScenery(false);

            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
            umbra.transform.position = posicionInvisible1.position;
        }

        // The TERROR states keep the scared loop; every other status goes back to the front
        // waiting clip.
        if (!Settings.sceneryObjects["UmbraGuarida"].Status.StartsWith("TERROR")) {
            anim.Play("UmbraEsperaFrente");
        }

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        umbra.objetoEscenarioScript.doing = false;
        umbra.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Entry point for revealing Umbra while it is invisible; RevelarSub drives the rest.
    /// </summary>
    public void Revelar() {
        StartCoroutine(RevelarSub());
    }

    /// <summary>
    /// Reveal path for the INVISIBLE states. It shows Umbra at once with an open essence, waits for
    /// meditation to close, walks the caminante over and plays the hint line for the current spot.
    /// It then hides Umbra again at the next spot, or, from INVISIBLE_3, leaves it visible at the
    /// final spot as VISIBLE_1.
    /// </summary>
    IEnumerator RevelarSub() {
        Globals.punteroScript.SetPuntero("Puntero-espera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto");
        umbra.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        umbra.SetInteractiveAndVisibleOnScenery(true);

        int amount;

        umbra.objetoMeditacionScript.SetTipoEsencia("abierta");

        // The essence amount is held at 0 while the essence is open, and each INVISIBLE branch
        // below writes it back. If it was 4, it reads 0 during the reveal and 4 again afterwards.
        amount = Settings.essenceObjects["Umbra"].amount;
        Settings.essenceObjects["Umbra"].amount = 0;

        yield return new WaitWhile(() => umbra.objetoMeditacion.activeSelf);

        // Meditation is ended only after its panel has closed. The coroutine then waits for the
        // lock to drop before taking it again for the walk.
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().EndMeditation();

        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock);

        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Auto-navigation walks the caminante to Umbra's navigation point; the autoNavigation flag
        // turning false marks the arrival.
        NavegacionScript.objectPos = umbra.objetoEscenarioScript.navigationPoint.transform.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;

        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        Globals.SetIdleAuto(umbra.transform);

        // The destination is chosen now, before the status changes. INVISIBLE_1 goes to spot 2,
        // INVISIBLE_2 to spot 3 and INVISIBLE_3 to the final spot; any other status falls back to
        // the final spot.
        Vector3 newPos = posicionFinal.position;

        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            // Mirrors the sprite horizontally only for the first hint. The scale is set back to 1
            // after the dialogue in every case.
            umbra.objetoEscenario.GetComponent<tk2dSprite>().scale = new Vector3(-1, 1, 1);
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9A";
            newPos = posicionInvisible2.position;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_2")) {
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9B";
            newPos = posicionInvisible3.position;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_3")) {
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9C";
            newPos = posicionFinal.position;
        }

        anim.Play("UmbraEsperaLado");

        yield return new WaitForSeconds(0.5f);

        anim.Play("UmbraHablarLado");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        umbra.objetoEscenario.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);

        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraInvisible");
        anim.Play("UmbraInvisible");

        yield return new WaitForSeconds(1.2f);

        // Nothing between here and the branch above changes the status, so both pick the same
        // case. The status is advanced only after the invisible clip has played.
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
            Settings.essenceObjects["Umbra"].amount = amount;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("INVISIBLE_2", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_2")) {
            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.GetComponent<SoundEventEmitter>().enabled = true;
            umbraAstral.enabled = true;
            umbra.objetoEscenarioScript.objetoAstral = true;
            umbra.objetoMeditacionScript.SetTipoEsencia("custom");
            Settings.essenceObjects["Umbra"].amount = amount;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("INVISIBLE_3", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_3")) {
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
            Settings.essenceObjects["Umbra"].amount = amount;
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("VISIBLE_1", true);
        }

        // Moved after the invisible clip, once the new status has been written.
        umbra.transform.position = newPos;
        anim.Play("UmbraEsperaFrente");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// The same hint scene as RevelarSub, but started from InteractuarSub and without the reveal,
    /// the essence amount or the walk; it takes the lock itself. At INVISIBLE_3 it also ends the
    /// caminante's astral plane and waits for CaminanteObjetosScript.ready before moving Umbra and
    /// unlocking.
    /// </summary>
    IEnumerator DescubrirSub() {
        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;
        Globals.SetIdleAuto(umbra.transform);

        Vector3 newPos = posicionFinal.position;

        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            umbra.objetoEscenario.GetComponent<tk2dSprite>().scale = new Vector3(-1, 1, 1);
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9A";
            newPos = posicionInvisible2.position;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_2")) {
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9B";
            newPos = posicionInvisible3.position;
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_3")) {
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA9C";
            newPos = posicionFinal.position;
        }

        anim.Play("UmbraEsperaLado");

        yield return new WaitForSeconds(0.5f);

        anim.Play("UmbraHablarLado");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        umbra.objetoEscenario.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);

        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraInvisible");
        anim.Play("UmbraInvisible");

        yield return new WaitForSeconds(1.2f);

        // INVISIBLE_1 and INVISIBLE_2 only advance the status here; Umbra's astral setup stays as
        // it was.
        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_1")) {
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("INVISIBLE_2", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_2")) {
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("INVISIBLE_3", true);
        } else if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("INVISIBLE_3")) {
            umbra.GetComponent<SoundEventEmitter>().enabled = false;
            umbraAstral.enabled = false;
            umbra.objetoEscenarioScript.objetoAstral = false;
            if (Settings.essenceObjects["Umbra"].synchronized) {
                umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");
            } else {
                umbra.objetoMeditacionScript.SetTipoEsencia("cerrada");
            }
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("VISIBLE_1", true);
            // Starts leaving the astral plane and waits until that routine reports ready before
            // the cleanup runs.
            StartCoroutine(Globals.caminanteScript.caminanteObjetos.AbandonarPlanoAstral(false));
            yield return new WaitUntil(() => CaminanteObjetosScript.ready);
        }

        umbra.transform.position = newPos;
        anim.Play("UmbraEsperaFrente");
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        umbra.objetoEscenarioScript.doing = false;
        umbra.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Picks the scene from the item being used with Umbra. Any other value starts nothing and
    /// leaves the object's doing/ready flags untouched.
    /// </summary>
    public void UsarObjeto() {
        if ("Escaramurjo".Equals(ObjetosScript.usingObjectWith)) {
            StartCoroutine(UsarEscaramurjoSub());
        } else if ("SilbatoConclave".Equals(ObjetosScript.usingObjectWith)) {
            StartCoroutine(UsarSilbato());
        }
    }

    /// <summary>
    /// Gift scene: the caminante walks beside Umbra and hands over the Escaramurjo, then receives
    /// the map, and Umbra's essence becomes synchronized. The status changes to FELIZ only at the
    /// very end.
    /// </summary>
    IEnumerator UsarEscaramurjoSub() {
        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;
        Globals.SetIdleAuto(umbra.transform);

        yield return new WaitForSeconds(0.5f);

        // Stops at an offset from the final spot: with posicionFinal at (2, 1, 0), the target is
        // (1.4, 0.5, 0).
        NavegacionScript.objectPos = posicionFinal.position + new Vector3(-0.6f, -0.5f, 0f);
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;

        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        Globals.SetIdleRight();
        anim.Play("UmbraEsperaLado");
        Globals.caminanteAnimator.Play("Giving");

        yield return new WaitForSeconds(0.8f);

        // The Giving clip is paused while the item is shown in the held position, and resumed only
        // after the item is put back.
        Globals.caminanteAnimator.Pause();
        Globals.caminanteScript.caminanteObjetos.escaramurjo.transform.localPosition = new Vector3(0.18f, 0.34f, 0);
        Globals.caminanteScript.caminanteObjetos.escaramurjo.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);
        Globals.caminanteScript.caminanteObjetos.escaramurjo.SetActive(true);

        yield return new WaitForSeconds(0.6f);

        SoundManager.PlayOneShot("event:/FX/Personajes/Escaramurjo/EscaramurjoHabla");
        Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA13_1";
        anim.Play("UmbraHablarLado");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        anim.Play("UmbraEsperaLado");
        Globals.caminanteScript.caminanteObjetos.escaramurjo.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        // Puts the shared escaramurjo sprite back to local (0.16, 0.34) with a mirrored scale,
        // undoing the held pose set above.
        Globals.caminanteScript.caminanteObjetos.escaramurjo.SetActive(false);
        Globals.caminanteScript.caminanteObjetos.escaramurjo.transform.localPosition = new Vector3(0.16f, 0.34f, 0);
        Globals.caminanteScript.caminanteObjetos.escaramurjo.GetComponent<tk2dSprite>().scale = new Vector3(-1, 1, 1);
        Globals.caminanteAnimator.Resume();

        yield return new WaitForSeconds(0.5f);

        // The item leaves the inventory only after it has been shown and faded out.
        Settings.inventoryObjects.Remove("Escaramurjo");
        Globals.SetIdleAuto(umbra.transform);
        SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraSilbido");

        yield return new WaitForSeconds(3);

        Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA13_2";
        anim.Play("UmbraHablarLado");
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        anim.Play("UmbraEsperaLado");
        Globals.caminanteAnimator.Play("HandsUp");

        yield return new WaitForSeconds(1.5f);

        // Lends the map to the caminante's item-up routine: it is parented to the caminante and
        // swapped in as objetoInventario, while the previous object is kept in aux. Once the map
        // deactivates, both are restored and the map goes back under this transform; without the
        // restore, the caminante's own objetoInventario would stay replaced.
        mapa.transform.SetParent(Globals.caminante.transform);
        GameObject aux = Globals.caminanteScript.objetoInventario;
        Globals.caminanteScript.objetoInventario = mapa;
        Globals.caminanteScript.GetInventoryObjectUp(null, "MapaSubterraneo", new Vector2(0, -0.03f));

        yield return new WaitWhile(() => mapa.activeSelf);

        Globals.caminanteScript.objetoInventario = aux;
        mapa.transform.SetParent(transform);
        // Added to the inventory only after the map display has finished.
        Settings.inventoryObjects.Add("MapaSubterraneo");

        yield return new WaitForSeconds(1f);

        Globals.caminanteAnimator.Play("HandsDown");

        yield return new WaitForSeconds(1f);

        Globals.SetIdleAuto(umbra.transform);
        anim.Play("UmbraEsperaFrente");
        // From here on only the whistle is accepted, matching what Reset builds for FELIZ.
        umbra.objetoEscenarioScript.SetUsableWithObject("SilbatoConclave");

        // Sets the Settings flags that Reset reads, so a reload shows the synchronized essence.
        Settings.sceneryObjects["UmbraGuarida"].listened = true;
        Settings.essenceObjects["Umbra"].synchronized = true;
        umbra.objetoMeditacionScript.SetTipoEsencia("sincronizada");

        AchievementsManager.AddProgress("LOGRO_CONFIANZA", "Umbra");

        umbra.objetoEscenarioScript.aura.SetActive(true);
        umbra.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        umbra.objetoEscenarioScript.efectos.SetActive(true);
        umbra.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
        // The heartbeat runs through the 2-second effect and the 0.6-second aura fade, and it is
        // stopped before the aura is deactivated.
        SoundManager.StartEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);

        yield return new WaitForSeconds(2f);

        umbra.objetoEscenarioScript.efectos.SetActive(false);
        umbra.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
        umbra.objetoEscenarioScript.aura.SetActive(false);
        // The status changes last; until this point Reset would still rebuild VISIBLE_3.
        Settings.sceneryObjects["UmbraGuarida"].SetStatus("FELIZ", true);

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        umbra.objetoEscenarioScript.doing = false;
        umbra.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Whistle scene: the whistle is shown on the caminante for five seconds and then parented to
    /// Umbra's transform. In FELIZ, Umbra says goodbye, leaves and becomes AUSENTE; in any other
    /// status it only replies with DUMBGUA13D and nothing changes.
    /// </summary>
    IEnumerator UsarSilbato() {
        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;
        Globals.SetIdleAuto(umbra.transform);

        yield return new WaitForSeconds(0.5f);

        Globals.caminanteAnimator.Play("Whistling");
        silbato.transform.SetParent(Globals.caminante.transform);
        silbato.transform.localPosition = new Vector2(0.01f, 0.32f);
        silbato.SetActive(true);

        SoundManager.PlayOneShot("event:/FX/Objetos/SilbatoConclave");

        yield return new WaitForSeconds(5);

        silbato.SetActive(false);
        silbato.transform.SetParent(umbra.transform);
        Globals.SetIdleAuto(umbra.transform);

        if (Settings.sceneryObjects["UmbraGuarida"].Status.Equals("FELIZ")) {
            // AUSENTE is written before the goodbye. The end state matches what Reset and OnEnable
            // build: hidden, non-interactive and with no usable item.
            Settings.sceneryObjects["UmbraGuarida"].SetStatus("AUSENTE", true);
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA13C";
            anim.Play("UmbraHablarFrente");
            dialogo.Execute();

            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

            anim.Play("UmbraEsperaFrente");

            yield return new WaitForSeconds(0.5f);

            SoundManager.PlayOneShot("event:/FX/Personajes/Umbra/UmbraIrse");
            anim.Play("UmbraIrse");

            yield return new WaitForSeconds(1.5f);

            umbra.SetInteractiveAndVisibleOnScenery(false);
            umbra.objetoEscenarioScript.SetUsableWithObject(null);
        } else {
            Settings.characters["UmbraGuarida"].textId = "text:/DUMBGUA13D";
            anim.Play("UmbraHablarFrente");
            dialogo.Execute();

            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

            anim.Play("UmbraEsperaFrente");
        }

        // Release shared with the other scenes: navigation and the lock come back, and the
        // object's doing/ready flags are reset.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        umbra.objetoEscenarioScript.doing = false;
        umbra.objetoEscenarioScript.ready = true;
    }
}
