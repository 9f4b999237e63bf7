/*
 * Highlights entries on a controls test panel. While ControlsPanel.testMode is set, each frame
 * finds the first pressed mouse button, wheel movement or key in a fixed priority order and calls
 * Select on the matching ControlEvents. Because the checks form one else-if chain, at most one
 * entry is selected per frame, so a click made together with a key press lights only the click.
 * Number entries accept both the keypad and the top row.
 */
using UnityEngine;

public class KeyboardMouseController : MonoBehaviour
{
  public ControlEvents escape;
  public ControlEvents n1;
  public ControlEvents n2;
  public ControlEvents n3;
  public ControlEvents tab;
  public ControlEvents arrows;
  public ControlEvents r;
  public ControlEvents f;
  public ControlEvents z;
  public ControlEvents m;
  public ControlEvents space;
  public ControlEvents enter;
  public ControlEvents pgup;
  public ControlEvents pgdn;
  public ControlEvents shift;
  public ControlEvents lclick;
  public ControlEvents rclick;
  public ControlEvents mousewheel;

  private void Update()
  {
    if (!ControlsPanel.testMode) return;

    // Mouse input comes first, then Escape, the numbers, Tab, the menu axes and the remaining
    // keys.
    if (Input.GetMouseButtonDown(0))
    {
      lclick.Select();
    }
    else if (Input.GetMouseButtonDown(1))
    {
      rclick.Select();
    }
    else if (Input.mouseScrollDelta.y != 0)
    {
      mousewheel.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Escape))
    {
      escape.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1))
    {
      n1.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.Alpha2))
    {
      n2.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Keypad3) || Input.GetKeyDown(KeyCode.Alpha3))
    {
      n3.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Tab))
    {
      tab.Select();
    }
    else if (InputManager.AnyMenuAxis())
    {
      arrows.Select();
    }
    else if (Input.GetKeyDown(KeyCode.R))
    {
      r.Select();
    }
    else if (Input.GetKeyDown(KeyCode.F))
    {
      f.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Z))
    {
      z.Select();
    }
    else if (Input.GetKeyDown(KeyCode.M))
    {
      m.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
    {
      enter.Select();
    }
    else if (Input.GetKeyDown(KeyCode.Space))
    {
      space.Select();
    }
    else if (Input.GetKeyDown(KeyCode.PageUp))
    {
      pgup.Select();
    }
    else if (Input.GetKeyDown(KeyCode.PageDown))
    {
      pgdn.Select();
    }
    else if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
    {
      shift.Select();
    }
  }
}
