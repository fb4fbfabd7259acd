/*
 * Builds and scrolls the ranking list on the ranking screen. Update calls setupRankingSlot every
 * frame while that screen is shown. That method returns early until friend ids and scores are
 * ready, counting down retry timers for reloading them. Once they are ready it instantiates one
 * avatar slot per friend, up to four random invite slots and one invite slot, each GAP below the
 * previous row, starting at _startY under the AvatarSlotSet object. Touches in Update and the pan
 * handler registered by setupPanAble move that parent object, with inertia after release and an
 * iTween snap back past either end. refreshRankingSlot clears the slots and the done flag so the
 * next call rebuilds them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LAPRankingSlotController : Singleton<LAPRankingSlotController> {

	/// <summary>
	/// Vertical distance between consecutive rows; row n is placed at _startY - GAP * n.
	/// </summary>
	private readonly int GAP = 147;
	
	public GameObject avatarSlotObj;
	public GameObject inviteSlot;
	public GameObject randInviteSlot;

	/// <summary>
	/// Parent of every slot, found by name in findAvatarSlotObj; all scrolling moves this object,
	/// not the individual slots.
	/// </summary>
	private GameObject _avatarSlotSetObj;
	
	/// <summary>
	/// While building, this counts the rows placed so far (friends, random invites, invite slot);
	/// after building it is decremented so it holds the last row index.
	/// </summary>
	private int _maxIndex;
	private int _topRowIndex;

	
	/// <summary>
	/// Vertical speed carried on after the finger lifts; set from the last pan and reduced by 10%
	/// on each frame with no touch in Update.
	/// </summary>
	private float _panInertia;
	/// <summary>
	/// Upper limit for the parent's y, computed after building so that the last three rows can
	/// still be shown.
	/// </summary>
	private float _maxY;
	/// <summary>
	/// Running total of every vertical move applied through moveRanking.
	/// </summary>
	private float _sumMoveY;

	/// <summary>
	/// Set once the pans of the current touch add up to at least 20 units in either direction, so
	/// callers of everPan can tell a drag from a tap; cleared when all touches end.
	/// </summary>
	private bool _everPan;
	private float _sumPan;

	private bool _touch;
	/// <summary>
	/// True when the current touch began inside the middle band of the screen; this lets onPan keep
	/// scrolling after the finger moves into the top third.
	/// </summary>
	private bool _isTouchInArea ;

	/// <summary>
	/// Makes setupRankingSlot build the slots only once per refresh, although Update calls it every
	/// frame.
	/// </summary>
	private bool _isFinishSetRankingSlot;

	private List<LAPFacebookData> _avatarSlotList = new List<LAPFacebookData>();

	/// <summary>
	/// Maps a friend id to its slot, for hideSendHeartBT.
	/// </summary>
	private Dictionary<string,LAPFacebookData> _userIdToAvatarSlotDic = new Dictionary<string, LAPFacebookData>();
	
    private int _page = 1;
	private bool _canPan = true;
	/// <summary>
	/// Fallback y of the first row; replaced by the parent's actual y the first time AvatarSlotSet
	/// is found.
	/// </summary>
	private float _startY = -35;

	/// <summary>
	/// Frame countdowns before retrying the friend list load (120) and the score load (240) in
	/// setupRankingSlot.
	/// </summary>
	private int _delayLoadFriendAgainList = 120;
	private int _delayLoadParseAgain = 240;

	/// <summary>
	/// Score reloads still allowed; each retry uses one, so with the starting value of 1 only a
	/// single reload is made.
	/// </summary>
	private int _availableReloadRanking = 1;

	public int maxIndex
	{
		get { return _maxIndex; }
	}

	public int topRowIndex
	{
		get { return _topRowIndex; }
	}

	public int page
	{
		get { return _page; }
	}
	
	public bool everPan
	{
		get { return _everPan; }
	}
	
	
	public void setupPanAble()
	{
		// Disable input pan when inviteGroupPF is running.
		GameObject invitePopupObj = GameObject.Find("inviteGroupPF");
		if(invitePopupObj != null)
		{
			LAPInvitePopup invitePopupCo = invitePopupObj.GetComponent<LAPInvitePopup>();
			if(invitePopupCo.isPopupAlreadySet)
			{
				Debug.Log("found invite popup setupPanable abort");
				return;
			}
		}
		
		
		// The pan handlers are reset before onPan is added, as disablePan also does, so calling
		// this again after each rebuild does not stack handlers.
		Singleton<InputManager>.instance.resetEventPan();
		Singleton<InputManager>.instance.eventPan.Add(new InputManager.PanEvent(onPan));
	}
	
	public void disablePan()
	{
		Singleton<InputManager>.instance.resetEventPan();
	}

	public bool isFinishSetRankingSlot
	{
		get { return _isFinishSetRankingSlot; }
	}

	/// <summary>
	/// Rebuilds only on the ranking screen, and only when the needed source is available: an
	/// internet connection for the global ranking, a Facebook login otherwise. Existing slots are
	/// destroyed and the parent is put back at _startY before building.
	/// </summary>
	public void refreshRankingSlot()
	{
		if(Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.RANKINGSCREEN)
		{
			return;
		}

		if(Singleton<RankingScreen>.instance.isInGlobalRanking)
		{
			if(!Singleton<LANetWork>.instance.isConnectedToInternet)
			{
				return;
			}
		}
		else
		{
			if(!Singleton<LAPFacebook>.instance.isLoggedIn())
			{
				return;
			}
		}

		clearAllRankingRenderer();

		// Reset rank list when refresh data.
		if(_avatarSlotSetObj)
		{
			_avatarSlotSetObj.transform.position = new Vector3(
															_avatarSlotSetObj.transform.position.x,
															_startY,
															_avatarSlotSetObj.transform.position.z);
		}
		
		// Clearing the flag lets setupRankingSlot build again; if the data is not ready yet, the
		// calls from Update keep polling each frame until it is.
		_isFinishSetRankingSlot = false;
		setupRankingSlot();
	}
	
	
	/// <summary>
	/// Looks up AvatarSlotSet by name only while it is unknown, and records its y as _startY, so
	/// every row position is measured from where the scene placed the list.
	/// </summary>
	private void findAvatarSlotObj()
	{
		if(_avatarSlotSetObj == null)
		{
			_avatarSlotSetObj = GameObject.Find("AvatarSlotSet");
			if(_avatarSlotSetObj != null)
			{
				_startY = _avatarSlotSetObj.transform.position.y;				
			}
		}
	}
	
	/// <summary>
	/// Destroys each child of the parent that carries LAPFacebookData and empties both lookups;
	/// does nothing before the parent has been found.
	/// </summary>
	public void clearAllRankingRenderer()
	{
		if (_avatarSlotSetObj == null)
		{
			return;
		}
		
		LAPFacebookData[] avatarSlotArr = _avatarSlotSetObj.GetComponentsInChildren<LAPFacebookData>();
		foreach(LAPFacebookData avatarSlotCo in avatarSlotArr)
		{
			Destroy(avatarSlotCo.gameObject);
		}
		_avatarSlotList.Clear();
		_userIdToAvatarSlotDic.Clear();
	}
	
	/// <summary>
	/// Acts as a polling state machine called every frame. It waits for scores to load (retrying
	/// the score load), then for the friend list (retrying the Facebook load), then for the scores
	/// to be set. After that it builds all rows once.
	/// </summary>
	public void setupRankingSlot()
	{
		if(Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.RANKINGSCREEN)
		{
			return;
		}

		if(!Singleton<LAParse>.instance.isLoadFriendsScoreFinish && !Singleton<LAParse>.instance.isSetFriendsScoreFinish)
		{
			// this is to reload parse if first time failed.
			if(Singleton<LAParse>.instance.isUseParse)
			{
				if(LAPPlayerInfo.instance.friendIdList != null)
				{
					// A count run out while offline goes on once the device is online again.
					if((_delayLoadParseAgain > 0 || Singleton<LANetWork>.instance.isConnectedToInternet) && _availableReloadRanking > 0)
					{
						// Starting at 240, the reload fires on the first frame the counter reaches
						// 0 or below while online. The counter then resets to 240 and one allowed
						// reload is used up, so with _availableReloadRanking at 1 no later reload
						// follows.
						_delayLoadParseAgain--;
						if(_delayLoadParseAgain <= 0 && Singleton<LANetWork>.instance.isConnectedToInternet)
						{
							_delayLoadParseAgain = 240;
							_availableReloadRanking--;
							
							Singleton<LAParse>.instance.loadFriendScore(LAPPlayerInfo.instance.friendIdList);
						}
					}
				}
			}
			
			return;
		}
		
		
		
		// A null friend list while logged in triggers loadFriendsAndRankingScore after each 120
		// counted frames; while logged out the method just waits.
		if(LAPPlayerInfo.instance.friendIdList == null)
		{
			if(!Singleton<LAPFacebook>.instance.isLoggedIn())
			{
				return;
			}
			
			
			Debug.Log(" LAPPlayerInfo.instance.friendIdList is null ");
			// A count run out while offline goes on once the device is online again.
			if(_delayLoadFriendAgainList > 0 || Singleton<LANetWork>.instance.isConnectedToInternet)
			{
				_delayLoadFriendAgainList--;
				if(_delayLoadFriendAgainList <= 0 && Singleton<LANetWork>.instance.isConnectedToInternet)
				{
					_delayLoadFriendAgainList = 120;
					Singleton<LAPFacebook>.instance.loadFriendsAndRankingScore();
				}
			}
			return;	
		}

		
		

		// Scores are loaded but not yet applied, so building waits.
		if(!Singleton<LAParse>.instance.isSetFriendsScoreFinish)
		{
			return;
		}

		if(isFinishSetRankingSlot)
		{
			return;
		}
		
		// The parent is looked up only at this point, so slots are never built without an object
		// to attach them to.
		findAvatarSlotObj();
		if (_avatarSlotSetObj == null)
		{
			return;	
		}
		
	
		
		// _maxIndex restarts at 0 and doubles as the row counter for positioning every slot type
		// below.
		_maxIndex = 0;
		List <string> facebookIdList;
					
		// With Parse the sorted id list sets the display order; otherwise friendIdList is used in
		// its own order.
		if(Singleton<LAParse>.instance.isUseParse)
		{
			facebookIdList = Singleton<LAPPlayerInfo>.instance.friendIdSortedList;	
		}
		else
		{
			facebookIdList = LAPPlayerInfo.instance.friendIdList;
		}
		
		List<string> topRankIdList = new List<string>();
		List<int> topRankScoreList = new List<int>();
		List<string> topRankNameList = new List<string>();
		
		
		// When get friend list, create all ranking slot.
		foreach (string facebookId in facebookIdList )
		{
			// IndexOf returns the first position of the id; currIndex only decides whether the id
			// is among the first three for the top rank.
			int currIndex = facebookIdList.IndexOf(facebookId);
			
			
			// Set  avatarSlot
			GameObject avatarSlotIns = Instantiate(
													avatarSlotObj,
													new Vector3(
																avatarSlotObj.transform.position.x,
																_startY - GAP * _maxIndex,
																avatarSlotObj.transform.position.z),
													Quaternion.identity)as GameObject;
			// The row was placed at _startY - GAP * _maxIndex. For example, with _startY -35 the
			// third friend (_maxIndex 2) lands at -35 - 294 = -329. Setting the parent keeps that
			// world position.
			LAPFacebookData avatarSlotCo = avatarSlotIns.GetComponent<LAPFacebookData>();
			avatarSlotIns.transform.parent = _avatarSlotSetObj.transform;

			// The score stays 0 when the chosen dictionary has no entry for the id; Parse scores
			// come from friendIdToScoreDic, Facebook scores from friendIdToScoreFBDic.
			int score = 0;
			if(Singleton<LAParse>.instance.isUseParse)
			{
				// always use parse.
				if(LAPPlayerInfo.instance.friendIdToScoreDic.ContainsKey(facebookId))
				{
					score = LAPPlayerInfo.instance.friendIdToScoreDic[facebookId];
				}
			}
			else if(LAPPlayerInfo.instance.friendIdToScoreFBDic.ContainsKey(facebookId))
			{
				score = LAPPlayerInfo.instance.friendIdToScoreFBDic[facebookId];
			}
			
			// Shows "Loading" as the name until friendIdToName has an entry for this id.
			string name = "Loading";
			if(LAPPlayerInfo.instance.friendIdToName.ContainsKey(facebookId))
			{
				name = LAPPlayerInfo.instance.friendIdToName[facebookId];
			}
			
			avatarSlotCo.setNameAndScore(name, score);
			avatarSlotCo.userId = facebookId;
			// Rank numbers start at 1, so the first friend shows rank 1.
			avatarSlotCo.rankCnt = _maxIndex + 1;
			
		
			// Uses the cached texture if there is one. Otherwise it starts a coroutine that
			// requests a 128 by 128 picture. The delegate captures the avatarSlotCo declared
			// inside this iteration, so each callback sets the picture of its own slot.
			if(LAPPlayerInfo.instance.fbIdToTextureDic.ContainsKey(facebookId))
			{
				avatarSlotCo.userTexture = LAPPlayerInfo.instance.fbIdToTextureDic[facebookId];
			}
			else
			{
				FBUtil.TextureCallback textureCallback = delegate(Texture t) {
					avatarSlotCo.userTexture = t;
				};
				
				StartCoroutine(FBUtil.GetPictureTexture(
														facebookId,
														128,
														128,
														null,
														true,
														textureCallback));
			}

			_avatarSlotList.Add(avatarSlotCo);
			// Assigning through the indexer means a repeated id replaces the earlier slot in the
			// lookup, while the list keeps both.
			_userIdToAvatarSlotDic[facebookId] = avatarSlotCo;

		
			// save top rank to parse.
			if(Singleton<LAParse>.instance.isUseParse)
			{
				// Only the first three ids in display order go into the top rank lists.
				if(currIndex < 3)
				{
					topRankIdList.Add (facebookId);
					topRankScoreList.Add (score);
					topRankNameList.Add(name);
				}
			}

			
		
			_maxIndex ++;
		}
		
		


		
		// determine random friend invitation.
		if(LAPPlayerInfo.instance.friendNotInstalledIdList != null 
			&& LAPPlayerInfo.instance.friendNotInstalledIdList.Count > 0)
		{
			Debug.Log("RANK : freind not play list =" + LAPPlayerInfo.instance.friendNotInstalledIdList.Count );

			// delete all rand inivite slots.
			if(Singleton<RankingScreen>.instance.isRandInviteShowed)
			{
				Debug.Log("delete all");
				GameObject[] totalInviteSlot = GameObject.FindGameObjectsWithTag(LAPTag.RAND_INVITE_SLOT);
				foreach( GameObject slot in totalInviteSlot )
				{
					Destroy(slot);
				}
			}
			
			// Adds at most four random invite slots, taken from the start of
			// friendNotInstalledIdList. They continue the same row spacing below the friends, at z
			// -0.1.
			for(int i = 0; i < 4 && i < LAPPlayerInfo.instance.friendNotInstalledIdList.Count; i++)
			{
				// Set invide slot
				GameObject inviteGO = Instantiate(
													randInviteSlot,
													new Vector3(
																randInviteSlot.transform.position.x,
																_startY - GAP * _maxIndex,
																- 0.1f),
													Quaternion.identity)as GameObject;
				
				LAPInviteSelectSlot inviteSelectSlotCo = inviteGO.GetComponent<LAPInviteSelectSlot>();
				inviteSelectSlotCo.userId = LAPPlayerInfo.instance.friendNotInstalledIdList[i];
				inviteSelectSlotCo.setName(string.Empty);
				inviteSelectSlotCo.setPicture();
				inviteGO.transform.parent = _avatarSlotSetObj.transform;
				_maxIndex++;
			}
			
			Singleton<RankingScreen>.instance.isRandInviteShowed = true;
		}
		
		
		// Add invite slot
		if(Singleton<LAPFacebook>.instance.isLoggedIn())
		{
			// Set invide slot
			GameObject inviteIns = GameObject.Find("inviteSlotPF(Clone)");
			// An existing object named inviteSlotPF(Clone) is moved to the next row instead of
			// making another one, so repeated rebuilds keep a single invite slot.
			if(!inviteIns)
			{
				inviteIns = Instantiate(
												inviteSlot,
												new Vector3(
															avatarSlotObj.transform.position.x,
															_startY - GAP * _maxIndex,
															avatarSlotObj.transform.position.z),
												Quaternion.identity)as GameObject;
			}
			else
			{
				inviteIns.transform.position = new Vector3(avatarSlotObj.transform.position.x, _startY - GAP * _maxIndex, avatarSlotObj.transform.position.z);
			}
			inviteIns.transform.parent = _avatarSlotSetObj.transform;
			_maxIndex ++;
		}
		
		
		// Save top rank.
		if(topRankIdList.Count > 0 && topRankScoreList.Count > 0)
		{
			// Joins the ids with commas, so ids a, b and c become "a,b,c". The names are joined
			// the same way, and both are sent as "ids;names", only for the friend ranking, not the
			// global one.
			string topRankIdStr = string.Empty;
			foreach(string idStr in topRankIdList)
			{
				if(topRankIdStr != string.Empty)
				{
					topRankIdStr += ",";
				}
				topRankIdStr += idStr;
			}

			string topRankNameStr = string.Empty;
			foreach(string nameStr in topRankNameList)
			{
				if(topRankNameStr != string.Empty)
				{
					topRankNameStr += ",";
				}
				topRankNameStr += nameStr;
			}

			if(!Singleton<RankingScreen>.instance.isInGlobalRanking)
			{
				Singleton<LAParse>.instance.saveTopRank(topRankIdStr + ";" + topRankNameStr);
			}
		}
		
		
		// Init max Y value.
		int minShow = 3;
		// With more than three rows the scroll limit is |_startY - GAP * (rows - 3)|. For example,
		// 10 rows and _startY -35 give |-35 - 147 * 7| = 1064. With three rows or fewer, panning
		// is turned off.
		if(_maxIndex > minShow )
		{
			_maxY = Mathf.Abs(_startY - GAP * (_maxIndex - minShow));
			
			_canPan = true;
		}
		else
		{
			_canPan = false;
		}
		// From here on _maxIndex is the index of the last row (rows - 1), which moveRanking uses
		// for the bottom snap.
		_maxIndex --;
		
		
		
		_isFinishSetRankingSlot = true;
		
		// Panning is registered only after a successful build; after that the login prompt and the
		// loading indicator are removed.
		setupPanAble();
		
		
		Singleton<RankingScreen>.instance.hideNoLogin();
		Singleton<RankingScreen>.instance.removeLoading();
		
		
	}
	
	
	/// <summary>
	/// Unknown ids are ignored.
	/// </summary>
	public void hideSendHeartBT(string userIdStr)
	{
		if( _userIdToAvatarSlotDic.ContainsKey(userIdStr) )
		{
			_userIdToAvatarSlotDic[userIdStr].hideSendHeartBT();
		}
	}
	
	public void findToSetSendHeartBTInList()
	{
		if(_avatarSlotList.Count > 0)
		{
			foreach(LAPFacebookData avatarData in _avatarSlotList)
			{
				avatarData.findToSetSendHeartBT();
			}
		}
	}
	
	
	/// <summary>
	/// Scrolls so that row index sits at the top: the parent rises by GAP per row. For example,
	/// index 2 with _startY -35 tweens to y 259 over 0.5 seconds. Does nothing before the parent
	/// has been found.
	/// </summary>
	public void tweenToIndex(int index)
	{

		if (_avatarSlotSetObj == null)
		{
			return;	
		}
		
		float moveY = GAP * index + _startY;
		_topRowIndex = index;
		
		iTween.MoveTo(_avatarSlotSetObj, new Vector3(_avatarSlotSetObj.transform.position.x, moveY, _avatarSlotSetObj.transform.position.z), 0.5f);
	}
	
	void Update ()
	{
		// Disable when not at ranking
		if(Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.RANKINGSCREEN)
		{
			return;
		}

		// this is to deal with loadding avatar
		setupRankingSlot();
		
		
		// With no touch, leftover inertia keeps scrolling and shrinks by 10% per frame, e.g. 10
		// then 9 then 8.1. The first frame without touches also clears the drag state set by
		// onPan.
		if(Input.touchCount == 0)
		{
			if(_panInertia != 0)
			{
				moveRanking(new Vector3(0, _panInertia , 0));
				_panInertia -= _panInertia * 0.1f;
			}
			if(_touch)
			{
				_touch = false;
				_everPan = false;
				_sumPan = 0;
		
				_isTouchInArea = false ; 
			}
				
				
		}
		else if(Input.touchCount > 0)
		{

			// Only a touch that begins above the bottom quarter and below the top third of the
			// screen (touch y counts up from the bottom) stops a running tween and marks the touch
			// as inside the list area.
			foreach (Touch touch in Input.touches)
			{
				
				if(touch.phase == TouchPhase.Began)
				{
					//allow touch when panel visible
					if( touch.position.y > Screen.height/4f )
					{
						if( touch.position.y < Screen.height - Screen.height/3f )
						{
							findAvatarSlotObj();
							if(_avatarSlotSetObj != null)
							{
								iTween.Stop(_avatarSlotSetObj);
							}
							
							_isTouchInArea = true ;	
						}
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored while the main panel is disabled or the list is too short to scroll. A touch in the
	/// bottom quarter is always ignored; one in the top third is ignored only if it did not begin
	/// in the list area. The list moves opposite to diffDistance, and 80% of that move is kept as
	/// inertia for Update.
	/// </summary>
	void onPan(Vector2 diffDistance)
	{

		if(!Singleton<LAPUpMain>.instance.isEnableMain)
		{
			return;
		}

		if(!_canPan)
		{
			return;
		}

		if(Input.touchCount > 0)
		{
			
			_touch = true;
			
		
			if( Input.touches[0].position.y < Screen.height/4f 
			   || ( Input.touches[0].position.y > Screen.height - Screen.height/3f && _isTouchInArea == false ) 
			  )
			{
				return;
			}				
		}
		
		moveRanking((Vector3)diffDistance * -1);
		_panInertia = -diffDistance.y * 0.8f;
			
		// For example, pans of 8, 7 and 6 add up to 21 and set everPan; pans in opposite
		// directions cancel out in the sum.
		_sumPan += diffDistance.y;	
		if(Mathf.Abs(_sumPan) >= 20)
		{
			_everPan = true;	
		}
	}
	
	// Move avatar group
	private void moveRanking(Vector3 movePos)
	{											
		// Shifts the parent vertically. If its local y drops more than 50 below _startY, it tweens
		// back to the first page. If it rises more than 50 above _maxY, it tweens to page
		// _maxIndex - 2, which moveToPage clamps to _maxY.
		_sumMoveY += movePos.y;
		
		if (_avatarSlotSetObj != null)
		{
			_avatarSlotSetObj.transform.position += new Vector3(0, movePos.y, 0);
			
			if (_avatarSlotSetObj.transform.localPosition.y < _startY - 50)
			{
				moveToPage(0);
			}
			else if (_avatarSlotSetObj.transform.localPosition.y > _maxY + 50)
			{
				moveToPage(_maxIndex - 2);
			}	
			
		}
		
		
	}
	
	// Move to specify page pos.
	private void moveToPage(int page)
	{
		// The target is _startY + page * GAP, clamped to the range _startY to _maxY. For example,
		// page 0 gives _startY, and any page past the end gives _maxY. The tween lasts 1 second.
		float pos = _startY + page * GAP;
		
		if (pos < _startY) 
		{
			pos = _startY;
		} 
		if (pos > _maxY) 
		{
			pos = _maxY;
		}
		
		if (_avatarSlotSetObj != null)
		{
			iTween.MoveTo(_avatarSlotSetObj, new Vector3(0, pos, 0), 1);
		}
		
	}
	
	
	
	
}
