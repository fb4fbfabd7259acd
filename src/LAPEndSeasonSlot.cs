/*
 * Shows one player slot with a name, an avatar texture and a rank number, and can hide or show
 * every renderer in it. Child labels and the avatar are found by name on first use. setName either
 * applies a given name or, when the name is empty, asks the Facebook Graph API for the name of
 * userId, so userId must already be set.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPEndSeasonSlot : MonoBehaviour {
	
	string _username;
	public string username{
		get{ return _username; }
		set { 
			_username = value;
			// Example: a 14-character name whose first word has 11 characters becomes that word's
			// first 8 characters plus "..". A first word under 10 characters is used as is.
			if(_username.Length > 10){
				string[] nameParts = _username.Split(' ');
				if(nameParts[0].Length < 10){
					_username = nameParts[0];	
				}
				else{					
					_username = nameParts[0].Substring(0, 8) + "..";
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
			_avatarObj.renderer.material.mainTexture = _userTexture;
		}
	}

	string _userId;
	public string userId{
		get { return _userId;}
		set { _userId = value;}
	}
	public void setName(string name = ""){
		if(_nameSprFnt == null){
			findSpr();
		}
		// findSpr above makes sure the name label exists before the asynchronous callback writes
		// through username.
		if(name == string.Empty){
			FB.API(_userId + "?fields=name", Facebook.HttpMethod.GET, delegate(FBResult r){
				Dictionary<string, object> dic = Facebook.MiniJSON.Json.Deserialize(r.Text) as Dictionary<string, object>;	
				username = dic["name"].ToString();
			});
		}
		else{
			username = name;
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
		}
	}
	
	
		
	GameObject _avatarObj;
	exSpriteFont _nameSprFnt;
	exSpriteFont _rankSprFnt;
		
	// use for hide and show function
	bool _isHide = false;
	Transform[] _trfArr = new Transform[0];
	void findSpr(){
		if(_avatarObj == null){
			_avatarObj = transform.Find("avatar1").gameObject;
		}
		if(_nameSprFnt == null){
			_nameSprFnt = transform.Find("name").GetComponent<exSpriteFont>();
		}
	}
	public void hideAll(){
		if(_isHide){
			return;
		}
		// Child transforms, including this one, are collected once on first use. The _isHide flag
		// makes repeated hide or show calls no-ops.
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
}
