using System.Collections;
using UnityEngine;

/**
* Trampa de Algaraza:
*    Estados del objeto: DESACTIVADA, ACTIVADA y COMBINADA
*    Funcionamiento:
*      - En condiciones normales, la trampa empieza DESACTIVADA        : Algaraza aparece y sondea
*      - Se activa al usar la red encima de Algaraza                   : Algaraza se queda atrapado
*      - Es DESACTIVADA (hacia DESACTIVADA), si Algaraza aparece       : Algaraza sondea normalmente
*      - Es COMBINADA con CHUCHES, si Algaraza esta presente           : Algaraza se come las chuches y duerme
*      - Es DESACTIVADA y hacia DESACTIVADA, si Algaraza huye          : Algaraza sondea normalmente
*/
public class TrampaAlgarazaScript : MonoBehaviour, IObjetoDinamico
{

    /// <summary>
    /// Each trap state drives a different layout: DESACTIVADA keeps Algaraza roaming,
    /// COMBINADO_CON_ICHUCHES or COMBINADO_CON_IGALLETA holds him eating at the trap, and ACTIVADA
    /// keeps him caught under the net. The status string is read from Settings.sceneryObjects under
    /// this object's name, so it must match one of these spellings exactly or no branch in Refresh
    /// or Update will fire.
    /// </summary>
    public ObjetoScript trampa;
    public string[] periodos;
    public GameObject chuches, galleta, red, silbato;
    /*Personajes*/
    public ObjetoScript algaraza;
    public tk2dSpriteAnimator algarazaAnim;
    public PersonajeMovimientoScript movimientoAlgarazaComer, movimientoCaminante;
    private GameObject algarazaNavPoint;
    private SoundManager.SoundEvent latidoEsenciaAbierta;

    /// <summary>
    /// These names must match the objectName of every Algaraza trap in the game. AlgarazaPresente
    /// checks them all, so a trap left out here would not stop Algaraza from appearing elsewhere
    /// while it holds him.
    /// </summary>
    private readonly string[] trampas = new string[]{ // Estas trampas aparecen escondidas bajo otro objeto que las tapa
        "TrampaAlgarazaJardines",
        "TrampaAlgarazaCupula",
        "TrampaAlgarazaMirador"
    };

    /// <summary>
    /// This registers defaults only for keys that are missing, so saved states are never
    /// overwritten. AlgarazaPresente and SetAlgarazaLayers index these keys directly and would
    /// throw on a key that was never registered.
    /// </summary>
    public void RegisterStatus()
    {
        foreach (string trampa in trampas)
        {
            if (!Settings.sceneryObjects.ContainsKey(trampa))
            {
                Settings.sceneryObjects.Add(trampa, new ObjetoEstado("DESACTIVADA", false));
            }
        }
        if (!Settings.sceneryObjects.ContainsKey("AlgarazaSilbato"))
        {
            // An empty status means the whistle has not been given yet. UsarRedSub and CogerRedSub
            // test for "" to decide whether to play the first-time dialogue and hand over the
            // whistle.
            Settings.sceneryObjects.Add("AlgarazaSilbato", new ObjetoEstado("", false));
        }
    }

    /// <summary>
    /// The order matters. The status keys must exist before Refresh reads them, and
    /// algarazaNavPoint must be captured before SetAlgarazaNavigationPoint can overwrite Algaraza's
    /// navigationPoint with the trap's.
    /// </summary>
    public void Reset()
    {
        RegisterStatus();
        trampa.RegisterStatus();
        algaraza.RegisterStatus();
        // Recordar el NavigationPoint de Algaraza
        algarazaNavPoint = algaraza.objetoEscenarioScript.navigationPoint;
        // Ver que le pasa a Algaraza:
        Refresh();
    }

    void Awake()
    {
        // The event is built once and reused, so the heartbeat started in UsarRedSub can be
        // stopped later with the same handle.
        this.latidoEsenciaAbierta = new SoundManager.SoundEvent("all", "event:/FX/Interfaz/Esencias/LatidoEsenciaAbierta", SoundManager.SoundEvent.TYPE.ENTITY, 1f);
    }

    /// <summary>
    /// The scene is rebuilt from the saved status each time the object becomes active, since any
    /// coroutines that were running were stopped when it was disabled.
    /// </summary>
    void OnEnable()
    {
        // Ver que le pasa a Algaraza:
        Refresh();
    }

    /// <summary>
    /// Update only reacts to changes that happen over time: the time of day changing, or the walker
    /// coming close. Player actions are handled by the public interface methods.
    /// </summary>
    void Update()
    {
        // Si hay transicion de escenario, no hagas nada
        if (Globals.transicionEscenario)
        {
            return;
        }
        // Si se cumplen las condiciones de que Algaraza aparezca, que aparezca de forma natural
        if (AlgarazaPresente())
        {
            // Appearing is triggered by Algaraza not being visible, not by the trap status.
            // AlgarazaAparece sets him visible on its first line, before its first yield, so the
            // next frame's Update does not start it again.
            if (!algaraza.IsVisibleOnScenery())
            {
                StartCoroutine(this.AlgarazaAparece());
            }
            else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_ICHUCHES") && AlgarazaCerca())
            {
                // Desactiva la trampa y haz que huya
                Settings.sceneryObjects[trampa.objectName].SetStatus("DESACTIVADA", true, false);
                StartCoroutine(this.AlgarazaHuye());
            }
        }
        // Si no se cumplen las condiciones y esta a la vista y se puede interactuar con el, que desaparezca de forma natural
        else if (!this.AlgarazaPresente() && algaraza.IsInteractiveAndVisibleOnScenery() && !this.trampa.objetoEscenarioScript.doing && !this.algaraza.objetoEscenarioScript.doing)
        {
            // The status is left unchanged here. Hiding happens only after the 0.6 s fade, and
            // until then he is no longer interactive, so this branch stops matching on the next
            // frame.
            if (Settings.sceneryObjects[trampa.objectName].Status.Equals("DESACTIVADA"))
            {
                StartCoroutine(this.AlgarazaDesaparece());
            }
            else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_ICHUCHES"))
            {
                // Desactiva la trampa y haz que desaparezca de forma natural
                Settings.sceneryObjects[trampa.objectName].SetStatus("DESACTIVADA", true, false);
                StartCoroutine(this.AlgarazaComiendoDesaparece(this.chuches));
            }
            else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_IGALLETA"))
            {
                // Desactiva la trampa y haz que desaparezca de forma natural
                Settings.sceneryObjects[trampa.objectName].SetStatus("DESACTIVADA", true, false);
                StartCoroutine(this.AlgarazaComiendoDesaparece(this.galleta));
            }
        }
    }

    /// <summary>
    /// This maps the persisted status onto the scene with no animation. ACTIVADA is checked before
    /// the time of day, so a caught Algaraza is shown caught at any time. A present Algaraza with
    /// any other status gets no setup.
    /// </summary>
    private void Refresh()
    {
        // Activada:
        if (Settings.sceneryObjects[trampa.objectName].Status.Equals("ACTIVADA"))
        {
            this.SetAlgarazaAtrapado();
        }
        // Algaraza presente:
        else if (AlgarazaPresente())
        {
            // Desactivada:
            if (Settings.sceneryObjects[trampa.objectName].Status.Equals("DESACTIVADA"))
            {
                this.SetAlgarazaLibre();
            }
            else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_ICHUCHES"))
            {
                this.SetAlgarazaComiendoChuches();
            }
            else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_IGALLETA"))
            {
                this.SetAlgarazaComiendoGalleta();
            }
        }
        // Algaraza ausente:
        else
        {
            this.SetAlgarazaAusente();
        }
    }

    /*** CONDICIONES ***/

    /* En Conjunto se cumplen las condiciones de aparicion de Algaraza? */
    private bool AlgarazaPresente()
    {
        /* Ninguna otra trampa de Algaraza esta activada? */
        foreach (string trampa in trampas)
        {
            // The loop variable hides the trampa field, which is why the field is reached through
            // this.trampa.
            if (!trampa.Equals(this.trampa.objectName) && Settings.sceneryObjects[trampa].Status.Equals("ACTIVADA"))
            {
                return false;
            }
        }

        /* El periodo de tiempo actual es uno válido? */
        foreach (string periodo in periodos)
        {
            // An exact comparison with 1 means a period that is fading in or out does not count.
            // Algaraza appears only once the blend has fully finished.
            if (TimeScript.GetAlpha(periodo) == 1)
            {
                return true;
            }
        }
        return false;
    }

    /* Esta Algaraza cerca del caminante? */
    private bool AlgarazaCerca()
    {
        // The distance is measured from this trap's transform to the walker, not from Algaraza.
        return Vector2.Distance(this.transform.position, Globals.caminante.transform.position) <= 0.5f;
    }

    /* Set de capas de Algaraza */
    private void SetAlgarazaLayers()
    {
        string layer = "Filtros";
        int orden = 1;
        float ajuste = 0.0f;
        if (Settings.sceneryObjects[trampa.objectName].Status.Equals("ACTIVADA"))
        {
            layer = "PersonajesYObjetos";
            orden = 0;
            ajuste = -0.20f;
        }
        else if (Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_ICHUCHES") || Settings.sceneryObjects[trampa.objectName].Status.Equals("COMBINADO_CON_IGALLETA"))
        {
            layer = "PersonajesYObjetos";
            orden = 0;
            ajuste = -0.15f;
        }


        // The sprite, effects and aura must all share one layer and one order, or the glow draws
        // on a different layer than the body.
        algaraza.objetoEscenario.GetComponent<MeshRenderer>().sortingLayerName = layer;
        algaraza.objetoEscenarioScript.efectos.GetComponent<MeshRenderer>().sortingLayerName = layer;
        algaraza.objetoEscenarioScript.aura.GetComponent<MeshRenderer>().sortingLayerName = layer;

        algaraza.objetoEscenario.GetComponent<tk2dSprite>().SortingOrder = orden;
        algaraza.objetoEscenarioScript.efectos.GetComponent<tk2dSprite>().SortingOrder = orden;
        algaraza.objetoEscenarioScript.aura.GetComponent<tk2dSprite>().SortingOrder = orden;

        Vector3 temp = algaraza.objetoEscenarioScript.efectos.transform.localPosition;
        temp.y = ajuste;
        algaraza.objetoEscenarioScript.efectos.transform.localPosition = temp;
        temp = algaraza.objetoEscenarioScript.aura.transform.localPosition;
        temp.y = ajuste;
        algaraza.objetoEscenarioScript.aura.transform.localPosition = temp;
        temp = algaraza.objetoEscenario.GetComponent<BoxCollider2D>().offset;
        temp.y = ajuste;
        algaraza.objetoEscenario.GetComponent<BoxCollider2D>().offset = temp;

        temp = algaraza.objetoMeditacionScript.efectos.transform.localPosition;
        temp.y = ajuste;
        algaraza.objetoMeditacionScript.efectos.transform.localPosition = temp;
        temp = algaraza.objetoMeditacionScript.aura.transform.localPosition;
        temp.y = ajuste;
        algaraza.objetoMeditacionScript.aura.transform.localPosition = temp;
        temp = algaraza.objetoMeditacionScript.esenciaObj.transform.localPosition;
        temp.y = ajuste;
        algaraza.objetoMeditacionScript.esenciaObj.transform.localPosition = temp;
        temp = algaraza.objetoMeditacion.GetComponent<BoxCollider2D>().offset;
        temp.y = ajuste;
        algaraza.objetoMeditacion.GetComponent<BoxCollider2D>().offset = temp;
    }

    /*Actualiza el navigation point si es necesario*/
    private void SetAlgarazaNavigationPoint()
    {
        // Establece un punto de navegacion para Algaraza:
        // -> Desactivada: por defecto el de Algaraza
        // -> Activada o combinada con ichuches o galleta: el de la trampa
        if (Settings.sceneryObjects[trampa.objectName].Status.Equals("DESACTIVADA"))  // Reseteo a navigationPoint original
        {
            algaraza.objetoEscenarioScript.navigationPoint = algarazaNavPoint;
        }
        else  // "ACTIVADA", "COMBINADO_CON_ICHUCHES" o "COMBINADO_CON_IGALLETA"
        {
            algaraza.objetoEscenarioScript.navigationPoint = trampa.objetoEscenarioScript.navigationPoint;
        }
    }

    /*Set de Algaraza y la trampa ausente*/
    private void SetAlgarazaAusente()
    {
        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(false);
        // Passing null disables use-with on the trap. No baiting is possible while he is absent.
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        /*Elimina los 3 posibles items de la trampa*/
        this.chuches.SetActive(false);
        // SetActive(false) alone would leave any fade state behind. Snapping the fade keeps the
        // prop from flashing when it is reactivated.
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        /* Ajusta el estado de Algaraza */
        this.algaraza.SetInteractiveAndVisibleOnScenery(false);
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        // Elimina todas las acciones de coger y usar del escenario, asi como los objetos usables con:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Ajusta el movimiento. Frena toda marcha del PersonajeMovimientoScript y colocale en el 1 marcador:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        this.algaraza.transform.position = this.algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
        // Cambiale el tipo de esencia
        this.algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
        // Animacion de espera al 1 punto:
        this.algarazaAnim.Play("AlgarazaEsperaR");
    }

    /*Set de Algaraza presente y la trampa desactivada*/
    private void SetAlgarazaLibre()
    {
        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(false);
        // Baiting is allowed only while Algaraza roams. The "+" string appears to list both sweets
        // and the cookie, and UsarObjetoSub branches on which one was used.
        this.trampa.objetoEscenarioScript.SetUsableWithObject("Chuches+GalletaSorpresa");
        /*Elimina los 3 posibles items de la trampa*/
        this.chuches.SetActive(false);
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        /* Ajusta el estado de Algaraza */
        SetAlgarazaLayers();
        SetAlgarazaNavigationPoint();        
        // Configuracion de Algaraza al Navigationpoint original:
        this.algaraza.transform.position = this.algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
        // Animacion de espera de Algaraza:
        this.algarazaAnim.Play("AlgarazaEsperaR");
        // He is shown only after position and animation are set, so he never appears for a frame
        // at a stale spot.
        this.algaraza.SetInteractiveAndVisibleOnScenery(true);
        // Elimina todas las acciones de coger del escenario y anade la de usar, sin objeto usable:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.AddAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Reset de movimiento. Activa el PersonajeMovimientoScript y hacelo ir al primer punto:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Reset();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
        // Cambiale el tipo de esencia:
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
    }

    /*Set de Algaraza presente y la trampa combinada con las chuches*/
    private void SetAlgarazaComiendoChuches()
    {
        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(true);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        /*Quedate con las hechuches y elimina los otros 2 items*/
        this.chuches.SetActive(true);
        this.chuches.GetComponent<FadeInScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        /* Ajusta el estado de Algaraza */
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        // Ajusta el movimiento. Frena toda marcha del PersonajeMovimientoScript y colocale en el 2 marcador, que es cuando se esta comiendo las hechuches:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        // The first point of the eating-movement path is the eating spot. The caught state uses
        // the same spot, so the net lines up over him.
        this.algaraza.transform.position = this.movimientoAlgarazaComer.points[0].position;
        // Animacion de comer al 2 punto:
        this.algarazaAnim.Play("AlgarazaLibaVigilanteR");
        algaraza.SetInteractiveAndVisibleOnScenery(true);
        // Elimina todas las acciones de coger y usar del escenario y anade el objeto usable con:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        // While he eats, only the net can be used on him. Removing "usar" blocks plain
        // interaction.
        this.algaraza.objetoEscenarioScript.SetUsableWithObject("RedAtrapasuenos");
        // Cambiar el tipo de esencia
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
    }

    /*Set de Algaraza presente y la trampa combinada con la galletasorpresa*/
    private void SetAlgarazaComiendoGalleta()
    {
        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(true);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        /*Elimina los otros 2 items y quedate con la galleta*/
        this.chuches.SetActive(false);
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(true);
        this.galleta.GetComponent<FadeInScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        /* Ajusta el estado de Algaraza */
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        // Ajusta el movimiento. Frena toda marcha del PersonajeMovimientoScript y colocale en el 2 marcador, que es cuando se está comiendo los caramelos:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        this.algaraza.transform.position = this.movimientoAlgarazaComer.points[0].position;
        // Animacion de comer al 2 punto:
        this.algarazaAnim.Play("AlgarazaLibaR");
        algaraza.SetInteractiveAndVisibleOnScenery(true);
        // Elimina todas las acciones de coger y usar del escenario y anade el objeto usable con:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject("RedAtrapasuenos");
        // Cambiar el tipo de esencia
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
    }

    /*Set para cuando la trampa esta activada*/
    private void SetAlgarazaAtrapado()
    {
        /*** Ajusta el estado de la trampa ***/
        this.trampa.SetVisibleOnScenery(true);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        /*Elimina los otros 2 items y quedate con la red pero abierta, en vez de cerrada*/
        this.chuches.SetActive(false);
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        // The net plays its open frame, not the throw animation, so on reload it appears already
        // settled.
        this.red.GetComponent<tk2dSpriteAnimator>().Play("ired_abierta");
        this.red.GetComponent<FadeInScript>().SetInmediate();
        this.red.SetActive(true);

        /*** Ajusta el estado de Algaraza ***/
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        // Ajusta el movimiento. Frena toda marcha del PersonajeMovimientoScript y colocale en el 2 marcador, que es cuando se está comiendo los caramelos:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        this.algaraza.transform.position = this.movimientoAlgarazaComer.points[0].position;
        // Animacion de espera al 2 punto debajo de la red:
        this.algarazaAnim.Play("AlgarazaRedEspera");
        algaraza.SetInteractiveAndVisibleOnScenery(true);
        // Anade las acciones de coger y usar, sin objeto usable:
        this.algaraza.objetoEscenarioScript.AddAction("coger");
        this.algaraza.objetoEscenarioScript.AddAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Cambiar el tipo de esencia
        algaraza.objetoMeditacionScript.SetTipoEsencia("abierta");
    }

    /* Acciones Dinamicas */
    /*Algaraza Aparece de forma natural*/
    private IEnumerator AlgarazaAparece()
    {
        // The first part of this copies SetAlgarazaLibre, but it fades Algaraza in. He stays
        // non-interactive for the 0.6 s fade, so he cannot be clicked half-visible.
        this.trampa.SetVisibleOnScenery(false);
        this.trampa.objetoEscenarioScript.SetUsableWithObject("Chuches+GalletaSorpresa");
        /*Elimina los 3 posibles items de la trampa*/
        this.chuches.SetActive(false);
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();        
        // Configuracion de Algaraza al Navigationpoint original:
        this.algaraza.transform.position = this.algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
        // Animacion de espera de Algaraza:
        this.algarazaAnim.Play("AlgarazaEsperaR");
        this.algaraza.SetVisibleOnScenery(true);
        this.algaraza.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
        // This wait matches the FadeIn duration used throughout the file.
        yield return new WaitForSeconds(0.6f);
        this.algaraza.SetInteractiveOnScenery(true);
        // Elimina todas las acciones de coger del escenario y anade la de usar, sin objeto usable:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.AddAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Reset de movimiento. Activa el PersonajeMovimientoScript y hacelo ir al primer punto:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Reset();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
        // Cambiale el tipo de esencia:
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
    }

    /*Algaraza desaparece de forma natural*/
    private IEnumerator AlgarazaDesaparece()
    {
        // This does the fade first and the state teardown afterwards, so he is hidden only once
        // fully faded. He is made non-interactive before the yield, so Update stops retriggering.
        this.trampa.SetVisibleOnScenery(false);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        /*Elimina los 3 posibles items de la trampa*/
        this.chuches.SetActive(false);
        this.chuches.GetComponent<FadeOutScript>().SetInmediate();
        this.galleta.SetActive(false);
        this.galleta.GetComponent<FadeOutScript>().SetInmediate();
        this.red.SetActive(false);
        this.red.GetComponent<FadeOutScript>().SetInmediate();
        // Animacion de desvanecerse Algaraza:
        this.algaraza.SetInteractiveOnScenery(false);
        this.algaraza.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Elimina todas las acciones de coger y usar del escenario, asi como los objetos usables con:
        this.algaraza.SetVisibleOnScenery(false);
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Ajusta el movimiento. Frena toda marcha del PersonajeMovimientoScript y colocale en el 1 marcador:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        this.algaraza.transform.position = this.algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
        // Cambiale el tipo de esencia
        this.algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
        // Animacion de espera al 1 punto:
        this.algarazaAnim.Play("AlgarazaEsperaR");
    }





    /*** Al usar chuches ***/
    public void UsarObjeto() // Interfaz
    {
        // Items cannot be stored in a coroutine's name, so the check of which item was used is
        // deferred into UsarObjetoSub.
        StartCoroutine(this.UsarObjetoSub());
    }

    private IEnumerator UsarObjetoSub()
    {
        // If the item is neither sweets nor the cookie, nothing is started, and the wait below
        // ends only once the interaction lock is released elsewhere.
        if ("Chuches".Equals(ObjetosScript.usingObjectWith))
            StartCoroutine(this.UsarChuches());
        else if ("GalletaSorpresa".Equals(ObjetosScript.usingObjectWith))
            StartCoroutine(this.UsarGalleta());

        // Espera a que termine
        yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock && !NavegacionScript.navigation);
        this.trampa.objetoEscenarioScript.doing = false;
        this.trampa.objetoEscenarioScript.ready = true;
    }

    private IEnumerator UsarChuches()
    {
        /* Acciones de Caminante */
        // Pose
        if (Globals.caminante.transform.position.x < this.trampa.transform.position.x)
        {
            Globals.SetIdleRight();
        }
        else
        {
            Globals.SetIdleLeft();
        }
        yield return new WaitForSeconds(0.5f);
        // Animacion de "Dejar objeto"
        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(0.75f);
        // Aparecen las chuches
        this.chuches.SetActive(true);
        this.chuches.GetComponent<FadeInScript>().enabled = true;
        // Pierdes las Chuches
        Settings.inventoryObjects.Remove("Chuches");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        // Activar efecto
        trampa.objetoEscenarioScript.efectos.SetActive(true);
        trampa.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoDejarObjeto");
        // Aura del objeto aparece
        trampa.objetoEscenarioScript.aura.SetActive(true);
        trampa.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        // Volver a Idle
        Globals.SetIdle();
        // Fadeout del aura 
        trampa.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Desactivar efectos de interaccion
        trampa.objetoEscenarioScript.efectos.SetActive(false);
        trampa.objetoEscenarioScript.aura.SetActive(false);
        
        /* Acciones de Algaraza */
        // Si Caminante esta en movimiento, esperar a que pare de moverse
        movimientoCaminante.Reset();
        movimientoCaminante.enabled = true;
        yield return new WaitWhile(() => movimientoCaminante.enabled);
        Globals.SetIdle();
        // Parar Algaraza 
        algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        // Mover Algaraza al punto de comer
        movimientoAlgarazaComer.Reset();
        movimientoAlgarazaComer.enabled = true;
        // The status is not set until he reaches the eating spot. Update's flee check needs
        // COMBINADO_CON_ICHUCHES, so he cannot flee while still walking over.
        yield return new WaitWhile(() => movimientoAlgarazaComer.enabled);
        this.algarazaAnim.Play("AlgarazaLibaVigilanteR");

        // Ajustar el estado de la trampa y hacer que Algaraza duerma (ahora no se cumplira la condicion de AlgarazaPresente)
        Settings.sceneryObjects[trampa.objectName].SetStatus("COMBINADO_CON_ICHUCHES", true, true);
        this.trampa.SetVisibleOnScenery(true);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();

        // Las hechuches no se pueden recuperar, pero la red pasa a combinarse con el truco de Algaraza
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject("RedAtrapasuenos");

        // Activa la navegacion
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /// <summary>
    /// This mirrors UsarChuches, with the cookie and the calmer eating animation "AlgarazaLibaR".
    /// The cookie status has no flee branch in Update, so only the time of day ends it.
    /// </summary>
    private IEnumerator UsarGalleta()
    {
        /* Acciones de Caminante */
        // Pose
        if (Globals.caminante.transform.position.x < this.trampa.transform.position.x)
        {
            Globals.SetIdleRight();
        }
        else
        {
            Globals.SetIdleLeft();
        }
        yield return new WaitForSeconds(0.5f);
        // Animacion de "Dejar objeto"
        Globals.caminanteAnimator.Play("Giving");
        yield return new WaitForSeconds(0.75f);
        // Aparece la galleta
        this.galleta.SetActive(true);
        this.galleta.GetComponent<FadeInScript>().enabled = true;
        // Pierdes la galleta
        Settings.inventoryObjects.Remove("GalletaSorpresa");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/CogerObjeto");
        // Activar efecto
        trampa.objetoEscenarioScript.efectos.SetActive(true);
        trampa.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EfectoDejarObjeto");
        // Aura del objeto aparece
        trampa.objetoEscenarioScript.aura.SetActive(true);
        trampa.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        // Volver a Idle
        Globals.SetIdle();
        // Fadeout del aura 
        trampa.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Desactivar efectos de interaccion
        trampa.objetoEscenarioScript.efectos.SetActive(false);
        trampa.objetoEscenarioScript.aura.SetActive(false);
        
        /* Acciones de Algaraza */
        // Si Caminante esta en movimiento, esperar a que pare de moverse
        movimientoCaminante.Reset();
        movimientoCaminante.enabled = true;
        yield return new WaitWhile(() => movimientoCaminante.enabled);
        Globals.SetIdle();
        // Parar Algaraza 
        algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        // Mover Algaraza al punto de comer
        movimientoAlgarazaComer.Reset();
        movimientoAlgarazaComer.enabled = true;
        yield return new WaitWhile(() => movimientoAlgarazaComer.enabled);
        this.algarazaAnim.Play("AlgarazaLibaR");

        // Ajustar el estado de la trampa y hacer que Algaraza duerma (ahora no se cumplira la condicion de AlgarazaPresente)
        Settings.sceneryObjects[trampa.objectName].SetStatus("COMBINADO_CON_IGALLETA", true, true);
        this.trampa.SetVisibleOnScenery(true);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();

        // La galleta no se puede recuperar, pero la red pasa a combinarse con el truco de Algaraza
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject("RedAtrapasuenos");

        // Activa la navegacion
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
    }

    /*** Al acercarse con las chuches puestas en la trampa se hace huir a Algaraza ***/
    private IEnumerator AlgarazaHuye()
    {
        // Abortar accion y esperar un frame para que el objeto libere sus recursos
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();
        /* El objeto ya deberia estar libre */
        // Cambios en los interactuables
        NavegacionScript.navigation = false;
        // A zero max distance together with gotoObject false cancels any walk toward an object
        // that was in progress.
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        // Volver a Caminante a estado Idle
        Globals.SetIdle();
        // Quitar interfaz de identificacion
        Globals.interfazIdentificacion.SetActive(false);
        // Puntero a espera
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // Ocultar la barra superior, si esta abierta
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }

        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(false);
        // He runs off free and can be baited again. The sweets are already gone from the inventory
        // and are not returned.
        this.trampa.objetoEscenarioScript.SetUsableWithObject("Chuches+GalletaSorpresa");        
        /* Ajusta el estado de Algaraza */
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();        
        // Animacion de espera de Algaraza:
        this.algarazaAnim.Play("AlgarazaEsperaR");
        // Elimina la accion de coger y anade la de usar, sin objeto usable:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.AddAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Activar PersonajeMovimientoScript y haz que vaya a su primer punto:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Reset();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
        // NextPoint makes him start walking at once, so he visibly runs from the trap.
        this.algaraza.GetComponent<PersonajeMovimientoScript>().NextPoint();
        // Configuracion de esencia:
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
        yield return new WaitForSeconds(0.8f);

        /*Desvanece las chuches*/
        this.chuches.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        this.chuches.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        Globals.punteroScript.SetPuntero("Puntero");
        /*Activacion de la interaccion*/
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;        
        // abortAction is cleared only at the end. Clearing it earlier would let aborted actions
        // resume during the sequence.
        Globals.abortAction = false;
    }

    /*** Cuando Algaraza deja de estar presente mientras come, se desvanece y la comida desaparece ***/
    private IEnumerator AlgarazaComiendoDesaparece(GameObject comida)
    {

        // Abortar accion y que no entren
        Globals.abortAction = true;
        // He is made non-interactive before the frame yield, so no new interaction can start on
        // him in the meantime.
        this.algaraza.SetInteractiveOnScenery(false);
        // Abortar accion y esperar un frame para que el objeto libere sus recursos
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;
        // Volver a Caminante a estado Idle
        Globals.SetIdle();
        // Quitar interfaz de identificacion
        Globals.interfazIdentificacion.SetActive(false);
        // Puntero a espera
        Globals.punteroScript.SetPuntero("Puntero-espera");
        // Ocultar la barra superior, si esta abierta
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(0.6f);
        }
        
        /* Ajusta el estado de la trampa */
        this.trampa.SetVisibleOnScenery(false);
        this.trampa.objetoEscenarioScript.SetUsableWithObject(null);        
        /* Ajusta el estado de Algaraza */
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();        
        // Animacion de espera de Algaraza:
        this.algarazaAnim.Play("AlgarazaEsperaR");
        // Elimina todas las acciones de coger y usar del escenario, asi como los objetos usables con:
        this.algaraza.objetoEscenarioScript.RemoveAction("coger");
        this.algaraza.objetoEscenarioScript.RemoveAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Activar PersonajeMovimientoScript y haz que vaya a su primer punto:
        this.algaraza.GetComponent<PersonajeMovimientoScript>().Reset();
        this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
        this.algaraza.GetComponent<PersonajeMovimientoScript>().NextPoint();
        // Configuracion de esencia:
        algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
        yield return new WaitForSeconds(0.8f);

        /* Desvaneciendo Algaraza (tarda 0,6 segundos) */
        this.algaraza.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        // Ocultar el sprite de Algaraza
        this.algaraza.SetVisibleOnScenery(false);
        // Parar Algaraza y colocale en el 1 marcador
        algaraza.GetComponent<PersonajeMovimientoScript>().Stop();
        algaraza.GetComponent<PersonajeMovimientoScript>().enabled = false;
        // He is parked at his first roaming marker for the next appearance. The eating spot would
        // be wrong there.
        this.algaraza.transform.position = this.algaraza.GetComponent<PersonajeMovimientoScript>().points[0].position;
        // Animacion de espera al 1 punto:
        this.algarazaAnim.Play("AlgarazaEsperaR");
        

        /*Desvanece la comida*/
        comida.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        comida.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        Globals.punteroScript.SetPuntero("Puntero");
        /*Activacion de la interaccion*/
        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }






    /*** Usar la trampa de Algaraza con la red sobre ella ***/
    public void UsarRed() // Interfaz
    {
        StartCoroutine(this.UsarRedSub());
    }

    /// <summary>
    /// This is reachable only while he eats, since "RedAtrapasuenos" is use-with only in those
    /// states. The walker faces Algaraza, not the trap.
    /// </summary>
    private IEnumerator UsarRedSub()
    {
        if (Globals.caminante.transform.position.x < this.algaraza.transform.position.x)
        {
            Globals.SetIdleRight();
        }
        else
        {
            Globals.SetIdleLeft();
        }
        yield return new WaitForSeconds(0.5f);
        SoundManager.StartEvent(Globals.caminanteScript.telekinesis);
        Globals.caminanteAnimator.Play("Telekinesis/RightR");
        yield return new WaitForSeconds(0.5f);

        SoundManager.PlayOneShot("event:/FX/Objetos/RedAtrapasuenosUsar");
        red.GetComponent<tk2dSpriteAnimator>().Play("ired_usar");
        // Snapping the fade-in before activation makes the net appear at full opacity together
        // with the throw animation.
        this.red.GetComponent<FadeInScript>().SetInmediate();
        this.red.SetActive(true);
        yield return new WaitForSeconds(1);

        algarazaAnim.Play("AlgarazaRedEspera");
        
        // The net is consumed here and returned only by CogerRedSub.
        Settings.inventoryObjects.Remove("RedAtrapasuenos");
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
        Globals.SetIdle();
        yield return new WaitForSeconds(0.7f);

        /*Desvanece la galleta*/
        this.galleta.GetComponent<FadeOutScript>().enabled = true;
        yield return new WaitForSeconds(0.6f);
        this.galleta.SetActive(false);
        // Ahora la trampa esta activa y Algaraza atrapada. Establece las nuevas condiciones que hara el metodo Refresh
        Settings.sceneryObjects[trampa.objectName].SetStatus("ACTIVADA", true, true);

        /*Ajusta los estados de la trampa y Algaraza*/
        this.SetAlgarazaLayers();
        this.SetAlgarazaNavigationPoint();
        // Anade las acciones de coger y usar, sin objeto usable
        algaraza.objetoEscenarioScript.AddAction("coger");
        algaraza.objetoEscenarioScript.AddAction("usar");
        this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
        // Configuracion de esencia:
        algaraza.objetoMeditacionScript.SetTipoEsencia("abierta");
        
        // Hablar con Algaraza si es la primera vez
        if (Settings.sceneryObjects["AlgarazaSilbato"].Status.Equals(""))
        {
            this.algaraza.GetComponent<AlgarazaScript>().HablarAtrapado();
            yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
        }

        // Si hay esencias, la esencia abierta vibra con fuerza
        if (Settings.essenceObjects["Algaraza"].amount > 0)
        {
            // The essence is marked as listened to only when the player has essences to use.
            Settings.sceneryObjects[algaraza.objectName].listened = true;
            this.algaraza.objetoEscenarioScript.aura.SetActive(true);
            this.algaraza.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            this.algaraza.objetoEscenarioScript.efectos.SetActive(true);
            this.algaraza.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasAbiertas");
            // The heartbeat is stopped immediately after the aura fade, so it lasts about 2.6 s.
            SoundManager.StartEvent(latidoEsenciaAbierta);
            yield return new WaitForSeconds(2);
            this.algaraza.objetoEscenarioScript.efectos.SetActive(false);
            this.algaraza.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            SoundManager.StopEvent(latidoEsenciaAbierta, SoundManager.SoundEvent.MODE.IMMEDIATE);
            this.algaraza.objetoEscenarioScript.aura.SetActive(false);
        }

        // The achievement is saved on every catch.
        Settings.SaveAchievement("LOGRO_ALGARAZA");

        InterfacesCaminanteScript.interactionLock = false;
        // Activa la navegacion e indica que hemos acabado.
        NavegacionScript.navigation = true;
        this.algaraza.objetoEscenarioScript.doing = false;
        this.algaraza.objetoEscenarioScript.ready = true;
    }

    /* Coger la red despues de atrapar a Algaraza */
    public void CogerRed() // Interfaz
    {
        // The trap is marked busy before the coroutine starts, so Update's leave checks skip it
        // from this frame on.
        this.trampa.objetoEscenarioScript.doing = true;
        this.trampa.objetoEscenarioScript.ready = false;
        StartCoroutine(this.CogerRedSub());
    }

    /* Coger la red despues de atrapar a Algaraza */
    private IEnumerator CogerRedSub()
    {
        // Alargar el brazo a la trampa
        if (Globals.caminante.transform.position.x < this.algaraza.transform.position.x)
        {
            Globals.SetIdleRight();
        }
        else
        {
            Globals.SetIdleLeft();
        }
        yield return new WaitForSeconds(0.3f);
        // The inventory space check is made before anything changes. If the inventory is full, the
        // net, status and Algaraza stay as they are, so the player can retry.
        if (Settings.inventoryObjects.Count + (Settings.sceneryObjects["AlgarazaSilbato"].Status.Equals("") ? 1 : 0) < Globals.inventoryMax)
        {
            // Animacion de coger:
            Globals.caminanteAnimator.Play("Taking");
            yield return new WaitForSeconds(0.45f);
            // Anadir el objeto al inventario y ocultar el prop de la trampa
            this.red.GetComponent<FadeOutScript>().enabled = true;
            yield return new WaitForSeconds(0.6f);
            // The net is added only after the fade completes.
            Settings.inventoryObjects.Add("RedAtrapasuenos");
            this.red.SetActive(false);
            // Cambiar tambien el sprite de Algaraza a "suelta":
            this.algarazaAnim.Play("AlgarazaEsperaR");
            yield return new WaitForSeconds(0.25f);
            // Ahora la trampa esta desactivada y Algaraza libre. Establece las nuevas condiciones que hara el metodo Refresh:
            Settings.sceneryObjects[trampa.objectName].SetStatus("DESACTIVADA", true, true);

            // Recibir silbato Caramelo
            if (Settings.sceneryObjects["AlgarazaSilbato"].Status.Equals(""))
            {
                // Cambiar estado para que no se repita
                Settings.sceneryObjects["AlgarazaSilbato"].SetStatus("ENTREGADO", true, true);

                // Levantar brazo
                Globals.caminanteAnimator.Play("HandsUp");
                yield return new WaitForSeconds(1.5f);
                // Hacer el silbato hijo de Caminante
                this.silbato.transform.SetParent(Globals.caminante.transform);
                // Importante: liberar caminante del objeto actual, el que se guarda segun el orden de interaccion
                GameObject aux = Globals.caminanteScript.objetoInventario;
                // The walker's current inventory object is swapped for the whistle temporarily,
                // because GetInventoryObjectUp shows objetoInventario. The original is restored
                // afterwards.
                Globals.caminanteScript.objetoInventario = this.silbato;
                // Mostrar silbato
                Globals.caminanteScript.GetInventoryObjectUp(null, "SilbatoConclave", new Vector2(0f, -(0.03f)));
                // This waits until the whistle object is deactivated, which presumably happens
                // when the display ends.
                yield return new WaitWhile(() => this.silbato.activeSelf);
                // Recuperar el objeto actual y dejar el silbato como hijo de la trampa de Algaraza
                Globals.caminanteScript.objetoInventario = aux;
                this.silbato.transform.SetParent(this.transform);
                // The net took a slot just before; a slot for the whistle was also required by the
                // inventory check above, so it fits here.
                if (Settings.inventoryObjects.Count < Globals.inventoryMax)
                {
                    Settings.inventoryObjects.Add("SilbatoConclave");
                }
                yield return new WaitForSeconds(1f);

                // Bajar brazo
                Globals.caminanteAnimator.Play("HandsDown");
                yield return new WaitForSeconds(1f);

                // Recibir explicaciones de Algaraza
                this.algaraza.GetComponent<AlgarazaScript>().HablarLiberado();
                yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
            }

            // Ajusta el estado de la trampa:
            this.trampa.SetVisibleOnScenery(false);
            this.trampa.objetoEscenarioScript.SetUsableWithObject("Chuches+GalletaSorpresa");
            // Ajusta el estado de Algaraza
            this.SetAlgarazaLayers();
            this.SetAlgarazaNavigationPoint();            
            // Elimina la accion de coger de su texto de descripcion
            this.algaraza.objetoEscenarioScript.RemoveAction("coger");
            // Anade la accion de usar, sin objeto usable
            this.algaraza.objetoEscenarioScript.AddAction("usar");
            this.algaraza.objetoEscenarioScript.SetUsableWithObject(null);
            // Configuracion de esencia:
            algaraza.objetoMeditacionScript.SetTipoEsencia("cerrada");
            // Si hay esencias, la esencia se cierra de golpe
            if (Settings.essenceObjects["Algaraza"].amount > 0)
            {
                this.algaraza.objetoEscenarioScript.aura.SetActive(true);
                this.algaraza.objetoEscenarioScript.aura.GetComponent<FadeInScript>().enabled = true;
                yield return new WaitForSeconds(0.6f);
                this.algaraza.objetoEscenarioScript.efectos.SetActive(true);
                this.algaraza.objetoEscenarioScript.efectos.GetComponent<tk2dSpriteAnimator>().Play("EsenciasCerradasClick");
                SoundManager.PlayOneShot("event:/FX/Interfaz/Esencias/EsenciaError");
                yield return new WaitForSeconds(0.5f);
                this.algaraza.objetoEscenarioScript.efectos.SetActive(false);
                this.algaraza.objetoEscenarioScript.aura.GetComponent<FadeOutScript>().enabled = true;
                yield return new WaitForSeconds(0.6f);
                this.algaraza.objetoEscenarioScript.aura.SetActive(false);
            }
            // Activar PersonajeMovimientoScript y haz que vaya a su primer punto:
            this.algaraza.GetComponent<PersonajeMovimientoScript>().Reset();
            this.algaraza.GetComponent<PersonajeMovimientoScript>().enabled = true;
            // NextPoint starts his roaming walk right away.
            this.algaraza.GetComponent<PersonajeMovimientoScript>().NextPoint();
            // Indica que hemos acabado
            this.algaraza.objetoEscenarioScript.doing = false;
            this.algaraza.objetoEscenarioScript.ready = true;
            yield return new WaitForSeconds(0.8f);
        }
        else
        {
            Globals.caminanteAnimator.Play("Taking/Error");
            // Mostrar mensaje de inventario lleno
            Globals.textoIdentificacion.GetComponent<TextMesh>().text = Globals.GetTexts("text:/INVENTARIO_LLENO")[0, 0];
            Globals.interfazIdentificacion.SetActive(true);
            SoundManager.PlayOneShot("event:/FX/Interfaz/Inventario/InventarioObjetos/InventarioLLeno");
            yield return new WaitForSeconds(1.8f);
            // Reset Caminante
            Globals.SetIdle();
            Globals.caminanteAnimator.Play("SadHeadFront");
            yield return new WaitForSeconds(0.6f);
            // Quitar mensaje de interfazIdentificacion
            Globals.interfazIdentificacion.SetActive(false);
            // Indica que hemos acabado
            this.algaraza.objetoEscenarioScript.doing = false;
            this.algaraza.objetoEscenarioScript.ready = true;
        }

        // These run on both paths, releasing the trap and the interaction lock whether or not the
        // net was taken.
        this.trampa.objetoEscenarioScript.doing = false;
        this.trampa.objetoEscenarioScript.ready = true;
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
