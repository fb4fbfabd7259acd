// Stand-in only (no counterpart in the Parse SDK): the in-process store that takes the place of the game's
// Parse server. Rows are kept per class in a JSON file, { "ClassName": [ { "objectId": "...", field: value,
// ... } ] }, loaded on first use and written on each save. The file's path is ParseStore.FilePath: env var
// GAME_PARSE_STORE, else <temp>/game-standin/parse.json. When the file does not exist yet, the store starts
// from Parse/seed.json beside the Stubs assembly (if there), where "{here}" stands for that folder as a
// file URL (so a row can name a picture shipped beside it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

namespace Parse
{
	public static class ParseStore
	{
		private static readonly object _lock = new object();
		private static readonly Random _random = new Random();
		private static Dictionary<string, List<ParseObject>> _classes;
		private static string _filePath;

		public static string FilePath
		{
			get
			{
				if (_filePath == null)
				{
					string fromEnv = Environment.GetEnvironmentVariable("GAME_PARSE_STORE");
					if (!string.IsNullOrEmpty(fromEnv))
						_filePath = fromEnv;
					else
						_filePath = Path.Combine(Path.GetTempPath(), "game-standin", "parse.json");
				}
				return _filePath;
			}
			set
			{
				lock (_lock)
				{
					_filePath = value;
					_classes = null;
				}
			}
		}

		// Copies of the stored rows of one class, in the order they were first saved.
		public static List<ParseObject> Rows(string className)
		{
			lock (_lock)
			{
				Load();
				List<ParseObject> copies = new List<ParseObject>();
				List<ParseObject> rows;
				if (_classes.TryGetValue(className, out rows))
				{
					foreach (ParseObject row in rows)
						copies.Add(ParseObject.FromRow(className, row.ObjectId, row.Fields));
				}
				return copies;
			}
		}

		internal static void Save(ParseObject obj)
		{
			lock (_lock)
			{
				Load();
				List<ParseObject> rows;
				if (!_classes.TryGetValue(obj.ClassName, out rows))
				{
					rows = new List<ParseObject>();
					_classes[obj.ClassName] = rows;
				}
				ParseObject stored = null;
				if (obj.ObjectId == null)
					obj.ObjectId = NewObjectId();
				else
					stored = rows.Find(row => row.ObjectId == obj.ObjectId);

				if (stored == null)
				{
					rows.Add(ParseObject.FromRow(obj.ClassName, obj.ObjectId, obj.Fields));
				}
				else
				{
					// Only the keys this copy changed, so saves from other copies of the row are kept.
					foreach (string key in obj.ChangedKeys)
						stored.Fields[key] = obj.Fields[key];
				}
				obj.ChangedKeys.Clear();
				Write();
			}
		}

		// Numbers are kept as long or double, as the server gives them back (the game sets int and long).
		internal static object Normalize(object value)
		{
			if (value is int)
				return Convert.ToInt64(value);
			return value;
		}

		// Orders values for queries: missing/null, then bools, numbers, strings, anything else.
		internal static int Compare(object a, object b)
		{
			int rankA = Rank(a);
			int rankB = Rank(b);
			if (rankA != rankB)
				return rankA.CompareTo(rankB);
			if (a == null)
				return 0;
			if (a is bool)
				return ((bool)a).CompareTo((bool)b);
			if (rankA == 2)
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return string.CompareOrdinal(a.ToString(), b.ToString());
		}

		private static int Rank(object value)
		{
			if (value == null)
				return 0;
			if (value is bool)
				return 1;
			if (value is long || value is double)
				return 2;
			if (value is string)
				return 3;
			return 4;
		}

		private static string NewObjectId()
		{
			const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			char[] id = new char[10];
			for (int i = 0; i < id.Length; i++)
				id[i] = letters[_random.Next(letters.Length)];
			return new string(id);
		}

		private static void Load()
		{
			if (_classes != null)
				return;
			_classes = new Dictionary<string, List<ParseObject>>();
			string text = null;
			if (File.Exists(FilePath))
			{
				text = File.ReadAllText(FilePath);
			}
			else
			{
				string seedDir = Path.Combine(AppContext.BaseDirectory, "Parse");
				string seedFile = Path.Combine(seedDir, "seed.json");
				if (File.Exists(seedFile))
					text = File.ReadAllText(seedFile).Replace("{here}", new Uri(seedDir).AbsoluteUri);
			}
			if (string.IsNullOrWhiteSpace(text))
				return;

			Dictionary<string, object> classes = Json.Deserialize(text) as Dictionary<string, object>;
			if (classes == null)
			{
				UnityEngine.Debug.LogWarning("Parse stand-in: store file is not JSON, starting empty: " + FilePath);
				return;
			}
			foreach (KeyValuePair<string, object> entry in classes)
			{
				List<ParseObject> rows = new List<ParseObject>();
				IList list = entry.Value as IList;
				if (list != null)
				{
					foreach (object item in list)
					{
						Dictionary<string, object> fields = item as Dictionary<string, object>;
						if (fields == null)
							continue;
						object objectId;
						fields.TryGetValue("objectId", out objectId);
						fields.Remove("objectId");
						string id = objectId as string ?? NewObjectId();
						rows.Add(ParseObject.FromRow(entry.Key, id, fields));
					}
				}
				_classes[entry.Key] = rows;
			}
		}

		private static void Write()
		{
			Dictionary<string, object> classes = new Dictionary<string, object>();
			foreach (KeyValuePair<string, List<ParseObject>> entry in _classes)
			{
				List<object> rows = new List<object>();
				foreach (ParseObject row in entry.Value)
				{
					Dictionary<string, object> fields = new Dictionary<string, object>();
					fields["objectId"] = row.ObjectId;
					foreach (KeyValuePair<string, object> field in row.Fields)
						fields[field.Key] = field.Value;
					rows.Add(fields);
				}
				classes[entry.Key] = rows;
			}
			string directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(directory);
			File.WriteAllText(FilePath, Json.Serialize(classes));
		}
	}
}
