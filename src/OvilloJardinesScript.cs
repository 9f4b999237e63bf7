/*
 * Runs the golden yarn puzzle in the gardens scene. Each step is stored as a status string in
 * Settings.sceneryObjects, and Reset rebuilds the scene from those strings. The garden yarn
 * advances one waypoint per MoverJardines call. Once Update sees it at the last waypoint, it
 * reveals the cave yarn; MoverCueva moves that yarn to the seal and, on a later call, uses it to
 * open the dimensional door, which UsarOvilloFuente can also open with the yarn from the
 * inventory. UsarPortal and Regresar carry the walker to the Marana scenery and back, and
 * RegresarSub clears the interaction lock and the teleport flag that UsarPortalSub leaves set.
 */
using System.Collections;
using UnityEngine;

public class OvilloJardinesScript : MonoBehaviour, IObjetoDinamico
{
    public Transform posicionMarana;
    public ObjetoScript ovilloJardines;
    public ObjetoScript ovilloCueva;
    public ObjetoScript ovilloFuente;
    public PersonajeMovimientoScript movimientoJardines;
    public PersonajeMovimientoScript movimientoCueva;
    public ObjetoScript puertaDimensionalJardin;
    public ObjetoEscenarioScript selloJardines;
    public SelloMaranaScript selloMaranaScript;

    /// <summary>
    /// Adds each key only when it is absent, so statuses already stored in Settings survive
    /// repeated calls. Three keys start with an empty status, and the first-return flag starts as
    /// "INICIO", which RegresarSub checks.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("OvilloDoradoJardines"))
        {
            Settings.sceneryObjects.Add("OvilloDoradoJardines", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("OvilloDoradoFuente"))
        {
            Settings.sceneryObjects.Add("OvilloDoradoFuente", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PuertaDimensionalJardines"))
        {
            Settings.sceneryObjects.Add("PuertaDimensionalJardines", new ObjetoEstado("", false));
        }
        if (!Settings.sceneryObjects.ContainsKey("PrimerRetornoMaranaJardines"))
        {
            Settings.sceneryObjects.Add("PrimerRetornoMaranaJardines", new ObjetoEstado("INICIO", true));
        }
    }

    /// <summary>
    /// First forces a neutral layout: the yarns and the door are hidden, both movers are stopped at
    /// points[0] with next target 1, and the seal accepts "OvilloDorado". Then the stored statuses
    /// are applied in order, so a later block can undo the seal usability set by an earlier one.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        ovilloCueva.RegisterStatus();
        // Undoes the "Escenario" layer and order 51 that Update gives the garden yarn after its
        // last waypoint.
        ovilloJardines.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "PersonajesYObjetos";
        ovilloJardines.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
        puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(false);
        ovilloJardines.SetInteractiveAndVisibleOnScenery(false);
        ovilloCueva.SetInteractiveAndVisibleOnScenery(false);
        ovilloFuente.SetInteractiveAndVisibleOnScenery(false);
        movimientoJardines.Stop();
        movimientoJardines.enabled = false;
        ovilloJardines.transform.position = movimientoJardines.points[0].position;
        movimientoJardines.point = 1;
        movimientoCueva.Stop();
        movimientoCueva.enabled = false;
        ovilloCueva.transform.position = movimientoCueva.points[0].position;
        ovilloCueva.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(-0.165f, 0.05f, 0);
        movimientoCueva.point = 1;
        selloJardines.SetUsableWithObject("OvilloDorado");

        // An empty status means the garden yarn has not been moved yet, so only then is it shown
        // at its start point. Statuses other than JARDINES_n and SELLO, such as EN_TRANSITO or
        // RECOGIDO, leave both yarns hidden.
        if (Settings.sceneryObjects["OvilloDoradoJardines"].Status != "")
        {
            if (Settings.sceneryObjects["OvilloDoradoJardines"].Status.StartsWith("JARDINES_"))
            {
                // For example, "JARDINES_2" splits to "2", the yarn is placed on points[2], and
                // its next target becomes 3. If n is the last index, point equals points.Length,
                // and Update then hands over to the cave yarn straight away.
                int id = int.Parse(Settings.sceneryObjects["OvilloDoradoJardines"].Status.Split('_')[1]);
                ovilloJardines.SetInteractiveAndVisibleOnScenery(true);
                ovilloJardines.transform.position = movimientoJardines.points[id].position;
                movimientoJardines.point = id + 1;
            }
            else if ("SELLO".Equals(Settings.sceneryObjects["OvilloDoradoJardines"].Status))
            {
                selloJardines.SetUsableWithObject(null);
                // The cave yarn already rests at the seal: it goes on points[1] with next target
                // 2, and its navigation point gets the same offset MoverCuevaSub sets.
                ovilloCueva.SetInteractiveAndVisibleOnScenery(true);
                ovilloCueva.transform.position = movimientoCueva.points[1].position;
                ovilloCueva.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(0.205f, -0.23f, 0);
                movimientoCueva.point = 2;
            }
        }
        else
        {
            ovilloJardines.SetInteractiveAndVisibleOnScenery(true);
        }

        // The fountain yarn at the seal is placed at its MovingScript start position, the same
        // spot the door-opening coroutines use.
        if ("SELLO".Equals(Settings.sceneryObjects["OvilloDoradoFuente"].Status))
        {
            selloJardines.SetUsableWithObject(null);
            ovilloFuente.objetoEscenario.transform.localPosition = ovilloFuente.objetoEscenario.GetComponent<MovingScript>().from;
            ovilloFuente.SetInteractiveAndVisibleOnScenery(true);
        }

        if ("ABIERTO".Equals(Settings.sceneryObjects["PuertaDimensionalJardines"].Status))
        {
            selloJardines.SetUsableWithObject(null);
            puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(true);
            // Plays the already-open door animation rather than "Puerta_DimAbrir", so a reload
            // shows the door open without replaying the opening.
            puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbierta");
        }
    }

    public void MoverJardines()
    {
        StartCoroutine(MoverJardinesSub());
    }

    /// <summary>
    /// Does nothing once point has reached points.Length, the state Update treats as the end of the
    /// garden path.
    /// </summary>
    public IEnumerator MoverJardinesSub()
    {
        if (movimientoJardines.point < movimientoJardines.points.Length)
        {
            Globals.SetIdleAuto(ovilloJardines.transform);

            yield return new WaitForSeconds(0.3f);

            // Stores the index the yarn is heading to before NextPoint runs. With point 1 the
            // status becomes "JARDINES_1", and Reset would place the yarn on points[1] with next
            // target 2.
            Settings.sceneryObjects["OvilloDoradoJardines"].SetStatus("JARDINES_" + movimientoJardines.point, true, false);

            // Returns the yarn's scenery flags to doing false and ready true, the pair each
            // interaction here sets once its yarn can be used again.
            ovilloJardines.objetoEscenarioScript.doing = false;
            ovilloJardines.objetoEscenarioScript.ready = true;

            movimientoJardines.enabled = true;
            movimientoJardines.NextPoint();

            // Flips the walker when it stands to the right of the yarn, so the "Taking" animation
            // faces it. The flip is undone 0.8 seconds later.
            if (Globals.caminante.transform.position.x > ovilloJardines.transform.position.x)
            {
                Globals.FlipWanderer(true);
            }

            Globals.caminanteAnimator.Play("Taking");

            yield return new WaitForSeconds(0.8f);

            Globals.FlipWanderer(false);
            Globals.SetIdle();

            yield return new WaitForSeconds(0.5f);

            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;
        }
    }

    /// <summary>
    /// The branch is chosen from stored statuses. If the door is open or the fountain yarn sits at
    /// the seal, the cave yarn is picked up. If the garden yarn's status is already SELLO, the yarn
    /// is used to open the door. Otherwise the yarn is moved to the seal.
    /// </summary>
    public void MoverCueva()
    {
        if ("ABIERTO".Equals(Settings.sceneryObjects["PuertaDimensionalJardines"].Status) || "SELLO".Equals(Settings.sceneryObjects["OvilloDoradoFuente"].Status))
        {
            movimientoCueva.enabled = false;
            ovilloCueva.objetoEscenario.GetComponent<ObjetoCogerScript>().Execute();

            // RECOGIDO is stored only when the inventory has room, so with a full inventory the
            // status stays unchanged.
            if (Settings.inventoryObjects.Count < Globals.inventoryMax)
            {
                Settings.sceneryObjects["OvilloDoradoJardines"].SetStatus("RECOGIDO", true, true);
            }
        }
        else if ("SELLO".Equals(Settings.sceneryObjects["OvilloDoradoJardines"].Status))
        {
            StartCoroutine(UsarOvillo());
        }
        else
        {
            StartCoroutine(MoverCuevaSub());
        }
    }

    /// <summary>
    /// Moves the cave yarn one waypoint toward the seal. The status becomes SELLO, so the next
    /// MoverCueva call takes the UsarOvillo branch and Reset restores the yarn at points[1].
    /// </summary>
    public IEnumerator MoverCuevaSub()
    {
        if (movimientoCueva.point < movimientoCueva.points.Length)
        {
            Globals.SetIdleAuto(ovilloCueva.transform);

            yield return new WaitForSeconds(0.3f);

            // Clears the object the seal accepts while a yarn occupies it; CogerOvilloFuente and
            // Reset's default are where "OvilloDorado" is set again.
            selloJardines.SetUsableWithObject(null);

            Settings.sceneryObjects["OvilloDoradoJardines"].SetStatus("SELLO", true, false);

            ovilloCueva.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(0.205f, -0.23f, 0);
            ovilloCueva.objetoEscenarioScript.doing = false;
            ovilloCueva.objetoEscenarioScript.ready = true;

            movimientoCueva.enabled = true;
            movimientoCueva.NextPoint();

            // Hides the garden yarn if it is still shown, since the same ball now continues as the
            // cave yarn.
            if (ovilloJardines.IsVisibleOnScenery())
            {
                ovilloJardines.SetVisibleOnScenery(false);
            }

            if (Globals.caminante.transform.position.x > ovilloCueva.transform.position.x)
            {
                Globals.FlipWanderer(true);
            }

            Globals.caminanteAnimator.Play("Taking");

            yield return new WaitForSeconds(0.8f);

            Globals.FlipWanderer(false);
            Globals.SetIdle();

            yield return new WaitForSeconds(0.5f);

            InterfacesCaminanteScript.interactionLock = false;
            NavegacionScript.navigation = true;
        }
    }

    /// <summary>
    /// Runs every frame, but the first block acts only while the garden yarn is still interactive,
    /// so the layer change happens once. The second block reveals the cave yarn unless it is
    /// already shown or the stored status is SELLO, EN_TRANSITO or RECOGIDO, which keeps it hidden
    /// after it has been moved, used or picked up.
    /// </summary>
    private void Update()
    {
        if (movimientoJardines.point == movimientoJardines.points.Length)
        {
            if (ovilloJardines.gameObject.activeSelf && ovilloJardines.IsInteractiveOnScenery())
            {
                movimientoJardines.enabled = false;
                ovilloJardines.SetInteractiveOnScenery(false);
                ovilloJardines.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = "Escenario";
                ovilloJardines.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 51;
            }

            if (!movimientoJardines.enabled &&
                !ovilloCueva.IsInteractiveAndVisibleOnScenery() &&
                !"SELLO".Equals(Settings.sceneryObjects["OvilloDoradoJardines"].Status) &&
                !"EN_TRANSITO".Equals(Settings.sceneryObjects["OvilloDoradoJardines"].Status) &&
                !"RECOGIDO".Equals(Settings.sceneryObjects["OvilloDoradoJardines"].Status))
            {
                ovilloCueva.SetInteractiveAndVisibleOnScenery(true);
            }
        }
    }

    /// <summary>
    /// Swaps the cave yarn at the seal for the fountain yarn. Both fades are set immediate, so the
    /// swap shows no blend. The fountain yarn plays its unravel animation, the door opens, and the
    /// yarn rolls back along MovingScript and fades out.
    /// </summary>
    private IEnumerator UsarOvillo()
    {
        movimientoCueva.enabled = false;

        Globals.SetIdleAuto(ovilloFuente.transform);

        yield return new WaitForSeconds(0.3f);

        if (Globals.caminante.transform.position.x > ovilloCueva.transform.position.x)
        {
            Globals.FlipWanderer(true);
        }

        Globals.caminanteAnimator.Play("Taking");

        yield return new WaitForSeconds(0.4f);

        ovilloFuente.objetoEscenario.transform.localPosition = ovilloFuente.objetoEscenario.GetComponent<MovingScript>().from;
        ovilloFuente.SetVisibleOnScenery(true);
        // Shows the ball on the ground first, then switches to the door-opening animation once the
        // cave yarn has been hidden and the sound starts.
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloFuente.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        ovilloCueva.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
        ovilloCueva.objetoEscenarioScript.doing = false;
        ovilloCueva.objetoEscenarioScript.ready = true;
        ovilloCueva.SetInteractiveAndVisibleOnScenery(false);
        SoundManager.PlayOneShot("event:/FX/Objetos/OvilloDorado/MadejaDeshaciendose", true);
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_abrirPuerta");

        yield return new WaitForSeconds(0.4f);

        Globals.FlipWanderer(false);
        Globals.SetIdleUp();

        yield return new WaitForSeconds(0.4f);

        puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(true);
        puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);

        yield return new WaitForSeconds(3f);

        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAtras");
        ovilloFuente.objetoEscenario.GetComponent<MovingScript>().enabled = true;

        yield return new WaitForSeconds(0.3f);

        ovilloFuente.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        ovilloFuente.objetoEscenario.GetComponent<MovingScript>().enabled = false;
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloFuente.SetVisibleOnScenery(false);

        selloJardines.SetUsableWithObject(null);
        // The door status is ABIERTO, and the garden yarn status EN_TRANSITO keeps Update from
        // showing the cave yarn again and sends later MoverCueva calls to the pickup branch.
        Settings.sceneryObjects["PuertaDimensionalJardines"].SetStatus("ABIERTO", true, true);
        Settings.sceneryObjects["OvilloDoradoJardines"].SetStatus("EN_TRANSITO", true, true);

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarOvilloFuente()
    {
        StartCoroutine(UsarOvilloFuenteSub());
    }

    /// <summary>
    /// Door-opening sequence for the inventory yarn used on the seal. A telekinesis animation fades
    /// the fountain yarn in at the MovingScript start, then the same unravel, door and roll-back
    /// steps as UsarOvillo follow.
    /// </summary>
    private IEnumerator UsarOvilloFuenteSub()
    {
        Globals.SetIdleAuto(ovilloFuente.transform);

        yield return new WaitForSeconds(0.3f);

        if (Globals.caminante.transform.position.x > selloJardines.transform.position.x)
        {
            Globals.FlipWanderer(true);
        }

        // The telekinesis event starts at once here and is stopped with a fade 1.5 plus 0.6
        // seconds later, after the yarn has appeared.
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");

        yield return new WaitForSeconds(1.5f);

        ovilloFuente.objetoEscenario.transform.localPosition = ovilloFuente.objetoEscenario.GetComponent<MovingScript>().from;
        ovilloFuente.SetVisibleOnScenery(true);
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloFuente.objetoEscenario.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.FlipWanderer(false);
        Globals.SetIdleUp();
        SoundManager.PlayOneShot("event:/FX/Objetos/OvilloDorado/MadejaDeshaciendose", true);
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_abrirPuerta");

        yield return new WaitForSeconds(0.8f);

        puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(true);
        puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);

        yield return new WaitForSeconds(3f);

        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAtras");
        ovilloFuente.objetoEscenario.GetComponent<MovingScript>().enabled = true;

        yield return new WaitForSeconds(0.3f);

        ovilloFuente.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        ovilloFuente.objetoEscenario.GetComponent<MovingScript>().enabled = false;
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovilloFuente.SetVisibleOnScenery(false);

        // The yarn leaves the inventory and its status becomes EN_TRANSITO. With the door ABIERTO,
        // Reset keeps the door open and leaves the fountain yarn hidden.
        Settings.sceneryObjects["OvilloDoradoFuente"].SetStatus("EN_TRANSITO", true, true);
        Settings.inventoryObjects.Remove("OvilloDorado");
        selloJardines.SetUsableWithObject(null);
        Settings.sceneryObjects["PuertaDimensionalJardines"].SetStatus("ABIERTO", true, true);
        selloJardines.doing = false;
        selloJardines.ready = true;

        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarPortal()
    {
        StartCoroutine(UsarPortalSub());
    }

    /// <summary>
    /// Teleports the walker to the Marana scenery. Up movement is forced while the position check
    /// is skipped, the walker sprite fades out, the door closes, ambient sound and music stop, and
    /// the black filter fades in before the scenery switch.
    /// </summary>
    private IEnumerator UsarPortalSub()
    {
        Globals.teletransporteEscenario = true;

        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceUp = true;

        yield return new WaitForSeconds(0.3f);

        Globals.caminanteSprite.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        NavegacionScript.forceUp = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;

        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");

        yield return new WaitForSeconds(2.2f);

        puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(false);

        yield return new WaitForSeconds(1f);

        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        // Order matters: the dictionary is indexed by Settings.scenery, so the gardens entry must
        // be reset before the key changes to "Marana/Entreplanta" and the new entry is
        // initialised.
        EscenariosScript.dictionary[Settings.scenery].Reset();

        Globals.caminante.transform.position = posicionMarana.position;
        Settings.scenery = "Marana/Entreplanta";

        EscenariosScript.dictionary[Settings.scenery].Init();

        selloMaranaScript.AbrirPortal("TransporteMaranaJardines");

        // teletransporteEscenario stays true and the interaction lock is left as it was;
        // RegresarSub clears both at the end of the return trip.
        puertaDimensionalJardin.objetoEscenarioScript.doing = false;
        puertaDimensionalJardin.objetoEscenarioScript.ready = true;
    }

    public void Regresar(bool caminosAbiertos)
    {
        StartCoroutine(RegresarSub(caminosAbiertos));
    }

    /// <summary>
    /// Return trip from Marana. The black filter fades out, ambient sound and music come from
    /// whichever scenery Settings.scenery names at that moment, the door opens, and the fountain
    /// yarn rolls in to rest at the seal.
    /// </summary>
    private IEnumerator RegresarSub(bool caminosAbiertos)
    {
        puertaDimensionalJardin.SetVisibleOnScenery(false);
        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        Globals.filtroNegro.SetActive(false);
        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);

        yield return new WaitForSeconds(1f);

        puertaDimensionalJardin.SetVisibleOnScenery(true);
        puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);

        yield return new WaitForSeconds(3f);

        // MovingScript's ends are swapped for the roll-in. With from A and to B, the yarn starts
        // at B and moves toward A. After one second the ends go back to A and B, so later
        // roll-backs still run from A to B.
        MovingScript movingScript = ovilloFuente.objetoEscenario.GetComponent<MovingScript>();
        Vector3 tmpFrom = movingScript.from;
        Vector3 tmpTo = movingScript.to;
        ovilloFuente.objetoEscenario.transform.localPosition = tmpTo;
        ovilloFuente.SetInteractiveAndVisibleOnScenery(true);
        ovilloFuente.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAdelante");
        movingScript.from = tmpTo;
        movingScript.to = tmpFrom;
        movingScript.enabled = true;

        yield return new WaitForSeconds(1f);

        movingScript.enabled = false;
        movingScript.from = tmpFrom;
        movingScript.to = tmpTo;
        ovilloFuente.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");

        selloJardines.SetUsableWithObject(null);
        // Marks the fountain yarn as resting at the seal. Reset shows it there, and MoverCueva
        // then takes its pickup branch.
        Settings.sceneryObjects["OvilloDoradoFuente"].SetStatus("SELLO", true, true);

        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        // Forces downward movement while the walker fades in, mirroring the forced upward exit in
        // UsarPortalSub.
        NavegacionScript.forceDown = true;

        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(1.3f);

        NavegacionScript.forceDown = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;

        Globals.SetIdle();

        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz", true);
        puertaDimensionalJardin.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");

        yield return new WaitForSeconds(2.2f);

        puertaDimensionalJardin.SetInteractiveAndVisibleOnScenery(false);

        string text = null;

        // If caminosAbiertos is true, the same dialogue plays on every return. Otherwise a
        // dialogue plays only on the first return, while the flag is "INICIO", and the flag is
        // then set to "INICIADO" so that branch is not taken again. In every other case text stays
        // null and no dialogue plays.
        if (caminosAbiertos)
        {
            text = "text:/DSONNANT4";
        }
        else if("INICIO".Equals(Settings.sceneryObjects["PrimerRetornoMaranaJardines"].Status))
        {
            text = "text:/DSONNANT1E";

            Settings.sceneryObjects["PrimerRetornoMaranaJardines"].SetStatus("INICIADO", true, true);
        }

        if (text != null)
        {
            Globals.caminanteScript.sonadorNino.SetActive(true);
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;

            yield return new WaitForSeconds(0.5f);

            Globals.caminanteAnimator.Play("Look/Down/Front");

            yield return new WaitForSeconds(0.5f);

            PersonajeScript sonadorNino = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            // The character's textId is set before Execute so this call opens the chosen dialogue.
            // The coroutine then waits until the dialogue interface closes before fading the
            // spirit out.
            Settings.characters["SonadorNino"].textId = text;
            sonadorNino.Execute();

            yield return new WaitWhile(() => { return Globals.interfazDialogos.activeSelf; });

            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
            SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY, true);

            yield return new WaitForSeconds(1f);

            Globals.caminanteScript.sonadorNino.SetActive(false);
        }

        // Releases the teleport flag, the interaction lock and navigation only after the optional
        // dialogue has finished.
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    /// When the inventory is full, neither the status nor the seal changes. Otherwise the fountain
    /// yarn becomes RECOGIDO and the seal accepts "OvilloDorado" again.
    /// </summary>
    public void CogerOvilloFuente()
    {
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects["OvilloDoradoFuente"].SetStatus("RECOGIDO", true, true);
            selloJardines.SetUsableWithObject("OvilloDorado");
        }
    }
}
