// Stand-in for the engine's input: a plain stand-in with no touches and the mouse at zero; a key
// is "up" for one frame after UnityEngine.StandIn.Keys.Release; the on-screen keyboard is unsupported.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public enum TouchPhase
	{
		Began = 0
	}

	public enum TouchScreenKeyboardType
	{
		ASCIICapable = 1
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }

		public Vector2 position { get; set; }

		public int tapCount { get; set; }
	}

	public static class Input
	{
		static readonly Touch[] s_Touches = new Touch[0];

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch[] touches
		{
			get { return s_Touches; }
		}

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return StandIn.Keys.IsReleased(key);
		}
	}

	public class TouchScreenKeyboard
	{
		TouchScreenKeyboard(string text)
		{
			this.text = text;
			active = true;
		}

		public static bool isSupported
		{
			get { return false; }
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return new TouchScreenKeyboard(text);
		}

		public string text { get; set; }

		public bool active { get; set; }

		public bool done
		{
			get { return false; }
		}

		public bool wasCanceled
		{
			get { return false; }
		}
	}
}

namespace UnityEngine.StandIn
{
	public static class Keys
	{
		static readonly HashSet<KeyCode> s_Released = new HashSet<KeyCode>();

		static Keys()
		{
			Engine.frameEnded += s_Released.Clear;
		}

		// Input.GetKeyUp(key) is true during the next frame only.
		public static void Release(KeyCode key)
		{
			s_Released.Add(key);
		}

		internal static bool IsReleased(KeyCode key)
		{
			return s_Released.Contains(key);
		}
	}
}
