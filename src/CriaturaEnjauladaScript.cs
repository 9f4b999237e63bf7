/*
 * Manages a caged creature whose saved status goes from JAULA_CERRADA to COMBINADO_CON_ILLAVE when
 * the silver key is used, and to JAULA_VACIA when the creature is taken. Reset rebuilds the scene
 * from that status: cage sprites, available actions, the object accepted for use, visibility and
 * the sound emitter. Talk rotates lines from one of two arrays depending on whether the cage is
 * closed. UsarLlavePlata plays the unlocking sequence and ends in a conversation, and Coger
 * empties the cage when the inventory has room. Reset must run before Talk or UsarLlavePlata,
 * because it caches the object those coroutines use.
 */
using System;
using System.Collections;
using UnityEngine;

public class CriaturaEnjauladaScript : MonoBehaviour, IObjetoDinamico
{
	public GameObject jaulaCerrada;

	public GameObject jaulaAbierta;

	public GameObject llavePlata;

	/// <summary>
	/// Closed-cage lines; rotation begins with the C text.
	/// </summary>
	private readonly string[] dialogo1a = new string[] { "text:/DESCCARR1C", "text:/DESCCARR1A", "text:/DESCCARR1B" };

	private readonly string[] dialogo1b = new string[] { "text:/DESCCARR1A", "text:/DESCCARR1B" };

	/// <summary>
	/// Separate counters let each array keep its own position; both live only in this component and
	/// start at 0.
	/// </summary>
	private int contDial1a;

	private int contDial1b;

	private ObjetoScript criatura;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("CriaturaEnjaulada"))
		{
			Settings.sceneryObjects.Add("CriaturaEnjaulada", new ObjetoEstado("JAULA_CERRADA", false));
		}
	}

	public void Reset()
	{
		RegisterStatus();
		// The object is fetched on the first Reset and its own status registered then; later
		// Resets reuse it.
		if (criatura == null)
		{
			criatura = GetComponent<ObjetoScript>();
			criatura.RegisterStatus();
		}
		// Each branch returns after applying its state, so at most one applies; an unrecognised
		// status changes nothing.
		if ("JAULA_CERRADA".Equals(Settings.sceneryObjects["CriaturaEnjaulada"].Status))
		{
			jaulaCerrada.SetActive(true);
			jaulaAbierta.SetActive(false);
			criatura.objetoEscenarioScript.AddAction("usar");
			criatura.objetoEscenarioScript.RemoveAction("coger");
			// While closed, "coger" is unavailable and only the silver key can be used on the
			// creature.
			criatura.objetoEscenarioScript.SetUsableWithObject("LlavePlata");
			criatura.SetInteractiveAndVisibleOnScenery(true);
			criatura.GetComponent<SoundEventEmitter>().enabled = true;
			return;
		}
		if ("COMBINADO_CON_ILLAVE".Equals(Settings.sceneryObjects["CriaturaEnjaulada"].Status))
		{
			jaulaCerrada.SetActive(false);
			jaulaAbierta.SetActive(true);
			criatura.objetoEscenarioScript.AddAction("usar");
			criatura.objetoEscenarioScript.AddAction("coger");
			// Passing null clears the object accepted for use, so the key no longer applies once
			// the cage is open.
			criatura.objetoEscenarioScript.SetUsableWithObject(null);
			criatura.SetInteractiveAndVisibleOnScenery(true);
			criatura.GetComponent<SoundEventEmitter>().enabled = true;
			return;
		}
		if ("JAULA_VACIA".Equals(Settings.sceneryObjects["CriaturaEnjaulada"].Status))
		{
			jaulaCerrada.SetActive(false);
			jaulaAbierta.SetActive(true);
			criatura.objetoEscenarioScript.RemoveAction("usar");
			criatura.objetoEscenarioScript.RemoveAction("coger");
			criatura.objetoEscenarioScript.SetUsableWithObject(null);
			criatura.SetInteractiveAndVisibleOnScenery(false);
			criatura.GetComponent<SoundEventEmitter>().enabled = false;
		}
	}

	public void Talk()
	{
		if ("JAULA_CERRADA".Equals(Settings.sceneryObjects["CriaturaEnjaulada"].Status))
		{
			Settings.characters["EscaramurjoCarromato"].textId = dialogo1a[contDial1a];
			// Example: counter values 0, 1, 2 give the C, A and B texts, then (2 + 1) % 3 = 0
			// returns to C.
			contDial1a = (contDial1a + 1) % dialogo1a.Length;
		}
		else
		{
			// Any status other than JAULA_CERRADA uses this two-line rotation.
			Settings.characters["EscaramurjoCarromato"].textId = dialogo1b[contDial1b];
			contDial1b = (contDial1b + 1) % dialogo1b.Length;
		}
		StartCoroutine(TalkSub());
	}

	private IEnumerator TalkSub()
	{
		Globals.SetIdleAuto(criatura.objetoEscenario.transform);
		criatura.GetComponent<PersonajeScript>().Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		criatura.objetoEscenarioScript.doing = false;
		criatura.objetoEscenarioScript.ready = true;
	}

	public void UsarLlavePlata()
	{
		StartCoroutine(UsarLlavePlataSub());
	}

	private IEnumerator UsarLlavePlataSub()
	{
		// The steps take 0.3 + 0.6 + 0.6 + 1.7 + 1.6 + 0.6 + 0.5 = 5.9 s before the status
		// changes.
		Globals.SetIdle();
		yield return new WaitForSeconds(0.3f);
		SoundManager.StartEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.IMMEDIATE);
		Globals.caminanteAnimator.Play("Telekinesis/Front");
		yield return new WaitForSeconds(0.6f);
		llavePlata.SetActive(true);
		llavePlata.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		llavePlata.GetComponent<tk2dSpriteAnimator>().Play("Illave_usar");
		yield return new WaitForSeconds(1.7f);
		SoundManager.PlayOneShot("event:/FX/Objetos/LlavePlata", true);
		yield return new WaitForSeconds(1.6f);
		SoundManager.PlayOneShot("event:/FX/Escenarios/Carromato/AbrirJaula", true);
		jaulaCerrada.GetComponent<FadeOutScript>().enabled = true;
		// The open cage fades in while the closed one fades out; the closed one is deactivated 0.6
		// s later.
		jaulaAbierta.SetActive(true);
		jaulaAbierta.GetComponent<FadeInScript>().enabled = true;
		yield return new WaitForSeconds(0.6f);
		jaulaCerrada.SetActive(false);
		SoundManager.StopEvent(Globals.caminanteScript.telekinesis, SoundManager.SoundEvent.MODE.FADE);
		Globals.SetIdle();
		yield return new WaitForSeconds(0.5f);
		// The status is saved only after the animation, and the actions set here match the
		// open-cage branch of Reset.
		Settings.sceneryObjects["CriaturaEnjaulada"].SetStatus("COMBINADO_CON_ILLAVE", true, true);
		criatura.objetoEscenarioScript.AddAction("coger");
		criatura.objetoEscenarioScript.SetUsableWithObject(null);
		Settings.characters["EscaramurjoCarromato"].textId = "text:/DESCCARR2";
		// Ending through TalkSub unlocks interaction and navigation once the dialogue closes.
		StartCoroutine(TalkSub());
	}

	public void Coger()
	{
		// With a full inventory nothing happens here.
		if (Settings.inventoryObjects.Count < Globals.inventoryMax)
		{
			StartCoroutine(CogerSub());
		}
	}

	private IEnumerator CogerSub()
	{
		// The status is stored under the object's own name at once. Hiding the creature waits
		// while interaction is locked and navigation is off, so it happens once the player regains
		// control.
		Settings.sceneryObjects[GetComponent<ObjetoScript>().objectName].SetStatus("JAULA_VACIA", true, true);
		yield return new WaitWhile(() => InterfacesCaminanteScript.interactionLock && !NavegacionScript.navigation);
		criatura.objetoEscenarioScript.RemoveAction("usar");
		criatura.objetoEscenarioScript.RemoveAction("coger");
		criatura.SetInteractiveAndVisibleOnScenery(false);
		criatura.GetComponent<SoundEventEmitter>().enabled = false;
	}
}
