using System;
using System.Linq;
using Facebook;
using Parse;
using StandInPlayer;
using Store;
using UnityEngine;
using Xunit;

public class RankingExtrasTests : GameTest
{
	// Rank 1 at the end of last week's season: gold trophy popup, trophies and a zero score saved, score posted as 0.
	[Fact]
	public void SeasonEndGivesTheWinnerAGoldTrophyAndResetsTheScore()
	{
		SaveUserData("1000001", SlugWeeksAgo(1), 5000, "Trophy", "1,0,2", "Rank", 1,
			"WeeklyTopRank", "1000001,1000101,1000102;Alex Tester,Mira Lindqvist,Theo Okafor");
		LogInToRanking();

		Assert.Equal("bigTrophyGold", Find("tournamentEndGroup/GetTrophySet/anim_trophy").GetComponent<exSpriteAnimation>().GetCurrentClipName());
		ParseObject row = UserRow("1000001");
		Assert.Equal("2,0,2", row.Get<string>("Trophy"));
		Assert.Equal(0, row.Get<int>("Score"));
		Assert.Equal(The<LAPPlayerInfo>().getSeasonSlug(), row.Get<string>("SeasonSlug"));
		Assert.Equal(0, The<LAPPlayerInfo>().highScore);
		Assert.Equal(0, FBStandIn.Scores["1000001"]);

		GamePlayer.Tap("okBT");
		Assert.True(Shown("BGRankWinner"));
		GamePlayer.Tap("okBT");
		Assert.False(Shown("tournamentEndGroup"));
		AssertNoExceptions();
	}

	// rewardBT on a friend's row loads the friend's Parse row and shows the trophy counts (the player's own stay);
	// closeAvatarRewardBT hides it.
	[Fact]
	public void RewardButtonShowsAFriendsTrophies()
	{
		SaveUserData("1000001", SlugWeeksAgo(0), 3000, "Trophy", "1,0,2");
		SaveUserData("1000101", SlugWeeksAgo(0), 4200, "Trophy", "3,1,0");
		LogInToRanking();

		LAPFacebookData mira = Engine.Objects.Select(o => o.GetComponent<LAPFacebookData>()).First(d => d != null && d.userId == "1000101");
		GamePlayer.TapObject(mira.transform.Find("rewardBT").gameObject);
		GamePlayer.Wait(0.2f);

		Assert.True(Shown("avatarRewardGroup"));
		Assert.Equal("3", Text("avatarRewardGroup/goldRewardFnt"));
		Assert.Equal("1", Text("avatarRewardGroup/silverRewardFnt"));
		Assert.Equal("0", Text("avatarRewardGroup/bronzeRewardFnt"));
		Assert.Equal("Mira", Text("avatarRewardGroup/avatarName"));
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		Assert.Equal("1,0,2", info.gTrophy + "," + info.sTrophy + "," + info.bTrophy);
		GamePlayer.Tap("closeAvatarRewardBT");
		Assert.False(Shown("avatarRewardGroup"));
		AssertNoExceptions();
	}

	// The option popup mutes and unmutes effects and music, kept across a relaunch; closeOptionBT hides it.
	[Fact]
	public void OptionsMuteSoundAndKeepItAcrossARelaunch()
	{
		GuestToRanking();
		GamePlayer.Tap("optionBT");
		Assert.True(Shown("OptionGroup"));
		GamePlayer.Tap("sfxBT");
		GamePlayer.Tap("BGMBT");
		GamePlayer.Tap("BGMBT");
		GamePlayer.Tap("closeOptionBT");
		GamePlayer.Wait(0.6f);
		Assert.False(Shown("OptionGroup"));

		Relaunch();
		Assert.True(The<LAPSoundController>().isMuteSFX);
		Assert.False(The<LAPSoundController>().isMuteBGM);
		AssertNoExceptions();
	}

	// Credits open from the options, scroll by the down / up buttons and by a pan, and close.
	[Fact]
	public void CreditsScrollByButtonsAndPanAndClose()
	{
		GuestToRanking();
		GamePlayer.Tap("optionBT");
		GamePlayer.Wait(1);
		GamePlayer.Tap("showCreditBT");
		Assert.True(Shown("CreditGroupPF"));
		GamePlayer.Tap("downCreditBT");
		GamePlayer.Wait(1.2f);
		GamePlayer.Tap("downCreditBT");
		GamePlayer.Wait(1.2f);
		Assert.Equal(2, The<LAPCreditScreen>().page);
		GamePlayer.Tap("upCreditBT");
		GamePlayer.Wait(1.2f);
		Assert.Equal(1, The<LAPCreditScreen>().page);
		float y = Find("CreditGroupPF/creditTextG").transform.position.y;
		GamePlayer.Pan(0, 10);
		GamePlayer.Wait(1);
		Assert.True(Find("CreditGroupPF/creditTextG").transform.position.y > y + 50);
		Assert.True(The<LAPCreditScreen>().page > 1);

		GamePlayer.Tap("closeCreditBT");
		Assert.False(Shown("CreditGroupPF"));
		Assert.True(Shown("OptionGroup"));
		AssertNoExceptions();
	}

	// The top bar shows the hearts, their countdown, the level, the crystals, the EXP bar and the mail count.
	[Fact]
	public void TopBarFollowsThePlayersState()
	{
		LogInToRanking();
		Assert.Equal("2", Text("mainUp/SlotMailSet/mailFnt"));
		Assert.Equal("max", Text("mainUp/timeCountHeart"));

		LAPPlayerInfo info = The<LAPPlayerInfo>();
		info.heartCount = 3;
		info.myCrystal = 4200;
		info.myExp = 3595;
		info.level = 1;
		GamePlayer.Wait(1.1f);

		Assert.Equal(new[] { true, true, true, false, false },
			Enumerable.Range(1, 5).Select(i => Find("mainUp/heartSetGroup/heart" + i).renderer.enabled).ToArray());
		Assert.Equal("09:58", Text("mainUp/timeCountHeart"));
		Assert.Equal("4200", Text("mainUp/crystalFnt"));
		Assert.Equal("2", Text("mainUp/lvFnt"));
		Assert.Equal(55f, Find("lvTotalBar").GetComponent<exSprite>().width, 1);
		AssertNoExceptions();
	}

	// One heart per ADD_HEART_TIME_MINUTE while playing, then the time away counts across a pause and a relaunch.
	[Fact]
	public void HeartsRefillOverTimeAcrossAPauseAndARelaunch()
	{
		GuestToRanking();
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		info.heartCount = 2;
		SetCountdownSeconds(info, 2);
		GamePlayer.Wait(2.5f);
		Assert.Equal(3, info.heartCount);
		Assert.InRange(SecondsLeft(info), 598, 600);

		GamePlayer.Pause();
		SetField(The<LAPMainControl>(), "_pauseTime", DateTime.Now.AddMinutes(-LAPSetting.ADD_HEART_TIME_MINUTE));
		GamePlayer.Resume();
		Assert.Equal(4, info.heartCount);
		int secondsLeft = SecondsLeft(info);

		Relaunch();
		Assert.Equal(4, The<LAPPlayerInfo>().heartCount);
		Assert.InRange(SecondsLeft(The<LAPPlayerInfo>()), secondsLeft - 2, secondsLeft);

		Engine.Quit();
		PlayerPrefs.SetString(LAPSaveGameManager.LASTTIMEPLAYED, DateTime.Now.AddMinutes(-LAPSetting.ADD_HEART_TIME_MINUTE).Ticks.ToString());
		Boot();
		Assert.Equal(5, The<LAPPlayerInfo>().heartCount);
		AssertNoExceptions();
	}

	// Too few crystals opens the shop (showShopCrystalG); an unpaid answer frees the shop,
	// a paid one adds the pack's crystals, counts the purchase in Parse and shows the success popup; closeShopBT closes it.
	[Fact]
	public void CrystalShopBuysCrystalsOnlyWhenPaid()
	{
		GuestToSkillScreenWithBombSkill();
		GamePlayer.Tap("bombSkillBt");
		Assert.True(Shown("PurchaseCrystalGroup"));

		GamePlayer.Tap("buy01");
		Assert.True(Shown("loadingUi"));
		GamePlayer.Wait(0.1f);
		Assert.False(Shown("loadingUi"));
		Assert.Equal(0, The<LAPPlayerInfo>().myCrystal);

		Billing.SetPaid("buy02");
		GamePlayer.Tap("buy02");
		GamePlayer.Wait(0.1f);
		Assert.Equal(12000, The<LAPPlayerInfo>().myCrystal);
		Assert.Equal(2, UserRow("").Get<int>("PurchaseCount"));
		Assert.True(Shown("PurchaseSuccessPF"));
		GamePlayer.Tap("purchaseSuccessBT");
		GamePlayer.Wait(0.6f);

		GamePlayer.Tap("closeShopBT");
		GamePlayer.Wait(0.6f);
		Assert.False(Shown("PurchaseCrystalGroup"));
		AssertNoExceptions();
	}

	// buyHeartIAPBT asks the store; unpaid leaves the hearts and frees the button, paid fills them.
	// Gap: nothing opens the heart popup (LAPUpMain.showRequestHeartG is empty), so the test shows it itself.
	[Fact]
	public void HeartPurchaseFillsTheHeartsOnlyWhenPaid()
	{
		GuestToRanking();
		The<LAPPlayerInfo>().heartCount = 1;
		Find("RequestHeartGroupPF").SetActive(true);

		GamePlayer.Tap("buyHeartIAPBT");
		Assert.True(The<LAStoreKit>().isBuying);
		GamePlayer.Wait(0.1f);
		Assert.False(The<LAStoreKit>().isBuying);
		Assert.False(Shown("loadIcon"));
		Assert.Equal(1, The<LAPPlayerInfo>().heartCount);

		Billing.SetPaid("buyHeartIAPBT");
		GamePlayer.Tap("buyHeartIAPBT");
		GamePlayer.Wait(0.1f);
		Assert.Equal(5, The<LAPPlayerInfo>().heartCount);
		AssertNoExceptions();
	}

	// The Parse "Ads" row's picture shows on the loading screen before a round, and a tap opens its link; a
	// picture that fails to download is not shown.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HouseAdShowsOnTheLoadingScreenAndOpensItsLink(bool pictureFound)
	{
		if (!pictureFound)
			System.IO.File.WriteAllText(ParseStore.FilePath, "{\"Ads\":[{\"AdPic\":\"" + new Uri(System.IO.Path.Combine(Folder, "missing.png")).AbsoluteUri + "\",\"AdLink\":\"https://example.com/more-games\"}]}");
		GuestToRanking();
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1);

		Assert.Equal(pictureFound, Shown("adsShow"));
		if (pictureFound)
		{
			Assert.NotNull(Find("loadingGroup/adsShow").renderer.material.mainTexture);
			GamePlayer.Tap("adsShow");
			Assert.Equal(new[] { "https://example.com/more-games" }, Application.openedURLs);
		}
		AssertNoExceptions();
	}

	// The ad pictures: a second load that starts before the first download ends (a download takes more than a frame
	// on a device) keeps each picture under its own URL.
	[Fact]
	public void AdPicturesLoadedTogetherAreEachKeptUnderTheirOwnUrl()
	{
		string[] urls = { PictureFile("a.png", 3), PictureFile("b.png", 7) };
		System.IO.File.WriteAllText(ParseStore.FilePath, "{\"Ads\":[{\"AdPic\":\"" + urls[0] + "\"},{\"AdPic\":\"" + urls[1] + "\"}]}");
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		The<Ads>().loadTextureList();
		The<Ads>().loadTextureList();
		GamePlayer.Wait(0.5f);

		var pictures = (System.Collections.Generic.Dictionary<string, Texture>)Field(The<Ads>(), "_urlStrToTextureDic");
		Assert.Equal(3, pictures[urls[0]].width);
		Assert.Equal(7, pictures[urls[1]].width);
		AssertNoExceptions();
	}

	// Online, the banner is created and shown and each screen is logged to analytics; offline, no banner.
	[Fact]
	public void BannerShowsOnlineAndScreensAreTracked()
	{
		GuestToRanking();
		Assert.Contains(Log, l => l.Contains("AdMob stand-in: CreateBannerView"));
		Assert.Contains(Log, l => l.Contains("AdMob stand-in: ShowBannerView"));
		Assert.Contains("GoogleAnalytics stand-in: screen introScreen", Log);
		Assert.Contains("GoogleAnalytics stand-in: screen rankingScreen", Log);

		Engine.Quit();
		Engine.Reset();
		Log.Clear();
		Application.internetReachability = NetworkReachability.NotReachable;
		GamePlayer.Boot();
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1);
		Assert.DoesNotContain(Log, l => l.Contains("AdMob stand-in"));
		Assert.Contains("GoogleAnalytics stand-in: screen rankingScreen", Log);
		AssertNoExceptions();
	}

	// Rules: hearts after time away, by pause / resume and by a relaunch: one heart per ADD_HEART_TIME_MINUTE
	// (10 min) taken from the running countdown, the rest carried as the new countdown, at most 5 hearts,
	// full after more than 30 minutes.
	[Theory]
	[InlineData(2, 300, 180, 2, 120)]
	[InlineData(2, 300, 420, 3, 480)]
	[InlineData(1, 30, 1500, 4, 330)]
	[InlineData(4, 300, 1200, 5, -1)]
	[InlineData(0, 600, 1860, 5, -1)]
	public void HeartsAfterTimeAway(int hearts, int secondsLeft, int secondsAway, int expectHearts, int expectSecondsLeft)
	{
		GuestToRanking();
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		info.heartCount = hearts;
		GamePlayer.Pause();
		SetCountdownSeconds(info, secondsLeft);
		SetField(The<LAPMainControl>(), "_pauseTime", DateTime.Now.AddSeconds(-secondsAway));
		GamePlayer.Resume();
		Assert.Equal(expectHearts, info.heartCount);
		if (expectSecondsLeft >= 0)
			Assert.InRange(SecondsLeft(info), expectSecondsLeft - 1, expectSecondsLeft);

		info.heartCount = hearts;
		Engine.Quit();
		PlayerPrefs.SetInt(LAPSaveGameManager.HEART_TIME_MINUTE, secondsLeft / 60 + 1);
		PlayerPrefs.SetInt(LAPSaveGameManager.HEART_TIME_SECOND, secondsLeft % 60);
		PlayerPrefs.SetString(LAPSaveGameManager.LASTTIMEPLAYED, DateTime.Now.AddSeconds(-secondsAway).Ticks.ToString());
		Boot();
		info = The<LAPPlayerInfo>();
		Assert.Equal(expectHearts, info.heartCount);
		if (expectSecondsLeft >= 0)
			Assert.InRange(SecondsLeft(info), expectSecondsLeft - 1, expectSecondsLeft);
		AssertNoExceptions();
	}

	// Rules: at the season end (the current week is the one after the saved season) rank 1 / 2 / 3 earns one
	// gold / silver / bronze trophy and the score is reset; a missed week resets the score without a trophy;
	// within the same season nothing changes.
	[Theory]
	[InlineData(1, 1, "2,0,0", 0)]
	[InlineData(1, 2, "1,1,0", 0)]
	[InlineData(1, 3, "1,0,1", 0)]
	[InlineData(1, 4, "1,0,0", 0)]
	[InlineData(2, 1, "1,0,0", 0)]
	[InlineData(0, 1, "1,0,0", 700)]
	public void TrophyAndScoreAtSeasonEnd(int weeksAgo, int rank, string trophies, int expectHighScore)
	{
		GuestToRanking();
		LAPPlayerInfo info = The<LAPPlayerInfo>();
		info.setTrophy("1,0,0");
		info.rank = rank;
		info.highScore = 700;
		SetField(info, "_lastSeasonSlugStr", SlugWeeksAgo(weeksAgo));
		// Inside a frame, so the Parse saves continue on the engine's scheduler.
		Engine.Step(GamePlayer.FrameTime, info.checkSeason);
		GamePlayer.Wait(0.1f);

		Assert.Equal(trophies, info.gTrophy + "," + info.sTrophy + "," + info.bTrophy);
		Assert.Equal(expectHighScore, info.highScore);
		AssertNoExceptions();
	}

	// Rules: an unpaid answer for any crystal pack gives nothing, saves no purchase and leaves every shop
	// button usable, so the next tap reaches the store again.
	[Fact]
	public void UnpaidAnswerGivesNothingAndFreesEveryPack()
	{
		GuestToSkillScreenWithBombSkill();
		GamePlayer.Tap("bombSkillBt");
		foreach (string pack in new[] { "buy01", "buy02", "buy03", "buy01" })
		{
			GamePlayer.Tap(pack);
			GamePlayer.Wait(0.1f);
		}

		Assert.Equal(4, Log.Count(l => l.StartsWith("[Store] purchase answer: ") && l.EndsWith(" unpaid")));
		Assert.Equal(0, The<LAPPlayerInfo>().myCrystal);
		Assert.DoesNotContain(ParseStore.Rows("UserData"), r => r.ContainsKey("PurchaseCount"));
		Assert.False(Shown("loadingUi"));
		Assert.False(Shown("PurchaseSuccessPF"));
		Assert.All(Find("PurchaseCrystalGroup").GetComponentsInChildren<Button>(), b => Assert.True((bool)Field(b, "_enabled")));
		AssertNoExceptions();
	}

	private void GuestToRanking()
	{
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(7);
	}

	private void LogInToRanking()
	{
		GamePlayer.Boot();
		GamePlayer.Wait(0.5f);
		GamePlayer.Tap("FacebookBT");
		GamePlayer.Wait(7);
	}

	private void GuestToSkillScreenWithBombSkill()
	{
		PlayerPrefs.SetInt(LAPPlayerInfo.BOMBSKILL, 1);
		GuestToRanking();
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(0.5f);
	}

	// A PNG header (all the engine reads) of that width, as a file URL.
	private string PictureFile(string name, int width)
	{
		byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)width, 0, 0, 0, 1 };
		string path = System.IO.Path.Combine(Folder, name);
		System.IO.File.WriteAllBytes(path, png);
		return new Uri(path).AbsoluteUri;
	}

	private static void Boot()
	{
		PlayerPrefs.Save();
		Engine.Reset();
		GamePlayer.Boot();
	}

	private static void SaveUserData(string fbId, string seasonSlug, int score, params object[] more)
	{
		ParseObject row = new ParseObject("UserData");
		row["FBId"] = fbId;
		row["SeasonSlug"] = seasonSlug;
		row["Score"] = score;
		for (int i = 0; i < more.Length; i += 2)
			row[(string)more[i]] = more[i + 1];
		row.SaveAsync();
	}

	private static ParseObject UserRow(string fbId)
	{
		return ParseStore.Rows("UserData").Single(r => r.ContainsKey("FBId") && r.Get<string>("FBId") == fbId);
	}

	// The season slug (sNmMyY) of the week that many weeks before this one.
	private static string SlugWeeksAgo(int weeks)
	{
		DateTime now = DateTime.Now;
		int week = Math.Min((now.Day - 1) / LAPSetting.SEASON_DAY_CNT + 1, LAPSetting.MAX_SEASON);
		int month = now.Month;
		int year = now.Year;
		for (int i = 0; i < weeks; i++)
		{
			week--;
			if (week == 0)
			{
				week = LAPSetting.MAX_SEASON;
				month--;
				if (month == 0)
				{
					month = 12;
					year--;
				}
			}
		}
		return "s" + week + "m" + month + "y" + year;
	}

	// The countdown counts seconds from 60 down to 1 within each minute: minute m, second s leave (m-1)*60+s seconds.
	private static void SetCountdownSeconds(LAPPlayerInfo info, int seconds)
	{
		SetField(info, "_countTimeMinuteToAddHeart", seconds / 60 + 1);
		SetField(info, "_countTimeSecondToAddHeart", seconds % 60);
	}

	private static int SecondsLeft(LAPPlayerInfo info)
	{
		return (info.countTimeMinuteToAddHeart - 1) * 60 + info.countTimeSecondToAddHeart;
	}

	private static string Text(string path)
	{
		return Find(path).GetComponent<exSpriteFont>().text;
	}
}
