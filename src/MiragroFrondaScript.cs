/*
 * Drives the ghost Miragro through a sequence of scenery points and its dialogue, with all
 * progress kept in the shared Settings.sceneryObjects entry for Miragro. The status runs
 * DESACTIVADO, then INVISIBLE_n after Activate, then VISIBLE_n after MakeVisible, where n is the
 * index of the point Miragro stands on. Each Interact advances one point through MoverSub until
 * the point counter passes 8, after which it talks instead. Reset rebuilds position, visibility,
 * essence type and the linked illusory flora from these stored strings, so they must keep this
 * exact format.
 */
using System.Collections;
using UnityEngine;

public class MiragroFrondaScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript miragro;
    public PersonajeMovimientoScript movimiento;
    public PersonajeScript dialogo;
    public ObjetoScript floraIlusoria;
    /// <summary>
    /// Remembers whether the astral plane was on at the last Update, so each switch between planes
    /// runs its fade and visibility change only once.
    /// </summary>
    private bool astral;
    /// <summary>
    /// Index into dialogo1, wrapped with modulo so repeated talks cycle A, B, A, B.
    /// </summary>
    private int contDial1;
    private readonly string[] dialogo1 = { "text:/DMIRFRON1A", "text:/DMIRFRON1B" };
    private int contDial3;
    private readonly string[] dialogo3 = { "text:/DMIRFRON3A", "text:/DMIRFRON3B", "text:/DMIRFRON3C" };

    /// <summary>
    ///     Registers the initial state of the object.
    /// </summary>
    public void RegisterStatus()
    {
        // Entries are added only when missing, so a status already in Settings wins over the
        // defaults given here.
        if (!Settings.sceneryObjects.ContainsKey(miragro.objectName)) Settings.sceneryObjects.Add(miragro.objectName, new ObjetoEstado(miragro.status ?? "", false));
        if (!Settings.sceneryObjects.ContainsKey(floraIlusoria.objectName)) Settings.sceneryObjects.Add(floraIlusoria.objectName, new ObjetoEstado(floraIlusoria.status ?? "", false));

        // The grave starts as ENTERRADO, which Talk reads to pick the first dialogue set.
        if (!Settings.sceneryObjects.ContainsKey("TumbaMiragro")) Settings.sceneryObjects.Add("TumbaMiragro", new ObjetoEstado("ENTERRADO", false));
    }

    /// <summary>
    ///     Restores the initial state of the object.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        miragro.RegisterStatus();

        // Only these three status families are handled, and the DESACTIVADO check runs first
        // because it is an exact match.
        if (Settings.sceneryObjects[miragro.objectName].Status.Equals("DESACTIVADO"))
        {
            miragro.SetInteractiveAndVisibleOnScenery(false);
            miragro.objetoMeditacionScript.SetTipoEsencia("abierta");
        }
        else if (Settings.sceneryObjects[miragro.objectName].Status.StartsWith("INVISIBLE"))
        {
            miragro.SetInteractiveAndVisibleOnScenery(false);
            miragro.objetoMeditacionScript.SetTipoEsencia("custom");
        }
        else if (Settings.sceneryObjects[miragro.objectName].Status.StartsWith("VISIBLE"))
        {
            miragro.SetInteractiveAndVisibleOnScenery(true);
            miragro.objetoMeditacionScript.SetTipoEsencia("abierta");
        }

        movimiento.Stop();
        movimiento.enabled = false;
        var p = 0;
        // INVISIBLE_n also contains VISIBLE_, so a hidden Miragro is placed on its stored point
        // too; DESACTIVADO keeps p at 0.
        if (Settings.sceneryObjects[miragro.objectName].Status.Contains("VISIBLE_"))
        {
            // The number after the underscore is the index of the point already reached, and point
            // is set to the next index; for example VISIBLE_4 places Miragro at points[4] with
            // point 5.
            p = int.Parse(Settings.sceneryObjects[miragro.objectName].Status.Split('_')[1]);
            // Status _9 is written by Talk, not by a move, so Miragro still stands on points[8];
            // with point 9 the next Interact goes to Talk.
            if (p == 9) p = 8;
        }

        miragro.transform.position = movimiento.points[p].position;
        movimiento.point = p + 1;
        // DESACTIVADO shows the flora but keeps it inert and lets Miragro be used; ACTIVADO makes
        // the flora interactive and takes away Miragro's usar action.
        if (Settings.sceneryObjects[floraIlusoria.objectName].Status.Equals("DESACTIVADO"))
        {
            floraIlusoria.SetInteractiveOnScenery(false);
            floraIlusoria.SetVisibleOnScenery(true);
            miragro.objetoEscenarioScript.AddAction("usar");
        }
        else if (Settings.sceneryObjects[floraIlusoria.objectName].Status.Equals("ACTIVADO"))
        {
            floraIlusoria.SetInteractiveAndVisibleOnScenery(true);
            miragro.objetoEscenarioScript.RemoveAction("usar");
        }
        else if (Settings.sceneryObjects[floraIlusoria.objectName].Status.Equals("COMBINADO_CON_IDAGA"))
        {
            floraIlusoria.SetInteractiveAndVisibleOnScenery(false);
            miragro.objetoEscenarioScript.AddAction("usar");
        }
    }

    private void Update()
    {
        // Only a still-hidden Miragro follows the astral plane: it is shown and interactive while
        // the plane is on and hidden again when it turns off.
        if (Settings.sceneryObjects[miragro.objectName].Status.StartsWith("INVISIBLE"))
            if (astral && !CaminanteObjetosScript.planoAstral)
            {
                astral = false;
                miragro.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                miragro.SetInteractiveAndVisibleOnScenery(false);
            }
            else if (!astral && CaminanteObjetosScript.planoAstral)
            {
                astral = true;
                miragro.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                miragro.SetInteractiveAndVisibleOnScenery(true);
            }
    }

    /// <summary>
    ///     Transforms the object into a state it can be recognized from other events.
    /// </summary>
    public void Activate()
    {
        // Point 0 starts hidden; MakeVisible later drops the IN prefix from this value.
        Settings.sceneryObjects[miragro.objectName].SetStatus("INVISIBLE_0", false, true);
        miragro.objetoMeditacionScript.SetTipoEsencia("custom");
    }

    /// <summary>
    ///     The object has been previously inactive on the scenery but visible on the meditation
    ///     screen, so the object needs to be faded out in the meditation screen and
    ///     faded in on the scenery and give the ability to interact.
    /// </summary>
    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleSub());
    }

    /// <summary>
    ///     The object has been previously inactive on the scenery but visible on the meditation
    ///     screen, so the object needs to be faded out in the meditation screen and
    ///     faded in on the scenery and give the ability to interact.
    /// </summary>
    private IEnumerator MakeVisibleSub()
    {
        Globals.punteroScript.SetPuntero("Puntero-espera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);

        // Visibility, essence type and status are changed before waiting, so the scene is already
        // consistent while the meditation object closes.
        miragro.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        miragro.SetInteractiveAndVisibleOnScenery(true);
        miragro.objetoMeditacionScript.SetTipoEsencia("abierta");
        // Removing IN turns INVISIBLE_n into VISIBLE_n while keeping the point index.
        Settings.sceneryObjects[miragro.objectName].SetStatus(Settings.sceneryObjects[miragro.objectName].Status.Replace("IN", ""), true, true);
        // Achievement progress and the interaction unlock wait until the meditation object is
        // inactive.
        yield return new WaitWhile(() => miragro.objetoMeditacion.gameObject.activeSelf);
        AchievementsManager.AddProgress("LOGRO_FANTASMAS", "Miragro");
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    ///     Interacts Miragro with the fronds
    /// </summary>
    public void Interact()
    {
        // Both VISIBLE_ and INVISIBLE_ statuses pass this check; DESACTIVADO does nothing.
        if (Settings.sceneryObjects[miragro.objectName].Status.Contains("VISIBLE_"))
        {
            // Points up to 8 move Miragro; a higher counter means the walk is over and the
            // character talks.
            if (movimiento.point <= 8)
                StartCoroutine(MoverSub());
            else
                Talk();
        }
    }

    /// <summary>
    ///     Moving points
    /// </summary>
    private IEnumerator MoverSub()
    {
        Globals.SetIdleAuto(miragro.transform);

        yield return new WaitForSeconds(0.3f);
        // Leaving point 7 zooms in to 0.7, and the zoom is set back to 1 once point 8 is handled
        // below.
        if (movimiento.point == 7)
            Globals.zoomScript.Zoom(0.7f, 0.4f);
        // The counter is saved before NextPoint is called, so Reset later treats this number as
        // the point reached.
        Settings.sceneryObjects[miragro.objectName].SetStatus(Settings.sceneryObjects[miragro.objectName].Status.Split('_')[0] + "_" + movimiento.point, true, false);
        miragro.objetoEscenarioScript.doing = false;
        miragro.objetoEscenarioScript.ready = true;
        movimiento.enabled = true;
        movimiento.NextPoint();
        yield return new WaitForSeconds(0.7f);

        Globals.SetIdle();
        yield return new WaitForSeconds(0.3f);
        // Reaching point 8 activates the flora and removes usar from Miragro, then fades Miragro
        // out and in before the flora becomes interactive.
        if (movimiento.point == 8)
        {
            Settings.sceneryObjects[floraIlusoria.objectName].SetStatus("ACTIVADO", true, true);
            miragro.objetoEscenarioScript.RemoveAction("usar");
            miragro.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(1.5f);
            miragro.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);

            Globals.zoomScript.Zoom(1, 0.4f);
            floraIlusoria.SetInteractiveOnScenery(true);
        }
        else if (movimiento.point == 9)
        {
            Settings.SaveAchievement("LOGRO_MIRAGRO");
        }

        // Every branch ends by giving back interaction and navigation.
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    ///     Talks with the character
    /// </summary>
    private void Talk()
    {
        // While the grave is still buried, only dialogo1 is used, whatever the walk progress.
        if (Settings.sceneryObjects["TumbaMiragro"].Status.Equals("ENTERRADO"))
        {
            Settings.characters["MiragroFronda"].textId = dialogo1[contDial1];
            contDial1 = (contDial1 + 1) % dialogo1.Length;
            StartCoroutine(TalkSub());
        }
        else if (Settings.sceneryObjects[miragro.objectName].Status.EndsWith("_8"))
        {
            // The _8 to _9 change makes DMIRFRON2 play once; later talks fall through to the
            // cycling dialogo3.
            Settings.sceneryObjects[miragro.objectName].SetStatus(Settings.sceneryObjects[miragro.objectName].Status.Split('_')[0] + "_9", true, false);
            Settings.characters["MiragroFronda"].textId = "text:/DMIRFRON2";
            StartCoroutine(TalkSub());
        }
        else
        {
            Settings.characters["MiragroFronda"].textId = dialogo3[contDial3];
            contDial3 = (contDial3 + 1) % dialogo3.Length;
            StartCoroutine(TalkSub());
        }
    }

    /// <summary>
    ///     Talk sub-procedure.
    /// </summary>
    private IEnumerator TalkSub()
    {
        Globals.SetIdleUp();
        yield return new WaitForSeconds(0.3f);
        dialogo.Execute();
        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        // Clearing doing and setting ready again lets the scenery object accept the next
        // interaction after the dialogue closes.
        miragro.objetoEscenarioScript.doing = false;
        miragro.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }

    /// <summary>
    ///     Returns true if the essence is active.
    /// </summary>
    public bool IsEssenceActive()
    {
        // Constant false, whatever Miragro's status.
        return false;
    }
}
