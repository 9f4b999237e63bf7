// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUILayoutUtility, GUIStyle, GUISkin,
// RectOffset, Event, GUIUtility, TextEditor; see README). Nothing is drawn. GUILayout places each control after
// the previous one in its group, with a size estimated from its text and style, so GetLastRect answers.
// FlexibleSpace takes the room its group has left, as measured in the pass before (Engine runs a Layout pass
// first, as Unity does); a group holding flexible space stretches along its parent, and a group across its
// parent spans the parent's width or height. The input is Event.current, set by the host: a MouseUp over a
// button or toggle clicks it, a MouseDown or MouseDrag over a slider moves it, and a KeyDown types into the
// focused text field (named or not: each has its own control id), which uses the key events it edits with.
// A layout scroll view without a Height keeps to the room its group has left (in a horizontal group, the room that
// group has), measured in the pass before; its content is moved by the scroll position, which the mouse wheel over
// the innermost view that can scroll changes, and what lies past the view is out of view and out of reach of clicks.
// A button with empty text stretches across its vertical group, as Unity's styles stretch by default.
// The controls of the last event pass are listed for the host's screen text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		private static Event _current;
		/// Never null: a Repaint event stands in until the host sets one.
		public static Event current { get { return _current ?? (_current = new Event()); } set { _current = value; } }

		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public int button;

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public void Use() { type = EventType.Used; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool richText, wordWrap;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			richText = other.richText; wordWrap = other.wordWrap;
		}

		private static GUIStyle _none;
		public static GUIStyle none { get { return _none ?? (_none = new GUIStyle()); } }

		/// Estimated size: about half the font size per character of the longest line, 1.25 per line, plus padding.
		internal Vector2 Size(string text)
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, richText ? System.Text.RegularExpressions.Regex.Replace(l, "<[^>]*>", "").Length : l.Length);
			float fs = fontSize > 0 ? fontSize : 13;
			return new Vector2(longest * fs * 0.55f + padding.horizontal, lines.Length * fs * 1.25f + padding.vertical);
		}
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle { padding = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.UpperCenter };
		public GUIStyle button = new GUIStyle { padding = new RectOffset(6, 6, 3, 3), alignment = TextAnchor.MiddleCenter };
		public GUIStyle label = new GUIStyle { padding = new RectOffset(2, 2, 1, 2), wordWrap = true };
		public GUIStyle textField = new GUIStyle { padding = new RectOffset(3, 3, 3, 3) };
		public GUIStyle textArea = new GUIStyle { padding = new RectOffset(3, 3, 3, 3), wordWrap = true };
		public GUIStyle toggle = new GUIStyle { padding = new RectOffset(15, 0, 3, 0) };
		public GUIStyle horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle();
	}

	public class TextEditor
	{
		public string text = "";
		public int cursorIndex, selectIndex;
		public void MoveTextEnd() { cursorIndex = selectIndex = text.Length; }
	}

	public static class GUIUtility
	{
		private static readonly Dictionary<KeyValuePair<Type, int>, object> states = new Dictionary<KeyValuePair<Type, int>, object>();
		/// Id of the control taking the keys (0: none); GUI.FocusControl sets it.
		public static int keyboardControl { get; set; }

		/// One object of the type per control id, made on first request.
		public static object GetStateObject(Type t, int controlID)
		{
			KeyValuePair<Type, int> key = new KeyValuePair<Type, int>(t, controlID);
			object o;
			if (!states.TryGetValue(key, out o)) states[key] = o = Activator.CreateInstance(t);
			return o;
		}
	}

	public sealed class GUILayoutOption
	{
		internal enum Kind { Width, Height, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }
		internal readonly Kind kind;
		internal readonly float value;
		internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
	}

	public static class GUI
	{
		private static GUISkin _skin;
		private static string nextName, focusedName;
		internal static string lastName;

		public static GUISkin skin { get { return _skin ?? (_skin = new GUISkin()); } set { _skin = value; } }
		public static Color backgroundColor = Color.white;
		public static bool enabled = true;
		public static bool changed;

		/// The rect is in the innermost area's or scroll view's space, as Unity's clip spaces have it.
		public static bool Button(Rect position, string text)
		{
			Vector2 o = GUILayoutUtility.Origin();
			position = new Rect(position.x + o.x, position.y + o.y, position.width, position.height);
			GUILayoutUtility.List("button", text, position);
			return Clicked(position);
		}

		public static void SetNextControlName(string name) { nextName = name; }
		internal static string TakeName() { string n = nextName; nextName = null; return n; }

		public static void FocusControl(string name)
		{
			focusedName = name;
			GUIUtility.keyboardControl = string.IsNullOrEmpty(name) ? 0 : ControlId(name);
		}

		public static string GetNameOfFocusedControl()
		{
			return focusedName != null && GUIUtility.keyboardControl != 0 && GUIUtility.keyboardControl == ControlId(focusedName) ? focusedName : "";
		}

		internal static int ControlId(string name) { return (name.GetHashCode() & 0x7fffffff) | 1; }

		/// A text control's id: by its name, else (as Unity's unnamed controls) by its order among the pass's text
		/// controls (even, unlike the named ones).
		private static int textControls;
		internal static void BeginPass() { textControls = 0; }
		private static int TextControlId(string name) { return name != null ? ControlId(name) : 2 * ++textControls; }

		/// Unity's buttons fire on the mouse release over them; the press over them is used too.
		internal static bool Clicked(Rect r)
		{
			Event e = Event.current;
			if (!enabled || e.button != 0 || !r.Contains(e.mousePosition) || !GUILayoutUtility.InView(e.mousePosition)) return false;
			if (e.type == EventType.MouseDown) e.Use();
			if (e.type != EventType.MouseUp) return false;
			e.Use();
			changed = true;
			return true;
		}

		/// A text field takes the keys while it is the focused control (a press on it focuses it). The keys it edits
		/// with (characters, Backspace, Delete, arrows, Home, End) are used; Return, Tab and the rest pass on.
		internal static string Edit(string text, Rect r, string name, bool multiline)
		{
			Event e = Event.current;
			text = text ?? "";
			int id = TextControlId(name);
			if (!enabled) return text;
			if (e.type == EventType.MouseDown && e.button == 0 && r.Contains(e.mousePosition) && GUILayoutUtility.InView(e.mousePosition))
			{
				FocusControl(name);
				GUIUtility.keyboardControl = id;
				e.Use();
			}
			if (GUIUtility.keyboardControl != id) return text;
			TextEditor ed = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), id);
			// Text set from outside (or a new editor) puts the caret at its end.
			if (ed.text != text) { ed.text = text; ed.MoveTextEnd(); }
			int at = Mathf.Clamp(ed.cursorIndex, 0, text.Length);
			if (e.type == EventType.KeyDown)
			{
				KeyCode k = e.keyCode;
				bool used = true;
				if (k == KeyCode.Backspace || e.character == '\b') { if (at > 0) text = text.Remove(--at, 1); }
				else if (k == KeyCode.Delete) { if (at < text.Length) text = text.Remove(at, 1); }
				else if (k == KeyCode.LeftArrow) at = Math.Max(0, at - 1);
				else if (k == KeyCode.RightArrow) at = Math.Min(text.Length, at + 1);
				else if (k == KeyCode.UpArrow || k == KeyCode.Home) at = 0;
				else if (k == KeyCode.DownArrow || k == KeyCode.End) at = text.Length;
				else if (e.character >= ' ' || (multiline && e.character == '\n')) text = text.Insert(at++, e.character.ToString());
				else used = false;
				if (used) e.Use();
				if (text != ed.text) changed = true;
			}
			ed.text = text;
			ed.cursorIndex = ed.selectIndex = at;
			return text;
		}
	}

	public static class GUILayoutUtility
	{
		private class Group
		{
			public bool horizontal, area, clip;               // clip: a scroll view, a space of its own for GUI's rects
			public bool bounded;                                  // its room is its own: an area, a Height, a held view
			public float x0, y0, cx, cy, maxW, maxH;
			public RectOffset pad;
			public GUILayoutOption[] options;
			public int id;                                        // order begun in its pass: keys the measure
			public float room = float.NaN, across = float.NaN;   // content length along its axis and across (NaN: unknown)
			public float share;                                   // the length each flexible part takes this pass
			public float fixedLength;                             // content along its axis, flexible parts aside
			public int flexible;                                  // flexible spaces and stretching groups in it
			public float contribution;                            // what it added to its parent's fixedLength
			public Vector2 scroll, content;                       // a scroll view: its scroll position, content size
			public Rect view;                                     // a scroll view: what of it may show (laid out: shows)
		}

		private static readonly List<Group> stack = new List<Group>();
		private static int groups;
		private static Rect last;
		private static Dictionary<int, Group> measured = new Dictionary<int, Group>(), measuring = new Dictionary<int, Group>();

		/// The controls of the last event pass (kind, text, rect in GUI points), for the host's screen text.
		public static readonly List<KeyValuePair<string, Rect>> LastPassControls = new List<KeyValuePair<string, Rect>>();

		public static Rect GetLastRect() { return last; }

		/// Where the innermost area or scroll view begins, on the screen.
		internal static Vector2 Origin()
		{
			for (int i = stack.Count - 1; i >= 0; i--)
				if (stack[i].area || stack[i].clip) return new Vector2(stack[i].x0, stack[i].y0) - stack[i].scroll;
			return Vector2.zero;
		}

		/// Pixels a step of the mouse wheel scrolls.
		private const float WheelStep = 60f;

		/// A scroll view: held to the room its group has left (unless it has a Height), its scroll position moved by
		/// the wheel over it and kept within its content (as measured in the pass before); its content placed that far
		/// up and left.
		internal static Vector2 BeginClip(Vector2 scroll, GUIStyle style, GUILayoutOption[] options)
		{
			Begin(false, style, options);
			Group g = Top, before;
			g.clip = true;
			float room = float.IsNaN(Option(options, GUILayoutOption.Kind.Height)) ? Room(stack.Count - 2, g) : float.NaN;
			if (!float.IsNaN(room)) { g.room = Math.Max(0f, room - g.pad.vertical); g.bounded = true; }
			float width = Option(options, GUILayoutOption.Kind.Width);
			g.view = new Rect(g.x0, g.y0, float.IsNaN(width) ? float.PositiveInfinity : width, g.bounded ? g.room + g.pad.vertical : float.PositiveInfinity);
			if (measured.TryGetValue(g.id, out before))
			{
				Share(g, before);
				Event e = Event.current;
				if (e.type == EventType.ScrollWheel && Scrolls(before, e.mousePosition) && !measured.Values.Any(m => m.id > g.id && Scrolls(m, e.mousePosition)))
				{
					scroll.y -= Input.mouseScrollDelta.y * WheelStep;
					e.Use();
				}
				scroll = new Vector2(Mathf.Clamp(scroll.x, 0f, Math.Max(0f, before.content.x - before.view.width)), Mathf.Clamp(scroll.y, 0f, Math.Max(0f, before.content.y - before.view.height)));
			}
			else scroll = Vector2.zero;
			g.scroll = scroll;
			g.cx -= scroll.x;
			g.cy -= scroll.y;
			return scroll;
		}

		private static bool Scrolls(Group m, Vector2 point) { return m.clip && m.view.Contains(point) && m.content.y > m.view.height; }

		/// Engine starts each OnGUI sweep here with its event (a Layout pass, then the frame's event): the layout
		/// starts again from a root group the size of the screen, with the groups measured in the pass before.
		internal static void BeginPass(Event e)
		{
			Event.current = e;
			stack.Clear();
			Dictionary<int, Group> t = measured; measured = measuring; measuring = t;
			measuring.Clear();
			groups = 0;
			GUI.BeginPass();
			if (e.type != EventType.Layout) LastPassControls.Clear();
		}

		/// The group controls go into (a root group when none is open).
		private static Group Top
		{
			get
			{
				if (stack.Count == 0) stack.Add(new Group { pad = new RectOffset(), room = Screen.height, across = Screen.width, bounded = true });
				return stack[stack.Count - 1];
			}
		}

		private static float Option(GUILayoutOption[] options, GUILayoutOption.Kind kind)
		{
			float v = float.NaN;
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0]) if (o.kind == kind) v = o.value;
			return v;
		}

		/// Puts a control of the given size (options override it) after the previous one and returns its rect; a
		/// control of a kind is listed for the host.
		internal static Rect Place(Vector2 size, GUILayoutOption[] options, string kind = null, string text = null)
		{
			float w = size.x, h = size.y;
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
			{
				switch (o.kind)
				{
					case GUILayoutOption.Kind.Width: w = o.value; break;
					case GUILayoutOption.Kind.Height: h = o.value; break;
					case GUILayoutOption.Kind.MinHeight: h = Math.Max(h, o.value); break;
					case GUILayoutOption.Kind.MaxHeight: h = Math.Min(h, o.value); break;
				}
			}
			Group g = Top;
			Rect r = new Rect(g.cx, g.cy, w, h);
			if (g.horizontal) { g.cx += w; g.fixedLength += w; g.maxH = Math.Max(g.maxH, h); }
			else { g.cy += h; g.fixedLength += h; g.maxW = Math.Max(g.maxW, w); }
			GUI.lastName = GUI.TakeName();
			if (kind != null) List(kind, text, r);
			return last = r;
		}

		/// The width a vertical group has across (0: unknown, or a horizontal group).
		internal static float Across() { return !Top.horizontal && !float.IsNaN(Top.across) ? Top.across : 0f; }

		/// A control shown (listed with what of it the scroll views being laid out show), unless they hide it all.
		internal static void List(string kind, string text, Rect r)
		{
			if (Event.current.type == EventType.Layout) return;
			foreach (Group g in stack)
				if (g.clip)
				{
					float x = Math.Max(r.xMin, g.view.xMin), y = Math.Max(r.yMin, g.view.yMin);
					r = new Rect(x, y, Math.Min(r.xMax, g.view.xMax) - x, Math.Min(r.yMax, g.view.yMax) - y);
				}
			if (r.width >= 0f && r.height >= 0f) LastPassControls.Add(new KeyValuePair<string, Rect>(kind + " \"" + text + "\"", r));
		}

		internal static void Space(float pixels)
		{
			Group g = Top;
			if (g.horizontal) g.cx += pixels; else g.cy += pixels;
			g.fixedLength += pixels;
		}

		/// Room for the group's flexible parts: what the pass before left of its room, shared among them.
		internal static void FlexibleSpace()
		{
			Group g = Top;
			g.flexible++;
			if (g.horizontal) g.cx += g.share; else g.cy += g.share;
		}

		/// A group's room: its Width/Height, else across its parent the parent's width or height, else (holding
		/// flexible parts) its length the pass before and its share of its parent's room left.
		internal static void Begin(bool horizontal, GUIStyle style, GUILayoutOption[] options)
		{
			Group p = Top;
			RectOffset pad = style != null ? style.padding : new RectOffset();
			Group g = new Group { horizontal = horizontal, x0 = p.cx, y0 = p.cy, cx = p.cx + pad.left, cy = p.cy + pad.top, pad = pad, options = options, id = ++groups };
			float along = Option(options, horizontal ? GUILayoutOption.Kind.Width : GUILayoutOption.Kind.Height);
			float over = Option(options, horizontal ? GUILayoutOption.Kind.Height : GUILayoutOption.Kind.Width);
			Group before;
			measured.TryGetValue(g.id, out before);
			if (!float.IsNaN(along)) { g.room = along; g.bounded = !horizontal; }
			else if (horizontal != p.horizontal) g.room = p.across;
			else if (before != null && before.flexible > 0) g.room = before.fixedLength + (horizontal ? pad.horizontal : pad.vertical) + p.share;
			g.room -= horizontal ? pad.horizontal : pad.vertical;
			g.across = (!float.IsNaN(over) ? over : horizontal == p.horizontal ? p.across : float.NaN) - (horizontal ? pad.vertical : pad.horizontal);
			Share(g, before);
			stack.Add(g);
		}

		private static void Share(Group g, Group before)
		{
			if (before != null && before.flexible > 0 && !float.IsNaN(g.room)) g.share = Math.Max(0f, (g.room - before.fixedLength) / before.flexible);
		}

		internal static void BeginArea(Rect r, GUIStyle style)
		{
			_ = Top;
			RectOffset pad = style != null ? style.padding : new RectOffset();
			Group g = new Group { area = true, x0 = r.x, y0 = r.y, cx = r.x + pad.left, cy = r.y + pad.top, pad = pad, id = ++groups, room = r.height - pad.vertical, across = r.width - pad.horizontal, bounded = true };
			Group before;
			measured.TryGetValue(g.id, out before);
			Share(g, before);
			stack.Add(g);
			last = r;
		}

		/// The height the group at that depth of the stack has left for a child: the room of the nearest group with a
		/// room of its own, less what else its vertical groups on the way held in the pass before (flexible parts
		/// aside); a horizontal group gives each child its whole height. NaN: unknown.
		private static float Room(int i, Group child)
		{
			if (i < 0) return float.NaN;
			Group p = stack[i], before, childBefore;
			float room = p.bounded ? p.room : Room(i - 1, p) - p.pad.vertical;
			if (p.horizontal) return room;
			return measured.TryGetValue(p.id, out before) && measured.TryGetValue(child.id, out childBefore) ? room - (before.fixedLength - childBefore.contribution) : room;
		}

		/// Whether a point shows through the scroll views being laid out.
		internal static bool InView(Vector2 point)
		{
			foreach (Group g in stack) if (g.clip && !g.view.Contains(point)) return false;
			return true;
		}

		/// Closes the innermost group (area or not, as asked) and places it in its parent; a group holding flexible
		/// parts along its parent's axis (without a length of its own) is a flexible part of the parent.
		internal static void End(bool area)
		{
			Group g = Top;
			if (stack.Count < 2 || g.area != area) throw new ArgumentException("EndLayoutGroup: BeginLayoutGroup must be called first.");
			stack.RemoveAt(stack.Count - 1);
			measuring[g.id] = g;
			if (area) return;
			float w = (g.horizontal ? g.cx - g.x0 - g.pad.left : g.maxW) + g.pad.horizontal;
			float h = (g.horizontal ? g.maxH : g.cy + g.scroll.y - g.y0 - g.pad.top) + g.pad.vertical;
			g.content = new Vector2(w, h);
			if (g.clip && g.bounded) h = Math.Min(h, g.room + g.pad.vertical);
			Group p = Top;
			float fixedBefore = p.fixedLength;
			Rect r = Place(new Vector2(w, h), g.options);
			if (g.clip) g.view = r;
			if (g.flexible > 0 && g.horizontal == p.horizontal && float.IsNaN(Option(g.options, g.horizontal ? GUILayoutOption.Kind.Width : GUILayoutOption.Kind.Height)))
			{
				p.flexible++;
				p.fixedLength -= g.flexible * g.share;
			}
			g.contribution = p.fixedLength - fixedBefore;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1 : 0); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1 : 0); }

		public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.label, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.Place(style.Size(text), options, string.IsNullOrEmpty(text) ? null : "label", text); }

		public static void Box(string text, params GUILayoutOption[] options) { Box(text, GUI.skin.box, options); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.Place(style.Size(text), options, string.IsNullOrEmpty(text) ? null : "box", text); }

		public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUI.skin.button, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Vector2 size = style.Size(text);
			if (string.IsNullOrEmpty(text)) size.x = Math.Max(size.x, GUILayoutUtility.Across());
			return GUI.Clicked(GUILayoutUtility.Place(size, options, "button", text));
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, text, GUI.skin.toggle, options); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Clicked(GUILayoutUtility.Place(style.Size(text), options, value ? "toggle on" : "toggle off", text)) ? !value : value;
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, GUI.skin.textField, options); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Rect r = GUILayoutUtility.Place(style.Size(text), options);
			text = GUI.Edit(text, r, GUI.lastName, false);
			GUILayoutUtility.List("field", text, r);
			return text;
		}

		public static string TextArea(string text, params GUILayoutOption[] options) { return TextArea(text, GUI.skin.textArea, options); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Rect r = GUILayoutUtility.Place(style.Size(text), options);
			text = GUI.Edit(text, r, GUI.lastName, true);
			GUILayoutUtility.List("area", text, r);
			return text;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return HorizontalSlider(value, leftValue, rightValue, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, options);
		}

		/// A press or drag over the slider sets the value under the pointer.
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{
			Rect r = GUILayoutUtility.Place(new Vector2(100, 12), options, "slider", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Event e = Event.current;
			if (GUI.enabled && e.button == 0 && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag) && r.Contains(e.mousePosition) && r.width > 0)
			{
				value = leftValue + Mathf.Clamp01((e.mousePosition.x - r.x) / r.width) * (rightValue - leftValue);
				e.Use();
				GUI.changed = true;
			}
			return value;
		}

		public static void Space(float pixels) { GUILayoutUtility.Space(pixels); }
		public static void FlexibleSpace() { GUILayoutUtility.FlexibleSpace(); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.Begin(true, null, options); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.Begin(true, style, options); }
		public static void EndHorizontal() { GUILayoutUtility.End(false); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.Begin(false, null, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.Begin(false, style, options); }
		public static void EndVertical() { GUILayoutUtility.End(false); }

		public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect, null); }
		public static void BeginArea(Rect screenRect, GUIStyle style) { GUILayoutUtility.BeginArea(screenRect, style); }
		public static void EndArea() { GUILayoutUtility.End(true); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return GUILayoutUtility.BeginClip(scrollPosition, null, options);
		}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			return BeginScrollView(scrollPosition, options);
		}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
		{
			return GUILayoutUtility.BeginClip(scrollPosition, background, options);
		}
		public static void EndScrollView() { GUILayoutUtility.End(false); }
	}
}
