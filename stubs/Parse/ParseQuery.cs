// Stand-in for the Parse SDK's ParseQuery<T> (Parse): conditions, order and limit over the rows of one class
// in the in-process store (ParseStore). Each method gives a new query; results are copies of the rows
// holding the same ObjectId, answered as completed tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string _className;
		private readonly List<Func<Dictionary<string, object>, bool>> _conditions;
		private readonly string _orderKey;
		private readonly int _limit;

		internal ParseQuery(string className)
			: this(className, new List<Func<Dictionary<string, object>, bool>>(), null, -1)
		{
		}

		private ParseQuery(string className, List<Func<Dictionary<string, object>, bool>> conditions, string orderKey, int limit)
		{
			_className = className;
			_conditions = conditions;
			_orderKey = orderKey;
			_limit = limit;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			object wanted = ParseStore.Normalize(value);
			return WithCondition(fields => fields.ContainsKey(key) && ParseStore.Compare(fields[key], wanted) == 0);
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			List<object> wanted = new List<object>();
			foreach (TIn value in values)
				wanted.Add(ParseStore.Normalize(value));
			return WithCondition(fields => fields.ContainsKey(key) && wanted.Any(w => ParseStore.Compare(fields[key], w) == 0));
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			return new ParseQuery<T>(_className, _conditions, key, _limit);
		}

		public ParseQuery<T> Limit(int count)
		{
			return new ParseQuery<T>(_className, _conditions, _orderKey, count);
		}

		// The first matching row; when none matches the task fails, as the callers' IsFaulted checks expect.
		public Task<T> FirstAsync()
		{
			T first = Run().FirstOrDefault();
			if (first == null)
				return Task.FromException<T>(new InvalidOperationException("No results matched the query."));
			return Task.FromResult(first);
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			IEnumerable<T> rows = Run();
			return Task.FromResult(rows);
		}

		private ParseQuery<T> WithCondition(Func<Dictionary<string, object>, bool> condition)
		{
			List<Func<Dictionary<string, object>, bool>> conditions = new List<Func<Dictionary<string, object>, bool>>(_conditions);
			conditions.Add(condition);
			return new ParseQuery<T>(_className, conditions, _orderKey, _limit);
		}

		private List<T> Run()
		{
			IEnumerable<ParseObject> rows = ParseStore.Rows(_className).Where(row => _conditions.All(c => c(row.Fields)));
			if (_orderKey != null)
			{
				Comparison<ParseObject> byKey = (a, b) => ParseStore.Compare(FieldOrNull(a, _orderKey), FieldOrNull(b, _orderKey));
				List<ParseObject> sorted = rows.ToList();
				// OrderByDescending is stable, so rows with equal values keep the store's order.
				rows = sorted.OrderByDescending(row => row, Comparer<ParseObject>.Create(byKey));
			}
			if (_limit >= 0)
				rows = rows.Take(_limit);
			return rows.Select(row => (T)row).ToList();
		}

		private static object FieldOrNull(ParseObject row, string key)
		{
			object value;
			row.Fields.TryGetValue(key, out value);
			return value;
		}
	}
}
