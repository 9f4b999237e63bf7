/*
 * Runs the Tarauma character: a talk state machine and a ring of statues that turn and are carved
 * in stages. All lasting state lives in Settings.sceneryObjects under string keys: the talk stage,
 * the name of the statue in the front slot, each statue's carving stage and each crypt
 * achievement. Reset must run first, because it registers those keys and builds the slot maps that
 * RotateTo, FixedUpdate and GetRotationDir read. TalkSub and SculptStatueSub run as coroutines on
 * this object, and both end by giving navigation and interaction back and deactivating it again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaraumaScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript tarauma;
    /// <summary>
    /// Dialogue runner that TalkSub and SculptStatueSub start after setting the Tarauma character's
    /// textId.
    /// </summary>
    public PersonajeScript dialogo;
    public tk2dSpriteAnimator animator;
    /// <summary>
    /// Statues on the ring. Index i names both statue i and slot i, whose position Reset reads from
    /// that statue. rotationDone uses the same indexing.
    /// </summary>
    public GameObject[] estatuas;
    /// <summary>
    /// Lamps switched off while the ring turns and flickered back on through the two children of
    /// their LuzMultipleScript.
    /// </summary>
    public GameObject[] luces;
    public GameObject efectoTransformacion;
    /// <summary>
    /// Where the walker is moved during the crypt scene. Its saved position is restored afterwards.
    /// </summary>
    public Transform cameraPoint;
    /// <summary>
    /// Distance per second that a statue travels toward its slot.
    /// </summary>
    public float speed;

    /// <summary>
    /// The first TaraumaScript to run Reset. Later calls do not replace it.
    /// </summary>
    private static TaraumaScript instance;

    /// <summary>
    /// Lines cycled in order during the DIALOGO2 stage.
    /// </summary>
    private readonly string[] dialogo2 =
    {
        "text:/DTARMAR2A",
        "text:/DTARMAR2B",
        "text:/DTARMAR2C"
    };

    /// <summary>
    /// Lines alternated once the DIALOGO11AB stage is reached.
    /// </summary>
    private readonly string[] dialogo11AB =
    {
        "text:/DTARMAR11A",
        "text:/DTARMAR11B"
    };

    /// <summary>
    /// Indices into dialogo2 and dialogo11AB. They are kept only on this instance, not in Settings,
    /// so a new instance starts again at the first line.
    /// </summary>
    private int contDial2;
    private int contDial11;

    /// <summary>
    /// Line spoken when a statue reaches its FINAL carving stage.
    /// </summary>
    private readonly Dictionary<string, string> dialogosTransformacion = new Dictionary<string, string>
    {
        { "EstatuaMinistrosCripta", "text:/DTARMAR8" },
        { "EstatuaReyCripta", "text:/DTARMAR5" },
        { "EstatuaForasteroCripta", "text:/DTARMAR7" },
        { "EstatuaReinaCripta", "text:/DTARMAR6" },
        { "EstatuaDemiurgosCripta", "text:/DTARMAR10" },
        { "EstatuaPrincipeCripta", "text:/DTARMAR3" },
        { "EstatuaSalvajesCripta", "text:/DTARMAR9" },
        { "EstatuaPrincesaCripta", "text:/DTARMAR4" }
    };
    /// <summary>
    /// Maps each crypt achievement key to the statue it carves one stage further. A statue can be
    /// the target of several keys: LogroCriptaGrabadosRey and LogroCriptaCoronaPiedra both map to
    /// EstatuaReyCripta.
    /// </summary>
    public static Dictionary<string, string> logrosCripta = new Dictionary<string, string>
    {
        { "LogroCriptaGrabadosRey", "EstatuaReyCripta"},
        { "LogroCriptaGrabadosReina", "EstatuaReinaCripta"},
        { "LogroCriptaGrabadosPrincipe", "EstatuaPrincipeCripta"},
        { "LogroCriptaGrabadosPrincesa", "EstatuaPrincesaCripta"},
        { "LogroCriptaCoronaPiedra", "EstatuaReyCripta"},
        { "LogroCriptaEspejoPiedra", "EstatuaReinaCripta"},
        { "LogroCriptaMascaraPiedra", "EstatuaPrincesaCripta"}
    };

    /// <summary>
    /// Text ids that must all be present in Settings.texts before CheckEngravings completes the
    /// achievement. The last two keys share the same list, so they always complete in the same
    /// call.
    /// </summary>
    public static Dictionary<string, string[]> engravings = new Dictionary<string, string[]>
    {
        { "LogroCriptaGrabadosRey", new string[] {"TPV_01ANT", "TPV_03ANT", "TSR_03ANT", "TSR_05ANT", "TSR_06ANT", "TSR_07ANT", "TSR_08ANT" } },
        { "LogroCriptaGrabadosReina", new string[] {"TPV_01ANT", "TPV_03ANT", "TSR_01ANT", "TSR_03ANT", "TSR_06ANT", "TSR_07ANT", "TSR_08ANT" } },
        { "LogroCriptaGrabadosPrincipe", new string[] {"TPV_09ANT", "TPV_11ANT", "TPV_13ANT", "TPV_15ANT" } },
        { "LogroCriptaGrabadosPrincesa", new string[] {"TPV_09ANT", "TPV_11ANT", "TPV_13ANT", "TPV_15ANT" } }
    };

    /// <summary>
    /// Achievement saved when a statue turns FINAL.
    /// </summary>
    private readonly Dictionary<string, string> equivalenciasLogros = new Dictionary<string, string>
    {
        { "EstatuaMinistrosCripta", "LOGRO_EST_MINISTROS" },
        { "EstatuaReyCripta", "LOGRO_EST_REY" },
        { "EstatuaForasteroCripta", "LOGRO_EST_FORASTERO" },
        { "EstatuaReinaCripta", "LOGRO_EST_REINA" },
        { "EstatuaDemiurgosCripta", "LOGRO_EST_DEMIURGOS" },
        { "EstatuaPrincipeCripta", "LOGRO_EST_PRINCIPE" },
        { "EstatuaSalvajesCripta", "LOGRO_EST_SALVAJES" },
        { "EstatuaPrincesaCripta", "LOGRO_EST_PRINCESA" }
    };

    /// <summary>
    /// Maps a statue name to the slot index it currently occupies. RotateLeft and RotateRight
    /// change it before FixedUpdate moves the statues.
    /// </summary>
    private Dictionary<string, int> posicion;
    /// <summary>
    /// Maps a slot index to its local position.
    /// </summary>
    private Vector3[] posiciones;

    /// <summary>
    /// Direction flags. While either is set, FixedUpdate animates the ring, and SculptStatueSub
    /// waits until both are cleared.
    /// </summary>
    private bool rotateLeft;
    private bool rotateRight;

    /// <summary>
    /// Statue that the rotation must bring to slot 0.
    /// </summary>
    private string rotateTo;

    /// <summary>
    /// Per-statue arrival flags for the current one-slot step.
    /// </summary>
    private bool[] rotationDone;

    private SoundManager.SoundEvent sonidoDesplazamientoEstatuas;

    public static TaraumaScript GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Adds default entries only for keys that are missing, so saved progress is kept. The default
    /// front statue must be the name of one of estatuas, because Reset looks it up in posicion.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("Tarauma"))
        {
            Settings.sceneryObjects.Add("Tarauma", new ObjetoEstado("DIALOGO1", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("EstatuaCripta"))
        {
            Settings.sceneryObjects.Add("EstatuaCripta", new ObjetoEstado("EstatuaMinistrosCripta", true));
        }

        foreach (GameObject statue in estatuas)
        {
            if (!Settings.sceneryObjects.ContainsKey(statue.name))
            {
                Settings.sceneryObjects.Add(statue.name, new ObjetoEstado("", true));
            }
        }

        foreach (string logro in logrosCripta.Keys)
        {
            if (!Settings.sceneryObjects.ContainsKey(logro))
            {
                Settings.sceneryObjects.Add(logro, new ObjetoEstado("", true));
            }
        }
    }

    /// <summary>
    /// Rebuilds the slot maps and turns the ring until the saved front statue is in slot 0. It then
    /// places every statue on its slot without animation and refreshes its sprite.
    /// </summary>
    public void Reset()
    {
        if (instance == null)
        {
            instance = this;
        }

        RegisterStatus();

        rotateLeft = false;
        rotateRight = false;

        // Slot i takes statue i's current local position, so the scene layout defines the ring.
        posiciones = new Vector3[estatuas.Length];
        posicion = new Dictionary<string, int>();
        for (int i = 0; i < estatuas.Length; i++)
        {
            posicion.Add(estatuas[i].name, i);
            posiciones[i] = estatuas[i].transform.localPosition;
        }

        // The do-while turns at least once. With 8 statues and the saved front statue at slot 3,
        // five right steps give 3→4→5→6→7→0. If it is already at 0, the loop makes a full turn of
        // 8 steps and ends where it began.
        do
        {
            RotateRight();
        } while (posicion[Settings.sceneryObjects["EstatuaCripta"].Status] != 0);

        foreach (GameObject statue in estatuas)
        {
            statue.transform.localPosition = posiciones[posicion[statue.name]];
            SetStatueStatus(statue);
        }
    }

    /// <summary>
    /// Builds the sprite name from the statue name, with Estatua and Cripta removed, plus the stage
    /// digit. For example, EstatuaReyCripta at SEMICOMPLETADO2 shows Rey3.
    /// </summary>
    private void SetStatueStatus(GameObject statue)
    {
        string piedraSprite = statue.name.Replace("Estatua", "").Replace("Cripta", "");

        // usar is removed first and added back only for FINAL, so only finished statues offer it.
        // The true argument also finds inactive children.
        statue.GetComponentInChildren<ObjetoEscenarioScript>(true).RemoveAction("usar");
        switch (Settings.sceneryObjects[statue.name].Status)
        {
            case "":
                piedraSprite += "1";
                break;
            case "SEMICOMPLETADO1":
                piedraSprite += "2";
                break;
            case "SEMICOMPLETADO2":
                piedraSprite += "3";
                break;
            case "FINAL":
                piedraSprite += "4";
                statue.GetComponentInChildren<ObjetoEscenarioScript>(true).AddAction("usar");
                break;
        }

        statue.GetComponentInChildren<ObjetoEscenarioScript>(true).GetComponent<tk2dSprite>().SetSprite(piedraSprite);
    }

    private void Awake()
    {
        // FixedUpdate, RotationDone and SetRotationDone index this array by statue, so its length
        // must match estatuas.Length.
        rotationDone = new bool[estatuas.Length];
        sonidoDesplazamientoEstatuas = new SoundManager.SoundEvent("Marana", "event:/FX/Escenarios/Marana/DesplazamientoEstatuas");
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each statue moves speed
    /// units per second toward its slot.
    /// </summary>
    private void FixedUpdate()
    {
        if (rotateLeft || rotateRight)
        {
            for (int i = 0; i < estatuas.Length; i++)
            {
                if (!rotationDone[i])
                {
                    // Vector2.Distance ignores depth. Within 0.01 the statue is placed exactly on
                    // its slot and counts as arrived for this step.
                    if (Vector2.Distance(estatuas[i].transform.localPosition, posiciones[posicion[estatuas[i].name]]) <= 0.01f)
                    {
                        estatuas[i].transform.localPosition = posiciones[posicion[estatuas[i].name]];
                        rotationDone[i] = true;
                    }
                    else
                    {
                        estatuas[i].transform.localPosition = Vector3.MoveTowards(estatuas[i].transform.localPosition, posiciones[posicion[estatuas[i].name]], Time.deltaTime * speed);
                    }
                }
            }

            // Once every statue has arrived, either the target is in front, so its name is saved
            // and rotation stops, or another one-slot step starts in the same direction.
            if (RotationDone())
            {
                if (posicion[rotateTo] == 0)
                {
                    Settings.sceneryObjects["EstatuaCripta"].SetStatus(rotateTo, true);
                    rotateLeft = false;
                    rotateRight = false;
                }
                else
                {
                    SetRotationDone(false);
                    if (rotateLeft)
                    {
                        RotateLeft();
                    }
                    else if (rotateRight)
                    {
                        RotateRight();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The object is activated and enabled first, because a coroutine cannot start on an inactive
    /// object.
    /// </summary>
    public void Talk()
    {
        gameObject.SetActive(true);
        enabled = true;
        Globals.SetIdleLeft();
        
        // Once every statue is FINAL, the stage jumps to DIALOGO11 from any earlier stage,
        // DIALOGO1 included. DIALOGO11AB is skipped here so that it is not set back. With no
        // statues the check passes.
        if (!"DIALOGO11AB".Equals(Settings.sceneryObjects["Tarauma"].Status))
        {
            bool showDialog11 = true;
            foreach (GameObject statue in estatuas)
            {
                if (!"FINAL".Equals(Settings.sceneryObjects[statue.name].Status))
                {
                    showDialog11 = false;
                }
            }
            if (showDialog11)
            {
                Settings.sceneryObjects["Tarauma"].SetStatus("DIALOGO11");
            }
        }

        // DIALOGO1 plays once and moves to DIALOGO2, which cycles three lines (contDial2 goes 0,
        // 1, 2, 0). DIALOGO11 plays once and moves to DIALOGO11AB, which alternates two lines. Any
        // other status starts nothing.
        if ("DIALOGO1".Equals(Settings.sceneryObjects["Tarauma"].Status))
        {
            Settings.characters["Tarauma"].textId = "text:/DTARMAR1";
            Settings.sceneryObjects["Tarauma"].SetStatus("DIALOGO2");
            StartCoroutine(TalkSub());
        }
        else if ("DIALOGO2".Equals(Settings.sceneryObjects["Tarauma"].Status))
        {
            Settings.characters["Tarauma"].textId = dialogo2[contDial2];
            contDial2 = (contDial2 + 1) % dialogo2.Length;
            StartCoroutine(TalkSub());
        }
        else if ("DIALOGO11".Equals(Settings.sceneryObjects["Tarauma"].Status))
        {
            Settings.characters["Tarauma"].textId = "text:/DTARMAR11";
            Settings.sceneryObjects["Tarauma"].SetStatus("DIALOGO11AB");
            StartCoroutine(TalkSub());
        }
        else if ("DIALOGO11AB".Equals(Settings.sceneryObjects["Tarauma"].Status))
        {
            Settings.characters["Tarauma"].textId = dialogo11AB[contDial11];
            contDial11 = (contDial11 + 1) % dialogo11AB.Length;
            StartCoroutine(TalkSub());
        }
    }

    /// <summary>
    /// Waits while the dialogue interface is shown and plays the end animation. It then gives
    /// control back to the player and marks the Tarauma object ready for another interaction.
    /// </summary>
    private IEnumerator TalkSub()
    {
        animator.Play("TaraumaHabla");
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        animator.Play("TaraumaHablaFin");
        yield return new WaitForSeconds(1f);
        animator.Play("TaraumaEspera");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;

        tarauma.objetoEscenarioScript.doing = false;
        tarauma.objetoEscenarioScript.ready = true;

        // Deactivating the object ends its coroutines, so this must stay the last step.
        enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// An engraving achievement completes only when every one of its text ids exists in
    /// Settings.texts and its status is still empty. It is then set to HECHO so it counts only
    /// once. For example, once all four TPV_ ids are known, LogroCriptaGrabadosPrincipe and
    /// LogroCriptaGrabadosPrincesa complete together, and two statues are carved in one scene.
    /// </summary>
    public void CheckEngravings(ObjetoEscenarioScript sceneryObj)
    {
        List<string> rotatedStatues = new List<string>();
        foreach (KeyValuePair<string, string[]> engraving in engravings)
        {
            bool completed = true;
            foreach (string textId in engraving.Value)
            {
                if (!Settings.texts.Exists(t => t.textId.Equals(textId)))
                {
                    completed = false;
                    break;
                }
            }
            if (completed && "".Equals(Settings.sceneryObjects[engraving.Key].Status))
            {
                Settings.sceneryObjects[engraving.Key].SetStatus("HECHO");
                // Each statue is listed only once, even if several achievements target it.
                if (!rotatedStatues.Contains(logrosCripta[engraving.Key]))
                {
                    rotatedStatues.Add(logrosCripta[engraving.Key]);
                }
            }
        }

        // If nothing new was completed, the interaction ends at once without the crypt scene.
        if (rotatedStatues.Count > 0)
        {
            SculptStatue(rotatedStatues, sceneryObj);
        }
        else
        {
            FinishInteraction(sceneryObj);
        }
    }

    /// <summary>
    /// achievement must be a key of logrosCripta. A repeat call finds HECHO and only ends the
    /// interaction.
    /// </summary>
    public void CheckCryptAchievement(string achievement, ObjetoEscenarioScript sceneryObj)
    {
        if ("".Equals(Settings.sceneryObjects[achievement].Status))
        {
            Settings.sceneryObjects[achievement].SetStatus("HECHO");
            List<string> rotatedStatues = new List<string>();
            rotatedStatues.Add(logrosCripta[achievement]);
            SculptStatue(rotatedStatues, sceneryObj);
        }
        else
        {
            FinishInteraction(sceneryObj);
        }
    }

    /// <summary>
    /// Enabling matters here: FixedUpdate animates the rotation the coroutine waits on, and it does
    /// not run while the component is disabled.
    /// </summary>
    public void SculptStatue(List<string> names, ObjetoEscenarioScript sceneryObj)
    {
        gameObject.SetActive(true);
        enabled = true;

        StartCoroutine(SculptStatueSub(names, sceneryObj));
    }

    /// <summary>
    /// Saves the current scenery and walker position, then fades to black and switches to
    /// Marana/Cripta with the walker hidden at cameraPoint. It carves each named statue in list
    /// order, fades back, restores both saved values and calls FinishInteraction.
    /// </summary>
    private IEnumerator SculptStatueSub(List<string> names, ObjetoEscenarioScript sceneryObj)
    {
        Globals.teletransporteEscenario = true;
        yield return new WaitForSeconds(0.5f);

        string scenery = Settings.scenery;
        Vector2 caminantePos = Globals.caminante.transform.position;

        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // The scenery is reset before Settings.scenery changes, so the scene being left is the one
        // reset.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminanteSprite.SetActive(false);
        Globals.caminante.transform.position = cameraPoint.position;
        Settings.scenery = "Marana/Cripta";
        EscenariosScript.dictionary[Settings.scenery].Init();
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        yield return new WaitForSeconds(1f);

        Globals.zoomScript.Zoom(0.5f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // For each statue: lamps go off, the statue is rotated to the front, lamps come back with
        // a short flicker, the laser animation and effect play, and its stage advances by one.
        foreach (string name in names)
        {
            SoundManager.PlayOneShot("event:/FX/Entorno/Luces/LuzFluorescenteApagado", true);
            foreach (GameObject lamp in luces)
            {
                lamp.SetActive(false);
            }
            yield return new WaitForSeconds(0.5f);
            SoundManager.StartEvent(sonidoDesplazamientoEstatuas, SoundManager.SoundEvent.MODE.IMMEDIATE);

            RotateTo(name);
            // If the statue is already in front, RotateTo sets no flag and this wait ends at once.
            yield return new WaitWhile(() => rotateLeft || rotateRight);

            SoundManager.StopEvent(sonidoDesplazamientoEstatuas, SoundManager.SoundEvent.MODE.FADE);
            SoundManager.PlayOneShot("event:/FX/Entorno/Luces/LuzFluorescenteEncendido", true);
            foreach (GameObject lamp in luces)
            {
                lamp.GetComponent<LuzMultipleScript>().luces[0].SetActive(false);
                lamp.GetComponent<LuzMultipleScript>().luces[1].SetActive(true);
                lamp.SetActive(true);
            }
            yield return new WaitForSeconds(0.7f);
            foreach (GameObject lamp in luces)
            {
                lamp.GetComponent<LuzMultipleScript>().luces[1].SetActive(false);
                lamp.GetComponent<LuzMultipleScript>().luces[0].SetActive(true);
            }

            SoundManager.PlayOneShot("event:/FX/Personajes/Tarauma/TaraumaLaser", true);
            animator.Play("TaraumaLaser");
            yield return new WaitForSeconds(1f);
            efectoTransformacion.SetActive(true);
            efectoTransformacion.GetComponent<tk2dSpriteAnimator>().Play();
            yield return new WaitForSeconds(0.35f);
            // The stage and sprite change 0.35 s after the effect starts and 1 s before it is
            // hidden.
            SetNextStatueStatus(name);
            yield return new WaitForSeconds(1f);
            efectoTransformacion.SetActive(false);
            animator.Play("TaraumaLaserFin");
            yield return new WaitForSeconds(1f);

            // Only the step that reaches FINAL speaks the statue's line and records its
            // achievement and its LOGRO_8ESTATUAS progress.
            if ("FINAL".Equals(Settings.sceneryObjects[name].Status))
            {
                Settings.characters["Tarauma"].textId = dialogosTransformacion[name];
                animator.Play("TaraumaHabla");
                dialogo.Execute();
                yield return new WaitWhile(() =>
                {
                    return Globals.interfazDialogos.activeSelf;
                });
                animator.Play("TaraumaHablaFin");
                yield return new WaitForSeconds(1f);

                Settings.SaveAchievement(equivalenciasLogros[name]);
                AchievementsManager.AddProgress("LOGRO_8ESTATUAS", name);
            }

            animator.Play("TaraumaEspera");
        }

        Globals.zoomScript.Zoom(1f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();
        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Settings.scenery is still Marana/Cripta at this point, so the crypt is reset before the
        // saved scenery is restored.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminanteSprite.SetActive(true);
        Globals.caminante.transform.position = caminantePos;
        Settings.scenery = scenery;
        EscenariosScript.dictionary[Settings.scenery].Init();
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);
        FinishInteraction(sceneryObj);
    }

    /// <summary>
    /// Shared end of the carving paths. It clears the teleport flag, gives navigation and
    /// interaction back, and marks sceneryObj ready when one is given; null is accepted.
    /// </summary>
    private void FinishInteraction(ObjetoEscenarioScript sceneryObj)
    {
        Globals.teletransporteEscenario = false;
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        if (sceneryObj != null)
        {
            sceneryObj.doing = false;
            sceneryObj.ready = true;
        }
        enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Advances the named statue one stage: "" → SEMICOMPLETADO1 → SEMICOMPLETADO2 → FINAL, which
    /// also adds usar. FINAL stays FINAL. The sprite digit follows the new stage, as in
    /// SetStatueStatus.
    /// </summary>
    private void SetNextStatueStatus(string name)
    {
        foreach (GameObject statue in estatuas)
        {
            if (statue.name.Equals(name))
            {
                string piedraSprite = name.Replace("Estatua", "").Replace("Cripta", "");

                switch (Settings.sceneryObjects[name].Status)
                {
                    case "":
                        Settings.sceneryObjects[name].SetStatus("SEMICOMPLETADO1");
                        piedraSprite += "2";
                        break;
                    case "SEMICOMPLETADO1":
                        Settings.sceneryObjects[name].SetStatus("SEMICOMPLETADO2");
                        piedraSprite += "3";
                        break;
                    case "SEMICOMPLETADO2":
                        Settings.sceneryObjects[name].SetStatus("FINAL");
                        piedraSprite += "4";
                        statue.GetComponentInChildren<ObjetoEscenarioScript>().AddAction("usar");
                        break;
                    case "FINAL":
                        piedraSprite += "4";
                        break;
                }
                statue.GetComponentInChildren<ObjetoEscenarioScript>().GetComponent<tk2dSprite>().SetSprite(piedraSprite);
                break;
            }
        }
    }

    /// <summary>
    /// Sets the target, clears the arrival flags and takes the first one-slot step; FixedUpdate
    /// continues from there. Direction 0 means the target is already in front, so nothing moves.
    /// </summary>
    private void RotateTo(string dst)
    {
        rotateTo = dst;
        SetRotationDone(false);

        if (GetRotationDir() > 0)
        {
            rotateRight = true;
            RotateRight();
        }
        else if (GetRotationDir() < 0)
        {
            rotateLeft = true;
            RotateLeft();
        }
    }

    /// <summary>
    /// Moves every statue one slot down with wrap-around: with 8 statues, slot 0 becomes 7. Only
    /// slot numbers change here. The keys are copied first because the dictionary is written inside
    /// the loop.
    /// </summary>
    private void RotateLeft()
    {
        foreach (string statue in new List<string>(posicion.Keys))
        {
            posicion[statue] = posicion[statue] - 1 < 0 ? estatuas.Length - 1 : posicion[statue] - 1;
        }
    }

    /// <summary>
    /// Moves every statue one slot up with wrap-around: with 8 statues, slot 7 becomes 0.
    /// </summary>
    private void RotateRight()
    {
        foreach (string statue in new List<string>(posicion.Keys))
        {
            posicion[statue] = posicion[statue] + 1 > estatuas.Length - 1 ? 0 : posicion[statue] + 1;
        }
    }

    /// <summary>
    /// Counts steps from the saved front statue's slot, which is 0, to the target's slot, going up
    /// (cont) and going down (cont2). Bringing the target to slot 0 takes cont2 right steps or cont
    /// left steps, so the shorter way wins and ties go right. With 8 statues and the target at 3:
    /// cont is 3, cont2 is 5, so the result is -1 (three left steps). With the target at 5, the
    /// result is 1 (three right steps).
    /// </summary>
    private int GetRotationDir()
    {
        string src = Settings.sceneryObjects["EstatuaCripta"].Status;
        // This guard is needed before the loops: if src equals the target, each do-while would run
        // a full turn.
        if (src.Equals(rotateTo))
        {
            return 0;
        }
        else
        {
            int currentRotateRight = posicion[src];
            int dst = posicion[rotateTo];
            int cont = 0;

            do
            {
                currentRotateRight = currentRotateRight + 1 > estatuas.Length - 1 ? 0 : currentRotateRight + 1;
                cont++;
            } while (currentRotateRight != dst);

            int currentRotateLeft = posicion[src];
            int cont2 = 0;
            do
            {
                currentRotateLeft = currentRotateLeft - 1 < 0 ? estatuas.Length - 1 : currentRotateLeft - 1;
                cont2++;
            } while (currentRotateLeft != dst);

            if (cont2 <= cont)
            {
                return 1;
            }

            return -1;
        }
    }

    private void SetRotationDone(bool value)
    {
        for (int i = 0; i < rotationDone.Length; i++)
        {
            rotationDone[i] = value;
        }
    }

    /// <summary>
    /// True only when every statue has arrived; with no statues it is true.
    /// </summary>
    private bool RotationDone()
    {
        for (int i = 0; i < rotationDone.Length; i++)
        {
            if (!rotationDone[i])
            {
                return false;
            }
        }
        return true;
    }
}
