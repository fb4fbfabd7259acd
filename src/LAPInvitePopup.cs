using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Invite popup that builds one slot per friend not yet playing, pans them vertically with touch,
/// and lets them glide with inertia.
/// </summary>
public class LAPInvitePopup : PopUp 
{
    public GameObject    randInviteSlotObj;
    #region Private Property
    private GameObject  _invitePanSet;
    private bool    _isPopupAlreadySet = false;
    private List<GameObject> slotList;
    private List<object> friendList;

    private bool    _isTouchInArea = false;
    private bool    _isShowing = false;
    
    private float   _sumPan;
    private float   _panInertia = 0;
    private bool    _everPan = false;
    #endregion

    #region Constanst
    /// <summary>
    /// Slot x, first slot y and row spacing used when the slots are created.
    /// </summary>
    private float   _xInvitePos = 70;
    private float yInviteStartPos = 170;
    private float _inviteGap = 120;

    /// <summary>
    /// Pan limits; _maxY is recalculated in findMaxY when the list is longer than four.
    /// </summary>
    private float _maxY = 170;  	// max pos child
    private float _startY = -80;	// -80 focus
    private float _gap = 85;
    #endregion
    
    #region Public Property


    public bool isPopupAlreadySet
    {
    	get{return _isPopupAlreadySet;}
    }
    #endregion


    // Use this for initialization
    protected override void Start () 
    {
        base.Start();
        
    }
	
    private bool    _touch = true;
    // Update is called once per frame
    protected override void Update () 
    {
        base.Update();
        
        if(LAPPlayerInfo.instance.isAvatarRewardEnable)
        {
        	LAPPlayerInfo.instance.isAvatarRewardEnable = false;
        }
        
        if(Input.touchCount == 0)
        {
            if(_panInertia!=0)
            {
                moveInvite(new Vector3(0,_panInertia,0));
                // Inertia shrinks by a tenth on each frame here and again inside moveInvite, so it
                // loses about 19% per frame.
                _panInertia -= (_panInertia*.1f);   			// for slow down
            }
            if(_touch)
            {
                _touch = false;
                _isTouchInArea = false;
                _everPan = false;
                _sumPan = 0;
            }
        }else if(Input.touchCount > 0)
        {
            foreach (Touch t in Input.touches)
            {
                if (t.phase == TouchPhase.Began)
                {
                    // A touch between a quarter and two thirds of the screen height stops any
                    // running snap tween, so the finger can take over the list, and marks the
                    // touch as in the area.
                    if(t.position.y>Screen.height/4f)
                    {
                        if (t.position.y < Screen.height - Screen.height / 3f)
                        {
                            iTween.Stop(_invitePanSet);     // - limit s that can tap in safety area
                            _isTouchInArea = true;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Resets the pan set to the origin, then builds the slots; must be called before the popup is
    /// shown.
    /// </summary>
    public void findSetObj()
    {
    	if(!_groupObj)
    	{
    		_groupObj = transform.Find("InviteSet").gameObject;
    	}
    	_startOptionGroup = _groupObj.transform.position;
    	
    	_invitePanSet = _groupObj.transform.Find("invitePanSet").gameObject;
        if (_invitePanSet)
        {
            Debug.Log("FOUND PAN SET");
            _invitePanSet.transform.localPosition = Vector3.zero;
            _invitePanSet.SetActive(true);
        }
        showblackAlpha();
        setPopup();
    }
    /// <summary>
    /// Destroys the slots created in setPopup, so a later setPopup starts with an empty list.
    /// </summary>
    public override void hideSetObj()
    {
        base.hideSetObj();
        foreach (GameObject slotObj in slotList)
        {
            Destroy(slotObj);
        }
        _invitePanSet.SetActive(false);
        _isShowing = false;
        _isPopupAlreadySet = false;
        LAPRankingSlotController.instance.setupPanAble();
    }

    public void setPopup()        // setPopup - Set up before show, if setPopup set up in Option Pan -> not listen on time
    {
        
        Debug.Log("setPopup : set pan event");
        
        // Clears earlier pan handlers first, so only this popup receives pan events while it is
        // open.
        InputManager.instance.resetEventPan();
        InputManager.instance.eventPan.Add(new InputManager.PanEvent(onPan));
        
        
        slotList = new List<GameObject>();

        Debug.Log("instantiate inviteslot");
        // Up to INVITE_LIST_NUMBER slots, one per id in friendNotInstalledIdList.
        for (int i = 0; i < LAPSetting.INVITE_LIST_NUMBER && i < LAPPlayerInfo.instance.friendNotInstalledIdList.Count; i++)
        {
            GameObject slotObj = Instantiate(randInviteSlotObj, new Vector3(_xInvitePos, yInviteStartPos - (_inviteGap * i), -1), Quaternion.identity) as GameObject;
            slotList.Add(slotObj);

            LAPInviteSelectSlot slot = slotObj.GetComponent<LAPInviteSelectSlot>();
            slot.userId = LAPPlayerInfo.instance.friendNotInstalledIdList[i];
            if (LAPPlayerInfo.instance.friendIdToName.ContainsKey(slot.userId))
            {
                slot.setName(LAPPlayerInfo.instance.friendIdToName[slot.userId]);
            }
            else
            {
                // An empty name makes the slot fetch the name from Facebook.
                slot.setName(string.Empty);
            }
            slot.setPicture();
            slot.useInPopup = true;

            // Slots are parented to the pan set and their local position is set again, so they
            // move with it when it is panned.
            slotObj.transform.parent = _invitePanSet.transform;

            slotObj.transform.localPosition = new Vector3(_xInvitePos, yInviteStartPos - (_inviteGap * i), -1);

        }
        _isPopupAlreadySet = true;	// stop set
        _isShowing = true;			// show invite set

        findMaxY();
        LAPUpMain.instance.disableAllBt();
    }
    

    /// <summary>
    /// Lists longer than four slots need a larger upper limit; for example, with 10 slots it is
    /// |-80 - 85*10| = 930.
    /// </summary>
    private void findMaxY()         // for not too high or low(for class that extend PopUp, instance will calling continue)
    {
    	if(LAPSetting.INVITE_LIST_NUMBER > 4)	// Max 4 child on
    	{
    		_maxY = Mathf.Abs(_startY - (_gap*LAPSetting.INVITE_LIST_NUMBER));
    	}
    }
    private void onPan(Vector2 diffDistance)      // pan slow down Ref 5.26
    {
    	
        if (!_isShowing)		//	 end showing = never correct
        {
            return;
        }
        
        // After the touch has moved 20 units in total, it counts as a pan.
        if (Input.touchCount > 0)       // 0 or 1 latest
        {
            _touch = true;
            _sumPan += diffDistance.y;
            if (Mathf.Abs(_sumPan) >= 20)                    // Distance Pan
            {
                _everPan = true;
            }


            // && binds tighter than ||, so a touch below a quarter of the height is always
            // ignored, and a touch in the top third is ignored only if it did not begin in the
            // area.
            if (Input.touches[0].position.y < Screen.height / 4f || Input.touches[0].position.y > Screen.height - Screen.height / 3f && !_isTouchInArea)      // in area - Condition is |a&b| ... always listen if move first click below the line
            {
                return;
            }


        }
        moveInvite(diffDistance * -1);
        // Inertia continues in the direction of the last drag, at 0.8 of its speed.
        _panInertia = -diffDistance.y * .8f;      // more faster than slot pan, but depend too
    }


    private void moveInvite(Vector3 movePos)
    {
    	_invitePanSet.transform.localPosition += new Vector3(0,movePos.y,0);
    	_panInertia -= (_panInertia * .1f);  		  // for slow down
    	
    	// Half a row past either end snaps the list back to that end.
    	if(_invitePanSet != null)
    	{
    		if(_invitePanSet.transform.localPosition.y < (_startY - _gap / 2))
    		{
    			moveToPage(0);
    		}else if(_invitePanSet.transform.localPosition.y > (_maxY + _gap /2))
    		{
    			// This page number is clamped to _maxY inside moveToPage.
    			moveToPage(LAPSetting.INVITE_LIST_NUMBER + 1);
    		}
    	}
    }

	private void moveToPage(int page)
	{	// not allow move out of Max or Min
		// For example, page 2 gives -80 + 2*85 = 90, which is then clamped into [_startY, _maxY].
		float y = _startY + page * _gap;
		if(y < _startY)y = _startY;
		if(y > _maxY)y = _maxY;
		iTween.MoveTo(_invitePanSet,new Vector3(0,y,_invitePanSet.transform.position.z),1f);
	}
    
}
