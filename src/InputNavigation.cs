/*
 * Text entry for a new profile name, driven like the other ButtonNavigation controls by the shared
 * focus index MenuScript.currentButton. Each frame, Update blinks the caret and applies typed
 * characters and editing keys. Only while the field is focused does Update also move the caret or
 * hand focus to a neighbouring button. Every edit goes through KeyPress, Backspace, Delete or
 * Clear, which keep caretPos and the caret's drawn position in step and then call RefreshOkButton.
 * RefreshOkButton enables OK only for a non-empty name that no profile already uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputNavigation : ButtonNavigation
{
  public ButtonNavigation okButton;
  public Text text;
  public Text placeholder;
  public Image caret;
  public GameObject error;

  private ProfilePanel profilePanel;
  private Color transparent;
  /// <summary>
  /// Caret blink timer, in seconds.
  /// </summary>
  private float t;
  /// <summary>
  /// Character index of the caret, from 0 up to the text length.
  /// </summary>
  private int caretPos;
  private Vector2 auxPos;

  ////////////////////////////////////////////////////////////////////////////////////////// Common operations

  void Awake()
  {
    profilePanel = GetComponentInParent<ProfilePanel>();
    menuEvents = GetComponent<IMenuEvents>();
    transparent = new Color(1,1,1,0);
    t = 0;
    caretPos = 0;
  }

  void OnEnable()
  {
    text.text = "";
    caretPos = 0;
    SetCaretPosition();
    placeholder.enabled = true;
  }

  void Update() {
    if (text.text.Length > 0) {
      placeholder.enabled = false;
    }
    else
    {
      placeholder.enabled = true;
    }

    if (MenuScript.interaction && menuEvents.IsActive())
    {
      caret.enabled = true;
      // One-second blink: white for the first half, transparent for the second, then t resets for
      // one frame.
      if (t <= .5f) {
        caret.color = Color.white;
        t += Time.deltaTime;
      } else if (t <= 1f) {
        caret.color = transparent;
        t += Time.deltaTime;
      } else {
        t = 0;
      }

      // Typing or any editing key focuses this field even if another button had focus; typed keys
      // are uppercased first.
      if (InputManager.InputKey() != null)
      {
        KeyPress(InputManager.InputKey().ToUpper());
        MenuScript.currentButton = index;
      }
      else if (InputManager.InputBackspace())
      {
        Backspace();
        MenuScript.currentButton = index;
      }
      else if (InputManager.InputDelete())
      {
        Delete();
        MenuScript.currentButton = index;
      }
      else if (InputManager.InputHome())
      {
        caretPos = 0;
        SetCaretPosition();
        MenuScript.currentButton = index;
      }
      else if (InputManager.InputEnd())
      {
        caretPos = text.text.Length;
        SetCaretPosition();
        MenuScript.currentButton = index;
      }
      else if (selected)
      {
        if (InputManager.InputSpace())
        {
          KeyPress(" ");
        }
        else if (InputManager.InputLeft() && caretPos > 0)
        {
          caretPos--;
          SetCaretPosition();
        }
        else if (InputManager.InputRight() && caretPos < text.text.Length)
        {
          caretPos++;
          SetCaretPosition();
        }
        else if (InputManager.InputLeft() || InputManager.MenuShiftTab())
        {
          MenuScript.currentButton = leftButton.index;
        }
        else if (InputManager.InputRight() || InputManager.MenuTab())
        {
          MenuScript.currentButton = rightButton.index;
        }
        else if (InputManager.InputUp())
        {
          MenuScript.currentButton = upButton.index;
        }
        else if (InputManager.InputDown())
        {
          MenuScript.currentButton = downButton.index;
        }
        else if (InputManager.InputEnter() || InputManager.Escape())
        {
          MenuScript.currentButton = okButton.index;
        }
      }

      if (InputManager.MouseLeftClick())
      {
        if (menuEvents.GetRect().Contains(Globals.GetMousePosition()))
        {
          MenuScript.currentButton = index;
        }
      }

      // Keeps the selected look in step with the shared focus index.
      if (index == MenuScript.currentButton)
      {
        if (!selected)
        {
          Select();
        }
      }
      else
      {
        if (selected)
        {
          Unselect();
        }
      }
    }
    else
    {
      caret.enabled = false;
      if (selected)
      {
        Unselect();
      }
    }
  }

  public void KeyPress(string key)
  {
    // Names are capped at 16 characters and further keys are ignored. Insertion is at the caret:
    // ABC with the caret at 1 and key X gives AXBC, caret 2.
    if (text.text.Length < 16) {
      text.text = text.text.Substring(0, caretPos) + key + text.text.Substring(caretPos, text.text.Length - caretPos);
      caretPos++;
      SetCaretPosition();
      RefreshOkButton();
    }
  }

  public void Backspace()
  {
    if (caretPos > 0) {
      // Removes the character before the caret.
      text.text = text.text.Substring(0, caretPos-1) + text.text.Substring(caretPos, text.text.Length - caretPos);
      caretPos--;
      SetCaretPosition();
      RefreshOkButton();
    }
  }

  public void Delete()
  {
    // Removes the character after the caret; the caret index is unchanged, so its position is not
    // redrawn.
    if (caretPos < text.text.Length) {
      text.text = text.text.Substring(0, caretPos) + text.text.Substring(caretPos+1, text.text.Length - caretPos - 1);
      RefreshOkButton();
    }
  }

  public void Clear()
  {
    text.text = "";
    caretPos = 0;
    SetCaretPosition();
    RefreshOkButton();
  }

  public void Cancel()
  {
    error.SetActive(false);
    Globals.menu.GetComponent<MenuScript>().ChangeMenu(7);
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Selection

  private void Select()
  {
    selected = true;
    menuEvents.Select();
  }

  private void Unselect()
  {
    selected = false;
    menuEvents.Unselect();
  }

  ////////////////////////////////////////////////////////////////////////////////////////// Caret functions

  private void SetCaretPosition()
  {
    auxPos = caret.rectTransform.anchoredPosition;
    // x allows 3 units per character after a 5-unit margin: caretPos 4 gives 17.
    auxPos.x = 5+caretPos*3;
    caret.rectTransform.anchoredPosition = auxPos;
  }

  private void RefreshOkButton()
  {
    // The trimmed name is compared exactly and case-sensitively with every profile key. A match
    // shows the error in the panel's language and disables OK. A blank name disables OK without an
    // error.
    if (text.text.Trim().Length > 0)
    {
      foreach (string p in Settings.serializableSettings.profiles.Keys)
      {
        if (text.text.Trim().Equals(p)) {
          error.SetActive(true);
          error.GetComponentInChildren<ProfileMenuText>().Refresh(profilePanel.langId);
          okButton.menuEvents.Disable();
          return;
        }
      }

      error.SetActive(false);
      okButton.menuEvents.Enable();
    }
    else
    {
      error.SetActive(false);
      okButton.menuEvents.Disable();
    }
  }
}
