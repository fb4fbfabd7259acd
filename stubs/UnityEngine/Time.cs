// Stand-in for the Unity engine's Time (UnityEngine): frame time kept by Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float deltaTimeField;

		// Scaled seconds since the start.
		public static float time
		{
			get { return (float)Engine.time; }
		}

		// Scaled length of the current frame.
		public static float deltaTime
		{
			get { return deltaTimeField; }
		}

		// 0 pauses scaled time (Update still runs); 1 is normal speed.
		public static float timeScale = 1f;

		// Unscaled seconds since the start.
		public static float realtimeSinceStartup
		{
			get { return (float)Engine.realtime; }
		}

		public static int frameCount
		{
			get { return Engine.frameCount; }
		}
	}
}
