/*
 * Popup showing a friend's trophy counts, avatar picture and shortened first name. ShowTrophy
 * reads the "Trophy" and "FBId" fields of a ParseObject and passes the id to setAvatar. setAvatar
 * takes the picture from LAPPlayerInfo's texture cache or starts a Facebook download. It takes the
 * name from friendIdToName, or otherwise from a Graph API request. setAvatarName stores the
 * displayed name back into friendIdToName, and OnEnable resets the picture and name to
 * placeholders each time the popup opens.
 */
using UnityEngine;
using System.Collections.Generic;

using Parse;
using Facebook;

public class LAPAvatarRewardPopup : Singleton<LAPAvatarRewardPopup>
{
    exAtlas _uiAtlas;

    exSpriteFont _goldSprFnt;
    exSpriteFont _silverSprFnt;
    exSpriteFont _bronzeSprFnt;
    exSpriteFont _avatarName;

    public Texture2D _defaultTexture;

    string _userId;
    string _userName;
    Texture _userTexture;

    public string userId
    {
        get { return _userId; }
        set { _userId = value; }
    }

    /// <summary>
    /// Shows only the first word of the name; a word of 10 or more characters is cut to 8 plus
    /// "..", so "Christopher" shows "Christop..". An empty name leaves the shown text unchanged.
    /// </summary>
    public string userName
    {
        get { return _userName; }
        set 
        { 
            _userName = value;

            if (_avatarName == null)
                _avatarName = GameObject.Find("avatarName").GetComponent<exSpriteFont>();

            if (_userName.Length > 0)
            {
                string[] nameParts = _userName.Split(' ');

                if(nameParts[0].Length < 10)
                _avatarName.text = nameParts[0];
                else
                    _avatarName.text = nameParts[0].Substring(0,8) +"..";
            }
        }
    }

    /// <summary>
    /// Finds "avatarSlotPF/avatarPic" on every set and puts the texture on its material.
    /// </summary>
    public Texture userTexture
    {
        set
        {
            _userTexture = value;

            GameObject avatarCard = transform.Find("avatarSlotPF").gameObject;
            GameObject avatarPicObj = avatarCard.transform.Find("avatarPic").gameObject;
            avatarPicObj.renderer.material.mainTexture = _userTexture;
        }

        get { return _userTexture; }
    }

    void OnEnable()
    {
        userTexture = _defaultTexture;
        userName = "loading..";
    }

    public void SearchComponent()
    {

        if (!_goldSprFnt)
            _goldSprFnt = transform.FindChild("goldRewardFnt").GetComponent<exSpriteFont>();

        if (!_silverSprFnt)
            _silverSprFnt = transform.FindChild("silverRewardFnt").GetComponent<exSpriteFont>();

        if (!_bronzeSprFnt)
            _bronzeSprFnt = transform.FindChild("bronzeRewardFnt").GetComponent<exSpriteFont>();

        if (!_uiAtlas)
            _uiAtlas = LAPMainControl.instance.UIAtlas;
    }

    /// <summary>
    /// Shows the friend's "gold,silver,bronze" trophy counts; the player's own counts are left as
    /// they are. Without a "Trophy" key every count shows 0.
    /// </summary>
    public void ShowTrophy(ParseObject friendData)
    {
        SearchComponent();

        if(friendData.ContainsKey("Trophy"))
        {
            // "5,2,0" shows 5 gold, 2 silver and 0 bronze; values are shown as text without
            // parsing.
            string[] trophy = friendData.Get<string>("Trophy").Split(',');

            _goldSprFnt.text = trophy[0];
            _silverSprFnt.text = trophy[1];
            _bronzeSprFnt.text = trophy[2];

        }

        else
        {
            _goldSprFnt.text = "0";
            _silverSprFnt.text = "0";
            _bronzeSprFnt.text = "0";
        }

        if(friendData.ContainsKey("FBId"))
        {
            setAvatar(friendData.Get<string>("FBId"));
        }
    }

    public void setAvatar(string id)
    {
        _userId = id;
        
        FBUtil.TextureCallback textureCallback = delegate(Texture t)
        {
            userTexture = t;
        };

        
		// A cached picture is applied at once; otherwise textureCallback applies the downloaded
		// one when it arrives.
		if(!LAPPlayerInfo.instance.fbIdToTextureDic.ContainsKey(id))
		{
        	StartCoroutine(FBUtil.GetPictureTexture(id, 128, 128, null, true, textureCallback));
		}
		else
		{
			userTexture = LAPPlayerInfo.instance.fbIdToTextureDic[id];
		}

		if(LAPPlayerInfo.instance.friendIdToName.ContainsKey(id))
		{
			setAvatarName(LAPPlayerInfo.instance.friendIdToName[id]);
		}
		else
		{
			getFbNameFromId();
		}
    }

	/// <summary>
	/// Caches the shortened text from the label, not the full name, and keeps the first entry for
	/// an id.
	/// </summary>
	void setAvatarName(string name)
	{
		userName = name;
		
		if(!LAPPlayerInfo.instance.friendIdToName.ContainsKey(_userId))
		LAPPlayerInfo.instance.friendIdToName.Add(_userId,_avatarName.text);
	}
	
	public void getFbNameFromId()
	{
		if(!LANetWork.instance.isConnectedToInternet)
			return;
		
		// A failed request, a reply without a "name" field or one for a friend no longer shown
		// sets no name.
		string id = _userId;
		FB.API(_userId+"?fields=name",Facebook.HttpMethod.GET,delegate (FBResult r){
		var result = Facebook.MiniJSON.Json.Deserialize(r.Text) as Dictionary<string, object>;
		if(result == null || !result.ContainsKey("name") || id != _userId)
			return;
		
		setAvatarName(result["name"].ToString());
		
	    });
	}
    void onTextureLoaded(Texture t)
    {
        userTexture = t;
    }
}
