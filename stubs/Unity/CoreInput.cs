// Stand-in for Unity's UnityEngine.Input and KeyCode (see README): the host or a test sets keys, mouse position,
// buttons, and scroll (SetKey, SetMousePosition, SetMouseButton, SetScrollDelta);
// the game reads them back from the next frame on. Down/Up edges and scroll last that one frame.
// KeyCode keeps Unity's numeric values (letters and digits are their lowercase ASCII codes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
		private static Vector3 s_MousePosition;
		private static Vector2 s_Scroll;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector2 mouseScrollDelta { get { return s_Scroll; } }

		public static bool GetKey(KeyCode key) { return s_Held.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains((int)key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains((int)key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		/// <summary>
		/// Unity also has GetKeyUp(string name); this stub offers only the KeyCode form of
		/// GetKeyUp.
		/// </summary>
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// --- set by the host or tests ----------------------------------------------------------------------

		// Changes made by the host or a test take effect when the next frame starts (RunFrame), as device events
		// do in Unity; a press and release before the same frame give both GetKeyDown and GetKeyUp in it.
		public static void SetKey(KeyCode key, bool down) { lock (s_Pending) s_Pending.Add(new KeyValuePair<int, bool>((int)key, down)); }
		public static void SetKey(string name, bool down) { SetKey(KeyFromName(name), down); }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetMousePosition(Vector3 p) { s_MousePosition = p; }
		public static void SetScrollDelta(Vector2 d) { lock (s_Pending) s_PendingScroll = d; }

		private static readonly List<KeyValuePair<int, bool>> s_Pending = new List<KeyValuePair<int, bool>>();
		private static Vector2 s_PendingScroll;

		internal static void BeginFrame()
		{
			lock (s_Pending)
			{
				foreach (KeyValuePair<int, bool> e in s_Pending)
				{
					if (e.Value && s_Held.Add(e.Key)) s_Down.Add(e.Key);
					else if (!e.Value && s_Held.Remove(e.Key)) s_Up.Add(e.Key);
				}
				s_Pending.Clear();
				s_Scroll = s_PendingScroll;
				s_PendingScroll = new Vector2(0f, 0f);
			}
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Scroll = new Vector2(0f, 0f);
		}

		internal static void Reset()
		{
			EndFrame();
			lock (s_Pending) { s_Pending.Clear(); s_PendingScroll = new Vector2(0f, 0f); }
			s_Held.Clear();
			s_MousePosition = new Vector3(0f, 0f, 0f);
		}

		private static readonly Dictionary<string, KeyCode> s_Names = new Dictionary<string, KeyCode>
		{
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "enter", KeyCode.KeypadEnter }, { "equals", KeyCode.KeypadEquals }, { "[+]", KeyCode.KeypadPlus }, { "[-]", KeyCode.KeypadMinus },
			{ "[*]", KeyCode.KeypadMultiply }, { "[/]", KeyCode.KeypadDivide }, { "[.]", KeyCode.KeypadPeriod },
			{ "left alt", KeyCode.LeftAlt }, { "right alt", KeyCode.RightAlt }, { "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl },
			{ "left cmd", KeyCode.LeftCommand }, { "right cmd", KeyCode.RightCommand }, { "caps lock", KeyCode.CapsLock },
			{ "numlock", KeyCode.Numlock }, { "scroll lock", KeyCode.ScrollLock }, { "page up", KeyCode.PageUp }, { "page down", KeyCode.PageDown },
		};

		// Unity's key names: "a", "1", "[1]" (keypad), "space", "left shift", "f1", "joystick 1 button 0"...
		internal static KeyCode KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (s_Names.TryGetValue(n, out KeyCode k)) return k;
			if (n.Length == 1 && n[0] >= ' ' && n[0] < 127) return (KeyCode)n[0];
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			string[] parts = n.Split(' ');
			int b;
			if (parts.Length == 3 && parts[0] == "joystick" && parts[1] == "button" && int.TryParse(parts[2], out b) && b < 20) return KeyCode.JoystickButton0 + b;
			// Only joystick 1 is recognised by number here; Unity also accepts names for its other
			// numbered joysticks, such as "joystick 2 button 0", which this stub rejects with the
			// ArgumentException below.
			if (parts.Length == 4 && parts[0] == "joystick" && parts[1] == "1" && parts[2] == "button" && int.TryParse(parts[3], out b) && b < 20) return KeyCode.Joystick1Button0 + b;
			if (parts.Length == 2 && parts[0] == "mouse" && int.TryParse(parts[1], out b) && b < 7) return KeyCode.Mouse0 + b;
			if (Enum.TryParse(n.Replace(" ", ""), true, out k) && !char.IsDigit(n[0])) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
		KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
		RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
		LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19,
		/// <summary>
		/// Unity's KeyCode goes on past Joystick1Button19 with button codes for further numbered
		/// joysticks; this enum ends here, so those keys can't be named or pressed in this stub.
		/// </summary>
		Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
		Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
		Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
		Joystick1Button18, Joystick1Button19,
	}
}
