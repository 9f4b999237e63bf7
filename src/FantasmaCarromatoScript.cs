/*
 * Runs a ghost that stays hidden until revealed and later follows the walker. While its status is
 * "INVISIBLE", Update shows it only while the walker is in the astral plane, toggling its
 * visibility only when that changes. Once the inventory holds "CalaverasAdeptos", each frame
 * retargets it to the walker's position plus offset, snapped to the nearest navigation point when
 * that spot isn't allowed, and PersonajeNavegacionScript is switched on or off by distance.
 * MakeVisible reveals the ghost and its companions and stores "VISIBLE". Talk runs a dialogue that
 * marks "TablonesSueltos" as "DESCUBIERTO" and makes the planks usable. Update indexes the ghost's
 * status entry directly, so Reset has to run first.
 */
using System.Collections;
using UnityEngine;

// F102 - Fantasma del Carromato
public class FantasmaCarromatoScript : MonoBehaviour, IObjetoDinamico, IEsenciaDinamica
{
    public ObjetoScript fantasma;
    public ObjetoScript[] companeros;
    public ObjetoEscenarioScript tablones;
    public Transform posicionInicial;
    /// <summary>
    /// Added to the walker's position to get the follow target.
    /// </summary>
    public Vector2 offset;

    /// <summary>
    /// Whether the ghost is currently shown for the astral plane, so Update toggles it only when
    /// planoAstral changes rather than every frame.
    /// </summary>
    private bool astral;
    private PersonajeNavegacionScript nav;
    private Vector3 posicionDestino;

    /* Interfaz IObjetoDinamico */

    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(fantasma.objectName))
            Settings.sceneryObjects.Add(fantasma.objectName, new ObjetoEstado(fantasma.status ?? "", false));
    }

    public void Reset()
    {
        RegisterStatus();

        fantasma.RegisterStatus();

        // A hidden ghost gets the "custom" essence type, and a revealed one gets "abierta".
        if (Settings.sceneryObjects[fantasma.objectName].Status.Equals("INVISIBLE"))
        {
            fantasma.SetInteractiveAndVisibleOnScenery(false);
            fantasma.objetoMeditacionScript.SetTipoEsencia("custom");
        }
        else
        {
            fantasma.SetInteractiveAndVisibleOnScenery(true);
            fantasma.objetoMeditacionScript.SetTipoEsencia("abierta");
        }

        // With the target set to the start point, Update doesn't move the ghost until following
        // begins.
        transform.position = posicionInicial.position;
        posicionDestino = posicionInicial.position;
    }

    private void Awake()
    {
        nav = GetComponent<PersonajeNavegacionScript>();
    }

    private void Update()
    {
        if (Settings.sceneryObjects[fantasma.objectName].Status.Equals("INVISIBLE"))
        {
            if (astral && !CaminanteObjetosScript.planoAstral)
            {
                astral = false;
                fantasma.objetoEscenario.GetComponent<FadeOutScript>().SetInmediate();
                fantasma.SetInteractiveAndVisibleOnScenery(false);
            }
            else if (!astral && CaminanteObjetosScript.planoAstral)
            {
                astral = true;
                fantasma.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
                fantasma.SetInteractiveAndVisibleOnScenery(true);
            }
        }

        if (Settings.inventoryObjects.Contains("CalaverasAdeptos"))
        {
            // Only x and y follow the walker, so z keeps the value from posicionInicial.
            posicionDestino.x = Globals.caminante.transform.position.x + offset.x;
            posicionDestino.y = Globals.caminante.transform.position.y + offset.y;

            // An off-map target is replaced by the closest navigation point.
            if (!Globals.navegacionEscenarioActivo.IsPositionAllowed(posicionDestino, false, true))
                posicionDestino = Globals.navegacionEscenarioActivo.Nearest(posicionDestino, Globals.navegacionEscenarioActivo.navigationPoints);
        }

        // goal is assigned only when nav is switched on. A target that moves while nav is running
        // is picked up after the ghost comes within 0.1 of the old goal and nav restarts.
        if (Vector2.Distance(transform.position, posicionDestino) > 0.1f)
        {
            if (!nav.enabled)
            {
                nav.navegacion = Globals.navegacionEscenarioActivo;
                nav.goal = posicionDestino;
                nav.enabled = true;
            }
        }
        else if (nav.enabled)
        {
            // Stopping also clears the path and sets the idle pose.
            nav.enabled = false;
            nav.path.Clear();
            nav.SetIdle();
        }
    }

    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleSub());
    }

    private IEnumerator MakeVisibleSub()
	{
        Globals.punteroScript.SetPuntero("Puntero-espera");
        SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/RevelarOculto", true);
        fantasma.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
        fantasma.SetInteractiveAndVisibleOnScenery(true);
        fantasma.objetoMeditacionScript.SetTipoEsencia("abierta");

        foreach (ObjetoScript companero in companeros)
        {
            companero.objetoEscenario.GetComponent<FadeInScript>().SetInmediate();
            companero.SetInteractiveAndVisibleOnScenery(true);
            companero.objetoMeditacionScript.SetTipoEsencia("abierta");
        }

        Settings.sceneryObjects[fantasma.objectName].SetStatus("VISIBLE", true, true);

        // Waits until the meditation object closes before counting the achievement and unlocking
        // interaction.
        yield return new WaitWhile(() => fantasma.objetoMeditacion.gameObject.activeSelf);
        AchievementsManager.AddProgress("LOGRO_FANTASMAS", "FantasmasCarromato");
        InterfacesCaminanteScript.interactionLock = false;
    }

    public void Talk()
    {
        // Set before TalkSub so that Execute shows this dialogue.
        Settings.characters[fantasma.objectName].textId = "text:/DFANCARR1";
        StartCoroutine(TalkSub());
    }

    private IEnumerator TalkSub()
    {
        Globals.SetIdleAuto(fantasma.objetoEscenario.transform);
        fantasma.GetComponent<PersonajeScript>().Execute();

        yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);

        // Only after the dialogue closes do the planks become discovered and get the "usar"
        // action.
        Settings.sceneryObjects["TablonesSueltos"].SetStatus("DESCUBIERTO", true, true);

        tablones.AddAction("usar");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        fantasma.objetoEscenarioScript.doing = false;
        fantasma.objetoEscenarioScript.ready = true;
    }

    /* Interfaz IEsenciaDinamica */

    public bool IsEssenceActive()
    {
        // Always reports the essence as inactive.
        return false;
    }
}
