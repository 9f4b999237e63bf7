/*
 * Runs a three-state lighthouse mechanism saved under "ActivadorEtereoFaro": "" (dormant),
 * "ACTIVADO" and "ABIERTO". Update moves "" to "ACTIVADO" when "InterruptorFaro" is "APAGADO", the
 * game period is "GameNight" and the cloudy weather object is active. MakeVisible then reveals the
 * activator and records "VISIBLE" under the "Huella" key. AbrirAstral opens the door and grows the
 * bridge, and only then saves "ABIERTO". Reset and Update each set the same group of objects:
 * action, visibility, astral flag, essence type, door clip, bridge clip, path collider and patch
 * renderer. Each coroutine ends by releasing the global interaction lock and navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivadorEtereoFaroScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript activador;
    public ObjetoEscenarioScript activadorAstral;
    public ObjetoMeditacionScript activadorAstralMed;
    public tk2dSpriteAnimator puerta;
    public tk2dClippedSprite puente;
    public BoxCollider2D pathCollider;
    public MeshRenderer parche;
    /// <summary>
    /// Bridge clip corner used by Update. Its x stays 1 and only y is animated, from 0 toward 1.
    /// </summary>
    private Vector2 clip = Vector2.right;
    /// <summary>
    /// AbrirAstralSub sets this flag to start the bridge reveal in Update. Update clears it once
    /// the reveal reaches 1.
    /// </summary>
    private bool activarPuente;
    /// <summary>
    /// Progress of the bridge reveal. It goes back to 0 at the end so the next reveal starts from
    /// the beginning.
    /// </summary>
    private float t;





    /// <summary>
    /// Adds defaults only for keys that are missing, so saved values are kept. The lookups below
    /// index these keys directly and need them present.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("ActivadorEtereoFaro"))
        {
            Settings.sceneryObjects.Add("ActivadorEtereoFaro", new ObjetoEstado("", false));
        }

        if (!Settings.sceneryObjects.ContainsKey("ActivadorEtereoFaroSonador"))
        {
            // The "Sonador" entry starts at "INICIO", which lets AbrirSub play its dialogue scene
            // once.
            Settings.sceneryObjects.Add("ActivadorEtereoFaroSonador", new ObjetoEstado("INICIO", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("ActivadorEtereoFaroHuella"))
        {
            Settings.sceneryObjects.Add("ActivadorEtereoFaroHuella", new ObjetoEstado("", false));
        }

        if (!Settings.sceneryObjects.ContainsKey("InterruptorFaro"))
        {
            Settings.sceneryObjects.Add("InterruptorFaro", new ObjetoEstado("ENCENDIDO", false));
        }
    }

    /// <summary>
    /// Rebuilds the scene from saved state. A status other than the three handled here leaves every
    /// object as it was.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        activador.RegisterStatus();

        if (Settings.sceneryObjects["ActivadorEtereoFaro"].Status.Equals(""))
        {
            activador.objetoEscenarioScript.RemoveAction("usar");
            activador.SetInteractiveAndVisibleOnScenery(false);
            activadorAstral.objetoAstral = false;
            activadorAstralMed.SetTipoEsencia("abierta");

            puerta.Play("PuertaCerrada");

            // Uses the same (1,0) corner that the bridge reveal in Update starts from. The
            // "ABIERTO" branch uses (1,1), where the reveal ends.
            puente.clipTopRight = Vector2.right;

            pathCollider.enabled = true;
            parche.enabled = false;
        }
        else if (Settings.sceneryObjects["ActivadorEtereoFaro"].Status.Equals("ACTIVADO"))
        {
            // Inside "ACTIVADO", the "Huella" key records whether MakeVisible has already run. If
            // visible, the activator gets "usar" and the "abierta" essence; if hidden, it stays
            // non-interactive with the "custom" essence.
            if (Settings.sceneryObjects["ActivadorEtereoFaroHuella"].Status.Equals("VISIBLE"))
            {
                activador.objetoEscenarioScript.AddAction("usar");
                activador.SetInteractiveAndVisibleOnScenery(true);
                activadorAstral.objetoAstral = true;
                activadorAstralMed.SetTipoEsencia("abierta");
            }
            else
            {
                activador.objetoEscenarioScript.RemoveAction("usar");
                activador.SetInteractiveAndVisibleOnScenery(false);
                activadorAstral.objetoAstral = true;
                activadorAstralMed.SetTipoEsencia("custom");
            }

            puerta.Play("PuertaCerrada");

            puente.clipTopRight = Vector2.right;

            pathCollider.enabled = true;
            parche.enabled = false;
        }
        else if (Settings.sceneryObjects["ActivadorEtereoFaro"].Status.Equals("ABIERTO"))
        {
            activador.objetoEscenarioScript.RemoveAction("usar");
            activador.SetInteractiveAndVisibleOnScenery(false);
            activadorAstral.objetoAstral = false;
            activadorAstralMed.SetTipoEsencia("abierta");

            puerta.Play("PuertaAbierta");

            puente.clipTopRight = Vector2.one;

            pathCollider.enabled = false;
            parche.enabled = true;
        }
    }

    private void Update()
    {
        // This is checked every frame, but it only fires from the "" state. Saving "ACTIVADO"
        // makes the check false on the next frame, so the block runs once. Its body matches
        // Reset's hidden "ACTIVADO" branch.
        if (Settings.sceneryObjects["ActivadorEtereoFaro"].Status.Equals("") && Settings.sceneryObjects["InterruptorFaro"].Status.Equals("APAGADO") && TimeScript.GetCurrentGamePeriod().Equals("GameNight") && WeatherScript.cloudy.activeSelf)
        {
            Settings.sceneryObjects["ActivadorEtereoFaro"].SetStatus("ACTIVADO", true, false);
            activador.objetoEscenarioScript.RemoveAction("usar");
            activador.SetInteractiveAndVisibleOnScenery(false);
            activadorAstral.objetoAstral = true;
            activadorAstralMed.SetTipoEsencia("custom");
            puerta.Play("PuertaCerrada");
            puente.clipTopRight = Vector2.right;
            pathCollider.enabled = true;
            parche.enabled = false;
        }

        // t rises by 0.23 per second, so going from 0 to 1 takes about 4.35 s. At 60 fps that is
        // about 0.0038 per frame. The clip is written before t advances, so the final step snaps
        // the clip to exactly Vector2.one.
        if (activarPuente)
        {
            clip.y = t;
            puente.clipTopRight = clip;
            t += 0.23f * Time.deltaTime;

            if (t >= 1f)
            {
                puente.clipTopRight = Vector2.one;
                activarPuente = false;
                t = 0f;
            }
        }
    }

    /// <summary>
    /// Starts the non-astral use sequence. It ends by freeing the lock and navigation and marking
    /// the activator's scenery script ready.
    /// </summary>
    public void Abrir()
    {
        StartCoroutine(AbrirSub());
    }

    private IEnumerator AbrirSub()
    {
        Globals.SetIdleLeft();
        yield return new WaitForSeconds(0.3f);

        Globals.caminanteAnimator.Play("Taking/Error");
        yield return new WaitForSeconds(1.6f);
        Globals.SetIdle();

        // This runs only while the "Sonador" status is still "INICIO". Saving "INICIADO" first
        // stops the scene from repeating. The character fades in, gets its text id and talks, then
        // fades out and is deactivated after one second.
        if (Settings.sceneryObjects["ActivadorEtereoFaroSonador"].Status.Equals("INICIO"))
        {
            Settings.sceneryObjects["ActivadorEtereoFaroSonador"].SetStatus("INICIADO", true, true);
            Globals.caminanteScript.sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/Down/Front");
            yield return new WaitForSeconds(0.5f);
            PersonajeScript sonadorInfanteScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONNFAR1";
            sonadorInfanteScript.Execute();
            // Waits until the dialogue interface closes.
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
            yield return new WaitForSeconds(1f);
            Globals.caminanteScript.sonadorNino.SetActive(false);
        }

        // The release runs on both paths, whether or not the dialogue scene played.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        activador.objetoEscenarioScript.doing = false;
        activador.objetoEscenarioScript.ready = true;
    }

    public void AbrirAstral()
    {
        StartCoroutine(AbrirAstralSub());
    }

    /// <summary>
    /// Fades out the astral object and plays the door opening for 2.5 s. It then starts the bridge
    /// reveal and waits for it to finish, and only then saves "ABIERTO" and applies the same setup
    /// as Reset's "ABIERTO" branch.
    /// </summary>
    private IEnumerator AbrirAstralSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);
        activadorAstral.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);
        yield return new WaitForSeconds(0.6f);

        activador.SetInteractiveAndVisibleOnScenery(false);

        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaPiedraAbrir", true);
        puerta.Play("AbrirPuerta");
        yield return new WaitForSeconds(2.5f);

        activarPuente = true;
        SoundManager.PlayOneShot("event:/FX/Entorno/PuenteEnergia", true);
        // Exact equality works here because Update assigns Vector2.one at the end rather than the
        // last t value.
        yield return new WaitUntil(() => puente.clipTopRight.Equals(Vector2.one));

        // Until this point the saved status is still "ACTIVADO". A Reset before here rebuilds the
        // closed layout.
        Settings.sceneryObjects["ActivadorEtereoFaro"].SetStatus("ABIERTO", true, true);

        activador.objetoEscenarioScript.RemoveAction("usar");
        activadorAstral.objetoAstral = false;
        activadorAstralMed.SetTipoEsencia("abierta");
        pathCollider.enabled = false;
        parche.enabled = true;

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        activadorAstral.doing = false;
        activadorAstral.ready = true;
    }

    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleSub());
    }

    /// <summary>
    /// Reveals the activator and saves "VISIBLE" under the "Huella" key, so Reset keeps the
    /// activator shown. The interaction lock stays on until the meditation object's GameObject
    /// becomes inactive.
    /// </summary>
    private IEnumerator MakeVisibleSub()
    {
        Globals.punteroScript.SetPuntero("Puntero-espera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);

        activador.objetoEscenarioScript.AddAction("usar");
        activador.SetInteractiveAndVisibleOnScenery(true);
        activadorAstral.objetoAstral = true;
        activadorAstralMed.SetTipoEsencia("abierta");

        Settings.sceneryObjects["ActivadorEtereoFaroHuella"].SetStatus("VISIBLE", true, true);

        yield return new WaitWhile(() => activadorAstralMed.gameObject.activeSelf);

        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// Always reports false.
    /// </summary>
    public bool IsEssenceActive()
    {
        return false;
    }
}
