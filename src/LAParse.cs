/*
 * Syncs the player's record in the Parse "UserData" class, keyed by "FBId", with local game state,
 * and also fetches ads, one friend's row and ranking rows. Load methods start asynchronous queries
 * whose callbacks only store the result in a field and raise a load-finished flag. Update then
 * pairs each raised flag with its unset apply flag and runs the matching apply step once. Save
 * methods write into the cached _userDataPObj and save it. When nothing is cached, they look up
 * the player's row by FBId, or create one holding only the given fields, and cache it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class LAParse : Singleton<LAParse>
{
	/// <summary>
	/// Guard read first by each Parse-facing method; when false they return without querying or
	/// saving.
	/// </summary>
	private bool _isUseParse = true;
	/// <summary>
	/// Set by the first skill load in setUserData; after that, server skill levels are applied only
	/// while the current screen is not the skill-select screen.
	/// </summary>
	private bool _setSkillFirstTime = false;

	/// <summary>
	/// The player's cached UserData row. It is set by the load callback or by whichever save finds
	/// or creates the row first, and every later save writes to this same object.
	/// </summary>
	private ParseObject _userDataPObj;
	private ParseObject _friendDataPObj;
	/// <summary>
	/// The load flags are raised by query callbacks. The paired set/finish flags stop Update from
	/// applying one result twice, and a new load clears both.
	/// </summary>
	private bool _isfinishSetFriendData;
	private bool _isLoadFriendFinish;
	private bool _isLoadUserDataFinish;
	private bool _isfinishSetUserData;
    /// <summary>
    /// Column names used both when reading in setUserData and when saving below.
    /// </summary>
    public string KEY_CURRENT_SKILL_BONUS = "CurrentSkillBonus";
    public string KEY_FIRST_TIME_INVITE = "FirstTimeInvite";

	/// <summary>
	/// Result of loadAds; read by setupAdsList once _isLoadAdsFinish is raised.
	/// </summary>
	private IEnumerable<ParseObject> _adsList;
	private bool _isLoadAdsFinish;
	private bool _isSetAdsFinish;
	/// <summary>
	/// True while saveSendHeart waits on a lookup; calls arriving meanwhile stop after adding to
	/// _friendIdQList.
	/// </summary>
	private bool _isSavingSendHeart;

	private List<string> _friendIdQList = new List<string>();
	/// <summary>
	/// True while onSaveSkillLv drains the skill queue, so a nested saveSkillLv only enqueues.
	/// </summary>
	private bool _isSaving;

	/// <summary>
	/// Tells setFriendsScore whether the loaded rows are the global top list; a changed rank is
	/// saved only for friend rankings.
	/// </summary>
	private bool _isGlobalRanking = false;
	private IEnumerable<ParseObject> _friendsParseObjList;
	private bool _isLoadFriendsScoreFinish;
	private bool _isSetFriendsScoreFinish;
	private List<ParseObject> _tryFriendsParseObjList;

	/// <summary>
	/// Pending skill saves: the dictionary keeps the latest level per slug, and the list keeps
	/// first-request order. A repeated slug overwrites its level but keeps its place.
	/// </summary>
	private Dictionary<string, int> _skillSlugQDic = new Dictionary<string, int>();
	private List<string> _skillSlugQList = new List<string>();

	public bool isUseParse { get {return _isUseParse;}}
	/// <summary>
	/// Looks up the row whose FBId is the current Facebook id. A faulted query counts as no match:
	/// a new row with only FBId is created, saved and still passed to userDataCallBack. setUserData
	/// therefore sees defaults such as START_CRYSTAL and Rank 0.
	/// </summary>
	public void loadMyUserData()
	{
		if(!_isUseParse)
			return;

		// Clearing both flags lets Update apply the new result once the callback raises the load
		// flag.
		_isfinishSetUserData = false;
		_isLoadUserDataFinish = false;

		string userId = Singleton<LAPFacebook>.instance.myUserId;
	   	var query = ParseObject.GetQuery("UserData")
			                   .WhereEqualTo ("FBId", userId);

		query.FirstAsync ().ContinueWith (t => {
			ParseObject userDataIns = null;
			if(!t.IsFaulted)
				userDataIns = t.Result;

			//push new userData
			if(userDataIns == null)
			{
				userDataIns = new ParseObject("UserData");
				userDataIns.Add("FBId", userId);
				// The save is not awaited; the same object is cached right away, so later saves
				// write to it.
				userDataIns.SaveAsync();
			}
			userDataCallBack(userDataIns);
		});
	}

	/// <summary>
	/// Fetches one friend's row for the ranking screen. On a faulted query, an unsaved placeholder
	/// carrying only the requested FBId is passed on instead, so Update always has an object to
	/// hand over.
	/// </summary>
	public void LoadFriendData(string friendFbId)
	{
		if(!_isUseParse)
			return;
		_isfinishSetFriendData = false;
		_isLoadFriendFinish = false;
		var query = ParseObject.GetQuery("UserData")
			.WhereEqualTo ("FBId", friendFbId);
		
		query.FirstAsync ().ContinueWith (t => {
			// A friend with no row yet is shown with an empty row of that id.
			ParseObject emptyDataIns = new ParseObject("UserData");
			emptyDataIns.Add("FBId", friendFbId);
			friendCallBack(t.IsFaulted ? emptyDataIns : t.Result);
		});
	}
    
	/// <summary>
	/// Runs in the query continuation and only stores the row and raises the flag; the screen is
	/// updated later by Update.
	/// </summary>
	private void friendCallBack(ParseObject friendDataIns)
	{
		_friendDataPObj = friendDataIns;
		_isLoadFriendFinish = true;
	}


	//Parse
	private void userDataCallBack(ParseObject userDataIns)
	{
		// As with friendCallBack, nothing is applied here; Update calls setUserData once it sees
		// the flag.
		_userDataPObj = userDataIns;

		_isLoadUserDataFinish = true;
	}

	/// <summary>
	/// Copies the cached row into LAPPlayerInfo and the heart helper. If the row's FBId differs
	/// from the FB_ID pref, isUserChange makes the server values win. Otherwise Score, Exp and Lv
	/// take the server value only when it is higher than the saved pref. Example: pref highscore
	/// 500 and server Score 300 give 500 for the same user, but 300 after a user change.
	/// </summary>
	private void setUserData()
	{
		Debug.Log("[in setUserData]");
        bool isUserChange = false;
		// FBId is adopted into LAPPlayerInfo before the comparison, so the check is between the
		// stored pref and the row's id; a row with no FBId never counts as a user change.
		if(_userDataPObj.ContainsKey("FBId")){
            string myFBId= Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.FB_ID);
			Singleton<LAPPlayerInfo>.instance.fbId = _userDataPObj.Get<string>("FBId");
            if (myFBId!= Singleton<LAPPlayerInfo>.instance.fbId){
                isUserChange = true;
                Debug.Log("user change. override all data");
            }
        }

		if(_userDataPObj.ContainsKey("Score"))
			if(Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.HIGHSCORE) < _userDataPObj.Get<int>("Score") || isUserChange)
				Singleton<LAPPlayerInfo>.instance.highScore = _userDataPObj.Get<int>("Score");
			else
				Singleton<LAPPlayerInfo>.instance.highScore = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.HIGHSCORE);

		if (_userDataPObj.ContainsKey("Exp"))
			if(Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MYEXP) < _userDataPObj.Get<int>("Exp") || isUserChange )
				Singleton<LAPPlayerInfo>.instance.myExp = _userDataPObj.Get<int>("Exp");
			else
				Singleton<LAPPlayerInfo>.instance.myExp = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.MYEXP);

		if (_userDataPObj.ContainsKey("Lv"))
			if(Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.MYLV) < _userDataPObj.Get<int>("Lv") || isUserChange )
				Singleton<LAPPlayerInfo>.instance.level = _userDataPObj.Get<int>("Lv");
			else
				Singleton<LAPPlayerInfo>.instance.level = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.MYLV);
				

		// Crystal comes from the server only when higher (or the user changed) and LAStoreKit
		// reports no coin purchase; otherwise the current value is left as it is. A row without a
		// Crystal column resets it to START_CRYSTAL.
		if(_userDataPObj.ContainsKey("Crystal")){
            if (Singleton<LAPSaveGameManager>.instance.getIntPlayerPref (LAPSaveGameManager.MYCRYSTAL) < _userDataPObj.Get<int>("Crystal") || isUserChange )
                if(!Singleton<LAStoreKit>.instance.hasBuyCoin)
                    Singleton<LAPPlayerInfo>.instance.myCrystal = _userDataPObj.Get<int>("Crystal");


        }
	    else{
			Singleton<LAPPlayerInfo>.instance.myCrystal = LAPSetting.START_CRYSTAL;
		}

		if(_userDataPObj.ContainsKey("Trophy"))
			Singleton<LAPPlayerInfo>.instance.setTrophy(_userDataPObj.Get<string>("Trophy"));

		// DateTime.Parse uses the current culture and throws on unreadable text, which ends
		// setUserData there. Update has already raised _isfinishSetUserData, so the load is not
		// retried.
		if(_userDataPObj.ContainsKey("Date"))
			Singleton<LAPPlayerInfo>.instance.lastDate = DateTime.Parse(_userDataPObj.Get<string>("Date"));

		// ResetDate and IdSendHeart are passed on as the raw strings that saveSendHeart writes.
		if(_userDataPObj.ContainsKey("ResetDate"))
			Singleton<LAPSendHeartControl>.instance.checkResetSendHeart(_userDataPObj.Get<string>("ResetDate"));

		if(_userDataPObj.ContainsKey("IdSendHeart"))
			Singleton<LAPSendHeartControl>.instance.splitStringIdToList(_userDataPObj.Get<string>("IdSendHeart"));

		// A missing Rank sets 0 rather than keeping the previous value.
		if(_userDataPObj.ContainsKey("Rank"))
			Singleton<LAPPlayerInfo>.instance.rank = _userDataPObj.Get<int>("Rank");
		else
			Singleton<LAPPlayerInfo>.instance.rank = 0;

		if(_userDataPObj.ContainsKey("WeeklyTopRank"))
			Singleton<LAPPlayerInfo>.instance.addLastWeeklyTopRankList(_userDataPObj.Get<string>("WeeklyTopRank"));

		if(_userDataPObj.ContainsKey("SeasonSlug"))
			Singleton<LAPPlayerInfo>.instance.updateLastSeason(_userDataPObj.Get<string>("SeasonSlug"));
        //skill point
        Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.CURRENT_SKILLBONUS);
        // The bonus skill point starts from the local pref. It is overwritten whenever the row has
        // the column, even when the server value is lower.
        if (_userDataPObj.ContainsKey(KEY_CURRENT_SKILL_BONUS))
        {
            Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint = _userDataPObj.Get<int>(KEY_CURRENT_SKILL_BONUS);
        }

		// Skill levels are applied on the first load, and on later loads only outside the
		// skill-select screen, so a reload does not overwrite levels being changed there.
		// skillUsed is reset to 0 before levels are set.
		if(Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.SELECTSKILLSCREEN || !_setSkillFirstTime)
		{
			_setSkillFirstTime = true;
			Singleton<LAPPlayerInfo>.instance.skillUsed = 0;
			Debug.Log("set skill first time");

			foreach(string slug in LAPPlayerInfo.SKILLLIST)
			{
				// Each skill lives in its own column, "Lv" plus the slug; skills without a column
				// keep their current level.
				if(_userDataPObj.ContainsKey("Lv"+slug))
				{
					Singleton<LAPPlayerInfo>.instance.setLvSkill(slug, _userDataPObj.Get<int>("Lv"+slug));
					Debug.Log("set skill (from parse)["+slug+"]: "+_userDataPObj.Get<int>("Lv"+slug));
					Debug.Log("set skill (now)["+slug+"]: "+Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(slug));
				}
			}
		}
		else
			Debug.Log("try get skill parse in selectskill screen. loading abort");
        _isfinishSetUserData = true;
		Debug.Log("finish set user data");
	}

	/// <summary>
	/// Fetches all Ads rows. After a non-null result, _isLoadAdsFinish stays true and later calls
	/// return at once. A faulted query leaves the flag false, so a later call can try again.
	/// </summary>
	public void loadAds()
	{
		if(!_isUseParse)
			return;
		if(_isLoadAdsFinish)
			return;

		var query = ParseObject.GetQuery ("Ads");
		query.FindAsync ().ContinueWith (t => {
			if(!t.IsFaulted)
			{
				_adsList = t.Result;
				if(t.Result != null){
					_isLoadAdsFinish = true;
				}
			}
		});
	}

	private void setupAdsList()
	{
		// Raised before the loop so Update does not start this again on the next frame.
		_isSetAdsFinish = true;
		foreach(ParseObject adData in _adsList)
		{
			// A missing AdPic or AdLink is passed as an empty string. Textures are requested once,
			// after all pairs are added.
			string picUrl = string.Empty;
			string url = string.Empty;
			if(adData.ContainsKey("AdPic"))
				picUrl = adData.Get<string>("AdPic");
			if(adData.ContainsKey("AdLink"))
				url = adData.Get<string>("AdLink");

			Singleton<Ads>.instance.addUrlAdsList(picUrl, url);
		}
		Singleton<Ads>.instance.loadTextureList();
		Debug.Log("Finish Ads");
	}



	/// <summary>
	/// Writes the main progress fields. With a cached row they are set and saved at once. Otherwise
	/// the row is looked up by FBId and either updated or created with FBId plus these fields, then
	/// cached. The lookup finishes after this method returns, so the "save score" log does not mean
	/// the save completed.
	/// </summary>
	public void saveUserData(long score, long exp,int lv, int crystal, string date, string seasonSlug, int rank)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj["Score"] = score;      
			_userDataPObj["Exp"] = exp;
			_userDataPObj["Crystal"] = crystal;
			_userDataPObj["Lv"] = lv;
			_userDataPObj["Date"] = date;
			_userDataPObj["SeasonSlug"] = seasonSlug;
			_userDataPObj["Rank"] = rank;
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			Debug.Log("no cache data");

            query.FirstAsync ().ContinueWith (t => {
                // A faulted lookup leaves _userDataPObj as it was, which normally leads to the
                // create branch below.
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;
                if(_userDataPObj != null){
                    _userDataPObj["Score"] = score;
                    _userDataPObj["Exp"] = exp;
                    _userDataPObj["Crystal"] = crystal;
                    _userDataPObj["Lv"] = lv;
                    _userDataPObj["Date"] = date;
                    _userDataPObj["SeasonSlug"] = seasonSlug;
                    _userDataPObj["Rank"] = rank;
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);      
                    newData.Add("Score", score);      
                    newData.Add("Exp", exp);
                    newData.Add("Crystal", crystal);
                    newData.Add("Lv", lv);
                    newData.Add("Date", date);
                    newData.Add("SeasonSlug", seasonSlug);
                    newData.Add("Rank", rank);

                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
		}
		Debug.Log("save score");
	}

	//save in round screen
	public void saveScore(int score, string seasonSlug)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj["Score"] = score;      
			_userDataPObj["SeasonSlug"] = seasonSlug;      
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync().ContinueWith (t => {
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;
                if(_userDataPObj != null){
                    _userDataPObj["Score"] = score;
                    _userDataPObj["SeasonSlug"] = seasonSlug;
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);      
                    newData.Add("Score", score);      
                    newData.Add("SeasonSlug", seasonSlug);      
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
		}
		Debug.Log("save score");
	}


	//save in result screen
	public void saveRank(int rank)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj["Rank"] = rank;      
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);

            query.FirstAsync().ContinueWith (t => {
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;
                if(_userDataPObj != null){
                    _userDataPObj["Rank"] = rank;
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);      
                    newData.Add("Rank", rank);      
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
		}
	}


	//save in result screen
	public void saveTopRank(string topRank)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj["WeeklyTopRank"] = topRank;      
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync().ContinueWith (t => {
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;
                if(_userDataPObj != null){
                    _userDataPObj["WeeklyTopRank"] = topRank;
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);      
                    newData.Add("WeeklyTopRank", topRank);      
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
		}
	}

	/// <summary>
	/// Each friend string is first appended to _friendIdQList; while a lookup is pending, the call
	/// ends there. With a cached row the flag is cleared at once, because the save is not awaited.
	/// ResetDate is the local time in the current culture's default string form.
	/// </summary>
	public void saveSendHeart(string friendStr)
	{
		if(!_isUseParse)
			return;

		string fbId = Singleton<LAPFacebook>.instance.myUserId;
		_friendIdQList.Add(friendStr);

		if(_isSavingSendHeart) return;
		
		_isSavingSendHeart = true;

		if(_userDataPObj != null)
		{
			// IdSendHeart is replaced with friendStr, not appended to.
			_userDataPObj["IdSendHeart"] = friendStr;
			_userDataPObj["ResetDate"] = DateTime.Now.ToString();
			_userDataPObj.SaveAsync();
			_isSavingSendHeart = false;
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
			query.FirstAsync ().ContinueWith (t => {
					if(!t.IsFaulted)
						_userDataPObj = t.Result;
					if(_userDataPObj != null){
						_userDataPObj["IdSendHeart"] = friendStr;
						_userDataPObj["ResetDate"] = DateTime.Now.ToString();
						_userDataPObj.SaveAsync();
					}
					
					//push new userData
					if(_userDataPObj == null)
					{
						ParseObject newData = new ParseObject("UserData");
						newData.Add("FBId", fbId);      
						newData.Add("IdSendHeart", friendStr);
						newData.Add("ResetDate", DateTime.Now.ToString());
						
						_userDataPObj = newData;
						_userDataPObj.SaveAsync();
					}
					// Cleared only after the lookup completes, so calls made during the lookup
					// skip the write.
					_isSavingSendHeart = false;
				});
		}
	}
	
	/// <summary>
	/// Stores the first three counts as comma-separated text, e.g. 2, 0, 1 gives "2,0,1". Score is
	/// reset to 0 and the new season slug is set, so the row starts the new season's ranking from
	/// zero.
	/// </summary>
	public void saveTrophy(int gTrophyCount, int sTrophyCount, int bTrophyCount, int nTrophyCount, string seasonSlug)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;
		string trpStr = gTrophyCount+","+sTrophyCount+","+bTrophyCount;
		
		if(_userDataPObj != null)
		{
			_userDataPObj["Trophy"] = trpStr;      
			_userDataPObj["Score"] = 0;
			_userDataPObj["SeasonSlug"] = seasonSlug;
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync ().ContinueWith (t => {
                    if(!t.IsFaulted)
                        _userDataPObj = t.Result;
                    if(_userDataPObj != null){
                        _userDataPObj["Trophy"] = trpStr;
                        _userDataPObj["Score"] = 0;
                        _userDataPObj["SeasonSlug"] = seasonSlug;
                        _userDataPObj.SaveAsync();
                    }

                    //push new userData
                    if(_userDataPObj == null)
                    {
                        ParseObject newData = new ParseObject("UserData");
                        newData.Add("FBId", fbId);      
                        newData.Add("Trophy", trpStr);      
                        newData.Add("Score", 0);      
                        newData.Add("SeasonSlug", seasonSlug);      
                        _userDataPObj = newData;
                        _userDataPObj.SaveAsync();
                    }
                });
		}
	}

	/// <summary>
	/// Records the latest level for the slug and starts draining unless a drain is running.
	/// onSaveSkillLv drains synchronously, so the queue normally holds just this slug when draining
	/// starts. If _isUseParse is false, entries stay queued.
	/// </summary>
	public void saveSkillLv(string skillSlug, int lv)
	{
		Debug.Log("save skill lv ["+ skillSlug+"] = "+ lv);

        if (!_skillSlugQDic.ContainsKey(skillSlug)) {
            _skillSlugQDic.Add(skillSlug, lv);
        } else {
            _skillSlugQDic[skillSlug] = lv;
        }

		if(!_skillSlugQList.Contains(skillSlug))
			_skillSlugQList.Add(skillSlug);

		if(_isSaving) return;

		onSaveSkillLv(_skillSlugQList[0], _skillSlugQDic[_skillSlugQList[0]]);
	}

	/// <summary>
	/// Writes the level to column "Lv"+slug and drops the entry if the queued level still matches
	/// the one written. It then recurses on the next queued slug; an empty queue clears _isSaving
	/// and both collections. In the lookup branch the write happens later in the continuation, but
	/// the queue is still drained right away.
	/// </summary>
	private void onSaveSkillLv(string skillSlug, int lvSkill)
	{
		if(!_isUseParse)
			return;
		_isSaving = true;
		
		string slug = "Lv"+skillSlug;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj[slug] = lvSkill;      
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync().ContinueWith (t => {
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;

                if(_userDataPObj != null){
                    _userDataPObj[slug] = lvSkill;
                    _userDataPObj.SaveAsync();
                    Debug.Log("save skill lv ["+ skillSlug+"] = "+ lvSkill + "to parse");
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);
                    newData.Add(slug, lvSkill);
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                    Debug.Log("save skill lv ["+ skillSlug+"] = "+ lvSkill + "to parse");
                }
            });
		}

		// If a newer level was queued for this slug meanwhile, the entry stays and the recursion
		// writes the newer level.
		if(_skillSlugQDic[skillSlug] == lvSkill)
		{
			_skillSlugQDic.Remove(skillSlug);
			_skillSlugQList.Remove(skillSlug);
		}

		if(_skillSlugQList.Count > 0)
			onSaveSkillLv(_skillSlugQList[0], _skillSlugQDic[_skillSlugQList[0]]);
		else{
			_isSaving = false;
			_skillSlugQDic.Clear();
			_skillSlugQList.Clear();
		}
	}

	/// <summary>
	/// Drops pending skill saves, then sets every SKILLLIST column to 0. With no cached row, one
	/// lookup is started per skill, and each writes its own column to the row it finds or creates.
	/// </summary>
	public void resetAllSkillLv()
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		_skillSlugQDic.Clear();
		_skillSlugQList.Clear();

		foreach(string skillSlug in LAPPlayerInfo.SKILLLIST)
		{
			string slug = "Lv"+skillSlug;
			Debug.Log("skill list = "+slug);

			if(_userDataPObj != null)
			{
				Debug.Log("save in user data");
				_userDataPObj[slug] = 0;      
				_userDataPObj.SaveAsync();
			}
			else
			{
				var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
				
                query.FirstAsync().ContinueWith (t => {
                    if(!t.IsFaulted)
                        _userDataPObj = t.Result;
                    if(_userDataPObj != null){
                        Debug.Log("found userdata in pasre");
                        _userDataPObj[slug] = 0;
                        _userDataPObj.SaveAsync();
                    }

                    //push new userData
                    if(_userDataPObj == null)
                    {
                        Debug.Log("create new data");
                        ParseObject newData = new ParseObject("UserData");
                        newData.Add("FBId", fbId);
                        newData.Add(slug, 0);
                        _userDataPObj = newData;
                        _userDataPObj.SaveAsync();
                    }
                });
			}
		}
	}

	/// <summary>
	/// Queries the current season's rows sorted by Score descending, capped at MAX_RANKING_LIST.
	/// Results go into the same list that friend rankings use; _isGlobalRanking tells
	/// setFriendsScore not to save the resulting rank.
	/// </summary>
	public void loadGlobalRanking()
	{
		if(!_isUseParse)
			return;
		Debug.Log("load global ranking");
		_isSetFriendsScoreFinish = false;
		_isLoadFriendsScoreFinish = false;
		_isGlobalRanking = true;

		bool isQueryServer = false;

		if(!isQueryServer)
		{
            string seasonSlug = Singleton<LAPPlayerInfo>.instance.getSeasonSlug();
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("SeasonSlug", seasonSlug);
			
			query = query.OrderByDescending ("Score");

			query = query.Limit(LAPSetting.MAX_RANKING_LIST);
        

			query.FindAsync ().ContinueWith (t => {
					// On a faulted query t.Result rethrows inside the continuation, so the flag
					// stays unset and Update applies nothing.
					_friendsParseObjList = t.Result;
					_isLoadFriendsScoreFinish = true;
				});
		}
	}

    /// <summary>
    /// Returns the list unchanged, typed as the sequence WhereContainedIn takes.
    /// </summary>
    private IEnumerable<string> getFriend(List<string> friendIdList)
    {
        return friendIdList;
    }

    public bool isLoadFriendsScoreFinish { get { return _isLoadFriendsScoreFinish; } }
    public bool isSetFriendsScoreFinish { get { return _isSetFriendsScoreFinish; } }

	/// <summary>
	/// Fetches the current season's rows whose FBId is in the given list. Unlike the global query
	/// there is no sort or limit; ordering comes from setFriendSort in setFriendsScore.
	/// </summary>
	public void loadFriendScore(List<string> friendIdList)
	{
		if(!_isUseParse)
			return;
		_isSetFriendsScoreFinish = false;
		_isLoadFriendsScoreFinish = false;
		_isGlobalRanking = false;

		bool isQueryServer = false;
		if(!isQueryServer)
		{
			var ids = getFriend(friendIdList);

            string seasonSlug = Singleton<LAPPlayerInfo>.instance.getSeasonSlug();
			var query = ParseObject.GetQuery("UserData")
				.WhereEqualTo ("SeasonSlug", seasonSlug)
				.WhereContainedIn("FBId", ids);

			query.FindAsync ().ContinueWith (t => {
				_friendsParseObjList = t.Result;
				_isLoadFriendsScoreFinish = true;
			});	
		}
	}

	/// <summary>
	/// For each row with an FBId, adds the id to the friend list and records its score (0 when
	/// missing); rows without FBId are skipped. If the player's rank after sorting differs from
	/// before and this was a friend ranking, the new rank is saved. When the list is null the set
	/// flag stays false, so Update calls this again on later frames.
	/// </summary>
	private void setFriendsScore()
	{
		Debug.Log("set Friends Score");
		if(_friendsParseObjList  != null)
		{
			_isSetFriendsScoreFinish = true;
			// Rank before this batch, compared after the final sort.
			int oldRank = Singleton<LAPPlayerInfo>.instance.rank;
			foreach(ParseObject userData in _friendsParseObjList)
			{
				int score = 0;
				string fbId = string.Empty;

				if(userData.ContainsKey("Score"))
					score = userData.Get<int>("Score");
				if(userData.ContainsKey("FBId"))
					fbId = userData.Get<string>("FBId");
				
				if(fbId != string.Empty){
					// When friendIdList is null, the id is added without the duplicate check.
					if(Singleton<LAPPlayerInfo>.instance.friendIdList != null)
					{
						if(!Singleton<LAPPlayerInfo>.instance.friendIdList.Contains(fbId))
							Singleton<LAPPlayerInfo>.instance.addFriendIdList(fbId);
					}
					else
						Singleton<LAPPlayerInfo>.instance.addFriendIdList(fbId);
					
					Singleton<LAPPlayerInfo>.instance.addFriendIdToScoreDic(fbId, score);
					// Sorted after each row as well as once after the loop.
					Singleton<LAPPlayerInfo>.instance.setFriendSort();
				}
			}

			Singleton<LAPPlayerInfo>.instance.setFriendSort();
			if(oldRank != Singleton<LAPPlayerInfo>.instance.rank)
			{
				if(!_isGlobalRanking)
				{
				    saveRank(Singleton<LAPPlayerInfo>.instance.rank);
				}
				
			}

			Singleton<LAPRankingSlotController>.instance.refreshRankingSlot();
		}
		Debug.Log("finish set friend score");
	}

	/// <summary>
	/// Polls the flags raised by query callbacks and applies each finished load once. User and
	/// friend data raise their set flag before applying; ads and friend scores rely on the apply
	/// methods to raise theirs.
	/// </summary>
	void Update()
	{
		if(_isLoadUserDataFinish && !_isfinishSetUserData)
		{
			_isfinishSetUserData = true;
			setUserData();
		}

		if(_isLoadFriendFinish && !_isfinishSetFriendData)
		{
			_isfinishSetFriendData = true;
			// Hands the friend's row, real or placeholder, to the ranking screen.
			Singleton<RankingScreen>.instance.SetAvatarRewardG (_friendDataPObj);
		}

		if(_isLoadAdsFinish && !_isSetAdsFinish)
		{
			setupAdsList();
		}

		if(_isLoadFriendsScoreFinish && !_isSetFriendsScoreFinish)
		{
			setFriendsScore();
		}
	}

	/// <summary>
	/// Increment adds purchaseCount to the stored PurchaseCount rather than replacing it; a newly
	/// created row starts at purchaseCount.
	/// </summary>
	public void saveAddPurchase(int purchaseCount)
	{
		if(!_isUseParse)
			return;
		string fbId = Singleton<LAPFacebook>.instance.myUserId;

		if(_userDataPObj != null)
		{
			_userDataPObj.Increment("PurchaseCount", purchaseCount);
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync().ContinueWith (t => {
                if(!t.IsFaulted)
                    _userDataPObj = t.Result;
                if(_userDataPObj != null){

                    _userDataPObj.Increment("PurchaseCount", purchaseCount);
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if(_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);
                    newData.Add("PurchaseCount", purchaseCount);
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
		}
	}

	/// <summary>
	/// id is the new bonus skill point total. It is written only when higher than the current value
	/// and the current value is below MAX_BONUS_SKILL_POINT. Example: current 2 with id 3 saves 3;
	/// id 2 returns without saving.
	/// </summary>
	public void saveSkillPackPurchase(int id)
	{
		if(!_isUseParse)
			return;

		if(Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint >= id)return;
		if(Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint >= LAPSetting.MAX_BONUS_SKILL_POINT) return;

		string fbId = Singleton<LAPFacebook>.instance.myUserId;
		
		if(_userDataPObj != null)
		{
			_userDataPObj[KEY_CURRENT_SKILL_BONUS] = id;
			_userDataPObj.SaveAsync();
		}
		else
		{
			var query = ParseObject.GetQuery("UserData").WhereEqualTo ("FBId", fbId);
			
            query.FirstAsync().ContinueWith (t => {
				if(!t.IsFaulted)
					_userDataPObj = t.Result;
				if(_userDataPObj != null){
					
					_userDataPObj[KEY_CURRENT_SKILL_BONUS] = id;
					_userDataPObj.SaveAsync();
				}
				
				//push new userData
				if(_userDataPObj == null)
				{
					ParseObject newData = new ParseObject("UserData");
					newData.Add("FBId", fbId);
					newData.Add(KEY_CURRENT_SKILL_BONUS, id);
					_userDataPObj = newData;
					_userDataPObj.SaveAsync();
				}
			});
		}

		// Updated locally at once, before any lookup finishes.
		Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint = id;
		Singleton<SelectSkillScreen>.instance.updateSkillPointText();
	}

    /// <summary>
    /// Stores the invite flag under KEY_FIRST_TIME_INVITE and mirrors it in
    /// LAPPlayerInfo.everInvite. If a PurchaseCrystalGroup object is found, its popup is told to
    /// recheck the invite crystal offer.
    /// </summary>
    public void saveEverInvite(bool data = true)
    {
        if (!_isUseParse)
            return;
        string fbId = Singleton<LAPFacebook>.instance.myUserId;

        if (_userDataPObj != null)
        {
            _userDataPObj[KEY_FIRST_TIME_INVITE] = data;
            _userDataPObj.SaveAsync();
        }
        else
        {
            var query = ParseObject.GetQuery("UserData").WhereEqualTo("FBId", fbId);

            query.FirstAsync().ContinueWith(t => {
                if (!t.IsFaulted)
                    _userDataPObj = t.Result;
                if (_userDataPObj != null)
                {

                    _userDataPObj[KEY_FIRST_TIME_INVITE] = data;
                    _userDataPObj.SaveAsync();
                }

                //push new userData
                if (_userDataPObj == null)
                {
                    ParseObject newData = new ParseObject("UserData");
                    newData.Add("FBId", fbId);
                    newData.Add(KEY_FIRST_TIME_INVITE, data);
                    _userDataPObj = newData;
                    _userDataPObj.SaveAsync();
                }
            });
        }
        Singleton<LAPPlayerInfo>.instance.everInvite = data;

        GameObject purchaseCrystalGroup = GameObject.Find("PurchaseCrystalGroup");
        // GameObject.Find only returns active objects, and the bool test fails for a missing one,
        // so the popup is skipped when the group is not shown.
        if(purchaseCrystalGroup)
        {
            purchaseCrystalGroup.GetComponent<LAPPurchaseCrystalPopup>().CheckInviteCrystalPopup();
        }
    }
}
