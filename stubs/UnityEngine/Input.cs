// Stand-in for Unity's Input: the host feeds keys, mouse buttons, the pointer, touches and typed
// text (StandIn.Host), and they take effect for the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public float deltaTime;
		public int tapCount;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), fedDown = new HashSet<KeyCode>(), fedUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static string fedText = "";
		internal static readonly List<Touch> fedTouches = new List<Touch>();
		internal static Vector3 pointer;
		static Touch[] touchArray = new Touch[0];
		static string typed = "";

		internal static void BeginFrame()
		{
			down = new HashSet<KeyCode>(fedDown); up = new HashSet<KeyCode>(fedUp);
			fedDown.Clear(); fedUp.Clear();
			typed = fedText; fedText = "";
			touchArray = fedTouches.ToArray(); fedTouches.Clear();
		}
		internal static void Reset()
		{
			held.Clear(); fedDown.Clear(); fedUp.Clear(); down.Clear(); up.Clear(); fedTouches.Clear();
			fedText = typed = ""; touchArray = new Touch[0]; pointer = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyOf(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyOf(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyOf(name)); }
		static KeyCode KeyOf(string name)
		{
			KeyCode k;
			// Names are matched against this enum's member names, ignoring spaces and case. An
			// unknown name gives KeyCode.None, so the query returns false, unlike Unity, which
			// throws an ArgumentException. Unity's own key names such as "up" also fall to None
			// here.
			return System.Enum.TryParse(name.Replace(" ", ""), true, out k) ? k : KeyCode.None;
		}
		internal static IEnumerable<KeyCode> pressedThisFrame { get { return down.Where(k => k < KeyCode.Mouse0).ToArray(); } }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static string inputString { get { return typed; } }

		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return pointer; } }

		public static int touchCount { get { return touchArray.Length; } }
		public static Touch GetTouch(int index) { return touchArray[index]; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
