/*
 * A hand-made button: each frame it tests the mouse position against a world-space rect built from
 * its RectTransform, and a left click inside that rect plays a sound and fires onClick. Hovering
 * sets the child Image alpha to 0.25, and leaving sets it to 0.125. Both keep
 * MenuScript.mouseOverButton and the pointer sprite in step. The Image and Text colors depend on
 * the active flag and on whether MenuScript.currentButton matches this object's ButtonNavigation
 * index. No input is handled while MenuScript.interaction is false.
 */
using System.Collections;
using UnityEngine;

public class MenuEvents : MonoBehaviour, IMenuEvents
{
    public UnityEngine.Events.UnityEvent onClick;

    protected Rect rect;
    /// <summary>
    /// Replaced in Awake by the first Image found on this object or its children; Unselect restores
    /// its RGB on active buttons.
    /// </summary>
    protected Color backColor = Color.white;
    protected Color color;
    /// <summary>
    /// Set only by OnPointerEnter and cleared by OnPointerExit, so the hover is not restarted every
    /// frame and OnDisable can undo a hover this button began.
    /// </summary>
    protected bool mouseIn;
    protected bool active;

    public bool IsActive() {
        return this.active;
    }

    public Rect GetRect() {
        return this.rect;
    }

    public UnityEngine.Events.UnityEvent GetOnClick() {
        return this.onClick;
    }

    void Awake()
    {
        this.backColor = GetComponentInChildren<UnityEngine.UI.Image>().color;
    }
	
    void OnEnable()
    {
        // The rect is rebuilt on every enable, so bounds follow any change of position or camera
        // zoom made while the button was hidden.
        this.Refresh();
        this.mouseIn = false;
        this.active = true;
    }

    void OnDisable()
    {
        // Only a hover this button started is undone, so disabling an unhovered button leaves the
        // shared mouseOverButton flag and pointer alone.
        if (this.mouseIn) {
            this.OnPointerExit();
        }
    }

    public void Select() {
        // The current alpha (the hover level) is kept and only RGB changes, to one of two fixed
        // colors, the dimmer one when inactive.
        this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
        if (this.active) {
            this.color.r = 0f;
            this.color.g = 0.57254905f;
            this.color.b = 1f;
        } else {
            this.color.r = 0f;
            this.color.g = 0.28627452f;
            this.color.b = 0.5f;
        }
        GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
    }

    public void Unselect() {
        this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
        // Active buttons go back to the RGB captured in Awake; inactive ones go black, with alpha
        // untouched.
        if (this.active) {
            this.color.r = this.backColor.r;
            this.color.g = this.backColor.g;
            this.color.b = this.backColor.b;
        } else {
            this.color.r = this.color.g = this.color.b = 0f;
        }
        GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
    }

    public void Enable()
    {
        this.active = true;
        this.RefreshBackColor();
        this.RefreshTextColor();
    }

    public void Disable()
    {
        this.active = false;
        this.RefreshBackColor();
        this.RefreshTextColor();
        // Called unconditionally, so a button disabled under the pointer drops its hover alpha and
        // resets the shared flag and pointer.
        this.OnPointerExit();
    }

    void Update () {
        Debug.DrawLine(this.rect.min, this.rect.max);
        if (MenuScript.interaction && this.active) {
            // The click test comes first in the chain, so a click inside the rect fires onClick
            // that frame instead of changing hover.
            if (InputManager.MouseLeftClick() && this.rect.Contains(Globals.GetMousePosition())) {
                SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick");
                this.onClick.Invoke();
            } else if (!this.mouseIn && this.rect.Contains(Globals.GetMousePosition())) { //Se deja de comprobar al producirse el evento porque el evento puede deshabilitar el botón, generando un loop innecesario.
                StartCoroutine(this.OnPointerEnter());
            } else if (this.mouseIn && !this.rect.Contains(Globals.GetMousePosition())) {
                this.OnPointerExit();
            }
        } else if (this.mouseIn) { //Por si acaso...
            this.OnPointerExit();
        }
    }

    /// <summary>
    /// Runs as a coroutine: the alpha changes at once, the pointer sprite only at the end of the
    /// frame.
    /// </summary>
    protected IEnumerator OnPointerEnter() {
        MenuScript.mouseOverButton = true;
        this.mouseIn = true;

        this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
        this.color.a = 0.25f;
        GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
        yield return new WaitForEndOfFrame();
        Globals.punteroScript.SetPunteroExt("Puntero-detecta");
    }

    protected void OnPointerExit() {
        MenuScript.mouseOverButton = false;
        this.mouseIn = false;

        this.color = GetComponentInChildren<UnityEngine.UI.Image>().color;
        this.color.a = 0.125f;
        GetComponentInChildren<UnityEngine.UI.Image>().color = this.color;
        Globals.punteroScript.SetPuntero("Puntero");
    }

    /// <summary>
    /// The RectTransform size is turned into world units by dividing by 200 times the camera zoom
    /// factor.
    /// </summary>
    protected void Refresh() {
        this.rect = new Rect() {
            min = this.transform.position,
            size = GetComponent<RectTransform>().rect.size / (200f * Globals.cam.GetComponent<tk2dCamera>().ZoomFactor)
        };
        // Unity's Rect.min setter keeps max fixed, so this widens the rect. Example: position
        // (5,3), size 400x100, zoom 1 gives size (2,0.5) and max (7,3.5); min becomes (3,2.5), so
        // the rect spans the position plus or minus the scaled size.
        this.rect.min -= this.rect.size;
    }

    protected void RefreshBackColor() {
        if (MenuScript.currentButton == GetComponent<ButtonNavigation>().index) {
            this.Select();
        } else {
            this.Unselect();
        }
    }

    protected void RefreshTextColor() {
        // Reads the Text on this same object, not a child; active text goes white and inactive
        // text half grey, keeping its alpha.
        color = GetComponent<UnityEngine.UI.Text>().color;
        if (this.active) {
            color.r = color.g = color.b = 1;
        } else {
            color.r = color.g = color.b = 0.5f;
        }
        GetComponent<UnityEngine.UI.Text>().color = color;
    }
}
