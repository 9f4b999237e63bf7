/*
 * Drives a wagon door through two cooperating instances linked by puertaInteriorScript and
 * puertaExteriorScript. UsarPuerta plays a scripted walk-in, may play a one-time cutscene, fades
 * to black, switches the current scenery to the interior and hands off to the other instance's
 * Entrar, which fades back in and releases control. Update starts Salir when the walker stands at
 * posicionEntrada; Salir fades out, switches to the exterior scenery and hands off to Regresar,
 * which walks the walker out and either releases control or hands over to the bodyguard's
 * expulsion. State is shared through static flags on Globals, NavegacionScript and
 * InterfacesCaminanteScript, plus once-only entries in Settings.sceneryObjects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuertaCarromatoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoEscenarioScript puertaExterior;
    public ObjetoEscenarioScript puertaInterior;
    public GuardaespaldasCarromatoScript guardaespaldas;
    public tk2dSprite spriteCarromato;
    public Transform posicionEntrada;
    public Transform posicionSalida;

    public PuertaCarromatoScript puertaExteriorScript;
    public PuertaCarromatoScript puertaInteriorScript;
    public TenazCarromatoScript tenaz;
    public ObjetoScript buhonero;

    /// <summary>
    /// Adds each once-only flag with status INICIO only when its key is missing, so calling this
    /// again keeps any progress already stored under those keys.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("PuertaCarromatoTenaz"))
        {
            Settings.sceneryObjects.Add("PuertaCarromatoTenaz", new ObjetoEstado("INICIO", true));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaCarromatoSonador"))
        {
            Settings.sceneryObjects.Add("PuertaCarromatoSonador", new ObjetoEstado("INICIO", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
    }

    private void Update()
    {
        // Fires when the walker is within 0.15 in y and 0.30 in x of posicionEntrada: an offset of
        // (0.2, 0.1) triggers, (0.35, 0) does not. The other checks hold it off during a scenery
        // teleport, an interaction lock, disabled navigation, the astral plane or invisibility.
        if (!Globals.teletransporteEscenario && !InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation && !CaminanteObjetosScript.planoAstral && !CaminanteObjetosScript.invisible && Mathf.Abs(posicionEntrada.position.y - Globals.caminante.transform.position.y) < 0.15f && Mathf.Abs(posicionEntrada.position.x - Globals.caminante.transform.position.x) < 0.30f)
        {
            Salir(false);
        }
    }

    // Usando la puerta desde el exterior
    public void UsarPuerta()
    {
        StartCoroutine(UsarPuertaSub());
    }

    private IEnumerator UsarPuertaSub()
    {
        // With the bodyguard at ENTRADA the door is not used; the bodyguard warns, with
        // puertaExterior as the object, and the coroutine ends there.
        if (guardaespaldas.posicion.Equals(GuardaespaldasCarromatoScript.Posicion.ENTRADA))
        {
            guardaespaldas.objetoAdvertencia = puertaExterior;
            guardaespaldas.Advertir(null);
        }
        else
        {
            // The wagon's sorting order stays at -2 until after the fade, when it returns to 0.
            // The forced-navigation flags push the walker left for 0.15 s, then left and up for
            // 0.55 s, and are cleared together so no force stays on.
            spriteCarromato.SortingOrder = -2;
            NavegacionScript.forcedNavigation = true;
            NavegacionScript.skipPositionCheck = true;
            NavegacionScript.forceLeft = true;
            yield return new WaitForSeconds(0.15f);
            NavegacionScript.forceUp = true;
            NavegacionScript.forceFx = "red";
            yield return new WaitForSeconds(0.55f);
            NavegacionScript.forceLeft = false;
            NavegacionScript.forceUp = false;
            NavegacionScript.skipPositionCheck = false;
            NavegacionScript.forcedNavigation = false;
            NavegacionScript.forceFx = null;
            Globals.SetIdleLeft();
            yield return new WaitForSeconds(0.2f);
            // One-time Tenaz cutscene: it runs only with the bodyguard at MERCADILLO,
            // TenazCarromato not LIBERADO and PuertaCarromatoTenaz still INICIO. The flag becomes
            // INICIADO before any wait, so a later entry skips it.
            if (guardaespaldas.posicion.Equals(GuardaespaldasCarromatoScript.Posicion.MERCADILLO))
            {
                if (!"LIBERADO".Equals(Settings.sceneryObjects["TenazCarromato"].Status))
                {
                    if ("INICIO".Equals(Settings.sceneryObjects["PuertaCarromatoTenaz"].Status))
                    {
                        Settings.sceneryObjects["PuertaCarromatoTenaz"].SetStatus("INICIADO");
                        // Move receives the offset from the walker to tenaz, e.g. walker at (1, 0)
                        // and tenaz at (3, 0.5) gives (2, 0.5); after the dialogue it receives (0,
                        // 0.25).
                        float xAux = tenaz.transform.position.x - Globals.caminante.transform.position.x;
                        float yAux = tenaz.transform.position.y - Globals.caminante.transform.position.y;
                        Globals.moveCamScript.Move(new Vector2(xAux, yAux), 1f);
                        yield return new WaitWhile(Globals.moveCamScript.IsActive);
                        tenaz.Talk("text:/DTENCARR4", false);
                        yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });
                        Globals.moveCamScript.Move(new Vector2(0f, .25f), 1f);
                        yield return new WaitWhile(Globals.moveCamScript.IsActive);
                    }
                }
            }
            Globals.FlipWanderer(true);
            Globals.caminanteAnimator.Play("Interact");
            SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaAbrir");
            yield return new WaitForSeconds(0.45f);
            // The door shows open 0.45 s into the Interact animation, with sorting order -1,
            // between the wagon's -2 and the default 0.
            puertaExterior.GetComponent<tk2dSprite>().SortingOrder = -1;
            puertaExterior.GetComponent<tk2dSprite>().SetSprite("PuertaAbierta");
            yield return new WaitForSeconds(0.45f);
            // Setting teletransporteEscenario before the fade keeps Update's exit check off until
            // EntrarSub clears it. That matters because the walker is placed on posicionEntrada,
            // inside that check's zone.
            Globals.teletransporteEscenario = true;
            Globals.environmentSoundManager.StopAllAmbientEvents();
            Globals.environmentSoundManager.StopAllMusicEvents();
            Globals.filtroNegro.SetActive(true);
            Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            Globals.FlipWanderer(false);
            spriteCarromato.SortingOrder = 0;
            puertaExterior.GetComponent<tk2dSprite>().SortingOrder = 0;
            puertaExterior.GetComponent<tk2dSprite>().SetSprite("PuertaCerrada");
            // The old scenery is reset while Settings.scenery still names it, and only then is the
            // key switched and the interior initialised. Swapping these steps would reset the
            // wrong entry.
            EscenariosScript.dictionary[Settings.scenery].Reset();
            Globals.caminante.transform.position = Globals.Vector3To2D(posicionEntrada.position);
            Settings.scenery = "Antano/Palacio/HabitacionOcaso";
            EscenariosScript.dictionary[Settings.scenery].Init();
            // The other instance's coroutine completes the transition; this one ends with
            // teletransporteEscenario still true.
            puertaInteriorScript.Entrar();
        }
    }

    // Usando la puerta desde el interior
    public void Entrar()
    {
        StartCoroutine(EntrarSub());
    }

    /// <summary>
    /// Expects the caller to have switched Settings.scenery already and left the black filter
    /// active. The filter fades out over 0.6 s, that scenery's ambience and music are restored, and
    /// the walker is forced upward for 1.2 s in all.
    /// </summary>
    private IEnumerator EntrarSub()
    {
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forceUp = true;
        NavegacionScript.forceFx = "red";
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents((EscenariosScript.dictionary[Settings.scenery]).sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents((EscenariosScript.dictionary[Settings.scenery]).musica);
        yield return new WaitForSeconds(0.6f);
        NavegacionScript.forceUp = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        NavegacionScript.forceFx = null;
        Globals.SetIdle();
        // One-time spirit scene keyed by PuertaCarromatoSonador and marked INICIADO before it
        // plays. textId is set before Execute so that line is spoken; the spirit is hidden after
        // the dialogue panel closes and a 1.1 s fade-out.
        if ("INICIO".Equals(Settings.sceneryObjects["PuertaCarromatoSonador"].Status))
        {
            Settings.sceneryObjects["PuertaCarromatoSonador"].SetStatus("INICIADO");
            Globals.caminanteScript.sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/Down/Front");
            yield return new WaitForSeconds(0.5f);
            PersonajeScript sonadorNinoScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONCARR6";
            sonadorNinoScript.Execute();
            yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });
            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            yield return new WaitForSeconds(1.1f);
            Globals.caminanteScript.sonadorNino.SetActive(false);
        }
        // Releases the teleport flag, the interaction lock and navigation, and resets
        // puertaExterior's doing/ready flags; autosave is set only once the walker is settled in
        // the new scenery.
        Settings.autosave = true;
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        puertaExterior.doing = false;
        puertaExterior.ready = true;
    }

    // Usando la puerta desde el interior
    public void Salir(bool expulsar)
    {
        StartCoroutine(SalirSub(expulsar));
    }

    private IEnumerator SalirSub(bool expulsar)
    {
        // abortAction is raised first, and the current frame is allowed to finish before
        // navigation and the interaction lock are taken. It is lowered only after Regresar has
        // been started.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // If the top bar is open and not already closing, its Hide coroutine is started and given
        // 0.6 s before the fade.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }
        
        // The lock and navigation flags are set again after that wait. Then comes the same
        // teardown order as the walk-in: reset the current scenery, move the walker to
        // posicionSalida, switch to the exterior and initialise it.
        Globals.teletransporteEscenario = true;
        InterfacesCaminanteScript.interactionLock = true;
        NavegacionScript.navigation = false;
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = Globals.Vector3To2D(posicionSalida.position);
        Settings.scenery = "Carromato/Exterior";
        EscenariosScript.dictionary[Settings.scenery].Init();
        puertaExteriorScript.Regresar(expulsar);
        Globals.abortAction = false;
    }

    public void Regresar(bool expulsar)
    {
        StartCoroutine(RegresarSub(expulsar));
    }
    
    /// <summary>
    /// Mirror of the walk-in. The door starts open over a wagon at -2 and the black filter fades
    /// out. The door closes 0.45 s into Interact, then the walker is forced right and down for 0.45
    /// s and right only for 0.25 s.
    /// </summary>
    private IEnumerator RegresarSub(bool expulsar)
    {
        spriteCarromato.SortingOrder = -2;
        puertaExterior.GetComponent<tk2dSprite>().SortingOrder = -1;
        puertaExterior.GetComponent<tk2dSprite>().SetSprite("PuertaAbierta");
        Globals.SetIdleLeft();
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents((EscenariosScript.dictionary[Settings.scenery]).sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents((EscenariosScript.dictionary[Settings.scenery]).musica);
        Globals.FlipWanderer(true);
        Globals.caminanteAnimator.Play("Interact");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaMaderaCerrar");
        yield return new WaitForSeconds(0.45f);
        puertaExterior.GetComponent<tk2dSprite>().SortingOrder = 0;
        puertaExterior.GetComponent<tk2dSprite>().SetSprite("PuertaCerrada");
        yield return new WaitForSeconds(0.45f);
        Globals.FlipWanderer(false);
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forceRight = true;
        NavegacionScript.forceDown = true;
        NavegacionScript.forceFx = "red";
        yield return new WaitForSeconds(0.45f);
        NavegacionScript.forceDown = false;
        NavegacionScript.forceFx = null;
        yield return new WaitForSeconds(0.25f);
        NavegacionScript.forceRight = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;
        Globals.SetIdle();
        spriteCarromato.SortingOrder = 0;
        // On expulsion the buhonero, when assigned, is hidden and the bodyguard's Expulsar is
        // called; this branch leaves teletransporteEscenario, the interaction lock and navigation
        // as they are and does not set autosave.
        if (expulsar)
        {
            if (buhonero != null)
            {
                buhonero.SetInteractiveAndVisibleOnScenery(false);
            }
            guardaespaldas.Expulsar();
        }
        else
        {
            Settings.autosave = true;
            Globals.teletransporteEscenario = false;
            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;
            puertaInterior.doing = false;
            puertaInterior.ready = true;
        }
    }
}
