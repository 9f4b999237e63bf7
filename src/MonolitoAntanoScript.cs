/*
 * Runs a monolith puzzle. Essences placed through the monolith interface activate it; then
 * "OvilloDorado" used on it opens a dimensional door that carries the walker to
 * "Marana/Entreplanta" and back. Progress lives in Settings.sceneryObjects under the monolith,
 * door and yarn names and "DialogoSonador" plus the monolith name. Reset rebuilds sprites,
 * actions, usable object and visibility from those statuses. Coroutines pass control through
 * static fields of InterfazMonolitoScript, NavegacionScript and InterfacesCaminanteScript.
 * UsarOvillo, Regresar and EsenciasCompletas end by releasing interactionLock and navigation;
 * UsarPortal leaves them for Regresar.
 */
using System;
using System.Collections;
using UnityEngine;

/*
 * Actions
 */
public class MonolitoAntanoScript : MonoBehaviour, IMonolitoAntano, IObjetoDinamico
{
    /// <summary>
    /// The three objects whose objectName values key their saved statuses.
    /// </summary>
    public ObjetoScript monolito;
    public ObjetoScript puertaDimensional;
    public ObjetoScript ovillo;

    /// <summary>
    /// World position the walker is moved to when the portal is used.
    /// </summary>
    public Transform posicionMarana;
    /// <summary>
    /// AbrirPortal is called on this with identificadorPortal after the scene switch in
    /// UsarPortalSub.
    /// </summary>
    public SelloMaranaScript selloMaranaScript;
    public String identificadorPortal;
    /// <summary>
    /// Stone shown as the reward in EsenciasCompletas. It is reparented to the walker while shown
    /// and back to this object afterwards, and its name is the inventory entry.
    /// </summary>
    public GameObject objetoPiedra;
    /// <summary>
    /// The Length of this array bounds the slot loop in EsenciasCompletas, so each interface array
    /// there needs at least that many elements.
    /// </summary>
    public String[] esencias;

    public String[] GetEsencias()
    {
        return esencias;
    }

    public ObjetoScript GetMonolito()
    {
        return monolito;
    }

    public void RegisterStatus()
    {
        // Added only when missing, so saved progress survives. The monolith, door and yarn start
        // at "".
        if (!Settings.sceneryObjects.ContainsKey(monolito.objectName))
        {
            Settings.sceneryObjects.Add(monolito.objectName, new ObjetoEstado("", monolito.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(puertaDimensional.objectName))
        {
            Settings.sceneryObjects.Add(puertaDimensional.objectName, new ObjetoEstado("", puertaDimensional.ignoreMementoMori));
        }

        if (!Settings.sceneryObjects.ContainsKey(ovillo.objectName))
        {
            Settings.sceneryObjects.Add(ovillo.objectName, new ObjetoEstado("", ovillo.ignoreMementoMori));
        }

        // The key is built per monolith, so each monolith has its own spirit dialogue. It starts
        // at "INICIO" with ignoreMementoMori set to true.
        if (!Settings.sceneryObjects.ContainsKey("DialogoSonador" + monolito.objectName))
        {
            Settings.sceneryObjects.Add("DialogoSonador" + monolito.objectName, new ObjetoEstado("INICIO",  true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        monolito.RegisterStatus();
        puertaDimensional.RegisterStatus();
        // The yarn is hidden first and made visible again only by the "SELLO" block at the end.
        ovillo.SetInteractiveAndVisibleOnScenery(false);

        //Monolito
        if ("ACTIVADO".Equals(Settings.sceneryObjects[monolito.objectName].Status))
        {
            //Monolito
            monolito.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("MonolitoActivado");
            // Activated monolith: the navigation point moves to x 0.2 (x 0 when inactive), and
            // "usar" is removed so the essence interface can no longer be opened.
            monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(0.2f, -0.64f, 0);
            monolito.objetoEscenarioScript.RemoveAction("usar");

            //PuertaDimensional + Ovillo
            if ("ABIERTO".Equals(Settings.sceneryObjects[puertaDimensional.objectName].Status))
            {
                // Door already open: the yarn has been used, so nothing can be used on the
                // monolith.
                monolito.objetoEscenarioScript.SetUsableWithObject(null);
                puertaDimensional.SetInteractiveAndVisibleOnScenery(true);
                puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbierta");
            }
            else
            {
                // Door closed: the active monolith accepts the yarn and the door stays hidden.
                monolito.objetoEscenarioScript.SetUsableWithObject("OvilloDorado");
                puertaDimensional.SetInteractiveAndVisibleOnScenery(false);
                puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrada");
            }
        }
        else
        {
            //Monolito
            monolito.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("Monolito");
            monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(0, -0.64f, 0);
            monolito.objetoEscenarioScript.AddAction("usar");
            monolito.objetoEscenarioScript.SetUsableWithObject(null);

            //PuertaDimensional + Ovillo
            puertaDimensional.SetInteractiveAndVisibleOnScenery(false);
            puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrada");

            // A fresh monolith with status "" is set to "000000000" with saving off. SetStatus
            // passes the same flag for both SetStatus arguments.
            if ("".Equals(Settings.sceneryObjects[monolito.objectName].Status))
            {
                SetStatus("000000000", false);
            }
        }

        //Ovillo
        if ("SELLO".Equals(Settings.sceneryObjects[ovillo.objectName].Status))
        {
            //Monolito
            monolito.objetoEscenarioScript.RemoveAction("usar");
            // This block runs last and overrides both branches above. With the yarn at "SELLO",
            // the monolith has neither "usar" nor a usable object.
            monolito.objetoEscenarioScript.SetUsableWithObject(null);

            //Ovillo
            ovillo.objetoEscenario.transform.localPosition = ovillo.objetoEscenario.GetComponent<MovingScript>().from;
            // The yarn rests at its MovingScript.from position when shown.
            ovillo.SetInteractiveAndVisibleOnScenery(true);
        }
    }

    /// <summary>
    /// The save flag is passed as both boolean arguments of ObjetoEstado.SetStatus and defaults to
    /// true.
    /// </summary>
    public void SetStatus(String status, Boolean save = true)
    {
        Settings.sceneryObjects[monolito.objectName].SetStatus(status, save, save);
    }

    public void AbrirInterfaz()
    {
        StartCoroutine(AbrirInterfazSub());
    }
    private IEnumerator AbrirInterfazSub()
    {
        // After 0.5 s, this script and the monolith name are stored in InterfazMonolitoScript's
        // static fields before the interface object is activated.
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.5f);

        InterfazMonolitoScript.monolitoScript = this;
        InterfazMonolitoScript.objectName = monolito.objectName;

        Globals.interfazMonolito.SetActive(true);
    }

    public void UsarOvillo()
    {
        StartCoroutine(UsarOvilloSub());
    }
    /// <summary>
    /// Total run time is 7.1 s (0.3 + 1.5 + 0.6 + 0.8 + 3 + 0.3 + 0.6). In order: telekinesis sound
    /// and animation, the yarn fades in at its from position, it unravels, the door opens, and the
    /// yarn rolls away and fades out.
    /// </summary>
    private IEnumerator UsarOvilloSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);

        Globals.caminanteAnimator.Play("Telekinesis/Back");
        yield return new WaitForSeconds(1.5f);
        ovillo.objetoEscenario.transform.localPosition = ovillo.objetoEscenario.GetComponent<MovingScript>().from;
        ovillo.SetVisibleOnScenery(true);
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovillo.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        Globals.SetIdleUp();
        SoundManager.PlayOneShot("event:/FX/Objetos/OvilloDorado/MadejaDeshaciendose");
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_abrirPuerta");
        yield return new WaitForSeconds(0.8f);

        puertaDimensional.SetInteractiveAndVisibleOnScenery(true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz");
        yield return new WaitForSeconds(3);

        // Sorting order is raised to 1 while the yarn rolls and fades, then reset to 0 before it
        // is hidden.
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAtras");
        // MovingScript is enabled for 0.9 s (0.3 + 0.6) and then disabled.
        ovillo.objetoEscenario.GetComponent<MovingScript>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        ovillo.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);

        ovillo.objetoEscenario.GetComponent<MovingScript>().enabled = false;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        ovillo.SetVisibleOnScenery(false);
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;

        // The yarn becomes "EN_TRANSITO", leaves the inventory, and the door becomes "ABIERTO". A
        // later Reset therefore shows the door open and nothing usable on the monolith.
        Settings.sceneryObjects[ovillo.objectName].SetStatus("EN_TRANSITO", true, true);
        Settings.inventoryObjects.Remove("OvilloDorado");
        monolito.objetoEscenarioScript.SetUsableWithObject(null);
        Settings.sceneryObjects[puertaDimensional.objectName].SetStatus("ABIERTO", true, true);

        monolito.objetoEscenarioScript.doing = false;
        monolito.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void UsarPortal()
    {
        StartCoroutine(UsarPortalSub());
    }
    /// <summary>
    /// For 0.9 s the walker is forced upward with position checks skipped while fading out.
    /// teletransporteEscenario stays true until RegresarSub clears it. interactionLock and
    /// navigation are not released here.
    /// </summary>
    private IEnumerator UsarPortalSub()
    {
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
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
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;

        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz");
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetInteractiveAndVisibleOnScenery(false);

        yield return new WaitForSeconds(1f);

        Globals.environmentSoundManager.StopAllAmbientEvents();
        Globals.environmentSoundManager.StopAllMusicEvents();

        Globals.filtroNegro.SetActive(true);
        Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        // Order matters. The current scenery is reset, the walker is moved, and Settings.scenery
        // is changed before Init, so Reset and Init each run on their own entry. Only then is the
        // portal opened.
        EscenariosScript.dictionary[Settings.scenery].Reset();
        Globals.caminante.transform.position = posicionMarana.position;
        Settings.scenery = "Marana/Entreplanta";
        EscenariosScript.dictionary[Settings.scenery].Init();
        selloMaranaScript.AbrirPortal(identificadorPortal);

        puertaDimensional.objetoEscenarioScript.doing = false;
        puertaDimensional.objetoEscenarioScript.ready = true;
    }

    public void Regresar()
    {
        StartCoroutine(RegresarSub());
    }
    /// <summary>
    /// The black filter fades out, and ambient and music come from whichever scenery
    /// Settings.scenery names at that moment. The door then reopens so the yarn and the walker can
    /// come back through it.
    /// </summary>
    private IEnumerator RegresarSub()
    {
        puertaDimensional.SetVisibleOnScenery(false);

        Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        Globals.filtroNegro.SetActive(false);

        Globals.environmentSoundManager.SetAmbientEvents(EscenariosScript.dictionary[Settings.scenery].sonidosAmbiente);
        Globals.environmentSoundManager.SetMusicEvents(EscenariosScript.dictionary[Settings.scenery].musica);

        yield return new WaitForSeconds(1f);

        puertaDimensional.SetVisibleOnScenery(true);
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimAbrir");
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz");
        yield return new WaitForSeconds(3f);

        // From and to are saved so the yarn can start at to and run with the endpoints swapped.
        // They are restored after 1 s so UsarOvilloSub and Reset still treat from as the resting
        // point.
        MovingScript movingScript = ovillo.objetoEscenario.GetComponent<MovingScript>();
        Vector2 from = movingScript.from;
        Vector2 to = movingScript.to;
        ovillo.objetoEscenario.transform.localPosition = to;
        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 1;
        ovillo.SetInteractiveAndVisibleOnScenery(true);
        ovillo.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_ruedaAdelante");

        movingScript.from = to;
        movingScript.to = from;

        movingScript.enabled = true;
        yield return new WaitForSeconds(1f);
        movingScript.enabled = false;
        movingScript.from = from;
        movingScript.to = to;

        ovillo.objetoEscenario.GetComponent<MeshRenderer>().sortingOrder = 0;
        ovillo.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Iovillo_suelo");
        monolito.objetoEscenarioScript.SetUsableWithObject(null);
        // "SELLO" makes Reset show the yarn at from and leave the monolith with no "usar" and no
        // usable object.
        Settings.sceneryObjects[ovillo.objectName].SetStatus("SELLO", true, true);

        // Mirrors UsarPortalSub with forceDown: the walker fades in for 1.3 s with position checks
        // skipped.
        NavegacionScript.skipPositionCheck = true;
        NavegacionScript.forcedNavigation = true;
        NavegacionScript.forceDown = true;
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 1;
        Globals.caminanteSprite.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(1.3f);
        Globals.caminanteSprite.GetComponent<MeshRenderer>().sortingOrder = 0;
        NavegacionScript.forceDown = false;
        NavegacionScript.skipPositionCheck = false;
        NavegacionScript.forcedNavigation = false;

        Globals.SetIdle();
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot("event:/FX/Entorno/Puertas/PuertaLuz");
        puertaDimensional.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("Puerta_DimCerrar");
        yield return new WaitForSeconds(2.2f);
        puertaDimensional.SetInteractiveAndVisibleOnScenery(false);

        // Door status "" makes Reset show it closed and hidden. The teleport flag is cleared and
        // control returns to the player.
        Settings.sceneryObjects[puertaDimensional.objectName].SetStatus("", true, true);
        Globals.teletransporteEscenario = false;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    public void CogerOvillo()
    {
        // Only when the inventory has room. Otherwise nothing changes. This method itself does not
        // add the yarn to the inventory.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.sceneryObjects[ovillo.objectName].SetStatus("RECOGIDO", true, true);
            monolito.objetoEscenarioScript.SetUsableWithObject("OvilloDorado");
        }
    }

    /// <summary>
    /// A public iterator, so nothing runs until it is iterated, for example by StartCoroutine. It
    /// fades out slot indices 0 to esencias.Length - 1 in all five interface arrays, then closes
    /// the interface animation and background over 2.4 s.
    /// </summary>
    public IEnumerator EsenciasCompletas()
    {
        // Set before the fade-outs start, so the interface is marked closed for the whole
        // sequence.
        InterfazMonolitoScript.opened = false;

        Globals.punteroScript.SetPuntero("Puntero-espera");

        InterfazMonolitoScript.instance.botonConfirmar.GetComponent<FadeOutScript>().enabled = true;
        for (int i = 0; i < esencias.Length; i++)
        {
            InterfazMonolitoScript.instance.botonesInventario[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.iconosInventario[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.cantidadesInventario[i].GetComponent<FadeOutTextScript>().enabled = true;
            InterfazMonolitoScript.instance.botonesMonolito[i].GetComponent<FadeOutScript>().enabled = true;
            InterfazMonolitoScript.instance.iconosMonolito[i].GetComponent<FadeOutScript>().enabled = true;
        }

        yield return new WaitForSeconds(0.6f);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Textos/InterfazTextosCerrar");
        InterfazMonolitoScript.instance.anim.Play("Cerrar");

        yield return new WaitForSeconds(1.2f);
        InterfazMonolitoScript.instance.fondo.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        //Monolito
        Settings.sceneryObjects[monolito.objectName].SetStatus("ACTIVADO", true, true);
        // The status is saved before the visuals change. The steps below mirror Reset's "ACTIVADO"
        // branch with the door still closed.
        monolito.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("MonolitoActivado");
        monolito.objetoEscenarioScript.navigationPoint.transform.localPosition = new Vector3(0.2f, -0.64f, 0);
        monolito.objetoEscenarioScript.RemoveAction("usar");
        // The active monolith now accepts the yarn, which leads to UsarOvillo.
        monolito.objetoEscenarioScript.SetUsableWithObject("OvilloDorado");
        SoundManager.PlayOneShot3D("event:/FX/Entorno/BalizaOn_3D", transform.position);

        //Piedra
        yield return new WaitForSeconds(1f);
        Globals.caminanteAnimator.Play("HandsUp");
        yield return new WaitForSeconds(1.5f);
        objetoPiedra.transform.SetParent(Globals.caminante.transform);

        // The walker's current inventory object is swapped for the stone while
        // GetInventoryObjectUp shows it, then restored.
        GameObject objetoInventarioTemporal = Globals.caminanteScript.objetoInventario;
        Globals.caminanteScript.objetoInventario = objetoPiedra;

        Globals.caminanteScript.GetInventoryObjectUp(null, objetoPiedra.name, new Vector2(-0.01f, -0.03f));
        // Waits until the stone is deactivated, which ends the pick-up display.
        yield return new WaitWhile(() => objetoPiedra.activeSelf);

        Globals.caminanteScript.objetoInventario = objetoInventarioTemporal;
        objetoPiedra.transform.SetParent(transform);

        // The stone is added only if the inventory has room. Otherwise it is not added.
        if (Settings.inventoryObjects.Count < Globals.inventoryMax)
        {
            Settings.inventoryObjects.Add(objetoPiedra.name);
        }

        yield return new WaitForSeconds(1f);
        Globals.caminanteAnimator.Play("HandsDown");

        yield return new WaitForSeconds(1f);

        //Si hay sonador, primero aparecerá para atender las preguntas que puedan surgir sobre la esencia astral
        if ("INICIO".Equals(Settings.sceneryObjects["DialogoSonador" + monolito.objectName].Status))
        {
            // "INICIO" becomes "INICIADO", so the spirit's explanation ("text:/DSONNANY4") plays
            // at most once per monolith.
            Settings.sceneryObjects["DialogoSonador" + monolito.objectName].SetStatus("INICIADO", true, true);

            yield return new WaitForSeconds(0.5f);
            Globals.caminanteScript.sonadorNino.SetActive(true);

            SoundManager.PlayOneShot3D(
                "event:/FX/Personajes/Espiritu/EspirituIn_3D",
                Globals.caminanteScript.sonadorNino.transform.position,
                Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY
            );

            Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.5f);

            Globals.caminanteAnimator.Play("Look/Down/Front");

            yield return new WaitForSeconds(0.5f);
            PersonajeScript personajeScript = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
            Settings.characters["SonadorNino"].textId = "text:/DSONNANY4";
            personajeScript.Execute();

            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;

            SoundManager.PlayOneShot3D(
                "event:/FX/Personajes/Espiritu/EspirituOut_3D",
                Globals.caminanteScript.sonadorNino.transform.position,
                Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY
            );

            yield return new WaitForSeconds(1f);
            Globals.caminanteScript.sonadorNino.SetActive(false);
        }

        // Runs whether or not the spirit appeared. The interface is hidden last, after control is
        // released.
        monolito.objetoEscenarioScript.doing = false;
        monolito.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;

        InterfazMonolitoScript.instance.botonConfirmar.SetActive(false);
        Globals.interfazMonolito.SetActive(false);
    }
}
