using System.Collections;
using UnityEngine;

/// <summary>
/// Dorotea, the great-grandmother, in her old age. Her story status lives in Settings.sceneryObjects["Bisabuela"]:
/// DIALOGO8 (set elsewhere) lets SelloMaranaScript play her ninth dialogue, after which it reads DIALOGO8_DEF until
/// the next journey turns it into DIALOGO10 (CaminanteScript.TeleportTo).
/// </summary>
public class BisabuelaScript : MonoBehaviour {
	public PersonajeScript personaje;
	public tk2dSpriteAnimator anim;

	/// <summary>
	/// True while Dialogo9 runs; SelloMaranaScript waits on it.
	/// </summary>
	[HideInInspector]
	public bool dialogo9Sub;

	public void Dialogo9() {
		// SelloMaranaScript calls it only on DIALOGO8, so the status moves on first and the dialogue plays once.
		dialogo9Sub = true;
		Settings.sceneryObjects["Bisabuela"].SetStatus("DIALOGO8_DEF");
		StartCoroutine(Dialogo9Sub());
	}

	IEnumerator Dialogo9Sub() {
		Globals.SetIdleAuto(transform);
		Settings.characters[personaje.characterName].textId = "text:/DDORVMAR9";
		anim.Play("BisabuelaViejaHabla");
		personaje.Execute();
		yield return new WaitWhile(() => Globals.interfazDialogos.activeSelf);
		anim.Play("BisabuelaViejaEspera");
		dialogo9Sub = false;
	}
}
