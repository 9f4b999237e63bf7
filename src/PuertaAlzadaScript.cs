/*
 * Runs a door whose state is kept in Settings.sceneryObjects under puerta.objectName, as an empty
 * string, "CERRADA" or "ABIERTA". While the status is empty the door has not been activated: it
 * accepts the "EmblemaMinisterio" object, and UsarEmblemaSub moves it to "CERRADA". From then on
 * Update opens the door when the walker comes within distance of distancePoint and closes it when
 * the walker moves away, writing the new status first and then animating through AbrirPuerta or
 * CerrarPuerta. Reset and OnEnable set the sprite, pathCollider and interactivity to match the
 * stored status at once, with no animation. OnEnable, Update and the coroutines read the entry
 * directly, so it must already exist, which RegisterStatus ensures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuertaAlzadaScript : MonoBehaviour, IObjetoDinamico, IEventoSonido
{
	public ObjetoScript puerta;
	public ObjetoEscenarioScript piramideRefleja;
	public GameObject emblema;
	public float distance;
	public Transform distancePoint;
	public string soundOpen;
	public string soundClose;
	/// <summary>
	/// Adds an entry only when none exists, so a status that is already stored is kept; a null
	/// puerta.status is stored as an empty string, which the rest of the class treats as not yet
	/// activated.
	/// </summary>
	public void RegisterStatus()
    {
        if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
        {
			Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status != null ? puerta.status : "", puerta.ignoreMementoMori));
		}
    }

	public void Reset()
    {
		RegisterStatus();
		puerta.RegisterStatus();
		// An empty status means the emblem has not been used yet, so the door accepts
		// "EmblemaMinisterio" and piramideRefleja loses its "usar" action; any other status
		// reverses both.
		if("".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
			puerta.objetoEscenarioScript.SetUsableWithObject("EmblemaMinisterio");
			piramideRefleja.RemoveAction("usar");
        }
        else
        {
			puerta.objetoEscenarioScript.SetUsableWithObject(null);
			piramideRefleja.AddAction("usar");
		}
		// Only "ABIERTA" shows the open frame and turns pathCollider off; both an empty status and
		// "CERRADA" show the closed door with the collider on.
		if("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status))
        {
			puerta.SetInteractiveOnScenery(false);
			puerta.pathCollider.enabled = false;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaAbierta");
        }
        else
        {
			puerta.SetInteractiveOnScenery(true);
			puerta.pathCollider.enabled = true;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaCerrada");
		}
	}

	/// <summary>
	/// Applies the proximity rule at once, with no sound or coroutine. For example, with distance 2
	/// and the walker 1.5 from distancePoint, "CERRADA" becomes "ABIERTA". Closing here uses a
	/// strict greater-than against distance, without the 0.2 margin that Update uses. An empty
	/// status matches neither branch.
	/// </summary>
	private void OnEnable()
    {
		if ("CERRADA".Equals(Settings.sceneryObjects[puerta.objectName].Status) 
			&& Vector2.Distance(Globals.caminante.transform.position, distancePoint.position) <= distance)
		{
			Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
			puerta.SetInteractiveOnScenery(false);
			puerta.pathCollider.enabled = false;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaAbierta");
		}
		else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status) 
			&& Vector2.Distance(Globals.caminante.transform.position, distancePoint.position) > distance)
		{
			Settings.sceneryObjects[puerta.objectName].SetStatus("CERRADA", true, false);
			puerta.SetInteractiveOnScenery(true);
			puerta.pathCollider.enabled = true;
			puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaCerrada");
		}
	}

	private void Update()
	{
		// Nothing is checked while a scenery teleport is running or interaction is locked;
		// AbrirPuerta and CerrarPuerta hold that lock during their animation, so the door cannot
		// reverse halfway through.
		if(!Globals.teletransporteEscenario && !InterfacesCaminanteScript.interactionLock)
        {
			if ("CERRADA".Equals(Settings.sceneryObjects[puerta.objectName].Status)
				&& Vector2.Distance(Globals.caminante.transform.position, distancePoint.position) <= distance)
			{
				// The status is written before the coroutine starts, so on the next frame this
				// branch no longer matches and a second coroutine is not started.
				Settings.sceneryObjects[puerta.objectName].SetStatus("ABIERTA", true, false);
				StartCoroutine(AbrirPuerta());
			}
			else if ("ABIERTA".Equals(Settings.sceneryObjects[puerta.objectName].Status)
				&& Vector2.Distance(Globals.caminante.transform.position, distancePoint.position) >= distance + .2f)
			{
				Settings.sceneryObjects[puerta.objectName].SetStatus("CERRADA", true, false);
				StartCoroutine(CerrarPuerta());
			}
		}
	}

	public void Interactuar()
    {
		StartCoroutine(InteractuarSub());
	}

	private IEnumerator InteractuarSub()
    {
		// Only while the status is empty does interacting play the sonadorNino scene, which sets
		// and runs the "text:/DSONNOAS6" dialogue. With any other status the method goes straight
		// to releasing the locks.
		if ("".Equals(Settings.sceneryObjects[puerta.objectName].Status))
		{
			Globals.SetIdleUp();
			yield return new WaitForSeconds(.5f);
			Globals.caminanteScript.sonadorNino.SetActive(true);
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituIn_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
			Globals.caminanteScript.sonadorNino.GetComponent<FadeInScript>().enabled = true;
			yield return new WaitForSeconds(.5f);
			Globals.caminanteAnimator.Play("Look/Down/Front");
			yield return new WaitForSeconds(.5f);
			PersonajeScript sonador = Globals.caminanteScript.sonadorNino.GetComponent<PersonajeScript>();
			Settings.characters["SonadorNino"].textId = "text:/DSONNOAS6";
			sonador.Execute();
			// Waits as long as the dialogue interface is active, so the fade-out starts only after
			// the dialogue has been closed.
			yield return new WaitWhile(
				delegate {
					return Globals.interfazDialogos.activeSelf == true;
				});
			Globals.caminanteScript.sonadorNino.GetComponent<FadeOutScript>().enabled = true;
			SoundManager.PlayOneShot3D("event:/FX/Personajes/Espiritu/EspirituOut_3D", Globals.caminanteScript.sonadorNino.transform.position, Globals.caminanteScript.sonadorNino.GetComponent<SoundEvent3D>().soundOffsetY);
			yield return new WaitForSeconds(1f);
			Globals.caminanteScript.sonadorNino.SetActive(false);
		}
		// Runs on both paths, giving back navigation, the interaction lock and the object's
		// doing/ready flags.
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		puerta.objetoEscenarioScript.doing = false;
		puerta.objetoEscenarioScript.ready = true;
	}

	public void UsarEmblema()
    {
		StartCoroutine(UsarEmblemaSub());
    }

	/// <summary>
	/// The timed steps add up to 6 seconds (0.3 + 0.5 + 0.5 + 4.7) before the status changes.
	/// </summary>
	private IEnumerator UsarEmblemaSub()
    {
		Globals.SetIdleUp();
		yield return new WaitForSeconds(.3f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Back");
		yield return new WaitForSeconds(.5f);
		//Se inicia la aparición del emblema.
		emblema.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(.5f);
		emblema.GetComponent<tk2dSpriteAnimator>().Play();
		SoundManager.PlayOneShot("event:/FX/Objetos/EmblemaMinisteriosUsar");
		yield return new WaitForSeconds(4.7f);
		emblema.GetComponent<FadeOutScript>().SetInmediate();
		// Stops the telekinesis event that was started at the beginning of this coroutine.
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis);
		Globals.SetIdle();
		// After this the status is no longer empty, so the emblem is no longer accepted,
		// piramideRefleja gains "usar" (the same as Reset does), and Update starts handling
		// proximity.
		Settings.sceneryObjects[puerta.objectName].SetStatus("CERRADA", true, true);
		puerta.objetoEscenarioScript.SetUsableWithObject(null);
		piramideRefleja.AddAction("usar");
		puerta.objetoEscenarioScript.doing = false;
		puerta.objetoEscenarioScript.ready = true;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

	private IEnumerator AbrirPuerta()
	{
		// abortAction is raised and one frame is allowed to finish before navigation and input are
		// taken away.
		Globals.abortAction = true;
		yield return new WaitForEndOfFrame();
		NavegacionScript.navigation = false;
		NavegacionScript.maxDistance = 0;
		NavegacionScript.gotoObject = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.SetIdleAuto(transform.position);
		Globals.interfazIdentificacion.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		// The top bar is hidden only if it is open and not already closing, with a 0.6 s wait so
		// that it finishes first.
		if (BarraSuperiorScript.opened == true && BarraSuperiorScript.closing == false)
        {
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds(.6F);
		}
		SoundManager.PlayOneShot(soundOpen);
		puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaAbrir");
		yield return new WaitForSeconds(2f);
		// pathCollider is turned off only after the 2 s opening animation, so the walker cannot
		// pass through before the door looks open.
		puerta.SetInteractiveOnScenery(false);
		puerta.pathCollider.enabled = false;
		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		Globals.abortAction = false;
	}

	/// <summary>
	/// Does the same as AbrirPuerta with soundClose and "PuertaAlzadaCerrar", turning pathCollider
	/// and interactivity back on at the end.
	/// </summary>
	private IEnumerator CerrarPuerta()
    {
		Globals.abortAction = true;
		yield return new WaitForEndOfFrame();
		NavegacionScript.navigation = false;
		NavegacionScript.maxDistance = 0;
		NavegacionScript.gotoObject = false;
		InterfacesCaminanteScript.interactionLock = true;
		Globals.SetIdleAuto(transform.position);
		Globals.interfazIdentificacion.SetActive(false);
		Globals.punteroScript.SetPuntero("Puntero-espera");
		if (BarraSuperiorScript.opened == true && BarraSuperiorScript.closing == false)
        {
			StartCoroutine(Globals.barraOpciones.GetComponent<BarraSuperiorScript>().Hide());
			yield return new WaitForSeconds(.6F);
		}
		SoundManager.PlayOneShot(soundClose);
		puerta.objetoEscenario.GetComponent<tk2dSpriteAnimator>().Play("PuertaAlzadaCerrar");
		yield return new WaitForSeconds(2f);
		puerta.SetInteractiveOnScenery(true);
		puerta.pathCollider.enabled = true;
		Globals.punteroScript.SetPuntero("Puntero");
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
		Globals.abortAction = false;
    }

    public string[] GetEventosSonido()
    {
        // Returns the open sound and then the close sound.
        return new string[] { soundOpen, soundClose };
    }
}
