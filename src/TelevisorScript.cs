/*
 * Controls one of the numbered televisions: its noise or tuned ambient sound, a full-screen view
 * that fades in and out, and tuning with the universal remote. Update reads the stored status
 * every frame to pick the sound. It then runs a small state machine over fadeIn, fadeOut and
 * waitingInput that share the timer t; AbrirInterfaz starts it and CerrarInterfaz moves it to the
 * fade-out. UsarMandoSub tunes this television and its paired reflejo and saves both. Once all
 * eleven are tuned, it unlocks the puzzle; Reset rebuilds the look and usable object from the
 * saved status.
 */
using UnityEngine;
using System.Collections;

public class TelevisorScript : SoundEvent3D, IObjetoDinamico, IEventoSonido
{
    #region ATTRIBUTES
    public ObjetoScript televisor;
    public ObjetoScript reflejo;
    public InterfazPuzzleReflejos scriptPuzzle;
    /// <summary>
    /// Compared with "up" and "left". Any other value uses the right-facing animations and idle
    /// pose.
    /// </summary>
    public string direccionTelekinesis;

    public GameObject mandoUniversal;
    public GameObject interfaz;
    public tk2dSprite marcoTV;
    public tk2dSprite imagenTV;
    public SpriteRenderer fondo;
    /// <summary>
    /// Target alpha of the black backdrop when the view is fully shown.
    /// </summary>
    public float fondoAlpha;
    
    private BoxCollider2D fondoCollider;

    // Mostrar
    private bool fadeIn;
    // Ocultar
    private bool fadeOut;
    /// <summary>
    /// True between the end of the fade-in and a close request; only then are clicks and Escape
    /// read.
    /// </summary>
    private bool waitingInput;
    /// <summary>
    /// Seconds since the current fade started. Both AbrirInterfaz and CerrarInterfaz reset it to 0,
    /// so each fade lasts one second.
    /// </summary>
    private float t;

    /// <summary>
    /// Created once in Awake and started or stopped from Update, which keeps the two events from
    /// running together.
    /// </summary>
    private SoundManager.SoundEvent notTunedSoundEvent;
    private SoundManager.SoundEvent tunedSoundEvent;
    #endregion

    #region IOBJETODINAMICO
    /// <summary>
    /// Adds missing entries only. The puzzle entry is added only when reflejo is set, and in that
    /// case scriptPuzzle must also be set.
    /// </summary>
    public void RegisterStatus() {
        // Almacenar objeto en la lista correspondiente
        if (!Settings.sceneryObjects.ContainsKey(televisor.objectName)) {
            Settings.sceneryObjects.Add(televisor.objectName, new ObjetoEstado(televisor.status ?? "", televisor.ignoreMementoMori));
        }

        if (reflejo != null && !Settings.sceneryObjects.ContainsKey(scriptPuzzle.puzzle.objectName)) {
            Settings.sceneryObjects.Add(scriptPuzzle.puzzle.objectName, new ObjetoEstado(scriptPuzzle.puzzle.status ?? "", scriptPuzzle.puzzle.ignoreMementoMori));
        }
    }

    /// <summary>
    /// Rebuilds the look from the saved status, so it can resync at any time. Any status other than
    /// SINTONIZADO shows the noise animation.
    /// </summary>
    public void Reset() {
        // Registrar objeto en la lista si es necesario
        RegisterStatus();
        televisor.RegisterStatus();
        if (reflejo != null) {
            reflejo.RegisterStatus();
        }

        // Estado: sintonizado
        if ("SINTONIZADO".Equals(Settings.sceneryObjects[televisor.objectName].Status)) {
            // Escenario
            televisor.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Imagen");
            // Tuned: the image animation plays with the color fade in place of the dynamic color,
            // and the "usar" action is added.
            televisor.objetoEscenario.GetComponent<ColorDinamico>().enabled = false;
            televisor.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = true;
            televisor.objetoEscenarioScript.AddAction("usar");
        }
        // Estado: no sintonizado
        else {
            // Escenario
            televisor.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Ruido");
            televisor.objetoEscenario.GetComponent<ColorDinamico>().enabled = true;
            televisor.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = false;
            televisor.objetoEscenarioScript.RemoveAction("usar");
        }

        // Hacer usable el televisor, excepto para el televisor de los reflejos
        if ("SINTONIZADO".Equals(Settings.sceneryObjects[televisor.objectName].Status) || televisor.objectName.StartsWith("Reflejo")) {
            // A tuned television, or one whose objectName starts with "Reflejo", takes no object;
            // every other one waits for MandoUniversal.
            televisor.objetoEscenarioScript.SetUsableWithObject(null);
        } else {
            televisor.objetoEscenarioScript.SetUsableWithObject("MandoUniversal");
        }
    }
    #endregion

    private void Awake() {
        fondoCollider = fondo.GetComponent<BoxCollider2D>();

        // Both events belong to the ambient sound group of the current scenery and are placed at
        // this object's position, raised by soundOffsetY.
        notTunedSoundEvent = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Escenarios/Laberinto/TelevisorRuidoBlanco_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1.0f);
        SoundManager.Set3DAttributes(notTunedSoundEvent, transform.position, soundOffsetY);

        tunedSoundEvent = new SoundManager.SoundEvent(EscenariosScript.dictionary[scenery].sonidosAmbiente, "event:/FX/Escenarios/Laberinto/TelevisorSintonizado_3D", SoundManager.SoundEvent.TYPE.ENTITY, 1.0f);
        SoundManager.Set3DAttributes(tunedSoundEvent, transform.position, soundOffsetY);
    }

    /// <summary>
    /// Fades out both loops whenever this component is disabled.
    /// </summary>
    private void OnDisable() {
        SoundManager.StopEvent(tunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
        SoundManager.StopEvent(notTunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
    }

    /// <summary>
    /// Start and stop are issued every frame, and only the event matching the current status is
    /// started, so a status change switches the sound on the next frame.
    /// </summary>
    private void Update() {
        if ("SINTONIZADO".Equals(Settings.sceneryObjects[televisor.objectName].Status)) {
            SoundManager.StartEvent(tunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.StopEvent(notTunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
        } else {
            SoundManager.StartEvent(notTunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.StopEvent(tunedSoundEvent, SoundManager.SoundEvent.MODE.FADE);
        }

        // Mostrar la interfaz del televisor
        if (fadeIn) {
            // Fades in over one second. For example, with fondoAlpha 0.8 at t = 0.25, the backdrop
            // alpha is 0.2 and the frame and image alpha is 0.25.
            t += Time.deltaTime;

            if (t < 1.0f) {
                fondo.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, fondoAlpha), t);
                marcoTV.color = new Color(marcoTV.color.r, marcoTV.color.g, marcoTV.color.b, t);
                imagenTV.color = new Color(imagenTV.color.r, imagenTV.color.g, imagenTV.color.b, t);
            } else {
                // Values snap to their end points because t usually overshoots 1 on the last
                // frame.
                fondo.color = new Color(0.0f, 0.0f, 0.0f, fondoAlpha);
                marcoTV.color = new Color(marcoTV.color.r, marcoTV.color.g, marcoTV.color.b, 1.0f);
                imagenTV.color = new Color(imagenTV.color.r, imagenTV.color.g, imagenTV.color.b, 1.0f);
                imagenTV.GetComponent<FadeBetweenColors>().enabled = true;
                fadeIn = false;

                // Ya se puede cerrar la interfaz haciendo click
                Globals.punteroScript.SetPuntero("Puntero");
                // Input is only awaited once the view is fully visible, so clicks during the fade
                // are ignored.
                waitingInput = true;
            }
        } 
        
        // Ocultar la interfaz del televisor
        else if (fadeOut) {
            t += Time.deltaTime;

            if (t < 1.0f) {
                marcoTV.color = new Color(marcoTV.color.r, marcoTV.color.g, marcoTV.color.b, 1.0f - t);
                imagenTV.color = new Color(imagenTV.color.r, imagenTV.color.g, imagenTV.color.b, 1.0f - t);
                fondo.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, fondoAlpha), new Color(0.0f, 0.0f, 0.0f, 0.0f), t);
                
            } else {
                fondo.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                marcoTV.color = new Color(marcoTV.color.r, marcoTV.color.g, marcoTV.color.b, 0.0f);
                imagenTV.color = new Color(imagenTV.color.r, imagenTV.color.g, imagenTV.color.b, 0.0f);
                fadeOut = false;
                // The interface is deactivated and the turn handed back only after the fade-out
                // completes.
                interfaz.SetActive(false);
                
                // Pasar el turno
                televisor.objetoEscenarioScript.doing = false;
                televisor.objetoEscenarioScript.ready = true;
                InterfacesCaminanteScript.interactionLock = false;
                NavegacionScript.navigation = true;
            }
        }

        // Detectar click para cerrar la interfaz
        else if (waitingInput) {
            // Over the backdrop the pointer stays plain. Outside it, the pointer shows the close
            // icon and a left click closes the view.
            if (IsMouseOverBackground()) {
                Globals.punteroScript.SetPuntero("Puntero");
            } else {
                Globals.punteroScript.SetPunteroExt("Puntero-cerrar");
                if (InputManager.MouseLeftClick()) {
                    CerrarInterfaz();
                }
            }
            
            // Escape closes the view from anywhere, even over the backdrop.
            if (InputManager.Escape()) {
                CerrarInterfaz();
            }
        }
    }

    public void UsarMando() {
        StartCoroutine(UsarMandoSub());
    }

    /// <summary>
    /// Needs reflejo set, since it tunes that television too. Order: telekinesis, the remote
    /// appears, this television is tuned, the camera pans to reflejo and tunes it, both are saved,
    /// all eleven are checked, the camera may pan to the puzzle, then it moves again and releases
    /// control.
    /// </summary>
    public IEnumerator UsarMandoSub() {
        // Se gira el puntero
        SetIdle();
        yield return new WaitForSeconds(0.3f);

        // Se usa el poder telequinético
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        if (direccionTelekinesis.Equals("up")) {
            Globals.caminanteAnimator.Play("Telekinesis/Back");
        }
        else if (direccionTelekinesis.Equals("left")) {
            // "left" uses the right-facing animation with the walker flipped.
            Globals.FlipWanderer(true);
            Globals.caminanteAnimator.Play("Telekinesis/RightR");
        } else {
            Globals.caminanteAnimator.Play("Telekinesis/RightR");
        }
        yield return new WaitForSeconds(1.0f);

        // Aparece el mando
        SoundManager.PlayOneShot("event:/FX/Objetos/MandoUniversal", true);
        mandoUniversal.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        mandoUniversal.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        // Fin poder telequinético
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        SetIdle();
        yield return new WaitForSeconds(3.0f);

        // Se cierra el mando y se sintoniza el televisor
        mandoUniversal.SetActive(false);
        televisor.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Imagen");
        televisor.objetoEscenario.GetComponent<ColorDinamico>().enabled = false;
        televisor.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = true;
        televisor.objetoEscenarioScript.AddAction("usar");
        televisor.objetoEscenarioScript.SetUsableWithObject(null);
        yield return new WaitForSeconds(0.5f);

        // Movemos la cámara al reflejo
        float dx = reflejo.transform.position.x - Globals.caminante.transform.position.x;
        float dy = reflejo.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(dx, dy), 2.0f);
        while (Globals.moveCamScript.IsActive()) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        // Se sintoniza el televisor
        reflejo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Imagen");
        reflejo.objetoEscenario.GetComponent<ColorDinamico>().enabled = false;
        reflejo.objetoEscenario.GetComponent<FadeBetweenColors>().enabled = true;
        reflejo.objetoEscenarioScript.AddAction("usar");
        yield return new WaitForSeconds(1.0f);

        // Both statuses are saved before the completeness check, so this pair already counts as
        // tuned below.
        Settings.sceneryObjects[televisor.objectName].SetStatus("SINTONIZADO", true, true);
        Settings.sceneryObjects[reflejo.objectName].SetStatus("SINTONIZADO", true, true);

        // Comprobar si todos los televisores están sintonizados
        bool sintonizados = true;
        // Checks TelevisorLaberinto1 through TelevisorLaberinto11 and stops at the first one not
        // tuned; each entry must already exist.
        for (int i=1; i<12; i++) {
            if (!Settings.sceneryObjects["TelevisorLaberinto" + i].Status.Equals("SINTONIZADO")) {
                sintonizados = false;
                break;
            }
        }

        if (sintonizados) {
            // Movemos la cámara al televisor
            dx = scriptPuzzle.transform.position.x - Globals.caminante.transform.position.x;
            dy = scriptPuzzle.transform.position.y - Globals.caminante.transform.position.y;
            Globals.moveCamScript.Move(new Vector2(dx, dy), 2.0f);
            while (Globals.moveCamScript.IsActive()) {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);

            // Se hace posible el puzzle de los televisores
            SoundManager.PlayOneShot("event:/FX/Interfaz/AvancePuzzle", true);
            // Sets the puzzle's starting status string, makes it interactive and turns on its
            // screens before Refresh.
            Settings.sceneryObjects["PuzzleLaberinto"].SetStatus("JIACBDGFEHKL", true, true);
            scriptPuzzle.puzzle.SetInteractiveOnScenery(true);
            scriptPuzzle.pantallas.enabled = true;
            scriptPuzzle.Refresh();
            yield return new WaitForSeconds(1.0f);
        }

        // Runs whether or not the puzzle was unlocked, and control returns only after this move
        // ends.
        Globals.moveCamScript.Move(new Vector2(0.0f, 0.25f), 2.0f);
        while (Globals.moveCamScript.IsActive()) {
            yield return null;
        }

        televisor.objetoEscenarioScript.doing = false;
        televisor.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    #region AUXILIAR METHODS
    /// <summary>
    /// Same direction rule as the telekinesis animation: "up" gives idle up, "left" gives idle
    /// up-left, and anything else gives idle up-right.
    /// </summary>
    private void SetIdle() {
        if (direccionTelekinesis.Equals("up")) {
            Globals.SetIdleUp();
        }
        else if (direccionTelekinesis.Equals("left")) {
            Globals.SetIdleUpLeft();
        } else {
            Globals.SetIdleUpRight();
        }
    }

    /// <summary>
    /// Resetting t and setting fadeIn hands control to Update, which fades the view in over the
    /// next second.
    /// </summary>
    public void AbrirInterfaz() {
        SetIdle();
        t = 0.0f;
        fadeIn = true;
        interfaz.SetActive(true);
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosAbrir", true);
    }

    /// <summary>
    /// Clearing waitingInput first stops Update from handling another close request. The pointer
    /// shows the wait icon until the fade-out releases interaction.
    /// </summary>
    private void CerrarInterfaz() {
        waitingInput = false;
        t = 0.0f;
        fadeOut = true;
        imagenTV.GetComponent<FadeBetweenColors>().enabled = false;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar", true);
        Globals.punteroScript.SetPuntero("Puntero-espera");
    }

    /// <summary>
    /// Uses the collider cached in Awake, tested against the point from Globals.GetMousePosition.
    /// </summary>
    private bool IsMouseOverBackground() {
        return fondoCollider.OverlapPoint(Globals.GetMousePosition());
    }
    #endregion

    /// <summary>
    /// Lists the same two event paths created in Awake.
    /// </summary>
    public override string[] GetEventosSonido() {
        return new string[] { "event:/FX/Escenarios/Laberinto/TelevisorRuidoBlanco_3D", "event:/FX/Escenarios/Laberinto/TelevisorSintonizado_3D" };
    }
}
