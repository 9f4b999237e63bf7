/*
 * Links doors in pairs to move the walker between sceneries. Viajar fades to black, resets the
 * current scenery and calls Llegar on the linked destino door. Llegar places the walker at that
 * door's navigation point, switches and initialises its scenery, then fades back in. A door whose
 * saved status is "CERRADA" shows a closed sprite and refuses travel. AbrirPuerta clears that
 * status on the destination door. teletransporteEscenario stays set from departure until LlegarSub
 * finishes.
 */
using System.Collections;
using UnityEngine;

public class PuertaMagicaScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoScript puerta;

	public string escenario;

	public PuertaMagicaScript destino;

	public string direction;

	public string animacionFinal;

	public bool preview;

	public Color previewColor;

	private void OnDrawGizmos()
	{
		if (preview)
		{
			// Editor-only aid: when preview is on, draws a line to the linked door.
			Debug.DrawLine(base.transform.position, destino.transform.position, previewColor);
		}
	}

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey(puerta.objectName))
		{
			Settings.sceneryObjects.Add(puerta.objectName, new ObjetoEstado(puerta.status, puerta.ignoreMementoMori));
		}
	}

	public void Reset()
	{
		RegisterStatus();
		puerta.RegisterStatus();
		// Any status other than "CERRADA", including the empty one AbrirPuerta sets, counts as
		// open and shows the transparent sprite.
		if ("CERRADA".Equals(Settings.sceneryObjects[puerta.objectName].Status))
		{
			puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("PuertaBazarIslotePandillero");
		}
		else
		{
			puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("transparent");
		}
	}

	public void Viajar()
	{
		if ("CERRADA".Equals(Settings.sceneryObjects[puerta.objectName].Status))
		{
			StartCoroutine(UsarPuertaCerrada());
		}
		else
		{
			StartCoroutine(ViajarSub());
		}
	}

	private IEnumerator UsarPuertaCerrada()
	{
		Globals.SetIdleUp();
		yield return new WaitForSeconds(1f);
		Globals.caminanteAnimator.Play("Denying");
		yield return new WaitForSeconds(1f);
		Globals.caminanteAnimator.Play("SadHeadFront");
		yield return new WaitForSeconds(0.6f);
		puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().doing = false;
		puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().ready = true;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

	private IEnumerator ViajarSub()
	{
		Globals.teletransporteEscenario = true;
		// Any direction other than "LEFT" or "RIGHT" faces the walker straight up.
		if ("LEFT".Equals(direction))
		{
			Globals.SetIdleUpLeft();
		}
		else if ("RIGHT".Equals(direction))
		{
			Globals.SetIdleUpRight();
		}
		else
		{
			Globals.SetIdleUp();
		}
		yield return new WaitForSeconds(0.5f);
		Globals.filtroNegro.SetActive(value: true);
		Globals.filtroNegro.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		// Reset runs before destino.Llegar changes Settings.scenery, so it resets the scenery
		// being left.
		EscenariosScript.dictionary[Settings.scenery].Reset();
		destino.Llegar();
		// Only the departing door is released here; the lock and navigation stay until the
		// destination's LlegarSub finishes.
		puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().doing = false;
		puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().ready = true;
	}

	public void Llegar()
	{
		Globals.caminante.transform.position = Globals.Vector3To2D(puerta.objetoEscenario.GetComponent<ObjetoEscenarioScript>().navigationPoint.transform.position);
		// A non-empty escenario field overrides the scenery stored on puerta.
		Settings.scenery = ((!string.IsNullOrEmpty(escenario)) ? escenario : puerta.escenario);
		EscenariosScript.dictionary[Settings.scenery].Init();
		StartCoroutine(LlegarSub());
	}

	private IEnumerator LlegarSub()
	{
		Globals.SetIdle();
		yield return new WaitForSeconds(1f);
		Globals.filtroNegro.GetComponent<FadeOutScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		Globals.filtroNegro.SetActive(value: false);
		// Only "Hopeless" and "Denying" add a closing animation; any other value goes straight to
		// release.
		if ("Hopeless".Equals(animacionFinal))
		{
			Globals.caminanteAnimator.Play("Hopeless");
			yield return new WaitForSeconds(2.5f);
		}
		else if ("Denying".Equals(animacionFinal))
		{
			Globals.caminanteAnimator.Play("Denying");
			yield return new WaitForSeconds(1f);
			Globals.caminanteAnimator.Play("SadHeadFront");
			yield return new WaitForSeconds(0.6f);
		}
		Globals.teletransporteEscenario = false;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
	}

	public void AbrirPuerta()
	{
		// Acts on the destination door, not this one, and only while it is "CERRADA", so repeated
		// calls do nothing.
		if ("CERRADA".Equals(Settings.sceneryObjects[destino.puerta.objectName].Status))
		{
			Settings.sceneryObjects[destino.puerta.objectName].SetStatus("", newStatus: true, autosave: true);
			destino.puerta.objetoEscenario.GetComponent<tk2dSprite>().SetSprite("transparent");
			Settings.autosave = true;
		}
	}
}
