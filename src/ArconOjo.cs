/*
 * Forwards hover enter and exit on the eye to the vault interface's MouseOverEye and MouseExitEye.
 */
using UnityEngine;

public class ArconOjo : MonoBehaviour {
	
	public InterfazArconScript arcon;

	private void OnMouseOver(){
		arcon.MouseOverEye();
	}

	private void OnMouseExit(){
		arcon.MouseExitEye();
	}
}
