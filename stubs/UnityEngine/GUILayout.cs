// Stand-in for the Unity engine's GUILayout (UnityEngine): immediate-mode GUI calls draw nothing; what OnGUI drew in
// the last frame is kept in `drawn` (labels as text, buttons as "[text]"), and a button returns true once after the
// player presses it (Press).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUILayout
	{
		public static readonly List<string> drawn = new List<string>();
		private static string _pressed;

		public static void Press(string text)
		{
			_pressed = text;
		}

		internal static void BeginFrame()
		{
			drawn.Clear();
		}

		public static void Label(string text)
		{
			drawn.Add(text);
		}

		public static bool Button(string text)
		{
			drawn.Add("[" + text + "]");
			if (_pressed != text)
				return false;
			_pressed = null;
			return true;
		}

		public static void BeginHorizontal()
		{
		}

		public static void EndHorizontal()
		{
		}
	}
}
