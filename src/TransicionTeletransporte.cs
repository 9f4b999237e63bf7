/*
 * Runs the same scene switch as TransicionEscenario, but it starts as soon as other code sets
 * active. There is no rectangle test, no zoom change and no check of
 * Globals.teletransporteEscenario. Awake builds the same sprite, object and script lists. Update
 * runs the start step once, advances the 0.5 fades each frame, and on completion swaps the
 * navigation and path layers and toggles the listed TransicionEscenario triggers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransicionTeletransporte : Transicion
{
    public Transform[]  points;
    public float[]      speeds;
    /// <summary>
    /// Setting this from outside fires the transition on the next Update.
    /// </summary>
    [HideInInspector] public bool active;
    /// <summary>
    /// Stays true from the start step until fades and outgoing objects are done.
    /// </summary>
    [HideInInspector] public bool doing;

    // lo calculado a partir de lo anterior
    SpriteWrapper[] swBasesIn, swBasesOut;
    ObjetoScript[]      objetosOff, objetosOn;
    GameObject[]        scriptsOff, scriptsOn;
    float[]             tIn, tOut;
    float[]             durationIn, durationOut;
    float[]             alphaOut;
    Color[]             colorFrom, colorTo;
    bool[]              doneIn, doneOut;
    int                 i;
    bool                allDone;
    List<IColorDinamico[]> scriptsCD;

    void Awake()
    {
        // Only incoming bases keep their IColorDinamico lists; outgoing sprites fade alpha only.
        scriptsCD = new List<IColorDinamico[]>();
        List<SpriteWrapper> templist = new List<SpriteWrapper>();
        foreach (GameObject bIn in basesIn)
            AddBases(bIn.transform, templist, scriptsCD);
        swBasesIn = templist.ToArray();
        templist.Clear();
        foreach (GameObject bOut in basesOut)
            AddBases(bOut.transform, templist, null);
        swBasesOut = templist.ToArray();

        // Objects shared by both bases are dropped from the off lists, so they stay ready and
        // enabled across the switch.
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
        // Same filtering for the on lists, so shared items are not enabled twice or re-marked.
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

        // Filled by the start step in Update each time the transition fires.
        doneIn = new bool[swBasesIn.Length];
        colorFrom = new Color[swBasesIn.Length];
        colorTo = new Color[swBasesIn.Length];
        tIn = new float[swBasesIn.Length];
        durationIn = new float[swBasesIn.Length];
        alphaOut = new float[swBasesOut.Length];
        doneOut = new bool[swBasesOut.Length];
        tOut = new float[swBasesOut.Length];
        durationOut = new float[swBasesOut.Length];
    }

    /// <summary>
    /// Visits every descendant depth first, adding only nodes that carry a sprite.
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

    void Update()
    {
        // Fires once: active is cleared in the same frame, so the body below does not repeat.
        if (active)
        {
            Globals.transicionEscenario = true;
            active = false;
            doing = true;

            // preparar y activar cambios en el escenario
            
            Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[destino.escenario].sonidosAmbiente);
            Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[destino.escenario].musica);
            // Needs the old scenery, so it runs before Settings.scenery is replaced.
            Globals.objetos.GetComponent<ObjetosScript>().RefreshReadiness(Settings.scenery, destino.escenario);
            Settings.scenery = destino.escenario;

            // activar los objetos
            if (baseObjetosOn != null)
                baseObjetosOn.SetActive(true);
            foreach (ObjetoScript os in objetosOn)
            {
                os.gameObject.SetActive(true);
                os.SetReadyOnScenery(true);
            }
            // Outgoing objects are only marked not ready; completion waits for them to become
            // inactive.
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
                // A mask is enabled at once, and a night-lit sprite takes its IColorDinamico
                // colour at once, which requires that component.
                if (swBasesIn[i].spriteMask != null)
                {
                    swBasesIn[i].spriteMask.enabled = true;
                    doneIn[i] = true;
                }
                else if (swBasesIn[i].iluminacionNoche)
                {
                    swBasesIn[i].SetColor(swBasesIn[i].gameObject.GetComponent<IColorDinamico>().GetColor());
                    doneIn[i] = true;
                }
                else if (swBasesIn[i].instantTransition)
                {
                    // Uses the dynamic colour if present, otherwise the current colour at alpha 1.
                    if (swBasesIn[i].gameObject.GetComponent<IColorDinamico>() != null)
                        swBasesIn[i].SetColor(swBasesIn[i].gameObject.GetComponent<IColorDinamico>().GetColor());
                    else
                        swBasesIn[i].SetColor(new Color(swBasesIn[i].GetColor().r, swBasesIn[i].GetColor().g, swBasesIn[i].GetColor().b, 1.0f));
                    doneIn[i] = true;

                }
                else
                {
                    // The fade target is the current colour made opaque, or the first active
                    // IColorDinamico colour, starting from that colour at the sprite's present
                    // alpha.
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
                // Masks are turned off, night-lit or instant sprites are deactivated, and the rest
                // fade from their current alpha to 0.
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
            // Each frame adds deltaTime and lerps with t/duration; once t reaches 0.5, the end
            // colour is set and the entry is marked done on a later frame.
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
                        // Only alpha changes; RGB is read back from the sprite each frame.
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

                // A trigger listed both here and in activarTransiciones ends up enabled, because
                // the enabling loop runs after this one.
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

                // Clears the global flag that was set when the transition started.
                Globals.transicionEscenario = false;
                doing = false;
            }
        }
    }

}
