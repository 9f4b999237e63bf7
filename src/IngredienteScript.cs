/*
 * Represents one essence placed in the formula being built. Hovering plays its animation, shows
 * its description and plays its sound at most once every three seconds. Clicking returns the
 * essence to the inventory and removes it from the formula, then refreshes the inventory.
 */
using UnityEngine;
using System.Collections;
using System;


public class IngredienteScript : MonoBehaviour {
	public GameObject back;
	
	private tk2dSpriteAnimator animator;
	
	private string essence;
	
	 private bool mouseIn = false;
	
	 private bool playing = false;
	
	// Use this for initialization
	 void Start () {
		animator = GetComponent<tk2dSpriteAnimator>();
		mouseIn = false;
		playing = false;
	}
	 
	 void OnMouseOver(){
		if (mouseIn == false && isActiveAndEnabled == true && InterfacesCaminanteScript.interactionLock == false) {
			mouseIn = true;
			Globals.punteroScript.SetPunteroTransparente("Puntero-menos");
			animator.Play();
			// The essence name is read from the current animation clip and builds both the
			// description text key and the sound event path.
			essence = GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = Globals.GetTexts("I_ESENCIA_"+essence.ToUpper())[0,0];
			// The playing flag limits the sound to once per three seconds, cleared by StopPlaying.
			if(playing == false){
				playing = true;
				SoundManager.PlayOneShot("event:/FX/Esencias/"+essence, true);
				StartCoroutine(StopPlaying());
			}
		}
	}
	 void OnMouseExit(){
		mouseIn = false;

		if (isActiveAndEnabled == true && InterfacesCaminanteScript.interactionLock == false){
			Globals.punteroScript.SetPuntero("Puntero");
			animator.Stop();
			animator.SetFrame(0);
			Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		}
	}
	 void OnMouseUpAsButton(){
		if (isActiveAndEnabled == true && InterfacesCaminanteScript.interactionLock == false) {
			SoundManager.PlayOneShot("event:/FX/Interfaz/Acciones/Click", true);
			// Clearing playing lets the next hover sound at once, even while the earlier timer
			// still runs.
			playing = false;
			Remove();
		}
	}
	 void Remove () {
		Globals.punteroScript.SetPuntero("Puntero");
		essence = GetComponent<tk2dSpriteAnimator>().CurrentClip.name;
		InventarioEsenciasScript a = GetComponentInParent<InventarioEsenciasScript>();
		Settings.AddEssence(essence, 1);
		// The cancel flag is raised only when the formula was full before this removal, i.e. its
		// count equalled the number of recipient slots.
		if(a.formula.Count == a.recipient.Length){
			a.cancel = true;
		}
		a.formula.Remove(essence);
		a.Refresh(true);
		Globals.textoDescripcionInv.GetComponent<TextMesh>().text = "";
		mouseIn = false;
	}
	
	IEnumerator StopPlaying(){
		yield return new WaitForSeconds(3);
		playing = false;
	}
	 
}
