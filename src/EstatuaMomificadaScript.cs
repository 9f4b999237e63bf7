/*
 * Runs a watching statue whose guarded zone moves between three areas, and kills and saves the
 * walker if they step into the watched area while the alarm is on. Update counts time while player
 * navigation is enabled and no alarm is running, and every `duration` seconds moves the area
 * through the cycle 1,2,3,2,1, swapping the sprite to match. While the "EstatuaMomificada" entry
 * in Settings.sceneryObjects reads "ACTIVADA", a walker inside the current area's collider starts
 * the Alarma coroutine. Alarma stops the walker and walks them to the exit, has the bodyguard
 * strip astral plane or invisibility, then kills them, moves them to puntoGuardado, saves and
 * opens the death menu. UsarPaloEscoba sets the entry to "DESACTIVADA", which turns detection off
 * for good, while Interact only plays a dialogue. OnEnable and Update index that entry directly,
 * so RegisterStatus, through Reset, has to run first.
 */
using System.Collections;
using UnityEngine;

// D301 - Estatua momificada
public class EstatuaMomificadaScript : SoundEvent3D, IObjetoDinamico, IEventoSonido
{
    /// <summary>
    /// Reset and UsarPaloEscobaSub toggle this object's "usar" action and usable item, and both
    /// interaction coroutines end by clearing its doing flag and setting ready.
    /// </summary>
    public ObjetoEscenarioScript estatua;
    public tk2dSprite sprite;
    public GameObject guardaespaldas;
    public GameObject sonadorNino;
    public Transform posicionSonadorNino;
    public Transform posicionSalida;
    public Transform puntoGuardado;
    /// <summary>
    /// Seconds each area stays watched before Update moves on to the next one.
    /// </summary>
    public float duration;
    /// <summary>
    /// Indexed with area - 1, so it needs at least three colliders, one for each area 1..3.
    /// </summary>
    public Collider2D[] areas;
    /// <summary>
    /// Needs at least three entries. Alarma lights only the one for the area that caught the
    /// walker, then turns all three off after the death.
    /// </summary>
    public GameObject[] luces;

    /// <summary>
    /// The current watched area, 1-based and kept in 1..3. It is used directly in sprite names and
    /// minus one as an index into areas and luces.
    /// </summary>
    private int area = 1;
    private float t = 0;
    /// <summary>
    /// Set on detection and cleared only at the end of Alarma, so a single detection starts only
    /// one alarm sequence.
    /// </summary>
    private bool alarm = false;
    /// <summary>
    /// True while the area counts down, false while it counts up.
    /// </summary>
    private bool clockDir = false;

    private tk2dSpriteAnimator guardaAnim;
    private SoundManager.SoundEvent soundEvent;

    /* Interfaz IObjetoDinamico */

    public void RegisterStatus()
    {
        // Adds the entry only when it is missing, so a status already stored, such as
        // "DESACTIVADA", is kept. A fresh entry starts as "ACTIVADA".
        if (!Settings.sceneryObjects.ContainsKey("EstatuaMomificada"))
            Settings.sceneryObjects.Add("EstatuaMomificada", new ObjetoEstado("ACTIVADA", false));
    }

    public void Reset()
    {
        RegisterStatus();
        // While the alarm is active, the statue offers "usar" and accepts the "PaloEscoba" item.
        // Otherwise both are removed, matching the state UsarPaloEscobaSub leaves behind.
        if ("ACTIVADA".Equals(Settings.sceneryObjects["EstatuaMomificada"].Status))
        {
            estatua.AddAction("usar");
            estatua.SetUsableWithObject("PaloEscoba");
        }
        else
        {
            estatua.RemoveAction("usar");
            estatua.SetUsableWithObject(null);
        }
    }

    /* Interfaz IEventoSonido */

    public override string[] GetEventosSonido()
    {
        return new string[]{ "event:/FX/Escenarios/Carromato/EstatuaAlarma_3D" };
    }

    private void Awake()
    {
        // Every load starts at area 1, counting upward with the timer at zero.
        area = 1;
        t = 0;
        alarm = false;
        clockDir = false;
        guardaAnim = guardaespaldas.GetComponentInChildren<tk2dSpriteAnimator>();
        // Built once and reused: Update starts it on detection and Alarma fades it out after the
        // death. Its 3D position is taken from the statue here, at Awake.
        soundEvent = new SoundManager.SoundEvent(
            "Antano/Palacio/Interior",
            "event:/FX/Escenarios/Carromato/EstatuaAlarma_3D",
            SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        SoundManager.Set3DAttributes(soundEvent, transform.position, soundOffsetY);
    }

    private void OnEnable()
    {
        // The "Estatua_Baston" sprites are the variant shown once the alarm has been disabled.
        if ("ACTIVADA".Equals(Settings.sceneryObjects["EstatuaMomificada"].Status))
            sprite.SetSprite("Estatua" + area);
        else
            sprite.SetSprite("Estatua_Baston" + area);
    }

    // Update is called once per frame
    void Update()
    {
        // Alarma turns navigation off, so both the cycle and detection freeze on the detecting
        // area for the whole sequence.
        if (!alarm && NavegacionScript.navigation)
        {
            t += Time.deltaTime;
            if (t > duration)
            {
                t = 0;

                // Worked cycle: from 1 going up you get 2, then 3, then 4, which wraps to 2 with
                // clockDir set. Going down you get 1, then 0, which wraps to 2 with clockDir
                // cleared, then 3. The wrap jumps straight to 2, so the ends 1 and 3 are never
                // repeated.
                if (clockDir) // 3->2->1, 1->2->3
                {
                    area--;
                    if (area == 0)
                    {
                        area = 2;
                        clockDir = false;
                    }
                }
                else // 1->2->3, 3->2->1
                {
                    area++;
                    if (area > 3)
                    {
                        area = 2;
                        clockDir = true;
                    }
                }

                // The sprite is refreshed only when the area changes, not every frame.
                if ("ACTIVADA".Equals(Settings.sceneryObjects["EstatuaMomificada"].Status))
                    sprite.SetSprite("Estatua" + area);
                else
                    sprite.SetSprite("Estatua_Baston" + area);
            }

            // Detection is tested every frame rather than only when the area changes, so walking
            // into a watched area triggers the alarm at once.
            if ("ACTIVADA".Equals(Settings.sceneryObjects["EstatuaMomificada"].Status))
            {
                // The walker's position is tested only against the collider of the current area.
                if (areas[area - 1].OverlapPoint(Globals.caminante.transform.position))
                {
                    alarm = true;
                    // All three lights go off first so that only the area that caught the walker
                    // stays lit.
                    luces[0].SetActive(false);
                    luces[1].SetActive(false);
                    luces[2].SetActive(false);
                    luces[area - 1].SetActive(true);

                    SoundManager.StartEvent(soundEvent, SoundManager.SoundEvent.MODE.IMMEDIATE);

                    // alarm is already true here, so the following frames skip this whole block
                    // while the coroutine runs.
                    StartCoroutine(Alarma());
                }
            }
        }
    }

    // Alarma
    private IEnumerator Alarma()
    {
        // Parar acciones
        Globals.abortAction = true;
        // abortAction is raised and stays set for the rest of this frame before navigation is
        // cleared below.
        yield return new WaitForEndOfFrame();

        // Se para al protagonista
        NavegacionScript.navigation = false;
        // Clears the walker's navigation target and locks interaction so clicks can't start new
        // actions during the sequence.
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdle();
        Globals.interfazIdentificacion.SetActive(false);

        // Cursor "espera"
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // Hides the options bar only if it is open and not already closing, so Hide is never
        // started twice.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());

        yield return new WaitForSeconds(0.6f);
        Globals.SetIdleAuto(estatua.transform);

        yield return new WaitForSeconds(0.6f);

        // Caminante llega a la posición de salida
        NavegacionScript.objectPos = posicionSalida.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        // Waits until autoNavigation is cleared, which marks the walker reaching posicionSalida.
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        Globals.SetIdle();

        // Aparece el guardaespaldas y el caminante le mira
        guardaespaldas.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Guardaespaldas/GuardaespaldasAparece_3D", guardaespaldas.transform.position, guardaespaldas.GetComponent<SoundEvent3D>().soundOffsetY, true);
        guardaAnim.Play("GuardaspaldasAparece");
        yield return new WaitForSeconds(0.6f);
        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.6f);
        guardaAnim.Play("GuardaspaldasQuieto");

        // Only when the walker is in the astral plane or invisible. planoAstral is checked first
        // below, so if both flags are set, only AbandonarPlanoAstral runs.
        if (CaminanteObjetosScript.planoAstral || CaminanteObjetosScript.invisible)
        {
            // Dice al caminante que salga del plano astral
            guardaAnim.Play("GuardaspaldasHabla");
            Settings.characters["GuardaespaldasOcaso"].textId = "text:/DGUACARR3"; // Salga del plano astral
            guardaespaldas.GetComponent<PersonajeScript>().Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

            // Sale del plano astral
            guardaAnim.Play("GuardaspaldasQuieto");
            yield return new WaitForSeconds(0.5f);

            // Chasquido
            guardaAnim.Play("GuardaspaldasChasquido");
            SoundManager.PlayOneShot("event:/FX/Personajes/Guardaespaldas/GuardaespaldasChasquido", true);

            // Espera
            yield return new WaitForSeconds(1.5f);

            // Deja de mirar
            guardaAnim.Play("GuardaspaldasQuieto");

            if (CaminanteObjetosScript.planoAstral)
            {
                // ready is cleared before the coroutine starts, so WaitUntil waits for that
                // coroutine to set it again instead of passing on an old true.
                CaminanteObjetosScript.ready = false;
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.AbandonarPlanoAstral(false));
                yield return new WaitUntil(() => CaminanteObjetosScript.ready);
                Globals.SetIdleUp();
            }
            else if (CaminanteObjetosScript.invisible)
            {
                CaminanteObjetosScript.ready = false;
                StartCoroutine(Globals.caminanteScript.caminanteObjetos.QuitarCapaEterea(false));
                yield return new WaitUntil(() => CaminanteObjetosScript.ready);
                Globals.SetIdleUp();
            }
        }

        // Dice al caminante que no se pase de listo
        guardaAnim.Play("GuardaspaldasHabla");
        // textId has to be set before Execute so that the dialogue shows this line.
        Settings.characters["GuardaespaldasOcaso"].textId = "text:/DGUACARR4";
        guardaespaldas.GetComponent<PersonajeScript>().Execute();
        // Blocks until the player closes the dialogue window.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        guardaAnim.Play("GuardaspaldasQuieto");
        yield return new WaitForSeconds(0.5f);

        // Chasquido
        guardaAnim.Play("GuardaspaldasChasquido");
        SoundManager.PlayOneShot("event:/FX/Personajes/Guardaespaldas/GuardaespaldasChasquido", true);

        // Espera
        yield return new WaitForSeconds(1.5f);

        // Deja de mirar
        guardaAnim.Play("GuardaspaldasQuieto");
        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Grito", true);
        Globals.caminanteAnimator.Play("Death/Corruption");
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/MuerteCorrupcion", true);

        yield return new WaitForSeconds(1);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Guardaespaldas/GuardaespaldasDesaparece_3D", guardaespaldas.transform.position, guardaespaldas.GetComponent<SoundEvent3D>().soundOffsetY, true);
        guardaAnim.Play("GuardaspaldasDesaparece");
        yield return new WaitForSeconds(1.2f);
        guardaespaldas.SetActive(false);
        AchievementsManager.AddProfileProgress("LOGRO_MUERTES", "MuerteGuardaespaldas");

        // Muere, parar sonido alarma, fundido a negro y menú de muerte
        SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        luces[0].SetActive(false);
        luces[1].SetActive(false);
        luces[2].SetActive(false);
        // The walker is moved while the screen is black, so the save that follows records
        // puntoGuardado rather than the spot where they were caught.
        Globals.caminante.transform.position = Globals.Vector3To2D(puntoGuardado.transform.position);
        Globals.SetIdle();
        Settings.autosave= false;
        Globals.iconoGuardado.SetActive(true);
        Globals.iconoGuardado.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
        Globals.caminanteScript.TakeGameshot(Settings.GetCurrentProfile().name);
        Settings.SaveGame(true);
        StartCoroutine(Globals.caminanteScript.HideSavingIcon());

        Globals.punteroScript.SetPuntero("Puntero");
        Globals.caminante.GetComponent<InterfacesCaminanteScript>().enabled = false;
        SoundManager.ModeMenu(true);
        Globals.menu.SetActive(true);
        // Opens the death menu with this text id after the menu sound mode and the walker's
        // interfaces have been switched.
        Globals.menu.GetComponent<MenuScript>().Muerte("text:/T_INTRO3"); // hechizo corrupción

        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.GetComponent<FadeOutScript>().SetInmediate();
        Globals.filtroNegro.SetActive(false);
        // alarm and abortAction are cleared only after the death menu is up, which lets Update
        // resume on its next active frame.
        alarm = false;
        Globals.abortAction = false;
    }

    public void Interact()
    {
        StartCoroutine(InteractSub());
    }

    /// <summary>
    /// Shows the child, plays the DSONCARR4 dialogue, fades the child out, then hands control back.
    /// The alarm state is left unchanged.
    /// </summary>
    public IEnumerator InteractSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        // Aparece el niño sonador y mira
        sonadorNino.transform.position = posicionSonadorNino.position;
        sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        Globals.SetIdleRight();

        yield return new WaitForSeconds(0.7f);
        PersonajeScript personaje = sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONCARR4"; // Alarma ocaso
        personaje.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Desaparece el niño sonador
        sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1);
        sonadorNino.SetActive(false);

        // These four lines give control back to the player and free the statue object for its next
        // action.
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        estatua.doing = false;
        estatua.ready = true;
    }

    public void UsarPaloEscoba()
    {
        StartCoroutine(UsarPaloEscobaSub());
    }

    /// <summary>
    /// Disables the alarm for good: it plays the telekinesis effect, switches to the broken-staff
    /// sprite, stores "DESACTIVADA", removes the item, then has the child comment and grants an
    /// achievement.
    /// </summary>
    private IEnumerator UsarPaloEscobaSub()
    {
        Globals.SetIdle();

        yield return new WaitForSeconds(0.3f);

        // Telekinesis de la estatua
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/Front");

        yield return new WaitForSeconds(1);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/SoltarObjeto", true);

        // Baston roto
        sprite.SetSprite("Estatua_Baston" + area);

        yield return new WaitForSeconds(0.5f);

        // Finaliza la telequinesis
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();

        // Inactiva la alarma
        Settings.sceneryObjects["EstatuaMomificada"].SetStatus("DESACTIVADA", true, true);

        // Internamente del objeto, cambiar la acción "usar" entre paréntesis (ya no funcionaría con el palo de escoba), elimina el ítem del inventario
        estatua.RemoveAction("usar");
        estatua.SetUsableWithObject(null);
        // The broom item is consumed, and with SetUsableWithObject(null) the statue can't be used
        // with it again.
        Settings.inventoryObjects.Remove("PaloEscoba");

        // Aparece el niño sonador y mira
        sonadorNino.transform.position = posicionSonadorNino.position;
        sonadorNino.SetActive(true);
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        sonadorNino.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        Globals.SetIdleRight();

        yield return new WaitForSeconds(0.7f);
        PersonajeScript personaje = sonadorNino.GetComponent<PersonajeScript>();
        Settings.characters["SonadorNino"].textId = "text:/DSONCARR5"; // Alarma desactivada ocaso
        personaje.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Desaparece el niño sonador
        sonadorNino.GetComponent<FadeOutScript>().enabled = true;
        SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
        yield return new WaitForSeconds(1);
        sonadorNino.SetActive(false);

        // The achievement is saved only after the dialogue closes, before control is handed back.
        Settings.SaveAchievement("LOGRO_ALARMA_CARROMATO");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        estatua.doing = false;
        estatua.ready = true;
    }
}
