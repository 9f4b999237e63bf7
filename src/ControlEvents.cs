/*
 * A hotspot on the controls screen, hit-tested against a rect computed on enable. Clicking it
 * selects it, turning its images green and copying its text into the panel's info text.
 * ControlsPanel.selectedControlEvent holds the selected hotspot, so selecting another restores the
 * previous one first. Hover raises image alpha and changes the cursor; all of this stops in test
 * mode or while menu interaction is off.
 */
using UnityEngine;
using System.Collections;

public class ControlEvents : MonoBehaviour, IMenuEvents {
	
	public UnityEngine.UI.Text text;
	public UnityEngine.UI.Image[] images;
	private Rect rect;
	private Color color;
	private Color backColor;
	private bool mouseIn;
	private bool active;
	private ControlsPanel controlsPanel;
	
	public bool IsActive () {
		return active;
	}
	
	public Rect GetRect () {
		return rect;
	}
	
	public UnityEngine.Events.UnityEvent GetOnClick () {
		return null;
	}
	
	void Awake () {
		controlsPanel = Globals.menu.GetComponentInChildren<ControlsPanel>();
		// With no images assigned, the first Image on this object or its children is used.
		// backColor comes from the first image and is restored to every image.
		if (images.Length == 0) {
			images = new UnityEngine.UI.Image[1];
			images[0] = GetComponentInChildren<UnityEngine.UI.Image>();
		}
		backColor = images[0].color;
	}
	
	void OnEnable () {
		Refresh();
		mouseIn = false;
		active = true;
	}
	
	void OnDisable () {
		// Restores colours and ends the hover, so MenuScript.mouseOverButton is not left set while
		// disabled.
		if (this == ControlsPanel.selectedControlEvent) Unselect();
		if (mouseIn) OnPointerExit();
	}
	
	public void Select () {
		if (ControlsPanel.selectedControlEvent != null) ControlsPanel.selectedControlEvent.Unselect();
		foreach (UnityEngine.UI.Image img in images) {
			color = img.color;
			color.r = 0;
			color.g = 1;
			color.b = 0;
			img.color = color;
		}
		ControlsPanel.selectedControlEvent = this;
		controlsPanel.infoText.text = text.text;
	}
	
	public void Unselect () {
		foreach (UnityEngine.UI.Image img in images) {
			color = img.color;
			color.r = backColor.r;
			color.g = backColor.g;
			color.b = backColor.b;
			img.color = color;
		}
	}
	
	public void Enable () {
		active = true;
	}
	
	public void Disable () {
		active = false;
	}
	
	void Update () {
		Debug.DrawLine(rect.min, rect.max);
		if (!ControlsPanel.testMode && MenuScript.interaction && active) {
			if (InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition())) {
				SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
				Select();
			} else if (!mouseIn && rect.Contains(Globals.GetMousePosition())) {
				StartCoroutine(OnPointerEnter());
			} else if (mouseIn && !rect.Contains(Globals.GetMousePosition())) {
				OnPointerExit();
			}
		} else {
			if (mouseIn) OnPointerExit();
		}
	}
	
	IEnumerator OnPointerEnter () {
		// mouseIn is set before the wait so the next Update does not start a second coroutine; the
		// tint and cursor change wait for the end of the frame.
		MenuScript.mouseOverButton = true;
		mouseIn = true;
		yield return new WaitForEndOfFrame();
		foreach (UnityEngine.UI.Image img in images) {
			color = img.color;
			color.a = 0.25f;
			img.color = color;
		}
		Globals.punteroScript.SetPunteroExt("Puntero-detecta");
	}
	
	void OnPointerExit () {
		MenuScript.mouseOverButton = false;
		mouseIn = false;
		foreach (UnityEngine.UI.Image img in images) {
			color = img.color;
			color.a = 0.125f;
			img.color = color;
		}
		Globals.punteroScript.SetPuntero("Puntero");
	}
	
	void Refresh () {
		// Rect.min's setter keeps max fixed, so subtracting size from min doubles the rect. For
		// example, position (1,1) with scaled size (0.5,0.5) gives min (0.5,0.5) and max
		// (1.5,1.5), centred on the transform. The rect is recomputed only on enable.
		rect = new Rect() {
			min = (Vector2)transform.position,
			size = this.GetComponent<RectTransform>().rect.size / (200 * Globals.cam.GetComponent<tk2dCamera>().ZoomFactor)
		};
		rect.min -= rect.size;
	}

}
