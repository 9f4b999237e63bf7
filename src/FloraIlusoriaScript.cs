/*
 * Switches two outdoor scenes, Exterior2 and Exterior3, between two navigation setups depending on
 * whether the illusory flora has been cut. Reset runs from the stored status: it hides the unused
 * setup and points each arrival transition, each departure transition and each scene entry in
 * EscenariosScript.dictionary at the chosen setup. UsarDaga plays the two-dagger cutting sequence,
 * saves "COMBINADO_CON_IDAGA", hides the flora and adds "usar" to miragro. It then applies the cut
 * setup at once. The same rewiring appears in both methods, so both copies must change together.
 */
using System.Collections;
using UnityEngine;

/* 
   Objetos: 
   - Flora ilusoria (bosque)
   - Miragro
   - Daga infalible
*/
public class FloraIlusoriaScript : MonoBehaviour, IObjetoDinamico
{
    public ObjetoScript floraIlusoria;
    public ObjetoScript miragro;
    /// <summary>
    /// Two dagger objects shown one after the other, each playing one cutting animation.
    /// </summary>
    public GameObject daga1;
    public GameObject daga2;
    /// <summary>
    /// Navigation used while the flora stands; its NavegacionScript caminos child holds the path
    /// icons that are switched on and off alongside it.
    /// </summary>
    public GameObject navegacionExterior2Activado;
    /// <summary>
    /// Navigation used once the flora has been cut.
    /// </summary>
    public GameObject navegacionExterior2Desactivado;
    /// <summary>
    /// Arrival transitions get navegacionOn and caminoOn, departure transitions get navegacionOff
    /// and caminoOff, so each transition refers to the setup that matches the stored status.
    /// </summary>
    public TransicionEscenario[] transicionesExterior2Llegada;
    public TransicionEscenario[] transicionesExterior2Salida;
    /// <summary>
    /// The same pair of setups and transition lists for Exterior3.
    /// </summary>
    public GameObject navegacionExterior3Activado;
    public GameObject navegacionExterior3Desactivado;
    public TransicionEscenario[] transicionesExterior3Llegada;
    public TransicionEscenario[] transicionesExterior3Salida;

    /// <summary>
    /// Takes each object's initial status from its ObjetoScript, using an empty string when that is
    /// null, and never overwrites an entry that already exists.
    /// </summary>
    public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(floraIlusoria.objectName))
        {
            Settings.sceneryObjects.Add(floraIlusoria.objectName, new ObjetoEstado(floraIlusoria.status ?? ""));
        };

        if (!Settings.sceneryObjects.ContainsKey(miragro.objectName))
        {
            Settings.sceneryObjects.Add(miragro.objectName, new ObjetoEstado(miragro.status ?? ""));
        };
    }

    public void Reset()
    {
        RegisterStatus();

        // Only the exact status "COMBINADO_CON_IDAGA" selects the cut setup; any other status,
        // including empty, selects the standing one.
        if ("COMBINADO_CON_IDAGA".Equals(Settings.sceneryObjects[floraIlusoria.objectName].Status))
        {
            // Apaga navegación e íconos de caminos de exteriores
            navegacionExterior2Activado.SetActive(false);
            navegacionExterior2Activado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
            navegacionExterior3Activado.SetActive(false);
            navegacionExterior3Activado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);

            // Actualiza las navegaciones de los portales de llegada a desactivado
            foreach (TransicionEscenario transicion in transicionesExterior2Llegada)
            {
                transicion.navegacionOn = navegacionExterior2Desactivado;
                transicion.caminoOn = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            // Actualiza las navegaciones de los portales de salida a desactivado
            foreach (TransicionEscenario transicion in transicionesExterior2Salida)
            {
                transicion.navegacionOff = navegacionExterior2Desactivado;
                transicion.caminoOff = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            foreach (TransicionEscenario transicion in transicionesExterior3Llegada)
            {
                transicion.navegacionOn = navegacionExterior3Desactivado;
                transicion.caminoOn = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            foreach (TransicionEscenario transicion in transicionesExterior3Salida)
            {
                transicion.navegacionOff = navegacionExterior3Desactivado;
                transicion.caminoOff = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            }

            // Actualiza los caminos
            EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].navegacionActiva = navegacionExterior2Desactivado;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].caminoActivo = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].navegacionActiva = navegacionExterior3Desactivado;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].caminoActivo = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        }
        else
        {
            // Apaga navegación e íconos de caminos de exteriores
            navegacionExterior2Desactivado.SetActive(false);
            navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
            navegacionExterior3Desactivado.SetActive(false);
            navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);

            // Actualiza las navegaciones de los portales de llegada a activado
            foreach (TransicionEscenario transicion in transicionesExterior2Llegada)
            {
                transicion.navegacionOn = navegacionExterior2Activado;
                transicion.caminoOn = navegacionExterior2Activado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            // Actualiza las navegaciones de los portales de salida a activado
            foreach (TransicionEscenario transicion in transicionesExterior2Salida)
            {
                transicion.navegacionOff = navegacionExterior2Activado;
                transicion.caminoOff = navegacionExterior2Activado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            foreach (TransicionEscenario transicion in transicionesExterior3Llegada)
            {
                transicion.navegacionOn = navegacionExterior3Activado;
                transicion.caminoOn = navegacionExterior3Activado.GetComponent<NavegacionScript>().caminos.gameObject;
            }
            foreach (TransicionEscenario transicion in transicionesExterior3Salida)
            {
                transicion.navegacionOff = navegacionExterior3Activado;
                transicion.caminoOff = navegacionExterior3Activado.GetComponent<NavegacionScript>().caminos.gameObject;
            }

            // Actualiza los caminos
            EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].navegacionActiva = navegacionExterior2Activado;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].caminoActivo = navegacionExterior2Activado.GetComponent<NavegacionScript>().caminos.gameObject;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].navegacionActiva = navegacionExterior3Activado;
            EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].caminoActivo = navegacionExterior3Activado.GetComponent<NavegacionScript>().caminos.gameObject;
        }
    }

    public void UsarDaga()
    {
        StartCoroutine(UsarDagaSub());
    }

    /// <summary>
    /// Timeline: 0.3 s to settle, 0.5 s of telekinesis, 3 s for each dagger and 0.6 s of fade, so
    /// the status is saved only after about 7.4 s.
    /// </summary>
    private IEnumerator UsarDagaSub()
    {
        Globals.SetIdleAuto(transform);

        yield return new WaitForSeconds(0.3f);

        SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);

        // A walker with a greater y than the flora plays the front animation; an equal or lower y
        // plays the back one.
        if (Globals.caminante.transform.position.y > transform.position.y)
        {
            Globals.caminanteAnimator.Play("Telekinesis/Front");
        }
        else
        {
            Globals.caminanteAnimator.Play("Telekinesis/Back");
        }

        yield return new WaitForSeconds(0.5f);

        // Mostrar daga 1 y cortar
        daga1.SetActive(true);
        daga1.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarMaleza");

        yield return new WaitForSeconds(3f);

        // Ocultar daga 1 y mostrar daga 2
        daga1.SetActive(false);
        daga2.SetActive(true);

        // Cortar
        daga2.GetComponent<tk2dSpriteAnimator>().Play("idaga_usar");
        SoundManager.PlayOneShot("event:/FX/Objetos/Daga/DagaInfalibleCortarMaleza");

        yield return new WaitForSeconds(3f);

        daga2.SetActive(false);

        // The telekinesis event started at the beginning fades out only after both cuts.
        SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);

        // Apaga la Flora ilusoria con un fade out
        floraIlusoria.objetoEscenario.GetComponent<FadeOutScript>().enabled = true;

        yield return new WaitForSeconds(0.6f);

        // Registra estado
        Settings.sceneryObjects[floraIlusoria.objectName].SetStatus("COMBINADO_CON_IDAGA", true, true);

        // Desactiva interactuable y oculta
        floraIlusoria.SetInteractiveAndVisibleOnScenery(false);

        // Activa acción usar en miragro
        miragro.objetoEscenarioScript.AddAction("usar");

        // Acciones posteriores
        navegacionExterior2Activado.SetActive(false);
        navegacionExterior2Activado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);
        navegacionExterior3Activado.SetActive(false);
        navegacionExterior3Activado.GetComponent<NavegacionScript>().caminos.gameObject.SetActive(false);

        // Actualiza las navegaciones de los portales de llegada a desactivado
        foreach (TransicionEscenario transicion in transicionesExterior2Llegada)
        {
            transicion.navegacionOn = navegacionExterior2Desactivado;
            transicion.caminoOn = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        } 
        // Actualiza las navegaciones de los portales de salida a desactivado
        foreach (TransicionEscenario transicion in transicionesExterior2Salida)
        {
            transicion.navegacionOff = navegacionExterior2Desactivado;
            transicion.caminoOff = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        }
        foreach (TransicionEscenario transicion in transicionesExterior3Llegada)
        {
            transicion.navegacionOn = navegacionExterior3Desactivado;
            transicion.caminoOn = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        }
        foreach (TransicionEscenario transicion in transicionesExterior3Salida)
        {
            transicion.navegacionOff = navegacionExterior3Desactivado;
            transicion.caminoOff = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        }

        // Unlike Reset, this also switches on Exterior2's cut navigation and, below, its path
        // icons; Exterior3's cut setup is only assigned, not activated.
        navegacionExterior2Desactivado.SetActive(true);

        // Actualiza los caminos
        EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].navegacionActiva = navegacionExterior2Desactivado;
        EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].caminoActivo = navegacionExterior2Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;
        EscenariosScript.dictionary["Forestal/Fronda/Exterior2"].caminoActivo.SetActive(true);
        EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].navegacionActiva = navegacionExterior3Desactivado;
        EscenariosScript.dictionary["Forestal/Fronda/Exterior3"].caminoActivo = navegacionExterior3Desactivado.GetComponent<NavegacionScript>().caminos.gameObject;

        // Permite seguir haciendo acciones
        floraIlusoria.objetoEscenarioScript.doing = false;
        floraIlusoria.objetoEscenarioScript.ready = true;

        // No estamos atareados
        InterfacesCaminanteScript.interactionLock = false;
        NavegacionScript.navigation = true;
    }
}
