/*
 * Runs one character's dialogue stages, stored as a status string in Settings.sceneryObjects under
 * ignoto.objectName and moving through DIALOGO2, DIALOGO3-5, DIALOGO9 and DIALOGO10-12. Talk picks
 * a text for the current status, advances the status and starts TalkSub. TalkSub zooms and pans
 * the camera, plays the dialogue, may hand over the EmblemaQue item, then restores the camera and
 * re-enables navigation. Update waits for dusk or night while the player is free to act, then
 * switches the status to DIALOGO9 and starts the EscenaBuhonero cutscene. Reset creates the
 * default status entries and makes the labyrinth entrance's "usar" action match its stored status.
 */
using System.Collections;
using UnityEngine;

public class IgnotoScript : MonoBehaviour, IObjetoDinamico {
    
    public ObjetoScript ignoto;
    public ObjetoScript entradaLaberinto;
    public ObjetoScript buhonero;
    public PersonajeScript dialogo;
    public GameObject emblema;
    public LuzScript ojoIzquierdo, ojoDerecho;
    public Transform posicionInicioBuhonero, posicionFinalBuhonero, posicionEscondite;
    public GameObject[] emblemas;
    public MovingScript corazonPrincesa;
    
    /// <summary>
    /// Texts shown in turn while the status is DIALOGO3-5, indexed by contDial3; dialogo10 works
    /// the same way with contDial10 under DIALOGO10-12.
    /// </summary>
    private readonly string[] dialogo3 = { "text:/DIGNQUE3", "text:/DIGNQUE4", "text:/DIGNQUE5" };
    private readonly string[] dialogo10 = { "text:/DIGNQUE10", "text:/DIGNQUE11", "text:/DIGNQUE12" };
    private tk2dSpriteAnimator buhoneroAnim;
    private PersonajeScript buhoneroDialogo;
    private SoundManager.SoundEvent sonidoPoderBuhonero;
    /// <summary>
    /// Neither counter is saved in Settings, so each cycle starts again from its first text
    /// whenever this component is created anew.
    /// </summary>
    private int contDial3, contDial10; // Número de diálogos del 3 al 5 realizados con este objeto (de 0 a 2)
    
    /// <summary>
    /// The default entry, DIALOGO2 with false, is added only when the key is missing, so a loaded
    /// status is never overwritten and repeated calls do nothing.
    /// </summary>
    public void RegisterStatus() {
        if (!Settings.sceneryObjects.ContainsKey(ignoto.objectName)) {
            Settings.sceneryObjects.Add(ignoto.objectName, new ObjetoEstado("DIALOGO2", false));
        }
    }
    
    public void Reset() {
        RegisterStatus();
        ignoto.RegisterStatus();
        entradaLaberinto.RegisterStatus();
        
        // The entrance is read by its literal key after the three RegisterStatus calls. The action
        // list is matched to the stored status in both directions, so a status other than ACTIVADO
        // removes "usar" again.
        if ("ACTIVADO".Equals(Settings.sceneryObjects["EntradaLaberinto"].Status)) {
            entradaLaberinto.objetoEscenarioScript.AddAction("usar");
        } else {
            entradaLaberinto.objetoEscenarioScript.RemoveAction("usar");
        }
    }
    
    private void Awake() {
        // The animator and the dialogue component are looked up once here, so the cutscene
        // coroutine can use them directly.
        buhoneroAnim = buhonero.objetoEscenario.GetComponentInChildren<tk2dSpriteAnimator>();
        buhoneroDialogo = buhonero.GetComponent<PersonajeScript>();
        sonidoPoderBuhonero = new SoundManager.SoundEvent(
            "Antano/Palacio/HabitacionOcaso",
            "event:/FX/Personajes/Buhonero/BuhoneroPoder_3D",
            SoundManager.SoundEvent.TYPE.ENTITY,
            1.0f
        );
        // The power sound is placed at posicionFinalBuhonero, the point the character walks to
        // before it plays the sound in EscenaBuhonero.
        SoundManager.Set3DAttributes(
            sonidoPoderBuhonero,
            posicionFinalBuhonero.position,
            buhonero.objetoEscenario.GetComponent<ProfundidadPersonajeScript>().offset
        );
    }
    
    /// <summary>
    /// Checked every frame. The cutscene can start only when no teleport, interaction lock, astral
    /// plane or invisibility is active, navigation is on, the status is DIALOGO2 or DIALOGO3-5, and
    /// the period is GameDusk or GameNight.
    /// </summary>
    private void Update() {
        // Ocaso de Antaño
        if (
            !Globals.teletransporteEscenario &&
            !InterfacesCaminanteScript.interactionLock &&
            NavegacionScript.navigation &&
            !CaminanteObjetosScript.planoAstral &&
            !CaminanteObjetosScript.invisible &&
            (
                "DIALOGO2".Equals(Settings.sceneryObjects[ignoto.objectName].Status) ||
                "DIALOGO3-5".Equals(Settings.sceneryObjects[ignoto.objectName].Status)
            ) &&
            (
                TimeScript.GetCurrentGamePeriod().Equals("GameDusk") ||
                TimeScript.GetCurrentGamePeriod().Equals("GameNight")
            )
        ) {
            // The status changes before the coroutine starts, so the check fails on the next frame
            // and the scene is started only once.
            Settings.sceneryObjects[ignoto.objectName].SetStatus("DIALOGO9", true, true);
            StartCoroutine(EscenaBuhonero());
        }
    }
    
    /// <summary>
    /// Each call shows one dialogue for the current status. Status and entrance changes apply at
    /// once, while the TalkSub coroutine they start is still running.
    /// </summary>
    public void Talk() {
        Globals.SetIdleUp();
        
        // On the first talk the character hands over the emblem through TalkSub(true). The talk
        // also moves the status to DIALOGO3-5 and activates the labyrinth entrance.
        if ("DIALOGO2".Equals(Settings.sceneryObjects[ignoto.objectName].Status)) {
            Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE2";
            StartCoroutine(TalkSub(true));
            Settings.sceneryObjects[ignoto.objectName].SetStatus("DIALOGO3-5", true, true);
            Settings.sceneryObjects["EntradaLaberinto"].SetStatus("ACTIVADO", true, true);
            entradaLaberinto.objetoEscenarioScript.AddAction("usar");
        } else if ("DIALOGO3-5".Equals(Settings.sceneryObjects[ignoto.objectName].Status)) {
            // Worked cycle: contDial3 0 shows DIGNQUE3 and becomes 1, then DIGNQUE4 and 2, then
            // DIGNQUE5 and (2+1)%3 = 0, which wraps back to DIGNQUE3.
            Settings.characters[ignoto.objectName].textId = dialogo3[contDial3];
            contDial3 = (contDial3 + 1) % dialogo3.Length;
            StartCoroutine(TalkSub());
        } else if ("DIALOGO9".Equals(Settings.sceneryObjects[ignoto.objectName].Status)) {
            Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE9";
            // The argument is evaluated before the entrance is set to ACTIVADO below. The emblem,
            // preceded by DIGNQUE9B, is therefore given only if the DIALOGO2 talk never happened,
            // as when dusk came first.
            StartCoroutine(
                TalkSub(
                    !"ACTIVADO".Equals(Settings.sceneryObjects["EntradaLaberinto"].Status),
                    "text:/DIGNQUE9B"
                )
            );
            Settings.sceneryObjects[ignoto.objectName].SetStatus("DIALOGO10-12", true, true);
            Settings.sceneryObjects["EntradaLaberinto"].SetStatus("ACTIVADO", true, true);
            entradaLaberinto.objetoEscenarioScript.AddAction("usar");
        } else if ("DIALOGO10-12".Equals(Settings.sceneryObjects[ignoto.objectName].Status)) {
            Settings.characters[ignoto.objectName].textId = dialogo10[contDial10];
            contDial10 = (contDial10 + 1) % dialogo10.Length;
            StartCoroutine(TalkSub());
        }
    }
    
    /// <summary>
    /// Shared by every Talk branch. With darEmblema false it only frames the camera around the
    /// dialogue. dialogoFinal is used only when darEmblema is true.
    /// </summary>
    private IEnumerator TalkSub(
        bool darEmblema = false,
        string dialogoFinal = null
    ) {
        // Se alejan las cámaras, activa diálogo y ojos
        Globals.zoomScript.Zoom(0.7f, .4f);
        Globals.SetIdleUp();
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        // The camera pan up by 0.6 is undone by the 0.25 move below, which is the same framing
        // EscenaBuhonero returns to.
        Globals.moveCamScript.Move(new Vector2(0, 0.6f), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        ActivarOjos();
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
        DesactivarOjos();
        
        // Se le da el emblema a César
        if (darEmblema) {
            if (dialogoFinal != null) {
                ActivarOjos();
                Settings.characters[ignoto.objectName].textId = dialogoFinal;
                dialogo.Execute();
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
                DesactivarOjos();
            }
            Globals.caminanteAnimator.Play("HandsUp"); // El caminante alza las manos
            yield return new WaitForSeconds(1.5f);
            // The emblem is attached to the caminante and swapped in as its inventory object for
            // the pick-up animation. aux keeps the previous object so it can be put back.
            emblema.transform.SetParent(Globals.caminante.transform);
            CaminanteScript caminanteScript = Globals.caminanteScript;
            GameObject aux = caminanteScript.objetoInventario;
            caminanteScript.objetoInventario = emblema;
            caminanteScript.GetInventoryObjectUp(null, "EmblemaQue", new Vector2(-0.01f, 0.02f));
            // The handover counts as finished when the emblem object is deactivated. Only then are
            // the old inventory object and the emblem's parent restored.
            yield return new WaitWhile(() => emblema.activeSelf);
            caminanteScript.objetoInventario = aux;
            emblema.transform.SetParent(transform);
            // The item name is added after the animation, once the emblem has returned under this
            // object.
            Settings.inventoryObjects.Add("EmblemaQue");
            yield return new WaitForSeconds(1.0f);
            Globals.caminanteAnimator.Play("HandsDown"); // El caminante baja las manos
            yield return new WaitForSeconds(1.0f);
        }
        
        // Se vuelven a mover las cámaras
        Globals.moveCamScript.Move(new Vector2(0, 0.25f), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        Globals.zoomScript.Zoom(1.0f, .4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        
        // Se habilita navegación
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        ignoto.objetoEscenarioScript.doing = false;
        ignoto.objetoEscenarioScript.ready = true;
    }
    
    // 10.5 (Ocaso)
    private IEnumerator EscenaBuhonero() {
        // Se aborta el diálogo del César
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();
        
        // Configuración inicial
        NavegacionScript.navigation = false;
        // maxDistance 0 and gotoObject false are set before the later auto-navigation to the
        // hiding spot.
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        Globals.SetIdleAuto(transform.position);
        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // The top bar is hidden only if it is open and not already closing. The 0.6 s wait comes
        // before the zoom starts.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing) {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }
        Globals.zoomScript.Zoom(0.7f, .4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        // The camera move gets the vector from the caminante to ignoto. For example, ignoto at (3,
        // 1) and the caminante at (1, 0) give (2, 1).
        float dx = ignoto.transform.position.x - Globals.caminante.transform.position.x;
        float dy = ignoto.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(dx, dy), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        
        // El César habla del emblema
        ActivarOjos();
        Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE1A";
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
        DesactivarOjos();
        
        // Se centran las cámaras de nuevo en el caminante
        Globals.moveCamScript.Move(new Vector2(0, 0.25f), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        
        // El caminante se esconde detrás de las cajas
        NavegacionScript.objectPos = posicionEscondite.position;
        NavegacionScript.gotoObject = true;
        NavegacionScript.autoNavigation = true;
        yield return new WaitWhile(() => NavegacionScript.autoNavigation);
        SoundManager.PlayOneShot("event:/FX/Personajes/Caminante/Sentarse", true);
        Globals.caminanteAnimator.Play("Sitting");
        // Frames ignoto's navigation point from the hidden caminante, with the same 0.6 upward
        // offset used in TalkSub.
        dx = ignoto.objetoEscenarioScript.navigationPoint.transform.position.x - Globals.caminante.transform.position.x;
        dy = ignoto.objetoEscenarioScript.navigationPoint.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(dx, dy + 0.6f), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        
        // Aparece el Buhonero
        buhonero.transform.position = posicionInicioBuhonero.position;
        buhonero.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        buhonero.SetVisibleOnScenery(true);
        PersonajeMovimientoScript movimiento = buhonero.GetComponent<PersonajeMovimientoScript>();
        movimiento.points[0] = posicionFinalBuhonero;
        movimiento.Reset();
        movimiento.enabled = true;
        buhonero.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        // The movement script turns itself off on arrival, which ends this wait. The same check is
        // reused when the Buhonero leaves.
        yield return new WaitWhile(() => movimiento.enabled);
        // A negative x scale mirrors the sprite horizontally. It is set back to Vector3.one before
        // the heart is received.
        buhonero.objetoEscenario.GetComponent<tk2dSprite>().scale = new Vector3(-1f, 1f, 1f);
        
        // El Buhonero habla con el caminante
        buhoneroAnim.Play("BuhoneroHablar");
        Settings.characters["BuhoneroAbismo"].textId = "text:/DBUHQUE1A";
        buhoneroDialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
        buhoneroAnim.Play("BuhoneroQuieto");
        
        // El César habla del poder del Buhonero
        if (InterfazDialogosScript.aborted) {
            InterfazDialogosScript.AddDialogToNotebook(
                "text:/DIGNQUE1B",
                ignoto.objetoEscenarioScript,
                dialogo.textColor
            );
        } else {
            ActivarOjos();
            Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE1B";
            dialogo.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
            DesactivarOjos();
        }
        
        // El Buhonero habla del poder del Buhonero
        if (InterfazDialogosScript.aborted) {
            InterfazDialogosScript.AddDialogToNotebook(
                "text:/DBUHQUE1B",
                buhonero.objetoEscenarioScript,
                buhoneroDialogo.textColor
            );
        } else {
            buhoneroAnim.Play("BuhoneroHablar");
            Settings.characters["BuhoneroAbismo"].textId = "text:/DBUHQUE1B";
            buhoneroDialogo.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
            buhoneroAnim.Play("BuhoneroQuieto");
        }
        
        // El Buhonero usa su poder
        yield return new WaitForSeconds(0.3f);
        SoundManager.StartEvent(sonidoPoderBuhonero, SoundManager.SoundEvent.MODE.IMMEDIATE);
        buhoneroAnim.Play("BuhoneroPoder");
        yield return new WaitForSeconds(1f);
        // The loop variable shadows the emblema field, so inside the loop it refers to each
        // element of emblemas.
        foreach (GameObject emblema in emblemas) {
            emblema.GetComponent<FadeInScript>().enabled = true;
        }
        yield return new WaitForSeconds(2f);
        foreach (GameObject emblema in emblemas) {
            emblema.GetComponent<FadeOutScript>().enabled = true;
        }
        yield return new WaitForSeconds(0.6f);
        SoundManager.StopEvent(sonidoPoderBuhonero, SoundManager.SoundEvent.MODE.FADE);
        buhoneroAnim.Play("BuhoneroQuieto");
        
        // El César habla del poder del Buhonero
        ActivarOjos();
        Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE1C";
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
        DesactivarOjos();
        
        // El Buhonero habla del poder del Buhonero
        if (InterfazDialogosScript.aborted) {
            InterfazDialogosScript.AddDialogToNotebook(
                "text:/DBUHQUE1C",
                buhonero.objetoEscenarioScript,
                buhoneroDialogo.textColor
            );
        } else {
            buhoneroAnim.Play("BuhoneroHablar");
            Settings.characters["BuhoneroAbismo"].textId = "text:/DBUHQUE1C";
            buhoneroDialogo.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
            buhoneroAnim.Play("BuhoneroQuieto");
        }
        
        // El César habla del poder del Buhonero
        if (InterfazDialogosScript.aborted) {
            InterfazDialogosScript.AddDialogToNotebook(
                "text:/DIGNQUE1D",
                ignoto.objetoEscenarioScript,
                dialogo.textColor
            );
        } else {
            ActivarOjos();
            Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE1D";
            dialogo.Execute();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
            DesactivarOjos();
        }
        
        // El Buhonero recibe un corazón de la princesa
        yield return new WaitForSeconds(0.3f);
        buhonero.objetoEscenario.GetComponent<tk2dSprite>().scale = Vector3.one;
        buhoneroAnim.Play("BuhoneroRecibir");
        yield return new WaitForSeconds(1f);
        // The heart fades in, then its MovingScript runs for 1.2 s before being disabled and faded
        // out.
        corazonPrincesa.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        corazonPrincesa.enabled = true;
        yield return new WaitForSeconds(1.2f);
        corazonPrincesa.enabled = false;
        corazonPrincesa.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        
        // El Buhonero se marcha
        movimiento.points[0] = posicionInicioBuhonero;
        movimiento.Reset();
        movimiento.enabled = true;
        yield return new WaitWhile(() => movimiento.enabled);
        buhonero.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        buhonero.SetVisibleOnScenery(false);
        
        // Se restablecen las cámaras
        ActivarOjos();
        Settings.characters[ignoto.objectName].textId = "text:/DIGNQUE1E";
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf); // Se espera a que acabe el diálogo
        DesactivarOjos();
        
        Globals.moveCamScript.Move(new Vector2(0, 0.25f), 1f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);
        Globals.zoomScript.Zoom(1.0f, .4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);
        
        // Configuración final
        Globals.punteroScript.SetPuntero("Puntero");
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }
    
    // Enciende los ojos con una transición
    private void ActivarOjos() {
        // Both eyes get the same pair of colours: the first opaque, the second at alpha 192. The
        // only differences from DesactivarOjos are red 255 instead of 210 and a 0.25 transition
        // instead of 0.5.
        ojoIzquierdo.colors[0] = new Color32(255, 160, 255, 255);
        ojoIzquierdo.colors[1] = new Color32(255, 160, 255, 192);
        ojoIzquierdo.transition[0] = 0.25f;
        ojoIzquierdo.transition[1] = 0.25f;
        ojoDerecho.colors[0] = new Color32(255, 160, 255, 255);
        ojoDerecho.colors[1] = new Color32(255, 160, 255, 192);
        ojoDerecho.transition[0] = 0.25f;
        ojoDerecho.transition[1] = 0.25f;
    }

    // Apaga los ojos con una transición
    private void DesactivarOjos() {
        // Same layout as ActivarOjos with a lower red channel and a slower 0.5 transition.
        ojoIzquierdo.colors[0] = new Color32(210, 160, 255, 255);
        ojoIzquierdo.colors[1] = new Color32(210, 160, 255, 192);
        ojoIzquierdo.transition[0] = 0.5f;
        ojoIzquierdo.transition[1] = 0.5f;
        ojoDerecho.colors[0] = new Color32(210, 160, 255, 255);
        ojoDerecho.colors[1] = new Color32(210, 160, 255, 192);
        ojoDerecho.transition[0] = 0.5f;
        ojoDerecho.transition[1] = 0.5f;
    }
}
