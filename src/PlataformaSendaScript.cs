/*
 * Runs a teleport platform. Update turns the platform on or off from the time periods and the
 * `Settings.mementoMori` flag, and it adds or removes the "usar" action to match. `Usar` does one
 * of two things. On the shared "Plataformas" key's first use it enables the four teleport entries
 * and plays an introductory dialogue. Otherwise it opens the transport interface with this
 * platform registered as the caller. The interface drives `Init`, `Disable` and `Teletransportar`.
 * `Teletransportar` closes the interface, plays the optional start effect and hands the wanderer
 * to `TeleportTo`. The busy state lives in `objetoEscenario.doing` and `objetoEscenario.ready`,
 * which each long sequence resets when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class PlataformaSendaScript : SoundEvent3D, IObjetoDinamico {

    [Header("Script config")]
    public ObjetoEscenarioScript objetoEscenario;
    /// <summary>
    /// Key of this platform's own entry in `Settings.sceneryObjects`.
    /// </summary>
    public string objectName;
    public GameObject luz;
    public tk2dSprite icono;
    public tk2dSprite logotipos;
    /// <summary>
    /// Every destination sprite is set to white by `Init` and to black by `Disable`.
    /// </summary>
    public tk2dSprite[] destinos;
    public tk2dSprite[] caminos;
    /// <summary>
    /// `Init` pairs `botones` and `callbacks` by index, so `callbacks` needs at least as many
    /// entries as `botones`.
    /// </summary>
    public BotonTransporte[] botones;
    public UnityEvent[] callbacks;
    /// <summary>
    /// The index passed to `Teletransportar` selects an entry here, and that entry's child
    /// `TransicionTeletransporte` components become the teleport route.
    /// </summary>
    public GameObject[] transiciones;
    /// <summary>
    /// Period names given to `TimeScript.GetAlpha`; the platform counts as visible if any one of
    /// them returns exactly 1.
    /// </summary>
    public string[] periodos;
    public string animationOn;
    public string animationOff;
    public string animacionCaminanteOn;
    public string animacionCaminanteOff;
    public tk2dSpriteAnimator teletransporteInicio;
    public Color teletransporteInicioColor;
    public string sonidoEnergiaOn;
    public string sonidoEnergiaOff;
    /// <summary>
    /// Objects switched off at the start of each teleport sequence.
    /// </summary>
    public GameObject[] capasOff;

    [HideInInspector]
    public string tipoSenda;
    /// <summary>
    /// Last state applied by Update, so animations, sounds and the light change only on a
    /// transition, not every frame.
    /// </summary>
    bool active = false;
    InterfazTransportesScript interfazTransportes;

    public void RegisterStatus() {
        // Creates the shared "Plataformas" entry and this platform's entry with an empty status
        // and a true flag, but only if they are missing, so repeated calls add nothing.
        if (!Settings.sceneryObjects.ContainsKey("Plataformas")) Settings.sceneryObjects.Add("Plataformas", new ObjetoEstado("", true));
        if (!Settings.sceneryObjects.ContainsKey(objectName)) Settings.sceneryObjects.Add(objectName, new ObjetoEstado("", true));
    }

    public void Reset() {
        RegisterStatus();
        // Re-enables the platform only while `mementoMori` is set; otherwise the registered status
        // is left as is.
        if (Settings.mementoMori) Settings.sceneryObjects[objectName].SetStatus("HABILITADO", true, false);
    }
	
	void Start () {
        // `Usar` and `TeletransportarSub` both use this cached component, so they need `Start` to
        // have run first.
        interfazTransportes = Globals.interfazTransportes.GetComponent<InterfazTransportesScript>();
	}

    // Update is called once per frame
    void Update() {
        // While a scene transition is running or the object is busy, the state is frozen so the
        // action list isn't changed mid-action.
        if (Globals.transicionEscenario || objetoEscenario.doing) return;
        bool visible = false;
        foreach (string periodo in periodos) {
            if (TimeScript.GetAlpha(periodo) == 1) {
                visible = true;
                break;
            }
        }
        // Periods "A" and "B" with alphas 0.4 and 1 give visible = true; with `mementoMori` set
        // and `active` false, the platform switches on once.
        if (visible && Settings.mementoMori) {
            if (!active) {
                active = true;
                objetoEscenario.AddAction("usar");
                objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play(animationOn);
                SoundManager.PlayOneShot3D("event:/FX/Entorno/BalizaOn_3D", transform.position, soundOffsetY, true);
                if (luz != null) luz.SetActive(true);
            }
        } else if (active) {
            active = false;
            objetoEscenario.RemoveAction("usar");
            objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play(animationOff);
            SoundManager.PlayOneShot3D("event:/FX/Entorno/BalizaOff_3D", transform.position, soundOffsetY, true);
            if (luz != null) luz.SetActive(false);
        }
    }

    public void Usar() {
        // The first use is gated by the shared status. Setting it to ABIERTAS means that any other
        // platform using the same key takes the interface branch afterwards. The four teleport
        // keys are looked up directly, with no `ContainsKey` check.
        if ("ABIERTAS_INICIO".Equals(Settings.sceneryObjects["Plataformas"].Status)) {
            Settings.sceneryObjects["TeletransportePrincipes"].SetStatus("HABILITADO", true, false);
            Settings.sceneryObjects["TeletransportePublico"].SetStatus("HABILITADO", true, false);
            Settings.sceneryObjects["TeletransporteReina"].SetStatus("HABILITADO", true, false);
            Settings.sceneryObjects["TeletransporteRey"].SetStatus("HABILITADO", true, false);
            Settings.sceneryObjects["Plataformas"].SetStatus("ABIERTAS", true, true);
            StartCoroutine(DialogoInicial());
        } else if(Settings.mementoMori) {
            Globals.interfazTransportes.SetActive(true);
            // The static field is set before `AbrirInterfaz`, so the interface can call back into
            // this platform.
            InterfazTransportesScript.plataforma = this;
            interfazTransportes.AbrirInterfaz();
        }
    }

    public void Init() {
        // Marks the platform as available: the icon becomes opaque blue (0x19, 0xB2, 0xE5), and
        // each destination and path becomes white.
        icono.color = new Color32(0x19, 0xb2, 0xe5, 0xFF);
        foreach (tk2dSprite destino in destinos) destino.color = new Color(1, 1, 1, 1);
        foreach (tk2dSprite camino in caminos) camino.color = new Color(1, 1, 1, 1);
        for(int i = 0; i < botones.Length; i++) {
            botones[i].active = true;
            // Each button gets the callback at the same index.
            botones[i].callback = callbacks[i];
        }
    }

    public void Disable() {
        icono.color = Color.black;
        foreach (tk2dSprite destino in destinos) destino.color = Color.black;
        // Paths stay visible at one third opacity, while the icon and destinations go fully black
        // and every button loses its callback.
        foreach (tk2dSprite camino in caminos) camino.color = new Color(1, 1, 1, .33f);
        foreach (BotonTransporte boton in botones) {
            boton.active = false;
            boton.callback = null;
        }
    }

    /// <summary>
    /// Introductory sequence. It shows the top bar with button 5 fading in and blinking, then shows
    /// the child-spirit character and runs its dialogue line. After the dialogue closes it removes
    /// both, and in demo builds it also shows an extra text screen. At the end it restores
    /// navigation and interaction and releases the object.
    /// </summary>
    IEnumerator DialogoInicial() {

        Globals.SetIdle();

        yield return new WaitForSeconds(.3f);

        BarraSuperiorScript barraSup = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
        // Button 5 is made fully transparent with its fade disabled. It then waits the bar's slide
        // duration plus 0.1 s, so the fade starts only after the bar is in place.
        barraSup.buttons[5].GetComponent<tk2dBaseSprite>().color = new Color(1, 1, 1, 0);
        barraSup.buttons[5].GetComponent<FadeInScript>().enabled = false;
        StartCoroutine(barraSup.Show());
        yield return new WaitForSeconds(barraSup.canvasObject.GetComponent<MovingScript>().duration + .1f);
        barraSup.buttons[5].GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(.6f);
        barraSup.buttons[5].GetComponent<FadeBetweenColors>().enabled = true;

        Globals.caminanteScript.sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(.5f);
        Globals.caminanteAnimator.Play("Look/Down/Front");
        yield return new WaitForSeconds(.5f);
        PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
        // The character's text id is set before `Execute`, so this exact line is spoken.
        Settings.characters["SonadorNino"].textId = "text:/DSONNANY7";
        personajeScript.Execute();

        // Waits until the dialogue interface has been closed.
        yield return new WaitWhile(() => {
            return Globals.interfazDialogos.activeSelf;
        });

        // The blink on button 5 is stopped and its colour forced to white, so it isn't left at a
        // partial alpha.
        barraSup.buttons[5].GetComponent<FadeBetweenColors>().enabled = false;
        barraSup.buttons[5].GetComponent<tk2dSprite>().color = Color.white;
        StartCoroutine(barraSup.Hide());

        Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1f);
        Globals.caminanteScript.sonadorNino.SetActive(false);

        // Demo builds only: shows the TDEMO texts with an empty callback and waits for that
        // interface to close.
        if(AppInit._buildDemo)
        {
            Globals.SetIdle();

            InterfazTextosScript _interfazTextosScript = Globals.interfazTextos.GetComponent<InterfazTextosScript>();
            _interfazTextosScript.textId = "TDEMO";
            _interfazTextosScript.objetoEscenarioScript = null;
            _interfazTextosScript.descriptions = Globals.GetTexts(_interfazTextosScript.textId, null, 0);
            _interfazTextosScript.callback = new UnityEvent();
            Globals.interfazTextos.SetActive(true);

            yield return new WaitWhile(() => {
                return Globals.interfazTextos.activeSelf;
            });
        }

        // Navigation, interaction and the object's ready state are all released together at the
        // very end.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        objetoEscenario.doing = false;
        objetoEscenario.ready = true;
    }

    public void Teletransportar(int index) {
        // An index outside `transiciones` throws before the coroutine starts.
        StartCoroutine(TeletransportarSub(transiciones[index].GetComponentsInChildren<TransicionTeletransporte>()));
    }

    IEnumerator TeletransportarSub(TransicionTeletransporte[] transiciones) {

        // Closes the interface, waits 1 s, sets the idle pose, then waits 0.5 s more before the
        // effects begin.
        interfazTransportes.CerrarInterfaz(false);
        yield return new WaitForSeconds(1);
        Globals.SetIdle();
        yield return new WaitForSeconds(.5f);

        foreach (GameObject go in capasOff) {
            go.SetActive(false);
        }
        // Optional start effect. It tints and plays the start animator, restarts its
        // `PersonajeMovimientoScript`, and waits until that component is disabled. It then plays
        // the off animation.
        if (teletransporteInicio != null) {
            teletransporteInicio.GetComponent<tk2dSprite>().color = teletransporteInicioColor;
            teletransporteInicio.Play("TeleTransporteOn");
            SoundManager.PlayOneShot(sonidoEnergiaOn, true);
            yield return new WaitForSeconds(.5f);
            PersonajeMovimientoScript mov = teletransporteInicio.GetComponent<PersonajeMovimientoScript>();
            mov.Reset();
            mov.enabled = true;
            yield return new WaitWhile(() => {
                return mov.enabled;
            });
            teletransporteInicio.Play("TeleTransporteOff");
            SoundManager.PlayOneShot(sonidoEnergiaOff, true);
            yield return new WaitForSeconds(.5f);
        }

        Globals.caminanteAnimator.Play(animacionCaminanteOn);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/TeleportOut", true);
        yield return new WaitForSeconds(1f);
        // The wanderer's sprite is moved to the "Filtros" layer at order 399 before the teleport
        // sound and zoom.
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingLayerName = "Filtros";
        Globals.caminanteSprite.GetComponent<tk2dBaseSprite>().SortingOrder = 399;
        SoundManager.StartEvent(Globals.caminanteScript.teletransporte, SoundManager.SoundEvent.MODE.IMMEDIATE);
        yield return new WaitForSeconds(.5f);
        Globals.zoomScript.Zoom(.7f, .4f);
        // `Zoom(.7f, .4f)` runs to completion before the hand-off.
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        // The object is released before `TeleportTo` takes over with `tipoSenda`, the collected
        // transitions and `animacionCaminanteOff`.
        objetoEscenario.doing = false;
        objetoEscenario.ready = true;
        Globals.caminanteScript.TeleportTo(tipoSenda, transiciones, animacionCaminanteOff);
    }

    public override string[] GetEventosSonido() {

        List<string> sounds = new List<string>();

        // The inherited events come first, then each energy sound if it is non-empty. For example,
        // two inherited events plus both sounds set gives 4 entries.
        foreach (string snd in events) sounds.Add(snd);
        if (!string.IsNullOrEmpty(sonidoEnergiaOn)) sounds.Add(sonidoEnergiaOn);
        if (!string.IsNullOrEmpty(sonidoEnergiaOff)) sounds.Add(sonidoEnergiaOff);

        return sounds.ToArray();
    }

}
