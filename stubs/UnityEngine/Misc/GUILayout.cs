// Stand-in for the engine's immediate-mode GUI (GUILayout): draws nothing; a button reports a
// press once after UnityEngine.StandIn.Gui.Press(label); a text field keeps the text it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() {}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static void BeginArea(Rect screenRect) {}

		public static void EndArea() {}

		public static void BeginHorizontal(params GUILayoutOption[] options) {}

		public static void EndHorizontal() {}

		public static void Label(string text, params GUILayoutOption[] options) {}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return StandIn.Gui.Take(text);
		}
	}
}

namespace UnityEngine.StandIn
{
	public static class Gui
	{
		static readonly List<string> s_Pressed = new List<string>();

		// A press not taken by the end of the next frame is dropped.
		static Gui()
		{
			Engine.frameEnded += s_Pressed.Clear;
		}

		// The next GUILayout.Button(label) call returns true once.
		public static void Press(string label)
		{
			s_Pressed.Add(label);
		}

		internal static bool Take(string label)
		{
			return s_Pressed.Remove(label);
		}
	}
}
