// Stand-in for the Unity 4 engine (UnityEngine): immediate-mode GUI. Each pass records its controls (kind,
// text, screen rect after scroll views); a pending click makes the first enabled control under it answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public Vector2 mousePosition;
		public static Event current { get; internal set; }
		public void Use() { type = EventType.Used; }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public int fontSize;
		public TextAnchor alignment;
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle(),
			textArea = new GUIStyle(), toggle = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public static class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin();
		static GUISkin current = defaultSkin;
		internal static List<GUIControl> recorded = new List<GUIControl>();
		static Stack<KeyValuePair<Rect, Vector2>> clips = new Stack<KeyValuePair<Rect, Vector2>>();
		static string nextName, focused;
		public static bool enabled = true;
		public static Color color = Color.white;

		public static GUISkin skin { get { return current; } set { current = value ?? defaultSkin; } }

		internal static void BeginPass(Event e)
		{
			Event.current = e;
			recorded = new List<GUIControl>();
			clips.Clear();
			enabled = true;
			current = defaultSkin;
		}

		// Records a control; true when the pending click lands on it.
		static bool Control(string kind, Rect r, string text, Texture image)
		{
			Vector2 offset = Vector2.zero;
			if(clips.Count > 0)
			{
				KeyValuePair<Rect, Vector2> clip = clips.Peek();
				offset = clip.Value;
				Rect screen = new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
				if(!clip.Key.Contains(screen.center)) { nextName = null; return false; }
			}
			r = new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
			GUIControl c = new GUIControl { Kind = kind, Rect = r, Text = text ?? string.Empty, Image = image != null ? image.name : null, Enabled = enabled };
			recorded.Add(c);
			Event e = Event.current;
			// A control answers to the single MouseDown event, unlike Unity, where a button or
			// toggle reports the press only when the mouse is released over it.
			bool hit = enabled && e != null && e.type == EventType.MouseDown && r.Contains(e.mousePosition) && kind != "Label" && kind != "Texture" && kind != "Box";
			if(hit)
			{
				e.Use();
				focused = kind == "TextField" || kind == "TextArea" ? (nextName ?? "#" + recorded.Count) : null;
			}
			nextName = null;
			return hit;
		}

		static string Text(GUIContent c) { return c == null ? string.Empty : c.text; }

		/// <summary>
		/// The style argument is ignored here and in every other control, unlike Unity, which draws
		/// and sizes the control with it.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style = null) { Control("Label", r, text, null); }
		public static void Label(Rect r, Texture image, GUIStyle style = null) { Control("Label", r, null, image); }
		public static void Box(Rect r, string text, GUIStyle style = null) { Control("Box", r, text, null); }
		public static void DrawTexture(Rect r, Texture image) { Control("Texture", r, null, image); }
		public static bool Button(Rect r, string text, GUIStyle style = null) { return Control("Button", r, text, null); }
		public static bool Button(Rect r, Texture image, GUIStyle style = null) { return Control("Button", r, null, image); }
		public static bool Button(Rect r, GUIContent content, GUIStyle style = null) { return Control("Button", r, Text(content), content.image); }

		public static bool Toggle(Rect r, bool value, string text, GUIStyle style = null)
		{
			return Control("Toggle", r, (value ? "[x] " : "[ ] ") + text, null) ? !value : value;
		}

		public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount, GUIStyle style = null)
		{
			int rows = (texts.Length + xCount - 1) / xCount;
			float w = r.width / xCount, h = r.height / rows;
			int result = selected;
			for(int i = 0; i < texts.Length; i++)
			{
				Rect cell = new Rect(r.x + (i % xCount) * w, r.y + (i / xCount) * h, w, h);
				if(Control("SelectionGrid", cell, (i == selected ? "*" : string.Empty) + texts[i], null)) result = i;
			}
			return result;
		}

		public static float HorizontalSlider(Rect r, float value, float left, float right, GUIStyle slider = null, GUIStyle thumb = null)
		{
			Vector2 offset = clips.Count > 0 ? clips.Peek().Value : Vector2.zero;
			Event e = Event.current;
			Vector2 point = e != null ? e.mousePosition : Vector2.zero;
			if(Control("Slider", r, value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), null))
				return left + (right - left) * Mathf.Clamp01((point.x - (r.x + offset.x)) / r.width);
			return value;
		}

		public static string TextField(Rect r, string text, GUIStyle style = null) { return Edit("TextField", r, text); }
		public static string TextArea(Rect r, string text, GUIStyle style = null) { return Edit("TextArea", r, text); }

		// Typed text goes to the focused field, else to the first text field drawn; Backspace deletes.
		static string Edit(string kind, Rect r, string text)
		{
			string name = nextName ?? "#" + (recorded.Count + 1);
			bool clicked = Control(kind, r, text, null);
			// A TextArea takes no typing here, unlike Unity, where it edits like a text field.
			if(kind != "TextField") return text;
			bool target = focused == name || (focused == null && !recorded.Take(recorded.Count - 1).Any(c => c.Kind == "TextField"));
			Event e = Event.current;
			if(enabled && target && e != null && e.type == EventType.KeyDown)
			{
				if(e.keyCode == KeyCode.Backspace && text.Length > 0) text = text.Substring(0, text.Length - 1);
				else if(EngineHost.pendingText != null) { text += EngineHost.pendingText; EngineHost.pendingText = null; }
				recorded[recorded.Count - 1].Text = text;
			}
			return text;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view, GUIStyle horizontal = null, GUIStyle vertical = null)
		{
			Vector2 outer = clips.Count > 0 ? clips.Peek().Value : Vector2.zero;
			Rect screen = new Rect(position.x + outer.x, position.y + outer.y, position.width, position.height);
			clips.Push(new KeyValuePair<Rect, Vector2>(screen, new Vector2(screen.x - view.x - scroll.x, screen.y - view.y - scroll.y)));
			// The scroll position always comes back unchanged, unlike Unity, whose scroll bars and
			// mouse wheel move it.
			return scroll;
		}

		public static void EndScrollView() { if(clips.Count > 0) clips.Pop(); }
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name; }
	}
}
