// Stand-in for the ex2D plug-in's exSpriteAnimation: which clip plays. Clips are names only, with no length, so a
// played clip stays playing until Stop (or another Play).
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	// The clip PlayDefault plays.
	public string defaultAnimation = "default";

	private string _playing;
	private bool _paused;

	// The clip last played and not stopped, or null.
	public string GetCurrentClipName()
	{
		return _playing;
	}

	public void Play(string clipName)
	{
		_playing = clipName;
		_paused = false;
	}

	public void PlayDefault()
	{
		Play(defaultAnimation);
	}

	public void Stop()
	{
		_playing = null;
		_paused = false;
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}

	// Whether that clip (or, without a name, any clip) is playing and not paused.
	public bool IsPlaying(string name = null)
	{
		if (_playing == null || _paused)
			return false;
		return name == null || name == _playing;
	}
}
