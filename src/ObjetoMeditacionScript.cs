/*
 * Controls the essence marker laid over a scenery object and the extraction it offers.
 * RegisterStatus links it to an ObjetoScript and creates the shared Settings.essenceObjects entry
 * keyed by meditationObjectName, and StartMeditation and EndMeditation fade the marker, its
 * effects and its aura in and out. Mouse handlers branch on tipoEsencia: an 'abierta' or
 * 'sincronizada' click runs ExtractEssence, which flies the essence sprite to the walker, adds the
 * stored amount to the player's essences and zeroes it, while 'hilada' replays the scenery
 * object's sounds. A click takes InterfacesCaminanteScript.interactionLock, and the disabling flag
 * keeps Update from starting a second shutdown while one is running.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// Extension for a scenery object with <c>ObjetoScript</c> where a player may extract essence or forge the object (Essence Storage).
/// </summary>
public class ObjetoMeditacionScript : MonoBehaviour
{
    /// <summary>
    /// Flying essence sprite for ExtractEssence; when it is null, Awake leaves esenciaAnim and
    /// movimiento unset, and ExtractEssence uses both.
    /// </summary>
    public GameObject esenciaObj;
    public GameObject efectos;
    public GameObject efectoForjado;
    public GameObject aura;
    public string esencia;
    /// <summary>
    /// Starting essence amount, copied into the shared entry as both amount and initialAmount only
    /// when RegisterStatus first creates it.
    /// </summary>
    public int cantidad;

    /// <summary>
    /// Checked first by IsReady; ObjetoNoche clears it while the object is hidden by time of day
    /// and sets it when the object is shown.
    /// </summary>
    [HideInInspector]
    public bool ready = true;
    public bool cloneSprite;
    public bool clonePosition;
    public bool readyWhenNotVisible;

    public UnityEvent customCallback;
    public UnityEvent extractCallback;
    /// <summary>
    /// Values handled are 'abierta', 'sincronizada', 'cerrada', 'hilada' and 'custom'; change it
    /// through SetTipoEsencia so the clip names follow.
    /// </summary>
    [HideInInspector]
    public string tipoEsencia;
    [HideInInspector]
    public string tipoEsenciaInicial;
    private ObjetoScript objScript;
    private GameObject objetoEscenario;
    private tk2dSprite sprite;
    private tk2dSprite spriteEscenario;
    private tk2dSpriteAnimator anim;
    private tk2dSpriteAnimator esenciaAnim;
    private MovingScript movimiento;
    private Collider2D box;
    /// <summary>
    /// Makes OnMouseOver's setup run once per hover; it is cleared on exit, on click and by
    /// EndMeditation(true).
    /// </summary>
    private bool mouseIn;
    /// <summary>
    /// True while Disable or ExtractEssence winds the marker down, so a zero amount does not start
    /// Disable again on every frame.
    /// </summary>
    private bool disabling;
    private Vector3 auxPos;
    private string normal;
    private string mouseover;
    private string click;

    void Awake()
    {
        mouseIn = false;
        sprite = GetComponent<tk2dSprite>();
        box = GetComponent<Collider2D>();
        anim = efectos.GetComponent<tk2dSpriteAnimator>();
        // objScript must already be set by RegisterStatus, so RegisterStatus has to run before
        // this component wakes.
        objetoEscenario = objScript.objetoEscenario;
        // The sprite copied by cloneSprite is the one on the ObjetoEscenarioScript found under
        // this object's parent.
        spriteEscenario = transform.parent.GetComponentInChildren<ObjetoEscenarioScript>().GetComponent<tk2dSprite>();
        if (esenciaObj != null)
        {
            esenciaAnim = esenciaObj.GetComponent<tk2dSpriteAnimator>();
            movimiento = esenciaObj.GetComponent<MovingScript>();
            // Remembers the essence sprite's resting position; ExtractEssence moves it back there
            // before each flight.
            movimiento.from = esenciaObj.transform.localPosition;
        }
        // Fills the clip names from whatever tipoEsencia holds now; a value outside the handled
        // kinds leaves them unchanged.
        SetEssenceAnimations();
    }

    /// <summary>
    /// Adds the essence to the list of essences found by the player, so it can be stored in the essence storage chests.
    /// </summary>
    /// <param name="os">The <c>ObjetoScript</c> to extract the essence from.</param>
    public void RegisterStatus(ObjetoScript os)
    {
        objScript = os;
        // Only the first registration of a name creates its entry, so an amount already zeroed by
        // extraction survives later calls, which only relink objScript.
        if (!Settings.essenceObjects.ContainsKey(objScript.meditationObjectName))
        {
            Settings.essenceObjects.Add(objScript.meditationObjectName, new EsenciaEstado());
            Settings.essenceObjects[objScript.meditationObjectName].essence = esencia != null ? esencia : "";
            Settings.essenceObjects[objScript.meditationObjectName].amount = cantidad;
            Settings.essenceObjects[objScript.meditationObjectName].initialAmount = cantidad;
            Settings.essenceObjects[objScript.meditationObjectName].synchronized = false;
            SetTipoEsencia(tipoEsenciaInicial);
        }
    }

    /// <summary>
    /// Determines if this essence object is ready to be extracted on the current scene.
    /// </summary>
    /// <returns><c>true</c> if this essence can be extracted. Otherwise, <c>false</c>.</returns>
    public bool IsReady()
    {
        // Checks run in order: ready flag, 'custom', listened, visibility, remaining amount, then
        // the dynamic object. Example: a visible, listened 'hilada' marker with amount 0 still
        // passes the amount check.
        if (!ready)
        {
            return false;
        }
        if (tipoEsencia.Equals("custom"))
        {
            return true;
        }
        // The scenery object's shared status must be marked listened before any kind other than
        // 'custom' becomes available.
        if (!Settings.sceneryObjects[objScript.objectName].listened)
        {
            return false;
        }
        if (objScript.IsVisibleOnScenery() || readyWhenNotVisible)
        {
            if (!tipoEsencia.Equals("hilada") && Settings.essenceObjects[objScript.meditationObjectName].amount == 0)
            {
                return false;
            }
            // With no dynamic object, or one lacking an IEsenciaDinamica component, the result is
            // true; otherwise that component's IsEssenceActive decides.
            return objScript.objetoDinamico == null || objScript.objetoDinamico.GetComponent<IEsenciaDinamica>() == null ? true : objScript.objetoDinamico.GetComponent<IEsenciaDinamica>().IsEssenceActive();
        }
        return false;
    }

    /// <summary>
    /// Unity method called every frame. Checks whether or not to clone the sprite or position of the object of the first essence, and make sure that all essence objects are disabled when their essence is fully extracted.
    /// </summary>
	private void Update()
    {
        // Follows the scenery sprite's current frame every frame, so the marker matches its
        // animation.
        if (cloneSprite)
        {
            sprite.spriteId = spriteEscenario.spriteId;
        }
        if (clonePosition)
        {
            // Copies the scenery object's local x and y but keeps this marker's own z, the depth
            // SetProfundidad set.
            auxPos = transform.localPosition;
            auxPos.x = objetoEscenario.transform.localPosition.x;
            auxPos.y = objetoEscenario.transform.localPosition.y;
            auxPos.z = transform.localPosition.z;
            transform.localPosition = auxPos;
        }
        // Watched only while an interaction holds the lock, so an amount emptied during that
        // interaction closes the marker.
        if (!disabling && InterfacesCaminanteScript.interactionLock)
        {
            if (tipoEsencia.Equals("abierta") || tipoEsencia.Equals("sincronizada"))
            {
                if (Settings.essenceObjects[objScript.meditationObjectName].amount == 0)
                {
                    disabling = true;
                    StartCoroutine(Disable());
                }
            }
        }
    }

	private IEnumerator Disable()
    {
		// Plays the click clip, fades out through EndMeditation(false), then deactivates after the
		// same 1.1 seconds EndMeditation waits; interactionLock is not released here.
		anim.Play(click);
        StartCoroutine(EndMeditation(false));
        yield return new WaitForSeconds(1.1f);
        disabling = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fires when the mouse is over the scenery object. Changes the mouse pointer and shows the accompanying <c>Identificacion</c>.
    /// </summary>
	private void OnMouseOver()
    {
        if (!mouseIn && !InterfacesCaminanteScript.interactionLock)
        {
            mouseIn = true;
            Globals.mouseOverObject = true;
            // Open and synchronized markers swap the slow heartbeat event for the fast one while
            // hovered; OnMouseExit swaps them back.
            if (tipoEsencia.Equals("abierta") || tipoEsencia.Equals("sincronizada"))
            {
                SoundManager.PauseEvent(InterfacesCaminanteScript.latidoEsenciaAbierta);
                SoundManager.ResumeEvent(InterfacesCaminanteScript.latidoEsenciaAbiertaRapido);
                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/MEDITACION_EXTRAER", null, 0)[0, 0];
                Globals.interfazIdentificacion.SetActive(true);
            }
            else if (tipoEsencia.Equals("cerrada"))
            {
                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/MEDITACION_ERROR", null, 0)[0, 0];
                Globals.interfazIdentificacion.SetActive(true);
            }
            else if (tipoEsencia.Equals("hilada"))
            {
                Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/MEDITACION_ESCUCHAR", null, 0)[0, 0];
                Globals.interfazIdentificacion.SetActive(true);
            }
            // Every kind, 'custom' included, plays its hover clip and sets the detection pointer,
            // even when no label was shown.
            anim.Play(mouseover);
            Globals.punteroScript.SetPunteroExt("Puntero-detecta");
        }
    }

    /// <summary>
    /// Fires when the mouse stops hovering a scenery object. Changes the mouse pointer and hides the accompanying <c>Identificacion</c>.
    /// </summary>
	private void OnMouseExit()
    {
        // Ignored while the lock is held; the click handler clears mouseIn and hides the label
        // itself.
        if (!InterfacesCaminanteScript.interactionLock)
        {
            mouseIn = false;
            Globals.mouseOverObject = false;
            Globals.interfazIdentificacion.SetActive(false);
            if (tipoEsencia.Equals("abierta") || tipoEsencia.Equals("sincronizada"))
            {
                SoundManager.PauseEvent(InterfacesCaminanteScript.latidoEsenciaAbiertaRapido);
                SoundManager.ResumeEvent(InterfacesCaminanteScript.latidoEsenciaAbierta);
            }
            anim.Play(normal);
        }
    }

    /// <summary>
    /// Fires when the mouse clicks on the scenery object. Triggers the essence extraction process.
    /// </summary>
	private IEnumerator OnMouseUpAsButton()
	{
        // Unity runs this handler as a coroutine because it returns IEnumerator, which lets the
        // 'hilada' and error branches wait between steps.
        if (!InterfacesCaminanteScript.interactionLock)
        {
            mouseIn = false;
            Globals.mouseOverObject = false;
            Globals.interfazIdentificacion.SetActive(false);
            // Taken before branching; the extraction, 'hilada' and error paths release it when
            // they finish.
            InterfacesCaminanteScript.interactionLock = true;
            if (tipoEsencia.Equals("custom"))
            {
                SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
                customCallback.Invoke();
                // After the custom callback, the marker closes itself only if the shared amount is
                // still above 0.
                if (Settings.essenceObjects[objScript.meditationObjectName].amount > 0)
                {
                    disabling = true;
                    StartCoroutine(Disable());
                }
            }
            else if ((tipoEsencia.Equals("abierta") || tipoEsencia.Equals("sincronizada")) && Settings.essenceObjects[objScript.meditationObjectName].amount > 0)
            {
                SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
                StartCoroutine(ExtractEssence());
            }
            else if (tipoEsencia.Equals("hilada"))
            {
                SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
                anim.Play(click);
                yield return new WaitForSeconds(0.33f);
                Globals.punteroScript.SetPuntero("Puntero-espera");
                ObjetoEscucharScript objEscuchar = objetoEscenario.GetComponent<ObjetoEscucharScript>();
                // Plays each sound of the scenery object's ObjetoEscucharScript in turn, waiting
                // duraciones[i] seconds, so duraciones needs at least as many entries as sonidos.
                // Example: two sounds use clips EsenciasHiladaPlay0 and EsenciasHiladaPlay1.
                for (int i = 0; i < objEscuchar.sonidos.Length; i++)
                {
                    anim.Play("EsenciasHiladaPlay" + i);
                    SoundManager.PlayOneShot(objEscuchar.sonidos[i], true);
                    yield return new WaitForSeconds(objEscuchar.duraciones[i]);
                }
                anim.Play(normal);
                InterfacesCaminanteScript.interactionLock = false;
            }
            else
            {
                // Closed markers and open ones already emptied land here: error sound, click clip,
                // then the lock is released.
                SoundManager.PlayOneShot("event:/FX/Interfaz/Esencias/EsenciaError", true);
                anim.Play(click);
                yield return new WaitForSeconds(0.33f);
                anim.Play(normal);
                InterfacesCaminanteScript.interactionLock = false;
            }
        }
    }

    /// <summary>
    /// Extracts the essence from the object, with the respective animations.
    /// </summary>
    /// <returns>Yields.</returns>
    private IEnumerator ExtractEssence()
    {
        // The essence name selects the sound event and the essence sprite's clip, and is passed to
        // achievement progress.
        string essence = Settings.essenceObjects[objScript.meditationObjectName].essence;
        // Set first so Update does not start Disable once the amount is zeroed further down.
        disabling = true;
        SoundManager.PauseEvent(InterfacesCaminanteScript.latidoEsenciaAbiertaRapido);
        SoundManager.ResumeEvent(InterfacesCaminanteScript.latidoEsenciaAbierta);
        SoundManager.PlayOneShot("event:/FX/Esencias/" + essence, true);
        anim.Play(click);
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // Resets the sprite to its resting spot and holds its first frame paused while it fades
        // in.
        esenciaObj.transform.localPosition = movimiento.from;
        esenciaObj.SetActive(true);
        esenciaAnim.PlayFromFrame(essence, 0);
        esenciaAnim.Pause();
        esenciaObj.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Target is the walker's world position minus this marker's, raised by 0.15 units.
        movimiento.to = Globals.caminante.transform.position - transform.position + new Vector3(0f, 0.15f, 0f);
        // Duration is set to the from-to distance, so a target 2 units away gives a duration of 2.
        movimiento.duration = Vector2.Distance(movimiento.from, movimiento.to);
        movimiento.enabled = true;
        // The paused clip resumes halfway through the flight and is then waited out for its frame
        // count divided by its fps.
        yield return new WaitForSeconds(movimiento.duration / 2f);
        esenciaAnim.Resume();
        yield return new WaitForSeconds(esenciaAnim.CurrentClip.frames.Length / esenciaAnim.CurrentClip.fps);
        movimiento.enabled = false;
        esenciaObj.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        esenciaObj.SetActive(false);
        // Added before the entry is zeroed below, and extractCallback also still sees the old
        // amount.
        Settings.AddEssence(essence, Settings.essenceObjects[objScript.meditationObjectName].amount);
        if (extractCallback != null)
        {
            extractCallback.Invoke();
        }
        // Zeroing makes IsReady false for every kind but 'hilada' and 'custom', and later
        // registrations do not refill it.
        Settings.essenceObjects[objScript.meditationObjectName].amount = 0;
        // EndMeditation(false) only fades; this coroutine waits the same 1.1 seconds, releases the
        // lock and deactivates the marker itself.
        StartCoroutine(EndMeditation(false));
        yield return new WaitForSeconds(1.1f);
        InterfacesCaminanteScript.interactionLock = false;
        disabling = false;
        gameObject.SetActive(false);
        AchievementsManager.AddProgress("LOGRO_ESENCIAS", essence);
        AchievementsManager.AddProgress("LOGRO_ESENCIAS_PNJS", essence);
        Settings.autosave = true;
    }

    /// <summary>
    /// Moves the marker in front by depth and fades it in while the forging effect plays for 1.5
    /// seconds, then hides the effect.
    /// </summary>
    public IEnumerator ForgeObjectEffect()
    {
        SetProfundidad();
        GetComponent<FadeInScript>().enabled = true;
        efectoForjado.SetActive(true);
        efectoForjado.GetComponent<tk2dSpriteAnimator>().Play("ForjadoObjeto");
        yield return new WaitForSeconds(1.5f);
        efectoForjado.SetActive(false);
        yield break;
    }

    public IEnumerator StartMeditation()
    {
        SetProfundidad();
        anim.Play(normal);
        efectos.SetActive(true);
        aura.SetActive(true);
        GetComponent<FadeInScript>().enabled = true;
        efectos.GetComponent<FadeInScript>().enabled = true;
        aura.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.1f);
        // The collider is enabled only after the 1.1-second fade, so the marker cannot be clicked
        // while appearing; without a collider this is skipped.
        if (box != null)
        {
            box.enabled = true;
        }
        yield break;
    }

    private void SetProfundidad()
    {
        Vector3 pos = transform.localPosition;
        // Places the marker 100 units lower in z than the scenery object it covers, keeping its x
        // and y.
        pos.z = objetoEscenario.transform.localPosition.z - 100;
        transform.localPosition = pos;
    }

    /// <summary>
    /// With disable true it deactivates the marker after the fade; with false the caller, Disable
    /// or ExtractEssence, does that.
    /// </summary>
    public IEnumerator EndMeditation(bool disable = true)
    {
        // The collider goes off first so the fading marker takes no more clicks.
        if (box != null)
        {
            box.enabled = false;
        }
        GetComponent<FadeOutScript>().enabled = true;
        efectos.GetComponent<FadeOutScript>().enabled = true;
        aura.GetComponent<FadeOutScript>().enabled = true;
        // Heartbeats stop only when disable is false and the walker reports no collectable
        // essences left. Example: disable true never stops them here.
        if (!(disable || Globals.caminante.GetComponent<InterfacesCaminanteScript>().CheckForCollectableEssences()))
        {
            SoundManager.StopEvent(InterfacesCaminanteScript.latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.StopEvent(InterfacesCaminanteScript.latidoEsenciaAbiertaRapido, SoundManager.SoundEvent.MODE.IMMEDIATE);
        }
        yield return new WaitForSeconds(1.1f);
        efectos.SetActive(false);
        aura.SetActive(false);
        if (disable)
        {
            mouseIn = false;
            Globals.mouseOverObject = false;
            gameObject.SetActive(false);
        }
        yield break;
    }

    public void SetTipoEsencia(string type)
    {
        tipoEsencia = type;
        SetEssenceAnimations();
    }

    private void SetEssenceAnimations()
    {
		string text = tipoEsencia;
		// Open and synchronized kinds share clips; 'cerrada' and 'hilada' reuse the normal clip
		// for mouseover, so hovering shows no change; an unhandled kind keeps the previous names.
		switch (text)
        {
            case "abierta":
			case "sincronizada":
				normal = "EsenciasAbiertas";
				mouseover = "EsenciasAbiertasMouseOver";
				click = "EsenciasAbiertasClick";
				break;
			case "cerrada":
				normal = "EsenciasCerradas";
				mouseover = "EsenciasCerradas";
				click = "EsenciasCerradasClick";
				break;
			case "hilada":
				normal = "EsenciasHiladas";
                mouseover = "EsenciasHiladas";
				click = "EsenciasHiladasClick";
                break;
            case "custom":
                normal = "transparent";
                mouseover = "transparent";
                click = "transparent";
                break;
        }
    }
}
