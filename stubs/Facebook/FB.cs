// Stand-in for the Facebook SDK's FB (global namespace): init, login, Graph calls, app-request and feed
// dialogs, answered by the Graph stand-in (FBGraph) from the graph data file. The graph file is FB.GraphFile:
// env var GAME_FB_GRAPH, else Facebook/graph.json beside the Stubs assembly. Login logs in as the user that
// env var GAME_FB_USER names (id or name), else the file's account. Callbacks are answered inside the call,
// except FB.Init's, which comes on a later frame as the SDK's does. While Application.internetReachability is
// NotReachable, Login, API, AppRequest and Feed answer an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public static class FB
{
	private const string OfflineError = "Facebook stand-in: network is not reachable";

	private static string _graphFile;

	public static string GraphFile
	{
		get
		{
			if (_graphFile == null)
			{
				string fromEnv = Environment.GetEnvironmentVariable("GAME_FB_GRAPH");
				if (!string.IsNullOrEmpty(fromEnv))
					_graphFile = fromEnv;
				else
					_graphFile = Path.Combine(AppContext.BaseDirectory, "Facebook", "graph.json");
			}
			return _graphFile;
		}
	}

	public static bool IsLoggedIn
	{
		get { return FBGraph.SessionUser != null; }
	}

	// Empty when logged out.
	public static string UserId
	{
		get
		{
			GraphUser user = FBGraph.SessionUser;
			return user == null ? string.Empty : user.Id;
		}
	}

	// Empty when logged out.
	public static string AccessToken
	{
		get { return FBGraph.SessionToken; }
	}

	// There is no session to restore: the game starts logged out. onInitComplete runs at the start of the
	// engine's next frame.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Debug.Log("Facebook stand-in: Init");
		if (onInitComplete != null)
			Task.FromResult(true).ContinueWith(t => onInitComplete(), Engine.MainThreadScheduler);
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Debug.Log("Facebook stand-in: Login (" + scope + ")");
		GraphUser user = FBGraph.Offline ? null : FBGraph.Login();
		FBResult result;
		if (FBGraph.Offline)
		{
			result = new FBResult(string.Empty, OfflineError, null);
		}
		else if (user == null)
		{
			result = new FBResult(string.Empty, "Facebook stand-in: no user " + Environment.GetEnvironmentVariable("GAME_FB_USER") + " in " + GraphFile, null);
		}
		else
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["is_logged_in"] = true;
			answer["user_id"] = user.Id;
			answer["access_token"] = AccessToken;
			result = new FBResult(Json.Serialize(answer), null, null);
		}
		if (callback != null)
			callback(result);
	}

	// query: a Graph path with or without a leading "/", any query parameters (access_token is ignored: the
	// session stands for the caller). formData is sent with POST.
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		GraphAnswer answer;
		if (FBGraph.Offline)
			answer = new GraphAnswer { Text = string.Empty, Error = OfflineError };
		else
			answer = FBGraph.Answer(method, query, formData, FBGraph.SessionUser);
		FBResult result;
		if (answer.IsPicture)
		{
			Texture2D picture = new Texture2D(1, 1);
			picture.LoadImage(FBGraph.BlankPicture);
			result = new FBResult(null, null, picture);
		}
		else
		{
			result = new FBResult(answer.Text, answer.Error, null);
		}
		if (answer.Error != null)
			Debug.Log("Facebook stand-in: " + method + " " + query + " -> " + answer.Error);
		if (callback != null)
			callback(result);
	}

	// Creates one request per recipient and answers "request=<id>&to[0]=<id>&to[1]=<id>...", the dialog's
	// answer. With to null the dialog lets the user pick: the stand-in picks every friend it offers, i.e.
	// friends without the game when filters is "app_non_users" or data is an invite ("type:invite..."),
	// else friends with the game; minus excludeIds, at most maxRecipients. Nobody to pick answers
	// {"cancelled":true}, as a closed dialog does (so does every dialog while FBStandIn.CancelDialogs is set).
	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		GraphUser me = FBGraph.SessionUser;
		FBResult result;
		if (FBGraph.Offline)
		{
			result = new FBResult(string.Empty, OfflineError, null);
		}
		else if (me == null)
		{
			result = new FBResult(string.Empty, "Facebook stand-in: AppRequest needs a logged-in user", null);
		}
		else
		{
			List<string> recipients = to != null ? ListedRecipients(to) : PickedRecipients(me, filters, excludeIds, data);
			if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
				recipients = recipients.GetRange(0, maxRecipients.Value);

			if (recipients.Count == 0 || FBStandIn.CancelDialogs)
			{
				result = new FBResult("{\"cancelled\":true}", null, null);
			}
			else
			{
				string requestId = FBGraph.NextId();
				string text = "request=" + requestId;
				for (int i = 0; i < recipients.Count; i++)
				{
					FBStandIn.Request request = new FBStandIn.Request();
					request.Id = requestId + "_" + recipients[i];
					request.From = me.Id;
					request.To = recipients[i];
					request.Data = data;
					request.Message = message;
					request.CreatedTime = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'");
					FBGraph.AddRequest(request);
					text += "&to[" + i + "]=" + recipients[i];
				}
				result = new FBResult(text, null, null);
			}
		}
		Debug.Log("Facebook stand-in: AppRequest \"" + message + "\" data " + data + " -> " + (result.Error ?? result.Text));
		if (callback != null)
			callback(result);
	}

	// Logged and kept (FBStandIn.FeedPosts); answers the new post's id.
	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		GraphUser me = FBGraph.SessionUser;
		FBResult result;
		if (FBGraph.Offline)
		{
			result = new FBResult(string.Empty, OfflineError, null);
		}
		else if (me == null)
		{
			result = new FBResult(string.Empty, "Facebook stand-in: Feed needs a logged-in user", null);
		}
		else
		{
			FBStandIn.FeedPost post = new FBStandIn.FeedPost();
			post.To = string.IsNullOrEmpty(toId) ? me.Id : toId;
			post.Id = post.To + "_" + FBGraph.NextId();
			post.LinkName = linkName;
			post.LinkCaption = linkCaption;
			post.LinkDescription = linkDescription;
			FBGraph.AddFeedPost(post);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["post_id"] = post.Id;
			result = new FBResult(Json.Serialize(answer), null, null);
		}
		Debug.Log("Facebook stand-in: Feed to " + toId + " \"" + linkName + "\" -> " + (result.Error ?? result.Text));
		if (callback != null)
			callback(result);
	}

	// The ids given, skipping empty slots and ids not in the graph.
	private static List<string> ListedRecipients(string[] to)
	{
		List<string> recipients = new List<string>();
		foreach (string id in to)
		{
			if (string.IsNullOrEmpty(id) || recipients.Contains(id))
				continue;
			if (FBGraph.FindUser(id) == null)
			{
				Debug.LogWarning("Facebook stand-in: AppRequest to unknown user " + id + " skipped");
				continue;
			}
			recipients.Add(id);
		}
		return recipients;
	}

	private static List<string> PickedRecipients(GraphUser me, string filters, string[] excludeIds, string data)
	{
		bool nonUsers = filters == "app_non_users" || (data != null && data.StartsWith("type:invite"));
		List<string> recipients = new List<string>();
		foreach (GraphUser friend in FBGraph.Friends(me))
		{
			if (friend.Installed == nonUsers)
				continue;
			if (excludeIds != null && Array.IndexOf(excludeIds, friend.Id) >= 0)
				continue;
			recipients.Add(friend.Id);
		}
		return recipients;
	}
}
