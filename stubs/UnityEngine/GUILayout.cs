// Stand-in for the Unity engine's GUILayout (UnityEngine): immediate-mode GUI calls that draw nothing; buttons are
// never pressed.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text)
		{
		}

		public static bool Button(string text)
		{
			return false;
		}

		public static void BeginHorizontal()
		{
		}

		public static void EndHorizontal()
		{
		}
	}
}
