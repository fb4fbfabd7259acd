// Stand-in for the Unity engine's Application, NetworkReachability and Handheld (UnityEngine): level loading
// through the Engine, URLs recorded and logged instead of opened, network reachability from a setting.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		internal static string loadedLevelNameField = "";

		// Every URL OpenURL was asked for, oldest first.
		public static readonly List<string> openedURLs = new List<string>();

		// Settable; from env var GAME_NETWORK at start ("none" -> NotReachable, else reachable).
		public static NetworkReachability internetReachability = DefaultReachability();

		public static string loadedLevelName
		{
			get { return loadedLevelNameField; }
		}

		public static string lastOpenedURL
		{
			get { return openedURLs.Count == 0 ? null : openedURLs[openedURLs.Count - 1]; }
		}

		// Loads the level at the end of the current frame.
		public static void LoadLevel(string name)
		{
			Engine.RequestLoadLevel(name);
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		private static NetworkReachability DefaultReachability()
		{
			string setting = Environment.GetEnvironmentVariable("GAME_NETWORK");
			if (setting != null && setting.Trim().ToLowerInvariant() == "none")
				return NetworkReachability.NotReachable;
			return NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		internal static void ResetState()
		{
			loadedLevelNameField = "";
			openedURLs.Clear();
			internetReachability = DefaultReachability();
		}
	}

	public static class Handheld
	{
		// Logged instead of felt.
		public static void Vibrate()
		{
			Debug.Log("Handheld.Vibrate");
		}
	}
}
