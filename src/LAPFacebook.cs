/*
 * Wraps the Facebook SDK for the game: login and a local guest toggle, feed posts, app requests
 * that send hearts and invites, and friend score ranking. Start calls FB.Init. Its callback,
 * setInit, either shows the login and play buttons or runs startLogin, which fetches the profile
 * picture and name, checks pending app requests, loads user data and lists friends who have not
 * installed the app. Ranking runs in stages: a Graph scores request, then a Parse UserData query
 * whose continuation sets a flag, and then Update, which runs sortRank on the next frame. Results
 * go into other singletons such as LAPPlayerInfo, LAParse and LAPAppRequestsController, not back
 * to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Parse;

public class LAPFacebook : Singleton<LAPFacebook> {

	/// <summary>
	/// Raised at the end of checkAppreqCallback, after the request list has been loaded; resetEvent
	/// drops every subscriber at once.
	/// </summary>
	public delegate void checkAppreqCallbackEvent();
	public event checkAppreqCallbackEvent onCheckAppreqCallbackEvent;
	
	/// <summary>
	/// Filled from the "name" field requested in startLogin. It stays null until that request
	/// returns, and concatenation then prints it as empty text.
	/// </summary>
	private string _myName;

	public string myName {
		get { return _myName; }
		set { _myName = value; }
	}

	/// <summary>
	/// Set by logoutFB and cleared by loginFB and Start.
	/// </summary>
	private bool _isPlayByGuest;

	public bool isPlayByGuest {
		get { return _isPlayByGuest; }
		set { _isPlayByGuest = value; }
	}

	private bool _isLogOut;

	public bool isLogOut {
		get { return _isLogOut; }
		set { _isLogOut = value; }
	}

	/// <summary>
	/// Fallbacks read by accessTokenReq and myUserId only when the SDK reports empty values.
	/// </summary>
	private string _hardcodeUserIdStr = string.Empty;
	private string _hardcodeAcTokenStr = string.Empty;

	public bool IncludeFeedProperties;
	
	/// <summary>
	/// Gives a query-string suffix for Graph paths. When FB.AccessToken is non-empty the result is
	/// empty; otherwise it is "&amp;access_token=" plus the fallback token, or empty if there is
	/// none.
	/// </summary>
	public string accessTokenReq {
		get {
			if(FB.AccessToken != string.Empty) {
				return string.Empty;
			} else if(_hardcodeAcTokenStr != null && _hardcodeAcTokenStr != string.Empty) {
				return "&access_token=" + _hardcodeAcTokenStr;
			} else {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Prefers FB.UserId, then the fallback id, otherwise empty. isLoggedIn treats empty as logged
	/// out.
	/// </summary>
	public string myUserId {
		get {
			if(FB.UserId != string.Empty) {
				return FB.UserId;
			} else if(_hardcodeUserIdStr != string.Empty) {
				return _hardcodeUserIdStr;
			} else {
				return string.Empty;
			}
		}
	}

	public void callFBFeed() {
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			Debug.Log(r.Text);
		};
		FB.Feed(string.Empty,"https://www.facebook.com/LostAlienGame","Let's play with me!",string.Empty,"I'm playing Lost Alien Puzzle",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,null,callback);
	}

	/// <summary>
	/// The score is put into the message text; for example, 1200 gives "... have new hi-score 1200
	/// !! ...".
	/// </summary>
	public void callFBToPostScore(int score) {
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			Debug.Log("[Text]: "+r.Text);
			Debug.Log("[Error]: "+r.Error);
		};
		FB.Feed(string.Empty,"https://www.facebook.com/LostAlienGame","Hey! "+_myName+" have new hi-score "+score+" !!. Let's play with me!",string.Empty,"I'm playing LostAlien Puzzle",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,null,callback);
	}

	/// <summary>
	/// A null callback is passed, so the result of this post is never seen.
	/// </summary>
	public void callFBLongTimeToPlay() {
		FB.Feed(string.Empty,"https://www.facebook.com/LostAlienGame",_myName+" back to play Lost Alien Puzzle!","It's fun!","Let's play with me.",string.Empty,
			string.Empty,"longtimetoplay",string.Empty,string.Empty,null,null);
	}

	public string FeedToId = string.Empty;
	public string FeedLink = "www.facebook.com/PribeZo";
	public string FeedLinkName = "Let's play with me!";
	public string FeedLinkCaption = string.Empty;
	public string FeedLinkDescription = "I'm playing Lost Alien Puzzle";
	public string FeedPicture = string.Empty;
	public string FeedMediaSource = string.Empty;
	public string FeedActionName = string.Empty;
	public string FeedActionLink = string.Empty;
	public string FeedReference = string.Empty;

	/// <summary>
	/// friendId is passed as the first argument, so the post targets that friend rather than the
	/// player's own feed.
	/// </summary>
	public void callFBToFriendWall(string friendId) {
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			Debug.Log("[Text]: "+r.Text);
			Debug.Log("[Error]: "+r.Error);
		};
		FB.Feed(friendId,"https://www.facebook.com/LostAlienGame","It's Link name id = "+friendId,"link caption","It's linkDescription",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,null,callback);
	}

	private string userIdStr = "userId: ";

	/// <summary>
	/// Parse score for each Facebook id, rebuilt in sortRank. When an id appears twice, its first
	/// score is kept.
	/// </summary>
	private Dictionary<string,int> _friendIdToScoreDic = new Dictionary<string,int>();
	/// <summary>
	/// Groups ids by score so that tied friends are emitted together when sortRank walks the sorted
	/// scores.
	/// </summary>
	private Dictionary<int,List<string>> _scoreFriendToFriendIdListDic = new Dictionary<int,List<string>>();

	/// <summary>
	/// Holds one entry per Parse row, duplicates included; sortRank sorts it in descending order.
	/// </summary>
	private List<int> _friendScoreList = new List<int>();

	/// <summary>
	/// Ids from the latest Graph scores response, in response order; sortRank uses them to fill
	/// ranking slots that Parse did not fill.
	/// </summary>
	private List<string> _rankFriendsIdList 					= new List<string>();
	/// <summary>
	/// Name cache filled by setRankCallback. An existing entry is never overwritten.
	/// </summary>
	private Dictionary<string,string> _idToName = new Dictionary<string,string>();

	/// <summary>
	/// Copies LAPSendHeartControl's id list into an array. An empty list gives an empty array.
	/// </summary>
	public void callFBToFindFriendSendReq() {
		if(!instance.isLoggedIn()) {
			return;
		}
		string[] userIdList = new string[0];
		if(Singleton<LAPSendHeartControl>.instance.userIdSendHeartList.Count > 0) {
			userIdList = new string[Singleton<LAPSendHeartControl>.instance.userIdSendHeartList.Count];
			int count = 0;
			foreach(string id in Singleton<LAPSendHeartControl>.instance.userIdSendHeartList) {
				userIdList[count] = id;
				count++;
			}
		}
		// The ids go in the fourth argument, the SDK's excludeIds slot, not the recipient slot,
		// and the recipient slot is null. Any non-empty result text is handed to
		// LAPSendHeartControl; cancellation is not checked here.
		FB.AppRequest("Request Heart", null, string.Empty, userIdList, null, "type:sendback,obj:heart",string.Empty, delegate(FBResult r) {
				if(r.Text != string.Empty) {
					Debug.Log("in r.Text != null r.Text ="+r.Text);
					Singleton<LAPSendHeartControl>.instance.addSetIdListForAddLAParse(r.Text);
				}
			});
	}

	/// <summary>
	/// The data string "type:send,obj:heart" is what checkAppreqCallback later matches on the
	/// receiving side.
	/// </summary>
	public void callFBToSendReq(string userId,LAPFacebookData fbData) {
		string[] userIdList = new string[]{userId};
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			bool isCancelled = false;
			FBUtil.getFbResultString(r.Text).TryGetValue("cancelled", out isCancelled);
			// The counter and the Parse bookkeeping change only when the dialog returned text and
			// "cancelled" is absent or false.
			if(r.Text != string.Empty && !isCancelled) {
				fbData.callInvokeToCount();
				Singleton<LAPSendHeartControl>.instance.addIdListToStringforAddLAParse(userId);
			}
			Debug.Log("[Text]: "+r.Text);
		};
		FB.AppRequest("title",userIdList,string.Empty,null,null,"type:send,obj:heart",string.Empty,callback);
	}
	
	public void callFBToSendReq(string userId) {
		string[] userIdList = new string[]{userId};
		Facebook.FacebookDelegate callback = logAppRequestResult;
		FB.AppRequest("title",userIdList,string.Empty,null,null,"type:send,obj:heart",string.Empty,callback);
	}

	public void callFBToSendReqBack(string userId) {
		string[] userIdList = new string[]{userId};
		Facebook.FacebookDelegate callback = logAppRequestResult;
		FB.AppRequest("sendback",userIdList,string.Empty,null,null,"type:sendback,obj:heart",string.Empty,callback);
	}

	/// <summary>
	/// Ids are deduplicated through a HashSet, so for example ["a","b","a"] gives a two-slot array.
	/// The order of the array follows the set's enumeration.
	/// </summary>
	public void callFBToSendReqBackAllSelect(List<string> userIdList) {
		HashSet<string> userIdHashset = new HashSet<string>();
		int count = 0;
		foreach(string id in userIdList) {
			userIdHashset.Add(id);
		}
		string[] newUserIdList = new string[userIdHashset.Count];
		foreach(string id in userIdHashset) {
			Debug.Log("[[add id count]]");
			newUserIdList[count] = id;
			count++;
		}
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			logAppRequestResult(r);
		};
		FB.AppRequest("sendback",newUserIdList,string.Empty,null,null,"type:sendback,obj:heart",string.Empty,callback);
	}

	private void logAppRequestResult(FBResult r) {
		Debug.Log("[r]: "+r);
		Debug.Log("[Text]: "+r.Text);
		Debug.Log("[Error]: "+r.Error);
	}

	/// <summary>
	/// Posts an Open Graph action under the current user id. loginCallback calls it only after an
	/// interactive login succeeds.
	/// </summary>
	private void callActionFirstPlay() {

		Debug.Log("LAPFacebook : callActionFirstPlay");

		Dictionary<string,string> param = new Dictionary<string,string>();
		param["profile"] = "YOUR_FACEBOOK_PROFILE_ID";
		FB.API("/"+myUserId+"/lostalienpuzzletest:firsttimeplay",Facebook.HttpMethod.POST,delegate(FBResult r) {
			Debug.Log(r.Text);
		},param);
	}

	private string _caches;
	public string caches { get { return _caches; } set { _caches = value; }}

	/// <summary>
	/// Found by name in Awake and toggled to show login, guest play or loading state.
	/// </summary>
	private GameObject _facebookBT;
	private GameObject _playBT;
	private GameObject _loadingUi;

	private Texture _myProfileTexture;

	private string _urlAvatar = string.Empty;

	/// <summary>
	/// Rebuilt on every scoreCallback and keyed by user id, so a repeated id in one response makes
	/// Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, object> _scoresDic;

	private bool _isLoadFriendScoreFinish;

	public bool isLoadFriendScoreFinish {
		get { return _isLoadFriendScoreFinish; }
		set { _isLoadFriendScoreFinish = value; }
	}

	/// <summary>
	/// Stops overlapping score requests; it is cleared only when scoreCallback runs.
	/// </summary>
	private bool _loadingFriendsAndRankingScore = false;
	private bool _isInSetFriendRanking = false;
	IEnumerable<ParseObject> _friendsParseObjList;

	public bool loadingFriendsAndRankingScore {
		get { return _loadingFriendsAndRankingScore; }
	}
	
	/// <summary>
	/// Does nothing while an earlier request is still waiting for setRankCallback.
	/// </summary>
	public void saveFriendRanking() {
		if(_isInSetFriendRanking) {
			return; 
		}
		Debug.Log("savefriendranking");
		_isInSetFriendRanking = true;
		FB.API("/app/scores?fields=score,user.limit(50)" + accessTokenReq, Facebook.HttpMethod.GET, setRankCallback);
	}

	private List<object> _friendsList;

	/// <summary>
	/// Clears the in-flight flag first, so a failure later in parsing does not block the next
	/// saveFriendRanking. _rankFriendsIdList is rebuilt in response order. When isUseParse is false
	/// the method stops here, so sortRank never runs and no top rank is saved.
	/// </summary>
	private void setRankCallback(FBResult respones) {
		
		_isInSetFriendRanking = false;
		
		Dictionary<string, object> scoresList = new Dictionary<string, object>();
		
		_friendsList = FBUtil.DeserializeScores(respones.Text);
		_rankFriendsIdList.Clear();
		
		foreach(object scoreEntry in _friendsList) {
			Dictionary<string, object> response = (Dictionary<string, object>)scoreEntry;	
			Dictionary<string, object> user = (Dictionary<string, object>)response["user"];
			
			// Dictionary.Add throws if the response repeats a user id.
			scoresList.Add((string)user["id"], response);
			
			var friendId = user["id"].ToString();
			
			_rankFriendsIdList.Add(friendId);	
			
			if(!_idToName.ContainsKey(friendId)) {
				_idToName.Add(friendId, user["name"].ToString());
			}
		}

		if(Singleton<LAParse>.instance.isUseParse)
		{
			// Limits the rows to the current season and to friends returned by the Graph request.
			var seasonSlug = Singleton<LAPPlayerInfo>.instance.getSeasonSlug();
			var query = ParseObject.GetQuery("UserData")
				.WhereEqualTo("SeasonSlug", seasonSlug)
				.WhereContainedIn("FBId", _rankFriendsIdList);
			
			// The continuation does not call sortRank itself; it stores the rows and sets a flag
			// for Update to act on.
			query.FindAsync().ContinueWith(t => 
				{
					_friendsParseObjList = t.Result;
					_isGetRankFinished = true;
				});
		}
	}
	private bool _isGetRankFinished = false;
	/// <summary>
	/// Builds the friend ranking from the Parse rows. Example: rows A=300, B=500, C=300 give the
	/// sorted scores [500,300,300] and the groups {500:[B],300:[A,C]}. The walk emits B, then A and
	/// C; the second 300 adds nothing new. If the player is C, rank becomes IndexOf(300)+1 = 2, so
	/// tied friends share the rank of the first occurrence of their score.
	/// </summary>
	private void sortRank() {

		Debug.Log("sortRank");
		// Rebuilt from this load alone, so scores from an earlier load do not stay in the ranking.
		_friendIdToScoreDic.Clear();
		_scoreFriendToFriendIdListDic.Clear();
		_friendScoreList.Clear();
		
		foreach(ParseObject p in _friendsParseObjList)
		{
			int parseScore = 0;
			string parseFBId = string.Empty;
			
			if(p.ContainsKey("Score")) { parseScore = p.Get<int>("Score"); }
			if(p.ContainsKey("FBId")) { parseFBId = p.Get<string>("FBId"); }
			
			if(parseFBId != string.Empty) {
				
				if(!_friendIdToScoreDic.ContainsKey(parseFBId)) {
					_friendIdToScoreDic.Add(parseFBId,parseScore);
				}
				
				if(_scoreFriendToFriendIdListDic.ContainsKey(parseScore)) {
					_scoreFriendToFriendIdListDic[parseScore].Add(parseFBId);
				} else {
					List<string> idList = new List<string>();
					idList.Add(parseFBId);
					_scoreFriendToFriendIdListDic.Add(parseScore,idList);
				}	
				
				_friendScoreList.Add(parseScore);
				Singleton<LAPPlayerInfo>.instance.setFriendSort();
				
			}
		}
		
		// Sorting and then reversing gives descending order.
		_friendScoreList.Sort();
		_friendScoreList.Reverse();
		
		var resList = new List<string>();
		foreach(int score in _friendScoreList) {
			// The check is strict and runs before a whole tie group is added, so resList can end
			// longer than MAX_RANKING_LIST.
			if(resList.Count > LAPSetting.MAX_RANKING_LIST) {
				break;
			}
			
			if(!_scoreFriendToFriendIdListDic.ContainsKey(score)) {
				continue;
			}
			
			List<string> fbIdList = _scoreFriendToFriendIdListDic[score];
			
			foreach(string id in fbIdList) {
				if(!resList.Contains(id)) {
					resList.Add(id);
				}
				
				if(id == myUserId) {
					Singleton<LAPPlayerInfo>.instance.rank = _friendScoreList.IndexOf(score) + 1;
				}
			}
		}
		// Graph friends who have no Parse row this season fill the remaining places, in response
		// order.
		if(_rankFriendsIdList != null) {
			foreach(string id in _rankFriendsIdList) {
				if(resList.Contains(id)) {
					continue;
				}
				
				resList.Add(id);
				if(resList.Count > LAPSetting.MAX_RANKING_LIST) {
					break;
				}		
			}
		} else {
			Debug.LogWarning("_friendIdList is null");
		}
		
		List<string> newRankIdList = new List<string>();
		List<string> newRankNameList =  new List<string>();
		
		// Takes at most the top three. A name is added only when it is cached, so the name list
		// can be shorter than the id list.
		for(int i=0; i< 3 && i < resList.Count; i++) {
			if(resList[i] != null) {
				newRankIdList.Add(resList[i]);
				if(_idToName.ContainsKey(resList[i])) {
					newRankNameList.Add(_idToName[resList[i]]);
				}
			}
		}
		
		// Saved as ids, then ";", then names. For example, ids 1,2,3 named X,Y,Z give
		// "1,2,3;X,Y,Z".
		if(newRankIdList.Count > 0) {
			string rankIdsStr = string.Empty;
			foreach(string s in newRankIdList) {
				if(rankIdsStr != string.Empty) {
					rankIdsStr += ",";
				}
				rankIdsStr += s;
			}
			
			string rankNamesStr = string.Empty;
			foreach(string s in newRankNameList) {
				if(rankNamesStr != string.Empty) {
					rankNamesStr += ",";
				}
				rankNamesStr += s;
			}
			Debug.Log("SAVE RANK FROM SAVERANK()");
			Singleton<LAParse>.instance.saveTopRank(rankIdsStr+";"+rankNamesStr);
		}
	}
	/// <summary>
	/// Start disables the component and setInit enables it, so this polling begins only after
	/// FB.Init has called back.
	/// </summary>
	void Update() {
		if(_isGetRankFinished) {
			_isGetRankFinished = false;
			sortRank();
		}
	}
	public void loadFriendsAndRankingScore() {
		if(_loadingFriendsAndRankingScore) {
			return;
		}
		_loadingFriendsAndRankingScore = true;
		
		// Uses the same Graph query as saveFriendRanking, with the result going to scoreCallback.
		FB.API("/app/scores?fields=score,user.limit(50)" + accessTokenReq, Facebook.HttpMethod.GET, scoreCallback);
		
	}
	
	/// <summary>
	/// Pushes every score entry into LAPPlayerInfo and starts a 128x128 picture download for each
	/// friend. When Parse is in use, loading continues in LAParse.loadFriendScore. Otherwise the
	/// finish flag is set here, and ranking slots are set up 0.5 seconds later if the ranking
	/// screen is showing and not yet filled.
	/// </summary>
	private void scoreCallback(FBResult respones) {
		
		_loadingFriendsAndRankingScore = false;
		
		_scoresDic = new Dictionary<string, object>();
		
		List<object> scoresList = FBUtil.DeserializeScores(respones.Text);
		
		foreach(object score in scoresList) {
			
			Dictionary<string, object> res = (Dictionary<string, object>)score;
			Dictionary<string, object> user = (Dictionary<string, object>)res["user"];
			_scoresDic.Add((string)user["id"], res);
			string id = user["id"].ToString();
			
			Singleton<LAPPlayerInfo>.instance.addFriendIdList(id);
			Singleton<LAPPlayerInfo>.instance.addFriendIdToName(id,user["name"].ToString());
			Singleton<LAPPlayerInfo>.instance.addFriendIdToScoreFBDic(id,int.Parse(res["score"].ToString()));
			
			// id is declared inside the loop body, so each lambda captures its own id and each
			// texture is stored under the right friend.
			FBUtil.TextureCallback txtCb = (Texture t) => {
				Singleton<LAPPlayerInfo>.instance.addToFbIdToTextureDic(id,t);
			};
			
			StartCoroutine(FBUtil.GetPictureTexture(id, 128, 128, null, true, txtCb));

			// Without Parse, the high score becomes the larger of the saved value and the Graph
			// value. For example, saved 800 and Graph 1000 give 1000; saved 1200 and Graph 1000
			// give 1200.
			if(!Singleton<LAParse>.instance.isUseParse && id == myUserId) {
				if(Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HIGHSCORE) < int.Parse(res["score"].ToString())) {
					Singleton<LAPPlayerInfo>.instance.highScore = int.Parse(res["score"].ToString());	
				} else {
					Singleton<LAPPlayerInfo>.instance.highScore = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HIGHSCORE);
				}
			}

			Singleton<LAPPlayerInfo>.instance.setFriendSort();
		}
		
		if(Singleton<LAParse>.instance.isUseParse) {
			Singleton<LAParse>.instance.loadFriendScore(Singleton<LAPPlayerInfo>.instance.friendIdList);
		} else {
			_isLoadFriendScoreFinish = true;
			
			if(	Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN 
			&&	Singleton<LAPRankingSlotController>.instance.isFinishSetRankingSlot == false)
			{
				Invoke("invokeSetRankingSlot",0.5f);
			}
		}
	}
	
	/// <summary>
	/// Called by name through Invoke, so renaming it breaks the delayed call.
	/// </summary>
	void invokeSetRankingSlot() {
		Singleton<LAPRankingSlotController>.instance.setupRankingSlot();
	}
	
	public string getUrlAvatar()
	{
		return _urlAvatar;
	}

	public Texture getAvatar() {
		return _myProfileTexture;
	}


	public void loginFB()
	{
		// After logoutFB, the next login call only clears the logout and guest flags and makes no SDK
		// call. The SDK session is never closed, so this is a local toggle between guest and
		// logged-in play.
		if(_isLogOut) {
			_isLogOut = false;
			_isPlayByGuest = false;
			Debug.Log("LAPFacebook : fake log in");
			return;
		} else {
			Debug.Log("LAPFacebook : loginFB()");

			_isPlayByGuest = false;

			// The result arrives in loginCallback, which starts the profile loading only if
			// isLoggedIn passes.
			FB.Login("email,publish_actions", loginCallback);
		}


	}
	
	public void logoutFB()
	{
		Debug.Log("LAPFacebook : logoutFB");
		_isLogOut = true;
		_isPlayByGuest = true;
	}

	/// <summary>
	/// No recipients are given, so the player picks friends in the dialog. A non-empty,
	/// non-cancelled result goes to sendInviteCallback.
	/// </summary>
	public void sendFriendInvite() {
		if(!instance.isLoggedIn()) {
			return;
		}
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			if(r.Text != string.Empty) {
				Dictionary<string,bool> resultDict = FBUtil.getFbResultString(r.Text);
				Debug.Log(resultDict);
				bool isCancelled = false;
				resultDict.TryGetValue("cancelled", out isCancelled);
				Debug.Log("r.Text ="+r.Text);
				if(!isCancelled) {
					sendInviteCallback();
				}
			}
		};
		FB.AppRequest("Invite",null,string.Empty,null,null,"type:invite,obj:invite",string.Empty,callback);
	}

	public void sendSelectFriendInvite(string id) {
		if(!instance.isLoggedIn()) {
			return;
		}
		string[] userIdList = new string[1];
		userIdList[0] = id;
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			if(r.Text != string.Empty) {
				Debug.Log("send invite to userId");
			}
		};
		FB.AppRequest("invite",userIdList,string.Empty,null,null,"type:invite,obj:invite",string.Empty,callback);
	}

	public void sendSelectFriendsInvite(List<string> idList) {
		if(!instance.isLoggedIn()) {
			return;
		}
		// One slot for each id, repeated ids once, so no slot is left null.
		string[] userIdList = idList.Distinct().ToArray();
		Facebook.FacebookDelegate callback = delegate(FBResult r) {
			Dictionary<string,bool> resultDict = FBUtil.getFbResultString(r.Text);
			Debug.Log(resultDict);
			bool isCancelled = false;
			resultDict.TryGetValue("cancelled", out isCancelled);
			Debug.Log("r.Text ="+r.Text);
			if(r.Error == null && !isCancelled) {
				// This bonus is added every time the dialog is sent (no error, not cancelled).
				// sendInviteCallback, by contrast, grants it only once, guarded by everInvite.
				Singleton<LAPPlayerInfo>.instance.myCrystal += LAPSetting.INVITE_CRYSTAL_BONUS;
				if(Singleton<PopUp>.instance != null) {
					Singleton<RankingScreen>.instance.hideInviteG();
				}
			}
		};
		FB.AppRequest("invite",userIdList,string.Empty,null,null,"type:invite,obj:invite",string.Empty,callback);
	}

	/// <summary>
	/// The everInvite flag limits this grant to once. It also sets hasBuyCoin and saves the flag
	/// through LAParse.
	/// </summary>
	public void sendInviteCallback() {
		if(!Singleton<LAPPlayerInfo>.instance.everInvite) {
			Singleton<LAStoreKit>.instance.hasBuyCoin = true;
			Singleton<LAPPlayerInfo>.instance.myCrystal += LAPSetting.INVITE_CRYSTAL_BONUS;
			Singleton<LAParse>.instance.saveEverInvite(true);
		}
	}

	/// <summary>
	/// FB.Init's completion callback. It enables the component so Update polling starts. If the
	/// player is logged in, it hides both buttons and starts loading the profile; otherwise it
	/// shows them. Either way it cancels the pending init timeout.
	/// </summary>
	private void setInit()
	{
		enabled = true;
		if (!isLoggedIn())
		{
			_facebookBT.SetActive(true);
			_playBT.SetActive(true);
			_loadingUi.SetActive(false);
			// show login button
		}
		else if(isLoggedIn())
		{
			_playBT.SetActive(false);
			_facebookBT.SetActive(false);
			startLogin();
		}
		else
		{
			_playBT.SetActive(true);
			_facebookBT.SetActive(true);
			_loadingUi.SetActive(false);
		}
		CancelInvoke("timeOutInitFB");
	}
	
	/// <summary>
	/// A time scale of 0 freezes the game while it is hidden, and 1 resumes it.
	/// </summary>
	void onHideUnity(bool isGameShown) {
		if (!isGameShown) {
			//pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			//start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public bool isLoggedIn()
	{
		// For example, if the SDK reports logged in but the user id is "0" or empty, this returns
		// false.
		return FB.IsLoggedIn && myUserId.Length > 0 && myUserId != "0";
	}
	
	// Awake function from Unity's MonoBehavior
	void Awake() {
		// GameObject.Find returns only active objects, so these three must be active at Awake;
		// Start and setInit use them without null checks.
		_facebookBT = GameObject.Find("FacebookBT");
		_playBT = GameObject.Find("playBT");
		_loadingUi = GameObject.Find("loadingUi");
	}

	/// <summary>
	/// Disables the component until setInit runs and hides both buttons during init. The fallback
	/// runs after 20 seconds when online, or at once when offline.
	/// </summary>
	void Start() {
		enabled = false;
		_isPlayByGuest = false;

		_playBT.SetActive(false);
		_facebookBT.SetActive(false);
		
		FB.Init(setInit, onHideUnity);
		
		if(Singleton<LANetWork>.instance.isConnectedToInternet) {
			Invoke("timeOutInitFB",20.0f);
		} else {
			timeOutInitFB();
		}
	}
	
	/// <summary>
	/// If no login has happened, it offers guest play by showing the play button and hiding the
	/// Facebook button. CancelInvoke also stops a pending timer when this runs directly.
	/// </summary>
	private void timeOutInitFB() {
		if(!isLoggedIn())
		{
			if(_playBT)
			{
				_playBT.SetActive(true);
			}
			if(_facebookBT)
			{
				_facebookBT.SetActive(false);
			}	
			_loadingUi.SetActive(false);
		}	
		CancelInvoke("timeOutInitFB");
	}

	/// <summary>
	/// Starts independent requests whose callbacks finish in any order. The profile picture
	/// callback is the one that changes screens, so navigation does not wait for the name or for
	/// the app requests.
	/// </summary>
	public void startLogin() {
		userIdStr += myUserId;
		
		// Asks for a 100x100 picture; profilePictureCallback stores the texture and the id field.
		FB.API(FBUtil.GetPictureURL(myUserId, 100, 100), Facebook.HttpMethod.GET, profilePictureCallback);
		
		FB.API("/" + myUserId + "?fields=name" + accessTokenReq, Facebook.HttpMethod.GET, delegate(FBResult r) {
			var json = Json.Deserialize(r.Text) as Dictionary<string, object>;
			if(json != null && json.ContainsKey("name"))
				_myName = json["name"].ToString();
		});

		callcheckAppreq();
		
		Singleton<LAPPlayerInfo>.instance.checkDay();
		Singleton<LAParse>.instance.loadMyUserData();
		getFriendNotInstalled(LAPSetting.INVITE_LIST_NUMBER,true);
	}
	
	/// <summary>
	/// On failure, it restores the login and play buttons so the player can retry or play as a
	/// guest.
	/// </summary>
	void loginCallback(FBResult result) {
		Debug.Log("LAPFacebook : loginCallback");
		
		Debug.Log(FB.UserId);
		
	    if (isLoggedIn()) {
            Debug.Log("LAPFacebook : loginCallback()"+ myUserId);
			
		  startLogin();
		  callActionFirstPlay();
        } else {
			
            Debug.Log("LAPFacebook : loginCallback()"+ myUserId);
            // if user dont accept, show login button again
			_playBT.SetActive(true);
			_facebookBT.SetActive(true);
			_loadingUi.SetActive(false);
        }
	}

	/// <summary>
	/// Set to true only at the end of getFriendCallback, so after the first fetch it stays true
	/// during later fetches.
	/// </summary>
	private bool _isGetFriendNotInstalledFinished = false;
	public bool isGetFriendNotInstalledFinished {
		get { return _isGetFriendNotInstalledFinished; }
	}

	/// <summary>
	/// Builds an FQL URL for friends with is_app_user 0. For example, limit 10 with random gives
	/// the query, then "+order+by+rand()+", "+LIMIT+10" and the token. A limit of 0 omits LIMIT.
	/// The list in LAPPlayerInfo is replaced before the request, so it stays empty until the
	/// response is parsed.
	/// </summary>
	public void getFriendNotInstalled(int limit=0,bool random = false) {

		Singleton<LAPPlayerInfo>.instance.friendNotInstalledIdList = new List<string>();
		string query = "https://graph.facebook.com/fql?q=";
		string getFriendQuery = "SELECT+uid,name,pic+FROM+user+WHERE+is_app_user+=+'0'+AND+uid+IN+(SELECT+uid2+FROM+friend+WHERE+uid1=me())";
		string isLimit = "+LIMIT+"+limit;
		string isRandom = "+order+by+rand()+" ;
		// Reads FB.AccessToken directly, without the accessTokenReq fallback.
		string accessToken = "&access_token="+FB.AccessToken;

		string reqBody = query+getFriendQuery;
		if(random) {
			reqBody+=isRandom;
		}
		if(limit > 0) {
			reqBody+=isLimit;
		}
		reqBody+=accessToken;
		
		WWW req = new WWW(reqBody);
		StartCoroutine(getFriendCallback(req));
	}

	/// <summary>
	/// Waits for the download and then adds each friend's uid and, when present, name to
	/// LAPPlayerInfo.
	/// </summary>
	private IEnumerator getFriendCallback(WWW www)
	{		
		yield return www;
		
		List<object> list = FBUtil.DeserializeJSONFriendsList(www.text);
		foreach(object friend in list) {
			// The serialize and deserialize round trip turns each entry into a string-keyed
			// dictionary that TryGetValue can read.
			string json = Json.Serialize(friend);
			Dictionary<string,object> tempDict = Json.Deserialize(json) as Dictionary<string,object>;
			object resTemp;
			if(tempDict.TryGetValue("uid",out resTemp)) {
				// ToString gives the uid and name as plain text (a string value has no JSON
				// quotes), in the same form as the ids from the Graph scores.
				string id = resTemp.ToString();
				Singleton<LAPPlayerInfo>.instance.friendNotInstalledIdList.Add(id);

				object nameObjTemp;
				if(tempDict.TryGetValue("name",out nameObjTemp)) {
					Singleton<LAPPlayerInfo>.instance.friendIdToName.Add(id,nameObjTemp.ToString());
				}
			}
		}
		_isGetFriendNotInstalledFinished = true;
	}

	public void resetEvent() {
		onCheckAppreqCallbackEvent = null;
	}

	/// <summary>
	/// Marks the request list as loading before the request, so waiters see that it is pending
	/// until checkAppreqCallback finishes.
	/// </summary>
	public void callcheckAppreq()
	{
		Singleton<LAPAppRequestsController>.instance.isLoadAppReqFinish = false;
		FB.API("/me/apprequests?" + accessTokenReq, Facebook.HttpMethod.GET, checkAppreqCallback);
	}

	/// <summary>
	/// Reads each request's "data" string and matches only the first comma-separated part. For
	/// example, "type:sendback,obj:heart" gives "type:sendback", then "sendback", and the request
	/// is added. "send" and "sendback" go to the same method, while "type:invite" and requests
	/// without data are skipped.
	/// </summary>
	void checkAppreqCallback(FBResult response) {

		Dictionary<string, object> res = Json.Deserialize(response.Text) as Dictionary<string,object>;

		object data;
		List<object> dataList = new List<object>();
		if(res != null && res.TryGetValue("data",out data)) {
			dataList = (List<object>)data;
		}

		foreach(object request in dataList) {

			Dictionary<string,object> reqDict = (Dictionary<string,object>)request;

			string id = reqDict["id"].ToString();
			//if data json
			if(reqDict.ContainsKey("data")) {	
				string[] dataArr=null;
				string dataStr = reqDict["data"].ToString();
				dataArr = dataStr.Split(',');
				string dataObj = dataArr[0];
				string prefix = "type:";
				if(dataObj.StartsWith(prefix)) {

					if(dataObj.Substring(prefix.Length) == "send") {
						Singleton<LAPAppRequestsController>.instance.addappReqIdSend(id,request);
					}
					else if(dataObj.Substring(prefix.Length) == "sendback") {
						Singleton<LAPAppRequestsController>.instance.addappReqIdSend(id,request);
					}
				}
			}
		}

		// The finish flag and the event fire even when the response is an error or has no "data"
		// key. In that case no request is added.
		Singleton<LAPAppRequestsController>.instance.isLoadAppReqFinish = true;
		if(onCheckAppreqCallbackEvent != null) {
			onCheckAppreqCallbackEvent();
		}

	}

	/// <summary>
	/// Stores the texture and the "id" field when they are present. It then changes screens even
	/// when the response has an error: the intro screen advances itself, and any other screen
	/// switches to ranking.
	/// </summary>
	void profilePictureCallback(FBResult response) {
		if(response.Error != null)
		{
			Debug.Log(response.Error);
		}
		
		if(response.Texture != null)
		{
			_myProfileTexture = response.Texture;
		}
		
		if(response.Text != null) {
			Dictionary<string, object> resArr = Json.Deserialize(response.Text) as Dictionary<string, object>;
			if(resArr != null && resArr.ContainsKey("id"))
				_urlAvatar = (string)resArr["id"];
		}

		if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.INTROSCREEN) {
			Singleton<IntroScreen>.instance.changeScreen();
		} else {
			Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.RANKINGSCREEN);
		}	
	}

}
