/*
 * Drives one row of a scrollable list as a menu control. Navigation code calls Select and Unselect
 * to tint the row's background, while Update handles hover and clicks directly from the mouse
 * position. A row reacts only while the pointer is inside both its own area and the scroll
 * viewport, so rows scrolled out of view ignore the mouse.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListOptionEvents : MonoBehaviour, IMenuEvents {
  private Rect rect, viewportRect;
  private Color color, backColor;
  private bool mouseIn, active, autoscroll;

  public RectTransform scrollView;
  /// <summary>
  /// Row height in content units; GamesManager also uses it to size the list content.
  /// </summary>
  public int itemSize;
  public UnityEvent onClick;

  public bool IsActive()
  {
    return active;
  }

  public Rect GetRect()
  {
    return rect;
  }

  public UnityEvent GetOnClick()
  {
    return onClick;
  }

  void Awake()
  {
    // Background colour captured once so Unselect can restore its RGB.
    backColor = GetComponentInChildren<Image>().color;
  }

  void OnEnable()
  {
    mouseIn = false;
    active = true;
    autoscroll = false;
  }

  void OnDisable() {
    // Leaving the hover state on disable resets the shared mouseOverButton flag and the pointer
    // sprite.
    if (mouseIn)
      OnPointerExit();
  }

  public void Select()
  {
    ScrollToMe();
    
    color = GetComponentInChildren<Image>().color;
    color.r = 0;
    color.g = .57254905f;
    color.b = 1;
    GetComponentInChildren<Image>().color = color;
  }

  public void Unselect()
  {
    // Only RGB is restored; the alpha belongs to the hover state.
    color = GetComponentInChildren<Image>().color;
    color.r = backColor.r;
    color.g = backColor.g;
    color.b = backColor.b;
    GetComponentInChildren<Image>().color = color;
  }

  public void ScrollToMe()
  {
    RectTransform content = transform.parent.GetComponent<RectTransform>();

    // Scrolls only when the content is taller than the viewport. The offset is this row's index
    // minus the first active row's index, times itemSize, plus 5, clamped so the list never
    // scrolls past either end. itemSize 10, index 7 and first index 2 give 55, under the cap of 60
    // for content 100 and viewport 40.
    if (content.sizeDelta.y > scrollView.sizeDelta.y)
    {
      ButtonNavigation[] b = scrollView.GetComponentsInChildren<ButtonNavigation>();
      Vector2 pos = transform.parent.GetComponent<RectTransform>().anchoredPosition;
      pos.y = (GetComponent<ButtonNavigation>().index - b[0].index) * itemSize + 5;
      pos.y = Mathf.Clamp(pos.y, 0, content.sizeDelta.y - scrollView.sizeDelta.y);
      transform.parent.GetComponent<RectTransform>().anchoredPosition = pos;
    }
  }

  public void Enable()
  {
    active = true;
  }

  public void Disable()
  {
    active = false;
  }

  private void Update()
  {
    Refresh();

    Debug.DrawLine(rect.min, rect.max);
    Debug.DrawLine(viewportRect.min, viewportRect.max, Color.red);

    // A click schedules the scroll for the following frame.
    if (autoscroll)
    {
      autoscroll = false;
      ScrollToMe();
    }

    if (MenuScript.interaction && active)
    {
      if (InputManager.MouseLeftClick() && rect.Contains(Globals.GetMousePosition()) && viewportRect.Contains(Globals.GetMousePosition()))
      {
        SoundManager.PlayOneShot("event:/FX/Interfaz/Menu/MenuClick", true);
        onClick.Invoke();
        autoscroll = true;
      }
      else if (!mouseIn && rect.Contains(Globals.GetMousePosition()) && viewportRect.Contains(Globals.GetMousePosition()))
      {
        StartCoroutine(OnPointerEnter());
      }
      else if (mouseIn && (!rect.Contains(Globals.GetMousePosition()) || !viewportRect.Contains(Globals.GetMousePosition())))
      {
        OnPointerExit();
      }
    }
    else if (mouseIn)
    {
      OnPointerExit();
    }
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Detection zoom zone

  private IEnumerator OnPointerEnter()
  {
    MenuScript.mouseOverButton = true;
    mouseIn = true;

    color = GetComponentInChildren<Image>().color;
    // A hovered row gets a stronger background alpha, .25, against .125 otherwise.
    color.a = .25f;
    GetComponentInChildren<Image>().color = color;

    yield return new WaitForEndOfFrame();
    Globals.punteroScript.SetPunteroExt("Puntero-detecta");
  }

  private void OnPointerExit()
  {
    MenuScript.mouseOverButton = false;
    mouseIn = false;
    
    color = GetComponentInChildren<Image>().color;
    color.a = .125f;
    GetComponentInChildren<Image>().color = color;

    Globals.punteroScript.SetPuntero("Puntero");
  }

  private void Refresh()
  {
    // Recomputed every frame so both areas follow scrolling and zoom. Each area is centred on its
    // transform and reaches its size divided by 200 times the zoom in every direction, because
    // moving min after setting size keeps max fixed.
    viewportRect = new Rect
    {
      min = scrollView.transform.position,
      size = scrollView.rect.size / (200 * Globals.cam.GetComponent<tk2dCamera>().ZoomFactor)
    };
    viewportRect.min -= viewportRect.size;

    rect = new Rect
    {
      min = transform.position,
      size = GetComponent<RectTransform>().rect.size / (200 * Globals.cam.GetComponent<tk2dCamera>().ZoomFactor)
    };
    rect.min -= rect.size;
  }
}
