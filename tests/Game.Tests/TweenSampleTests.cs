/*
 * Adds the move, rotate and info components to one new object, then checks its peak position and
 * rotation over five simulated seconds and that tapping opens the expected address.
 */
using StandInPlayer;
using UnityEngine;
using Xunit;

public class TweenSampleTests : GameTest
{
	// The tween samples move, rock and link on an object that carries them.
	[Fact]
	public void SamplesMoveRockAndOpenTheirLink()
	{
		GameObject sample = new GameObject("sample");
		sample.AddComponent<MoveSample>();
		sample.AddComponent<RotateSample>();
		sample.AddComponent<SampleInfo>();

		// After 0.05 seconds, x must still be exactly zero.
		GamePlayer.Wait(0.05f);
		Assert.Equal(0f, sample.transform.position.x);
		float farthest = 0f;
		float turned = 0f;
		// Keeps the peak values because the final position may be anywhere from 0 to 2.01; 300
		// frames at 1/60 second cover five seconds.
		for (int i = 0; i < 300; i++)
		{
			GamePlayer.Wait(1f / 60f);
			farthest = System.Math.Max(farthest, sample.transform.position.x);
			turned = System.Math.Max(turned, sample.transform.rotation.eulerAngles.x);
		}
		Assert.InRange(farthest, 1.9f, 2.01f);
		Assert.InRange(sample.transform.position.x, 0f, 2.01f);
		Assert.InRange(turned, 89f, 90.5f);

		Assert.True(GamePlayer.Tap("http://itween.pixelplacement.com"));
		Assert.Equal("http://itween.pixelplacement.com", Application.lastOpenedURL);
	}
}
