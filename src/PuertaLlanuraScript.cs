/*
 * Opens and closes a door automatically as Globals.caminante comes within distance of this object
 * or moves away from it. The door's status is kept in Settings.sceneryObjects as ABIERTA, or as
 * the empty string when closed. Update checks the distance every frame. On a change it writes the
 * new status first and then runs AbrirPuerta or CerrarPuerta, which lock navigation and
 * interaction, play the sound and animation, and switch pathCollider after two seconds. OnEnable
 * and Reset jump straight to the end state, with no animation or locks.
 */
using UnityEngine;
using System.Collections;

public class PuertaLlanuraScript : MonoBehaviour, IObjetoDinamico, IEventoSonido
{
	public ObjetoScript puerta;
    /// <summary>
    /// Radius for opening. Closing in Update needs distance + 0.2. Example: with distance 1, the
    /// door opens at 1.0 or less, closes at 1.2 or more, and does nothing in between.
    /// </summary>
    public float distance;

    public string soundOpen;
    public string soundClose;

    public void RegisterStatus()
    {
		if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
        {
			// A null status from puerta is stored as the empty string, which the rest of the class
			// treats as closed.
			Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status ?? "", puerta.ignoreMementoMori));
        }
    }

    public void Reset()
    {
        RegisterStatus();
		puerta.RegisterStatus();

		// Any status other than ABIERTA, the empty string included, gives the closed state with
		// pathCollider enabled.
		if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
			puerta.pathCollider.enabled = false;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
        }
        else
        {
			puerta.pathCollider.enabled = true;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrada");
        }
    }

    private void OnEnable()
    {
		// Snaps the door to match the current distance when the object is enabled. The entry for
		// puerta.objectName must already exist, or the dictionary indexer throws. Closing here
		// uses plain > distance, without the 0.2 margin that Update uses.
		if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status) &&
            Vector2.Distance(Globals.caminante.transform.position, transform.position) <= distance)
        {
			Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
			puerta.pathCollider.enabled = false;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbierta");
        }
		else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status) && 
                Vector2.Distance(Globals.caminante.transform.position, transform.position) > distance)
        {
            Settings.sceneryObjects[puerta.objectName].SetStatus("", true, false);
            puerta.pathCollider.enabled = true;
            puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrada");
        }
    }

    void Update()
    {
        // While Globals.teletransporteEscenario is set, no opening or closing starts.
        if (Globals.teletransporteEscenario)
        {
            return;
        }

        if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status) && 
            Vector2.Distance(Globals.caminante.transform.position, transform.position) <= distance)
        {
			// The status changes before the coroutine starts, so the next frame's check fails and
			// no second coroutine starts while the animation runs.
			Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
            StartCoroutine(AbrirPuerta());
        }
        else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status) &&
                Vector2.Distance(Globals.caminante.transform.position, transform.position) >= distance + 0.2f)
        {
			Settings.sceneryObjects[puerta.objectName].SetStatus("", true, false);
            StartCoroutine(CerrarPuerta());
        }
    }

    private IEnumerator AbrirPuerta()
    {
        // abortAction stays true for the whole sequence. The end-of-frame wait lets the current
        // frame finish with it set before navigation and interaction are locked.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdleAuto(transform.position);

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        // If the top bar is open and not already closing, it is hidden first, and the sequence
        // waits 0.6 s for that.
        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(.6f);
        }

        SoundManager.PlayOneShot(soundOpen, true);
		puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAbrir");
        // The collider changes only after the 2 s animation wait. The whole sequence therefore
        // takes about 2 s, or 2.6 s if the bar had to be hidden.
        yield return new WaitForSeconds(2);

		puerta.pathCollider.enabled = false;

        Globals.punteroScript.SetPuntero("Puntero");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }

    private IEnumerator CerrarPuerta()
    {
        // Same steps as AbrirPuerta, except that it uses soundClose and the PuertaCerrar clip and
        // re-enables pathCollider at the end.
        Globals.abortAction = true;
        yield return new WaitForEndOfFrame();

        NavegacionScript.navigation = false;
        NavegacionScript.maxDistance = 0f;
        NavegacionScript.gotoObject = false;
        InterfacesCaminanteScript.interactionLock = true;

        Globals.SetIdleAuto(transform.position);

        Globals.interfazIdentificacion.SetActive(false);
        Globals.punteroScript.SetPuntero("Puntero-espera");

        if (BarraSuperiorScript.opened && !BarraSuperiorScript.closing)
        {
            StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
            yield return new WaitForSeconds(.6f);
        }

        SoundManager.PlayOneShot(soundClose, true);
        puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaCerrar");
        yield return new WaitForSeconds(2);

		puerta.pathCollider.enabled = true;

        Globals.punteroScript.SetPuntero("Puntero");

        NavegacionScript.navigation = true;
        InterfacesCaminanteScript.interactionLock = false;
        Globals.abortAction = false;
    }

    /// <summary>
    /// Returns the two sound event names, open first, then close.
    /// </summary>
    public string[] GetEventosSonido()
    {
        return new string[] { soundOpen, soundClose };
    }
}
