/*
 * Runs the SelloMarana puzzle and its two-way scenery transfer through string statuses kept in
 * Settings.sceneryObjects. RegisterStatus seeds default entries, and Reset rebuilds the visuals
 * from whatever statuses are stored. UsarSello picks one of two timed coroutines: the LlavePlata
 * one sets SelloMarana to "COMBINADO_CON_ILLAVE", and the OvilloDorado one then moves the player
 * to the scenery named by the TransporteMarana status. AbrirPortal plays the arrival side, writes
 * origen into TransporteMarana and leaves the ovillo at the SelloMarana. The coroutines share
 * static flags on Globals, NavegacionScript and InterfacesCaminanteScript with other code, and
 * only some paths clear them.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Every public field is a scene reference assigned in the inspector; none is null-checked before
/// use.
/// </summary>
public class SelloMaranaScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica {

    /// <summary>
    /// Destination points, one for each TransporteMarana value that UsarOvilloDoradoSub recognises;
    /// the player's world position is set to the matching one.
    /// </summary>
    public Transform posicionCuevaJardines, posicionRemanso, posicionFaro, posicionOasis, posicionZonaQue;
    /// <summary>
    /// Its objetoEscenario carries a MovingScript whose from and to endpoints serve as the start
    /// and resting positions of the roll-in.
    /// </summary>
    public ObjetoScript ovilloMarana;
    public GameObject ovilloSello, puertaDimensional;
    public ObjetoScript selloMarana;
    /// <summary>
    /// The object whose accepted item (SetUsableWithObject) and doing/ready flags this class
    /// switches as the puzzle advances.
    /// </summary>
    public ObjetoEscenarioScript selloMaranaScript;
    public OvilloJardinesScript ovilloJardinesScript;
    public MonolitoAntanoRemanso monolitoRemansoScript;
    /// <summary>
    /// Each of these has Regresar called once the player lands in its scenery.
    /// </summary>
    public MonolitoAntanoScript monolitoFaroScript, monolitoOasisScript, monolitoZonaQueScript;
    /// <summary>
    /// sonadorNino is reused for three separate appearances, and each one ends with
    /// SetActive(false).
    /// </summary>
    public GameObject llavePlata, sonadorNino, objetoMeditacion;
    /// <summary>
    /// Dialogo9 is started on it, and dialogo9Sub is polled until it turns false.
    /// </summary>
    public BisabuelaScript dorotea;
    /// <summary>
    /// FirstSequence is called only at the end of AbrirPortalSub, when SelloMarana is not yet
    /// "COMBINADO_CON_ILLAVE".
    /// </summary>
    public RelojMaranaScript relojMaranaScript;
    /// <summary>
    /// Temporarily parented to the player, then parented back to selloMarana once it has been
    /// picked up.
    /// </summary>
    public GameObject cronopason;
    public AscensorScript ascensorScript;

    
    /// <summary>
    /// Adds each key only when it is missing, so calling this on every Reset never overwrites saved
    /// progress. New entries start with status "", which matches none of the string checks below,
    /// so the default branches apply.
    /// </summary>
    public void RegisterStatus() {
        if (!Settings.sceneryObjects.ContainsKey("SelloMarana")) {
            Settings.sceneryObjects.Add("SelloMarana", new ObjetoEstado("", true));
        }
        if (!Settings.sceneryObjects.ContainsKey("OvilloDoradoMarana")) {
            Settings.sceneryObjects.Add("OvilloDoradoMarana", new ObjetoEstado("", true));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalJardines")) {
            Settings.sceneryObjects.Add("PuertaDimensionalJardines", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalRemanso")) {
            Settings.sceneryObjects.Add("PuertaDimensionalRemanso", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalFaro")) {
            Settings.sceneryObjects.Add("PuertaDimensionalFaro", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalOasis")) {
            Settings.sceneryObjects.Add("PuertaDimensionalOasis", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalZonaQue")) {
            Settings.sceneryObjects.Add("PuertaDimensionalZonaQue", new ObjetoEstado("", false));
        }
        // While this stays "", none of the destination branches in UsarOvilloDoradoSub match.
        if (!Settings.sceneryObjects.ContainsKey("TransporteMarana")) {
            Settings.sceneryObjects.Add("TransporteMarana", new ObjetoEstado("", false));
        }
    }

    // Restaurar escenario
    public void Reset() {
        // Estado
        RegisterStatus();
        // Hidden first, and shown again below only when the ovillo has not been picked up.
        ovilloMarana.SetInteractiveAndVisibleOnScenery(false);
        // The sello's look and the object it accepts both follow from one status, and the two
        // cases never mix.
        if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects["SelloMarana"].Status)) {
            selloMaranaScript.SetUsableWithObject("OvilloDorado");
            selloMaranaScript.GetComponent<tk2dSpriteAnimator>().Play("SelloMaranaAbierto");
        }
        else {
            selloMaranaScript.SetUsableWithObject("LlavePlata");
            selloMaranaScript.GetComponent<tk2dSpriteAnimator>().Play("SelloMaranaCerrado");
        }
        // Any status other than "RECOGIDO", including the initial "" and the "SELLO" written by
        // AbrirPortalSub, puts the ovillo back at its MovingScript to position. It also clears the
        // accepted object, overriding the choice made just above. For example, on a fresh state ""
        // the ovillo is shown and the sello accepts nothing.
        if (!"RECOGIDO".Equals(Settings.sceneryObjects["OvilloDoradoMarana"].Status)) {
            selloMaranaScript.SetUsableWithObject(null);
            ovilloMarana.objetoEscenario.transform.localPosition = ovilloMarana.objetoEscenario.GetComponent<MovingScript>().to;
            ovilloMarana.SetInteractiveAndVisibleOnScenery(true);
        }
    }
    
    /// <summary>
    /// Uses the same status test as Reset. The coroutine started here clears
    /// selloMaranaScript.doing and sets ready when it finishes.
    /// </summary>
    public void UsarSello() {
        if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects["SelloMarana"].Status)) {
            StartCoroutine(UsarOvilloDoradoSub());
        }
        else {
            StartCoroutine(UsarLlavePlataSub());
        }
    }

    /// <summary>
    /// A fixed cutscene of 0.3+0.6+0.6+1.7+1.6+0.8 = 5.6 seconds of waits. State changes only at
    /// its end, so Reset sees the closed sello until then.
    /// </summary>
    private IEnumerator UsarLlavePlataSub() {
        // En lugar de "Globals.caminanteAnimator.Play(Globals.animStop);" se hace así para mantener el volteo manteniendo pose anim esencial
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.3f);
        // The telekinesis sound starts immediately here and fades out near the end, matching the
        // animation window.
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(0.6f);
        // The key object is activated before its FadeInScript is enabled, so the fade has a
        // visible object to act on.
        llavePlata.SetActive(true);
        llavePlata.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        llavePlata.GetComponent<tk2dSpriteAnimator>().Play("Illave_usar");
        yield return new WaitForSeconds(1.7f);
        SoundManager.PlayOneShot("event:/FX/Objetos/LlavePlata", true);
        yield return new WaitForSeconds(1.6f);
        llavePlata.GetComponent<FadeOutScript>().enabled = true;
        // The sello opening animation starts in the same frame as the key's fade-out.
        selloMaranaScript.GetComponent<tk2dSpriteAnimator>().Play("SelloMaranaAbre");
        yield return new WaitForSeconds(0.8f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        // From this point Reset and CogerOvilloMarana choose "OvilloDorado" as the accepted
        // object.
        Settings.sceneryObjects["SelloMarana"].SetStatus("COMBINADO_CON_ILLAVE");
        // Gives control back to the player. These flags are not set anywhere in this class, so
        // they are expected to have been locked before UsarSello was called.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
        selloMaranaScript.SetUsableWithObject("OvilloDorado");
        selloMaranaScript.doing = false;
        selloMaranaScript.ready = true;
    }

    /// <summary>
    /// Shared opening, then an optional long scene when the Bisabuela status is "DIALOGO8", then
    /// the door opening, the player walking through, and the scenery switch selected by
    /// TransporteMarana.
    /// </summary>
    private IEnumerator UsarOvilloDoradoSub() {
        // Set at the start and cleared only in AbrirPortalSub's else branch. It stays true when
        // this coroutine ends.
        Globals.teletransporteEscenario = true;
        Globals.SetIdleRight();
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(1.5f);
        // Aparición del ovillo en el sello
        ovilloSello.transform.localPosition = ovilloSello.GetComponent<MovingScript>().from;
        ovilloSello.SetActive(true);
        ovilloSello.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloSello.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        // The OvilloDorado leaves the inventory before any branch, so it is gone whichever path
        // follows.
        Settings.inventoryObjects.Remove("OvilloDorado");
        // Records whether the long scene ran. Only the Jardines branch passes it on, to
        // ovilloJardinesScript.Regresar.
        bool dialogo9 = false;
        if ("DIALOGO8".Equals(Settings.sceneryObjects["Bisabuela"].Status)) {
            dialogo9 = true;
            dorotea.Dialogo9();
            // WaitWhile checks the lambda each frame and resumes once dorotea.dialogo9Sub becomes
            // false.
            yield return new WaitWhile(() => dorotea.dialogo9Sub);
            SoundManager.PlayOneShot3D("event:/FX/Escenarios/Marana/RelojMaranaCampanada_3D", Globals.caminante.transform.position, 0.38f);
            Globals.SetIdle();
            yield return new WaitForSeconds(1f);
            // Comienza la presencia del Sonador niño
            sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/RightR");
            yield return new WaitForSeconds(0.5f);
            // Comentario de Sonador niño
            PersonajeScript sonPersonajeScript = sonadorNino.GetComponent<PersonajeScript>();
            // The shared character entry gets its textId before Execute, and the coroutine then
            // waits until the dialogue interface is inactive.
            Settings.characters["SonadorNino"].textId = "text:/DSONNMAR2B";
            sonPersonajeScript.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            // La sombra de Sonador niño se desvanece
            sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            yield return new WaitForSeconds(1.1f);
            sonadorNino.SetActive(false);
            // Caminante sube
            NavegacionScript.forcedNavigation = true;
            NavegacionScript.forceUp = true;
            yield return new WaitForSeconds(3.8f);
            NavegacionScript.forceUp = false;
            yield return new WaitForSeconds(0.5f);
            // Cronopason is placed 0.46 units above the player's origin, in the player's local
            // space.
            cronopason.transform.SetParent(Globals.caminante.transform);
            cronopason.transform.localPosition = new Vector2(0, 0.46f);
            cronopason.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Objetos/Cronopason", true);
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/Up/Front");
            yield return new WaitForSeconds(1f);
            Globals.caminanteAnimator.Play("HandsUp");
            yield return new WaitForSeconds(1.5f);
            // The player's current objetoInventario is swapped for cronopason so
            // GetInventoryObjectUp works on it. The coroutine waits until cronopason deactivates,
            // then restores the previous value.
            var provObjetoInventario = Globals.caminanteScript.objetoInventario;
            Globals.caminanteScript.objetoInventario = cronopason;
            Globals.caminanteScript.GetInventoryObjectUp(null, "Cronopason", new Vector2(0, -0.14f));
            yield return new WaitWhile(() => cronopason.activeSelf);
            Globals.caminanteScript.objetoInventario = provObjetoInventario;
            // Reparented before being added to the inventory so it no longer follows the player.
            cronopason.transform.SetParent(selloMarana.transform);
            Settings.inventoryObjects.Add("Cronopason");
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("HandsDown");
            yield return new WaitForSeconds(1f);
            NavegacionScript.forcedNavigation = true;
            NavegacionScript.forceDown = true;
            yield return new WaitForSeconds(3.8f);
            NavegacionScript.forceDown = false;
            BarraSuperiorScript barraSup = Globals.barraOpciones.GetComponent<BarraSuperiorScript>();
            // Aparición
            barraSup.buttons[0].GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0f);
            barraSup.buttons[0].GetComponent<FadeInScript>().enabled = false;
            barraSup.buttons[1].GetComponent<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0f);
            barraSup.buttons[1].GetComponent<FadeInScript>().enabled = false;
            // The flag is set before AbrirCripta and before the bar is shown.
            Settings.mementoMori = true;
            ascensorScript.AbrirCripta();
            StartCoroutine(barraSup.Show());
            // Waits out the bar's slide plus a 0.1 s margin; for example, a duration of 0.5 gives
            // 0.6 s.
            yield return new WaitForSeconds(barraSup.canvasObject.GetComponent<MovingScript>().duration + 0.1f);
            // Aparición funciones botón Pedernal y Vestido de paseo
            barraSup.buttons[0].GetComponent<FadeInScript>().enabled = true;
            barraSup.buttons[1].GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            // Colour cycling starts only after the 0.6 s fade-in has had time to finish.
            barraSup.buttons[0].GetComponent<FadeBetweenColors>().enabled = true;
            barraSup.buttons[1].GetComponent<FadeBetweenColors>().enabled = true;
            // Clip 56 -Memento Mori
            sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/RightR");
            yield return new WaitForSeconds(0.5f);
            // Comentario de Sonador niño
            sonPersonajeScript = sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONNMAR3";
            sonPersonajeScript.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            // Suspensión de efecto de parpadeo en vestido de paseo, de momento
            // Desaparición sonador
            barraSup.buttons[0].GetComponent<FadeBetweenColors>().enabled = false;
            barraSup.buttons[0].GetComponent<tk2dSprite>().color = Color.white;
            barraSup.buttons[1].GetComponent<FadeBetweenColors>().enabled = false;
            barraSup.buttons[1].GetComponent<tk2dSprite>().color = Color.white;
            sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            yield return new WaitForSeconds(1.1f);
            sonadorNino.SetActive(false);
            // Hide is started but not awaited, so the rest of the sequence runs while the bar
            // slides away.
            StartCoroutine(barraSup.Hide());
        }
        // Both paths join here: with or without the long scene, the door sequence follows.
        Globals.caminanteAnimator.Play("Look/Down/RightR");
        yield return new WaitForSeconds(0.5f);
        // El ovillo abre la puerta
        SoundManager.PlayOneShot("event:/FX/Objetos/OvilloDorado/MadejaDeshaciendose", true);
        ovilloSello.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_abrirPuerta");
        yield return new WaitForSeconds(0.8f);
        // Comienzo de efecto visual de puerta de luz
        puertaDimensional.SetActive(true);
        puertaDimensional.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        yield return new WaitForSeconds(3f);
        Globals.SetIdleRight();
        // The ovillo rolls back while its MovingScript is enabled, for 0.8 + 0.6 = 1.4 s, fading
        // out during the last 0.6 s.
        ovilloSello.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAtras");
        ovilloSello.GetComponent<MovingScript>().enabled = true;
        yield return new WaitForSeconds(0.8f);
        ovilloSello.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        ovilloSello.GetComponent<MovingScript>().enabled = false;
        ovilloSello.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        // Caminante entra en la puerta
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceRight = true;
        yield return new WaitForSeconds(0.8f);
        NavegacionScript.forceRight = false;
        NavegacionScript.forceUp = true;
        yield return new WaitForSeconds(0.6f);
        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        NavegacionScript.forceUp = false;
        yield return new WaitForSeconds(0.5f);
        // Cierre efecto puerta dimensional
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensional.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetActive(false);
        yield return new WaitForSeconds(1f);
        // ACCESO A ESCENARIOS LUMÍNICOS
        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // The scenery being left is reset before Settings.scenery is overwritten.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        // The destination comes from the TransporteMarana status written by AbrirPortalSub. Each
        // branch marks its PuertaDimensional key "CERRADO", moves the player, sets and Inits the
        // new scenery, then calls Regresar. If none of the five strings match, only the Reset
        // above has run.
        if ("TransporteMaranaJardines" .Equals(Settings.sceneryObjects["TransporteMarana"].Status)) {
            Settings.sceneryObjects["PuertaDimensionalJardines"].SetStatus("CERRADO");
            Globals.caminante.transform.position = posicionCuevaJardines.position;
            Settings.scenery = "Antano/Jardines/Cueva";
            EscenariosScript.dictionary[Settings.scenery].Init();
            ovilloJardinesScript.Regresar(dialogo9);
        }
        else if ("TransporteMaranaRemanso".Equals(Settings.sceneryObjects["TransporteMarana"].Status)) {
            Settings.sceneryObjects["PuertaDimensionalRemanso"].SetStatus("CERRADO");
            Globals.caminante.transform.position = posicionRemanso.position;
            Settings.scenery = "Forestal/Remanso/Exterior";
            EscenariosScript.dictionary[Settings.scenery].Init();
            monolitoRemansoScript.Regresar();
        }
        else if ("TransporteMaranaFaro".Equals(Settings.sceneryObjects["TransporteMarana"].Status)) {
            Settings.sceneryObjects["PuertaDimensionalFaro"].SetStatus("CERRADO");
            Globals.caminante.transform.position = posicionFaro.position;
            Settings.scenery = "Rocosa/Faro/ExteriorArriba";
            EscenariosScript.dictionary[Settings.scenery].Init();
            monolitoFaroScript.Regresar();
        }
        else if ("TransporteMaranaOasis".Equals(Settings.sceneryObjects["TransporteMarana"].Status)) {
            Settings.sceneryObjects["PuertaDimensionalOasis"].SetStatus("CERRADO");
            Globals.caminante.transform.position = posicionOasis.position;
            Settings.scenery = "Desertica/Oasis/Islote";
            EscenariosScript.dictionary[Settings.scenery].Init();
            monolitoOasisScript.Regresar();
        }
        else if ("TransporteMaranaZonaQue".Equals(Settings.sceneryObjects["TransporteMarana"].Status)) {
            Settings.sceneryObjects["PuertaDimensionalZonaQue"].SetStatus("CERRADO");
            Globals.caminante.transform.position = posicionZonaQue.position;
            Settings.scenery = "Nevada/ZonaQue/Exterior";
            EscenariosScript.dictionary[Settings.scenery].Init();
            monolitoZonaQueScript.Regresar();
        }
        // Only the sello flags are restored here. Interaction lock, navigation and
        // teletransporteEscenario are left as they are.
        selloMaranaScript.doing = false;
        selloMaranaScript.ready = true;
    }

    /// <summary>
    /// origen is stored as the TransporteMarana status, whatever it is. Only the five known values
    /// also register a first visit.
    /// </summary>
    public void AbrirPortal(string origen) {
        StartCoroutine(AbrirPortalSub(origen));
    }

    private IEnumerator AbrirPortalSub(string origen) {
        // The ovillo is hidden while the black filter fades out, and shown again as it rolls in.
        ovilloMarana.SetInteractiveAndVisibleOnScenery(false);
        // Cambio de la posición de la puerta
        selloMaranaScript.GetComponent<tk2dSpriteAnimator>().Play("SelloMaranaAbierto");
        // Oscurecimiento
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        // The filter gets 0.6 s to fade before it is deactivated.
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        // Cambio de escenario previo
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        // Pausa desnecesaria
        yield return new WaitForSeconds(1f);
        // Comienzo de efecto visual de puerta de luz
        puertaDimensional.SetActive(true);
        puertaDimensional.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        yield return new WaitForSeconds(3f);
        // Aparición del ovillo
        ovilloMarana.objetoEscenario.transform.localPosition = ovilloMarana.objetoEscenario.GetComponent<MovingScript>().from;
        ovilloMarana.SetInteractiveAndVisibleOnScenery(true);
        ovilloMarana.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        ovilloMarana.SetVisibleOnScenery(true);
        ovilloMarana.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAdelante");
        ovilloMarana.objetoEscenario.GetComponent<MovingScript>().enabled = true;
        yield return new WaitForSeconds(1.25f);
        // Quietud del ovillo
        ovilloMarana.objetoEscenario.GetComponent<MovingScript>().enabled = false;
        ovilloMarana.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloMarana.SetInteractiveOnScenery(true);
        // With the ovillo lying at the sello, the sello accepts nothing until CogerOvilloMarana
        // picks the ovillo up.
        selloMaranaScript.SetUsableWithObject(null);
        // "SELLO" is not "RECOGIDO", so Reset will show the ovillo again and IsEssenceActive stays
        // false.
        Settings.sceneryObjects["OvilloDoradoMarana"].SetStatus("SELLO");
        // Caminante baja en lugar de subir
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceDown = true;
        // Aparición de caminante
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.9f);
        NavegacionScript.forceDown = false;
        yield return new WaitForSeconds(0.5f);
        // Cierre efecto puerta dimensional
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensional.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetActive(false);
        // Status de acceso a escenario lumínico
        Settings.sceneryObjects["TransporteMarana"].SetStatus(origen);
        // The ContainsKey test makes each origin count once. Its first arrival adds a key named
        // after origen with status "ON", refreshes the map and adds LOGRO_BABILONIA progress;
        // later arrivals skip this.
        if (origen.Equals("TransporteMaranaJardines") && !Settings.sceneryObjects.ContainsKey("TransporteMaranaJardines")) {
            Settings.sceneryObjects.Add("TransporteMaranaJardines", new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
            AchievementsManager.AddProgress("LOGRO_BABILONIA", "TransporteMaranaJardines");
        }
        else if (origen.Equals("TransporteMaranaRemanso") && !Settings.sceneryObjects.ContainsKey("TransporteMaranaRemanso")) {
            Settings.sceneryObjects.Add("TransporteMaranaRemanso", new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
            AchievementsManager.AddProgress("LOGRO_BABILONIA", "TransporteMaranaRemanso");
        }
        else if (origen.Equals("TransporteMaranaFaro") && !Settings.sceneryObjects.ContainsKey("TransporteMaranaFaro")) {
            Settings.sceneryObjects.Add("TransporteMaranaFaro", new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
            AchievementsManager.AddProgress("LOGRO_BABILONIA", "TransporteMaranaFaro");
        }
        else if (origen.Equals("TransporteMaranaOasis") && !Settings.sceneryObjects.ContainsKey("TransporteMaranaOasis")) {
            Settings.sceneryObjects.Add("TransporteMaranaOasis", new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
            AchievementsManager.AddProgress("LOGRO_BABILONIA", "TransporteMaranaOasis");
        }
        else if (origen.Equals("TransporteMaranaZonaQue") && !Settings.sceneryObjects.ContainsKey("TransporteMaranaZonaQue")) {
            Settings.sceneryObjects.Add("TransporteMaranaZonaQue", new ObjetoEstado("ON", true));
            Globals.interfazTextosLogros.GetComponent<InterfazTextosLogrosScript>().UpdateMap();
            AchievementsManager.AddProgress("LOGRO_BABILONIA", "TransporteMaranaZonaQue");
        }
        // Unless SelloMarana is already "COMBINADO_CON_ILLAVE", the sello closes, sonadorNino
        // speaks and the reloj sequence continues. That branch leaves the control flags untouched.
        if (!"COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects["SelloMarana"].Status)) {
            selloMaranaScript.GetComponent<tk2dSpriteAnimator>().Play("SelloMaranaCierra");
            yield return new WaitForSeconds(0.7f);
            // Comienza la presencia del Sonador niño
            sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);
            Globals.caminanteAnimator.Play("Look/RightR");
            yield return new WaitForSeconds(0.5f);
            // Comentario de Sonador niño
            PersonajeScript sonPersonajeScript = sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONNMAR1";
            sonPersonajeScript.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            // La sombra de Sonador niño se desvanece
            sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", sonadorNino.transform.position, sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
            yield return new WaitForSeconds(1.1f);
            sonadorNino.SetActive(false);
            // Ejecución de la continuación de la secuencia del reloj
            relojMaranaScript.FirstSequence();
        }
        else {
            // Clears the transfer flag set in UsarOvilloDoradoSub and gives control back.
            Globals.teletransporteEscenario = false;
            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;
        }
    }

    /// <summary>
    /// Pickup only counts while the inventory is below Globals.inventoryMax. With a full inventory
    /// nothing changes, and this method does not add to Settings.inventoryObjects itself.
    /// </summary>
    public void CogerOvilloMarana() {
        if (Settings.inventoryObjects.Count < Globals.inventoryMax) {
            // Once this is "RECOGIDO", Reset keeps the ovillo hidden and IsEssenceActive returns
            // true.
            Settings.sceneryObjects["OvilloDoradoMarana"].SetStatus("RECOGIDO");
            // Restores the accepted object that AbrirPortalSub and Reset cleared, using the same
            // status test as Reset.
            if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects["SelloMarana"].Status)) {
                selloMaranaScript.SetUsableWithObject("OvilloDorado");
            }
            else {
                selloMaranaScript.SetUsableWithObject("LlavePlata");
            }
        }
    }

    // FUNCIONES PARA LA ESENCIA
    public bool IsEssenceActive() {
        // True only after CogerOvilloMarana; the statuses "" and "SELLO" both give false.
        return "RECOGIDO".Equals(Settings.sceneryObjects["OvilloDoradoMarana"].Status);
    }
}
