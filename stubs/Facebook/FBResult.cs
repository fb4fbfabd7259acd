// Stand-in for the Facebook SDK's result and delegate types (Facebook namespace, FBResult global): what a
// Graph call or dialog answers, and the callbacks the game hands to FB.
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isGameShown);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}

public class FBResult
{
	public FBResult(string text, string error, Texture2D texture)
	{
		Text = text;
		Error = error;
		Texture = texture;
	}

	// The answer's body (JSON, or the dialog's query-form answer).
	public string Text { get; private set; }

	// Null when the call succeeded.
	public string Error { get; private set; }

	// Set when the call asked for a picture.
	public Texture2D Texture { get; private set; }
}
