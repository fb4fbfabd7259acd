/*
 * One row in a friend invite list. It keeps a user id, a display name and an avatar texture, and
 * pushes the name to the child "name" font and the texture to the "avatarPic" renderer's material.
 * Setting userId also sets the id on the child LAPSimpleBt, and deactivates that button when the
 * id is the player's own. The name comes from the caller or from an async Graph API request, and
 * the picture is loaded by a coroutine. When used in a popup, each frame shows or hides the whole
 * row and its button collider based on the row's world y position.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class LAPInviteSelectSlot : MonoBehaviour {

    /// <summary>
    /// Collected once in Awake, so renderers added under the slot later are not toggled by
    /// HideAllRenderer or ShowAllRenderer.
    /// </summary>
    private Renderer[]   rendererList;
    
    #region Private Property
    private bool _useInPopup = false;

    private string _username;
    private Texture _userTexture;
    private LAPSimpleBt _inviteBT;
    private string _userId;
    #endregion

    #region Game Object Property
    private GameObject _avatarObj;
    private exSpriteFont _nameSprFnt;
    private exSpriteFont _scoreSprFnt;
    private exSpriteFont _rankSprFnt;
    #endregion

    #region Hide Property
    private bool _isHide = false;
    private bool    _isRendererShow = true;
    /// <summary>
    /// An empty array means the child transforms are not collected yet; hideAll or showAll fills it
    /// on first use.
    /// </summary>
    private Transform[] _trfArr = new Transform[0];
    #endregion

    #region Public Property
    public bool useInPopup
    {
    	set{
    		_useInPopup = value;
    	}
    }
    
    public string username
    {
        get {
            return _username;
        }
        set {
            _username = value;
            // Names of 10 characters or fewer stay as given. A longer name keeps only its first
            // word: "Alexander Smith" becomes "Alexander", and a first word of 10 or more
            // characters is cut to 8 plus "..". A value with no space is treated as one word. The
            // value must not be null, since Length is read first.
            if(_username.Length > 10)
            {
                    string[] nameArray = _username.Split(' ');		// split last space = last of fullname
                    if(nameArray[0].Length < 10)		// if < 10 can show
                    {
                            _username = nameArray[0];
                    }else{
                            _username = nameArray[0].Substring(0,8) + "..";		// else 
                    }
            }
            // If the font is not found yet, the name is only stored; setName runs findObj first,
            // so names set through it reach the font.
            if(_nameSprFnt)
            {
            	_nameSprFnt.text = _username;
            }
        }
    }
    public Texture userTexture
    {
        get {
            return _userTexture;
        }
        set {
            _userTexture = value;
            // Finds the avatar child before use, so the texture can arrive before setName has run.
            if (!_avatarObj)
            {
                findObj();
            }
            _avatarObj.renderer.material.mainTexture = _userTexture;
        }
    }


    public string userId
    {
        get { return _userId; }
        set { _userId = value;
            // The button is looked up again on every assignment. setName and setPicture both use
            // this id, so it must be set before either is called.
            _inviteBT = GetComponentInChildren<LAPSimpleBt>();
            _inviteBT.id = _userId;
            if (_userId == LAPFacebook.instance.myUserId)  			// hide my Invite BT
            {
                _inviteBT.gameObject.SetActive(false);            // so setting false in gameObject
            }
        }
    }
    #endregion
    
    void Awake () {
    	// all renderer for invite slot
    	rendererList = GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Runs only after useInPopup is set to true and while PopUp.instance exists. A world y
    /// strictly between -170 and 270 shows the slot; for example, y = 300 hides it and disables its
    /// button collider.
    /// </summary>
    void Update()
    {
        if (!_useInPopup)
        {
            return;
        }
        if (PopUp.instance)    	// has set PopUp 
        {
            bool inRange = transform.position.y < 270 && transform.position.y > -170;
            if (inRange)		// show 4.5 slot
            {
            	ShowAllRenderer();
                enableInviteBtCollider(); //instance not full yet
            }
            else
            {
            	HideAllRenderer();
                disableInviteBtCollider();
            }
        }
    }
    public void setName(string name = "")  			// name of slot
    {
    	if(_nameSprFnt == null)
    	{
    		findObj();
    	}
    	
    	// An empty name starts an async request for the user's name field. The callback returns
    	// early if the reply is not an object or has no "name" key, so the slot can stay nameless.
    	if(name == string.Empty)
    	{
    		FB.API(_userId + "?fields=name", Facebook.HttpMethod.GET, delegate(FBResult r) 
			{
				var result = Json.Deserialize(r.Text) as Dictionary<string, object>;
				if(result == null || !result.ContainsKey("name"))
					return;
				string fetchedName = result["name"].ToString();
				username = fetchedName;
				
    	}, null); 
    	}else
    	{
    		username = name;
    	}
    }

    public void setPicture()
    {
        FBUtil.TextureCallback pictureCallback = delegate(Texture t) 
            {
                userTexture = t;
            };
        
        // Requests a 128 by 128 picture; the callback goes through the userTexture setter, which
        // puts the texture on the avatar material.
        StartCoroutine(FBUtil.GetPictureTexture(userId, 128, 128, null, true, pictureCallback));
    }
    
    private void findObj()
    {
        //find obj in slot
    	if(!_avatarObj)
    	{
    		_avatarObj = transform.Find("avatarPic").gameObject;
    	}
    	
    	if(!_nameSprFnt)
    	{
    		_nameSprFnt = transform.Find("name").GetComponent<exSpriteFont>();
    	}

    }
    
    /// <summary>
    /// The _isHide flag makes repeated calls do nothing. Its state is separate from
    /// _isRendererShow, which HideAllRenderer and ShowAllRenderer use.
    /// </summary>
    public void hideAll()
    {
        if(_isHide)
            return;
        if(_trfArr.Length == 0)
            _trfArr = GetComponentsInChildren<Transform>();
        foreach (var item in _trfArr)
        {
            if (item.renderer)
            {
                item.renderer.enabled = false;
            }
        }
        _isHide = true;
    }
    public void showAll()
    {
        if(!_isHide)
            return;
        if(_trfArr.Length == 0)
            _trfArr = GetComponentsInChildren<Transform>();
        foreach (var item in _trfArr)
        {  
            if (item.renderer)
            {
                item.renderer.enabled = true;
            }
        }
        _isHide = false;
    }
    
    public void hideInviteBT()			// Inst not use
    {
        if (!_inviteBT)
        {
            _inviteBT = GetComponentInChildren<LAPSimpleBt>();     // this slot's own button
        }
        _inviteBT.gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// Update calls this every frame while the slot is out of range; the flag limits the loop to
    /// the frame when the state changes.
    /// </summary>
    public void HideAllRenderer()
    {
    	if(!_isRendererShow)
    		return;
        foreach (Renderer r in rendererList)
        {
            r.enabled = false;
        }
        _isRendererShow = false;
    }
    
    public void ShowAllRenderer()
    {
    	if(_isRendererShow)
    		return;
        foreach (Renderer r in rendererList)
        {
            r.enabled = true;
        }
        _isRendererShow = true;
    }
    

    public void disableInviteBtCollider()   	// that slot's inviteBT (self-living)
    {
        if (!_inviteBT)
        {
            _inviteBT = GetComponentInChildren<LAPSimpleBt>();     // this slot's own button
        }
        // An inactive button, such as the one hidden for the player's own id, is left untouched.
        if (_inviteBT.gameObject.activeInHierarchy)	// false is continue, true is hide
        {
            _inviteBT.collider.enabled = false;
        }
    }
    public void enableInviteBtCollider()
    {
        if (!_inviteBT)
        {
            _inviteBT = GetComponentInChildren<LAPSimpleBt>();     // this slot's own button
        }
        if (_inviteBT.gameObject.activeInHierarchy)	// false is continue, true is show
        {
            _inviteBT.collider.enabled = true;
        }
    }
}
