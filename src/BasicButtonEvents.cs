/*
 * Detects hover on a UI button by testing the mouse against a rect built from the transform
 * position, and switches the pointer on entry and exit. Hover and the click sound work only when
 * both the shared static interaction flag and this button's active flag are true.
 */
using UnityEngine;

public class BasicButtonEvents : MonoBehaviour {

	public bool active;
    public bool clickSound;
	public static bool interaction;

	private Rect rect; // El Rect de colisión de los botones
	private bool mouseIn;

	void OnEnable(){
		rect = new Rect();
        rect.min = transform.position;
		rect.size = GetComponent<RectTransform>().rect.size / 200f;
		// Rect.min keeps max fixed, so the rect ends up spanning position ± size. For example, a
		// 400x100 RectTransform gives a size of 2x0.5 and a 4x1 area centred on the position.
		rect.min -= rect.size;
		mouseIn = false;
	}

	void Update(){
        if (clickSound && interaction && active && InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition())) {
            SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick");
        }
        Debug.DrawLine(rect.min, rect.max);
		// Enter and exit fire only on a change of state. If interaction or active is false,
		// mouseIn stays false and entry is retried every frame.
		if(!mouseIn && rect.Contains(Globals.GetMousePosition())){
			OnPointerEnter();
		}else if(mouseIn && !rect.Contains(Globals.GetMousePosition())){
			OnPointerExit();
		}
	}

	public void OnPointerEnter(){
		if(interaction && active){
			mouseIn = true;
			Globals.punteroScript.SetPunteroExt("Puntero-detecta");
		}
	}

	public void OnPointerExit(){
		if(interaction && active){
			mouseIn = false;
			Globals.punteroScript.SetPuntero("Puntero");
		}
	}
}
