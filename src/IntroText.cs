/*
 * Lets the player dismiss an intro screen: Enter, Escape, Page Down, or a click outside the text
 * area invokes the attached Button's onClick, while a click inside only plays the click sound.
 * Hovering the area swaps the pointer sprite.
 */
using UnityEngine;

public class IntroText : MonoBehaviour
{
  private Rect rect;
  private bool mouseIn, active;

  void OnEnable()
  {
    Refresh();
    mouseIn = false;
    active = true;
  }

  private void Update()
  {
    Debug.DrawLine(rect.min, rect.max);

    if (MenuScript.interaction && active)
    {
      if (InputManager.MouseLeftClick())
      {
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
        if (!rect.Contains(Globals.GetMousePosition()))
        {
          GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
      }
      else if (InputManager.MenuEnter() || InputManager.Escape() || InputManager.PageDown())
      {
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
        GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
      }

      if (!mouseIn && rect.Contains(Globals.GetMousePosition()))
      {
        OnPointerEnter();
      }
      else if (mouseIn && !rect.Contains(Globals.GetMousePosition()))
      {
        OnPointerExit();
      }
    }
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Detection zoom zone

  private void OnPointerEnter()
  {
    mouseIn = true;
    Globals.punteroScript.SetPunteroExt("Puntero-detecta");
  }

  private void OnPointerExit()
  {
    mouseIn = false;
    Globals.punteroScript.SetPuntero("Puntero");
  }

  private void Refresh()
  {
    // Computed only on enable, so the area does not follow later moves or zoom. After the size is
    // set, moving min back by size keeps max fixed, so the area spans position minus size to
    // position plus size: size (2,1) at the origin gives (-2,-1) to (2,1).
    rect = new Rect
    {
      min = transform.position,
      size = GetComponent<RectTransform>().rect.size / (200 * Globals.cam.GetComponent<tk2dCamera>().ZoomFactor)
    };
    rect.min -= rect.size;
  }
}
