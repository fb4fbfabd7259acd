using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Parse;
using StandInPlayer;
using UnityEngine;
using Xunit;

public class IntroAndRankingTests : GameTest
{
	// The intro starts with the persistent objects, the Facebook / play buttons and the saved progress.
	[Fact]
	public void LaunchShowsTheIntroButtonsAndRestoresSavedProgress()
	{
		GamePlayer.Boot();
		LAPSaveGameManager save = The<LAPSaveGameManager>();
		save.setIntPlayerPrefWithKey(LAPSaveGameManager.MYCRYSTAL, 1234);
		save.setIntPlayerPrefWithKey(LAPSaveGameManager.MYLV, 3);
		save.setIntPlayerPref(LAPSaveGameManager.HEART, 2);
		save.setIntPlayerPref(LAPSaveGameManager.HEART_TIME_MINUTE, 7);
		save.setIntPlayerPref(LAPSaveGameManager.HEART_TIME_SECOND, 30);
		save.setStrPlayerPref(LAPSaveGameManager.LASTTIMEPLAYED, DateTime.Now.AddMinutes(-1).Ticks.ToString());
		PlayerPrefs.Save();
		Engine.Reset();

		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		Assert.Equal(LAPScreenControl.INTROSCREEN, Application.loadedLevelName);
		Assert.NotNull(The<LAPMainControl>().UIAtlas);
		Assert.NotNull(The<LAPScreenControl>());
		Assert.NotNull(Camera.main);
		Assert.NotNull(The<IntroScreen>());
		Assert.True(Shown("FacebookBT") && Shown("playBT"));
		Assert.False(Shown("loadingUi"));
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		Assert.Equal(1234, info.myCrystal);
		Assert.Equal(3, info.level);
		Assert.Equal(2, info.heartCount);
		Assert.Equal(6, info.countTimeMinuteToAddHeart);
		AssertNoExceptions();
	}

	// Play as a guest goes from the intro to the ranking screen, logged out.
	[Fact]
	public void PlayAsGuestOpensTheRankingScreen()
	{
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		Assert.True(GamePlayer.Tap("playBT"));
		GamePlayer.Wait(0.5f);
		Assert.Equal(LAPScreenControl.RANKINGSCREEN, Application.loadedLevelName);
		Assert.True(The<LAPFacebook>().isPlayByGuest);
		Assert.False(FB.IsLoggedIn);
		AssertNoExceptions();
	}

	// Logging in loads the profile, the app requests and the player's Parse row (a new player gets one and
	// the start crystals), then the ranking screen.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FacebookLoginLoadsRequestsAndParseDataThenRanking(bool hasRow)
	{
		GamePlayer.Boot();
		if (hasRow)
			SaveRow("1000001", 700, Season(), ("Crystal", 4321), ("Lv", 4));
		GamePlayer.Wait(0.5f);
		Assert.True(GamePlayer.Tap("FacebookBT"));
		GamePlayer.Wait(1f);
		Assert.Equal(LAPScreenControl.RANKINGSCREEN, Application.loadedLevelName);
		Assert.True(The<LAPFacebook>().isLoggedIn());
		Assert.Equal("Alex Tester", The<LAPFacebook>().myName);
		Assert.NotNull(The<LAPFacebook>().getAvatar());
		Assert.Equal(new[] { "5000001_1000001", "5000002_1000001" }, The<LAPAppRequestsController>().appReqIdList);
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		Assert.Equal("1000001", info.fbId);
		Assert.Equal(hasRow ? 4321 : LAPSetting.START_CRYSTAL, info.myCrystal);
		Assert.Equal(hasRow ? 4 : 0, info.level);
		Assert.Equal(hasRow ? 700 : 0, info.highScore);
		Assert.NotNull(MyRow());
		Assert.Equal("2", Find("mainUp/SlotMailSet/mailFnt").GetComponent<exSpriteFont>().text);
		AssertNoExceptions();
	}

	// Ranking load: with no friend list yet the ranking asks Facebook again every 120 frames; offline at that
	// frame, it asks once the device is back online.
	[Fact]
	public void FriendListIsAskedAgainOnceBackOnline()
	{
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("FacebookBT");
		GamePlayer.Wait(0.5f);
		Assert.Null(The<LAPPlayerInfo>().friendIdList);
		Application.internetReachability = NetworkReachability.NotReachable;
		GamePlayer.Wait(3f);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GamePlayer.Wait(1f);
		Assert.NotNull(The<LAPPlayerInfo>().friendIdList);
		AssertNoExceptions();
	}

	// The global tab lists this season's Parse rows, highest score first, trophies for ranks 1-3.
	[Fact]
	public void GlobalRankingListsThisSeasonsRowsHighestFirst()
	{
		GamePlayer.Boot();
		string season = Season();
		SaveRow("1000101", 300, season);
		SaveRow("1000102", 900, season);
		SaveRow("1000103", 500, season);
		SaveRow("1000301", 100, season);
		SaveRow("1000104", 9999, "s1m1y2000");
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1f);

		List<LAPFacebookData> slots = Slots();
		Assert.Equal(new[] { "1000102", "1000103", "1000101", "1000301" }, slots.Select(s => s.userId));
		Assert.Equal(new[] { 900, 500, 300, 100 }, slots.Select(s => int.Parse(Text(s, "scoreSprFnt"))));
		Assert.Equal(new[] { "1", "2", "3", "4" }, slots.Select(s => Text(s, "rankFnt")));
		Assert.Equal("bigTrophyGold", slots[0].transform.Find("prizeAnim").GetComponent<exSpriteAnimation>().GetCurrentClipName());
		Assert.True(slots[2].transform.Find("prizeAnim").renderer.enabled);
		Assert.False(slots[3].transform.Find("prizeAnim").renderer.enabled);
		AssertNoExceptions();
	}

	// The rank rule: the friends tab (saved) orders the player and the friends by their Parse rows (Pia
	// is not a friend, Jonas has no row); the player's rank is the place of the player's score, ties sharing it.
	[Theory]
	[InlineData(3000, 3)]
	[InlineData(3500, 2)]
	[InlineData(4300, 1)]
	public void FriendsRankingOrdersFriendsAndSavesThePlayersRank(int myScore, int rank)
	{
		LoginWithFriendRows(myScore);
		Assert.True(GamePlayer.Tap("friendRankingBT"));
		GamePlayer.Wait(1f);
		Assert.True(PlayerPrefs.HasKey(LAPSaveGameManager.IS_IN_GLOBAL_RANKING));
		Assert.False(The<RankingScreen>().isInGlobalRanking);
		List<LAPFacebookData> slots = Slots();
		Assert.Equal(new[] { "1000001", "1000101", "1000102", "1000103", "1000104" }, slots.Select(s => s.userId).OrderBy(id => id));
		int[] scores = slots.Select(s => int.Parse(Text(s, "scoreSprFnt"))).ToArray();
		Assert.Equal(scores.OrderByDescending(score => score), scores);
		Assert.Equal("1000104", slots.Last().userId);
		Assert.Equal(rank, The<LAPPlayerInfo>().rank);
		Assert.Equal(rank, PlayerPrefs.GetInt(LAPSaveGameManager.RANK));
		Assert.Equal(rank, MyRow().Get<int>("Rank"));

		Assert.True(GamePlayer.Tap("globalRankingBT"));
		GamePlayer.Wait(1f);
		Assert.True(The<RankingScreen>().isInGlobalRanking);
		Assert.Equal(new[] { "1000001", "1000101", "1000102", "1000103", "1000301" }, Slots().Select(s => s.userId).OrderBy(id => id));
		AssertNoExceptions();
	}

	// A pan scrolls the ranking list (the finger's move, then its inertia); past an end it springs back to the
	// last page, and a pan back returns it to the first.
	[Fact]
	public void PanningScrollsTheRankingListAndBack()
	{
		LoginWithFriendRows();
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		Transform list = GameObject.Find("AvatarSlotSet").transform;
		Assert.Equal(-35f, list.position.y);
		GamePlayer.Pan(0, 100);
		GamePlayer.Wait(3f);
		Assert.Equal(865f, list.position.y, 0);
		GamePlayer.Pan(0, 100);
		GamePlayer.Wait(3f);
		Assert.InRange(list.position.y, 990f, 1000f);
		GamePlayer.Pan(0, -200);
		GamePlayer.Wait(3f);
		Assert.InRange(list.position.y, -40f, -30f);
		AssertNoExceptions();
	}

	// Two hearts sent in one run: each an app request "type:send", its button hidden
	// and its time kept, and both friends saved in the player's Parse row.
	[Fact]
	public void SendingTwoHeartsRequestsHidesTheButtonsAndSavesBothToParse()
	{
		LoginWithFriendRows();
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		GamePlayer.TapObject(SendHeartButton("1000101"));
		GamePlayer.Wait(0.5f);
		GamePlayer.TapObject(SendHeartButton("1000103"));
		GamePlayer.Wait(0.5f);

		Assert.Equal(new[] { "1000101", "1000103" }, FBStandIn.Requests.Where(r => r.Data == "type:send,obj:heart").Select(r => r.To));
		Assert.False(SendHeartButton("1000101").activeSelf);
		Assert.True(SendHeartButton("1000102").activeSelf);
		Assert.True(PlayerPrefs.HasKey("1000001" + LAPSaveGameManager.LASTTIMESENDHEARTID + "1000103"));
		Assert.Equal("1000101;1000103", MyRow().Get<string>("IdSendHeart"));

		// A send-heart dialog the player cancels sends nothing: the button stays and nothing is saved.
		FBStandIn.CancelDialogs = true;
		GamePlayer.TapObject(SendHeartButton("1000102"));
		GamePlayer.Wait(0.5f);
		Assert.True(SendHeartButton("1000102").activeSelf);
		Assert.False(PlayerPrefs.HasKey("1000001" + LAPSaveGameManager.LASTTIMESENDHEARTID + "1000102"));
		Assert.Equal("1000101;1000103", MyRow().Get<string>("IdSendHeart"));
		AssertNoExceptions();
	}

	// Send-heart hour rule (LAPFacebookData): a friend's button stays hidden until an hour after the last heart.
	[Fact]
	public void SendHeartButtonComesBackAnHourAfterTheLastHeart()
	{
		string key = "1000001" + LAPSaveGameManager.LASTTIMESENDHEARTID;
		PlayerPrefs.SetString(key + "1000101", DateTime.Now.AddMinutes(-59).ToString());
		PlayerPrefs.SetString(key + "1000102", DateTime.Now.AddMinutes(-61).ToString());
		PlayerPrefs.SetString(key + "1000103", "not a date");
		LoginWithFriendRows();
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		Assert.False(SendHeartButton("1000101").activeSelf);
		Assert.True(SendHeartButton("1000102").activeSelf);
		Assert.True(SendHeartButton("1000103").activeSelf);
		Assert.False(SendHeartButton("1000001").activeSelf);
		GamePlayer.Wait(55f);
		Assert.False(SendHeartButton("1000101").activeSelf);
		GamePlayer.Wait(7f);
		Assert.True(SendHeartButton("1000101").activeSelf);

		// After a refresh the update over the slot list reaches the new slots, each once.
		GamePlayer.Tap("globalRankingBT");
		GamePlayer.Wait(1f);
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		LAPRankingSlotController ranking = The<LAPRankingSlotController>();
		ranking.findToSetSendHeartBTInList();
		Assert.Equal(Slots(), (List<LAPFacebookData>)Field(ranking, "_avatarSlotList"));
		AssertNoExceptions();
	}

	// Below 5 hearts plusHeartShopBT asks the friends with the game for hearts ("type:sendback") and
	// saves them as asked; Play with no heart asks again, leaving out the friends already asked.
	[Fact]
	public void AskingForHeartsSendsSendbackRequestsToFriendsNotYetAsked()
	{
		LoginWithFriendRows();
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		The<LAPPlayerInfo>().heartCount = 3;
		Assert.True(GamePlayer.Tap("plusHeartShopBT"));
		string[] friends = { "1000101", "1000102", "1000103", "1000104" };
		Assert.Equal(friends, FBStandIn.Requests.Where(r => r.Data == "type:sendback,obj:heart").Select(r => r.To));
		Assert.Equal(string.Join(";", friends), MyRow().Get<string>("IdSendHeart"));
		Assert.False(SendHeartButton("1000104").activeSelf);

		The<LAPPlayerInfo>().heartCount = 0;
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1f);
		Assert.True(GamePlayer.Tap("playBT"));
		Assert.Equal(LAPScreenControl.SELECTSKILLSCREEN, Application.loadedLevelName);
		Assert.Equal(4, FBStandIn.Requests.Count);
		Assert.Contains("Facebook stand-in: AppRequest \"Request Heart\" data type:sendback,obj:heart -> {\"cancelled\":true}", Log);
		AssertNoExceptions();
	}

	// The inbox lists both requests; the selected gift is accepted (a heart), then the heart sent back
	// on the other row (a heart and a reply), each request deleted; closeMsgBT closes the empty inbox. Opened
	// while the network is down, it lists the requests loaded before.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MailInboxAcceptsSelectedAndSendsHeartBack(bool openedOffline)
	{
		LoginWithFriendRows();
		The<LAPPlayerInfo>().heartCount = 2;
		if (openedOffline)
			Application.internetReachability = NetworkReachability.NotReachable;
		Assert.True(GamePlayer.Tap("mailBT"));
		GamePlayer.Wait(0.5f);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		List<LAPAppReqShow> rows = GameObject.Find("slotMsgSet").GetComponentsInChildren<LAPAppReqShow>().OrderByDescending(r => r.transform.position.y).ToList();
		Assert.Equal(new[] { "you recieve heart \n from Mira.", "help! Theo\n is out of heart." }, rows.Select(r => Text(r, "textSprFnt")));
		Assert.True(GamePlayer.TapAt(-200, rows[0].transform.position.y));
		Assert.True(rows[0].transform.Find("okay").gameObject.activeSelf);
		Assert.True(GamePlayer.Tap("acceptSelectBT"));
		Assert.Equal(3, The<LAPPlayerInfo>().heartCount);

		Assert.True(GamePlayer.TapAt(200, rows[1].transform.position.y));
		GamePlayer.Wait(0.5f);
		Assert.Equal(4, The<LAPPlayerInfo>().heartCount);
		// Theo gets a heart ("type:send") and the reply ("type:sendback").
		Assert.Contains(FBStandIn.Requests, r => r.To == "1000102" && r.Data == "type:send,obj:heart");
		Assert.Contains(FBStandIn.Requests, r => r.To == "1000102" && r.Data == "type:sendback,obj:heart");
		Assert.Empty(PendingRequests());
		Assert.False(Shown("SlotMailSet"));
		Assert.True(GamePlayer.Tap("closeMsgBT"));
		GamePlayer.Wait(1f);
		Assert.False(Shown("MessageGroupPF"));
		AssertNoExceptions();
	}

	// Mail accept rule: "type:send" is a heart for the player; "type:sendback" is a friend asking, answered
	// with a heart ("type:send") to that friend and no heart for the player. Both are deleted, a ticked one too,
	// and the inbox shows empty.
	[Fact]
	public void AcceptAllGivesAHeartForSendAndAnswersSendbackWithAHeart()
	{
		LoginWithFriendRows();
		The<LAPPlayerInfo>().heartCount = 2;
		GamePlayer.Tap("mailBT");
		GamePlayer.Wait(0.5f);
		Assert.True(GamePlayer.TapAt(-200, GameObject.Find("slotMsgSet").GetComponentsInChildren<LAPAppReqShow>().Max(r => r.transform.position.y)));
		Assert.True(GamePlayer.Tap("acceptAllBT"));
		GamePlayer.Wait(0.5f);
		Assert.Equal(3, The<LAPPlayerInfo>().heartCount);
		// The inbox is empty now: its layout shows, with no accept button and nothing left ticked.
		Assert.False(GamePlayer.Tap("acceptSelectBT"));
		Assert.False(Shown("acceptAllBT"));
		Assert.True(Shown("closeMsgBT") && Shown("nomailText"));
		Assert.Equal(3, The<LAPPlayerInfo>().heartCount);
		FBStandIn.Request reply = Assert.Single(FBStandIn.Requests);
		Assert.Equal("1000102", reply.To);
		Assert.Equal("type:send,obj:heart", reply.Data);
		Assert.Empty(PendingRequests());
		Assert.Empty(The<LAPAppRequestsController>().appReqIdList);
		AssertNoExceptions();
	}

	// INVITE_NOTIF_DAYS after the last invite popup it shows ten friends without the game; one is invited
	// by selectFriendInviteBT, all by inviteAllBT (INVITE_CRYSTAL_BONUS); the list's inviteBT is the first
	// invite: bonus once, saved.
	[Fact]
	public void InvitePopupAndListInviteFriendsAndTheFirstInviteGivesCrystals()
	{
		PlayerPrefs.SetString(LAPSaveGameManager.LAST_TIME_INVITE_SHOW, DateTime.Now.AddDays(-LAPSetting.INVITE_NOTIF_DAYS).ToString());
		LoginWithFriendRows();
		CheckSeasonAgain();
		Assert.True(Shown("inviteGroupPF"));
		List<LAPInviteSelectSlot> slots = GameObject.Find("invitePanSet").GetComponentsInChildren<LAPInviteSelectSlot>().ToList();
		Assert.Equal(LAPSetting.INVITE_LIST_NUMBER, slots.Count);
		Assert.Equal("Ada", slots[0].username);
		GameObject first = slots[0].transform.Find("selectFriendInviteBT").gameObject;
		GamePlayer.TapObject(first);
		Assert.False(first.activeSelf);
		Assert.Equal("1000201", FBStandIn.Requests.Single().To);

		int crystals = The<LAPPlayerInfo>().myCrystal;
		// Sent while the network is down, the invite fails: no crystals, the popup stays.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.True(GamePlayer.Tap("inviteAllBT"));
		Assert.Equal(crystals, The<LAPPlayerInfo>().myCrystal);
		Assert.True(Shown("inviteGroupPF"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.True(GamePlayer.Tap("inviteAllBT"));
		GamePlayer.Wait(1f);
		Assert.False(Shown("inviteGroupPF"));
		Assert.Equal(11, FBStandIn.Requests.Count(r => r.Data == "type:invite,obj:invite"));
		Assert.Equal(crystals + LAPSetting.INVITE_CRYSTAL_BONUS, The<LAPPlayerInfo>().myCrystal);

		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		Assert.True(GamePlayer.Tap("inviteBT"));
		Assert.Equal(crystals + 2 * LAPSetting.INVITE_CRYSTAL_BONUS, The<LAPPlayerInfo>().myCrystal);
		Assert.True(The<LAPPlayerInfo>().everInvite);
		Assert.True(MyRow().Get<bool>("FirstTimeInvite"));
		GamePlayer.Tap("inviteBT");
		Assert.Equal(crystals + 2 * LAPSetting.INVITE_CRYSTAL_BONUS, The<LAPPlayerInfo>().myCrystal);
		AssertNoExceptions();
	}

	// The invite popup with fewer friends without the game than the popup's ten: it lists the three there are.
	[Fact]
	public void InvitePopupListsFewerThanTenFriends()
	{
		PlayerPrefs.SetString(LAPSaveGameManager.LAST_TIME_INVITE_SHOW, DateTime.Now.AddDays(-LAPSetting.INVITE_NOTIF_DAYS).ToString());
		LoginWithFriendRows();
		The<LAPPlayerInfo>().friendNotInstalledIdList.RemoveRange(3, 7);
		CheckSeasonAgain();
		Assert.True(Shown("inviteGroupPF"));
		Assert.Equal(3, GameObject.Find("invitePanSet").GetComponentsInChildren<LAPInviteSelectSlot>().Length);
		Assert.True(GamePlayer.Tap("inviteAllBT"));
		GamePlayer.Wait(1f);
		Assert.False(Shown("inviteGroupPF"));
		AssertNoExceptions();
	}

	// RATE_NOTIF_DAYS after the last rate-us popup (invite popup not due) it shows; yes opens the page,
	// yes and no are remembered, later is not.
	[Theory]
	[InlineData("rate_yesBT", true, 1)]
	[InlineData("rate_noBT", true, 0)]
	[InlineData("rate_laterBT", false, 0)]
	public void RateUsPopupAnswers(string button, bool everRate, int urlsOpened)
	{
		PlayerPrefs.SetString(LAPSaveGameManager.LAST_TIME_INVITE_SHOW, DateTime.Now.ToString());
		PlayerPrefs.SetString(LAPSaveGameManager.LAST_TIME_RATE_SHOW, DateTime.Now.AddDays(-LAPSetting.RATE_NOTIF_DAYS).ToString());
		LoginWithFriendRows();
		CheckSeasonAgain();
		Assert.True(Shown("RateUsPopupPF"));
		Assert.True(GamePlayer.Tap(button));
		GamePlayer.Wait(1f);
		Assert.False(Shown("RateUsPopupPF"));
		Assert.Equal(everRate, The<LAPPlayerInfo>().everRate);
		Assert.Equal(urlsOpened, Application.openedURLs.Count);
		Assert.True((DateTime.Now - The<LAPPlayerInfo>().lastTimeRateUs).TotalMinutes < 1);
		AssertNoExceptions();
	}

	// The rank must not change when the ranking is loaded again. It does: addFriendIdToScoreDic adds each
	// friend's score to the list once more on every load (rank 3, then 5 on the next load); see the report.
	[Fact]
	public void PlayersRankStaysWhenTheRankingLoadsAgain()
	{
		LoginWithFriendRows();
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1f);
		GamePlayer.Tap("backBT");
		GamePlayer.Wait(1f);
		Assert.Equal(3, The<LAPPlayerInfo>().rank);
		GamePlayer.Tap("globalRankingBT");
		GamePlayer.Wait(1f);
		GamePlayer.Tap("friendRankingBT");
		GamePlayer.Wait(1f);
		Assert.Equal(3, The<LAPPlayerInfo>().rank);
	}

	// The save of the friends' top three (global tab): saved again after a friend's score fell, it follows the
	// new scores.
	[Fact]
	public void FriendsTopThreeSavedAgainFollowsTheNewScores()
	{
		LoginWithFriendRows();
		Assert.Equal("1000101,1000103,1000001;Mira Lindqvist,Sana Kobayashi,Alex Tester", MyRow().Get<string>("WeeklyTopRank"));
		ParseObject mira = ParseStore.Rows("UserData").First(r => r.Get<string>("FBId") == "1000101");
		mira["Score"] = 100;
		mira.SaveAsync();
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1f);
		GamePlayer.Tap("backBT");
		GamePlayer.Wait(1f);
		Assert.Equal("1000103,1000001,1000102;Sana Kobayashi,Alex Tester,Theo Okafor", MyRow().Get<string>("WeeklyTopRank"));
		AssertNoExceptions();
	}

	// Season slugs: "s<week 1-4>m<month>y<year>"; the next week rolls over to the next month and year; a bad
	// slug counts as the current season.
	[Fact]
	public void SeasonSlugsStepByWeekMonthAndYear()
	{
		GamePlayer.Boot();
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		Assert.Matches("^s[1-4]m" + DateTime.Now.Month + "y" + DateTime.Now.Year + "$", info.getSeasonSlug());
		Assert.Equal("s2m5y2026", info.getNextWeek("s1m5y2026"));
		Assert.Equal("s1m6y2026", info.getNextWeek("s4m5y2026"));
		Assert.Equal("s1m1y2027", info.getNextWeek("s4m12y2026"));
		Assert.Equal(info.getNextWeek(info.getSeasonSlug()), info.getNextWeek("none"));
		AssertNoExceptions();
	}

	// Season check at login: a row of this season keeps its score; a row from a season more than a week ago
	// (getSumSlug) shows last week's top three, with no trophy even at rank 1, and zeroes the score.
	[Theory]
	[InlineData(true, 800, false)]
	[InlineData(false, 0, true)]
	public void SeasonCheckKeepsThisSeasonsScoreAndResetsAMissedSeason(bool thisSeason, int highScore, bool shown)
	{
		GamePlayer.Boot();
		SaveRow("1000001", 800, thisSeason ? Season() : "s1m1y2020", ("Rank", 1), ("WeeklyTopRank", "1000101,1000102,1000103;Mira,Theo,Sana"));
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("FacebookBT");
		GamePlayer.Wait(1f);
		Assert.Equal(highScore, The<LAPPlayerInfo>().highScore);
		Assert.Equal(highScore, MyRow().Get<int>("Score"));
		Assert.Equal(Season(), MyRow().Get<string>("SeasonSlug"));
		Assert.Equal(shown, Shown("tournamentEndGroup"));
		Assert.Equal(0, The<LAPPlayerInfo>().gTrophy);
		AssertNoExceptions();
	}

	// Logs in with Parse rows of this season for the player, three friends and Pia (not a friend), and the
	// player's Graph score (it makes the player one of the friends ranked).
	private static void LoginWithFriendRows(int myScore = 3000)
	{
		GamePlayer.Boot();
		string season = Season();
		SaveRow("1000001", myScore, season);
		SaveRow("1000101", 4200, season);
		SaveRow("1000102", 2000, season);
		SaveRow("1000103", 3500, season);
		SaveRow("1000301", 5000, season);
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("FacebookBT");
		FB.API("/me/scores", HttpMethod.POST, null, new Dictionary<string, string> { { "score", myScore.ToString() } });
		GamePlayer.Wait(1f);
	}

	// The season check that opens the invite / rate-us popups runs when the player's Parse row arrives, before
	// the friends without the game are loaded, so it returns early (see the report); it runs again here.
	private static void CheckSeasonAgain()
	{
		Assert.True(The<LAPFacebook>().isGetFriendNotInstalledFinished);
		The<LAPPlayerInfo>().checkSeason();
		GamePlayer.Wait(0.5f);
	}

	private static GameObject SendHeartButton(string friendId)
	{
		return Slots().First(s => s.userId == friendId).transform.Find("sendHeartBT").gameObject;
	}

	private static ParseObject MyRow()
	{
		return ParseStore.Rows("UserData").First(r => r.Get<string>("FBId") == "1000001");
	}

	// The player's requests still on the Graph stand-in.
	private static List<object> PendingRequests()
	{
		List<object> data = null;
		FB.API("/me/apprequests", HttpMethod.GET, r => data = (List<object>)((Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(r.Text))["data"]);
		return data;
	}

	private static string Season()
	{
		return The<LAPPlayerInfo>().getSeasonSlug();
	}

	private static void SaveRow(string fbId, int score, string season, params (string Key, object Value)[] more)
	{
		ParseObject row = new ParseObject("UserData");
		row["FBId"] = fbId;
		row["Score"] = score;
		row["SeasonSlug"] = season;
		foreach (var field in more)
			row[field.Key] = field.Value;
		row.SaveAsync();
	}

	private static List<LAPFacebookData> Slots()
	{
		return GameObject.Find("AvatarSlotSet").GetComponentsInChildren<LAPFacebookData>().OrderByDescending(s => s.transform.position.y).ToList();
	}

	private static string Text(Component slot, string child)
	{
		return slot.transform.Find(child).GetComponent<exSpriteFont>().text;
	}
}
