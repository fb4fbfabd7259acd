// Stand-in for the GoogleAnalytics plug-in's GoogleAnalytics component: nothing is sent; the screens it is
// told are logged. The component sets GoogleAnalytics.instance when it wakes, as the plug-in's does.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;

	void Awake()
	{
		instance = this;
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics stand-in: screen " + title);
	}
}
