/*
 * Keeps one player's game state as a persistent singleton component: the score with its combo
 * multipliers, hearts that come back on a one-second countdown, experience and level with crystal
 * rewards, skill levels against a point budget, weekly season slugs and trophies, and the ordered
 * friend ranking. Most setters write their value straight to LAPSaveGameManager player prefs, and
 * several raise events that screens subscribe to. Start sets the camera size, then loads skill
 * levels, restores hearts from the time since the last save, and loads local progress when not
 * logged in to Facebook. After a game, sendScore settles the high score, rewrites the player's own
 * entry in the score maps, re-sorts friends to get a rank, and saves to LAParse when logged in.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook;

/// <summary>
/// Reached through Singleton&lt;LAPPlayerInfo&gt;.instance. Timers are driven by MonoBehaviour
/// Invoke, InvokeRepeating and CancelInvoke using method names, so those string names must match
/// the method names below.
/// </summary>
public class LAPPlayerInfo : Singleton<LAPPlayerInfo>
{
	/// <summary>
	/// Holds -1 until an index is stored.
	/// </summary>
	private int _lastTipsIndex = -1;

	public int lastTipsIndex {
		get {
			return _lastTipsIndex;
		}
		set {
			_lastTipsIndex = value;
		}
	}

	#region FB
	//facebook//
	private string _fbId;

	public String fbId {
		get {
			return _fbId;
		}
		set 
		{
			_fbId = value;
			// Every assignment writes the id to player prefs under FB_ID.
			Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.FB_ID,fbId);
		}
	}
	#endregion //FB
	
	#region skill
	//skill//
	private float _comboCancelTime = LAPSetting.COMBO_CANCEL_TIME;
	
	public float comboCancelTime {
		get {
			return _comboCancelTime;
		}
		set {
			_comboCancelTime = value;
		}
	}

	/// <summary>
	/// Doubling factor for scoring, rewritten by each score assignment: 2 while DiamondControl
	/// reports combo time, otherwise 1.
	/// </summary>
	private int _bonusComboTime = 1;
	/// <summary>
	/// Highest combo reached this game. checkMaxCombo raises it, resetScore clears it, and addMoney
	/// turns it into a crystal multiplier.
	/// </summary>
	private int _maxBonusCombo;

	public int maxBonusCombo {
		get {
			return _maxBonusCombo;
		}
	}

	private int _bonusCombo;
	  
	/// <summary>
	/// Drives the score multiplier _plusCountToScore and a timer that ends the combo when no new
	/// combo arrives in time.
	/// </summary>
	public int bonusCombo {
		get {
			return _bonusCombo;
		}
		// Each assignment restarts the cancel timer. A positive value becomes the score multiplier
		// and schedules cancelBonusCombo after _comboCancelTime seconds. Zero or a negative value
		// puts the multiplier back to 1. For example, setting 3 makes every score increment count
		// three times until the window runs out without a new combo.
		set{
			_bonusCombo = value;
			if(IsInvoking("cancelBonusCombo")){
				CancelInvoke("cancelBonusCombo");
			}
			if(_bonusCombo>0)
			{
				_plusCountToScore = _bonusCombo;
				if(_plusCountToScore==0){
					_plusCountToScore = 1;
				}
				Invoke("cancelBonusCombo",_comboCancelTime);
			}
			else{
				_plusCountToScore = 1;
			}
		}
	}

	/// <summary>
	/// Called by name through Invoke. It records the peak combo before bonusCombo = 0 wipes
	/// _bonusCombo, so these two calls must stay in this order.
	/// </summary>
	void cancelBonusCombo()
	{
		checkMaxCombo();
		// Going through the setter also cancels any invoke still pending and sets the multiplier
		// to 1.
		bonusCombo = 0;
		_plusCountToScore =1;
	}

	public void checkMaxCombo()
	{
		if(_bonusCombo>_maxBonusCombo)
		{
				_maxBonusCombo = _bonusCombo;
		}
	}
	#endregion //skill

	#region score
	//score//
	private int _plusCountToScore=1;
	
	private int _highScore;
	/// <summary>
	/// Every assignment is persisted under HIGHSCORE.
	/// </summary>
	public int highScore {
		get {
			return _highScore; 
		}
		set {
			_highScore = value;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.HIGHSCORE,_highScore);
		}
	}
	
	private int _score;
	
	/// <summary>
	/// The getter returns the running total. The setter treats the assigned value as an increment,
	/// not a new total.
	/// </summary>
	public int score {
		get {
			return _score;
		}
		set {
			if(Singleton<DiamondControl>.instance.isComboTime)
			{
				_bonusComboTime = 2;
			}
			else{
				_bonusComboTime = 1;
			}
			// The added amount is value × 5 × combo multiplier × combo-time factor. For example,
			// assigning 2 with a combo of 3 during combo time adds 2×5×3×2 = 60. The on-screen
			// font is refreshed afterwards.
			_score += value*5*_plusCountToScore*_bonusComboTime;
			setSprFont();
		}
	}
	
	/// <summary>
	/// Filled by setSprFont on first use and reused after that.
	/// </summary>
	private exSpriteFont _scoreSprFnt = null;
	
	/// <summary>
	/// The comparison is strict, so a score equal to the stored high score does not count as a new
	/// one.
	/// </summary>
	public bool isHighScore(){
		return _score>_highScore;
	}
	
	/// <summary>
	/// Starts a fresh game: clears the score and combo state, restores play time from
	/// LAPSetting.PLAY_TIME, and redraws the score.
	/// </summary>
	public void resetScore(){
		Debug.Log ("resetScore");
		_score = 0;
		_plusCountToScore = 1;
		_bonusCombo = 0;
		_maxBonusCombo = 0;
		_timeCountPlay = LAPSetting.PLAY_TIME;
		setSprFont();
	}

	
	/// <summary>
	/// Looks up the "scoreFont" object only while the cached component is null, then writes the
	/// current score as text.
	/// </summary>
	void setSprFont(){
		if(_scoreSprFnt==null){
			_scoreSprFnt = GameObject.Find("scoreFont").GetComponent<exSpriteFont>();
		}
		_scoreSprFnt.text = ""+_score;
	}
	
	//send actual score to server

	public void sendScore(){
		// The score used for the player's own ranking entry: this game's score when it beats the
		// high score, otherwise the stored high score.
		int savedPosScore = 0;
		// The lastDate setter persists the time, and checkDay reads it back later.
		lastDate = DateTime.Now;
		if(isHighScore()){
			// The score is posted to the Facebook scores endpoint only when logged in. The result
			// is only logged.
			if(Singleton<LAPFacebook>.instance.isLoggedIn()){
				var scores = new Dictionary<string, string>(); 
				scores["score"] = _score.ToString();
			  	FB.API("/"+Singleton<LAPFacebook>.instance.myUserId+"/scores?"+Singleton<LAPFacebook>.instance.accessTokenReq, HttpMethod.POST, delegate (FBResult r){Debug.Log ("Result: " + r.Text);},scores);
			}
			// Reading score here goes through the getter, so this stores the running total and
			// persists it as the new high score.
			highScore = score;
			savedPosScore = score;
			addFriendIdToScoreFBDic(Singleton<LAPFacebook>.instance.myUserId,score);
		}
		else{
			savedPosScore = highScore;
		}

		// Replaces the player's own entry in the score index, then re-sorts. setFriendSort also
		// sets rank, so rank is current by the time it is saved below.
		addMyIdToScoreDicForHighScore(Singleton<LAPFacebook>.instance.myUserId,savedPosScore);
		setFriendSort();

		if(Singleton<LAPFacebook>.instance.isLoggedIn()){
			// Sends the saved score, experience, level, crystals, current time, season slug and
			// rank to LAParse.
			Singleton<LAParse>.instance.saveUserData(savedPosScore,_myExp,_level,_myCrystal,DateTime.Now.ToString(),getSeasonSlug(),_rank);
		}
	}
	
	#endregion //score

	#region time
	//time play check//
	private DateTime _lastDate;
	/// <summary>
	/// Persisted with DateTime.ToString. checkDay reads it back with DateTime.Parse.
	/// </summary>
	public System.DateTime lastDate {
		get {
			return _lastDate;
		}
		set {
			_lastDate = value;
			Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LASTDATEPLAY,_lastDate.ToString());
		}
	}

	private DateTime _lastTimeInvite;
	public DateTime lastTimeInvite{
		get{
			// The value is read from prefs on every get. The first read with no stored key saves
			// the current time and returns it.
			if(PlayerPrefs.HasKey(LAPSaveGameManager.LAST_TIME_INVITE_SHOW)){
				_lastTimeInvite = Convert.ToDateTime(Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.LAST_TIME_INVITE_SHOW));
			}
			else{
				_lastTimeInvite = DateTime.Now;
				Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LAST_TIME_INVITE_SHOW,DateTime.Now.ToString());
			}
			return _lastTimeInvite;
		}
		set{
			_lastTimeInvite = value;
			Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LAST_TIME_INVITE_SHOW,_lastTimeInvite.ToString());
		}
	}

	private DateTime _lastTimeRateUs;
	/// <summary>
	/// Works like lastTimeInvite, under the LAST_TIME_RATE_SHOW key.
	/// </summary>
	public DateTime lastTimeRateUs{
		get{
			if(PlayerPrefs.HasKey(LAPSaveGameManager.LAST_TIME_RATE_SHOW)){
				_lastTimeRateUs = Convert.ToDateTime(Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.LAST_TIME_RATE_SHOW));
			}
			else{
				_lastTimeRateUs = DateTime.Now;
				Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LAST_TIME_RATE_SHOW,_lastTimeRateUs.ToString());
			}
			return _lastTimeRateUs;
		}
		set{
			_lastTimeRateUs = value;
			Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LAST_TIME_RATE_SHOW,_lastTimeRateUs.ToString());
		}
	}

	private bool _everRate;
	public bool everRate{
		get{
			// Read from prefs on every get. It is false until a value has been stored.
			if(PlayerPrefs.HasKey(LAPSaveGameManager.EVER_RATE)){
				_everRate = Singleton<LAPSaveGameManager>.instance.getBoolPlayerPref(LAPSaveGameManager.EVER_RATE);
			}
			else{
				_everRate = false;
			}
			return _everRate;
		}
		set{
			_everRate = value;
			Singleton<LAPSaveGameManager>.instance.setBoolPlayerPref(LAPSaveGameManager.EVER_RATE,_everRate);
		}
	}

	/// <summary>
	/// Fifteen days. checkDay compares the gap since the last play against it.
	/// </summary>
	private readonly TimeSpan _DISTANCE_TIME = new TimeSpan(15,0,0,0);
	#endregion //TIME

	#region trophy and tournament 

	/// <summary>
	/// Reset to LAPSetting.PLAY_TIME by resetScore.
	/// </summary>
	private int _timeCountPlay = LAPSetting.PLAY_TIME;

	private bool _isAvatarRewardEnable;

	/// <summary>
	/// Gold, silver, bronze and n trophy counts. checkSeason adds one to gold, silver or bronze for
	/// ranks 1, 2 or 3. _nTrophy is only saved and never changed in this class.
	/// </summary>
	private int _gTrophy = 0;
	private int _sTrophy = 0;
	private int _bTrophy = 0;
	private int _nTrophy = 0;

	public int timeCountPlay {
		get {
			return _timeCountPlay;
		}
		set {
			_timeCountPlay = value;
		}
	}

	public bool isAvatarRewardEnable {
		get {
			return _isAvatarRewardEnable;
		}
		set {
			_isAvatarRewardEnable = value;
		}
	}

	public int gTrophy {
		get {
			return _gTrophy;
		}
		set {
			_gTrophy = value;
		}
	}

	public int sTrophy {
		get {
			return _sTrophy;
		}
		set {
			_sTrophy = value;
		}
	}

	public int bTrophy {
		get {
			return _bTrophy;
		}
		set {
			_bTrophy = value;
		}
	}

	public int nTrophy {
		get {
			return _nTrophy;
		}
		set {
			_nTrophy = value;
		}
	}

	/// <summary>
	/// Expects "gold,silver,bronze". An empty string, or any other number of parts, leaves the
	/// counts unchanged. A non-numeric part makes int.Parse throw after the earlier fields are
	/// already set. _nTrophy is not touched.
	/// </summary>
	public void setTrophy(string trophyStr){
		if(trophyStr!=string.Empty){
			string[] trophy = trophyStr.Split(',');
			if(trophy.Length == 3){
				_gTrophy = int.Parse(trophy[0]);
				_sTrophy = int.Parse(trophy[1]);
				_bTrophy = int.Parse(trophy[2]);
			}
		}
	}

	#endregion  //trophy

	#region heart
	//heart//
	public delegate void heartEvent();
	/// <summary>
	/// onAddHeart fires on every real change to heartCount. onTimeHeart fires on every countdown
	/// tick.
	/// </summary>
	public event heartEvent onAddHeart;	
	public event heartEvent onTimeHeart;

	/// <summary>
	/// Drops every subscriber of all four events in this class, including the crystal and
	/// skill-point events declared further down.
	/// </summary>
	public void resetEvent(){
		onAddHeart = null;
		onTimeHeart = null;
		onAddCrystal = null;
		onSkillPoint = null;
	}
	/// <summary>
	/// Five hearts at most.
	/// </summary>
	private int _maxHeart = 5;

	public int maxHeart {
		get {
			return _maxHeart;
		}
	}

	private int _heartCount;

	/// <summary>
	/// Every path that changes hearts goes through this setter, so events, persistence and the
	/// countdown stay in step with the count.
	/// </summary>
	public int heartCount {
		get {
			return _heartCount;
		}
		set {
			// Assigning the current value does nothing at all: no event, no save, no timer change.
			if(_heartCount == value){
				return;
			}
			// Values below the maximum are stored, with negatives clamped to 0, and the previous
			// count is kept in _lastHeart. Any value at or above the maximum clamps to it.
			if(value<_maxHeart)
			{
				_lastHeart = _heartCount;
				_heartCount = value;
				if(_heartCount<0)
				{
					_heartCount =0;
				}
			}
			else{
				_heartCount = _maxHeart;
				_lastHeart = _maxHeart;
			}
			if(onAddHeart!=null){
				onAddHeart();
			}
			// Saved after the event so that listeners see the in-memory count first.
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.HEART,_heartCount);
			if(_heartCount==_maxHeart){
				CancelInvoke("setTimeToCountHeart");
			}
			// A fresh full countdown starts only when the count drops from full. For example,
			// going 5 to 4 starts the timer, while going 4 to 3 leaves the running countdown
			// alone.
			if(_heartCount!=_maxHeart && _lastHeart == _maxHeart){
				setCountTimeToAddHeart();
			}
		}
	}
	
	/// <summary>
	/// Called once from Start to restore hearts from saved state.
	/// </summary>
	void startToGetHert(){
		checkInCreaseHeart();
	}

	public bool isHasHeart{
		get{
			return _heartCount>0;
		}
	}

	public bool isMaxHeart{
		get{
			return _heartCount==_maxHeart;
		}
	}

	/// <summary>
	/// Heart count before the latest change. It decides whether a drop came from full.
	/// </summary>
	private int _lastHeart;
	private int _lastHour;
	public int lastHour{
		get{
			return _lastHour;
		}
		set{
			// Set when the timer grants a heart, and persisted under TIMEHOUR.
			_lastHour = value;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.TIMEHOUR,_lastHour);
		}
	}

	private int _lastMinute;
	public int lastMinute{
		get{
			return _lastMinute;
		}
		set{
			_lastMinute = value;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.TIMEMINUTE,_lastMinute);
		}
	}

	private string _lastTimePlayed;
	
	/// <summary>
	/// Holds DateTime.Ticks as a string. checkInCreaseHeart turns it back into a DateTime with
	/// long.Parse.
	/// </summary>
	public string lastTimePlayed {
		get {
			return _lastTimePlayed;
		}
		set {
			_lastTimePlayed = value;
			Singleton<LAPSaveGameManager>.instance.setStrPlayerPref(LAPSaveGameManager.LASTTIMEPLAYED,_lastTimePlayed);
		}
	}
	/// <summary>
	/// Seconds left in the current minute of the heart countdown, counting from 60 down to 1.
	/// </summary>
	private int _countTimeSecondToAddHeart = 60;

	public int countTimeSecondToAddHeart {
		get {
			return _countTimeSecondToAddHeart;
		}
	}

	/// <summary>
	/// Minutes left before the next heart. It is set to 0 when hearts are full.
	/// </summary>
	private int _countTimeMinuteToAddHeart = 0;

	public int countTimeMinuteToAddHeart {
		get {
			return _countTimeMinuteToAddHeart;
		}
	}
	
	/// <summary>
	/// Resumes the countdown from a given point. Any running tick is cancelled first so that two
	/// repeating timers never run at once.
	/// </summary>
	void setCountTimeToAddHeart(int minute,int second){
		if(IsInvoking("setTimeToCountHeart")){
			CancelInvoke("setTimeToCountHeart");
		}
		_countTimeMinuteToAddHeart = minute;
		_countTimeSecondToAddHeart = second;
		InvokeRepeating("setTimeToCountHeart",1,1);
	}

	/// <summary>
	/// Starts a full interval of LAPSetting.ADD_HEART_TIME_MINUTE minutes, beginning one second
	/// from now.
	/// </summary>
	void setCountTimeToAddHeart(){
		if(IsInvoking("setTimeToCountHeart")){
			CancelInvoke("setTimeToCountHeart");
		}
		_countTimeMinuteToAddHeart = LAPSetting.ADD_HEART_TIME_MINUTE;
		_countTimeSecondToAddHeart = 60;
		InvokeRepeating("setTimeToCountHeart",1,1);
	}
	
	/// <summary>
	/// Runs once per second. Seconds count down to 1 and then wrap to 60 while the minute counter
	/// drops. When the last minute wraps, a heart is granted and the minutes start again. A whole
	/// cycle is therefore ADD_HEART_TIME_MINUTE × 60 ticks, for example 120 ticks if the setting
	/// were 2.
	/// </summary>
	void setTimeToCountHeart(){
		if(_countTimeSecondToAddHeart>1){
			_countTimeSecondToAddHeart--;
		}
		else{
			_countTimeSecondToAddHeart = 60;
			if(_countTimeMinuteToAddHeart>1){
				_countTimeMinuteToAddHeart--;
			}
			else{
				_countTimeMinuteToAddHeart = LAPSetting.ADD_HEART_TIME_MINUTE;
				// Goes through the setter, which fires onAddHeart, persists the count and stops
				// the timer once hearts are full.
				heartCount++;
				lastHour = DateTime.Now.Hour;
				lastMinute = DateTime.Now.Minute;
			}
		}
		if(onTimeHeart!=null){
			onTimeHeart();
		}
		// At full, the displayed countdown is zeroed and the repeating tick stops.
		if(_heartCount==_maxHeart){
			_countTimeMinuteToAddHeart =0;
			_countTimeSecondToAddHeart = 0;
			CancelInvoke("setTimeToCountHeart");
		}
	}
	
	/// <summary>
	/// Rebuilds hearts at launch from the saved count, the saved countdown and the time since
	/// lastTimePlayed, which saveHeartTime stores.
	/// </summary>
	void checkInCreaseHeart(){
		_heartCount = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HEART);
		_countTimeMinuteToAddHeart = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HEART_TIME_MINUTE);
		_countTimeSecondToAddHeart = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HEART_TIME_SECOND);

		if(Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.LASTTIMEPLAYED)!=string.Empty)
		{
			// The stored string is a tick count, not a formatted date.
			DateTime lastDate = new DateTime(long.Parse(Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.LASTTIMEPLAYED)));
			TimeSpan span = DateTime.Now-lastDate;
			if(_heartCount==_maxHeart)
			{
				return;
			}
			else{
				// Less than a second has passed, so the loaded values are kept as they are.
				if(span.TotalSeconds < 1){
					return;
				}
				// span.Minutes is only the minutes part (0–59). The TotalHours check below covers
				// longer gaps, so together any gap over 30 minutes refills hearts.
				if(span.Minutes > 30)
				{
					heartCount = maxHeart;
					return;
				}
				if(span.TotalHours >= 1)
				{
					heartCount = maxHeart;
					return;
				}
				// Worked example, taking ADD_HEART_TIME_MINUTE as 5: 1:30 was left and 7 minutes
				// passed, so timeLeft is -5:30 and secondsLeft is -330. The loop adds 300 twice,
				// giving 2 hearts and 270, so the countdown resumes at 4 min 30 s.
				TimeSpan totalSpan = new TimeSpan(0,_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
				TimeSpan timeLeft = totalSpan - span;
				// timeLeft is the time still left on the saved countdown after the elapsed span; only
				// its minute and second parts are used, so a span over an hour would wrap, which
				// the earlier returns keep out.
				int secondsLeft = timeLeft.Minutes*60+timeLeft.Seconds;
				Debug.Log("time past = "+timeLeft+" _timepast = "+secondsLeft);
				int plusHeartCount = 0;
				// While 60 seconds or fewer remain, one more heart is counted and one full
				// interval is added. This also uses up any negative remainder.
				while(secondsLeft<=60){
					plusHeartCount+=1;
					secondsLeft+=(LAPSetting.ADD_HEART_TIME_MINUTE*60);
				}
				if(plusHeartCount ==0){
					_countTimeMinuteToAddHeart  = secondsLeft/60;
					_countTimeSecondToAddHeart  = secondsLeft%60;
					setCountTimeToAddHeart(_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
				}
				else{
					// The setter clamps the total to the maximum.
					heartCount+=plusHeartCount;
					_countTimeMinuteToAddHeart  = secondsLeft/60;
					_countTimeSecondToAddHeart  = secondsLeft%60;
					setCountTimeToAddHeart(_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
				}
			}
		}
		else{
			// No saved play time means this is the first run: the current time is stored and
			// hearts are filled.
			lastTimePlayed = DateTime.Now.Ticks.ToString();
			heartCount= maxHeart;
			Debug.Log("no last date time.");
		}
		// With zero hearts, a full refill is granted once, when the PLAY_FIRSTTIME flag is missing
		// or 0. The flag is then set to 1.
		if(_heartCount ==0)
		{
			if(PlayerPrefs.HasKey(LAPSaveGameManager.PLAY_FIRSTTIME))
			{
				if(Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.PLAY_FIRSTTIME)==0)
				{
					heartCount = _maxHeart;
					Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.PLAY_FIRSTTIME,1);
				}
			}
			else{
				heartCount = _maxHeart;
				Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.PLAY_FIRSTTIME,1);
			}
		}
	}

	/// <summary>
	/// Stores the current time and the countdown, which checkInCreaseHeart reads back at the next
	/// launch.
	/// </summary>
	public void saveHeartTime(){
		lastTimePlayed = DateTime.Now.Ticks.ToString();
		Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.HEART_TIME_MINUTE,_countTimeMinuteToAddHeart);
		Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.HEART_TIME_SECOND,_countTimeSecondToAddHeart);
	}

	/// <summary>
	/// Same catch-up as at launch, but the caller supplies the elapsed span and the countdown comes
	/// from memory, not prefs. Any gap over 30 minutes refills.
	/// </summary>
	public void checkPauseIncreaseHeart(TimeSpan span){
		_heartCount = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.HEART);
		if(_heartCount==_maxHeart){
			return;
		}
		if(span.TotalSeconds < 1){
			return;
		}
		if(span.TotalMinutes > 30){
			heartCount = maxHeart;
			return;
		}
		TimeSpan totalSpan = new TimeSpan(0,_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
		TimeSpan timeLeft = totalSpan - span;
		int secondsLeft = timeLeft.Minutes*60+timeLeft.Seconds;
		int plusHeartCount = 0;
		while(secondsLeft<=60){
			plusHeartCount+=1;
			secondsLeft+=(LAPSetting.ADD_HEART_TIME_MINUTE*60);
		}
		if(plusHeartCount ==0){
			_countTimeMinuteToAddHeart  = secondsLeft/60;
			_countTimeSecondToAddHeart  = secondsLeft%60;
			setCountTimeToAddHeart(_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
		}
		else{
			heartCount+=plusHeartCount;
			_countTimeMinuteToAddHeart  = secondsLeft/60;
			_countTimeSecondToAddHeart  = secondsLeft%60;
			setCountTimeToAddHeart(_countTimeMinuteToAddHeart,_countTimeSecondToAddHeart);
		}
	}
	
	#endregion //heart GUI
	
	#region exp and level
	//level and exp//
	private static readonly int EXPPERLEVEL = 1438;

	private int _myExp;
	
	/// <summary>
	/// Experience needed for the next level: EXPPERLEVEL × (level + START_LV)². If START_LV were 1,
	/// level 2 would need 1438 × 9 = 12942.
	/// </summary>
	public int getexpToNextLv(){
		return EXPPERLEVEL*(int)Mathf.Pow(level+LAPSetting.START_LV,2);
	}
	/// <summary>
	/// Same formula using the stored level without the START_LV offset.
	/// </summary>
	public int getexpToLv(){
		return EXPPERLEVEL*(int)Mathf.Pow(level,2);
	}
	
	public int myExp {
		get {
			return _myExp;
		}
		set {
			_myExp = value;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.MYEXP,_myExp);
		}
	}
	
	private int _level;
	
	
	public int level {
		get {
			return _level;
		}
		set {
			_level = value;
			// The level is capped at MAX_LV before it is saved.
			if(_level>LAPSetting.MAX_LV){
				_level = LAPSetting.MAX_LV;
			}
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPrefWithKey(LAPSaveGameManager.MYLV,_level);
			// The level font is redrawn only on the ranking and skill-select screens.
			if(Singleton<LAPScreenControl>.instance.currentScreen==LAPScreenControl.RANKINGSCREEN||Singleton<LAPScreenControl>.instance.currentScreen ==LAPScreenControl.SELECTSKILLSCREEN){
				Singleton<LAPUpMain>.instance.setlvSprFnt();
			}
			// onSkillPoint is raised here because skillPoint is derived from level.
			if(onSkillPoint!=null){
				onSkillPoint();
			}
		}
	}

	/// <summary>
	/// Crystal bonus from the most recent lvUp. addExp clears it to 0 before levelling.
	/// </summary>
	private int _lastBonusLvUp;

	public int lastBonusLvUp {
		get {
			return _lastBonusLvUp;
		}
	}

	/// <summary>
	/// Raises the level by one and pays a crystal bonus by band of the shown level, level +
	/// START_LV. For example, a shown level of 17 falls in the 15–19 band and pays 1000. The
	/// payment goes through the myCrystal setter.
	/// </summary>
	void lvUp(){
		level++;
		int clientLv = level+LAPSetting.START_LV;
		Singleton<LAPMainControl>.instance.googleTrack("level up ("+clientLv+")");
		checkAchievment();
		if(clientLv >0 && clientLv <5){
			_lastBonusLvUp = 500;
		}
		else if(clientLv >=5 && clientLv <15){
			_lastBonusLvUp = 750;
		}
		else if(clientLv >=15 && clientLv <20){
			_lastBonusLvUp = 1000;
		}
		else if(clientLv >=20 && clientLv <30){
			_lastBonusLvUp = 1250;
		}
		else if(clientLv >=30 && clientLv <35){
			_lastBonusLvUp = 1500;
		}
		else if(clientLv >=35 && clientLv <40){
			_lastBonusLvUp = 1750;
		}
		else if(clientLv >=40 && clientLv<45){
			_lastBonusLvUp = 2000;
		}
		else if(clientLv >=45 && clientLv<50){
			_lastBonusLvUp = 2250;
		}
		else{
			_lastBonusLvUp = 2500;
		}
		myCrystal+=_lastBonusLvUp;
	}
	
	/// <summary>
	/// Turns the game's score into experience, then pays crystals. Returns true only if at least
	/// one level was gained. At MAX_LV no experience is added and only crystals are paid.
	/// </summary>
	public bool addExp(){
		if(_level>=LAPSetting.MAX_LV)
		{
			checkAchievment();
			addMoney();
			return false;	
		}
		// Integer division happens first. If MAX_LV + START_LV were 50, a score of 10000 would
		// give 200 × 2 = 400.
		_lastExp = _score/( (LAPSetting.MAX_LV + LAPSetting.START_LV)) *2;
		myExp+=_lastExp*LAPSetting.EXP_MULT+LAPSetting.HARDCODE_EXP;
		bool leveledUp = false;
		_lastBonusLvUp = 0;
		// Loops so that one large gain can raise several levels, up to MAX_LV; each lvUp adds its own
		// crystal bonus, and _lastBonusLvUp keeps only the last one.
		while(_level<LAPSetting.MAX_LV && _myExp>getexpToNextLv()){
			leveledUp = true; 
			this.lvUp();
		}
		checkAchievment();
		addMoney();
		return leveledUp;
	}
	
	#endregion //end of exp and level

	#region achievment
	void checkAchievment(){

	}
	#endregion //end of achievment
	
	#region start progress
	/// <summary>
	/// Experience earned by the last addExp before EXP_MULT and HARDCODE_EXP are applied.
	/// </summary>
	private int _lastExp;
	
	public int lastExp {
		get {
			return _lastExp;
		}
	}
	//save data int //
	void startGetExp(){
		// Local progress is loaded only when not logged in to Facebook. When logged in, these
		// fields are left as they are here.
		if(!Singleton<LAPFacebook>.instance.isLoggedIn()){
			_myExp = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MYEXP);
			_level = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MYLV);
			// Crystals are read only when the key exists. Otherwise they stay at their current
			// value.
			if(PlayerPrefs.HasKey(LAPSaveGameManager.MYCRYSTAL))
				_myCrystal = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.MYCRYSTAL);
		
			_currentBonusSkillPoint = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(LAPSaveGameManager.CURRENT_SKILLBONUS);
			_everInvite = Singleton<LAPSaveGameManager>.instance.getBoolPlayerPref(LAPSaveGameManager.EVER_INVITE);
		}
	}
	#endregion //start progress

	#region crystal
	//crystal//
	public delegate void crystalEvent();
	public event crystalEvent onAddCrystal;
	private int _myCrystal;

	/// <summary>
	/// Fires onAddCrystal, then persists with setIntPlayerPrefWithKey.
	/// </summary>
	public int myCrystal {
		get {
			return _myCrystal;
		}
		set {
			_myCrystal = value;
			if(onAddCrystal!=null){
				onAddCrystal();
			}
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPrefWithKey(LAPSaveGameManager.MYCRYSTAL,_myCrystal);
			checkAchievment();
		}
	}

	private int _lastCrystal;

	public int lastCrystal {
		get {
			return _lastCrystal;
		}
	}

	/// <summary>
	/// Crystal reward: the multiple is maxCombo / 3, clamped to 1–20, and the reward is score /
	/// 10000 × (multiple + 1), never under 10. For example, a score of 45000 with a max combo of 10
	/// gives 3 × 4... precisely 4 × 4 = 16. A score of 25000 with a combo of 2 gives 2 × 2 = 4,
	/// which is raised to 10.
	/// </summary>
	public void addMoney(){
		int comboPeakThirds =_maxBonusCombo/3;
		int multiple = Mathf.Clamp(comboPeakThirds,1,20);
		_lastCrystal = _score/10000*(multiple+1);
		if(_lastCrystal<=10){
			_lastCrystal = 10;
		}
		myCrystal+=_lastCrystal;
		Debug.Log("crystal = "+lastCrystal);
	}
	#endregion //crystal

	#region skill

	/// <summary>
	/// These slugs are also the player-pref keys under which each skill level is saved.
	/// </summary>
	public static readonly string BOMBSKILL = "bombSkill";
	public static readonly string COMBOSKILL ="comboSkill";
	public static readonly string SORTCOLORSKILL="sortColorSkill";
	public static readonly string TIMESKILL ="timeSkill";
	public static readonly string UPGRADEUFOSKILL="upgradeUFOSkill";
	public static readonly string RESETSKILL="resetSkill";
	public static readonly string SKILLPOINT="skillPoint";

	private int _upgradeUFO;
	public int upgradeUFO {
		get {
			return _upgradeUFO;
		}
	}

	/// <summary>
	/// The five upgradable skills. RESETSKILL and SKILLPOINT are not included.
	/// </summary>
	public static readonly List<string> SKILLLIST = new List<string>{BOMBSKILL,COMBOSKILL,SORTCOLORSKILL,TIMESKILL,UPGRADEUFOSKILL};

	private bool hasSkillUp(){
		if(getLevelSkillFromSlug(BOMBSKILL)>0 || getLevelSkillFromSlug(COMBOSKILL)>0 || getLevelSkillFromSlug(SORTCOLORSKILL) >0 || getLevelSkillFromSlug(TIMESKILL)>0 || getLevelSkillFromSlug(UPGRADEUFOSKILL)>0){
			return true;
		}
		else{
			return false;
		}
	}

	/// <summary>
	/// Current level for each of the five skills. Each starts at 0 and is loaded in Start.
	/// </summary>
	private Dictionary<string,int> _skillNameToLevel  = new Dictionary<string, int>{
		{BOMBSKILL,0},{COMBOSKILL,0},{SORTCOLORSKILL,0},{TIMESKILL,0},{UPGRADEUFOSKILL,0}
	};

	/// <summary>
	/// Level-to-value tables for levels 1–5. Level 0 has no entry, so lookups for it return 0.
	/// </summary>
	Dictionary<int,float> _timeLvToPlusTimeDic = new Dictionary<int, float>{{1,0.3f},{2,0.3f},{3,0.4f},{4,0.4f},{5,0.5f}};
	Dictionary<int,float> _bombLvToBombDic = new Dictionary<int, float>{{1,1},{2,1},{3,2},{4,2},{5,2}};
	Dictionary<int,float> _sortColorToNumSortDic = new Dictionary<int, float>{{1,3},{2,3},{3,4},{4,4},{5,5}};
	/// <summary>
	/// The combo table also has a level-0 entry. Each level maps to a two-element array that other
	/// classes read through comBoLvToNumDic.
	/// </summary>
	Dictionary<int,int[]> _comBoLvToNumDic = new Dictionary<int, int[]>{{0,new int[]{9,9}},{1,new int[]{9,12}},{2,new int[]{8,12}},{3,new int[]{8,15}},{4,new int[]{7,15}},{5,new int[]{6,15}}};

	public Dictionary<int,int[]> comBoLvToNumDic {
		get {
			return _comBoLvToNumDic;
		}
	}

	/// <summary>
	/// Total skill levels spent. skillPoint subtracts it from the points earned.
	/// </summary>
	private int _skillUsed;

	public int skillUsed {
		get {
			return _skillUsed;
		}
		set {
			_skillUsed = value;
			Debug.Log("SKILL_USED = "+_skillUsed);
		}
	}

	int getAllSkillLvForCheckSkillPoint(){
		return _skillUsed;
	}
	//get result for the skill level
	//timeSkill, bombSkill and sortColorSkill
	public float getResultFromSkillSlug(string skillSlug){
		// Returns the table value for the time, bomb and sort-color skills at their current level.
		// It returns 0 for level 0 and for any other slug.
		int skLv = getLevelSkillFromSlug(skillSlug);
		if(skillSlug ==TIMESKILL)
		{
			if(_timeLvToPlusTimeDic.ContainsKey(skLv) ){
				return _timeLvToPlusTimeDic[skLv];
			}
		}
		else if(skillSlug ==BOMBSKILL){
			if(_bombLvToBombDic.ContainsKey(skLv)){
				return _bombLvToBombDic[skLv];
			}
		}
		else if(skillSlug == SORTCOLORSKILL){
			if(_sortColorToNumSortDic.ContainsKey(skLv)){
				return _sortColorToNumSortDic[skLv];
			}
		}
		return 0;
	}

	/// <summary>
	/// Per-level chances for the three skills that have one. The combo and UFO skills have no entry
	/// here.
	/// </summary>
	readonly Dictionary<string,Dictionary<int,float>> _skillNameToLevelToPercentDic = new Dictionary<string, Dictionary<int, float>>{
		{BOMBSKILL,new Dictionary<int, float>{{1,0.01f},{2,0.015f},{3,0.015f},{4,0.02f},{5,0.025f}}},
		{TIMESKILL,new Dictionary<int, float>{{1,0.01f},{2,0.015f},{3,0.015f},{4,0.02f},{5,0.025f}}},
		{SORTCOLORSKILL,new Dictionary<int, float>{{1,0.005f},{2,0.01f},{3,0.015f},{4,0.02f},{5,0.025f}}}
	};
	
	/// <summary>
	/// Rebuilt by setPercentForSkill for each game from the selected skills.
	/// </summary>
	private Dictionary<string,float> _skillNameToPercentDic = new Dictionary<string, float>();
	
	public Dictionary<string,float> skillNameToPercentDic {
		get {
			return _skillNameToPercentDic;
		}
	}

	/// <summary>
	/// Returns 0 when the slug has no chance table or its level is outside 1–5. The inner lookup is
	/// safe because every slug in this table is also in _skillNameToLevel.
	/// </summary>
	public float getPercentFromSkillSlug(string skillSlug){
		if(_skillNameToLevelToPercentDic.ContainsKey(skillSlug)){
			if(_skillNameToLevelToPercentDic[skillSlug].ContainsKey(_skillNameToLevel[skillSlug])){
				return _skillNameToLevelToPercentDic[skillSlug][_skillNameToLevel[skillSlug]];
			}
		}
		return 0;
	}


	
	/// <summary>
	/// An unknown slug logs a warning and counts as level 0.
	/// </summary>
	public int getLevelSkillFromSlug(string skillSlug){
		if(_skillNameToLevel.ContainsKey(skillSlug)){
			return _skillNameToLevel[skillSlug];
		}
		else{
			Debug.LogWarning("no "+skillSlug+" in skillNameToLevel");
			return 0;
		}

	}
	
	/// <summary>
	/// The requested level is clamped to 0–MAX_SKILLPOINT and then limited to the free skillPoint.
	/// For example, with 2 points free, asking for 3 sets the level to 2 and adds 2 to skillUsed.
	/// Nothing is persisted here.
	/// </summary>
	public void setLvSkill(string skillStr,int lv){
		lv = Mathf.Clamp(lv,0,LAPSetting.MAX_SKILLPOINT);
		Debug.Log ("setlvSkill["+skillStr+"] = "+lv);
		Debug.Log ("avaliebleskill "+skillPoint);

		if(skillPoint >= lv){
			_skillNameToLevel[skillStr] = lv;
			skillUsed += lv;
			Debug.Log ("setlvSkill : success");
		}
		else{
			_skillNameToLevel[skillStr] = skillPoint;
			skillUsed += skillPoint;
			Debug.Log ("setlvSkill["+skillStr+"] = "+lv+"failed");
		}
	}

	/// <summary>
	/// Raises a skill by one while it is below MAX_SKILLPOINT. It does not check skillPoint. The
	/// new level is saved under the slug key, tracked, and sent to LAParse when logged in.
	/// </summary>
	public void plusLevelSkill(string skillStr){
		if(_skillNameToLevel.ContainsKey(skillStr) && _skillNameToLevel[skillStr]<LAPSetting.MAX_SKILLPOINT){
			_skillNameToLevel[skillStr]++;
			skillUsed++;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(skillStr,_skillNameToLevel[skillStr]);
			Singleton<LAPMainControl>.instance.googleTrack("upgrade skill"+skillStr+"to level"+_skillNameToLevel[skillStr]);
			if(Singleton<LAPFacebook>.instance.isLoggedIn()){
				Singleton<LAParse>.instance.saveSkillLv(skillStr,_skillNameToLevel[skillStr]);
			}
		}
	}
	/// <summary>
	/// Changes only the in-memory level. skillUsed and the saved level stay as they are.
	/// </summary>
	public void minusLevelSkill(string skillStr){
		if(_skillNameToLevel.ContainsKey(skillStr) && _skillNameToLevel[skillStr]>0){
			_skillNameToLevel[skillStr]--;
		}
	}

	/// <summary>
	/// Called once from Start. It loads each saved level and adds it to skillUsed, which starts at
	/// 0.
	/// </summary>
	void setSkillpointInStart(){
		foreach(string skillStr in SKILLLIST){
			_skillNameToLevel[skillStr] = Singleton<LAPSaveGameManager>.instance.getIntPlayerPref(skillStr);
			skillUsed += _skillNameToLevel[skillStr];
		}
	}

	/// <summary>
	/// Zeroes every level and skillUsed. Passing false keeps the saved and server copies untouched.
	/// onSkillPoint fires either way.
	/// </summary>
	public void resetSkillpoint(bool needSaveSkillPoint = true){
		skillUsed = 0;
		foreach(string skillStr in SKILLLIST){
			Debug.Log("reset skill "+skillStr);
			_skillNameToLevel[skillStr] = 0;
			if(needSaveSkillPoint){
				Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(skillStr,0);
				if(Singleton<LAPFacebook>.instance.isLoggedIn()){
					Singleton<LAParse>.instance.saveSkillLv(skillStr,0);
				}
			}
		}
		if(onSkillPoint!=null){
			onSkillPoint();
		}
	}

	public delegate void skillEvent();
	/// <summary>
	/// Raised when the level changes and when skills are reset.
	/// </summary>
	public event skillEvent onSkillPoint;
	
	#endregion //skill

	#region skillUsedList
	//list of skill that has been selected
	List<string> _skillUseList= new List<string>();

	/// <summary>
	/// Skills chosen for the next game. setPercentForSkill reads this list.
	/// </summary>
	public List<string> skillUseList {
		get {
			return _skillUseList;
		}
	}

	/// <summary>
	/// Also clears the UFO upgrade level that setPercentForSkill set.
	/// </summary>
	public void resetSkillList(){
		_upgradeUFO = 0;
		_skillUseList.Clear();
	}
	
	/// <summary>
	/// Toggles the skill: selecting it again removes it.
	/// </summary>
	public void setSkillUse(string skillStr){
		if(_skillUseList.Contains(skillStr)){
			_skillUseList.Remove(skillStr);
		}
		else{
			_skillUseList.Add(skillStr);
		}
	}

	public bool checkHasBombOrSortColorSkill(){
		return _skillUseList.Contains(BOMBSKILL) || _skillUseList.Contains(SORTCOLORSKILL);
	}
	#endregion //skillUsedList

	#region skill in game
	//only play to check//
	public void setPercentForSkill(){
		// Rebuilds per-game skill data from the selection. The combo skill adds nothing, the UFO
		// skill sets _upgradeUFO, and the other skills with a level above 0 get their chance.
		_skillNameToPercentDic.Clear();
		_upgradeUFO = 0;
		_maxPercent = 0;
		if(_skillUseList.Count >0)
		{
			foreach(string skillStr in _skillUseList){
				if(skillStr == COMBOSKILL)
				{
				}
				else if(skillStr == UPGRADEUFOSKILL){
					_upgradeUFO = getLevelSkillFromSlug(skillStr);
				}
				else{
					// Indexes the level table directly, so every selected slug must be one of the
					// five skills.
					if(_skillNameToLevel[skillStr]==0){
						continue;
					}
					else
					{
						_skillNameToPercentDic[skillStr] = getPercentFromSkillSlug(skillStr);
						if(_skillNameToPercentDic[skillStr]==0){
							_skillNameToPercentDic.Remove(skillStr);
						}
						// _maxPercent keeps the highest chance of this game's skills.
						if(_maxPercent < _skillNameToPercentDic[skillStr]){
							_maxPercent = _skillNameToPercentDic[skillStr];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Highest chance among this game's skills, reset to 0 on each rebuild.
	/// </summary>
	private float _maxPercent;

	public float maxPercent {
		get {
			return _maxPercent;
		}
	}

	#endregion //skill in game

	#region check skillPoint
	public int skillPoint {
		get {
			// Points earned are (level + START_LV) / SKILL_POINT_MULT with integer division, plus
			// START_SKILL_POINT, plus the bonus. Levels already spent are then subtracted. For
			// example, with a shown level of 12, a multiplier of 3, a start of 1, no bonus and 3
			// spent, this gives 4 + 1 − 3 = 2.
			int val =  (level+LAPSetting.START_LV)/LAPSetting.SKILL_POINT_MULT+LAPSetting.START_SKILL_POINT +_currentBonusSkillPoint;
			return val - getAllSkillLvForCheckSkillPoint();
		}
	}

	#endregion //checkskill

	#region skillBonus
	bool _everInvite;
	public bool everInvite{
		get{
			return _everInvite;
		}
		set{
			_everInvite = value;
			// Persisted under EVER_INVITE on every assignment.
			Singleton<LAPSaveGameManager>.instance.setBoolPlayerPref(LAPSaveGameManager.EVER_INVITE,_everInvite);
		}
	}

	int _currentBonusSkillPoint;
	public int currentBonusSkillPoint{
		get{
			return _currentBonusSkillPoint;
		}
		set{
			// Values above MAX_BONUS_SKILL_POINT are refused with a warning, and the old value
			// stays.
			if(value<=LAPSetting.MAX_BONUS_SKILL_POINT){
				_currentBonusSkillPoint = value;
				Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.CURRENT_SKILLBONUS,_currentBonusSkillPoint);
			}
			else{
				Debug.LogWarning("bonus skill point > maxSkillPoint!!");
			}
		}
	}
	#endregion //skillbonus

	#region rank 
	//season time
	string _seasonSlugStr;
	//slug for time from current date ex. s4m6y2013
	//sN is the week number in the month
	//mN is the month N
	//yN is the year
	//weeks are LAPSetting.SEASON_DAY_CNT days long
	public string seasonSlugStr {
		get {
			return _seasonSlugStr;
		}
		set {
			_seasonSlugStr = value;
		}
	}
	/// <summary>
	/// Stays empty until updateLastSeason gets a valid slug. checkSeason does nothing while it is
	/// empty.
	/// </summary>
	string _lastSeasonSlugStr = string.Empty;

	public string lastSeasonSlugStr {
		get {
			return _lastSeasonSlugStr;
		}
	}

	/// <summary>
	/// Rank counting from 1 among friends, set by setFriendSort and persisted under RANK.
	/// </summary>
	private int _rank;

	public int rank {
		get {
			return _rank;
		}
		set {
			_rank = value;
			Singleton<LAPSaveGameManager>.instance.setIntPlayerPref(LAPSaveGameManager.RANK,_rank);
		}
	}

	List<string> _lastWeeklyTopRankIdList = new List<string>();

	public List<string> lastWeeklyTopRankIdList {
		get {
			return _lastWeeklyTopRankIdList;
		}
	}

	List<string> _lastWeeklyTopRankNameList = new List<string>();

	public List<string> lastWeeklyTopRankNameList {
		get {
			return _lastWeeklyTopRankNameList;
		}
	}

	/// <summary>
	/// Expects "id,id,...;name,name,name". Any number of ids is kept, but names are kept only when
	/// there are exactly three. An empty or malformed string leaves both lists empty.
	/// </summary>
	public void addLastWeeklyTopRankList(string longUserIdStr){
		_lastWeeklyTopRankIdList.Clear();
		_lastWeeklyTopRankNameList.Clear();
		if(longUserIdStr != string.Empty){
			string[] spl = longUserIdStr.Split(';');
			if(spl.Length ==2){
				string[] idSplit = spl[0].Split(',');
				foreach(string id in idSplit){
					_lastWeeklyTopRankIdList.Add(id);
				}
				string[] nameSplit = spl[1].Split(',');
				if(nameSplit.Length == 3){
					foreach(string name in nameSplit){
						_lastWeeklyTopRankNameList.Add(name);
					}
				}
				else{
					Debug.LogError("rank name error!: rank name has more or less than three elements");
				}
			}
		}
	}

	/// <summary>
	/// The week is (Day − 1) / SEASON_DAY_CNT + 1 using integer division, capped at MAX_SEASON.
	/// With a count of 7, day 15 gives 14 / 7 + 1 = 3, so the slug is
	/// "s3m&lt;month&gt;y&lt;year&gt;".
	/// </summary>
	public string getSeasonSlug(){
		//sNmMyY
		
		int week = Mathf.CeilToInt((((DateTime.Now.Day-1)/LAPSetting.SEASON_DAY_CNT)))+1;
		int month = DateTime.Now.Month;
		int year = DateTime.Now.Year;
		//fix day after season over
		if(week>LAPSetting.MAX_SEASON){
			week = LAPSetting.MAX_SEASON;
		}
		return "s"+week+"m"+month+"y"+year;
	}

	//pass season and get next season key
	public string getNextWeek(string lastSeason){
		//sNmMyY
		//y
		string[] yStr = lastSeason.Split('y');
		// A slug with no 'y' is replaced by the current season slug before parsing.
		if(yStr.Length<2)
		{
			Debug.LogWarning("cannot getNextWeek for "+lastSeason);
			yStr = getSeasonSlug().Split('y');
		}
		int year = int.Parse(yStr[1]);
		//m
		string[] mStr = yStr[0].Split('m');
		int month = int.Parse(mStr[1]);
		//s
		string[] wStr = mStr[0].Split('s');
		int week = int.Parse(wStr[1]);
		// One week is added. Past MAX_SEASON it wraps to week 1 of the next month, and past month
		// 12 to month 1 of the next year. For example, with 4 weeks, "s4m12y" for year N becomes
		// "s1m1y" for year N + 1.
		week+=1;
		//week overflow
		if(week>LAPSetting.MAX_SEASON)
		{
			//set week to 1
			week = 1;
			month+=1;
			//month overflow
			if(month>12){
				month = 1;
				year+=1;
			}
		}
		return "s"+week+"m"+month+"y"+year;
	}

	void Awake(){
		// Sets the flag inherited from Singleton before Start runs.
		isDontDestroy = true;
	}


	//end of season time
	void Start(){
		// Known resolutions get a fixed orthographic size. Any other screen is clamped using half
		// its height: for example, a height of 2560 gives 1280, which becomes 660. Heights whose
		// half falls between 550 and 660 leave the camera as it is. After this, skills load before
		// hearts and progress.
		_screenWidth = Screen.width;
		_screenHeight = Screen.height;
		if(_screenWidth == 640 && _screenHeight == 1136){
			Camera.main.orthographicSize = 650f;
		}
		else if(_screenWidth == 768 && _screenHeight == 1024){
			Camera.main.orthographicSize = 565f;
		}
		else if(_screenWidth == 480 && _screenHeight ==800){
			Camera.main.orthographicSize = 650f;
		}	
		else if(_screenWidth == 600 && _screenHeight == 1024){
			Camera.main.orthographicSize = 650f;
		}
		else if(_screenWidth == 800 && _screenHeight == 1280){
			Camera.main.orthographicSize = 650f;
		}
		//fix eg ip4 (n7 gal s4) and htc desire second.
		else if(_screenWidth == 480 && _screenHeight == 854){
			Camera.main.orthographicSize = 660f;
		}
		else if(_screenWidth == 320 && _screenHeight == 480){
			Camera.main.orthographicSize = 640f;
		}
		else if(_screenWidth == 1080 && _screenHeight == 1920){
			Camera.main.orthographicSize = 645f;
		}
		//other screens are limited by half of the screen height
		else{
			// _screenHeight / 2 is already integer division before Floor.
			float halfScreenHeight = Mathf.Floor(_screenHeight/2);
			if(halfScreenHeight < 550){
				Camera.main.orthographicSize = 550;
			}
			else if(halfScreenHeight > 660){
				Camera.main.orthographicSize = 660;
			}
		}

		//set skill to be saveData variable
		setSkillpointInStart();
		//heart check
		startToGetHert();
		//start progress bar point

		startGetExp();
	}
	#endregion

	#region ranking slot
	
	/// <summary>
	/// Assigned from outside. This class only stores it.
	/// </summary>
	List<string> _friendNotInstalledIdList;
	
	public List<string> friendNotInstalledIdList {
		get {
			return _friendNotInstalledIdList;
		}
		set {
			_friendNotInstalledIdList = value;
		}
	}
	/// <summary>
	/// Null until the first addFriendIdList, and set back to null by resetFriend.
	/// </summary>
	List<string> _friendIdList;

	public List<string> friendIdList {
		get {
			return _friendIdList;
		}
	}

	bool _isAddFriendIdList;

	public bool isAddFriendIdList {
		get {
			return _isAddFriendIdList;
		}
	}

	/// <summary>
	/// Creates the list on first use and ignores duplicate ids. It also marks that friend ids have
	/// been added.
	/// </summary>
	public void addFriendIdList(string userId){
		if(_friendIdList == null){
			_friendIdList = new List<string>();
		}
		if(!_friendIdList.Contains(userId)){
			_friendIdList.Add(userId);
		}
		_isAddFriendIdList = true;
	}
	
	//facebook//
	Dictionary<string,Texture> _fbIdToTextureDic = new Dictionary<string, Texture>();

	public Dictionary<string,Texture> fbIdToTextureDic {
		get {
			return _fbIdToTextureDic;
		}
	}

	/// <summary>
	/// Replaces any texture already stored for the same id.
	/// </summary>
	public void addToFbIdToTextureDic(string userId,Texture texture){
		_fbIdToTextureDic[userId] = texture;
	}

	Dictionary<string,string> _friendIdToName = new Dictionary<string, string>();

	public Dictionary<string,string> friendIdToName {
		get {
			return _friendIdToName;
		}
	}

	public void addFriendIdToName(string friendId,string name){
		_friendIdToName[friendId] = name;
	}

	Dictionary<string,int> _friendIdToScoreFBDic = new Dictionary<string, int>();
	public Dictionary<string,int> friendIdToScoreFBDic {
		get {
			return _friendIdToScoreFBDic;
		}
		set {
			_friendIdToScoreFBDic = value;
		}
	}
	/// <summary>
	/// Facebook-side score per id, overwritten on each call.
	/// </summary>
	public void addFriendIdToScoreFBDic(string fId,int fScore){
		_friendIdToScoreFBDic[fId]= fScore;
	}

	//parse//
	Dictionary<string,int> _friendIdToScoreDic = new Dictionary<string, int>();
	
	/// <summary>
	/// Score per user id. It forms an index together with _scoreFriendToFriendIdListDic and
	/// _scoreFriendList, and the add methods keep all three in step.
	/// </summary>
	public Dictionary<string,int> friendIdToScoreDic {
		get {
			return _friendIdToScoreDic;
		}
	}

	/// <summary>
	/// Ids in ranking order, rebuilt by setFriendSort.
	/// </summary>
	List<string> _friendIdSortedList = new List<string>();
	
	public List<string> friendIdSortedList {
		get {
			return _friendIdSortedList;
		}
	}
	
	/// <summary>
	/// Score to the ids that hold it, so equal scores share one bucket.
	/// </summary>
	Dictionary<int,List<string>> _scoreFriendToFriendIdListDic = new Dictionary<int, List<string>>();
	
	public Dictionary<int,List<string>> scoreFrindToFriendIdDic {
		get {
			return _scoreFriendToFriendIdListDic;
		}
	}
	/// <summary>
	/// Scores used to order the buckets. addFriendIdToScoreDic may add repeated values to it.
	/// </summary>
	List<int> _scoreFriendList = new List<int>();
	
	public List<int> scoreFriendList {
		get {
			return _scoreFriendList;
		}
		set {
			_scoreFriendList = value;
		}
	}
	
	/// <summary>
	/// Moves a user to a new score: the id leaves its old bucket, one copy of the old score leaves
	/// the list, and then both are added under the new score. For example, changing A from 100 to
	/// 150 empties A from bucket 100, drops one 100 and appends 150.
	/// </summary>
	public void addFriendIdToScoreDic(string userId,int friendScore){

		if(_friendIdToScoreDic.ContainsKey(userId) && _scoreFriendToFriendIdListDic.ContainsKey(_friendIdToScoreDic[userId])){
			_scoreFriendToFriendIdListDic[_friendIdToScoreDic[userId]].Remove(userId);
			_scoreFriendList.Remove(_friendIdToScoreDic[userId]);
		}
		_friendIdToScoreDic[userId] = friendScore;
		if( _scoreFriendToFriendIdListDic.ContainsKey(friendScore)){
				_scoreFriendToFriendIdListDic[friendScore].Add(userId);
		}
		else{
			List<string> idList = new List<string>();
			idList.Add(userId);
			_scoreFriendToFriendIdListDic.Add(friendScore,idList);
		}
		_scoreFriendList.Add(friendScore);
	}
	/// <summary>
	/// Same move for the player's own entry, but it also adds the id to the sorted list, and it
	/// appends the score only if that value is not already in the list.
	/// </summary>
	void addMyIdToScoreDicForHighScore(string userId,int hScore){
		int friendLastScore = 0;
		if(_friendIdToScoreDic.ContainsKey(userId)){
			friendLastScore = _friendIdToScoreDic[userId];
			if(_scoreFriendToFriendIdListDic.ContainsKey(friendLastScore)){
				List<string> idList = _scoreFriendToFriendIdListDic[friendLastScore];
				for(int i =0;i<idList.Count;i++){
					if(idList[i]==userId){
						idList.RemoveAt(i);
						_scoreFriendToFriendIdListDic[friendLastScore] = idList;
					}
				}
				for(int i = 0;i<_scoreFriendList.Count;i++){
					if(_scoreFriendList[i] == friendLastScore){
						_scoreFriendList.RemoveAt(i);
					}
				}
			}
		}
		_friendIdToScoreDic[userId] = hScore;
		if(!_friendIdSortedList.Contains(userId)){
			_friendIdSortedList.Add(userId);
		}
		if( _scoreFriendToFriendIdListDic.ContainsKey(hScore)){
				_scoreFriendToFriendIdListDic[hScore].Add(userId);
		}
		else{
			List<string> idList = new List<string>();
			idList.Add(userId);
			_scoreFriendToFriendIdListDic.Add(hScore,idList);
		}
		if(!_scoreFriendList.Contains(hScore)){
			_scoreFriendList.Add(hScore);
		}
	}
	
	/// <summary>
	/// Sorts scores from highest down, then builds the ranking by walking each bucket. The player's
	/// rank is the index of their score plus 1. For example, with [300, 200, 200, 100] and the
	/// player on 100, the rank is 4.
	/// </summary>
	public void setFriendSort(){
		if(_scoreFriendList==null){
			return;
		}
		_scoreFriendList.Sort();
		_scoreFriendList.Reverse();
		_friendIdSortedList = new List<string>();
		foreach(int sc in _scoreFriendList){
			if(!_scoreFriendToFriendIdListDic.ContainsKey(sc)){
				continue;
			}
			List<string> idList = _scoreFriendToFriendIdListDic[sc];
			foreach(string userId in idList){
				if(!_friendIdSortedList.Contains(userId)){
					_friendIdSortedList.Add(userId);
				}
				if(userId == Singleton<LAPFacebook>.instance.myUserId){
					rank = _scoreFriendList.IndexOf(sc)+1;
				}
			}
		}
		// Friends without a score follow the scored ids. The count check runs after each add, so
		// the loop stops once the list has grown past MAX_RANKING_LIST.
		if(_friendIdList!=null){
			foreach(string friendUserId in _friendIdList){
				if(_friendIdSortedList.Contains(friendUserId)){

				}
				else{
					_friendIdSortedList.Add(friendUserId);
					if(_friendIdSortedList.Count>LAPSetting.MAX_RANKING_LIST){
						break;
					}
				}
			}
		}
		else{
			Debug.LogWarning("_friendIdList is null");
		}
		Singleton<LAPFacebook>.instance.isLoadFriendScoreFinish = true;
		// The ranking slots are built half a second later through invokeSetRankingSlot.
		Invoke("invokeSetRankingSlot",0.5f);
	}

	void invokeSetRankingSlot(){
		Singleton<LAPRankingSlotController>.instance.setupRankingSlot();
	}

	/// <summary>
	/// Clears every friend structure, including names and Facebook scores, and sets the id list
	/// back to null so that addFriendIdList starts over.
	/// </summary>
	public void resetFriend(){
		_friendIdList = null;
		_friendIdSortedList.Clear();
		_friendIdToName.Clear();
		_friendIdToScoreDic.Clear();
		_friendIdToScoreFBDic.Clear();
		_scoreFriendList.Clear();
		_scoreFriendToFriendIdListDic.Clear();
		_isAddFriendIdList = false;
	}

	/// <summary>
	/// Clears only the score index and sorted list. Names, Facebook scores and friend ids are kept.
	/// </summary>
	public void resetFriendsParse(){
		_friendIdSortedList.Clear();
		_friendIdToScoreDic.Clear();
		_scoreFriendList.Clear();
		_scoreFriendToFriendIdListDic.Clear();
	}

	/// <summary>
	/// Runs only on the ranking screen while the popup is hidden and a last season is known.
	/// Exactly one week on means the tournament has ended: the high score is reset on Facebook, a
	/// trophy is given for ranks 1–3 and saved, and the last season is advanced.
	/// </summary>
	public void checkSeason(){
		if(Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.RANKINGSCREEN){
			return;
		}
		if(Singleton<PopUp>.instance.gameObject.activeInHierarchy){
			return;
		}
		if(_lastSeasonSlugStr ==string.Empty || Singleton<LAPScreenControl>.instance.currentScreen != LAPScreenControl.RANKINGSCREEN){
			return;
		}
		if(getSeasonSlug() == getNextWeek(_lastSeasonSlugStr)){
			highScore = 0;
			var scores = new Dictionary<string, string>(); 
			scores["score"] = "0";
			FB.API("/"+Singleton<LAPFacebook>.instance.myUserId+"/scores?"+Singleton<LAPFacebook>.instance.accessTokenReq, HttpMethod.POST, delegate (FBResult r){Debug.Log ("Result: " + r.Text);},scores);
			if(_rank == 1){
				_gTrophy ++;
			}
			else if(_rank == 2){
				_sTrophy ++;
			}
			else if(_rank == 3){
				_bTrophy ++;
			}
			checkAchievment();
			Singleton<LAParse>.instance.saveTrophy(_gTrophy,_sTrophy,_bTrophy,_nTrophy,getSeasonSlug());
			_lastSeasonSlugStr = getSeasonSlug();
			Singleton<RankingScreen>.instance.showGetTrophyTournamentEnd();
		}
		else{
			//has lose score
			if(getSumSlug(getNextWeek(_lastSeasonSlugStr)) - getSumSlug(getSeasonSlug())<1)
			{
				Debug.Log ("show end season but don't give reward.");
				Singleton<RankingScreen>.instance.showTournamentEndG();
			}
			else
			{
				Singleton<RankingScreen>.instance.checkShowInviteG();
			}
			// When the week has changed, the high score is reset locally, on LAParse and on
			// Facebook. _lastSeasonSlugStr is not updated in this branch.
			if(_lastSeasonSlugStr != getSeasonSlug()){
				highScore = 0;
				Singleton<LAParse>.instance.saveScore(highScore,getSeasonSlug());
				var scores = new Dictionary<string, string>(); 
				scores["score"] = "0";
				FB.API("/"+Singleton<LAPFacebook>.instance.myUserId+"/scores?"+Singleton<LAPFacebook>.instance.accessTokenReq, HttpMethod.POST, delegate (FBResult r){Debug.Log ("Result: " + r.Text);},scores);
			}
		}
	}
	//lastSeasonSlugStr sum value
	public void updateLastSeason(string lastSeason){
		// A slug with no 'y' changes only the local parameter, so _lastSeasonSlugStr keeps its old
		// value before checkSeason runs.
		string[] lastStr = lastSeason.Split('y');
		if(lastStr.Length<2)
		{
			lastSeason = getSeasonSlug();
		}
		else{
			_lastSeasonSlugStr = lastSeason;
		}
		checkSeason();
	}

	/// <summary>
	/// Maps a slug to year × 50 + (month − 1) × 4 + week. For example, s4m6 gives 20 + 4 = 24 plus
	/// the year part, and s1m7 gives 24 + 1 = 25, one more.
	/// </summary>
	int getSumSlug(string slug){
		string[] convert = slug.Split('y');
		int year= int.Parse(convert[1])*50;
		convert = convert[0].Split('m');
		int month = (int.Parse(convert[1])-1) *4;
		convert = convert[0].Split('s');
		int week = int.Parse(convert[1]);
		return year + month + week;
	}
	
	/// <summary>
	/// With no stored date, it only records the current time. Otherwise, a gap longer than 15 days
	/// while logged in triggers callFBLongTimeToPlay, and the current time is stored again.
	/// </summary>
	public void checkDay(){
		if(PlayerPrefs.HasKey(LAPSaveGameManager.LASTDATEPLAY)){
			_lastDate = DateTime.Parse(Singleton<LAPSaveGameManager>.instance.getStrPlayerPref(LAPSaveGameManager.LASTDATEPLAY));
		}
		else{
			lastDate = DateTime.Now;
			return;
		}
		if ((DateTime.Now - _lastDate >_DISTANCE_TIME)&&Singleton<LAPFacebook>.instance.isLoggedIn()) {
			Singleton<LAPFacebook>.instance.callFBLongTimeToPlay();
		}
		lastDate = DateTime.Now;
	}

	#endregion
	/// <summary>
	/// Captured in Start to choose the camera size.
	/// </summary>
	int _screenWidth;
	int _screenHeight;

}
