// Stand-in for the Parse SDK's ParseObject (Parse): a row of one class, its fields, and SaveAsync, which
// stores it in the in-process store (ParseStore) instead of the game's server.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		private readonly string _className;
		private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();
		// Keys changed since the last save or fetch; only these are sent to the store, as the real one does.
		private readonly HashSet<string> _changedKeys = new HashSet<string>();

		public ParseObject(string className)
		{
			_className = className;
		}

		public string ClassName
		{
			get { return _className; }
		}

		// Null until the first save.
		public string ObjectId { get; internal set; }

		public object this[string key]
		{
			set
			{
				_fields[key] = ParseStore.Normalize(value);
				_changedKeys.Add(key);
			}
		}

		// Throws when the key is already set, like Dictionary.Add.
		public void Add(string key, object value)
		{
			if (_fields.ContainsKey(key))
				throw new ArgumentException("Key already exists: " + key);
			this[key] = value;
		}

		public bool ContainsKey(string key)
		{
			return _fields.ContainsKey(key);
		}

		// Numbers are kept as long or double, so Get<int> converts them.
		public T Get<T>(string key)
		{
			object value = _fields[key];
			if (value == null)
				return default(T);
			if (value is T)
				return (T)value;
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Increment(string key, long amount)
		{
			object current;
			_fields.TryGetValue(key, out current);
			if (current is double)
				this[key] = (double)current + amount;
			else if (current == null)
				this[key] = amount;
			else
				this[key] = Convert.ToInt64(current) + amount;
		}

		// Stores the row (a new ObjectId the first time) and writes the store file.
		public Task SaveAsync()
		{
			ParseStore.Save(this);
			return Task.FromResult(true);
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		internal Dictionary<string, object> Fields
		{
			get { return _fields; }
		}

		internal HashSet<string> ChangedKeys
		{
			get { return _changedKeys; }
		}

		// A fetched copy of a stored row: same ObjectId, nothing changed yet.
		internal static ParseObject FromRow(string className, string objectId, Dictionary<string, object> fields)
		{
			ParseObject obj = new ParseObject(className);
			obj.ObjectId = objectId;
			foreach (KeyValuePair<string, object> field in fields)
				obj._fields[field.Key] = field.Value;
			return obj;
		}
	}
}
