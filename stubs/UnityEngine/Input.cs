// Stand-in for the Unity engine's Input and Touch (UnityEngine): the touches and mouse button the player sets.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static Touch[] _touches = new Touch[0];
		private static bool _mouseDown;

		public static Touch[] touches
		{
			get { return (Touch[])_touches.Clone(); }
		}

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return _touches[index];
		}

		// True for the left button (0) during the frame after the player pressed it.
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _mouseDown;
		}

		// Player: the touches seen from now on (until changed).
		public static void SetTouches(params Touch[] touches)
		{
			_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		// Player: a left-button press seen by the next frame (cleared at that frame's end).
		public static bool mouseButtonDown
		{
			get { return _mouseDown; }
			set { _mouseDown = value; }
		}

		internal static void EndFrame()
		{
			_mouseDown = false;
		}

		internal static void Reset()
		{
			_touches = new Touch[0];
			EndFrame();
		}
	}
}
