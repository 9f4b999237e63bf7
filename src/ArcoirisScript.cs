using System.Collections;
using UnityEngine;

/// <summary>
/// Rainbow use in a scene: plays the cast sequence, then shows the bridges and opens the path;
/// Reset rebuilds that state on load from the saved status.
/// </summary>
public class ArcoirisScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript arcoiris;                                                       // objeto del arcoiris
	public ObjetoScript[] puentes;                                                      // objetos de los puentes
	public GameObject arco;                                                             // objeto que representa el arco iris
	public Collider2D pathCollider;                                                     // colision para definir la zona a la que te expulsa tras perder la interacción con arcoiris
	public float zoom = 1f;

	public void RegisterStatus()
	{
		// Adds an entry only when absent, so a status already saved for this name is never
		// overwritten on reload.
		if (!Settings.sceneryObjects.ContainsKey(arcoiris.objectName))
		{
			// sin instanciar
			Settings.sceneryObjects.Add(arcoiris.objectName, new ObjetoEstado(arcoiris.status == null ? "" : arcoiris.status, arcoiris.ignoreMementoMori));
		}
	}

	public void Reset()
	{
		RegisterStatus();
		arcoiris.RegisterStatus();

		// Only this exact status counts as used; any other value, including the empty default,
		// keeps bridges hidden and the path blocked.
		if ("COMBINADO_CON_IARCOIRIS".Equals(Settings.sceneryObjects[arcoiris.objectName].Status))
		{
			// se ha congelado con arcoiris
			foreach (ObjetoScript puente in puentes)
			{
				puente.SetInteractiveAndVisibleOnScenery(true);
			}
			pathCollider.enabled = false;
		}
		else
		{
			// sin congelar
			foreach (ObjetoScript puente in puentes)
			{
				puente.SetInteractiveAndVisibleOnScenery(false);
			}
			pathCollider.enabled = true;
		}
	}

	public void UsarArcoIris()
	{
		StartCoroutine(UsarArcoIrisSub());
	}

	private IEnumerator UsarArcoIrisSub()
	{
		// distancia al arcoiris
		float distx = transform.position.x - Globals.caminante.transform.position.x;

		// mira al arcoiris durante un instante
		if (distx < 0f)
		{
			Globals.SetIdleLeft();
		}
		else
		{
			Globals.SetIdleRight();
		}
		yield return new WaitForSeconds(0.3f);

		// hace zoom si se está usando un zoom diferente a 1
		if (zoom != 1f)
		{
			Globals.zoomScript.Zoom(zoom, 0.4f);
			// Waits for the zoom to finish so the cast animation does not play mid-zoom.
			yield return new WaitWhile(Globals.zoomScript.IsActive);
		}

		// mira al arcoiris en caso de no estar mirando hacia él
		if (distx < 0f)
		{
			Globals.FlipWanderer(true);
		}

		// reproduce el sonido de la telekinesis
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);

		// comienza a generar el arco iris
		Globals.caminanteAnimator.Play("Telekinesis/RightR");
		yield return new WaitForSeconds(0.5f);

		// aparece y se anima el objeto del arcoiris
		arco.SetActive(true);
		arco.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("iarco_usar", 0);
		SoundManager.PlayOneShot("event:/FX/Objetos/ArcoIrisUsar", true);

		// espera y luego se apaga un poco el sonido de la telekinesis
		yield return new WaitForSeconds(2f);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		yield return new WaitForSeconds(0.6f);

		// pausa antes de pasar a la reaccion
		if (distx < 0f)
		{
			Globals.SetIdleLeft();
		}
		else
		{
			Globals.SetIdleRight();
		}
		yield return new WaitForSeconds(1.3f);

		// desaparición del objeto y muestra el puente
		arco.SetActive(false);
		SoundManager.PlayOneShot("event:/FX/Entorno/CongelarArcoiris", true);
		foreach (ObjetoScript puente in puentes)
		{
			// Fade-in is enabled only here, so bridges restored by Reset appear at once instead of
			// fading.
			puente.objetoEscenario.GetComponent<FadeInScript>().enabled = true;
			puente.SetInteractiveAndVisibleOnScenery(true);
		}
		// Turning off the collider opens the path that blocked the way.
		pathCollider.enabled = false;
		yield return new WaitForSeconds(0.3f);

		// estado asociado en escenario
		Settings.sceneryObjects[arcoiris.objectName].SetStatus("COMBINADO_CON_IARCOIRIS", true, true);

		// deshace el zoom anterior si existe
		if (zoom != 1f)
		{
			Globals.zoomScript.Zoom(1f, 0.4f);
			yield return new WaitWhile(Globals.zoomScript.IsActive);
		}

		// ya está usado
		arcoiris.objetoEscenarioScript.doing = false;
		arcoiris.objetoEscenarioScript.ready = true;

		// desbloqueos
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}
}
