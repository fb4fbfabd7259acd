// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): int, float and string values kept in a JSON file
// (PlayerPrefs.FilePath), read at first use and written on Save and on Engine.Quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static string _filePath = DefaultFilePath();
		private static bool _loaded;
		private static Dictionary<string, int> _ints = new Dictionary<string, int>();
		private static Dictionary<string, float> _floats = new Dictionary<string, float>();
		private static Dictionary<string, string> _strings = new Dictionary<string, string>();

		// The file the values live in: env var GAME_PREFS, else game-standin/playerprefs.json in the temp folder.
		// Setting it makes the next use read that file.
		public static string FilePath
		{
			get { return _filePath; }
			set
			{
				_filePath = value;
				_loaded = false;
			}
		}

		private static string DefaultFilePath()
		{
			string fromEnv = Environment.GetEnvironmentVariable("GAME_PREFS");
			if (!string.IsNullOrEmpty(fromEnv))
				return fromEnv;
			return Path.Combine(Path.GetTempPath(), "game-standin", "playerprefs.json");
		}

		public static int GetInt(string key)
		{
			Load();
			int value;
			return _ints.TryGetValue(key, out value) ? value : 0;
		}

		public static float GetFloat(string key)
		{
			Load();
			float value;
			return _floats.TryGetValue(key, out value) ? value : 0f;
		}

		public static string GetString(string key)
		{
			Load();
			string value;
			return _strings.TryGetValue(key, out value) ? value : "";
		}

		public static void SetInt(string key, int value)
		{
			Load();
			Forget(key);
			_ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Load();
			Forget(key);
			_floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Load();
			Forget(key);
			_strings[key] = value;
		}

		public static bool HasKey(string key)
		{
			Load();
			return _ints.ContainsKey(key) || _floats.ContainsKey(key) || _strings.ContainsKey(key);
		}

		// Writes every value to FilePath.
		public static void Save()
		{
			Load();
			StoredPrefs stored = new StoredPrefs();
			stored.ints = _ints;
			stored.floats = _floats;
			stored.strings = _strings;
			string directory = Path.GetDirectoryName(Path.GetFullPath(_filePath));
			if (!string.IsNullOrEmpty(directory))
				Directory.CreateDirectory(directory);
			JsonSerializerOptions options = new JsonSerializerOptions();
			options.WriteIndented = true;
			options.IncludeFields = true;
			File.WriteAllText(_filePath, JsonSerializer.Serialize(stored, options));
		}

		// Drops unsaved values and reads FilePath again (Engine.Reset).
		internal static void Reload()
		{
			_loaded = false;
			Load();
		}

		private static void Forget(string key)
		{
			_ints.Remove(key);
			_floats.Remove(key);
			_strings.Remove(key);
		}

		private static void Load()
		{
			if (_loaded)
				return;
			_loaded = true;
			_ints = new Dictionary<string, int>();
			_floats = new Dictionary<string, float>();
			_strings = new Dictionary<string, string>();
			if (!File.Exists(_filePath))
				return;
			try
			{
				JsonSerializerOptions options = new JsonSerializerOptions();
				options.IncludeFields = true;
				StoredPrefs stored = JsonSerializer.Deserialize<StoredPrefs>(File.ReadAllText(_filePath), options);
				if (stored == null)
					return;
				if (stored.ints != null)
					_ints = stored.ints;
				if (stored.floats != null)
					_floats = stored.floats;
				if (stored.strings != null)
					_strings = stored.strings;
			}
			catch (Exception ex)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + _filePath + ": " + ex.Message);
			}
		}

		private sealed class StoredPrefs
		{
			public Dictionary<string, int> ints;
			public Dictionary<string, float> floats;
			public Dictionary<string, string> strings;
		}
	}
}
