// Stand-in for the engine's scene loading: the engine's scene files are not in the repo, so each screen is built from
// its table (Screens/<screen>.txt), one line an object: "path | components | values". Art is blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandInPlayer
{
	public static class ScreenLoader
	{
		public static string ScreensFolder = Path.Combine(AppContext.BaseDirectory, "Screens");

		private static Dictionary<string, Type> _types;
		private static Dictionary<string, GameObject> _built;

		/// <summary>Creates the screen's objects; the engine runs Awake/OnEnable once this returns.</summary>
		public static void Load(string screen)
		{
			string file = Path.Combine(ScreensFolder, screen + ".txt");
			if (!File.Exists(file))
			{
				Debug.LogError("No screen table for " + screen);
				return;
			}
			_built = new Dictionary<string, GameObject>();
			var rows = new List<KeyValuePair<GameObject, List<string>>>();
			var skippedRoots = new HashSet<string>();
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split('|');
				string path = parts[0].Trim();
				string root = path.Split('/')[0];
				List<string> values = parts.Length > 2 ? Tokenize(parts[2]) : new List<string>();
				if (skippedRoots.Contains(root))
					continue;
				// A root marked keep that is already live is not built again, and its rows are
				// skipped; Unity builds every object of a loaded scene, even when one of that name
				// lives on from an earlier scene.
				if (values.Contains("keep") && !_built.ContainsKey(root) && FindLive(root) != null)
				{
					skippedRoots.Add(root);
					continue;
				}
				GameObject go = GetOrCreate(path);
				if (parts.Length > 1)
				{
					foreach (string typeName in parts[1].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
					{
						Type type = ResolveType(typeName);
						if (go.GetComponent(type) == null)
							go.AddComponent(type);
					}
				}
				rows.Add(new KeyValuePair<GameObject, List<string>>(go, values));
			}
			var prefabs = new List<GameObject>();
			var inactive = new List<GameObject>();
			foreach (var row in rows)
			{
				foreach (string token in row.Value)
				{
					if (token == "prefab")
						prefabs.Add(row.Key);
					else if (token == "active=false")
						inactive.Add(row.Key);
					else if (token != "keep")
						Apply(row.Key, token);
				}
			}
			foreach (GameObject go in inactive)
				go.SetActive(false);
			foreach (GameObject go in prefabs)
				Engine.MakePrefab(go);
		}

		private static GameObject GetOrCreate(string path)
		{
			GameObject go;
			if (_built.TryGetValue(path, out go))
				return go;
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1));
			if (slash > 0)
			{
				go.transform.parent = GetOrCreate(path.Substring(0, slash)).transform;
				go.transform.localPosition = Vector3.zero;
			}
			_built[path] = go;
			return go;
		}

		/// <summary>The live object at a full path, from this screen or kept from an earlier one.</summary>
		public static GameObject FindLive(string path)
		{
			GameObject go;
			if (_built != null && _built.TryGetValue(path, out go) && go)
				return go;
			return Engine.Objects.FirstOrDefault(o => o && PathOf(o) == path);
		}

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				path = t.gameObject.name + "/" + path;
			return path;
		}

		private static void Apply(GameObject go, string token)
		{
			int eq = token.IndexOf('=');
			if (eq < 0)
			{
				Debug.LogError("Screen table: bad value '" + token + "' on " + PathOf(go));
				return;
			}
			string key = token.Substring(0, eq);
			string value = token.Substring(eq + 1);
			switch (key)
			{
				case "tag": go.tag = value; return;
				case "pos": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3)); return;
				case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3)); return;
				case "size": go.GetComponent<BoxCollider>().size = (Vector3)Convert(value, typeof(Vector3)); return;
			}
			string typeName = null;
			int dot = key.IndexOf('.');
			if (dot > 0)
			{
				typeName = key.Substring(0, dot);
				key = key.Substring(dot + 1);
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				if (typeName != null && c.GetType().Name != typeName)
					continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					FieldInfo field = t.GetField(key, flags);
					if (field != null)
					{
						field.SetValue(c, Convert(value, field.FieldType));
						return;
					}
					PropertyInfo prop = t.GetProperty(key, flags);
					if (prop != null && prop.CanWrite)
					{
						prop.SetValue(c, Convert(value, prop.PropertyType));
						return;
					}
				}
			}
			Debug.LogError("Screen table: no member '" + token + "' on " + PathOf(go));
		}

		private static object Convert(string value, Type type)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (type == typeof(string))
				return value.Replace("\\n", "\n");
			if (type.IsEnum)
				return Enum.Parse(type, value);
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				float[] f = value.Split(',').Select(s => float.Parse(s, inv)).ToArray();
				if (type == typeof(Vector2))
					return new Vector2(f[0], f[1]);
				if (type == typeof(Color))
					return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
				return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
			}
			if (type.IsPrimitive)
				return System.Convert.ChangeType(value, type, inv);
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (string part in parts)
					list.Add(Convert(part, item));
				if (!type.IsArray)
					return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (value.StartsWith("@"))
			{
				GameObject target = FindLive(value.Substring(1));
				if (target == null)
				{
					Debug.LogError("Screen table: no object at " + value);
					return null;
				}
				if (type == typeof(GameObject))
					return target;
				if (type == typeof(Transform))
					return target.transform;
				return target.GetComponent(type);
			}
			// Blank assets (clips, textures, materials) named as the table says.
			UnityEngine.Object asset = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(1, 1) : (UnityEngine.Object)Activator.CreateInstance(type);
			asset.name = value;
			return asset;
		}

		private static List<string> Tokenize(string text)
		{
			var tokens = new List<string>();
			var current = new System.Text.StringBuilder();
			bool quoted = false;
			foreach (char ch in text)
			{
				if (ch == '"')
					quoted = !quoted;
				else if (char.IsWhiteSpace(ch) && !quoted)
				{
					if (current.Length > 0)
						tokens.Add(current.ToString());
					current.Clear();
				}
				else
					current.Append(ch);
			}
			if (current.Length > 0)
				tokens.Add(current.ToString());
			return tokens;
		}

		private static Type ResolveType(string name)
		{
			if (_types == null)
			{
				_types = new Dictionary<string, Type>();
				foreach (Assembly asm in new[] { typeof(LAPMainControl).Assembly, typeof(GameObject).Assembly })
					foreach (Type t in asm.GetTypes())
						if (typeof(Component).IsAssignableFrom(t) && !_types.ContainsKey(t.Name))
							_types[t.Name] = t;
			}
			Type type;
			if (!_types.TryGetValue(name, out type))
				throw new InvalidOperationException("Screen table: no component type " + name);
			return type;
		}
	}
}
