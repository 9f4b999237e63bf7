/*
 * Drives a tribunal door, its two statues and its emblem from one status stored in
 * Settings.sceneryObjects under the door's name. The door opens automatically when the walker
 * comes within distance, the status is "PRUEBAS_INICIO" or "PRUEBAS_OK" and the period isn't
 * "GameNight"; it closes otherwise. The door's pathCollider doubles as the closed flag. OnEnable
 * sets the door state instantly, while Update starts animated open and close coroutines that lock
 * input. Llamar knocks: at night or with "PRUEBAS_KO" a spirit explains the refusal; otherwise
 * status "" raises the statues and "EMBLEMA_n" steps the emblem. Reset rebuilds the statues,
 * colliders, emblem and statue usability from the stored status.
 */
using System;
using System.Collections;
using UnityEngine;

public class PuertaTribunalScript : MonoBehaviour, IObjetoDinamico, IEventoSonido
{
    public ObjetoScript puerta;
    public tk2dSprite emblema;
    public GameObject estatuas;
    public ObjetoScript estatua1;
    public ObjetoScript estatua2;
    /// <summary>
    /// Walker-to-door world distance at or below which the door opens; beyond it, the door closes.
    /// </summary>
    public float distance;
    public string soundOpen, soundClose;

    /// <summary>
    /// Recomputed on every check from the period and the status, never persisted.
    /// </summary>
    private bool active;

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
        {
            Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status ?? "", puerta.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        puerta.RegisterStatus();
        estatua1.RegisterStatus();
        estatua2.RegisterStatus();

        // Status "" is the layout before the statues are raised: group lowered to y -0.38, statues
        // at y 1.59 with 0.98-tall colliders. Every other status uses the raised layout with
        // 1.34-tall colliders offset by -0.18.
        if (Settings.sceneryObjects[puerta.objectName].Status.Equals(""))
        {
            estatuas.transform.localPosition = new Vector3(0f, -0.38f, 0f);
            estatua1.transform.localPosition = new Vector3(2.335f, 1.59f, 0f);
            estatua2.transform.localPosition = new Vector3(-2.365f, 1.59f, 0f);
            estatua1.objetoEscenario.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            estatua1.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 0.98f);
            estatua2.objetoEscenario.GetComponent<BoxCollider2D>().offset = Vector2.zero;
            estatua2.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 0.98f);
            emblema.SetSprite("PuertaEmblema0");
        }
        else
        {
            estatuas.transform.localPosition = Vector3.zero;
            estatua1.transform.localPosition = new Vector3(2.335f, 1.97f, 0f);
            estatua2.transform.localPosition = new Vector3(-2.365f, 1.97f, 0f);
            estatua1.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.18f);
            estatua1.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 1.34f);
            estatua2.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.18f);
            estatua2.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 1.34f);

            // For "EMBLEMA_3" the text after the underscore gives "PuertaEmblema3"; any other
            // non-empty status, such as "PRUEBAS_OK", shows emblem 5.
            if (Settings.sceneryObjects[puerta.objectName].Status.StartsWith("EMBLEMA_"))
            {
                emblema.SetSprite("PuertaEmblema" + Settings.sceneryObjects[puerta.objectName].Status.Split(new[] { '_' })[1]);
            }
            else
            {
                emblema.SetSprite("PuertaEmblema5");
            }
        }

        // con el emblema 5 las estatuas se pueden usar con el emblema del ministerio
        if (Settings.sceneryObjects[puerta.objectName].Status.Equals("EMBLEMA_5"))
        {
            // Only "EMBLEMA_5" makes the statues accept "EmblemaMinisterio"; every other status
            // clears that with null.
            estatua1.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
            estatua2.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
        }
        else
        {
            estatua1.objetoEscenarioScript.SetUsableWithObject(null);
            estatua2.objetoEscenarioScript.SetUsableWithObject(null);
        }
    }

    void OnEnable()
    {
        // Same openness rule as Update, evaluated once when the component is enabled.
        active = !TimeScript.GetCurrentGamePeriod().Equals("GameNight") &&
			("PRUEBAS_INICIO".Equals(Settings.sceneryObjects[puerta.objectName].Status) || "PRUEBAS_OK".Equals(Settings.sceneryObjects[puerta.objectName].Status));

        if (active && Vector2.Distance(Globals.caminante.transform.position, puerta.transform.position) <= distance)
        {
            // The door is placed in the matching state immediately, without sound or coroutine, so
            // entering the scenery never replays the animation.
            puerta.SetInteractiveOnScenery(false);
            puerta.pathCollider.enabled = false;

            // se abre la puerta instantáneamente
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
        }
        else if ((!active || Vector2.Distance(Globals.caminante.transform.position, puerta.transform.position) > distance))
        {
            // This condition is the exact negation of the one above, so one of the two branches
            // always runs.
            puerta.SetInteractiveOnScenery(true);
            puerta.pathCollider.enabled = true;

            // se cierra la puerta instantáneamente
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrada");
        }
    }

    void Update()
    {
        // Skipped during a scenery teleport or while interactions are locked, which includes the
        // run of either door coroutine.
        if (!Globals.teletransporteEscenario && !InterfacesCaminanteScript.interactionLock)
        {
            active = !TimeScript.GetCurrentGamePeriod().Equals("GameNight") &&
				("PRUEBAS_INICIO".Equals(Settings.sceneryObjects[puerta.objectName].Status) || "PRUEBAS_OK".Equals(Settings.sceneryObjects[puerta.objectName].Status));

            // An enabled pathCollider means the door is closed, so it opens only from the closed
            // state, and closes only from the open state.
            if (puerta.pathCollider.enabled && active && Vector2.Distance(Globals.caminante.transform.position, puerta.transform.position) <= distance)
            {
                // Se abre la puerta
                StartCoroutine(AbrirPuerta());
            }
            else if (!puerta.pathCollider.enabled && (!active || Vector2.Distance(Globals.caminante.transform.position, puerta.transform.position) > distance))
            {
                // Se cierra la puerta bloqueando la ruta
                StartCoroutine(CerrarPuerta());
            }
        }
    }

    private IEnumerator AbrirPuerta()
    {
        // abortAction stays raised for the whole coroutine; the end-of-frame wait comes before
        // interactionLock is set, so no new door coroutine starts in later frames.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdleAuto(transform.position);

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // The 0.6 s wait happens only when the top bar was open and not already closing.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            // ocultar la barra
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        SoundManager.PlayOneShot(soundOpen, true);
        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbrir");
        // The collider changes only after the 2 s animation; until then interactionLock keeps
        // Update from reacting to the still-enabled collider.
        yield return new WaitForSeconds(2.0f);

        puerta.SetInteractiveOnScenery(false);
        // Disabling pathCollider both opens the route and marks the door as open for Update.
        puerta.pathCollider.enabled = false;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }

    private IEnumerator CerrarPuerta()
    {
        // Mirror of AbrirPuerta, with the close sound and animation.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdleAuto(transform.position);

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            // ocultar la barra
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        SoundManager.PlayOneShot(soundClose, true);
        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrar");
        yield return new WaitForSeconds(2.0f);

        puerta.SetInteractiveOnScenery(true);
        // Re-enabling pathCollider blocks the route again and marks the door as closed for Update.
        puerta.pathCollider.enabled = true;

        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }

    public void Llamar()
    {
        StartCoroutine(LlamarSub());
    }

    private IEnumerator LlamarSub()
    {
        // The walker's "InteractUp" animation and the knocker animation are timed so the push
        // sound lands on the knock.
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("InteractUp");
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/EmpujarLlamador", true);
        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaLlamar");
        yield return new WaitForSeconds(0.2f);

        Globals.SetIdleUp();
        yield return new WaitForSeconds(1.4f);

        // Refusal at night or after failed trials; any daytime status other than "", "PRUEBAS_KO"
        // or "EMBLEMA_..." matches neither branch, so only the knock plays.
        if (TimeScript.GetCurrentGamePeriod().Equals("GameNight") || "PRUEBAS_KO".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
            // El tribunal está cerrado o no ha superado las pruebas
            Globals.caminanteAnimator.Play("Denying");
            yield return new WaitForSeconds(1.0f);
            Globals.caminanteAnimator.Play("SadHeadFront");
            yield return new WaitForSeconds(0.6f);

            Globals.caminanteScript.sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);

            Globals.caminanteAnimator.Play("Look/Down/Front");
            yield return new WaitForSeconds(0.5f);

            PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            // Night takes precedence when both conditions hold, so the night dialogue text wins
            // over the "PRUEBAS_KO" one.
            if (TimeScript.GetCurrentGamePeriod().Equals("GameNight"))
            {
                Settings.characters["SonadorNino"].textId = "text:/DSONNBUR1";
            }
            else if ("PRUEBAS_KO".Equals(Settings.sceneryObjects[puerta.objectName].Status))
            {
                Settings.characters["SonadorNino"].textId = "text:/DSONNBUR2";
            }
            personajeScript.Execute();
            // Holds until the dialogue interface is hidden, then the spirit fades out and is
            // deactivated after 1 s.
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
            yield return new WaitForSeconds(1.0f);

            Globals.caminanteScript.sonadorNino.SetActive(false);
        }
        else
        {
            // El tribunal está abierto, se acciona el mecanismo de las estatuas y se cambia el emblema
            if (Settings.sceneryObjects[puerta.objectName].Status.Equals(""))
            {
                // First knock on status "": the statue group slides to the local origin over 3 s,
                // then every piece snaps to the raised layout Reset uses, so both paths agree.
                SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/Campanadas_1", true);
                yield return new WaitForSeconds(1.0f);
                Globals.SetIdle();
                Globals.zoomScript.Zoom(0.7f, 0.4f);
                yield return new WaitWhile(Globals.zoomScript.IsActive);

                SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/MovimientoEstatuas", true);
                MovingScript movingScript = estatuas.GetComponent<MovingScript>();
                movingScript.from = estatuas.transform.localPosition;
                movingScript.to = new Vector2(0.0f, 0.0f);
                movingScript.enabled = true;
                yield return new WaitForSeconds(3.0f);

                estatuas.transform.localPosition = Vector3.zero;
                estatua1.transform.localPosition = new Vector3(2.335f, 1.97f, 0f);
                estatua2.transform.localPosition = new Vector3(-2.365f, 1.97f, 0f);
                estatua1.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.18f);
                estatua1.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 1.34f);
                estatua2.objetoEscenario.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.18f);
                estatua2.objetoEscenario.GetComponent<BoxCollider2D>().size = new Vector2(0.47f, 1.34f);
                movingScript.enabled = false;

                emblema.SetSprite("PuertaEmblema1");
                SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/EmblemaCambiarColores", true);
                yield return new WaitForSeconds(1.0f);

                Globals.zoomScript.Zoom(1.0f, 0.4f);
                yield return new WaitWhile(Globals.zoomScript.IsActive);
				
                // The status is saved only after the camera zoom returns to 1.0.
                Settings.sceneryObjects[puerta.objectName].SetStatus("EMBLEMA_1", true, true);
                movingScript = null;
            }
            else if (Settings.sceneryObjects[puerta.objectName].Status.StartsWith("EMBLEMA_"))
            {
                // Steps the emblem 1 to 9 and wraps: "EMBLEMA_4" becomes 5 and plays Campanadas_5,
                // while "EMBLEMA_9" becomes 1.
                int emblemaId = int.Parse(Settings.sceneryObjects[puerta.objectName].Status.Split(new[] { '_' })[1]);
                emblemaId = emblemaId < 9 ? emblemaId + 1 : 1;
                SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/Campanadas_" + emblemaId, true);
                yield return new WaitForSeconds(1.0f);
                emblema.SetSprite("PuertaEmblema" + emblemaId);
                SoundManager.PlayOneShot("event:/FX/Escenarios/Tribunal/EmblemaCambiarColores", true);
                Settings.sceneryObjects[puerta.objectName].SetStatus("EMBLEMA_" + emblemaId, true, true);

                // con el emblema 5 las estatuas se pueden usar con el emblema del ministerio
                if (Settings.sceneryObjects[puerta.objectName].Status.Equals("EMBLEMA_5"))
                {
                    // Same usability rule as Reset, applied straight away for the new emblem.
                    estatua1.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
                    estatua2.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
                }
                else
                {
                    estatua1.objetoEscenarioScript.SetUsableWithObject(null);
                    estatua2.objetoEscenarioScript.SetUsableWithObject(null);
                }
            }
        }

        // Se permite volver a interactuar con la puerta y se restaura la navegación y la interfaz
        puerta.objetoEscenarioScript.doing = false;
        puerta.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public string[] GetEventosSonido()
    {
        // Eleven entries: Campanadas_1 to Campanadas_9 at indices 0 to 8, the same bells LlamarSub
        // can play, then soundOpen at 9 and soundClose at 10.
        string[] sonidos = new string[11];
        for (int i = 1; i <= 9; i++)
        {
            sonidos[i - 1] = "event:/FX/Escenarios/Tribunal/Campanadas_" + i;
        }
        sonidos[9] = soundOpen;
        sonidos[10] = soundClose;

        return sonidos;
    }
}
