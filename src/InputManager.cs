/*
 * Maps Unity's legacy Input queries to game actions through static methods. Methods built on
 * GetKeyDown are true only in the frame a key goes down. The movement methods Right, Left, Up,
 * Down, AnyAxis and Shift use GetKey and stay true while held. Several actions combine keyboard,
 * mouse and first-joystick buttons, and some reuse others; for example, PageDown includes
 * MenuEnter.
 */
using UnityEngine;

public class InputManager {

	/// <summary>
	/// InputKey tests these characters in this order, casting each character's code straight to a
	/// KeyCode; for digits and lowercase letters Unity's KeyCode values equal their ASCII codes.
	/// </summary>
	private static readonly string inputChars = "1234567890qwertyuiopasdfghjklñzxcvbnm";

	public static Vector3 GetMousePosition(){
		return Input.mousePosition;
	}
    
	public static bool MouseLeftClick() {
		// Button 0 of the first joystick also counts as a left click.
		return Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Joystick1Button0);
	}

	public static bool MouseRightClick() {
		return Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Joystick1Button1);
	}

	public static float GetMouseScrollDelta(){
		return Input.mouseScrollDelta.y;
	}

	public static bool Escape() {
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool PageUp() {
		// Page up also fires on the left and up menu keys.
		return Input.GetKeyDown(KeyCode.PageUp) || MenuLeft() || MenuUp();
	}

	public static bool PageDown() {
        // Page down also fires on Enter, Space, and the right and down menu keys.
        return MenuEnter() || Input.GetKeyDown(KeyCode.PageDown) || MenuRight() || MenuDown();
	}

    public static bool NextDialog()
    {
        return Input.GetKeyDown(KeyCode.Space) || MouseLeftClick();
    }

    public static bool NextDialogFast()
    {
        // Fast skip uses Enter or right click, while normal advance uses Space or left click.
        return InputEnter() || MouseRightClick();
    }

	public static bool Zoom() {
		return Input.GetKeyDown(KeyCode.Z);
	}

	public static bool Meditation() {
		return Input.GetKeyDown(KeyCode.M) || MouseRightClick();
	}

	public static bool MementoMoriReset(){
		// PageUp here is also accepted by PageUp(), so one press satisfies both.
		return Input.GetKeyDown(KeyCode.R) || Input.GetKeyDown(KeyCode.PageUp);
	}

	public static bool MementoMoriForward() {
		return Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.PageDown);
	}

	public static bool Map() {
		return Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1);
	}

	public static bool Texts() {
		return Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2);
	}

	public static bool Achievements() {
		return Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3);
	}

	public static bool AnyAxis() {
		return Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D);
	}

	public static bool Right() {
		// Opposite directions cancel: holding right and left together makes both Right and Left
		// false.
		return (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) && !(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A));
	}

	public static bool Left() {
		return (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) && !(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D));
	}

	public static bool Up() {
		return (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) && !(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S));
	}

	public static bool Down() {
		return (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) && !(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W));
	}

	public static bool Shift(){
		return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
	}


    public static bool AnyMenuAxis()
    {
        return MenuDown() || MenuUp() || MenuLeft() || MenuRight();
    }

	public static bool MenuRight() {
		return Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D);
	}

	public static bool MenuLeft() {
		return Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A);
	}

	public static bool MenuUp() {
		return Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W);
	}

	public static bool MenuDown() {
		return Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S);
	}

	public static bool MenuTab() {
		return Input.GetKeyDown(KeyCode.Tab);
	}

	public static bool MenuShiftTab(){
        // Shift must be held as Tab goes down; MenuTab alone is also true in that frame.
        return Shift() && MenuTab();
	}

	public static bool MenuEnter() {
		return InputEnter() || Input.GetKeyDown(KeyCode.Space);
	}

	public static bool InputEnter() {
		return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
	}

    public static bool InputRight()
    {
        return Input.GetKeyDown(KeyCode.RightArrow);
    }

    public static bool InputLeft()
    {
        return Input.GetKeyDown(KeyCode.LeftArrow);
    }

    public static bool InputUp()
    {
        return Input.GetKeyDown(KeyCode.UpArrow);
    }

    public static bool InputDown()
    {
        return Input.GetKeyDown(KeyCode.DownArrow);
    }

	public static string InputKey() {
		// The first listed key found down wins, so at most one character is returned per frame.
		foreach(char c in inputChars){
			if(Input.GetKeyDown((KeyCode)System.Convert.ToInt32(c))) return c.ToString();
		}
        // With shift, minus gives an underscore and period gives nothing. Without shift, minus and
        // period map to themselves. Null means no recognised key.
        if (Shift()) {
            if (Input.GetKeyDown(KeyCode.Minus)) return "_";
        }else{
            if (Input.GetKeyDown(KeyCode.Minus)) return "-";
            if (Input.GetKeyDown(KeyCode.Period)) return".";
        }

		return null;
	}

    public static bool InputSpace()
    {
        return Input.GetKeyDown(KeyCode.Space);
    }

	public static bool InputBackspace() {
		return Input.GetKeyDown(KeyCode.Backspace);
	}

	public static bool InputDelete() {
		return Input.GetKeyDown(KeyCode.Delete);
	}

    public static bool InputHome()
    {
        return Input.GetKeyDown(KeyCode.Home);
    }

    public static bool InputEnd()
    {
        return Input.GetKeyDown(KeyCode.End);
    }

	public static bool TestController() {
		// True in the frame either Control key goes down.
		return Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl);
	}

	public static bool GamepadLeftClick(){
		// Only the joystick button counts here, unlike MouseLeftClick.
		return Input.GetKeyDown(KeyCode.Joystick1Button0);
	}
}
