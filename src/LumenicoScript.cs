/*
 * Drives Lumenico's story through the status string in Settings.sceneryObjects["Lumenico"]. The
 * first talk turns INICIO into ENFERMO, DialogoRecuperado sets RECUPERADO, and holding the
 * Renovacion_Rota essence turns RECUPERADO into RECUPERADO_REPARAR, whose repair scene ends in
 * RECUPERADO_FINAL. Talk picks a branch from that status and starts one of three coroutines. Each
 * one zooms and moves the camera, plays dialogue through the shared PersonajeScript and waits for
 * the dialogue interface to close. Each ends by re-enabling navigation, clearing the interaction
 * lock and marking Lumenico's scenery script ready, with doing true while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LumenicoScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript lumenico;
    public ObjetoScript clavem;
    public ObjetoScript farolaIzq;
    public ObjetoScript farolaDer;
    public PersonajeScript dialogo;
    public tk2dSpriteAnimator lumenicoAnim;
    public GameObject emblema;
    public GameObject esenciaRenovacionRota;
    public GameObject esenciaRenovacion;
    public PersonajeMovimientoScript movimientoCaminante;

    /// <summary>
    /// Dialogue ids that each status cycles through, each with its own counter below; the counters
    /// are instance fields, so they start at 0 for every new component.
    /// </summary>
    readonly string[] dialogo2 = { "text:/DLUMMAR2", "text:/DLUMMAR3" };
    readonly string[] dialogo9 = { "text:/DLUMMAR9", "text:/DLUMMAR10", "text:/DLUMMAR11" };
    readonly string[] dialogo14 = { "text:/DLUMMAR14A", "text:/DLUMMAR14B", "text:/DLUMMAR14C" };

    int contDial2 = 0;
    int contDial9 = 0;
    int contDial14 = 0;

    /// <summary>
    /// True from the start to the end of each coroutine in this class.
    /// </summary>
    [HideInInspector]
    public bool doing = false;

    /// <summary>
    /// Adds only missing keys, so saved statuses are never overwritten. It also seeds Bisabuela,
    /// CandeJardines and Plataformas, which DialogoRecuperado and RepararEsenciaRenovacion index
    /// directly without checking.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey("Lumenico"))
        {
            Settings.sceneryObjects.Add("Lumenico", new ObjetoEstado("INICIO", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("Bisabuela"))
        {
            Settings.sceneryObjects.Add("Bisabuela", new ObjetoEstado("", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("CandeJardines"))
        {
            Settings.sceneryObjects.Add("CandeJardines", new ObjetoEstado("INICIO", false));
        }

        if (!Settings.sceneryObjects.ContainsKey("Plataformas"))
        {
            Settings.sceneryObjects.Add("Plataformas", new ObjetoEstado("", true));
        }

        if (!Settings.sceneryObjects.ContainsKey("SelloMarana"))
        {
            Settings.sceneryObjects.Add("SelloMarana", new ObjetoEstado("", true));
        }
    }

    public void Reset()
    {
        RegisterStatus();
        lumenico.RegisterStatus();

        // StartsWith matches RECUPERADO, RECUPERADO_REPARAR and RECUPERADO_FINAL, so every healed
        // stage shows the active animation.
        if (Settings.sceneryObjects["Lumenico"].Status.StartsWith("RECUPERADO"))
        {
            lumenicoAnim.Play("LumenicoActivado");
        }
        else
        {
            lumenicoAnim.Play("LumenicoDesactivado");
        }
    }

    public void Talk()
    {
        Globals.SetIdleUp();

        // Runs before the branch chain, so the same call that finds the broken essence falls
        // straight into the RECUPERADO_REPARAR branch.
        if ("RECUPERADO".Equals(Settings.sceneryObjects["Lumenico"].Status) && Settings.essences.ContainsKey("Renovacion_Rota"))
        {
            Settings.sceneryObjects["Lumenico"].SetStatus("RECUPERADO_REPARAR", true, true);
        }

        if ("INICIO".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            Settings.characters["Lumenico"].textId = "text:/DLUMMAR1";
            StartCoroutine(TalkSub());
            // Set after StartCoroutine, but TalkSub pauses at its first yield before reading the
            // status. It therefore already sees ENFERMO and plays the appear and disappear
            // animations.
            Settings.sceneryObjects["Lumenico"].SetStatus("ENFERMO", true, true);
        }
        else if ("ENFERMO".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            // With two ids, successive talks show DLUMMAR2, DLUMMAR3, then DLUMMAR2 again.
            Settings.characters["Lumenico"].textId = dialogo2[contDial2];
            contDial2 = (contDial2 + 1) % dialogo2.Length;
            StartCoroutine(TalkSub());
        }
        else if ("RECUPERADO".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            Settings.characters["Lumenico"].textId = dialogo9[contDial9];
            contDial9 = (contDial9 + 1) % dialogo9.Length;
            StartCoroutine(TalkSub());
        }
        else if ("RECUPERADO_REPARAR".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            // No textId is set here because the repair coroutine sets its own two dialogue ids.
            StartCoroutine(RepararEsenciaRenovacion());
        }
        else if ("RECUPERADO_FINAL".Equals(Settings.sceneryObjects["Lumenico"].Status))
        {
            Settings.characters["Lumenico"].textId = dialogo14[contDial14];
            contDial14 = (contDial14 + 1) % dialogo14.Length;
            StartCoroutine(TalkSub());
        }
    }

    /// <summary>
    /// Besides Lumenico's line, this releases the clavem object's scenery script (doing false,
    /// ready true). TalkSub releases only Lumenico's.
    /// </summary>
    public void DialogoClavem()
    {
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR4";
        StartCoroutine(TalkSub());
        clavem.objetoEscenarioScript.doing = false;
        clavem.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// The lamps are released in the same frame, while the dialogue coroutine is still running.
    /// </summary>
    public void DialogoFarolaApagada()
    {
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR5";
        StartCoroutine(TalkSub());
        farolaIzq.objetoEscenarioScript.doing = false;
        farolaIzq.objetoEscenarioScript.ready = true;
        farolaDer.objetoEscenarioScript.doing = false;
        farolaDer.objetoEscenarioScript.ready = true;
    }

    /// <summary>
    /// The coroutine runs to its first yield inside StartCoroutine. The Bisabuela, CandeJardines
    /// and Plataformas statuses are written right after, long before the cutscene ends.
    /// </summary>
    public void DialogoRecuperado()
    {
        Settings.sceneryObjects["Lumenico"].SetStatus("RECUPERADO", true, true);
        StartCoroutine(DialogoRecuperadoSub());
        Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO8AUTO", true, true);
        Settings.sceneryObjects["CandeJardines"].SetStatus("CAMINOS_ABIERTOS", true, true);
        Settings.sceneryObjects["Plataformas"].SetStatus("ABIERTAS_INICIO", true, true);
    }

    /// <summary>
    /// Cutscene order: zoom in, center on Lumenico, two dialogues with the lamps lit between them,
    /// move the walker, hand over the emblem, a last dialogue, zoom out. Each step waits for the
    /// previous one.
    /// </summary>
    IEnumerator DialogoRecuperadoSub()
    {
        doing = true;

        Globals.SetIdleUp();

        Globals.zoomScript.Zoom(0.6f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // Vector from the walker to Lumenico's navigation point. For example, a point at (3, 1)
        // with the walker at (1, 1) gives (2, 0).
        float x = lumenico.objetoEscenarioScript.navigationPoint.transform.position.x - Globals.caminante.transform.position.x;
        float y = lumenico.objetoEscenarioScript.navigationPoint.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(x, y), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        lumenicoAnim.Play("LumenicoApareceYHabla");
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR7";
        dialogo.Execute();

        // Waits until the dialogue interface is hidden again, which is how each dialogue in this
        // class is taken to have ended.
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        yield return new WaitForSeconds(1);

        lumenicoAnim.Play("LumenicoHablaCurado");
        farolaIzq.GetComponent<FarolaScript>().Encender();
        farolaDer.GetComponent<FarolaScript>().Encender();

        yield return new WaitForSeconds(2);

        Settings.characters["Lumenico"].textId = "text:/DLUMMAR8";
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.moveCamScript.Move(new Vector2(0f, 0.25f), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        // The wait below ends only when the movement component disables itself, so it must turn
        // its own enabled flag off when done.
        movimientoCaminante.Reset();
        movimientoCaminante.enabled = true;
        yield return new WaitWhile(() => movimientoCaminante.enabled);

        Globals.caminanteAnimator.Play("HandsUp");

        yield return new WaitForSeconds(1.5f);

        // Makes the emblem the walker's carried inventory object for a moment so
        // GetInventoryObjectUp animates it. It then waits for the emblem to be deactivated and
        // restores the previous object and the emblem's parent.
        emblema.transform.SetParent(Globals.caminante.transform);
        var caminanteScript = Globals.caminanteScript;
        var aux = caminanteScript.objetoInventario;
        caminanteScript.objetoInventario = emblema;
        caminanteScript.GetInventoryObjectUp(null, "EmblemaMinisterio", new Vector2(0, -0.03f));
        yield return new WaitWhile(() => emblema.activeSelf);
        caminanteScript.objetoInventario = aux;
        emblema.transform.SetParent(this.transform);

        // Added only after the pick-up animation has finished.
        Settings.inventoryObjects.Add("EmblemaMinisterio");

        yield return new WaitForSeconds(1);

        Globals.caminanteAnimator.Play("HandsDown");

        yield return new WaitForSeconds(1);

        Globals.SetIdleUp();
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR8C";
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        lumenicoAnim.Play("LumenicoActivado");

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        Settings.SaveAchievement("LOGRO_LUMENICO");

        NavegacionScript.navigation = true;

        InterfacesCaminanteScript.interactionLock = false;

        lumenico.objetoEscenarioScript.doing = false;
        lumenico.objetoEscenarioScript.ready = true;

        doing = false;
    }

    /// <summary>
    /// Repair cutscene: the broken essence rises from 0.3 to 0.6 above the walker and the whole
    /// essence appears on top of it. The broken one then vanishes, and the whole one sinks back to
    /// 0.3 and fades.
    /// </summary>
    IEnumerator RepararEsenciaRenovacion()
    {
        doing = true;

        Globals.SetIdleUp();

        Globals.zoomScript.Zoom(0.6f, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        lumenicoAnim.Play("LumenicoHablaCurado");
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR12";
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        Globals.caminanteAnimator.Play("HandsUp");

        yield return new WaitForSeconds(1.5f);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RecibirObjeto", true);

        Vector2 posCaminante = Globals.caminante.transform.position;
        // Targets are world offsets from the walker. With the walker at (1, 1), posCentral is
        // (0.99, 1.3) and posReparar is (0.99, 1.6).
        Vector2 posCentral = posCaminante + new Vector2(-0.01f, 0.3f);
        Vector2 posReparar = posCaminante + new Vector2(-0.01f, 0.6f);

        esenciaRenovacionRota.transform.position = posCentral;
        esenciaRenovacionRota.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        MovingScript movingScript = esenciaRenovacionRota.GetComponent<MovingScript>();
        movingScript.from = esenciaRenovacionRota.transform.localPosition;
        // The move is set in local coordinates, but its end is tested in world space against
        // posReparar. The wait ends only if a local rise of 0.3 reaches that world point within
        // 0.01.
        movingScript.to = movingScript.from + new Vector2(0, 0.3f);
        movingScript.enabled = true;

        yield return new WaitWhile(() => Vector2.Distance(posReparar, esenciaRenovacionRota.transform.position) > 0.01f);
        movingScript.enabled = false;

        // Placed at the broken essence's final local position and shown 0.6 seconds before the
        // broken one is hidden, so the two overlap during the swap.
        esenciaRenovacion.transform.localPosition = esenciaRenovacionRota.transform.localPosition;
        esenciaRenovacion.SetActive(true);

        yield return new WaitForSeconds(0.6f);

        esenciaRenovacionRota.GetComponent<FadeOutScript>().SetInmediate();
        esenciaRenovacionRota.SetActive(false);

        SoundManager.PlayOneShot("event:/FX/Esencias/Renovacion", true);

        esenciaRenovacion.GetComponent<tk2dSpriteAnimator>().Play();

        yield return new WaitForSeconds(3);

        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RecibirObjeto", true);

        yield return new WaitForSeconds(0.5f);

        movingScript = esenciaRenovacion.GetComponent<MovingScript>();
        movingScript.from = esenciaRenovacion.transform.localPosition;
        movingScript.to = movingScript.from - new Vector2(0, 0.3f);
        movingScript.enabled = true;

        // Same world-space check, this time back at posCentral.
        yield return new WaitWhile(() => Vector2.Distance(posCentral, esenciaRenovacion.transform.position) > 0.01f);
        movingScript.enabled = false;

        esenciaRenovacion.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(1);
        esenciaRenovacion.SetActive(false);

        Globals.caminanteAnimator.Play("HandsDown");

        yield return new WaitForSeconds(1);

        Globals.SetIdleUp();
        Settings.characters["Lumenico"].textId = "text:/DLUMMAR13";
        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        lumenicoAnim.Play("LumenicoActivado");

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        // Moving to RECUPERADO_FINAL and removing Renovacion_Rota keep Talk from promoting to
        // RECUPERADO_REPARAR again.
        Settings.sceneryObjects["Lumenico"].SetStatus("RECUPERADO_FINAL", true, true);
        Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO14-16", true, true);
        Settings.essences.Remove("Renovacion_Rota");
        Settings.AddEssence("Renovacion", 1);

        Settings.SaveAchievement("LOGRO_ESENCIA_INMORTAL");

        NavegacionScript.navigation = true;

        InterfacesCaminanteScript.interactionLock = false;

        lumenico.objetoEscenarioScript.doing = false;
        lumenico.objetoEscenarioScript.ready = true;

        doing = false;
    }

    /// <summary>
    /// Shared by Talk and the Dialogo methods, which set textId before starting it. The extra 2 on
    /// y places the camera higher than in the recovery cutscene.
    /// </summary>
    public IEnumerator TalkSub()
    {
        doing = true;

        Globals.zoomScript.Zoom(0.4f, 0.4f);
        Globals.SetIdleUp();
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        float x = lumenico.objetoEscenarioScript.navigationPoint.transform.position.x - Globals.caminante.transform.position.x;
        float y = lumenico.objetoEscenarioScript.navigationPoint.transform.position.y - Globals.caminante.transform.position.y;
        Globals.moveCamScript.Move(new Vector2(x, y + 2), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        // Read after the camera waits, so it sees statuses changed by the same call that started
        // this coroutine.
        if (Settings.sceneryObjects["Lumenico"].Status.StartsWith("RECUPERADO"))
        {
            lumenicoAnim.Play("LumenicoHablaCurado");
        }
        else
        {
            lumenicoAnim.Play("LumenicoApareceYHabla");
        }

        dialogo.Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        if (Settings.sceneryObjects["Lumenico"].Status.StartsWith("RECUPERADO"))
        {
            lumenicoAnim.Play("LumenicoActivado");
        }
        else
        {
            lumenicoAnim.Play("LumenicoDesaparece");
        }

        Globals.moveCamScript.Move(new Vector2(0, 0.25f), 1.5f);
        yield return new WaitWhile(Globals.moveCamScript.IsActive);

        Globals.zoomScript.Zoom(1, 0.4f);
        yield return new WaitWhile(Globals.zoomScript.IsActive);

        NavegacionScript.navigation = true;

        InterfacesCaminanteScript.interactionLock = false;

        lumenico.objetoEscenarioScript.doing = false;
        lumenico.objetoEscenarioScript.ready = true;

        doing = false;
    }
}
