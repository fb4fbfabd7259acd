/*
 * Drives one leaderboard entry for a Facebook friend: name, avatar, score, rank trophy and a
 * send-heart button limited to once per hour per friend. Setting userId wires the child button to
 * this entry, hides the button for the local player, restores the cooldown from a saved timestamp
 * and requests the friend's name from the Graph API. callInvokeToCount saves the send time and
 * schedules the button's return, and findToSetSendHeartBT recomputes the remaining wait from that
 * saved time when an entry is set up again. Several callbacks check this == null because Unity
 * reports a destroyed component as null.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPFacebookData : MonoBehaviour {
	
	string _username;
	public string username{
		get{ return _username; }
		set { 
			_username = value;
			if(_username.Length > 10){
				string[] name = _username.Split(' ');
				if(name[0].Length < 10){
					_username = name[0];	
				}
				else{					
					_username = name[0].Substring(0, 8) + "..";
				}
			}
			if(_nameSprFnt){
				_nameSprFnt.text = _username;
			}
		}
	}
		
	Texture _userTexture;
	public Texture userTexture{
		get{ return _userTexture;}
		set { 
			_userTexture = value;
			if(_avatarObj == null){
				findSpr();
			}
			if( this == null){
				return;
			}
			_avatarObj.renderer.material.mainTexture = _userTexture;
		}
	}
	LAPSimpleBt _sendHeartBT;
	string _userId;
	public string userId{
		get { return _userId;}
		set { 
			_userId = value;
			_sendHeartBT = GetComponentInChildren<LAPSimpleBt>();
			_sendHeartBT.id = _userId;
			_sendHeartBT.fbDataCo = this;
			if(_userId == Singleton<LAPFacebook>.instance.myUserId){
				_sendHeartBT.gameObject.SetActive(false);
			}
			else{
				findToSetSendHeartBT();
			}
			getFbNameFromId();
		}
	}
	
	System.TimeSpan _hourSpan = new System.TimeSpan(1, 0, 0);
	int _hour = 3600;
	public void findToSetSendHeartBT(){
		// The key combines the local player's id, a constant and the friend's id, so each pair has
		// its own timestamp. If the timestamp is missing or cannot be parsed, the button is left
		// unchanged.
		string strDate = Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(Singleton<LAPFacebook>.instance.myUserId + LAPSaveGameManager.LASTTIMESENDHEARTID + _userId);
		System.DateTime time;
		if(System.DateTime.TryParse(strDate, out time)){	
			if((System.DateTime.Now - time) >= _hourSpan){
				if(_sendHeartBT){
					_sendHeartBT.gameObject.SetActive(true);	
				}
			}
			else{
				System.TimeSpan subTime = System.DateTime.Now - time;
				if(_sendHeartBT){
					_sendHeartBT.gameObject.SetActive(false);
				}
				// Waits for the rest of the hour: with 20 min 15 s elapsed, 3600 - (20*60 + 15) =
				// 2385 seconds.
				Invoke("enableToSendHeart", _hour - (subTime.Minutes * 60 + subTime.Seconds));
			}
		}
	}
	
	int _score;
	public int score{
		get{ return _score;}
		set { 
			_score = value;
			// findSpr only looks up references that are still missing, so after the first call
			// each score change just rewrites the label.
			findSpr();
			_scoreSprFnt.text = _score + "";
		}
	}

	int _rankCnt;
	public int rankCnt{
		get{ return _rankCnt;}
		set { 
			_rankCnt = value;
			if(!_rankSprFnt){
				_rankSprFnt = transform.Find("rankFnt").GetComponent<exSpriteFont>();
			}
			_rankSprFnt.text = "" + _rankCnt;
			updateRankPrize();
		}
	}
	
	void updateRankPrize(){
		if(!_prizeAnim){
			findSpr();
		}
		if(_prizeAnim){
			// Ranks 1 to 3 play the gold, silver or bronze trophy. Ranks above 3 hide it, and
			// ranks of zero or below leave it as it was.
			if(_rankCnt <= 3){
				if(_rankCnt == 1){
					_prizeAnim.Play("bigTrophyGold");
					_prizeAnim.renderer.enabled = true;
				}
				else if(_rankCnt == 2){
					_prizeAnim.Play("bigTrophySilver");
					_prizeAnim.renderer.enabled = true;
				}
				else if(_rankCnt == 3){
					_prizeAnim.Play("bigTrophyBronze");
					_prizeAnim.renderer.enabled = true;
				}
			}
			else{
				_prizeAnim.renderer.enabled = false;
			}
		}
	}
	
	public void setNameAndScore(string name, int score = 0){
		if(_nameSprFnt == null){
			findSpr();
		}
		// Assigns the backing field directly, so the shortening and label update in username are
		// not applied here.
		_username = name;
		_scoreSprFnt.text = score + "";
	}
	GameObject _avatarObj;
	exSpriteAnimation _prizeAnim;
	exSpriteFont _nameSprFnt;
	exSpriteFont _scoreSprFnt;
	exSpriteFont _rankSprFnt;
	
	void findSpr(){
		if( this == null){
			return;
		}
		if(_avatarObj == null){
			_avatarObj = transform.Find("avatar1").gameObject;
		}
		if(_nameSprFnt == null){
			_nameSprFnt = transform.Find("name").GetComponent<exSpriteFont>();
		}
		if(_scoreSprFnt == null){
			_scoreSprFnt = transform.Find("scoreSprFnt").GetComponent<exSpriteFont>();
		}
		if(_prizeAnim == null){
			_prizeAnim = transform.Find("prizeAnim").GetComponent<exSpriteAnimation>();
		}
	}
	
	// use for hide and show function
	bool _isHide = false;
	Transform[] _trfArr = new Transform[0];
	public void hideAll(){
		if(_isHide){
			return;
		}
		if(_trfArr.Length == 0){
			_trfArr = GetComponentsInChildren<Transform>();
		}
		foreach(Transform trf in _trfArr){
			if(trf.renderer){
				trf.renderer.enabled = false;
			}
		}
		_isHide = true;
	}
	public void showAll(){
		if(!_isHide){
			return;
		}
		if(_trfArr.Length == 0){
			_trfArr = GetComponentsInChildren<Transform>();
		}
		foreach(Transform trf in _trfArr){
			if(trf.renderer){
				trf.renderer.enabled = true;
			}
		}
		_isHide = false;
	}
	
	public void hideSendHeartBT(){
		if(!_sendHeartBT){
			// Falls back to a scene-wide search by object name, not a child lookup.
			_sendHeartBT = GameObject.Find("sendHeartBT").GetComponent<LAPSimpleBt>();
		}
		_sendHeartBT.gameObject.SetActive(false);
	}
	
	
	public void HideTrophy(){
		findSpr();
		_prizeAnim.gameObject.SetActive(false);
	}
	
	public void callInvokeToCount(){
		Debug.Log("[[ in callInvokrToCount ]]");
		_sendHeartBT.gameObject.SetActive(false);
		// Stores the send time under the same key that findToSetSendHeartBT reads, then re-enables
		// the button after a full hour.
		Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(Singleton<LAPFacebook>.instance.myUserId + LAPSaveGameManager.LASTTIMESENDHEARTID + _userId, System.DateTime.Now.ToString());	
		Invoke("enableToSendHeart", _hour);
	}
	void enableToSendHeart(){
		Debug.Log("[[ in enableToSendHeart ]]");
		_sendHeartBT.gameObject.SetActive(true);
	}
	
	public void getFbNameFromId(){		
		FB.API(_userId + "?fields=name", Facebook.HttpMethod.GET, delegate(FBResult r){
			if(this == null){
				return;
			}
			Dictionary<string, object> dic = Facebook.MiniJSON.Json.Deserialize(r.Text) as Dictionary<string, object>;	
			object getName;
			// Only a response that parses to a dictionary with a name key updates the entry.
			if(dic != null && dic.TryGetValue("name", out getName)) {
				username = getName.ToString();
			}
		});
	}	
}
