/*
 * Reports the intro screen to tracking on start and switches to the ranking screen on request.
 */
using UnityEngine;

public class IntroScreen : Singleton<IntroScreen> 
{
	public void Start ()
	{
		Singleton<LAPMainControl>.instance.googleTrack( "introScreen" );
	}
	
	public void changeScreen()
	{
		Singleton<LAPScreenControl>.instance.changeScreen (LAPScreenControl.RANKINGSCREEN);

	}
}
