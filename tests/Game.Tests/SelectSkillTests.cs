using System.Linq;
using Parse;
using StandInPlayer;
using Store;
using UnityEngine;
using Xunit;

/// <summary>The select-skill screen: skills, slots, skill points, skill packs, play and back.</summary>
public class SelectSkillTests : GameTest
{
	private static LAPPlayerInfo Info { get { return Singleton<LAPPlayerInfo>.instance; } }

	// Intro -> ranking -> select skill as a guest. A guest's global ranking has no rows, so its buttons stay locked
	// until the ranking's 10 s loading timeout.
	private static void ToSkillScreen()
	{
		GamePlayer.Wait(1);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(11);
		Assert.True(GamePlayer.Tap("playBT"));
		GamePlayer.Wait(1);
		Assert.Equal(LAPScreenControl.SELECTSKILLSCREEN, Application.loadedLevelName);
	}

	// Boots with crystals and skill levels set through the game's own members, then goes to the skill screen.
	private static void BootToSkillScreen(int crystals, params string[] levelUps)
	{
		GamePlayer.Boot();
		Info.myCrystal = crystals;
		foreach (string skill in levelUps)
			Info.plusLevelSkill(skill);
		ToSkillScreen();
	}

	private static string Slot(int n)
	{
		return Find("SelectSkillScreen/slotItemBt" + n).GetComponent<LAPSlotItemBt>().skillStr;
	}

	private static bool Tappable(string path)
	{
		GameObject go = Find(path);
		return go.activeInHierarchy && go.collider.enabled;
	}

	// A skill button pays its level's price and fills the first free slot; tapping it again or its slot
	// removes it and refunds.
	[Fact]
	public void EquipPaysAndFillsASlotUnequipRefunds()
	{
		BootToSkillScreen(1000, LAPPlayerInfo.BOMBSKILL);
		GamePlayer.Tap("bombSkillBt");
		Assert.Equal(800, Info.myCrystal);
		Assert.Equal(LAPPlayerInfo.BOMBSKILL, Slot(1));
		Assert.Contains(LAPPlayerInfo.BOMBSKILL, Info.skillUseList);

		GamePlayer.Tap("slotItemBt1");
		Assert.Equal(1000, Info.myCrystal);
		Assert.Equal("", Slot(1));
		Assert.Empty(Info.skillUseList);

		GamePlayer.Tap("bombSkillBt");
		GamePlayer.Tap("bombSkillBt");
		Assert.Equal(1000, Info.myCrystal);
		Assert.Equal("", Slot(1));
		Assert.Empty(Info.skillUseList);
		AssertNoExceptions();
	}

	// Plus -> confirm popup; no keeps the level, yes spends the point and saves the level.
	[Fact]
	public void UpgradeSpendsASkillPointAndSavesTheLevel()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		GamePlayer.Tap("comboSkillBt/plusSkillBt");
		Assert.True(Shown("confirmPopupPf"));
		GamePlayer.Tap("confirmPopupPf/comfirmSet/noBT");
		GamePlayer.Wait(0.6f);
		Assert.False(Shown("confirmPopupPf"));
		Assert.Equal(0, Info.getLevelSkillFromSlug(LAPPlayerInfo.COMBOSKILL));
		Assert.Equal(1, Info.skillPoint);

		GamePlayer.Tap("bombSkillBt/plusSkillBt");
		GamePlayer.Tap("confirmPopupPf/comfirmSet/yesBT");
		GamePlayer.Wait(0.6f);
		Assert.False(Shown("confirmPopupPf"));
		Assert.Equal(1, Info.getLevelSkillFromSlug(LAPPlayerInfo.BOMBSKILL));
		Assert.Equal(1, PlayerPrefs.GetInt(LAPPlayerInfo.BOMBSKILL));
		Assert.Equal(0, Info.skillPoint);
		Assert.Equal("0", Find("SelectSkillScreen/skillPointFnt").GetComponent<exSpriteFont>().text);
		Assert.False(Find("SelectSkillScreen/bombSkillBt/plusSkillBt").activeSelf);
		AssertNoExceptions();
	}

	// An info button opens the info popup with its skill's text and header (the bomb's first, on the blank
	// popup); closeInfoBT closes it.
	[Fact]
	public void InfoButtonsShowTheSkillText()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		GamePlayer.Tap("bombInfoBT");
		Assert.StartsWith("Chance to add a Bomb", Find("InfoSetGroup/textFnt").GetComponent<exSpriteFont>().text);
		Assert.Equal("SKILL INFO", Find("InfoSetGroup/textHeaderFnt").GetComponent<exSpriteFont>().text);
		GamePlayer.Tap("closeInfoBT");
		GamePlayer.Tap("comboInfoBT");
		Assert.True(Shown("InfoSetGroup"));
		Assert.StartsWith("Make combo easier", Find("InfoSetGroup/textFnt").GetComponent<exSpriteFont>().text);
		Assert.Equal("SKILL INFO", Find("InfoSetGroup/textHeaderFnt").GetComponent<exSpriteFont>().text);
		GamePlayer.Tap("closeInfoBT");
		Assert.False(Shown("InfoSetGroup"));

		GamePlayer.Tap("skillPointInfoBT");
		Assert.StartsWith("show skill points", Find("InfoSetGroup/textFnt").GetComponent<exSpriteFont>().text);
		GamePlayer.Tap("closeInfoBT");
		Assert.True(Tappable("SelectSkillScreen/playBT"));
		AssertNoExceptions();
	}

	// refreshBT -> "are you sure"; no changes nothing, yes (refreshSkill) unequips and
	// refunds, resets the levels and gives the points back, and the buttons work again.
	[Fact]
	public void ResetSkillsRefundsAndGivesThePointsBack()
	{
		BootToSkillScreen(200, LAPPlayerInfo.BOMBSKILL);
		GamePlayer.Tap("bombSkillBt");
		Assert.Equal(0, Info.myCrystal);

		GamePlayer.Tap("refreshBT");
		Assert.True(Shown("areyouSureSetGroup"));
		GamePlayer.Tap("areyouSureSetGroup/comfirmSet/noBT");
		GamePlayer.Wait(0.7f);
		Assert.False(Shown("areyouSureSetGroup"));
		Assert.Equal(LAPPlayerInfo.BOMBSKILL, Slot(1));

		GamePlayer.Tap("refreshBT");
		GamePlayer.Tap("areyouSureSetGroup/comfirmSet/yesBT");
		GamePlayer.Wait(0.7f);
		Assert.False(Shown("areyouSureSetGroup"));
		Assert.Equal("", Slot(1));
		Assert.Equal(200, Info.myCrystal);
		Assert.Equal(0, Info.getLevelSkillFromSlug(LAPPlayerInfo.BOMBSKILL));
		Assert.Equal(0, PlayerPrefs.GetInt(LAPPlayerInfo.BOMBSKILL));
		Assert.Equal(1, Info.skillPoint);
		Assert.True(Tappable("SelectSkillScreen/playBT"));
		AssertNoExceptions();
	}

	// Each skill-pack button asks the store; the unpaid answer takes the loading
	// icon down and leaves the screen usable, with no bonus point.
	[Fact]
	public void UnpaidSkillPacksLeaveTheScreenUsable()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		foreach (string button in new[] { "Pack01Group/buyBT", "Pack02Group/buyBT", "restorePurchaseBT" })
		{
			The<SelectSkillScreen>().showSkillPackPopup();
			Assert.True(GamePlayer.Tap(button));
			Assert.True(Shown("loadingUi"));
			GamePlayer.Wait(0.6f);
			Assert.False(Shown("loadingUi"));
			Assert.False(Shown("SkillPackGroupPF"));
			Assert.True(Tappable("SelectSkillScreen/playBT"));
		}
		Assert.Contains("[Store] purchase answer: skillBonusPack unpaid", Log);
		Assert.Contains("[Store] purchase answer: maxSkillPoint unpaid", Log);
		Assert.Contains("[Store] restore answer: 0 product(s)", Log);
		Assert.Equal(0, Info.currentBonusSkillPoint);
		Assert.Equal(1, Info.skillPoint);
		AssertNoExceptions();
	}

	// A paid pack adds a bonus skill point, saved through LAParse.saveSkillPackPurchase;
	// a restore of the paid max pack gives all five.
	[Fact]
	public void PaidSkillPacksSaveTheBonusSkillPoints()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		Billing.SetPaid("skillBonusPack");
		The<SelectSkillScreen>().showSkillPackPopup();
		GamePlayer.Tap("Pack01Group/buyBT");
		GamePlayer.Wait(0.6f);
		Assert.Equal(1, Info.currentBonusSkillPoint);
		Assert.Equal(2, Info.skillPoint);
		Assert.Equal(1, PlayerPrefs.GetInt(LAPSaveGameManager.CURRENT_SKILLBONUS));
		Assert.Equal(1, ParseStore.Rows("UserData").Single().Get<int>("CurrentSkillBonus"));

		Billing.SetPaid("maxSkillPoint");
		The<SelectSkillScreen>().showSkillPackPopup();
		GamePlayer.Tap("restorePurchaseBT");
		GamePlayer.Wait(0.6f);
		Assert.Equal(LAPSetting.MAX_BONUS_SKILL_POINT, Info.currentBonusSkillPoint);
		Assert.Equal(LAPSetting.MAX_BONUS_SKILL_POINT, ParseStore.Rows("UserData").Single().Get<int>("CurrentSkillBonus"));
		Assert.Equal("6", Find("SelectSkillScreen/skillPointFnt").GetComponent<exSpriteFont>().text);
		Assert.True(Tappable("SelectSkillScreen/playBT"));
		AssertNoExceptions();
	}

	// Play spends a heart, shows the loading group with a tip and an ad, and loads the round after 5 s.
	[Fact]
	public void PlaySpendsAHeartShowsATipThenLoadsTheRound()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(1.5f);
		Assert.Equal(4, Info.heartCount);
		Assert.NotEqual("max", Find("mainUp/timeCountHeart").GetComponent<exSpriteFont>().text);
		Assert.True(Shown("loadingGroup"));
		Assert.StartsWith("Tips: ", Find("tipsPF(Clone)/tipsFnt").GetComponent<exSpriteFont>().text);
		Assert.True(Shown("adsShow"));
		Assert.NotEqual("", Find("loadingGroup/adsShow").GetComponent<LAPAdsBT>().urlStr);
		Assert.Equal(LAPScreenControl.SELECTSKILLSCREEN, Application.loadedLevelName);

		GamePlayer.Wait(5);
		Assert.Equal(LAPScreenControl.GAMEPLAYSCREEN, Application.loadedLevelName);
		AssertNoExceptions();
	}

	// Back refunds the equipped skills and returns to the ranking screen.
	[Fact]
	public void BackRefundsEquippedSkillsAndReturnsToRanking()
	{
		BootToSkillScreen(400, LAPPlayerInfo.BOMBSKILL, LAPPlayerInfo.TIMESKILL);
		GamePlayer.Tap("bombSkillBt");
		GamePlayer.Tap("timeSkillBt");
		Assert.Equal(0, Info.myCrystal);
		GamePlayer.Tap("backBT");
		GamePlayer.Wait(0.5f);
		Assert.Equal(400, Info.myCrystal);
		Assert.Empty(Info.skillUseList);
		Assert.Equal(LAPScreenControl.RANKINGSCREEN, Application.loadedLevelName);
		AssertNoExceptions();
	}

	// The first-time tips show one at a time, block the buttons until tapped, and stay done after a relaunch (the
	// rule: a tip needs shown level 3 and a free point, shows once, is remembered).
	[Fact]
	public void TutorialTipsShowOnceBlockButtonsAndAreRemembered()
	{
		GamePlayer.Boot();
		ToSkillScreen();
		Assert.Null(GameObject.Find("tutorialPF(Clone)"));

		GamePlayer.Tap("backBT");
		GamePlayer.Wait(1);
		Info.level = 2;
		ToSkillScreen();
		Assert.Equal("Click + to upgrade skill", Find("tutorialPF(Clone)/textSprFnt").GetComponent<exSpriteFont>().text);
		GamePlayer.Tap("playBT");
		GamePlayer.Wait(0.5f);
		Assert.Equal(5, Info.heartCount);
		Assert.Equal(1, PlayerPrefs.GetInt("teachLvUp"));
		Assert.Equal("Click any skill to equip", Find("tutorialPF(Clone)/textSprFnt").GetComponent<exSpriteFont>().text);
		GamePlayer.Tap("comboInfoBT");
		GamePlayer.Wait(0.3f);
		Assert.False(Shown("InfoSetGroup"));
		Assert.Equal(1, PlayerPrefs.GetInt("teachEquipSkill"));
		Assert.Null(GameObject.Find("tutorialPF(Clone)"));
		GamePlayer.Tap("comboInfoBT");
		Assert.True(Shown("InfoSetGroup"));

		Relaunch();
		ToSkillScreen();
		Assert.Null(GameObject.Find("tutorialPF(Clone)"));
		Assert.False(The<LATutorial>().hasAnyShowingTutorial());
		AssertNoExceptions();
	}

	// Rule: equipping charges LAPBuySkill.LVTOCOST of the skill's level (200 a level); too few crystals opens the
	// crystal shop and equips nothing; unequipping refunds the same price.
	[Fact]
	public void SkillPriceFollowsItsLevelAndTooFewCrystalsOpensTheShop()
	{
		BootToSkillScreen(700, LAPPlayerInfo.BOMBSKILL, LAPPlayerInfo.BOMBSKILL, LAPPlayerInfo.BOMBSKILL, LAPPlayerInfo.TIMESKILL);
		GamePlayer.Tap("bombSkillBt");
		Assert.Equal(100, Info.myCrystal);

		GamePlayer.Tap("timeSkillBt");
		Assert.Equal(100, Info.myCrystal);
		Assert.DoesNotContain(LAPPlayerInfo.TIMESKILL, Info.skillUseList);
		Assert.True(Shown("PurchaseCrystalGroup"));
		GamePlayer.Tap("closeShopBT");
		GamePlayer.Wait(0.6f);

		GamePlayer.Tap("slotItemBt1");
		Assert.Equal(700, Info.myCrystal);
		GamePlayer.Tap("timeSkillBt");
		Assert.Equal(500, Info.myCrystal);
		AssertNoExceptions();
	}

	// Rule: five slots; a skill goes into the first free one, so a freed middle slot is filled next.
	[Fact]
	public void SkillsFillTheFirstFreeOfFiveSlots()
	{
		string[] skills = LAPPlayerInfo.SKILLLIST.ToArray();
		BootToSkillScreen(1000, skills);
		foreach (string skill in skills)
			GamePlayer.Tap(skill + "Bt");
		Assert.Equal(0, Info.myCrystal);
		for (int i = 0; i < 5; i++)
			Assert.Equal(skills[i], Slot(i + 1));

		GamePlayer.Tap("slotItemBt2");
		GamePlayer.Tap("slotItemBt4");
		GamePlayer.Tap(skills[3] + "Bt");
		Assert.Equal(skills[3], Slot(2));
		Assert.Equal("", Slot(4));
		Assert.Equal(4, Info.skillUseList.Count);
		AssertNoExceptions();
	}

	// Rule: skill points = shown level / 5 + 1 + bonus (at most 5) - points used, and the points used
	// stay used after a relaunch.
	[Fact]
	public void SkillPointsCountLevelBonusAndUsedAcrossARelaunch()
	{
		GamePlayer.Boot();
		Info.level = 14;
		Info.currentBonusSkillPoint = 2;
		Info.currentBonusSkillPoint = 6;
		Info.plusLevelSkill(LAPPlayerInfo.BOMBSKILL);
		Info.plusLevelSkill(LAPPlayerInfo.COMBOSKILL);
		Assert.Equal(15 / 5 + 1 + 2 - 2, Info.skillPoint);

		Relaunch();
		Assert.Equal(1, Info.getLevelSkillFromSlug(LAPPlayerInfo.COMBOSKILL));
		Assert.Equal(4, Info.skillPoint);
		AssertNoExceptions();
	}
}
