using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Parse;
using StandInPlayer;
using UnityEngine;
using Xunit;

public class GamePlayTests : GameTest
{
	private static readonly string RED = DiamondControl.RED;

	// The 8x7 board is built frozen, ready-go starts it, then the 60 s clock and its bar run down.
	[Fact]
	public void RoundStartsWithAFullBoardAfterReadyGoAndASixtySecondClock()
	{
		ToGame(false);
		Assert.Equal("readyGo", Find("readyGoG").animation.playingClip);
		Assert.False(Board.enable);
		Assert.False(Find("pauseBT").collider.enabled);
		Assert.Equal(8, Board.maxRow);
		Assert.Equal(7, Board.maxCol);
		for (int row = 0; row < 8; row++)
			for (int col = 0; col < 7; col++)
			{
				Assert.Contains(Gem(row, col).color, DiamondControl.colorStrAr.Take(5));
				Assert.Equal(new Vector3(-300 + col * 100, 250 - row * 100, 0), Gem(row, col).transform.position);
			}

		WaitFor(() => Board.enable, 1.1f);
		Assert.True(Find("pauseBT").collider.enabled);
		UiProgressBar clock = Find("TimeInBarPF").GetComponent<UiProgressBar>();
		Assert.Equal(60f, clock.maxProgress);
		GamePlayer.Wait(10);
		Assert.InRange(clock.progress, 49.95f, 50.05f);
		// The bar, started at zero progress, follows the clock: 525 * 50 / 60.
		Assert.InRange(Find("TimeInBarPF").GetComponent<exSprite>().width, 437f, 438f);
		AssertNoExceptions();
	}

	// Three linked gems clear and score, the gems above fall and new ones fill the top; two are a miss; five
	// leave a line UFO on the tapped gem, and tapping it clears its row.
	[Fact]
	public void TappedGroupsClearAndScoreAPairIsAMissAndFiveMakeALineUfo()
	{
		StartRound();
		Paint(7, 0, 7, 1, 7, 2, 7, 4, 7, 5);
		TapGem(7, 5);
		Assert.Equal(0, Info.score);
		Assert.Equal(RED, Gem(7, 5).color);

		TapGem(7, 1);
		Assert.Equal(15, Info.score);
		GamePlayer.Wait(1.2f);
		for (int col = 0; col < 3; col++)
			Assert.Equal(Plain(6, col), Gem(7, col).color);
		AssertBoardSettled();

		Paint(7, 0, 7, 1, 7, 2, 7, 3, 7, 4);
		TapGem(7, 2);
		Assert.Equal(15 + 4 * 5, Info.score);
		GamePlayer.Wait(1.2f);
		Assert.Equal(DiamondControl.BOMBLINE, Gem(7, 2).color);

		string[] above = Enumerable.Range(0, 7).Select(col => Gem(6, col).color).ToArray();
		TapGem(7, 2);
		Assert.Equal(35 + 7 * 5, Info.score);
		GamePlayer.Wait(1.2f);
		Assert.Equal(above, Enumerable.Range(0, 7).Select(col => Gem(7, col).color).ToArray());
		AssertNoExceptions();
	}

	// The equipped skills (levels from the save) act in the round: combo 2 -> meter of 8 and a 1.4 s chain,
	// UFO upgrade 1 -> a line UFO clears its row and column, time 2 -> +0.3 s, bomb 1 -> the 3x3 around the bomb gem,
	// sort colour 1 -> a line of 3 takes the colour of the cleared gem.
	[Fact]
	public void EquippedSkillsWorkInTheRoundByTheirLevels()
	{
		string[] skills = { LAPPlayerInfo.BOMBSKILL, LAPPlayerInfo.COMBOSKILL, LAPPlayerInfo.SORTCOLORSKILL,
			LAPPlayerInfo.TIMESKILL, LAPPlayerInfo.UPGRADEUFOSKILL };
		int[] levels = { 1, 2, 1, 2, 1 };
		for (int i = 0; i < 5; i++)
			PlayerPrefs.SetInt(skills[i], levels[i]);
		ToSkillScreen(false);
		Info.myCrystal = 5000;
		foreach (string skill in skills)
			Assert.True(GamePlayer.Tap(skill + "Bt"));
		Assert.Equal(skills.OrderBy(s => s), Info.skillUseList.OrderBy(s => s));
		Play();

		Assert.Equal(8, Board.maxCombo);
		Assert.Equal(1.4f, Info.comboCancelTime, 3);
		Assert.Equal(1, Info.upgradeUFO);

		Paint(7, 0, 7, 1, 7, 2);
		Gem(7, 0).setColor(RED, LAPPlayerInfo.TIMESKILL);
		TapGem(7, 1);
		Assert.Equal(0.3f, Board.bonusForAddResultTime, 3);
		GamePlayer.Wait(1.6f);

		Paint(7, 0, 7, 1, 7, 2);
		Gem(7, 2).setColor(RED, LAPPlayerInfo.BOMBSKILL);
		TapGem(7, 0);
		GamePlayer.Wait(1.6f);
		Assert.Equal(Plain(6, 0), Gem(7, 0).color);
		for (int col = 1; col < 4; col++)
			Assert.Equal(Plain(5, col), Gem(7, col).color);

		Paint();
		Gem(5, 3).setColor(DiamondControl.BOMBLINE);
		int score = Info.score;
		TapGem(5, 3);
		Assert.Equal(score + (7 + 8 - 1) * 5 * Info.bonusCombo, Info.score);
		GamePlayer.Wait(1.6f);

		Paint(7, 0, 7, 1, 7, 2);
		Gem(7, 2).setColor(RED, LAPPlayerInfo.SORTCOLORSKILL);
		TapGem(7, 0);
		GamePlayer.Wait(1.6f);
		int[][] lines = { new[] { 7, 0, 6, 0, 5, 0 }, new[] { 3, 0, 4, 0, 5, 0 }, new[] { 1, 0, 1, 1, 1, 2 },
			new[] { 2, 0, 2, 1, 2, 2 }, new[] { 3, 0, 3, 1, 3, 2 } };
		Assert.Contains(lines, line => Enumerable.Range(0, 3).All(i => Gem(line[2 * i], line[2 * i + 1]).color == RED));
		AssertNoExceptions();
	}

	// Nine quick clears fill the combo meter -> combo time (panel up, double score, the ring around a clear
	// goes too) -> it ends after its 9 s.
	[Fact]
	public void NineQuickClearsStartComboTimeWhichWidensClearsUntilItEnds()
	{
		StartRound();
		for (int i = 0; i < 9; i++)
		{
			Assert.False(Board.isComboTime);
			Clear(3);
			GamePlayer.Wait(0.4f);
		}
		Assert.True(Board.isComboTime);
		Assert.True(Shown("ComboBGGroup"));

		Clear(3);
		GamePlayer.Wait(0.5f);
		for (int col = 0; col < 4; col++)
			Assert.Equal(Plain(5, col), Gem(7, col).color);
		Assert.Equal(Plain(7, 4), Gem(7, 4).color);

		GamePlayer.Wait(8.5f);
		Assert.False(Board.isComboTime);
		Assert.False(Shown("ComboBGGroup"));
		Assert.Equal(0f, Find("ComboBar").GetComponent<UIComboBar>().progress);
		AssertNoExceptions();
	}

	// With no move on the board, the 5 s check turns the cell beside a pair into its colour and the hint shows
	// the new group; after a clear the hint comes back after 2 idle seconds.
	[Fact]
	public void NearGroupIsCompletedEveryFiveSecondsAndTheHintShowsAfterTwoIdleSeconds()
	{
		StartRound();
		Paint(7, 0, 6, 0);
		WaitFor(() => Gem(6, 1).color == RED, 4.5f);
		Assert.False(Hinted(7, 0));
		WaitFor(() => Hinted(7, 0), 2.1f);
		Assert.True(Hinted(6, 0) && Hinted(6, 1));

		Paint(7, 0, 7, 1, 7, 2, 7, 4, 7, 5, 7, 6);
		TapGem(7, 1);
		GamePlayer.Wait(1.6f);
		Assert.False(Hinted(7, 4));
		WaitFor(() => Hinted(7, 4), 0.6f);
		Assert.True(Hinted(7, 5) && Hinted(7, 6));
		AssertNoExceptions();
	}

	// With no pair on the board, the 5 s check recolours two neighbours of one gem to its colour: a group of three,
	// not a ready-made UFO; a pick on a UFO steps on to a plain gem (here all UFOs off the top row and left column but
	// for row 1, columns 1 and 2).
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WithNoPairTheCheckRecoloursTwoNeighboursOfAGem(bool ufos)
	{
		StartRound();
		Paint();
		foreach (LAPDiamond gem in AllGems().Where(g => ufos && g.row > 0 && g.col > 0 && (g.row > 1 || g.col > 2)))
			gem.setColor(DiamondControl.BOMB);
		string[] before = AllGems().Select(g => g.color).ToArray();
		WaitFor(() => AllGems().Select(g => g.color).Where((c, i) => c != before[i]).Any(), 5.5f);
		GamePlayer.Wait(0.1f);
		Assert.Equal(2, AllGems().Select(g => g.color).Where((c, i) => c != before[i]).Count());
	}

	// Pause freezes the round (clock and gems), continue resumes it; restart asks first (no -> back to the
	// pause popup, yes -> SelectSkillScreen); main leaves for RankingScreen.
	[Fact]
	public void PauseFreezesTheRoundContinueResumesRestartAsksFirstAndMainGoesToRanking()
	{
		StartRound();
		UiProgressBar clock = Find("TimeInBarPF").GetComponent<UiProgressBar>();
		Assert.True(GamePlayer.Tap("pauseBT"));
		GamePlayer.Wait(1);
		Assert.True(Shown("pauseSetGroup"));
		Assert.Equal(0f, Time.timeScale);
		float left = clock.progress;
		Paint(7, 0, 7, 1, 7, 2);
		Assert.False(GamePlayer.TapAt(-200, -450));
		GamePlayer.Wait(3);
		Assert.Equal(left, clock.progress);

		Assert.True(GamePlayer.Tap("pauseSet/continueBT"));
		Assert.False(Shown("pauseSetGroup"));
		Assert.Equal(1f, Time.timeScale);
		TapGem(7, 1);
		Assert.Equal(15, Info.score);
		GamePlayer.Wait(1);
		// The 0.7 s the round runs on before it freezes count too.
		Assert.InRange(clock.progress, left - 1.8f, left - 1.7f);

		GamePlayer.Tap("pauseBT");
		GamePlayer.Wait(1);
		Assert.True(GamePlayer.Tap("restartBT"));
		Assert.True(Shown("areyouSureSetGroup"));
		Assert.True(GamePlayer.Tap("noBT"));
		Assert.False(Shown("areyouSureSetGroup"));
		Assert.True(Shown("pauseSetGroup"));
		GamePlayer.Tap("restartBT");
		Assert.True(GamePlayer.Tap("yesBT"));
		Assert.Equal(LAPScreenControl.SELECTSKILLSCREEN, Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);

		GamePlayer.Wait(1);
		Play();
		GamePlayer.Tap("pauseBT");
		GamePlayer.Wait(1);
		Assert.True(GamePlayer.Tap("mainBT"));
		Assert.Equal(LAPScreenControl.RANKINGSCREEN, Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
		AssertNoExceptions();
	}

	// At 60 s the round ends: EXP (score / 50 * 2), a level-up with its 500 crystal bonus, at least 10 crystals,
	// best score and play time; the result popup with the level-up popup over it (closeLvUpBT closes it); the high
	// score saved; logged in, the score posted to Facebook and the user's Parse row saved.
	[Fact]
	public void TimeUpGivesExpLevelUpCrystalsAndBestScoreShowsResultsAndSavesTheScore()
	{
		StartRound(true);
		float start = Time.time;
		Info.myExp = 1437;
		int crystals = Info.myCrystal;
		for (int i = 0; i < 3; i++)
		{
			Clear(3);
			GamePlayer.Wait(0.3f);
		}
		Assert.Equal(15 + 30 + 45, Info.score);

		GamePlayer.Wait(59.5f - (Time.time - start));
		Assert.True(Board.enable);
		GamePlayer.Wait(2.8f);
		Assert.True(Shown("resultSetGroup"));
		Assert.True(Shown("lvUpSetGroup"));
		Assert.False(Shown("highScoreSetGroup"));
		Assert.Equal("90", Find("resultSetGroup/resultSet/Score").GetComponent<exSpriteFont>().text);
		Assert.Equal(2, Info.lastExp);
		Assert.Equal(1439, PlayerPrefs.GetInt(LAPSaveGameManager.MYEXP));
		Assert.Equal(1, Info.level);
		Assert.Equal(500, Info.lastBonusLvUp);
		Assert.Equal(10, Info.lastCrystal);
		Assert.Equal(crystals + 510, Info.myCrystal);
		Assert.Equal(60, Info.timeCountPlay);
		Assert.Equal(90, PlayerPrefs.GetInt(LAPSaveGameManager.HIGHSCORE));
		Assert.Equal(90, FBStandIn.Scores["1000001"]);
		GamePlayer.Wait(0.5f);
		ParseObject row = ParseStore.Rows("UserData").Single(r => r.Get<string>("FBId") == "1000001");
		Assert.Equal(90L, row.Get<long>("Score"));

		Assert.True(GamePlayer.Tap("closeLvUpBT"));
		Assert.False(Shown("lvUpSetGroup"));
		Assert.True(Find("resultSetGroup/resultSet/backBT").collider.enabled);
	}

	// A guest's round after the ranking's global and friends tabs (which clear the friend lists) ends as usual, its
	// high score saved.
	[Fact]
	public void RoundAfterTheRankingTabsEndsAndSavesTheHighScore()
	{
		ToSkillScreen(false, "globalRankingBT", "friendRankingBT");
		Play();
		Clear(3);
		EndRoundNow();
		Assert.True(Shown("resultSetGroup"));
		Assert.Equal(15, PlayerPrefs.GetInt(LAPSaveGameManager.HIGHSCORE));
		AssertNoExceptions();
	}

	// Logged in, after a new high score (its popup closed) sharedScoreBT posts the score to the feed.
	[Fact]
	public void SharingTheScorePostsItToTheFeed()
	{
		StartRound(true);
		Clear(3);
		EndRoundNow();
		Assert.True(Shown("highScoreSetGroup"));
		Assert.True(GamePlayer.Tap("closeHighScoreBT"));
		Assert.False(Shown("highScoreSetGroup"));
		Assert.True(GamePlayer.Tap("sharedScoreBT"));
		FBStandIn.FeedPost post = Assert.Single(FBStandIn.FeedPosts);
		Assert.Contains("15", post.LinkName + post.LinkCaption + post.LinkDescription);
	}

	// Back from the results -> the loading group with the ad picture; its continue button appears 5 s later
	// (8 s with no ads) and goes to RankingScreen.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void BackFromResultsShowsTheAdThenContinueGoesToRanking(bool withAds)
	{
		if (!withAds)
			System.IO.File.WriteAllText(Parse.ParseStore.FilePath, "{\"Ads\":[]}");
		StartRound(false);
		EndRoundNow();
		GamePlayer.Wait(10);
		Assert.True(Shown("resultSetGroup"));
		Assert.True(GamePlayer.Tap("resultSet/backBT"));
		Assert.False(Shown("resultSetGroup"));
		Assert.True(Shown("loadingGroup"));
		Assert.Equal(withAds, Shown("adsShow"));
		Assert.False(Shown("continueBT"));
		GamePlayer.Wait(withAds ? 5.1f : 8.1f);
		Assert.True(GamePlayer.Tap("loadingGroup/continueBT"));
		Assert.Equal(LAPScreenControl.RANKINGSCREEN, Application.loadedLevelName);
		GamePlayer.Wait(1);
		AssertNoExceptions();
	}

	// Board rules: only edge neighbours of one colour link (a bend links, a diagonal does not); four clear with no UFO,
	// six leave a bomb UFO and eight a colour UFO on the tapped gem; a UFO fires alone: a bomb clears the 3x3 around
	// it, a colour UFO every gem of one colour; upgraded (UFO upgrade 2) a bomb blasts again where it fell. The bomb
	// skill's 3x3 (LAPSkillControl.bombGem) keeps to the board on the last row and column.
	[Fact]
	public void GroupShapeAndSizeDecideTheClearAndTheUfo()
	{
		StartRound();
		Paint(7, 0, 7, 1, 6, 1, 5, 1, 4, 2);
		AssertTapScores(7, 0, 4);
		GamePlayer.Wait(1.2f);
		Assert.Equal(RED, Gem(4, 2).color);
		Assert.Equal(Plain(4, 1), Gem(7, 1).color);
		Assert.DoesNotContain(AllGems(), gem => gem.isUFOColor);

		Paint(7, 0, 7, 1, 7, 2, 6, 2, 6, 3, 6, 4);
		AssertTapScores(7, 0, 5);
		GamePlayer.Wait(1.2f);
		Assert.Equal(DiamondControl.BOMB, Gem(7, 0).color);

		Paint(7, 0, 7, 1, 7, 2, 7, 3, 7, 4, 7, 5, 7, 6, 6, 6);
		AssertTapScores(7, 3, 7);
		GamePlayer.Wait(1.2f);
		Assert.Equal(DiamondControl.BOMBCOLOR, Gem(7, 3).color);

		Paint();
		Gem(5, 3).setColor(DiamondControl.BOMB);
		AssertTapScores(5, 3, 9);
		GamePlayer.Wait(1.2f);

		Paint();
		Gem(5, 3).setColor(DiamondControl.BOMBCOLOR);
		Dictionary<string, int> counts = AllGems().GroupBy(gem => gem.color).ToDictionary(g => g.Key, g => g.Count());
		int score = Info.score;
		TapGem(5, 3);
		Assert.Contains((Info.score - score) / 5 - 1, counts.Where(c => c.Key != DiamondControl.BOMBCOLOR).Select(c => c.Value).Append(0));

		GamePlayer.Wait(1.2f);
		SetField(Info, "_upgradeUFO", 2);
		Paint();
		Gem(0, 3).setColor(DiamondControl.BOMB);
		score = Info.score;
		TapGem(0, 3);
		GamePlayer.Wait(1.2f);
		Assert.Equal(score + (6 + 9) * 5, Info.score);
		Assert.DoesNotContain(AllGems(), gem => gem.isUFOColor);

		LAPSkillControl skills = The<LAPSkillControl>();
		Assert.Equal(5, skills.bombGem(Gem(7, 3).gameObject).Count);
		Assert.Equal(5, skills.bombGem(Gem(3, 6).gameObject).Count);
		Assert.Equal(3, skills.bombGem(Gem(7, 6).gameObject).Count);
		AssertNoExceptions();
	}

	// Score and combo rules: a clear scores 5 a gem times the chain (clears within the 1 s cancel time), the chain
	// starting over after it; the meter gains a point a clear, loses one on a miss and the rounded idle seconds past
	// 2, and at 9 starts combo time, where the clear and its ring pass (ring and group) score double.
	[Fact]
	public void ScoreIsFiveAGemTimesTheChainAndDoubledInComboTime()
	{
		StartRound();
		UIComboBar meter = Find("ComboBar").GetComponent<UIComboBar>();
		Assert.Equal(15, Clear(3));
		GamePlayer.Wait(0.3f);
		Assert.Equal(40, Clear(4));
		GamePlayer.Wait(0.3f);
		Assert.Equal(45, Clear(3));
		Assert.Equal(3f, meter.progress);
		GamePlayer.Wait(0.3f);
		Paint();
		TapGem(7, 0);
		Assert.Equal(2f, meter.progress);
		for (int i = 0; i < 3; i++)
		{
			GamePlayer.Wait(0.3f);
			Clear(3);
		}
		Assert.Equal(5f, meter.progress);

		GamePlayer.Wait(3);
		Assert.Equal(15, Clear(3));
		Assert.Equal(3f, meter.progress);
		for (int i = 0; i < 6; i++)
		{
			Assert.False(Board.isComboTime);
			GamePlayer.Wait(0.3f);
			Clear(3);
		}
		Assert.True(Board.isComboTime);

		GamePlayer.Wait(1.5f);
		int score = Info.score;
		Assert.Equal(3 * 5 * 2, Clear(3));
		GamePlayer.Wait(0.5f);
		Assert.Equal(score + 30 + 8 * 5 * 2, Info.score);
		AssertNoExceptions();
	}

	// EXP and level-up rules (LAPPlayerInfo.addExp at the end of a round): EXP = score / 50 * 2 (integer division
	// first); a level-up only above 1438 x (shown level)^2, several at once, each adding its bonus by the new shown
	// level (500 / 750 from 5 / 1000 from 15 / 2500 from 50), none past the top level; no EXP at the top level;
	// crystals score / 10000 x (best chain / 3 clamped to 1..20, + 1), at least 10.
	[Theory]
	[InlineData(1000, 0, 0, 0, 40, 40, 0, 0, 10)]
	[InlineData(49, 0, 0, 0, 0, 0, 0, 0, 10)]
	[InlineData(1000, 0, 1398, 0, 40, 1438, 0, 0, 10)]
	[InlineData(1000, 0, 1399, 0, 40, 1439, 1, 500, 510)]
	[InlineData(1000, 0, 20000, 0, 40, 20040, 3, 500, 1510)]
	[InlineData(1000, 0, 23000, 3, 40, 23040, 4, 750, 760)]
	[InlineData(1000, 0, 281810, 13, 40, 281850, 14, 1000, 1010)]
	[InlineData(1000, 0, 3452600, 48, 40, 3452640, 49, 2500, 2510)]
	[InlineData(1000, 0, 3595000, 48, 40, 3595040, 49, 2500, 2510)]
	[InlineData(1000, 0, 5, 49, 0, 5, 49, 0, 10)]
	[InlineData(45000, 9, 0, 10, 1800, 1800, 10, 0, 16)]
	[InlineData(45000, 60, 0, 10, 1800, 1800, 10, 0, 84)]
	public void ExpLevelUpBonusAndCrystalsFollowTheScore(int score, int bestChain, int exp, int level,
		int lastExp, int expAfter, int levelAfter, int bonus, int crystalsGained)
	{
		GamePlayer.Boot();
		LAPPlayerInfo info = Info;
		SetField(info, "_score", score);
		SetField(info, "_maxBonusCombo", bestChain);
		info.myExp = exp;
		info.level = level;
		int crystals = info.myCrystal;

		Assert.Equal(levelAfter > level, info.addExp());
		Assert.Equal(lastExp, info.lastExp);
		Assert.Equal(expAfter, info.myExp);
		Assert.Equal(levelAfter, info.level);
		Assert.Equal(bonus, info.lastBonusLvUp);
		Assert.Equal(crystalsGained, info.myCrystal - crystals);
		AssertNoExceptions();
	}

	private static DiamondControl Board
	{
		get { return The<DiamondControl>(); }
	}

	private static LAPPlayerInfo Info
	{
		get { return The<LAPPlayerInfo>(); }
	}

	private static LAPDiamond Gem(int row, int col)
	{
		return Board.getDiamondCo(row, col);
	}

	private static IEnumerable<LAPDiamond> AllGems()
	{
		for (int row = 0; row < 8; row++)
			for (int col = 0; col < 7; col++)
				yield return Gem(row, col);
	}

	// The colour Paint gives a cell: no two neighbours match, and red is left for the test's groups.
	private static string Plain(int row, int col)
	{
		string[] colours = { DiamondControl.BLUE, DiamondControl.GREEN, DiamondControl.PURPLE, DiamondControl.YELLOW };
		return colours[(row + 2 * col) % 4];
	}

	// Gives every gem its plain colour and no skill, then the cells named (row, col, row, col ...) red.
	private static void Paint(params int[] redCells)
	{
		foreach (LAPDiamond gem in AllGems())
			gem.setColor(Plain(gem.row, gem.col));
		for (int i = 0; i < redCells.Length; i += 2)
			Gem(redCells[i], redCells[i + 1]).setColor(RED);
	}

	private static void TapGem(int row, int col)
	{
		Assert.True(GamePlayer.TapAt(-300 + col * 100, 250 - row * 100), "nothing to tap at " + row + "," + col);
	}

	// Paints a group of n red gems from the left of the bottom row, taps it and returns the score it made.
	private static int Clear(int n)
	{
		Paint(Enumerable.Range(0, n).SelectMany(col => new[] { 7, col }).ToArray());
		int score = Info.score;
		TapGem(7, 0);
		return Info.score - score;
	}

	// Taps a gem and checks that the tap scored n gems at the current chain (no combo time).
	private static void AssertTapScores(int row, int col, int n)
	{
		int score = Info.score;
		TapGem(row, col);
		Assert.Equal(score + n * 5 * Info.bonusCombo, Info.score);
	}

	private static bool Hinted(int row, int col)
	{
		exSpriteAnimation particle = Find("ParticleG/Row " + row + "_Col " + col).GetComponent<exSpriteAnimation>();
		return particle.renderer.enabled && particle.GetCurrentClipName() == "hintParticleSprAnim";
	}

	private static void AssertBoardSettled()
	{
		foreach (LAPDiamond gem in AllGems())
		{
			Assert.Contains(gem.color, DiamondControl.colorStrAr);
			Assert.Equal(new Vector3(-300 + gem.col * 100, 250 - gem.row * 100, 0), gem.transform.position);
			Assert.True(gem.collider.enabled);
		}
	}

	private static void WaitFor(Func<bool> done, float seconds)
	{
		for (float waited = 0; !done(); waited += GamePlayer.FrameTime)
		{
			Assert.True(waited < seconds, "waited " + seconds + " s");
			GamePlayer.Wait(GamePlayer.FrameTime);
		}
	}

	// Intro (playBT as a guest, FacebookBT logged in) -> RankingScreen (its loading ends after 6 s; the ranking
	// tabs named tapped) -> SelectSkillScreen.
	private static void ToSkillScreen(bool logIn, params string[] tabs)
	{
		GamePlayer.Boot();
		GamePlayer.Wait(1);
		Assert.True(GamePlayer.Tap(logIn ? "FacebookBT" : "playBT"));
		WaitFor(() => Application.loadedLevelName == LAPScreenControl.RANKINGSCREEN, 5);
		GamePlayer.Wait(0.1f);
		WaitFor(() => Find("rankingScreenSet/playBT").collider.enabled, 10);
		foreach (string tab in tabs)
		{
			Assert.True(GamePlayer.Tap(tab));
			WaitFor(() => Find("rankingScreenSet/playBT").collider.enabled, 10);
		}
		Assert.True(GamePlayer.Tap("playBT"));
		GamePlayer.Wait(1);
	}

	// playBT on SelectSkillScreen: a heart, the loading group for 5 s, then the round's first frame (still frozen).
	private static void Play()
	{
		Assert.True(GamePlayer.Tap("playBT"));
		WaitFor(() => Application.loadedLevelName == LAPScreenControl.GAMEPLAYSCREEN, 6);
		GamePlayer.Wait(GamePlayer.FrameTime);
		WaitFor(() => Board.enable, 1.1f);
	}

	private static void ToGame(bool logIn)
	{
		ToSkillScreen(logIn);
		Assert.True(GamePlayer.Tap("playBT"));
		WaitFor(() => Application.loadedLevelName == LAPScreenControl.GAMEPLAYSCREEN, 6);
		GamePlayer.Wait(GamePlayer.FrameTime);
	}

	private static void StartRound(bool logIn = false)
	{
		ToSkillScreen(logIn);
		Play();
	}

	// Sets the round's clock to its last half second (the game reads it from its start time), then waits for the
	// time-up and the results 2 s after.
	private void EndRoundNow()
	{
		SetField(Board, "_startTime", Time.time - 59.5f);
		GamePlayer.Wait(3);
	}
}
