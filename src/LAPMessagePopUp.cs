/*
 * Shows pending app requests as a scrollable list of slots that can be removed singly, by
 * selection or all at once. setShow rebuilds the view. It resets input panning, finds the children
 * of msgSet and picks a layout: an empty inbox when not logged in, a loading icon with a
 * five-second timeout while requests still load, or one slot per request id. The removal methods
 * tell LAPAppRequestsController first, then drop slots from the list, the id map and the
 * selection, and re-stack the rest. onPan, Update and moveMsgSet share inertia and touch state to
 * drag the list and snap it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPMessagePopUp:PopUp{

/// <summary>
/// Prefab cloned once per request in setShow; it must carry an LAPAppReqShow component, because the
/// clone's component is read without a null check.
/// </summary>
public GameObject slotMsgPF;

	/// <summary>
	/// Slots in display order; slot k sits _gap*k below slotMsgSet's position. Null until setShow
	/// first reaches its list-building branch.
	/// </summary>
	List<LAPAppReqShow> _msgToShowList;
    /// <summary>
    /// The same slots keyed by request id, so removals can reach a slot's object from the id alone.
    /// </summary>
    Dictionary<string, LAPAppReqShow> _appReqToShowDic = new Dictionary<string, LAPAppReqShow>();
    /// <summary>
    /// Vertical spacing between slots; it is also the page unit and, halved, the overscroll margin.
    /// </summary>
    float _gap = 110;
    /// <summary>
    /// Lowest y the list rests at. moveToPage(0) goes here, and moveMsgSet snaps back once the list
    /// drops below 45 (100 minus half a gap).
    /// </summary>
    float _startY = 100;
    /// <summary>
    /// Highest y the list may rest at; findMaxY recomputes it and it starts at 170.
    /// </summary>
    float _maxY = 170;
    /// <summary>
    /// Scroller y when the list sits at world y 0; see moveMsgSet for the formula.
    /// </summary>
    readonly float SCROLLER_STARY_Y = 180;
    /// <summary>
    /// Multiplier applied to the list's world y per slot when placing the scroller.
    /// </summary>
    readonly float SCROLLER_SCALE_SIZE = 3;
	
	GameObject _slotMsgSetObj;
	GameObject _scrollerObj;
	GameObject _nomailCharIconObj;
	GameObject _nomailTxtObj;
	GameObject _acceptAllBTObj;
	GameObject _acceptSelectBTObj;
	GameObject _closeMsgNoMailBTObj;
	GameObject _closeMsgHasMailBTObj;
	GameObject _loadingIconObj;
	GameObject _panForeground;
	
	LAPSimpleBt _acceptAllBtCo;
	LAPSimpleBt _acceptSelectBtCo;

	/// <summary>
	/// Ids the player has ticked; addAppReqSelected keeps each id only once.
	/// </summary>
	List<string> _appReqSelectedList = new List<string>();
    /// <summary>
    /// Leftover vertical velocity after a pan. It is cut each frame by Update and moveMsgSet until
    /// the next pan replaces it.
    /// </summary>
    float _panInertia;
    /// <summary>
    /// Becomes true once the current gesture's net vertical pan reaches 20 in either direction, and
    /// is reset when all fingers lift.
    /// </summary>
    bool _everPan;
    public bool everPan{
        get{return _everPan;}
    }
    float _sumPan;
	/// <summary>
	/// Gate for onPan; true from setShow until hideSetObj.
	/// </summary>
	bool _isShowing;
	/// <summary>
	/// True when the current gesture began inside the list band, which lets onPan accept it even
	/// above that band.
	/// </summary>
	bool _isTouchInArea;
	
	/// <summary>
	/// Marks that a gesture ran since the last lift, so Update resets the gesture state only once
	/// per release; it starts true so the first touch-free frame also resets.
	/// </summary>
	bool _touch = true;

    /// <summary>
    /// Duplicates are ignored.
    /// </summary>
    public void addAppReqSelected(string appReq){
        if(!_appReqSelectedList.Contains(appReq)){
            _appReqSelectedList.Add(appReq);
        }
    }

    public void removeAppReqSelected(string appReq){
        if(_appReqSelectedList.Contains(appReq)){
            _appReqSelectedList.Remove(appReq);
        }
    }

    /// <summary>
    /// Runs through Invoke five seconds after setShow found requests still loading, and also from
    /// removeAppReqAll. It shows the empty-inbox layout and leaves the scroller as it is.
    /// </summary>
    public void invokeMessageTimeOut(){
        Debug.Log("invoke message timeout");
        _panForeground.SetActive(false);
        _acceptAllBTObj.SetActive(false);
        _acceptSelectBTObj.SetActive(false);
        _nomailCharIconObj.SetActive(true);
        _nomailTxtObj.SetActive(true);
        _loadingIconObj.SetActive(false);
        _closeMsgHasMailBTObj.SetActive(false);
        _closeMsgNoMailBTObj.SetActive(true);
    }

    public void setShow(){
        _isShowing = true;
		Debug.Log("[[ in setShow ]]");
		
        // Without this, a timeout pending from an earlier loading pass would overwrite the layout
        // chosen now.
        if(IsInvoking("invokeMessageTimeOut")) CancelInvoke("invokeMessageTimeOut");

		// reset input pan event
		Singleton<InputManager>.instance.resetEventPan();
		Singleton<InputManager>.instance.eventPan.Add(onPan);

        // Each child lookup runs only while its cached reference is missing. The child must exist
        // under msgSet, or Find returns null and .gameObject throws.
        if(!_slotMsgSetObj){
            _slotMsgSetObj = transform.Find("msgSet").Find("slotMsgSet").gameObject;
        }

        if(!_nomailTxtObj){
            _nomailTxtObj = transform.Find("msgSet").Find("nomailText").gameObject;
        }

        if(!_nomailCharIconObj){
            _nomailCharIconObj = transform.Find("msgSet").Find("noMailCharIcon").gameObject;
        }

        if(!_acceptAllBTObj){
            _acceptAllBTObj = transform.Find("msgSet").Find("acceptAllBT").gameObject;
            _acceptAllBtCo = _acceptAllBTObj.GetComponent<LAPSimpleBt>();
            _acceptAllBtCo.msgPopup = this;
        }

        if(!_closeMsgHasMailBTObj){
            _closeMsgHasMailBTObj = transform.Find("msgSet").Find("closeMessageBT").gameObject;
        }

        if(!_closeMsgNoMailBTObj){
            _closeMsgNoMailBTObj = transform.Find("msgSet").Find("closeMsgBT").gameObject;
        }

        if(!_loadingIconObj){
            _loadingIconObj = transform.Find("msgSet").Find("loadingIcon").gameObject;
        }
        
		if(!_panForeground){
            _panForeground = transform.Find("msgSet").Find("msgPanForeground").gameObject;
        }

        if(!_acceptSelectBTObj){
            _acceptSelectBTObj = transform.Find("msgSet").Find("acceptSelectBT").gameObject;
            _acceptSelectBtCo = _acceptSelectBTObj.GetComponent<LAPSimpleBt>();
            _acceptSelectBtCo.msgPopup = this;
        }

        // Destroys the slots from a previous showing. After Clear the list is empty, so the build
        // branch below runs again whenever it is reached.
        if(_msgToShowList != null && _msgToShowList.Count > 0){
            foreach(LAPAppReqShow req in _msgToShowList){
                Destroy(req.gameObject);
            }
            _msgToShowList.Clear();
        }
        
        // Not logged in: show the empty-inbox layout with the scroller hidden, and build no slots.
        if(!LAPFacebook.instance.isLoggedIn()){
            _panForeground.SetActive(false);
            _acceptAllBTObj.SetActive(false);
            _acceptSelectBTObj.SetActive(false);
            _nomailCharIconObj.SetActive(true);
            _nomailTxtObj.SetActive(true);
            _loadingIconObj.SetActive(false);
            _closeMsgHasMailBTObj.SetActive(false);
            _closeMsgNoMailBTObj.SetActive(true);
            _scrollerObj.SetActive(false);
            return;
        }

        // Requests still loading: show only the loading icon, arm the five-second timeout, and
        // subscribe setShow so it runs again when the request check calls back.
        if(!LAPAppRequestsController.instance.isLoadAppReqFinish){
            _panForeground.SetActive(false);
            _acceptAllBTObj.SetActive(false);
            _acceptSelectBTObj.SetActive(false);
            _nomailTxtObj.SetActive(false);
            _closeMsgNoMailBTObj.SetActive(false);
            _loadingIconObj.SetActive(true);
            _closeMsgHasMailBTObj.SetActive(false);
            _nomailCharIconObj.SetActive(false);
            _scrollerObj.SetActive(false);
            if(IsInvoking("invokeMessageTimeOut")) CancelInvoke("invokeMessageTimeOut");
            Invoke("invokeMessageTimeOut", 5);
            // keep eventListener with facebook for checkappreq.
            LAPFacebook.instance.onCheckAppreqCallbackEvent += setShow;
            return;
        }

        _loadingIconObj.SetActive(false);
        // Builds one slot per id in appReqIdList order; when there are no ids, the empty-inbox
        // layout is shown instead.
        if(_msgToShowList == null || _msgToShowList.Count == 0){
            _msgToShowList = new List<LAPAppReqShow>();
            if(LAPAppRequestsController.instance.appReqIdList.Count > 0){
                _nomailCharIconObj.SetActive(false);
                _nomailTxtObj.SetActive(false);
                _panForeground.SetActive(true);
                _acceptAllBTObj.SetActive(true);
                _acceptSelectBTObj.SetActive(true);
                _closeMsgNoMailBTObj.SetActive(false);
                _closeMsgHasMailBTObj.SetActive(true);

                int j = 0;
                foreach(string appReqId in LAPAppRequestsController.instance.appReqIdList){
                    // Each entry must be a Dictionary<string, object> with an id key; otherwise
                    // the casts and indexers throw.
                    object appReqInfoObj = LAPAppRequestsController.instance.appReqIdToObjDic[appReqId];
                    Dictionary<string, object> appReqInfoDic = (Dictionary<string, object>)appReqInfoObj;
                    Dictionary<string, object> userFromDic = null;
                    if(appReqInfoDic.ContainsKey("from")){
                        userFromDic = (Dictionary<string, object>)appReqInfoDic["from"];
                    }
                    // The type is the text after type: in the first comma-separated field of data.
                    // For example, data type:A,from:42,x gives A, and a first field without that
                    // prefix leaves the type empty.
                    string msgType = string.Empty; 
                    if(appReqInfoDic.ContainsKey("data")){
                        string appdata = appReqInfoDic["data"].ToString();
                        string[] dataArr = appdata.Split(',');
                        string typeStr = dataArr[0];
                        string typePrefix = "type:";
                        if(typeStr.StartsWith(typePrefix)){
                            msgType = typeStr.Substring(typePrefix.Length);
                        }
                    } else {
                        Debug.LogError("message type not founded.");
                    }

                    // The world position comes from the slot index, 110 units per step below
                    // slotMsgSet; assigning the parent afterwards keeps that world position.
                    GameObject slotMsgGObj = Instantiate(slotMsgPF, 
                                                        new Vector3(_slotMsgSetObj.transform.position.x,
                                                                    _slotMsgSetObj.transform.position.y - _gap*j,
                                                                    _slotMsgSetObj.transform.position.z),
                                                                    Quaternion.identity) as GameObject;
                    slotMsgGObj.transform.parent = _slotMsgSetObj.transform;
                    LAPAppReqShow appReqCo = slotMsgGObj.GetComponent<LAPAppReqShow>();
                    appReqCo.appReqId = appReqInfoDic["id"].ToString();
                    // With a from entry, the name, id and type come from it. Without one, only
                    // userId comes from data, plus userName when the id is a known friend, and the
                    // type is not set.
                    if(userFromDic != null){
                        appReqCo.userName = userFromDic["name"].ToString();
                        appReqCo.userId = userFromDic["id"].ToString();
                        appReqCo.type = msgType;
                    } else if(appReqInfoDic.ContainsKey("data")){
                        Debug.LogWarning("userFromDic is null so find new from");
                        string dataStrFromAppreq = (string)appReqInfoDic["data"];
                        Debug.Log("dataStr " + dataStrFromAppreq);
                        string fromPrefix = "from:";
                        // For example, data type:A,from:42,x leaves 42,x after the prefix, which
                        // splits into 42 and x, so userId becomes 42. If from: is the last field,
                        // no comma follows it and no id is set.
                        int indexFromStart = dataStrFromAppreq.IndexOf(fromPrefix);
                        if(indexFromStart != -1){
                            indexFromStart += fromPrefix.Length;
                            string fromFull = dataStrFromAppreq.Substring(indexFromStart);
                            string[] fromArr = fromFull.Split(',');
                            if(fromArr.Length > 1){
                                string friendId = fromArr[0];
                                appReqCo.userId = friendId;
                                if(LAPPlayerInfo.instance.friendIdToName.ContainsKey(friendId)){
                                    appReqCo.userName = LAPPlayerInfo.instance.friendIdToName[friendId];
                                }
                            }
                            
                        }
                    }
                    
                    appReqCo.msgPopup = this;
                    _msgToShowList.Add(appReqCo);
                    _appReqToShowDic[appReqId] = appReqCo;
                    // From the third slot on, z is set to 100; the removal methods later restore
                    // every remaining slot's z to slotMsgSet's.
                    if(_msgToShowList.IndexOf(appReqCo) > 1){
                        appReqCo.gameObject.transform.position = new Vector3(appReqCo.gameObject.transform.position.x, appReqCo.gameObject.transform.position.y, 100);
                    }
                    j++;
                }

                // The scroller turns on only for four or more slots; with three or fewer, this
                // branch leaves it as it was.
                if(j > 3){
                    _scrollerObj.SetActive(true);
                }
            } else {
                _nomailCharIconObj.SetActive(true);
                _nomailTxtObj.SetActive(true);
                _acceptAllBTObj.SetActive(false);
                _panForeground.SetActive(false);
                _acceptSelectBTObj.SetActive(false);
                _closeMsgNoMailBTObj.SetActive(true);
                _closeMsgHasMailBTObj.SetActive(false);
                
            }
        }
        // Every path that reaches here ends at page 0, so the list starts at y 100 with freshly
        // computed bounds.
        _slotMsgSetObj.SetActive(true);
        findMaxY();
        LAPFacebook.instance.resetEvent();
        moveToPage(0);
    }

    public void removeAppReq(string appReqId){
        // The controller is told before the view changes, even when no slot exists for the id.
        LAPAppRequestsController.instance.removeReq(appReqId);

        if(_appReqToShowDic.ContainsKey(appReqId)){
            Destroy(_appReqToShowDic[appReqId].gameObject);
            _msgToShowList.Remove(_appReqToShowDic[appReqId]);
            _appReqToShowDic.Remove(appReqId);
        }

        if(_appReqSelectedList.Contains(appReqId)){
            _appReqSelectedList.Remove(appReqId);
        }
        
        // Re-stacks the surviving slots at 110-unit steps so no gap remains where the removed slot
        // was.
        int k = 0;
        foreach(LAPAppReqShow show in _msgToShowList){
            show.gameObject.SetActive(true);
            show.transform.position = new Vector3(_slotMsgSetObj.transform.position.x, _slotMsgSetObj.transform.position.y - _gap*k, _slotMsgSetObj.transform.position.z);
            show.userId = show.userId; // update image and name
            k++;
        }
        findMaxY();


        // Last slot gone: switch to the empty-inbox layout.
        if(_msgToShowList.Count == 0){
            _panForeground.SetActive(false);
            _acceptAllBTObj.SetActive(false);
            _acceptSelectBTObj.SetActive(false);
            _nomailCharIconObj.SetActive(true);
            _nomailTxtObj.SetActive(true);
            _closeMsgNoMailBTObj.SetActive(true);
            _closeMsgHasMailBTObj.SetActive(false);
            _scrollerObj.SetActive(false);
        }
    }

    public void removeAppReqAll(){
        Debug.Log("-- in removeAppReqAll --");
        // Copies the slots first, because removing from _msgToShowList while enumerating it would
        // throw.
        List<LAPAppReqShow> tmpList = new List<LAPAppReqShow>();
        List<string> idList = new List<string>();
        foreach(LAPAppReqShow show in _msgToShowList){
            show.gameObject.SetActive(true);
            tmpList.Add(show);
            idList.Add(show.appReqId);
        }
        // All ids go to the controller in one call before any slot is destroyed.
        LAPAppRequestsController.instance.removeReqSelected(idList);

        foreach (LAPAppReqShow show in tmpList){
			_msgToShowList.Remove(show);
			if(_appReqToShowDic.ContainsKey(show.appReqId)){
                Destroy(_appReqToShowDic[show.appReqId].gameObject);
                _appReqToShowDic.Remove(show.appReqId);
            }
		}
        clearAppReqSelectedList();
        findMaxY();

        // Every request is gone: switch to the empty-inbox layout (the one the load timeout shows).
        invokeMessageTimeOut();
        _scrollerObj.SetActive(false);
    }

    public void removeAppReqSelected(){
        Debug.Log("[in removeAppReqSelected]");
        Debug.Log("[appReqSelected count]: " + _appReqSelectedList.Count);
        // With nothing selected, the controller is not called and the layout does not change.
        if(_appReqSelectedList.Count == 0) return;

        // The controller is told first; then each selected id that has a slot is destroyed and
        // unlinked, and ids without a slot are skipped.
        LAPAppRequestsController.instance.removeReqSelected(_appReqSelectedList);
        Debug.Log("[[afterRemoveReqSelected]]");
        foreach(string appReq in _appReqSelectedList){
            Debug.Log("[[in appReqSelectedList]]");
            if(_appReqToShowDic.ContainsKey(appReq)){
                Debug.Log("[[in if appReqToShowDic has containsKey]]");
                Destroy(_appReqToShowDic[appReq].gameObject);
                _msgToShowList.Remove(_appReqToShowDic[appReq]);
                _appReqToShowDic.Remove(appReq);
            }
        }
        clearAppReqSelectedList();

        int k = 0;
        foreach(LAPAppReqShow show in _msgToShowList){
            Debug.Log("[[in foreach set msgToShow]]");
            show.gameObject.SetActive(true);
            show.transform.position = new Vector3(_slotMsgSetObj.transform.position.x, _slotMsgSetObj.transform.position.y - _gap*k, _slotMsgSetObj.transform.position.z);
            k++;
        }
        findMaxY();

        
        if(_msgToShowList.Count == 0){
            _panForeground.SetActive(false);
            _acceptAllBTObj.SetActive(false);
            _acceptSelectBTObj.SetActive(false);
            _nomailCharIconObj.SetActive(true);
            _nomailTxtObj.SetActive(true);
            _closeMsgNoMailBTObj.SetActive(true);
            _closeMsgHasMailBTObj.SetActive(false);
            _scrollerObj.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the list instead of clearing it, so a list already handed to removeReqSelected
    /// keeps its ids.
    /// </summary>
    public void clearAppReqSelectedList(){
        _appReqSelectedList = new List<string>();
    }

    /// <summary>
    /// Caches msgSet and its starting world position on the first call; later calls change nothing.
    /// </summary>
    public void findSetObj(){
        if (!_groupObj) {
			_groupObj = transform.Find("msgSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}
    }

    public override void hideSetObj(){
        
        base.hideSetObj();
        // Clearing _isShowing makes onPan ignore pans, and cancelling the timeout stops it from
        // redrawing a hidden popup.
        _slotMsgSetObj.SetActive(false);
        _scrollerObj.SetActive(false);
        _isShowing = false;
        if(IsInvoking("invokeMessageTimeOut")) CancelInvoke("invokeMessageTimeOut");
    }

    void Awake(){
        // Looked up by global name, so msgScroller must be active when Awake runs; setShow and the
        // removals use it without a null check.
        _scrollerObj = GameObject.Find("msgScroller");
    }

    protected override void Update(){
        base.Update();

		// No finger down: coast on the leftover inertia. moveMsgSet and the line below each cut it
		// by 10%, leaving 81% per frame; for example, 10 moves the list 10 units and then drops to
		// 8.1.
		if (Input.touchCount == 0) {
			if (_panInertia != 0){
				moveMsgSet(new Vector3(0, _panInertia,0));
				_panInertia -= _panInertia * 0.1f;
			}
			
			// Runs once after the fingers lift and clears the gesture state for the next touch.
			if (_touch) {
				_touch = false;
				_isTouchInArea = false;
                _everPan = false;
                _sumPan = 0;
			}
			
		} else if (Input.touchCount > 0) {
			
			// A touch that begins between a quarter and two thirds of the screen height stops any
			// snap tween so the finger takes over; on a 960-pixel-high screen that band is y 240
			// to 640.
			foreach(Touch t in Input.touches){
				if(t.phase == TouchPhase.Began){
					// avoid in animation
					if(t.position.y > Screen.height/4f){
						if(t.position.y < Screen.height - Screen.height/3f){
							iTween.Stop(_slotMsgSetObj);
							// Set only for a touch that begins in the list's band, so a pan that
							// starts near the top is left to onPan's area check.
							_isTouchInArea = true;
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Receives each pan delta from InputManager.
    /// </summary>
    void onPan(Vector2 diffDistance){
        if(!_isShowing) return;

        // Accumulates the gesture's net vertical travel for everPan. With no finger down, the area
        // check is skipped and the delta is applied.
        if(Input.touchCount > 0){
			_touch = true;
            _sumPan += diffDistance.y;
            if(Mathf.Abs(_sumPan) >= 20){
                _everPan = true;
            }
			
			// move at only 2/3 middle of window.
			if(Input.touches[0].position.y < Screen.height/4f 
				|| (Input.touches[0].position.y > Screen.height - Screen.height/3f && !_isTouchInArea)
			){
				// nothing to do
				return;
			}
		}

        // The list moves opposite to the delta, and 80% of the delta becomes inertia; for example,
        // a delta y of 15 moves the list -15 and leaves inertia at -12.
        moveMsgSet((Vector3)diffDistance * -1);
        _panInertia = -diffDistance.y * 0.8f;
    }

    /// <summary>
    /// Moving past half a slot beyond either end snaps back with a tween; moveMsgSet runs every
    /// frame while inertia is nonzero.
    /// </summary>
    void moveMsgSet(Vector3 movePos){
        // The x and z of movePos are dropped; only y moves the list.
        _slotMsgSetObj.transform.localPosition += new Vector3(0, movePos.y, 0);
        _panInertia -= _panInertia *0.1f;

        if(_slotMsgSetObj != null && _msgToShowList != null){
            // For example, 5 slots give _maxY 450, so past 505 the list tweens to page 3, which is
            // y 430 (100 + 3*110) and below the clamp.
            if(_slotMsgSetObj.transform.localPosition.y < _startY - _gap/2){
                moveToPage(0);
            } else if(_slotMsgSetObj.transform.localPosition.y > _maxY + _gap/2){
                moveToPage(_msgToShowList.Count - 2);
            }
        }

        // Scroller y is 180 minus three times the list's world y per slot; for example, world y
        // 200 with 4 slots gives 180 - 50*3 = 30.
        if(_msgToShowList != null && _scrollerObj.activeInHierarchy){
            float movePosPerSlot = _slotMsgSetObj.transform.position.y/_msgToShowList.Count;
            float finalPosScroller = SCROLLER_STARY_Y - movePosPerSlot*SCROLLER_SCALE_SIZE;
            _scrollerObj.transform.position = new Vector3(_scrollerObj.transform.position.x, finalPosScroller, _scrollerObj.transform.position.z);
        }
    }

    /// <summary>
    /// E.g. 5 slots: |100 - 110*5| = 450. With two or fewer it is the starting 170.
    /// </summary>
    void findMaxY(){
        // Sets the bound that moveToPage clamps to and that moveMsgSet's overscroll test uses;
        // _msgToShowList must already exist.
        if(_msgToShowList.Count > 2){
            _maxY = Mathf.Abs(_startY - _gap*_msgToShowList.Count);
        } else {
            _maxY = 170;
        }
        
    }

    int _page = 1;
    public int page{
        get{return _page;}
    }

    void moveToPage(int page){
        Debug.Log("go to page : " + page);
        // Page p means y = _startY + p*_gap, clamped to [_startY, _maxY]; for example, page 2
        // gives 320, but with 2 slots _maxY is 170, so the target becomes 170.
        float yToMove = _startY + page*_gap;
        Debug.Log("go to pos" + yToMove);
        if(yToMove < _startY){
            Debug.Log("pos y = start y >> start y =" + _startY);
            yToMove = _startY;
        } 

        if(yToMove > _maxY){
            Debug.Log("pos y = maxy = " + _maxY);
            yToMove = _maxY;
        }

        // Tweens over one second to that y in world space, keeping the current world x and z.
        iTween.MoveTo(_slotMsgSetObj, new Vector3(_slotMsgSetObj.transform.position.x, yToMove, _slotMsgSetObj.transform.position.z), 1);
    }


}
