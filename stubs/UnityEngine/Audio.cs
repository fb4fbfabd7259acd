// Stand-in for the Unity engine's AudioClip, AudioSource and AudioListener (UnityEngine): playback state only,
// no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		private bool _playing;

		// Clips have no length here: a played clip counts as playing until Stop or Pause.
		public bool isPlaying
		{
			get { return _playing; }
		}

		public void Play()
		{
			_playing = clip != null;
		}

		public void Stop()
		{
			_playing = false;
		}

		public void Pause()
		{
			_playing = false;
		}

		// A one-shot sound at a point: nothing to keep.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}
}
