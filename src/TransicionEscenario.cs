/*
 * Switches the scene when the wanderer walks into a rectangle. It enables the incoming objects,
 * then fades incoming sprites to opaque or to their dynamic colour and outgoing sprites to alpha 0
 * over several frames. Awake flattens the sprite bases into SpriteWrapper arrays and builds the
 * object and script lists, leaving out items shared with the other side. Update runs a one-time
 * start step when triggered, then advances the fades each frame while doing is true. Once every
 * fade has finished and every outgoing object is inactive, it swaps the navigation and path
 * layers, toggles other triggers and clears Globals.transicionEscenario.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransicionEscenario : Transicion
{
    /// <summary>
    /// Offset from this object's position; Awake converts it once into rectAbs, so moving the
    /// object later does not move the trigger.
    /// </summary>
    public Rect rect;
    /// <summary>
    /// Arms the trigger; the completion step of other transitions sets it through
    /// activarTransiciones and desactivarTransiciones.
    /// </summary>
    [HideInInspector] public bool active;
    /// <summary>
    /// True from the frame the trigger fires until every fade and outgoing object has finished.
    /// </summary>
    [HideInInspector] public bool doing;

    // lo calculado a partir de lo anterior
    SpriteWrapper[] swBasesIn, swBasesOut;
    ObjetoScript[]      objetosOff, objetosOn;
    GameObject[]        scriptsOff, scriptsOn;
    /// <summary>
    /// The timing and colour arrays are indexed like swBasesIn (the In arrays and
    /// colorFrom/colorTo) or swBasesOut (the Out arrays and alphaOut).
    /// </summary>
    float[]             tIn, tOut;
    float[]             durationIn, durationOut;
    float[]             alphaOut;
    Color[]             colorFrom, colorTo;
    bool[]              doneIn, doneOut;
    Rect                rectAbs;
    /// <summary>
    /// A field, reused by every loop in Update.
    /// </summary>
    int                 i;
    bool                allDone;
    List<IColorDinamico[]> scriptsCD;

	void Awake ()
    {
        // Incoming bases collect their IColorDinamico lists so scriptsCD stays aligned with
        // swBasesIn; the outgoing pass passes null because it fades alpha only.
        scriptsCD = new List<IColorDinamico[]>();
        List<SpriteWrapper> templist = new List<SpriteWrapper>();
        foreach (GameObject bIn in basesIn)
            AddBases(bIn.transform, templist, scriptsCD);
        swBasesIn = templist.ToArray();
        templist.Clear();
        foreach (GameObject bOut in basesOut)
            AddBases(bOut.transform, templist, null);
        swBasesOut = templist.ToArray();

        // objetosOff holds every ObjetoScript under baseObjetosOff, including inactive ones, plus
        // its shared lists, minus the shared items that baseObjetosOn also lists. Example: Off
        // shares [A,B] and On shares [B], so B is neither marked not-ready nor disabled when
        // leaving.
        if (baseObjetosOff != null)
        {
            List<ObjetoScript> templistOS = new List<ObjetoScript>();
            List<GameObject> templistGO = new List<GameObject>();
            templistOS.AddRange(baseObjetosOff.GetComponentsInChildren<ObjetoScript>(true));
            if (baseObjetosOff.GetComponent<SharedObjects>() != null)
            {
                templistOS.AddRange(baseObjetosOff.GetComponent<SharedObjects>().sharedObjects);
                templistGO.AddRange(baseObjetosOff.GetComponent<SharedObjects>().sharedScripts);
                if (baseObjetosOn != null && baseObjetosOn.GetComponent<SharedObjects>() != null)
                {
                    foreach (ObjetoScript os in baseObjetosOn.GetComponent<SharedObjects>().sharedObjects)
                        templistOS.Remove(os);
                    foreach (GameObject go in baseObjetosOn.GetComponent<SharedObjects>().sharedScripts)
                        templistGO.Remove(go);
                }
            }
            objetosOff = templistOS.ToArray();
            scriptsOff = templistGO.ToArray();
        }
        else
        {
            objetosOff = new ObjetoScript[0];
            scriptsOff = new GameObject[0];
        }
        // Mirror of the block above: incoming items that are also shared by baseObjetosOff are
        // taken out of the lists to enable.
        if (baseObjetosOn != null)
        {
            List<ObjetoScript> templistOS = new List<ObjetoScript>();
            List<GameObject> templistGO = new List<GameObject>();
            templistOS.AddRange(baseObjetosOn.GetComponentsInChildren<ObjetoScript>(true));
            if (baseObjetosOn.GetComponent<SharedObjects>() != null)
            {
                templistOS.AddRange(baseObjetosOn.GetComponent<SharedObjects>().sharedObjects);
                templistGO.AddRange(baseObjetosOn.GetComponent<SharedObjects>().sharedScripts);
                if (baseObjetosOff != null && baseObjetosOff.GetComponent<SharedObjects>() != null)
                {
                    foreach (ObjetoScript os in baseObjetosOff.GetComponent<SharedObjects>().sharedObjects)
                        templistOS.Remove(os);
                    foreach (GameObject go in baseObjetosOff.GetComponent<SharedObjects>().sharedScripts)
                        templistGO.Remove(go);
                }
            }
            objetosOn = templistOS.ToArray();
            scriptsOn = templistGO.ToArray();
        }
        else
        {
            objetosOn = new ObjetoScript[0];
            scriptsOn = new GameObject[0];
        }

        // Only sized here; the start step in Update fills the entries each time the transition
        // fires.
        doneIn = new bool[swBasesIn.Length];
        colorFrom = new Color[swBasesIn.Length];
        colorTo = new Color[swBasesIn.Length];
        tIn = new float[swBasesIn.Length];
        durationIn = new float[swBasesIn.Length];
        alphaOut = new float[swBasesOut.Length];
        doneOut = new bool[swBasesOut.Length];
        tOut = new float[swBasesOut.Length];
        durationOut = new float[swBasesOut.Length];

        // Uses the position at Awake time; only x and y are added, and the size is kept.
        rectAbs = new Rect(rect.x + transform.position.x, rect.y + transform.position.y, rect.width, rect.height);
	}

    /// <summary>
    /// Walks depth first, taking each node before its children; nodes with no sprite are skipped,
    /// but their children are still visited.
    /// </summary>
    void AddBases(Transform node, List<SpriteWrapper> bases, List<IColorDinamico[]> scriptsCD)
    {
        SpriteWrapper sw = new SpriteWrapper(node.gameObject);
        if (sw.IsSprite())
        {
            bases.Add(sw);
            if (scriptsCD != null)
                scriptsCD.Add(node.gameObject.GetComponents<IColorDinamico>());
        }
        foreach (Transform child in node)
            AddBases(child, bases, scriptsCD);
    }

	void Update ()
    {
        // Draws the rectangle's diagonal in the editor as a debug aid while armed.
        if (active)
            Debug.DrawLine(new Vector3(rectAbs.xMin, rectAbs.yMin), new Vector3(rectAbs.xMax, rectAbs.yMax), Color.red);
        // While this flag is set, nothing runs: the trigger cannot fire and fades already running
        // pause.
        if (Globals.teletransporteEscenario)
            return;
        // The start step runs once, because active is cleared in the same frame that doing is set.
        if (active && Globals.IsWandererInsideRect(rectAbs))
        {
            Globals.transicionEscenario = true;
            active = false;
            doing = true;

            // destino is optional; when it is null, zoom, sounds, object readiness and
            // Settings.scenery stay as they are.
            if (destino != null)
            {
                // Zooms in only when the current zoom is below the destination's minimum, never
                // out.
                if (Globals.zoomScript.GetZoomFactor() < EscenariosScript.dictionary[destino.escenario].minZoom)
                    Globals.zoomScript.Zoom(EscenariosScript.dictionary[destino.escenario].minZoom, 0.4f);
                Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[destino.escenario].sonidosAmbiente);
                Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[destino.escenario].musica);
                // Receives the old scenery and then the new one, so it must run before
                // Settings.scenery is overwritten.
                Globals.objetos.GetComponent<ObjetosScript>().RefreshReadiness(Settings.scenery, destino.escenario);
                Settings.scenery = destino.escenario;
            }

            // activar los objetos
            if (baseObjetosOn != null)
                baseObjetosOn.SetActive(true);
            foreach (ObjetoScript os in objetosOn)
            {
                os.gameObject.SetActive(true);
                os.SetReadyOnScenery(true);
            }
            // Outgoing objects are only marked not ready here. Completion later waits until each
            // one is inactive, and nothing in this class deactivates them before that check.
            foreach (ObjetoScript os in objetosOff)
                os.SetReadyOnScenery(false);
            foreach (GameObject go in scriptsOn)
                go.SetActive(true);
            foreach (GameObject go in scriptsOff)
                go.SetActive(false);

            // activar los sprites interiores y preparar sus transiciones
            for (i = 0; i < swBasesIn.Length; i++)
            {
                if (!swBasesIn[i].gameObject.activeSelf)
                    swBasesIn[i].gameObject.SetActive(true);
                // A masked sprite is just enabled, with no fade.
                if (swBasesIn[i].spriteMask != null)
                {
                    swBasesIn[i].spriteMask.enabled = true;
                    doneIn[i] = true;
                }
                else if (swBasesIn[i].iluminacionNoche)
                {
                  // Takes its colour at once from its IColorDinamico; a night-lit sprite without
                  // that component throws here.
                  swBasesIn[i].SetColor(swBasesIn[i].gameObject.GetComponent<IColorDinamico>().GetColor());
                  doneIn[i] = true;
                }
                else if (swBasesIn[i].instantTransition)
                {
                    // Jumps straight to the dynamic colour if there is one, otherwise to the
                    // current colour at alpha 1.
                    if (swBasesIn[i].gameObject.GetComponent<IColorDinamico>() != null)
                        swBasesIn[i].SetColor(swBasesIn[i].gameObject.GetComponent<IColorDinamico>().GetColor());
                    else
                        swBasesIn[i].SetColor(new Color(swBasesIn[i].GetColor().r, swBasesIn[i].GetColor().g, swBasesIn[i].GetColor().b, 1.0f));
                    doneIn[i] = true;

                }
                else
                {
                    // By default, fades from the current colour to the same colour at alpha 1. If
                    // an IColorDinamico is active, the first one found sets both ends. Example:
                    // sprite (1,1,1,0) with an active script colour (0.5,0.5,0.8,1) fades from
                    // (0.5,0.5,0.8,0) to (0.5,0.5,0.8,1).
                    doneIn[i] = false;
                    colorFrom[i] = swBasesIn[i].GetColor();
                    colorTo[i] = swBasesIn[i].GetColor();
                    colorTo[i].a = 1.0f;
                    foreach (IColorDinamico scriptCD in scriptsCD[i])
                    {
                        if (scriptCD.IsActive())
                        {
                            colorFrom[i] = scriptCD.GetColor();
                            colorFrom[i].a = swBasesIn[i].GetColor().a;
                            colorTo[i] = scriptCD.GetColor();
                            break;
                        }
                    }
                    durationIn[i] = 0.5f;
                    tIn[i] = 0;
                }
            }

            // prepara los sprites exteriores
            for (i = 0; i < swBasesOut.Length; i++)
            {
                // Outgoing sprites: masks are disabled, night-lit or instant ones are deactivated
                // at once, and the rest fade their current alpha to 0 over 0.5.
                if (swBasesOut[i].spriteMask != null)
                {
                    swBasesOut[i].spriteMask.enabled = false;
                    doneOut[i] = true;
                }
                else if (swBasesOut[i].iluminacionNoche || swBasesOut[i].instantTransition)
                {
                    swBasesOut[i].gameObject.SetActive(false);
                    doneOut[i] = true;
                }
                else
                {
                    doneOut[i] = false;
                    alphaOut[i] = swBasesOut[i].GetColor().a;
                    durationOut[i] = 0.5f;
                    tOut[i] = 0.0f;
                }
            }
        }

        if (doing)
        {
            // controlar las animaciones
            allDone = true;
            // Each pending fade adds deltaTime, then lerps by t/duration, which Color.Lerp clamps
            // at 1. Example: with a deltaTime of 0.2, t goes 0.2, 0.4, 0.6 (clamped to colorTo),
            // and on the next frame the fade is marked done. That is four frames in all.
            for (i = 0; i < swBasesIn.Length; i++)
            {
                if (!doneIn[i])
                {
                    allDone = false;
                    if (tIn[i] < durationIn[i])
                    {
                        tIn[i] += Time.deltaTime;
                        swBasesIn[i].SetColor(Color.Lerp(colorFrom[i], colorTo[i], tIn[i] / durationIn[i]));
                    }
                    else
                    {
                        swBasesIn[i].SetColor(colorTo[i]);
                        doneIn[i] = true;
                    }
                }
            }
            for (i = 0; i < swBasesOut.Length; i++)
            {
                if (!doneOut[i])
                {
                    allDone = false;
                    if (tOut[i] < durationOut[i])
                    {
                        tOut[i] += Time.deltaTime;
                        // Keeps RGB as it is and lerps only alpha, from the value captured at
                        // start down to 0.
                        swBasesOut[i].SetColor(new Color(swBasesOut[i].GetColor().r, swBasesOut[i].GetColor().g, swBasesOut[i].GetColor().b, Mathf.Lerp(alphaOut[i], 0.0f, tOut[i] / durationOut[i])));
                    }
                    else
                    {
                        swBasesOut[i].SetColor(new Color(swBasesOut[i].GetColor().r, swBasesOut[i].GetColor().g, swBasesOut[i].GetColor().b, 0.0f));
                        doneOut[i] = true;
                    }
                }
            }

            // controlar los objetos
            foreach (ObjetoScript os in objetosOff)
            {
                if (os.gameObject.activeSelf)
                {
                    allDone = false;
                    break;
                }
            }

            // desactivar todo cuando se acaben las transiciones
            if (allDone)
            {
                if (navegacionOff != null)
                    navegacionOff.SetActive(false);
                if (navegacionOn != null)
                    navegacionOn.SetActive(true);
                if (caminoOff != null)
                    caminoOff.SetActive(false);
                if (caminoOn != null)
                    caminoOn.SetActive(true);
                if (baseObjetosOff != null)
                    baseObjetosOff.SetActive(false);

                // Disabled triggers are disarmed before being deactivated, and enabled ones are
                // activated before being armed. A trigger in both lists ends up enabled because
                // this loop runs second.
                foreach (TransicionEscenario te in desactivarTransiciones)
                {
                    te.active = false;
                    te.gameObject.SetActive(false);
                }
                foreach (TransicionEscenario te in activarTransiciones)
                {
                    te.gameObject.SetActive(true);
                    te.active = true;
                }

                // desactiva los sprites exteriores
                foreach (SpriteWrapper sw in swBasesOut)
                    sw.gameObject.SetActive(false);

                // Lets other code know the scene change is over.
                Globals.transicionEscenario = false;
                doing = false;
            }
        }
	}
}
