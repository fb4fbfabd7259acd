// Stand-in for the Unity engine's Screen (UnityEngine): the screen size in pixels (640 x 1136 unless set).
namespace UnityEngine
{
	public static class Screen
	{
		public const int DefaultWidth = 640;
		public const int DefaultHeight = 1136;

		public static int width = DefaultWidth;
		public static int height = DefaultHeight;

		internal static void Reset()
		{
			width = DefaultWidth;
			height = DefaultHeight;
		}
	}
}
