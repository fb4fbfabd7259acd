// Stand-in for Facebook's Graph servers (graph.facebook.com), used by the FB stand-in and by WWW for URLs on
// the Graph host. Answers from the graph data file (FB.GraphFile):
//   { "account": "<id of the player's account>",
//     "users": [ { "id", "name", "installed": true|false, "score": N (optional) } ],
//     "friends": { "<user id>": [ "<friend id>", ... ] },      (friendship goes both ways)
//     "requests": [ { "id", "from", "to", "data", "message", "created_time" } ] }
// Paths answered: GET app/scores, POST {id}/scores, GET {id}?fields=name, GET {id}/apprequests,
// DELETE {request id}, GET {id}/picture (a blank 1x1 PNG), POST {id}/{namespace}:{action} (logged),
// GET fql?q=SELECT ... FROM user WHERE ... uid1=me() [is_app_user = '0'|'1'] [LIMIT n] (the player's
// friends, in file order: "order by rand()" is not followed). Anything else is answered with a Graph error.
// While Application.internetReachability is NotReachable, nothing is answered (FB calls fail, WWW errs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook
{
	internal class GraphUser
	{
		public string Id;
		public string Name;
		public bool Installed;
		public bool HasScore;
		public long Score;
	}

	internal class GraphAnswer
	{
		public string Text;
		public string Error;
		public bool IsPicture;
	}

	internal static class FBGraph
	{
		public const string Host = "graph.facebook.com";
		private const string TokenPrefix = "STANDIN-TOKEN-";

		// A 1x1 white PNG: the picture of every user.
		public static readonly byte[] BlankPicture = {
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
			0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
			0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
			0x44, 0xAE, 0x42, 0x60, 0x82 };

		private static readonly object _lock = new object();
		private static bool _loaded;
		private static string _account;
		private static List<GraphUser> _users = new List<GraphUser>();
		private static Dictionary<string, List<string>> _friendLists = new Dictionary<string, List<string>>();
		// Requests not deleted yet, from the file and made in the run.
		private static List<FBStandIn.Request> _pending = new List<FBStandIn.Request>();
		private static long _nextId = 6000001;

		public static GraphUser SessionUser;
		public static string SessionToken = string.Empty;

		public static List<FBStandIn.Request> RequestsMade = new List<FBStandIn.Request>();
		public static Dictionary<string, long> ScoresPosted = new Dictionary<string, long>();
		public static List<FBStandIn.FeedPost> FeedPostsMade = new List<FBStandIn.FeedPost>();

		// Registered when the Stubs assembly loads, so WWW finds the Graph host whichever screen comes first
		// (a picture can be asked for before anything touches FB).
#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void RegisterWWWHandler()
		{
			WWW.Handlers.Add(AnswerWWW);
		}
#pragma warning restore CA2255

		public static void Reset()
		{
			lock (_lock)
			{
				_loaded = false;
				SessionUser = null;
				SessionToken = string.Empty;
				RequestsMade.Clear();
				ScoresPosted.Clear();
				FeedPostsMade.Clear();
				Load();
			}
		}

		public static List<T> Copy<T>(List<T> list)
		{
			lock (_lock)
			{
				return new List<T>(list);
			}
		}

		public static Dictionary<string, long> Copy(Dictionary<string, long> dict)
		{
			lock (_lock)
			{
				return new Dictionary<string, long>(dict);
			}
		}

		// Logs in as the user named (id or name) by GAME_FB_USER, else the file's account; null if unknown.
		public static GraphUser Login()
		{
			lock (_lock)
			{
				Load();
				string who = Environment.GetEnvironmentVariable("GAME_FB_USER");
				if (string.IsNullOrEmpty(who))
					who = _account;
				GraphUser user = FindUser(who);
				if (user == null)
					user = _users.Find(u => string.Equals(u.Name, who, StringComparison.OrdinalIgnoreCase));
				if (user == null)
					return null;
				// Logging in to the game makes the user one of its users.
				user.Installed = true;
				SessionUser = user;
				SessionToken = TokenPrefix + user.Id;
				return user;
			}
		}

		public static List<GraphUser> Friends(GraphUser user)
		{
			lock (_lock)
			{
				Load();
				List<GraphUser> friends = new List<GraphUser>();
				List<string> ids = new List<string>();
				List<string> own;
				if (_friendLists.TryGetValue(user.Id, out own))
					ids.AddRange(own);
				foreach (KeyValuePair<string, List<string>> entry in _friendLists)
				{
					if (entry.Value.Contains(user.Id))
						ids.Add(entry.Key);
				}
				foreach (string id in ids)
				{
					GraphUser friend = FindUser(id);
					if (friend != null && friend != user && !friends.Contains(friend))
						friends.Add(friend);
				}
				return friends;
			}
		}

		public static GraphUser FindUser(string id)
		{
			lock (_lock)
			{
				Load();
				return _users.Find(u => u.Id == id);
			}
		}

		public static string NextId()
		{
			lock (_lock)
			{
				string id = _nextId.ToString();
				_nextId++;
				return id;
			}
		}

		public static void AddRequest(FBStandIn.Request request)
		{
			lock (_lock)
			{
				_pending.Add(request);
				RequestsMade.Add(request);
			}
		}

		public static void AddFeedPost(FBStandIn.FeedPost post)
		{
			lock (_lock)
			{
				FeedPostsMade.Add(post);
			}
		}

		// Answers one Graph call. query is a path ("/me/apprequests?x=y", "me/apprequests") or a full URL on the
		// Graph host; asUser is whom "me" and the access rights stand for (null: no access token).
		public static GraphAnswer Answer(HttpMethod method, string query, Dictionary<string, string> formData, GraphUser asUser)
		{
			lock (_lock)
			{
				Load();
				string path;
				Dictionary<string, string> args;
				SplitQuery(query, out path, out args);
				if (formData != null)
				{
					foreach (KeyValuePair<string, string> entry in formData)
						args[entry.Key] = entry.Value;
				}
				string[] parts = path.Split('/');

				// Every picture request gets the same blank 1x1 PNG, whatever width, height or
				// type is asked for; the real Graph serves the user's own profile picture at about
				// the requested size.
				if (method == HttpMethod.GET && parts.Length == 2 && parts[1] == "picture")
					return new GraphAnswer { IsPicture = true };
				// Graph API v1.0 gave a user's public fields (id, name) by id without an access token.
				if (asUser == null && method == HttpMethod.GET && parts.Length == 1 && parts[0] != "me" && parts[0] != "app" && parts[0] != "fql")
					return UserFields(FindUser(parts[0]), Arg(args, "fields"));
				if (asUser == null)
					return Error("An active access token must be used to query information about the current user.", "OAuthException");

				GraphUser target = null;
				if (parts[0] == "me")
					target = asUser;
				else if (parts[0] != "app" && parts[0] != "fql")
					target = FindUser(parts[0]);

				if (method == HttpMethod.GET && path == "app/scores")
					return AppScores(asUser);
				if (method == HttpMethod.GET && path == "fql")
					return Fql(Arg(args, "q"), asUser);
				if (method == HttpMethod.POST && parts.Length == 2 && parts[1] == "scores")
					return PostScore(target, asUser, Arg(args, "score"));
				if (method == HttpMethod.GET && parts.Length == 2 && parts[1] == "apprequests")
					return AppRequests(target, asUser);
				if (method == HttpMethod.POST && parts.Length == 2 && parts[1].Contains(":"))
					return Action(target, asUser, parts[1]);
				if (method == HttpMethod.GET && parts.Length == 1)
					return UserFields(target, Arg(args, "fields"));
				if (method == HttpMethod.DELETE && parts.Length == 1)
					return DeleteRequest(parts[0], asUser);
				return Error("Unsupported " + method + " request: /" + path, "GraphMethodException");
			}
		}

		// Offline, the engine's WWW is left to fail the URL as unreachable.
		public static bool Offline
		{
			get { return Application.internetReachability == NetworkReachability.NotReachable; }
		}

		private static byte[] AnswerWWW(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				return null;
			if ((uri.Scheme != "https" && uri.Scheme != "http") || uri.Host != Host || Offline)
				return null;
			string path;
			Dictionary<string, string> args;
			SplitQuery(url, out path, out args);
			GraphUser asUser = null;
			string token = Arg(args, "access_token");
			if (SessionUser != null && token == SessionToken)
				asUser = SessionUser;
			GraphAnswer answer = Answer(HttpMethod.GET, url, null, asUser);
			if (answer.IsPicture)
				return BlankPicture;
			return Encoding.UTF8.GetBytes(answer.Text);
		}

		private static GraphAnswer AppScores(GraphUser me)
		{
			List<GraphUser> players = new List<GraphUser>();
			players.Add(me);
			players.AddRange(Friends(me));
			players = players.FindAll(u => u.Installed && u.HasScore);
			// Highest first; List.Sort is not stable, so equal scores keep file order through the index.
			List<GraphUser> ordered = new List<GraphUser>(players);
			ordered.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : players.IndexOf(a).CompareTo(players.IndexOf(b)));
			List<object> data = new List<object>();
			foreach (GraphUser user in ordered)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["score"] = user.Score;
				entry["user"] = UserObject(user);
				data.Add(entry);
			}
			return Data(data);
		}

		private static GraphAnswer PostScore(GraphUser target, GraphUser me, string scoreText)
		{
			if (target != me)
				return Error("(#200) Users can only post their own score.", "OAuthException");
			long score;
			if (!long.TryParse(scoreText, out score))
				return Error("(#100) score must be a whole number.", "GraphMethodException");
			me.Score = score;
			me.HasScore = true;
			ScoresPosted[me.Id] = score;
			return Ok("true");
		}

		private static GraphAnswer AppRequests(GraphUser target, GraphUser me)
		{
			if (target != me)
				return Error("(#200) Only the recipient can read its requests.", "OAuthException");
			List<object> data = new List<object>();
			foreach (FBStandIn.Request request in _pending)
			{
				if (request.To != me.Id)
					continue;
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["id"] = request.Id;
				GraphUser from = FindUser(request.From);
				if (from != null)
					entry["from"] = UserObject(from);
				entry["to"] = UserObject(me);
				if (request.Data != null)
					entry["data"] = request.Data;
				entry["message"] = request.Message;
				entry["created_time"] = request.CreatedTime;
				data.Add(entry);
			}
			return Data(data);
		}

		private static GraphAnswer DeleteRequest(string requestId, GraphUser me)
		{
			FBStandIn.Request request = _pending.Find(r => r.Id == requestId && (r.To == me.Id || r.From == me.Id));
			if (request == null)
				return Error("(#100) Unknown request: " + requestId, "GraphMethodException");
			_pending.Remove(request);
			return Ok("true");
		}

		private static GraphAnswer Action(GraphUser target, GraphUser me, string action)
		{
			if (target != me)
				return Error("(#200) Actions can only be published by their user.", "OAuthException");
			Debug.Log("Facebook stand-in: action " + action + " published by " + me.Id);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["id"] = NextId();
			return Ok(Json.Serialize(answer));
		}

		private static GraphAnswer UserFields(GraphUser user, string fields)
		{
			if (user == null)
				return Error("(#803) Some of the aliases you requested do not exist.", "OAuthException");
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["id"] = user.Id;
			// Only id and name are ever answered. Any other field in fields is dropped without an
			// error, where the real Graph would return that field or reject the request.
			if (fields == null || Array.IndexOf(fields.Split(','), "name") >= 0)
				answer["name"] = user.Name;
			return Ok(Json.Serialize(answer));
		}

		private static GraphAnswer Fql(string q, GraphUser me)
		{
			if (q == null)
				return Error("(#601) Parser error: empty query.", "OAuthException");
			// The real FQL accepts many tables and conditions. Here, only a friends query on the
			// user table is answered, and WHERE is checked only for uid1=me(), is_app_user and
			// LIMIT. Any other condition in it is not applied.
			Match select = Regex.Match(q, @"^\s*SELECT\s+(.+?)\s+FROM\s+user\s+WHERE\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (!select.Success || !Regex.IsMatch(select.Groups[2].Value, @"uid1\s*=\s*me\(\)", RegexOptions.IgnoreCase))
				return Error("(#601) The stand-in answers only SELECT ... FROM user WHERE ... uid1=me(): " + q, "OAuthException");
			string where = select.Groups[2].Value;
			string[] columns = select.Groups[1].Value.Split(',');
			Match appUser = Regex.Match(where, @"is_app_user\s*=\s*'?([01])'?", RegexOptions.IgnoreCase);
			Match limit = Regex.Match(where, @"LIMIT\s+(\d+)", RegexOptions.IgnoreCase);

			List<object> data = new List<object>();
			foreach (GraphUser friend in Friends(me))
			{
				if (appUser.Success && friend.Installed != (appUser.Groups[1].Value == "1"))
					continue;
				if (limit.Success && data.Count >= int.Parse(limit.Groups[1].Value))
					break;
				Dictionary<string, object> row = new Dictionary<string, object>();
				// Only the uid, name, pic and is_app_user columns are filled. Any other column of
				// the real user table, such as first_name, makes the whole query fail with #602
				// here. The pic value points at the blank picture.
				foreach (string column in columns)
				{
					string name = column.Trim();
					long numericId;
					if (name == "uid")
						row[name] = long.TryParse(friend.Id, out numericId) ? (object)numericId : friend.Id;
					else if (name == "name")
						row[name] = friend.Name;
					else if (name == "pic")
						row[name] = "https://" + Host + "/" + friend.Id + "/picture";
					else if (name == "is_app_user")
						row[name] = friend.Installed;
					else
						return Error("(#602) " + name + " is not a member of the user table (in the stand-in).", "OAuthException");
				}
				data.Add(row);
			}
			return Data(data);
		}

		private static Dictionary<string, object> UserObject(GraphUser user)
		{
			Dictionary<string, object> obj = new Dictionary<string, object>();
			obj["id"] = user.Id;
			obj["name"] = user.Name;
			return obj;
		}

		private static GraphAnswer Data(List<object> data)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["data"] = data;
			return Ok(Json.Serialize(answer));
		}

		private static GraphAnswer Ok(string text)
		{
			return new GraphAnswer { Text = text };
		}

		private static GraphAnswer Error(string message, string type)
		{
			Dictionary<string, object> error = new Dictionary<string, object>();
			error["message"] = message;
			error["type"] = type;
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["error"] = error;
			return new GraphAnswer { Text = Json.Serialize(body), Error = message };
		}

		private static string Arg(Dictionary<string, string> args, string key)
		{
			string value;
			args.TryGetValue(key, out value);
			return value;
		}

		// "/a/b?x=1&y=2", "a/b" or "https://graph.facebook.com/a/b?x=1" -> "a/b" and { x: 1, y: 2 }.
		private static void SplitQuery(string query, out string path, out Dictionary<string, string> args)
		{
			args = new Dictionary<string, string>();
			string rest = query ?? string.Empty;
			int hostAt = rest.IndexOf(Host + "/", StringComparison.Ordinal);
			if (hostAt >= 0)
				rest = rest.Substring(hostAt + Host.Length);
			int questionAt = rest.IndexOf('?');
			path = questionAt >= 0 ? rest.Substring(0, questionAt) : rest;
			path = path.Trim('/');
			if (questionAt < 0)
				return;
			foreach (string pair in rest.Substring(questionAt + 1).Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int equalsAt = pair.IndexOf('=');
				string key = equalsAt >= 0 ? pair.Substring(0, equalsAt) : pair;
				string value = equalsAt >= 0 ? pair.Substring(equalsAt + 1) : string.Empty;
				args[Unescape(key)] = Unescape(value);
			}
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		private static void Load()
		{
			if (_loaded)
				return;
			_loaded = true;
			_account = null;
			_users = new List<GraphUser>();
			_friendLists = new Dictionary<string, List<string>>();
			_pending = new List<FBStandIn.Request>();
			if (SessionUser != null)
			{
				// A reload keeps whoever is logged in, as the same user of the new data.
				string sessionId = SessionUser.Id;
				SessionUser = null;
				ReadFile();
				SessionUser = _users.Find(u => u.Id == sessionId);
				if (SessionUser == null)
					SessionToken = string.Empty;
				return;
			}
			ReadFile();
		}

		private static void ReadFile()
		{
			string file = FB.GraphFile;
			if (!File.Exists(file))
			{
				Debug.LogWarning("Facebook stand-in: graph file not found: " + file);
				return;
			}
			Dictionary<string, object> graph = Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object>;
			if (graph == null)
			{
				Debug.LogWarning("Facebook stand-in: graph file is not a JSON object: " + file);
				return;
			}
			_account = Field(graph, "account") as string;
			foreach (object item in List(graph, "users"))
			{
				Dictionary<string, object> fields = item as Dictionary<string, object>;
				if (fields == null)
					continue;
				GraphUser user = new GraphUser();
				user.Id = Convert.ToString(Field(fields, "id"));
				user.Name = Field(fields, "name") as string;
				user.Installed = Field(fields, "installed") is bool && (bool)Field(fields, "installed");
				if (Field(fields, "score") != null)
				{
					user.HasScore = true;
					user.Score = Convert.ToInt64(Field(fields, "score"));
				}
				_users.Add(user);
			}
			Dictionary<string, object> friends = Field(graph, "friends") as Dictionary<string, object>;
			if (friends != null)
			{
				foreach (KeyValuePair<string, object> entry in friends)
				{
					List<string> ids = new List<string>();
					foreach (object id in List(friends, entry.Key))
						ids.Add(Convert.ToString(id));
					_friendLists[entry.Key] = ids;
				}
			}
			foreach (object item in List(graph, "requests"))
			{
				Dictionary<string, object> fields = item as Dictionary<string, object>;
				if (fields == null)
					continue;
				FBStandIn.Request request = new FBStandIn.Request();
				request.Id = Convert.ToString(Field(fields, "id"));
				request.From = Convert.ToString(Field(fields, "from"));
				request.To = Convert.ToString(Field(fields, "to"));
				request.Data = Field(fields, "data") as string;
				request.Message = Field(fields, "message") as string;
				request.CreatedTime = Field(fields, "created_time") as string;
				_pending.Add(request);
			}
		}

		private static object Field(Dictionary<string, object> fields, string key)
		{
			object value;
			fields.TryGetValue(key, out value);
			return value;
		}

		private static List<object> List(Dictionary<string, object> fields, string key)
		{
			return Field(fields, key) as List<object> ?? new List<object>();
		}
	}
}
