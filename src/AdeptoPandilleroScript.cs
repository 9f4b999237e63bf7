/*
 * Drives a talking character whose dialogue advances through a chain of saved states each time it
 * is spoken to. Talk starts a coroutine that picks the text from the shared status entry that
 * RegisterStatus creates. It then plays the talking animation while the dialogue interface is open
 * and hands control back to the player. RegisterStatus (or Reset) must run before Talk, because
 * the status is read by key and is not created on demand.
 */
using System;
using System.Collections;
using UnityEngine;

public class AdeptoPandilleroScript : MonoBehaviour, IObjetoDinamico
{
	public ObjetoEscenarioScript pandillero;
	public PersonajeScript dialogo;

	public void RegisterStatus()
	{
		if (!Settings.sceneryObjects.ContainsKey("AdeptoPandillero"))
		{
			Settings.sceneryObjects.Add("AdeptoPandillero", new ObjetoEstado("DIALOGO1", false));
		}
	}

	public void Reset()
	{
		RegisterStatus();
	}

	public void Talk()
	{
		StartCoroutine(TalkSub());
	}

	private IEnumerator TalkSub()
	{
		// The sound emitter is silenced for the whole conversation and only re-enabled after the
		// dialogue closes.
		GetComponent<SoundEventEmitter>().enabled = false;
		Globals.SetIdleAuto(transform);
		yield return new WaitForSeconds(0.5f);
		// Chain: DIALOGO1 leads to DIALOGO2A, then DIALOGO2B, then DIALOGO2A_LOOP, which repeats
		// the 2A text without changing status; any other status keeps whatever textId was set
		// before.
		if ("DIALOGO1".Equals(Settings.sceneryObjects["AdeptoPandillero"].Status))
		{
			Settings.characters["AdeptoPandillero"].textId = "text:/DADPABUR1";
			Settings.sceneryObjects["AdeptoPandillero"].SetStatus("DIALOGO2A", true, true);
		}
		else if ("DIALOGO2A".Equals(Settings.sceneryObjects["AdeptoPandillero"].Status))
		{
			Settings.characters["AdeptoPandillero"].textId = "text:/DADPABUR2A";
			Settings.sceneryObjects["AdeptoPandillero"].SetStatus("DIALOGO2B", true, true);
		}
		else if ("DIALOGO2B".Equals(Settings.sceneryObjects["AdeptoPandillero"].Status))
		{
			Settings.characters["AdeptoPandillero"].textId = "text:/DADPABUR2B";
			Settings.sceneryObjects["AdeptoPandillero"].SetStatus("DIALOGO2A_LOOP", true, true);
		}
		else if ("DIALOGO2A_LOOP".Equals(Settings.sceneryObjects["AdeptoPandillero"].Status))
		{
			Settings.characters["AdeptoPandillero"].textId = "text:/DADPABUR2A";
		}
		pandillero.transform.GetComponent<tk2dSpriteAnimator>().Play("AdeptoPandillero_Habla");
		dialogo.Execute();
		// Idle animation, interaction, navigation and the object's doing/ready flags are restored
		// only once the dialogue interface is no longer active.
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		pandillero.transform.GetComponent<tk2dSpriteAnimator>().Play("AdeptoPandillero_Quieto");
		GetComponent<SoundEventEmitter>().enabled = true;
		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		pandillero.doing = false;
		pandillero.ready = true;
	}
}
