using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Small Facebook helpers shared by the social screens: profile picture URLs and textures, user
/// names from the Graph API, and reading Graph and dialog answers.
/// </summary>
public class FBUtil {

	public delegate void TextureCallback(Texture texture);

	private static readonly string GRAPH_URL = "https://graph.facebook.com";

	// Pictures already loaded, by picture path, for callers that ask for the cache.
	private static Dictionary<string, Texture> _pictureCache = new Dictionary<string, Texture>();

	/// <summary>
	/// The Graph path of a user's profile picture, e.g. "/123/picture?width=128&height=128". It is
	/// used as is with FB.API, and after GRAPH_URL with WWW.
	/// </summary>
	public static string GetPictureURL(string facebookID, int width, int height, string type = null) {
		string url = "/" + facebookID + "/picture?width=" + width + "&height=" + height;
		if(type != null && type != string.Empty) {
			url += "&type=" + type;
		}
		return url;
	}

	/// <summary>
	/// Coroutine: loads the picture with WWW and hands the texture to the callback. Nothing is
	/// handed on when the load fails. With useCache, a picture loaded before is handed on at once.
	/// </summary>
	public static IEnumerator GetPictureTexture(string facebookID, int width, int height, string type, bool useCache, TextureCallback callback) {
		string url = GetPictureURL(facebookID, width, height, type);
		if(useCache && _pictureCache.ContainsKey(url)) {
			callback(_pictureCache[url]);
			yield break;
		}

		WWW www = new WWW(GRAPH_URL + url);
		yield return www;

		if(www.error != null && www.error != string.Empty) {
			Debug.LogWarning("FBUtil : picture of " + facebookID + " not loaded: " + www.error);
			yield break;
		}
		Texture texture = www.texture;
		if(useCache) {
			_pictureCache[url] = texture;
		}
		callback(texture);
	}

	/// <summary>
	/// Coroutine: asks the Graph API for a user's name and hands it to the callback. Nothing is
	/// handed on when the answer has no name.
	/// </summary>
	public static IEnumerator GetUserName(string facebookID, System.Action<string> callback) {
		WWW www = new WWW(GRAPH_URL + "/" + facebookID + "?fields=name&access_token=" + FB.AccessToken);
		yield return www;

		Dictionary<string, object> user = Json.Deserialize(www.text) as Dictionary<string, object>;
		object name;
		if(user == null || !user.TryGetValue("name", out name)) {
			Debug.LogWarning("FBUtil : no name for " + facebookID + ": " + www.text);
			yield break;
		}
		callback(name.ToString());
	}

	/// <summary>
	/// The "data" list of a Graph scores answer; empty when the answer has none.
	/// </summary>
	public static List<object> DeserializeScores(string response) {
		return getDataList(response);
	}

	/// <summary>
	/// The "data" list of a Graph friends answer; empty when the answer has none.
	/// </summary>
	public static List<object> DeserializeJSONFriendsList(string response) {
		return getDataList(response);
	}

	/// <summary>
	/// The true/false fields of a dialog answer, e.g. {"cancelled":true} gives cancelled = true. An
	/// answer that is not a JSON object, such as "request=1&to[0]=2", gives an empty dictionary.
	/// </summary>
	public static Dictionary<string, bool> getFbResultString(string result) {
		Dictionary<string, bool> resultDict = new Dictionary<string, bool>();
		Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
		if(json == null) {
			return resultDict;
		}
		foreach(KeyValuePair<string, object> pair in json) {
			if(pair.Value is bool) {
				resultDict[pair.Key] = (bool)pair.Value;
			}
		}
		return resultDict;
	}

	private static List<object> getDataList(string response) {
		Dictionary<string, object> json = Json.Deserialize(response) as Dictionary<string, object>;
		object data;
		if(json != null && json.TryGetValue("data", out data) && data is List<object>) {
			return (List<object>)data;
		}
		return new List<object>();
	}
}
