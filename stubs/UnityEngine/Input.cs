// Stand-in for UnityEngine.Input, Touch, KeyCode and TouchScreenKeyboard: device state the start sets; Down/Up and axes last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];
		static Vector3 s_MousePosition;

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis with no stored value gives 0 in this stub, unlike Unity, which throws an
			// ArgumentException when the axis is not set up in its Input Manager.
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		// hooks for the start: the device state for the next frame(s)
		public static void SetMousePosition(Vector3 position)
		{
			s_MousePosition = position;
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_Held.Add(key))
				s_Down.Add(key);
			else if (!pressed && s_Held.Remove(key))
				s_Up.Add(key);
		}

		// the touches stay as set until set again
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = touches;
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Axes.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			s_Held.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public class TouchScreenKeyboard
	{
		// the keyboard on screen (the last one opened and not yet closed); the start types into it and closes it
		// (done = true, active = false)
		public static TouchScreenKeyboard open;

		bool m_Active;
		bool m_Done;
		bool m_WasCanceled;

		public string text;

		public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			// The keyboard type, autocorrection, multiline, secure, alert and placeholder
			// arguments are ignored in this stub, while Unity hands them to the platform's
			// on-screen keyboard.
			this.text = text;
			m_Active = true;
			open = this;
		}

		public bool active
		{
			get { return m_Active; }
			set
			{
				m_Active = value;
				if (!value && open == this)
					open = null;
			}
		}

		public bool done
		{
			get { return m_Done; }
			set { m_Done = value; }
		}

		public bool wasCanceled
		{
			get { return m_WasCanceled; }
			set { m_WasCanceled = value; }
		}
	}
}
