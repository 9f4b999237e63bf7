/*
 * Plays the vault's opening and closing sequences and decides whether closing should request an
 * autosave. OpenVault snapshots the inventory as its sorted names joined together, then the
 * coroutine plays the character and chest animations before handing this script to the vault
 * interface and showing it. CloseVault takes a new snapshot and compares it with the first one.
 */
using UnityEngine;
using System.Collections;

public class ArconLongevo : MonoBehaviour{

	public tk2dSpriteAnimator anim;
	public ObjetoEscenarioScript arcon;
	private string inventoryString;

	public void OpenVault(){
		inventoryString = "";
		// Sorting makes the snapshot independent of item order, so only a change in contents
		// counts.
		Settings.inventoryObjects.Sort();
		Settings.inventoryObjects.ForEach(item => {
			inventoryString += item;
		});
		StartCoroutine(OpenVaultSub());
	}

	private IEnumerator OpenVaultSub(){
		Globals.SetIdleUp();
		yield return new WaitForSeconds(0.5f);

		Globals.caminanteAnimator.Play("Interact");
		yield return new WaitForSeconds(0.45f);

		anim.Play("Abrir");
		SoundManager.PlayOneShot("event:/FX/Entorno/BaulAbrir");
		yield return new WaitForSeconds(0.45f);

		Globals.SetIdleUp();
        yield return new WaitForSeconds(0.8f);
		Globals.interfazArcon.GetComponent<InterfazArconScript>().arconScript = this;
		Globals.interfazArcon.SetActive(true);
	}

	public void CloseVault(){
		// The closing coroutine only starts here; its waits run over later frames, while the
		// comparison below completes in this frame.
		StartCoroutine(CloseVaultSub());
		string inventoryStringEnd = "";
		Settings.inventoryObjects.Sort();
		Settings.inventoryObjects.ForEach(item => {
			inventoryStringEnd += item;
		});
		// Autosave is flagged only when the inventory contents differ from those at opening.
		if(!inventoryStringEnd.Equals(inventoryString)) Settings.autosave = true;
	}

	private IEnumerator CloseVaultSub(){
		anim.Play("Cerrar");
		SoundManager.PlayOneShot("event:/FX/Entorno/BaulCerrar");
		yield return new WaitForSeconds(1.8f);
		// The achievement is saved whenever the vault holds at least one kind of item after
		// closing.
		if(Settings.vaultObjects.Keys.Count > 0) Settings.SaveAchievement("LOGRO_ARCON");
		// Only after the 1.8 s close animation are the chest, navigation and interaction unlocked
		// again.
		arcon.doing = false;
		arcon.ready = true;
		NavegacionScript.navigation = true;
		InterfacesCaminanteScript.interactionLock = false;
	}
}
