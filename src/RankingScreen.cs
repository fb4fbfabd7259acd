/*
 * Runs the ranking screen. Awake caches scene objects and popups while they are still active.
 * Start then begins loading either the global ranking or, for a Facebook login, the friend
 * ranking, hides its popups, locks the buttons and shows either the login or the no-login group.
 * removeLoading unlocks the buttons unless _isPopupShow is set. A ten-second timeout and a frame
 * countdown in Update both end loading if nothing else does. The invite, rate-us, tournament-end,
 * avatar-reward and purchase popups are shown on request, and most are hidden after a half-second
 * delay.
 */
using UnityEngine;
using Parse;
using System;
using Facebook.MiniJSON;

public class RankingScreen : Singleton<RankingScreen> 
{
	bool _isLoading = true;
	/// <summary>
	/// Makes the end of the countdown act once: the first time it runs out, Update removes loading
	/// and sets up the ranking slots.
	/// </summary>
	bool _needCloseLoading = true;
	/// <summary>
	/// This counts frames, not seconds: Update takes one off per frame, so 360 lasts 6 s at 60 fps
	/// but 12 s at 30 fps.
	/// </summary>
	int _delayLoading = 360;		//6 sec
	/// <summary>
	/// While this is set, removeLoading leaves the buttons locked behind the open popup.
	/// </summary>
	bool _isPopupShow = false;
	bool _isInGlobalRanking = true;
	bool _isRandInviteShowed = false;

	public bool isLoading
	{
		get { return _isLoading; }
	}

	public bool isInGlobalRanking
	{
		// A saved preference wins over the field, so the field's default of true applies only
		// until the setter first stores a value.
		get 
		{ 
			if(PlayerPrefs.HasKey(LAPSaveGameManager.IS_IN_GLOBAL_RANKING))
			{
				return Singleton<LAPSaveGameManager>.instance.getBoolPlayerPref (LAPSaveGameManager.IS_IN_GLOBAL_RANKING);
			}
			return _isInGlobalRanking; 
		}
		set 
		{ 
			_isInGlobalRanking = value; 
			Singleton<LAPSaveGameManager>.instance.setBoolPlayerPref(LAPSaveGameManager.IS_IN_GLOBAL_RANKING, _isInGlobalRanking);
		}
	}

	public bool isRandInviteShowed
	{
		get
		{
			return _isRandInviteShowed; }
		set
		{
			_isRandInviteShowed = value; 
		}
	}

	GameObject _avatarObj;
	GameObject _upBtObj;
	GameObject _downBtObj;

	Texture _myAvatarTexture;
	
	exSpriteFont _nameSprFnt;
	exSpriteFont _scoreSprFnt;
	exSpriteFont _seasonCountText;
	
	LAPFacebookData[] _slotAvatarArr;
	
	GameObject _loadingGObj = null;
	GameObject _loadingIcon = null;
	GameObject _ruSureSetGObj = null;
	GameObject _avatarSlotSetGObj = null;
	GameObject _tournamentEndGObj = null;
	GameObject _avatarRewardG = null;
	GameObject _gameCenterBT;
	GameObject _inviteObj;
	GameObject _rateUsObj;

	
	public exAtlas uiAtlas;
	exSprite _friendRank;
	exSprite _friendRankText;
	exSprite _globalRank;
	exSprite _globalRankText;

	LAPTournamentEndPopup _tourCo = null;
	PurchaseSuccessPopup _purchaseSuccessPopup = null;
	LAPConfirmPopup _confirmCo = null;
	LAPInvitePopup _inviteCo = null;
	LAPRateUsPopup _rateUsCo = null;

	
	Button[] _btArr;
	Button[] _btMainUpArr;

	GameObject _rankingScreenSet = null;
	GameObject _noLoginGroup = null;
	GameObject _loginGroup = null;
	
	/// <summary>
	/// GameObject.Find returns only active objects, so the lookups happen here, before Start
	/// deactivates the popups and groups. The cached references stay usable after that.
	/// </summary>
	void Awake()
	{
		_inviteObj = GameObject.Find( "inviteGroupPF" );
		_inviteCo = _inviteObj.GetComponent< LAPInvitePopup >();
		
		_rateUsObj = GameObject.Find( "RateUsPopupPF" );
		_rateUsCo = _rateUsObj.GetComponent< LAPRateUsPopup >();

		_friendRank = GameObject.Find ("friendRankBT").GetComponent<exSprite>();
		_friendRankText = _friendRank.transform.Find ("textSpr").GetComponent<exSprite>();
		_globalRank = GameObject.Find ("globalRankBT").GetComponent<exSprite>();
		_globalRankText = _globalRank.transform.Find ("textSpr").GetComponent<exSprite>();
		
		_loadingIcon = GameObject.Find ("loadIcon");

		_rankingScreenSet = GameObject.Find ("rankingScreenSet");
		_purchaseSuccessPopup = GameObject.Find ("PurchaseSuccessPF").GetComponent<PurchaseSuccessPopup>();

		_noLoginGroup = GameObject.Find( "noLoginGroup" );
		_loginGroup = GameObject.Find( "loginGroup" );
		
		_btMainUpArr = GameObject.Find( "mainUp" ).GetComponentsInChildren<Button>();
		_ruSureSetGObj = GameObject.Find( "areyouSureSetGroup" );
		_loadingGObj = GameObject.Find( "loadingGroup" );
		_avatarSlotSetGObj = GameObject.Find( "AvatarSlotSet" );
		_upBtObj = GameObject.Find( "UpBT" );
		_downBtObj = GameObject.Find( "DownBT" );
		
		_seasonCountText = GameObject.Find ("seasonCountText").GetComponent<exSpriteFont>();
		
		_tournamentEndGObj = GameObject.Find( "tournamentEndGroup" );
		_avatarRewardG = GameObject.Find( "avatarRewardGroup" );
		
		// Collected while the set is still active, so the array includes buttons under groups that
		// Start later hides.
		_btArr = _rankingScreenSet.GetComponentsInChildren< Button >();
	}

	void Start ()
	{
		isRandInviteShowed = false;
		Singleton<LAPMainControl>.instance.googleTrack( "rankingScreen" );
		Singleton<Ads>.instance.loadTextureList();
		Singleton<LATutorial>.instance.checkShowNewTutorial();

		// showLoading also arms a ten-second timeout that calls removeLoading if nothing removes
		// the loading sooner.
		if(isInGlobalRanking)
		{
			showLoading();
			
			Singleton< LAParse >.instance.loadGlobalRanking ();
			Singleton< LAPFacebook >.instance.saveFriendRanking();
		}
		else
		{
			if(Singleton< LAPFacebook >.instance.isLoggedIn())
			{
				showLoading();

				Singleton< LAPFacebook >.instance.loadFriendsAndRankingScore();
			}
		}

		//test gamecenter panel
		if(!_gameCenterBT)
		{
			_gameCenterBT = GameObject.Find( "gameCenterBT" );
		}
		if(_gameCenterBT)
		{
			_gameCenterBT.SetActive(false);
		}
		
		//end gamecenter
		
		Singleton<LAPScreenControl>.instance.isLoading = false;
		Singleton<LAPSoundController>.instance.chageToNormalBGM();
		_purchaseSuccessPopup.gameObject.SetActive( false );

		_slotAvatarArr = _rankingScreenSet.GetComponentsInChildren< LAPFacebookData >();
		
		_confirmCo = _ruSureSetGObj.GetComponent< LAPConfirmPopup >();
		_ruSureSetGObj.SetActive( false );
		_upBtObj.SetActive (false);
		_downBtObj.SetActive (false);
		_loadingIcon.SetActive ( false );
		_tourCo = _tournamentEndGObj.GetComponent< LAPTournamentEndPopup >();
		_tournamentEndGObj.SetActive( false );
		
		_inviteObj.SetActive( false );
		_rateUsObj.SetActive( false );
		
		_avatarRewardG.SetActive( false );
		
		// Locks the buttons even when no loading was started. The no-login branches below call
		// removeLoading, which unlocks them again.
		disableAllBt();
		
		setSeasonCount();
		
		if(isInGlobalRanking)
		{
			// Without internet, the global mode falls back to the no-login group as well.
			if(Singleton< LANetWork >.instance.isConnectedToInternet)
			{
				_noLoginGroup.SetActive( false );
				_loginGroup.SetActive( true );
				
				Singleton<LAPRankingSlotController>.instance.refreshRankingSlot();
				
				Singleton< LAPPlayerInfo >.instance.checkSeason();
				
				if( Singleton< LAPRankingSlotController >.instance )
				{
					Singleton< LAPRankingSlotController >.instance.setupPanAble();
				}
			}
			else
			{
				_noLoginGroup.SetActive( true );
				_loginGroup.SetActive( false );
				removeLoading();
				_upBtObj.SetActive (false);
				_downBtObj.SetActive (false);
				
			}
		}
		else
		{
			if(Singleton< LAPFacebook >.instance.isLoggedIn())
			{
				Singleton<LAPRankingSlotController>.instance.refreshRankingSlot();
				
				_noLoginGroup.SetActive( false );
				_loginGroup.SetActive( true );
				
				Singleton< LAPPlayerInfo >.instance.checkSeason();
				
				if( Singleton< LAPRankingSlotController >.instance )
				{
					Singleton< LAPRankingSlotController >.instance.setupPanAble();
				}
			}
			else
			{
				_noLoginGroup.SetActive( true );
				_loginGroup.SetActive( false );
				removeLoading();
				_upBtObj.SetActive (false);
				_downBtObj.SetActive (false);
			}
		}


		Singleton<LAPAdMobControl>.instance.ShowBanner();
		
		// Tints the two mode buttons to match isInGlobalRanking, which is read again from the
		// saved preference.
		setRankingBT();
	}

	/// <summary>
	/// Repeats Start's no-login branch so it can be used after Start has run.
	/// </summary>
	public void showNoLogin()
	{
		_noLoginGroup.SetActive( true );
		_loginGroup.SetActive( false );
		removeLoading();
		_upBtObj.SetActive (false);
		_downBtObj.SetActive (false);
	}

	/// <summary>
	/// Only the no-login group and the arrows are hidden; the login group is left as it is.
	/// </summary>
	public void hideNoLogin()
	{
		_noLoginGroup.SetActive( false );
		_upBtObj.SetActive (false);
		_downBtObj.SetActive (false);
	}
	
	/// <summary>
	/// Shows the time left in the current season, using local time.
	/// </summary>
	void setSeasonCount()
	{
		// The method reschedules itself every 60 seconds. Cancelling first keeps a single
		// repeating schedule, however often it is called.
		if( IsInvoking( "setSeasonCount" ) )
		{
			CancelInvoke( "setSeasonCount" );
		}
		
		DateTime nowTime = DateTime.Now;
		int dayCount = nowTime.Day;
		int hourCount = 24 - nowTime.Hour;
		int min = 60 - nowTime.Minute;
		// On an exact hour the minutes would read 60, so they are shown as 00; otherwise the part
		// hour is in the minutes. For example, 10:00 shows 14H:00M and 10:30 shows 13H:30M.
		if( min == 60 ) { min = 0; } else { hourCount--; }
		
		int daysInMonth = DateTime.DaysInMonth(nowTime.Year, nowTime.Month);
		
		// Days 1–7 give week 1, 8–14 week 2 and 15–21 week 3. Day 22 onward gives week 4 or 5, and
		// both take the end-of-month branch.
		int weekCount = ((dayCount - 1) / 7) + 1;
		string timeStr = hourCount.ToString("00")+ "H:" + min.ToString("00") + "M";
		if(weekCount < 4)
		{
			// Counts down to the end of the seven-day block. Day 10 gives 7 - 3 = 4 days; day 14
			// has a remainder of 0 and shows 00D.
			if(dayCount%7 != 0)
			{
				_seasonCountText.text = (7-(dayCount%7)).ToString("00")+ "D:" + timeStr;
			}
			else
			{
				_seasonCountText.text = "00D:" + timeStr;
			}
		}
		else
		{
			// The last week runs to the end of the month: in a 31-day month on day 29, 31 - 29 = 2
			// days are shown.
			_seasonCountText.text = (daysInMonth-dayCount).ToString("00")+ "D:" + timeStr;
		}
		
		InvokeRepeating( "setSeasonCount", 60.0f, 60.0f );
	}
	
	/// <summary>
	/// useAlphaBg shows only the small icon instead of the full loading group. Either way the
	/// buttons are locked and a ten-second timeout is armed. Two calls arm two timeouts, and
	/// removeLoading cancels all of them by name.
	/// </summary>
	public void showLoading( bool useAlphaBg = false )
	{
		if( !useAlphaBg )
		{
			_loadingGObj.SetActive( true );
		}
		else
		{
			_loadingIcon.SetActive( true );
		}
		
		_isLoading = true;
		disableAllBt();
		Invoke( "loadingTimeOut", 10.0f );
	}
	
	public void loadingTimeOut()
	{
		removeLoading();
	}
	
	/// <summary>
	/// Hides both loading visuals, whichever one was shown, and unlocks the buttons only if no
	/// popup is open.
	/// </summary>
	public void removeLoading()
	{
		IsInvoking( "loadingTimeOut" );
		CancelInvoke( "loadingTimeOut" );
		
		_loadingGObj.SetActive( false );
		_loadingIcon.SetActive( false );
		
		_isLoading = false;
		
		if( !_isPopupShow )
		{
			enableAllBt();
		}
	}
	
	/// <summary>
	/// Fills the slots in sorted order with friends that have a score; ids without a score take no
	/// slot. Example: for ids A, B and C with scores for A and C, A goes into slot 0 and C into
	/// slot 1. More scored friends than slots throws an IndexOutOfRangeException.
	/// </summary>
	public void setFriendScore()
	{
		int slotIndex = 0;
		foreach( string id in Singleton<LAPPlayerInfo>.instance.friendIdSortedList )
		{
			if( Singleton<LAPPlayerInfo>.instance.friendIdToScoreDic.ContainsKey( id ) )
			{
				_slotAvatarArr[ slotIndex ].score = Singleton<LAPPlayerInfo>.instance.friendIdToScoreDic[ id ];
				slotIndex ++;
			}
		}
	}
	
	/// <summary>
	/// Also turns off avatar rewards, so they stay locked whenever the buttons are.
	/// </summary>
	void disableAllBt()
	{
		foreach( Button bt in _btArr )
		{
			bt.disableMouse();
		}
		
		foreach( Button bt in _btMainUpArr )
		{
			bt.disableMouse();
		}
		
		//reward group
		Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
	}
	
	void enableAllBt()
	{
		// If Awake found no buttons, the arrays are collected again here before unlocking.
		if( _btArr.Length <= 0 )
		{
			if( _rankingScreenSet == null )
			{
				_rankingScreenSet = GameObject.Find ("rankingScreenSet");
			}
			if(_rankingScreenSet!= null)
			{
				_btArr = _rankingScreenSet.GetComponentsInChildren< Button >();
			}
		}
		if( _btMainUpArr.Length <= 0 )
		{
			_btMainUpArr = GameObject.Find( "mainUp" ).GetComponentsInChildren<Button>();
		}
		foreach( Button bt in _btArr )
		{
			bt.enableMouse();
		}
		
		foreach( Button bt in _btMainUpArr )
		{
			bt.enableMouse();
		}
		
		//reward group
		Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
	}
	
	/// <summary>
	/// The buttons are locked through LAPUpMain, not through this class's disableAllBt.
	/// </summary>
	public void showAreYouSureG()
	{
		Singleton<LAPUpMain>.instance.disableAllBt();
		_ruSureSetGObj.SetActive( true );
		_confirmCo.findSetObj();
	}
	
	public void hideAreYouSureG()
	{
		Singleton<LAPUpMain>.instance.enableAllBt();
		_confirmCo.hideSetObj();
		// The group stays active for half a second after hideSetObj and is only then deactivated.
		Invoke( "invokeHideAreYouSureG", 0.5f );
	}
	
	void invokeHideAreYouSureG()
	{	
		_ruSureSetGObj.SetActive( false );
	}
	
	public void showTournamentEndG()
	{
		Debug.Log ("RankingScreen : showTournamentEndG");
		Debug.Log ("LAPPlayerInfo.instance.lastWeeklyTopRankList.Count = " + Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankIdList.Count);
		
		// Shown only when last week's top list has entries. _isPopupShow then keeps removeLoading
		// from unlocking the buttons until hideTournamentEndG clears it.
		if( Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankIdList.Count > 0 )
		{
			Debug.Log ("popupshow : showTournament end g");
			
			_isPopupShow = true;
			
			_tournamentEndGObj.SetActive( true );
			_tourCo.setShowResult( Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankIdList,
			                      				Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankNameList );
			                      
			//reward group
			Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
			                      
		}
		else
		{
			Debug.Log ("weekly list not founded.");
		}
	}
	
	public void showGetTrophyTournamentEnd()
	{
		if( _tournamentEndGObj.activeInHierarchy ) { return; }

		if( Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankIdList.Count > 0 )
		{
			Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
			// Ranks 1 to 3 get the trophy view, for example rank 2. Rank 4 and below get the
			// results list.
			if(Singleton<LAPPlayerInfo>.instance.rank <= 3 )
			{
				_tournamentEndGObj.SetActive( true );
				Debug.Log ("popupshow : gettrophy");
				_isPopupShow = true;
				_tourCo.showGetTrophy();
			}
			else
			{
				_tournamentEndGObj.SetActive( true );
				Debug.Log ("popupshow : season end");
				_isPopupShow = true;
				_tourCo.setShowResult( Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankIdList,
				                      Singleton<LAPPlayerInfo>.instance.lastWeeklyTopRankNameList );
			}
		}
	}
	
	/// <summary>
	/// Clears the popup flag but does not unlock the buttons itself. Unlocking waits for the next
	/// removeLoading or enableAllBt call.
	/// </summary>
	public void hideTournamentEndG( )
	{
		_isPopupShow = false;
		_tournamentEndGObj.SetActive( false );
	}
	
	/// <summary>
	/// Three checks must pass: the fetch of friends without the app has finished, there is
	/// internet, and at least INVITE_NOTIF_DAYS whole days have passed since the last invite. A
	/// too-recent invite falls through to the rate-us check instead.
	/// </summary>
	public void checkShowInviteG()
	{
		if(!Singleton<LAPFacebook>.instance.isGetFriendNotInstalledFinished)
		{
			return;
		}

		if(!Singleton<LANetWork>.instance.isConnectedToInternet)
		{
			return;
		}
		
		// TimeSpan.Days counts whole days only, so 2 days and 23 hours reads as 2.
		if((DateTime.Now - Singleton<LAPPlayerInfo>.instance.lastTimeInvite).Days < LAPSetting.INVITE_NOTIF_DAYS)
		{
			//goto rate us
			checkShowRateUsPopup();
			return;
		}
		
		if( _inviteCo.isPopupAlreadySet ) { return; }
		
		Debug.Log ("popupshow : invite");
		
		_isPopupShow = true;
		// The time is stored when the popup opens, so the next invite waits a full interval from
		// now.
		Singleton<LAPPlayerInfo>.instance.lastTimeInvite = DateTime.Now;
		disableAllBt();
		_inviteObj.SetActive( true );
		_inviteCo.findSetObj();
	}
	
	/// <summary>
	/// The buttons stay locked during the half-second hide. invokeHideInviteG then clears the popup
	/// flag and unlocks through LAPUpMain.
	/// </summary>
	public void hideInviteG()
	{
		disableAllBt();
		
		_inviteCo.hideSetObj();
		Invoke( "invokeHideInviteG", 0.5f );
	}
	
	void invokeHideInviteG()
	{
		_isPopupShow = false;
		_inviteObj.SetActive( false );
		Singleton<LAPUpMain>.instance.enableAllBt();
	}
	
	public void checkShowRateUsPopup()
	{
		Debug.Log("check show rate popup");
		// A player who has rated never sees this popup again. Otherwise it waits RATE_NOTIF_DAYS
		// whole days after it was last shown.
		if ( Singleton<LAPPlayerInfo>.instance.everRate ) { return; }
		if ( (DateTime.Now - Singleton<LAPPlayerInfo>.instance.lastTimeRateUs ).Days < LAPSetting.RATE_NOTIF_DAYS )
		{
			return;
		}
		
		_isPopupShow = true;
		Singleton<LAPPlayerInfo>.instance.lastTimeRateUs = DateTime.Now;
		disableAllBt();
		_rateUsObj.SetActive( true );
		_rateUsCo.findSetObj();
	}
	
	public void hideRateUsPopup()
	{
		disableAllBt();
		_rateUsCo.hideSetObj();
		Invoke( "invokeHideRateUsPopup", 0.5f );
	}
	
	void invokeHideRateUsPopup()
	{
		_isPopupShow = false;
		_rateUsObj.SetActive( false );
		Singleton<LAPUpMain>.instance.enableAllBt();
	}
	
	/// <summary>
	/// Requests the friend's data and arms a five-second timeout. SetAvatarRewardG cancels the
	/// timeout when it shows the trophy; if the timeout fires first, invokeRewardTimeout unlocks
	/// the buttons and hides the icon.
	/// </summary>
	public void showAvatarRewardG( string id )
	{
		disableAllBt();
		Singleton<LAParse>.instance.LoadFriendData( id );
		Invoke ("invokeRewardTimeout", 5.0f );
	}

	public void invokeRewardTimeout()
	{
		if( IsInvoking( "invokeRewardTimeout" ) )
		{
			CancelInvoke( "invokeRewardTimeout" );
		}
		enableAllBt();
		HideLoadingIcon();
		Singleton<LAPRankingSlotController>.instance.setupPanAble();
	}

	/// <summary>
	/// Looks the group up again if the reference is missing, shows the trophy for friendData and
	/// cancels the pending timeout.
	/// </summary>
	public void SetAvatarRewardG( ParseObject friendData )
	{
		if( !_avatarRewardG )
		{
			_avatarRewardG = GameObject.Find( "avatarRewardGroup" );
		}
		
		_avatarRewardG.SetActive( true );
		_avatarRewardG.GetComponent< LAPAvatarRewardPopup >().ShowTrophy( friendData );
		HideLoadingIcon();
		if( IsInvoking( "invokeRewardTimeout" ) )
		{
			CancelInvoke( "invokeRewardTimeout" );
		}
	}
	
	public void hideAvatarRewardG()
	{
		if( !_avatarRewardG )
		{
			_avatarRewardG = GameObject.Find( "avatarRewardGroup" );
		}
		
		enableAllBt();
		_avatarRewardG.SetActive( false );
	}
	
	public void logIn()
	{
		if(!Singleton< LANetWork >.instance.isConnectedToInternet)
		{
			return;
		}
		showLoading();
		
		Singleton< LAPFacebook >.instance.loginFB();
		// The timeout is set for 30 seconds; a login that has already finished cancels it at once,
		// and one still open is left to it.
		if( Singleton< LANetWork >.instance.isConnectedToInternet )
		{
			Invoke( "timeOutLoginFB", 30f );
		}
		else
		{
			timeOutLoginFB();
		}
		
		if( Singleton< LAPFacebook >.instance.isLoggedIn() )
		{
			timeOutLoginFB();
		}
	}
	
	/// <summary>
	/// Acts only if the login has not completed: it removes loading and hides the avatar slot set.
	/// The pending timeout is cancelled in every case, so the 30-second invoke cannot also run
	/// after a direct call.
	/// </summary>
	void timeOutLoginFB()
	{
		if( !Singleton< LAPFacebook >.instance.isLoggedIn() )
		{
			if( _loadingGObj )
			{
				removeLoading();
			}
			
			if( _avatarSlotSetGObj )
			{
				_avatarSlotSetGObj.SetActive( false );
			}
		}
		CancelInvoke( "timeOutLoginFB" );
	}
	
	/// <summary>
	/// Unlike showLoading, these two only toggle the icon and _isLoading. They lock no buttons and
	/// arm no timeout.
	/// </summary>
	public void ShowLoadingIcon()
	{
		if( !_loadingIcon )
		{
			_loadingIcon = GameObject.Find ("loadIcon");
		}
		_isLoading = true;
		_loadingIcon.SetActive(true);
	}
	
	public void HideLoadingIcon()
	{
		if( !_loadingIcon )
		{
			_loadingIcon = GameObject.Find ("loadIcon");
		}
		_isLoading = false;
		_loadingIcon.SetActive(false);
	}
	
	public void ShowBuySuccess()
	{
		_purchaseSuccessPopup.gameObject.SetActive (true);
		_purchaseSuccessPopup.findSetObj ();
	}
	
	public void HideBuySuccess()
	{
		// Although it is scheduled first, the deactivation runs half a second later, after
		// hideSetObj.
		Invoke( "invokeHideBuySuccess", 0.5f);
		_purchaseSuccessPopup.hideSetObj ();
	}
	
	public void invokeHideBuySuccess()
	{
		if(Singleton<PopUp>.instance)
		{
			Singleton<PopUp>.instance.enablePopup ();
		}
		if(Singleton<PopUp>.instance)
		{
			Singleton<PopUp>.instance.enablePopup ();
		}
		if(Singleton<PopUp>.instance)
		{
			Singleton<PopUp>.instance.enablePopup ();
		}
		_purchaseSuccessPopup.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update()
	{
		// After the countdown, loading is removed once and the slots are set up, whatever state
		// loading is in by then.
		if( _delayLoading > 0 )
		{
			_delayLoading --;
		}
		else
		{
			if( _needCloseLoading )
			{
				_needCloseLoading = false;
				removeLoading();
				Singleton<LAPRankingSlotController>.instance.setupRankingSlot();
			}
		}
	}

	/// <summary>
	/// The button for the current mode gets sprite 5 and the grey tint; the other button gets
	/// sprite 6 and white.
	/// </summary>
	public void setRankingBT()
	{
		Color disableColor = new Color( 0.4f, 0.4f, 0.4f, 255);
		if(isInGlobalRanking)
		{
			if(_friendRank)
			{
				_friendRank.SetSprite( uiAtlas , 6, true );
				_friendRank.color = Color.white;
				_friendRankText.color = Color.white;
			}
			if(_globalRank)
			{
				_globalRank.SetSprite(uiAtlas, 5, true);
				_globalRank.color = disableColor;
				_globalRankText.color = disableColor;
			}
		}
		else
		{
			if(_friendRank)
			{
				_friendRank.SetSprite( uiAtlas , 5, true );
				_friendRank.color = disableColor;
				_friendRankText.color = disableColor;
			}
			if(_globalRank)
			{
				_globalRank.SetSprite( uiAtlas , 6, true );
				_globalRank.color = Color.white;
				_globalRankText.color = Color.white;
			}
		}
	}
}
