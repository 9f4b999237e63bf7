/*
 * Drives a bodyguard who hops between three spots on a timer, warns and finally kills the walker,
 * and escorts the walker out when game time runs out. Update advances a timer only while the
 * player can act. When the timer passes duration, it starts the Teleport coroutine towards the
 * next Posicion, and Teleport clears the teleporting flag and the timer when it ends. Update,
 * Expulsar, TeleportTenaz and ExpulsarSub share the teleporting flag, so Update schedules no new
 * move while one runs, and an expulsion can wait for a move to finish. Advertir reads and advances
 * a status kept in Settings.sceneryObjects, so RegisterStatus must have created that entry first.
 */
using System.Collections;
using UnityEngine;
using static SoundManager;

public class GuardaespaldasCarromatoScript : MonoBehaviour, IObjetoDinamico
{
    /// <summary>
    /// Order matters here, because Update cycles ENTRADA to TENAZ to MERCADILLO and back to
    /// ENTRADA.
    /// </summary>
    public enum Posicion { ENTRADA, TENAZ, MERCADILLO };

    public Transform posicionTenaz;
    public Transform posicionMercadillo;
    public Transform posicionBrasero;
    public BraseroEmporioScript brasero;
    /// <summary>
    /// Seconds of unlocked play the guard waits at a spot before Update moves him on; t is compared
    /// against it.
    /// </summary>
    public float duration;

    [HideInInspector]
    public Posicion posicion;
    [HideInInspector]
    public ObjetoEscenarioScript objetoAdvertencia;

    //Privada
    private readonly string[] dialogo1 = { "text:/DGUACARR1A", "text:/DGUACARR1B", "text:/DGUACARR1C" };
    /// <summary>
    /// Index of the next line in dialogo1; it wraps, so repeated talks go 0, 1, 2, 0.
    /// </summary>
    private int contDial;
    private ObjetoScript guardaespaldas;
    /// <summary>
    /// Starting position captured in Awake and used as the ENTRADA destination.
    /// </summary>
    private Vector3 posicionCarromato;
    private tk2dSpriteAnimator anim;
    /// <summary>
    /// True from the moment a move is started until Teleport finishes; ExpulsarSub waits on it.
    /// </summary>
    private bool teleporting;
    /// <summary>
    /// Seconds since the last finished teleport, counted only while navigation is on and
    /// interaction is unlocked.
    /// </summary>
    private float t;

    /// <summary>
    /// Adds the persistent entry with INICIO only when it is absent, so a saved status survives; it
    /// also caches the ObjetoScript that Awake and the dialogue code use.
    /// </summary>
    public void RegisterStatus()
    {
        guardaespaldas = GetComponent<ObjetoScript>();
        if (!Settings.sceneryObjects.ContainsKey("GuardaespaldasCarromato"))
        {
            Settings.sceneryObjects.Add("GuardaespaldasCarromato", new ObjetoEstado("INICIO", false));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        guardaespaldas.RegisterStatus();
    }

    void Awake()
    {
        posicionCarromato = transform.position;
        // guardaespaldas must already be assigned by RegisterStatus, since this line reads its
        // objetoEscenario.
        anim = guardaespaldas.objetoEscenario.GetComponent<tk2dSpriteAnimator>();

        teleporting = false;
        t = 0f;
    }

    void Update()
    {
        // Both the timer and the end-of-day check pause during dialogue and cutscenes.
        if (!InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation)
        {
            t += Time.deltaTime;

            // From 30 seconds before finJuego, unless the walker is in the astral plane or
            // invisible, the guard expels the walker; teleporting stops a second trigger.
            if (!teleporting && !CaminanteObjetosScript.planoAstral && !CaminanteObjetosScript.invisible && Settings.seconds >= TimeScript.HourToGameSeconds(TimeScript.finJuego) - 30f)
            {
                teleporting = true;

                if (Globals.caminante.transform.position.y > transform.position.y - 0.24f || Vector2.Distance(Globals.caminante.transform.position, transform.position) > 1f)
                {
                    // Tries a spot above the walker first, then to the left, and otherwise uses
                    // the right side without checking it.
                    if (Globals.navegacionEscenarioActivo.IsPositionAllowed(Globals.caminante.transform.position + 0.28f * Vector3.up, false, false))
                    {
                        StartCoroutine(Teleport(Globals.caminante.transform.position + 0.5f * Vector3.up));
                    }
                    else if (Globals.navegacionEscenarioActivo.IsPositionAllowed(Globals.caminante.transform.position + 0.5f * Vector3.left, false, false))
                    {
                        StartCoroutine(Teleport(Globals.caminante.transform.position + 0.22f * Vector3.up + 0.5f * Vector3.left));
                    }
                    else
                    {
                        StartCoroutine(Teleport(Globals.caminante.transform.position + 0.22f * Vector3.up + 0.5f * Vector3.right));
                    }
                    // Passing true makes ExpulsarSub wait until the teleport clears teleporting.
                    StartCoroutine(ExpulsarSub(true));
                }
                else
                {
                    StartCoroutine(ExpulsarSub(false));
                }

                // Skips the timed cycle for this frame.
                return;
            }

            // Example: with duration 20, the guard stays 20 unlocked seconds at a spot after his
            // teleport ends, because only Teleport resets t.
            if (!teleporting && t > duration)
            {
                teleporting = true;

                // The state changes before the coroutine runs, so posicion already names the
                // destination during the vanish animation.
                if (posicion.Equals(Posicion.ENTRADA))
                {
                    posicion = Posicion.TENAZ;
                    StartCoroutine(Teleport(posicionTenaz.position));
                }
                else if (posicion.Equals(Posicion.TENAZ))
                {
                    posicion = Posicion.MERCADILLO;
                    StartCoroutine(Teleport(posicionMercadillo.position));
                }
                else
                {
                    posicion = Posicion.ENTRADA;
                    StartCoroutine(Teleport(posicionCarromato));
                }
            }
        }
    }

    /// <summary>
    /// Sends the guard straight to the TENAZ spot regardless of the timer; the timer restarts when
    /// the move ends.
    /// </summary>
    public void TeleportTenaz()
    {
        teleporting = true;
        posicion = Posicion.TENAZ;
        StartCoroutine(Teleport(posicionTenaz.position));
    }

    /// <summary>
    /// Vanishes for 1.2 seconds, moves, reappears for 1.2 seconds, then clears teleporting and
    /// restarts the timer; callers set teleporting before starting it.
    /// </summary>
    IEnumerator Teleport(Vector3 pos)
    {
        //DESAPARECE.
        PlayOneShot3D("event:/FX/Personajes/Guardaespaldas/GuardaespaldasDesaparece_3D", transform.position, GetComponent<SoundEvent3D>().soundOffsetY, true);
        anim.Play("GuardaspaldasDesaparece");
        yield return new WaitForSeconds(1.2f);

        transform.position = pos;
        // Depth is recomputed after the move so sprite ordering matches the new position.
        guardaespaldas.objetoEscenarioScript.SetProfundidad();

        //APARECE.
        PlayOneShot3D("event:/FX/Personajes/Guardaespaldas/GuardaespaldasAparece_3D", transform.position, GetComponent<SoundEvent3D>().soundOffsetY, true);
        anim.Play("GuardaspaldasAparece");
        yield return new WaitForSeconds(1.2f);

        anim.Play("GuardaspaldasQuieto");
        teleporting = false;
        t = 0f;
    }

    /// <summary>
    /// Cycles through dialogo1 on successive talks, then runs the shared dialogue coroutine.
    /// </summary>
    public void Talk()
    {
        Settings.characters["GuardaespaldasCarromato"].textId = dialogo1[contDial];
        contDial = (contDial + 1) % dialogo1.Length;

        StartCoroutine(TalkSub());
    }

    public void TalkTenazLiberado()
    {
        Settings.characters["GuardaespaldasCarromato"].textId = "text:/DGUACARR6";

        StartCoroutine(TalkSub());
    }

    /// <summary>
    /// Plays the talk animation while the dialogue panel is open, then hands control back to the
    /// player and marks the guard's own scenery object as finished.
    /// </summary>
    IEnumerator TalkSub()
    {
        Globals.SetIdleAuto(guardaespaldas.objetoEscenario.transform);
        anim.Play("GuardaspaldasHabla");
        guardaespaldas.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        anim.Play("GuardaspaldasQuieto");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        guardaespaldas.objetoEscenarioScript.doing = false;
        guardaespaldas.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// Warnings escalate through the persistent status. INICIO gives the first warning and moves to
    /// ADVERTENCIA1, and ADVERTENCIA1 gives the second and moves to ADVERTENCIA2. ADVERTENCIA2 runs
    /// the death sequence without changing the status, and any other status starts no coroutine.
    /// </summary>
    public void Advertir(string action)
    {
        if (Settings.sceneryObjects["GuardaespaldasCarromato"].Status.Equals("INICIO"))
        {
            Settings.sceneryObjects["GuardaespaldasCarromato"].SetStatus("ADVERTENCIA1", true, true);
            Settings.characters["GuardaespaldasCarromato"].textId = "text:/DGUACARR2A";
            StartCoroutine(AdvertirSub(action));
        }
        else if (Settings.sceneryObjects["GuardaespaldasCarromato"].Status.Equals("ADVERTENCIA1"))
        {
            Settings.sceneryObjects["GuardaespaldasCarromato"].SetStatus("ADVERTENCIA2", true, true);
            Settings.characters["GuardaespaldasCarromato"].textId = "text:/DGUACARR2B";
            StartCoroutine(AdvertirSub(action));
        }
        else if (Settings.sceneryObjects["GuardaespaldasCarromato"].Status.Equals("ADVERTENCIA2"))
        {
            Settings.characters["GuardaespaldasCarromato"].textId = "text:/DGUACARR2C";
            StartCoroutine(MatarSub(action));
        }
    }

    /// <summary>
    /// action picks the walker's gesture: telekinesis plays its sound and animation for 0.5
    /// seconds, and giving plays the giving animation. Any other value goes straight to the
    /// dialogue.
    /// </summary>
    IEnumerator AdvertirSub(string action)
    {
        if ("telekinesis".Equals(action))
        {
            StartEvent(Globals.caminanteScript.telekinesis, SoundEvent.MODE.IMMEDIATE);
            Globals.FlipWanderer(true);
            Globals.caminanteAnimator.Play("Telekinesis/RightR");
            yield return new WaitForSeconds(0.5f);
            StopEvent(Globals.caminanteScript.telekinesis, SoundEvent.MODE.FADE);
        }
        else if ("giving".Equals(action))
        {
            Globals.caminanteAnimator.Play("Giving");
            yield return new WaitForSeconds(0.5f);
        }

        Globals.SetIdleAuto(guardaespaldas.objetoEscenario.transform);
        anim.Play("GuardaspaldasHabla");
        guardaespaldas.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        anim.Play("GuardaspaldasQuieto");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        // Releases the object that triggered the warning rather than the guard's own.
        objetoAdvertencia.doing = false;
        objetoAdvertencia.ready = true;
    }

    /// <summary>
    /// Uses the same gesture and dialogue as AdvertirSub, then plays the guard's snap, the walker's
    /// death, a fade to black, a save and the death menu.
    /// </summary>
    IEnumerator MatarSub(string action)
    {
        if ("telekinesis".Equals(action))
        {
            StartEvent(Globals.caminanteScript.telekinesis, SoundEvent.MODE.IMMEDIATE);
            Globals.FlipWanderer(true);
            Globals.caminanteAnimator.Play("Telekinesis/RightR");
            yield return new WaitForSeconds(0.5f);
            StopEvent(Globals.caminanteScript.telekinesis, SoundEvent.MODE.FADE);
        }
        else if ("giving".Equals(action))
        {
            Globals.caminanteAnimator.Play("Giving");
            yield return new WaitForSeconds(0.5f);
        }

        Globals.SetIdleAuto(guardaespaldas.objetoEscenario.transform);
        anim.Play("GuardaspaldasHabla");
        guardaespaldas.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        anim.Play("GuardaspaldasQuieto");

        yield return new WaitForSeconds(0.5f);
        anim.Play("GuardaspaldasChasquido");
        PlayOneShot("event:/FX/Personajes/Guardaespaldas/GuardaespaldasChasquido", true);
        yield return new WaitForSeconds(1.5f);
        anim.Play("GuardaspaldasQuieto");

        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        PlayOneShot("event:/FX/Personajes/Caminante/Grito", true);
        Globals.caminanteAnimator.Play("Death/Corruption");
        PlayOneShot("event:/FX/Personajes/Caminante/MuerteCorrupcion", true);

        yield return new WaitForSeconds(1f);
        // Records this death towards the deaths achievement before the screen goes black.
        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteGuardaespaldas");
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        Globals.SetIdle();
        // Turns autosave off, then makes a save with a screenshot while the black filter covers
        // the screen.
        Settings.autosave = false;
        Globals.iconoGuardado.SetActive(true);
        Globals.iconoGuardado.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        Globals.caminanteScript.TakeGameshot(Settings.GetCurrentProfile().name);
        Settings.SaveGame(true);
        StartCoroutine(Globals.caminanteScript.HideSavingIcon());
        Globals.punteroScript.SetPuntero("Puntero");
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
        ModeMenu(true);
        Globals.menu.SetActive(true);
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3");
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.GetComponent<FadeOutScript>().SetInmediate();
        Globals.filtroNegro.SetActive(false);
        // Waits until the player has control again after the menu before releasing the triggering
        // object.
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock && !NavegacionScript.navigation);
        objetoAdvertencia.doing = false;
        objetoAdvertencia.ready = true;
    }

    /// <summary>
    /// Away from ENTRADA the guard first teleports back to the wagon and the expulsion waits for
    /// him; at ENTRADA he only speaks.
    /// </summary>
    public void Expulsar()
    {
        if (!posicion.Equals(Posicion.ENTRADA))
        {
            teleporting = true;

            posicion = Posicion.ENTRADA;
            StartCoroutine(Teleport(posicionCarromato));
            StartCoroutine(ExpulsarSub(true));
        }
        else
        {
            StartCoroutine(ExpulsarSub(false));
        }
    }

    /// <summary>
    /// Takes control from the player, zooms out and, when teleport is true, waits for the guard to
    /// arrive. It then plays the expulsion dialogue, walks the walker to the brazier and starts its
    /// teleport. abortAction stays set for the whole sequence.
    /// </summary>
    IEnumerator ExpulsarSub(bool teleport)
    {
        Globals.abortAction = true;
        // The rest runs at the end of the frame in which abortAction is raised.
        yield return new WaitForEndOfFrame();

        //Detenemos la navegación del caminante.
        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        //El caminante mira de frente.
        Globals.SetIdle();

        //Ocultamos la interfaz de identificación.
        Globals.interfazIdentificacion.SetActive(false);

        //Modo Espera.
        Globals.punteroScript.SetPuntero("Puntero-espera");

        //Ocultamos la barra de acciones.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            // The 0.6 seconds give the bar time to hide before the zoom.
            yield return new WaitForSeconds(0.6f);
        }

        //ZoomOut del caminante.
        Globals.zoomScript.Zoom(1f, 0.4f);
        // Continues only after the zoom has finished.
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        //Esperamos al teletransporte del guardaespaldas.
        if (teleport)
        {
            yield return new WaitWhile(() => teleporting);
        }
        else
        {
            // No move was started on this path, so the flag that Update set is cleared here and
            // the timed cycle can go on.
            teleporting = false;
        }

        yield return new WaitForSeconds(0.5f);
        Globals.SetIdleAuto(guardaespaldas.objetoEscenario.transform);
        yield return new WaitForSeconds(0.5f);
        Settings.characters["GuardaespaldasCarromato"].textId = "text:/DGUACARR5";
        anim.Play("GuardaspaldasHabla");
        guardaespaldas.GetComponent<PersonajeScript>().Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        anim.Play("GuardaspaldasQuieto");

        //Llevamos al caminante al brasero del emporio.
        NavegacionScript.maxDistance = 0f;
        // With accuracy and gotoObject set, the walker is driven to the exact brazier position;
        // the coroutine waits until autoNavigation turns false.
        NavegacionScript.accuracy = true;
        NavegacionScript.objectPos = posicionBrasero.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);

        //Activamos el teletransporte del brasero.
        brasero.Teleport();
        Globals.abortAction = false;
    }
}
