// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent, Event).
// Nothing is drawn. Each frame OnGUI runs once per event, as in Unity: Layout, the typed text, a KeyDown
// for each key pressed, the host's click (MouseDown, MouseUp), then Repaint. A Button reports
// the host's click inside its rect (or on its label, for layout buttons, which have no rect here);
// the focused text or password field takes the typed text. The texts of a Repaint are kept for the
// host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public void Use() { type = EventType.Used; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public bool wordWrap, richText;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			fontSize = other.fontSize; wordWrap = other.wordWrap; richText = other.richText;
		}
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle(), window = new GUIStyle();
	}

	public class GUIContent
	{
		/// <summary>
		/// Unity's GUIContent.none is a single shared instance, while this stub hands out a new
		/// empty one on each read.
		/// </summary>
		public static GUIContent none { get { return new GUIContent(""); } }
		public string text;
		public Texture image;
		public GUIContent(string text) { this.text = text; }
	}

	public sealed class GUILayoutOption { }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin defaultSkin, currentSkin;
		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = defaultSkin ?? (defaultSkin = ScriptableObject.CreateInstance<GUISkin>())); }
			set { currentSkin = value; }
		}
		public static Color color = Color.white;

		// ---- what the host fed for this frame ----
		internal static Vector2? fedClick;
		internal static string fedLabelClick;
		internal static readonly List<string> shown = new List<string>();
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static object focusOwner;
		static int focusIndex = -1, controlIndex;
		static string nextControlName, pendingLabel;
		static readonly Dictionary<string, int> named = new Dictionary<string, int>();
		static MonoBehaviour owner;
		static bool labelClickTaken;

		internal static void Reset()
		{
			fedClick = null; fedLabelClick = null; shown.Clear(); focusOwner = null; focusIndex = -1;
			currentSkin = null; color = Color.white;
		}

		internal static void RunOnGUI(MonoBehaviour[] behaviours)
		{
			List<Event> events = new List<Event> { new Event { type = EventType.Layout } };
			// Unity sends one KeyDown event for each typed character. Here a single event carries
			// only the first character of Input.inputString, and on it the focused field appends
			// the whole string, so typing "ab" in one frame reaches OnGUI as one KeyDown with
			// character 'a'.
			if (Input.inputString.Length > 0) events.Add(new Event { type = EventType.KeyDown, character = Input.inputString[0] });
			foreach (KeyCode k in Input.pressedThisFrame) events.Add(new Event { type = EventType.KeyDown, keyCode = k });
			Vector2? click = fedClick; string labelClick = fedLabelClick;
			fedClick = null; fedLabelClick = null;
			if (click.HasValue || labelClick != null)
			{
				events.Add(new Event { type = EventType.MouseDown, mousePosition = click ?? new Vector2(-1, -1) });
				events.Add(new Event { type = EventType.MouseUp, mousePosition = click ?? new Vector2(-1, -1) });
			}
			events.Add(new Event { type = EventType.Repaint });
			shown.Clear();
			foreach (Event e in events)
			{
				labelClickTaken = false;
				pendingLabel = e.type == EventType.MouseUp ? labelClick : null;
				foreach (MonoBehaviour m in behaviours)
				{
					if (m.destroyed || !m.enabled || !m.go.activeInHierarchy) continue;
					Event.current = e;
					owner = m; controlIndex = 0; named.Clear(); offsets.Clear(); offsets.Push(Vector2.zero);
					Engine.Call(m, "OnGUI");
				}
			}
			Event.current = null;
		}

		static Rect Place(Rect r) { Vector2 o = offsets.Peek(); return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
		static void Show(string text) { if (Event.current != null && Event.current.type == EventType.Repaint && !string.IsNullOrEmpty(text)) shown.Add(text); }

		// A click: the MouseUp event inside the rect, or on this label when the host named it.
		internal static bool Clicked(Rect? r, string text)
		{
			Event e = Event.current;
			if (e == null || e.type != EventType.MouseUp) return false;
			if (pendingLabel != null) { if (pendingLabel != text || labelClickTaken) return false; labelClickTaken = true; return true; }
			return r.HasValue && Place(r.Value).Contains(e.mousePosition);
		}

		// Text controls are told apart by their order in OnGUI, as Unity's control ids are.
		internal static string Field(Rect? r, string text, int maxLength)
		{
			int id = controlIndex++;
			if (nextControlName != null) { named[nextControlName] = id; nextControlName = null; }
			Event e = Event.current;
			if (e == null) return text;
			if (e.type == EventType.MouseDown && r.HasValue)
			{
				if (Place(r.Value).Contains(e.mousePosition)) { focusOwner = owner; focusIndex = id; }
				else if (focusOwner == (object)owner && focusIndex == id) focusIndex = -1;
			}
			if (e.type == EventType.KeyDown && e.character != '\0' && focusOwner == (object)owner && focusIndex == id)
			{
				foreach (char c in Input.inputString)
					text = c == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : c == '\n' || c == '\r' ? text : text + c;
				if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			}
			return text ?? "";
		}

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name)
		{
			int id;
			if (named.TryGetValue(name, out id)) { focusOwner = owner; focusIndex = id; }
		}

		public static void Label(Rect position, string text) { Show(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Show(text); }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { Show(content.text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Show(content.text); }
		public static void Box(Rect position, string text) { Show(text); }
		public static void Box(Rect position, GUIContent content) { Show(content.text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static bool Button(Rect position, string text) { Show(text); return Clicked(position, text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, Texture image) { return Clicked(position, null); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(position, null); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content.text); }
		public static string TextField(Rect position, string text) { return Field(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return Field(position, text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Field(position, text, -1); }
		public static string PasswordField(Rect position, string password, char maskChar) { return Field(position, password, -1); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Field(position, password, maxLength); }

		public static void BeginGroup(Rect position) { Rect p = Place(position); offsets.Push(new Vector2(p.x, p.y)); }
		public static void EndGroup() { if (offsets.Count > 1) offsets.Pop(); }
		/// <summary>
		/// Unity queues window functions and runs them after the caller's OnGUI. Here func runs at
		/// once inside it, offset by clientRect, and the rect comes back unchanged.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Show(text);
			BeginGroup(clientRect);
			try { func(id); } finally { EndGroup(); }
			return clientRect;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { GUI.BeginGroup(screenRect); }
		public static void EndArea() { GUI.EndGroup(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Label(new Rect(), content); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(new Rect(), content); }
		public static bool Button(string text, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); return GUI.Clicked(null, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field(null, text, -1); }
	}
}
