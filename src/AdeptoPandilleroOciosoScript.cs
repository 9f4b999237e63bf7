/*
 * Plays a talk sequence for pandillero: silences this object's sound emitter, turns the walker
 * toward it, plays the talking clip while the dialogue runs, then restores the idle clip, sound
 * and player input.
 */
using UnityEngine;

public class AdeptoPandilleroOciosoScript : MonoBehaviour {

	public ObjetoEscenarioScript pandillero;
	public PersonajeScript dialogo;

	public void Talk() {
		StartCoroutine(TalkSub());
	}

	System.Collections.IEnumerator TalkSub () {
		GetComponent<SoundEventEmitter>().enabled = false;
		Globals.SetIdleAuto (transform);
		yield return new WaitForSeconds(.5f);
		pandillero.GetComponent<tk2dSpriteAnimator> ().Play ("AdeptoPandillero_Habla");
		dialogo.Execute ();
		// Checks every frame and resumes only once the dialogue interface has been closed.
		yield return new WaitWhile (() => { return Globals.interfazDialogos.activeSelf; });
		pandillero.GetComponent<tk2dSpriteAnimator> ().Play ("AdeptoPandillero_Quieto");
		GetComponent<SoundEventEmitter>().enabled = true;

		InterfacesCaminanteScript.interactionLock = false;
		NavegacionScript.navigation = true;
		pandillero.doing = false;
		pandillero.ready = true;
	}
}
