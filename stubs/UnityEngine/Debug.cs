// Stand-in for the Unity engine's Debug (UnityEngine): log lines go through Debug.Sink (Console by default).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Where every log line goes; the player and tests may replace it.
		public static Action<string> Sink = Console.WriteLine;

		public static void Log(object message)
		{
			Write(ToText(message));
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + ToText(message));
		}

		public static void LogError(object message)
		{
			Write("Error: " + ToText(message));
		}

		private static string ToText(object message)
		{
			if (message == null)
				return "Null";
			return message.ToString();
		}

		private static void Write(string line)
		{
			Action<string> sink = Sink;
			if (sink != null)
				sink(line);
		}
	}
}
