/*
 * Singleton that reports internet reachability afresh on every read, using Unity's
 * Application.internetReachability.
 */
using UnityEngine;

public class LANetWork : Singleton<LANetWork>
{
	private bool _isConnectedToInternet;

	public bool isConnectedToInternet
	{
		get
		{
			validateNetWork();
			return _isConnectedToInternet;
		}
	}

	/// <summary>
	/// Validates the net work.
	/// </summary>
	private void validateNetWork()
	{
		// Any reachability other than NotReachable counts as connected.
		if ( Application.internetReachability != NetworkReachability.NotReachable )
		{
			_isConnectedToInternet = true;
		}
		else
		{
			_isConnectedToInternet = false;
		}
	}
}
