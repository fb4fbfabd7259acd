using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook;
using Parse;
using StandInPlayer;
using Store;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh world: its own PlayerPrefs and Parse files (the Parse one seeded with the Ads row),
/// the graph file as shipped, an unpaid store and the network reachable; then the player boots on the intro.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected readonly List<string> Log = new List<string>();

	protected GameTest()
	{
		Directory.CreateDirectory(Folder);
		Debug.Sink = line => Log.Add(line);
		PlayerPrefs.FilePath = Path.Combine(Folder, "prefs.json");
		ParseStore.FilePath = Path.Combine(Folder, "parse.json");
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.openedURLs.Clear();
		FBStandIn.Reset();
		Billing.Reset();
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		Debug.Sink = Console.WriteLine;
		Directory.Delete(Folder, true);
	}

	/// <summary>Quits and starts the game again on the same saved files, as a relaunch does.</summary>
	protected void Relaunch()
	{
		Engine.Quit();
		Engine.Reset();
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
	}

	protected static T The<T>() where T : MonoBehaviour
	{
		return Singleton<T>.instance;
	}

	protected static GameObject Find(string path)
	{
		return ScreenLoader.FindLive(path);
	}

	protected static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.activeInHierarchy;
	}

	protected static object Field(object target, string name)
	{
		return FieldInfoOf(target.GetType(), name).GetValue(target);
	}

	protected static void SetField(object target, string name, object value)
	{
		FieldInfoOf(target.GetType(), name).SetValue(target, value);
	}

	private static FieldInfo FieldInfoOf(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
				return f;
		}
		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>Fails on any exception the game logged (the engine logs them as errors and goes on).</summary>
	protected void AssertNoExceptions()
	{
		Assert.DoesNotContain(Log, l => l.StartsWith("Error: ") && l.Contains("Exception"));
	}
}
