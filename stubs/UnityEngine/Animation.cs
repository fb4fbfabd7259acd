// Stand-in for the Unity engine's Animation (UnityEngine): which clip was played; clips have no length here, so
// a played clip stays the playing one.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private string _playing;

		// The clip last played, or null.
		public string playingClip
		{
			get { return _playing; }
		}

		public bool Play(string animation)
		{
			_playing = animation;
			return true;
		}
	}
}
