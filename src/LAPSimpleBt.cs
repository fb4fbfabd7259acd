/*
 * One button class serves many UI controls, chosen by the inspector string buttonName. Start maps
 * that name to a pair of up and down sprite names, or hides the object. OnMouseDown runs shared
 * guards and press visuals, and OnMouseUp dispatches through one long chain to screen, popup,
 * store, social and ranking singletons. Both handlers stop first when the button is disabled or
 * any tutorial is showing. Some names need setup from outside: list rows set id, msgPopup and
 * fbDataCo, and the send-heart names need a child named arrow.
 */
using UnityEngine;

public class LAPSimpleBt : Button {

    /// <summary>
    /// Every behaviour of this instance hangs on this string, matched exactly and case-sensitively;
    /// weeklyOkGetTrophyBT rewrites it at run time.
    /// </summary>
    public string buttonName;
    /// <summary>
    /// Found in Start only for closeHighScoreBT and closeLvUpBT; for every other name it stays
    /// null.
    /// </summary>
    private LAPResultScreenControl _resultScreenControl;
    /// <summary>
    /// Serves as the target user id for sendHeartBT and selectFriendInviteBT, and as the request
    /// key passed to removeAppReq for sendHeartBackBT.
    /// </summary>
    private string _id;
    /// <summary>
    /// Needed by sendHeartBackBT, acceptAllBT and acceptSelectBT; its everPan flag also blocks the
    /// send-heart-back press and release.
    /// </summary>
    private LAPMessagePopUp _msgPopup;
    /// <summary>
    /// Passed along with id when a heart is sent from a ranking row.
    /// </summary>
    private LAPFacebookData _fbDataCo;
    private exSprite _arrowSpr;

    public string id {
        get { return _id; }
        set { _id = value; }
    }

    public LAPMessagePopUp msgPopup {
        get { return _msgPopup; }
        set { _msgPopup = value; }
    }

    public LAPFacebookData fbDataCo {
        get { return _fbDataCo; }
        set { _fbDataCo = value; }
    }

    //===================================================================== Basic
    protected override void Start() {
        base.Start();

        // Names that share a look, such as the three no-style buttons, share one branch, and a
        // name with no branch gets no setSpr call at all. CrystalShopBT and BuySkillPointBT are
        // switched off here instead of being given sprites.
        if (buttonName == "optionBT")
            setSpr("optionUpBT","optionDownBT");
        else if (buttonName == "noBT" || buttonName == "noRefreshBT" || buttonName == "noFBBT")
            setSpr("noUpBT","noDownBT");
        else if (buttonName == "yesBT" || buttonName == "refreshSkill" || buttonName == "yesFBBT")
            setSpr("yesUpBT", "yesDownBT");
        else if (buttonName == "closeHighScoreBT" || buttonName == "closeLvUpBT") {
            // GameObject.Find sees only active objects, so resultSetGroup must be active when
            // these two buttons start; otherwise GetComponent is called on null and Start throws.
            _resultScreenControl = GameObject.Find("resultSetGroup").GetComponent<LAPResultScreenControl>();
            setSpr("backUpBT","backDownBT");
        }
        else if (buttonName == "closeMsgNoMailBT")
            setSpr("backUpBT","backDownBT");
        else if (buttonName == "sendHeartBT" || buttonName == "sendHeartBackBT") {
            setSpr("sendHeartUpBT", "sendHeartDownBT");
            // The send-heart buttons need a child named "arrow"; it is nudged down 2 units on
            // press and reset on release.
            _arrowSpr = transform.Find("arrow").GetComponent<exSprite>();
        }
        else if (buttonName == "mailBT")
            setSpr("mailUpBT", "mailDownBT");
        else if (buttonName == "acceptAllBT")
            setSpr("acceptAllUpBT","acceptAllDownBT");
        else if (buttonName == "buy01" || buttonName == "buy02" || buttonName == "buy03" 
            || buttonName == "buyHeartBT" || buttonName == "buyHeartIAPBT")
            setSpr("buyUpBT","buyDownBT");
        else if (buttonName == "requestHeartBT")
            setSpr("heartsUpBT","heartsDownBT");
        else if (buttonName == "upCreditBT" || buttonName == "downCreditBT")
            setSpr("scrollUpBT","scrollDownBT");
        else if (buttonName == "showCreditBT")
            setSpr("creditUpBT","creditDownBT");
        else if (buttonName == "gamecenterBT")
            setSpr("gamecenterUpBT","gamecenterDownBT");
        else if (buttonName == "continueBT")
            setSpr("BT-continue","BT-continue-down");
        else if (buttonName == "mainBT")
            setSpr("main", "main-down");
        else if (buttonName == "acceptSelectBT")
            setSpr("BT-accept-select-up","BT-accept-select-down");
        else if (buttonName == "weeklyOkScoreBT")
            setSpr("BT-ok-up","BT-ok-down");
        else if (buttonName == "globalRankingBT" || buttonName == "friendRankingBT")
            setSpr("BT_up", "BT_down");
        else if (buttonName == "CrystalShopBT" || buttonName == "BuySkillPointBT")
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Every guard runs before base.OnMouseDown, so a refused press gets no pressed look.
    /// </summary>
    protected override void OnMouseDown() {
        if (!_enabled)
            return;
        if(Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;
        // OnMouseUp repeats the buyHeartBT and sendHeartBT checks, so a press refused here is also
        // refused on release unless the state changes in between.
        if (buttonName == "buyHeartBT") {
            if (!Singleton<LAPBuySkill>.instance.canBuyHeart())
                return;
        }
        if (buttonName == "sendHeartBT") {
            if (!Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable)
                return;
        }
        // sendHeartBT moves its arrow by (0, 2) on every allowed press; sendHeartBackBT does the
        // same only when its popup has not been panned.
        if (buttonName == "sendHeartBT")
            _arrowSpr.offset = new Vector2(0, 2);
        if (buttonName == "sendHeartBackBT") {
            if (_msgPopup.everPan)
                return;
            _arrowSpr.offset = new Vector2(0, 2);
        }
        // The two ranking tabs return before the base press step, so they never show a pressed
        // sprite; their release still runs base.OnMouseUp and their branch below.
        if (buttonName == "friendRankingBT" || buttonName == "globalRankingBT")
            return;
        

        base.OnMouseDown();
        // Buttons without a sprite pair get feedback by scale: 0.95 for FacebookBT and
        // continueAdsBT, and 1.45 for plusHeartShopBT. Their release branches set 1.0 and 1.5
        // back.
        if (buttonName == "FacebookBT")
            _btSpr.scale = new Vector2(0.95f, 0.95f); 
        else if(buttonName == "continueAdsBT")
            _btSpr.scale = new Vector2(0.95f, 0.95f);
        else if (buttonName == "plusHeartShopBT")
            _btSpr.scale = new Vector2(1.45f, 1.45f);
    }

    /// <summary>
    /// Once the first guards pass, base.OnMouseUp always runs, so a branch that returns early
    /// later, such as an offline store button, still shows the release look.
    /// </summary>
    protected override void OnMouseUp() {
        if (!_enabled)
            return;
        if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;
        if (buttonName == "buyHeartBT") {
            if (!Singleton<LAPBuySkill>.instance.canBuyHeart())
                return;
        }
        if (buttonName == "sendHeartBT") {
            if (!Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable)
                return;
        }
        base.OnMouseUp();
        if (buttonName == "continueBT") {
            Singleton<DiamondControl>.instance.unpuseGame();
        }
        else if (buttonName == "mainBT") {
            // Time.timeScale is set to 1 here and in yesBT, the two branches that leave the
            // current screen from play; continueBT leaves resuming to unpuseGame.
            Time.timeScale = 1.0f;
            Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.RANKINGSCREEN);
        }
        else if (buttonName == "pauseBT") {
            Singleton<DiamondControl>.instance.pauseGame();
        }
        else if (buttonName == "optionBT") {
            Singleton<LAPMainControl>.instance.googleTrack("openOption");
            Singleton<LAPUpMain>.instance.showOptionG();
        }
        else if (buttonName == "noBT") {
            // noBT calls enablePopup, the reverse of the disablePopup call made by the restart
            // button and the purchase branches.
            Singleton<PopUp>.instance.enablePopup();
        }
        else if (buttonName == "yesBT") {
            Time.timeScale = 1.0f;
            Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.SELECTSKILLSCREEN);
        }
        else if (buttonName == "resetEXPBT") {
            // Experience, level and crystals are zeroed, the level font is redrawn and skill
            // points are reset; only on the skill screen is that screen's own skill point view
            // reset as well.
            Singleton<LAPPlayerInfo>.instance.myExp = 0;
            Singleton<LAPPlayerInfo>.instance.level = 0;
            Singleton<LAPPlayerInfo>.instance.myCrystal = 0;
            Singleton<LAPUpMain>.instance.setlvSprFnt();
            Singleton<LAPPlayerInfo>.instance.resetSkillpoint(true);
            if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
                Singleton<SelectSkillScreen>.instance.resetSkillPoint();
            }
        }
        //============================ [ RANKINGSCREEN ]
        else if (buttonName == "FacebookBT") {
            // Scale returns to 1 before the connection check, so the button recovers even offline,
            // where the tap does nothing else. Online, playBT is hidden if found, the ranking
            // screen gets showLoading(false), and login starts.
            _btSpr.scale = new Vector2(1.0f, 1.0f);
            if (Singleton<LANetWork>.instance.isConnectedToInternet) {
                // playBT is looked up by name on every tap; because Find skips inactive objects, a
                // missing or already hidden one is simply passed over.
                GameObject playBT = GameObject.Find("playBT");
                if (playBT)
                    playBT.SetActive(false);
                if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN)
                    Singleton<RankingScreen>.instance.showLoading(false);
                Singleton<LAPFacebook>.instance.loginFB();
            }       
        }
        else if (buttonName == "mailBT") {
            if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
                return;
            Singleton<LAPMainControl>.instance.googleTrack("openMessagePopup");
            Singleton<LAPUpMain>.instance.showMsgG();
        }  
         else if (buttonName == "closeMsgBT" || buttonName == "closeMsgNoMailBT") {
            // The ranking controller may not exist on every screen, so it is checked before
            // panning is set up again; the message group is then hidden.
            if(Singleton<LAPRankingSlotController>.instance)
                Singleton<LAPRankingSlotController>.instance.setupPanAble();
            Singleton<LAPUpMain>.instance.hideMsgG();
        }
        else if (buttonName == "sharedScoreBT") {
            Singleton<LAPFacebook>.instance.callFBToPostScore(Singleton<LAPPlayerInfo>.instance.score);
        }
        else if (buttonName == "closeHighScoreBT") {
            // Relies on _resultScreenControl, which Start finds only for this name and
            // closeLvUpBT.
            _resultScreenControl.showHideHighScoreSetGroup(false);
        }
        else if (buttonName == "closeLvUpBT") {
            _resultScreenControl.showHideLvUpSetGroup(false);
        }
        else if (buttonName == "closeOptionBT") {
            Singleton<LAPUpMain>.instance.hideOptionG();
        }
        else if (buttonName == "sendHeartBT") {
            // A heart is sent only when the tap was not the end of a list pan, so dragging the
            // list does not fire requests; the arrow goes back up either way.
            _arrowSpr.offset = new Vector2(0, 0);
            if (Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable && !Singleton<LAPRankingSlotController>.instance.everPan) {
                Singleton<LAPFacebook>.instance.callFBToSendReq(_id, _fbDataCo);
            }
        }
        else if (buttonName == "sendHeartBackBT") {
            if (_msgPopup.everPan)
                return;
            // The heart goes to the userId on the parent's LAPAppReqShow, while _id names the
            // request that is then removed from the popup. A panned popup blocks this release just
            // as it blocks the press.
            Singleton<LAPFacebook>.instance.callFBToSendReq(transform.parent.GetComponent<LAPAppReqShow>().userId);
            _msgPopup.removeAppReq(_id);
        }
        else if (buttonName == "acceptAllBT") {
            Debug.Log("[click buttonName]: " + buttonName);
            // Clears every app request in the popup at once; acceptSelectBT below removes only the
            // ones toggled on by LAPSelectedBT rows.
            _msgPopup.removeAppReqAll();
        }
        else if (buttonName == "acceptSelectBT") {
            _msgPopup.removeAppReqSelected();
        }
        //============================ [ SHOP ]
        else if (buttonName == "buy01" || buttonName == "buy02" || buttonName == "buy03") {
            // Store buys need a connection; offline, the release stops after the base step. The
            // button name itself (buy01, buy02 or buy03) is the item key passed to buyItem.
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;
            // hasBuyCoin is set here and cleared again by closeShopBT.
            Singleton<LAStoreKit>.instance.hasBuyCoin = true;
            Singleton<LAStoreKit>.instance.buyItem(buttonName);
            // In cheatMode, 500 crystals are also granted at once, and both the loading icon and
            // the popup disabling are skipped.
            if (Singleton<LAPMainControl>.instance.cheatMode) {
                Singleton<LAPPlayerInfo>.instance.myCrystal += 500;
            }
            else {
                // Outside cheat mode, the loading icon appears on whichever of the two screens is
                // current, each checked for existence first, and popups are then disabled.
                if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN) {
                    if (Singleton<RankingScreen>.instance)
                        Singleton<RankingScreen>.instance.ShowLoadingIcon();
                }
                else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
                    if (Singleton<SelectSkillScreen>.instance)
                        Singleton<SelectSkillScreen>.instance.ShowLoadingIcon();
                }
                Singleton<PopUp>.instance.disablePopup();
            }
        }
        else if (buttonName == "CrystalShopBT") {
        }
        else if (buttonName == "closeShopBT") {
            // Closing the shop clears hasBuyCoin and re-enables popups before hiding the crystal
            // shop group.
            Singleton<LAStoreKit>.instance.hasBuyCoin = false;
            Singleton<PopUp>.instance.enablePopup();
            Singleton<LAPUpMain>.instance.hideShopCrystalG();
        }
        //============================ <HeartShop>
        else if (buttonName == "plusHeartShopBT") {
            if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
                return;
            // The release restores the normal scale; the heart shop is opened only below maxHeart.
            _btSpr.scale = new Vector2(1.5f, 1.5f);
            // Example: with heartCount 5 and maxHeart 5 nothing opens; at 4 the event is tracked
            // and the friend request flow starts.
            if(Singleton<LAPPlayerInfo>.instance.heartCount < Singleton<LAPPlayerInfo>.instance.maxHeart){
                Singleton<LAPMainControl>.instance.googleTrack("openHeartShop");
                Singleton<LAPFacebook>.instance.callFBToFindFriendSendReq();
            }
        }
        else if (buttonName == "buyHeartBT") {
            // canBuyHeart was already checked at the top of this handler, so buyHeart is reached
            // only when it allows the buy.
            Singleton<LAPMainControl>.instance.googleTrack("buyHeartWithCrystal");
            Singleton<LAPBuySkill>.instance.buyHeart();
        }
        else if (buttonName == "buyHeartIAPBT") {
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;
            // Unlike the coin buys, popups are disabled before the loading icon is shown, and
            // there is no cheat path.
            Singleton<LAPMainControl>.instance.googleTrack("buyHeartInAppPurchase");
            Singleton<LAStoreKit>.instance.buyHeart(buttonName);
            Singleton<PopUp>.instance.disablePopup();
            if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN) {
                if (Singleton<RankingScreen>.instance)
                    Singleton<RankingScreen>.instance.ShowLoadingIcon();
            }
            else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
                if (Singleton<SelectSkillScreen>.instance)
                    Singleton<SelectSkillScreen>.instance.ShowLoadingIcon();
            }
        }
        else if (buttonName == "requestHeartBT") {
            Singleton<LAPFacebook>.instance.callFBToFindFriendSendReq();
        }
        else if (buttonName == "closeRequestHeartBT") {
            Singleton<LAPUpMain>.instance.hideRequestHeartG();
        }
        //============================ [ SELECTSKILLSCREEN ]
        else if (buttonName == "refreshBT") {
            // Offline, the refresh confirmation is not shown.
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;
            Singleton<SelectSkillScreen>.instance.showRefreshSkillG();
        }
        else if (buttonName == "refreshSkill") {
            Singleton<SelectSkillScreen>.instance.refreshSkill();
        }
        else if (buttonName == "noRefreshBT") {
            Singleton<SelectSkillScreen>.instance.hideRefreshSkillG();
        }
        else if (buttonName == "yesFBBT") {
            // When a user is already logged in nothing more happens; otherwise login goes through
            // RankingScreen, so that singleton must exist.
            if (Singleton<LAPFacebook>.instance.isLoggedIn()) {
                return;
            }
            else {
                Singleton<RankingScreen>.instance.logIn();
            }
        }
        else if (buttonName == "noFBBT") {
            Singleton<RankingScreen>.instance.hideAreYouSureG();
        }
        //============================ [ CREDIT ]
        else if (buttonName == "showCreditBT") {
            Singleton<LAPUpMain>.instance.showCreditG();
        }
        else if (buttonName == "closeCreditBT") {
            // Mirrors the message close branch: panning is set up again when the ranking
            // controller exists, then the credit group is hidden.
            if(Singleton<LAPRankingSlotController>.instance)
                Singleton<LAPRankingSlotController>.instance.setupPanAble();
            Singleton<LAPUpMain>.instance.hideCreditG();
        }
        else if (buttonName == "upCreditBT") {
            // The two scroll-styled credit buttons page backward and forward through
            // LAPCreditScreen.
            Singleton<LAPCreditScreen>.instance.prevPage();
        }
        else if (buttonName == "downCreditBT") {
            Singleton<LAPCreditScreen>.instance.nextPage();
        }
        //============================ [ GAME CENTER ]
        else if (buttonName == "gamecenterBT") {
            // gamecenterBT gets its sprites and the base press and release, and nothing more.
            return;
        }
        else if (buttonName == "closeInfoBT") {
            Singleton<SelectSkillScreen>.instance.hideInfoSetG();
        }
        else if (buttonName == "closeAdsBT") {
            Singleton<DiamondControl>.instance.hideAds();
        }
        else if (buttonName == "continueAdsBT") {
            // Scale returns to 1 first; the screen changes to ranking only while the gameplay
            // screen is current.
            _btSpr.scale = new Vector2(1.0f, 1.0f);
            if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.GAMEPLAYSCREEN) {
                Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.RANKINGSCREEN);
            }
        }
        //============================ [ TOURNMENT ]
        else if (buttonName == "weeklyOkScoreBT") {
            // Ignored while the ranking screen is loading. Otherwise the tournament-end group is
            // hidden, the invite group may be shown, and avatar rewards are re-enabled, which
            // again lets sendHeartBT and rewardBT act.
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Singleton<RankingScreen>.instance.hideTournamentEndG();
            Singleton<RankingScreen>.instance.checkShowInviteG();
            Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
        }
        else if (buttonName == "rewardBT") {
            // Needs avatar rewards enabled and no pan of the ranking list. The user id comes from
            // the LAPFacebookData on the parent row, and panning stays off while the reward group
            // is open.
            if (Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable && !Singleton<LAPRankingSlotController>.instance.everPan) {
                Singleton<RankingScreen>.instance.ShowLoadingIcon();
                LAPFacebookData fbData = transform.parent.GetComponent<LAPFacebookData>();
                Singleton<LAPRankingSlotController>.instance.disablePan();
                Singleton<RankingScreen>.instance.showAvatarRewardG(fbData.userId);
                Singleton<LAPMainControl>.instance.googleTrack("openTrophyPopup");
            }
            
        }
        else if (buttonName == "closeAvatarRewardBT") {
            // Undoes the reward branch: rewards and panning are re-enabled before the reward group
            // is hidden.
            Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
            Singleton<LAPRankingSlotController>.instance.setupPanAble();
            Singleton<RankingScreen>.instance.hideAvatarRewardG();
        }
        else if (buttonName == "purchaseSuccessBT") {
            // Closes the purchase success view on whichever of the two screens is current; on any
            // other screen the tap does nothing.
            if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN) {
                Singleton<RankingScreen>.instance.HideBuySuccess();
            }
            else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
                Singleton<SelectSkillScreen>.instance.HideBuySuccess();
            }
        }
        else if (buttonName == "BuySkillPointBT") {
            // Start switches objects with this name off; once active again, a release disables all
            // buttons through LAPUpMain and opens the skill pack popup.
            Debug.Log("buy skill point");
            Singleton<LAPUpMain>.instance.disableAllBt();
            Singleton<SelectSkillScreen>.instance.showSkillPackPopup();
        }
        else if (buttonName == "buySkillPack01BT") {
            // Both pack buys follow one order: connection check, disable all buttons, hide the
            // pack popup with false, show loading, then start the store purchase with a fixed item
            // key.
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;

            Singleton<LAPUpMain>.instance.disableAllBt();
            Singleton<SelectSkillScreen>.instance.hideSkillPackPopup(false);
            Singleton<SelectSkillScreen>.instance.ShowLoadingIcon();
            Singleton<LAStoreKit>.instance.buyItem("skillBonusPack");
        }
        else if (buttonName == "buySkillPack02BT") {
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;

            Singleton<LAPUpMain>.instance.disableAllBt();
            Singleton<SelectSkillScreen>.instance.hideSkillPackPopup(false);
            Singleton<SelectSkillScreen>.instance.ShowLoadingIcon();
            Singleton<LAStoreKit>.instance.buyItem("maxSkillPoint");
        }
        else if (buttonName == "restorePurchaseBT") {
            // Restoring purchases uses the same order as the pack buys but calls restorePurchase
            // instead of buyItem.
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;
            Debug.Log("restore purchase BT");
            Singleton<LAPUpMain>.instance.disableAllBt();
            Singleton<SelectSkillScreen>.instance.hideSkillPackPopup(false);
            Singleton<SelectSkillScreen>.instance.ShowLoadingIcon();
            Singleton<LAStoreKit>.instance.restorePurchase();
        }
        else if (buttonName == "closeSkillPackBT") {
            // Closing passes true, where the buy and restore branches pass false.
            Singleton<SelectSkillScreen>.instance.hideSkillPackPopup(true);
        }
        else if (buttonName == "upgradeBombBT") {
            // Each upgrade name maps to one LAPPlayerInfo skill constant passed to upgradeSkill.
            Singleton<SelectSkillScreen>.instance.upgradeSkill(LAPPlayerInfo.BOMBSKILL);
        }
        else if (buttonName == "upgradeComboBT") {
            Singleton<SelectSkillScreen>.instance.upgradeSkill(LAPPlayerInfo.COMBOSKILL);
        }
        else if (buttonName == "upgradeSortColorBT") {
            Singleton<SelectSkillScreen>.instance.upgradeSkill(LAPPlayerInfo.SORTCOLORSKILL);
        }
        else if (buttonName == "upgradeTimeBT") {
            Singleton<SelectSkillScreen>.instance.upgradeSkill(LAPPlayerInfo.TIMESKILL);
        }
        else if (buttonName == "upgradeUFOBT") {
            Singleton<SelectSkillScreen>.instance.upgradeSkill(LAPPlayerInfo.UPGRADEUFOSKILL);
        }
        else if (buttonName == "closeUpgradeBT") {
            Singleton<SelectSkillScreen>.instance.hideUpgradeConfirmG();
        }
        else if (buttonName == "weeklyOkGetTrophyBT") {
            // After the tournament-end group is shown, the name is rewritten, so the next release
            // of this same button runs the weeklyOkScoreBT branch instead; the sprites chosen in
            // Start stay as they were.
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Singleton<RankingScreen>.instance.showTournamentEndG();
            buttonName = "weeklyOkScoreBT";
        }
        else if (buttonName == "inviteBT") {
            // Blocked while loading or after a pan of the ranking list; crystalInviteBT sends the
            // same invite with neither check.
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            if(!Singleton<LAPRankingSlotController>.instance.everPan){
                Debug.Log("invite bt");
                Singleton<LAPFacebook>.instance.sendFriendInvite();
            }
        }
        else if (buttonName == "crystalInviteBT") {
            Debug.Log("invite bt");
            Singleton<LAPFacebook>.instance.sendFriendInvite();
        }
        else if (buttonName == "inviteAllBT") {
            // Invites every id in friendNotInstalledIdList in one call, unless the ranking screen
            // is loading.
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Debug.Log("invite bt");
            Singleton<LAPFacebook>.instance.sendSelectFriendsInvite(Singleton<LAPPlayerInfo>.instance.friendNotInstalledIdList);
        }
        else if (buttonName == "closeInviteBT") {
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Singleton<RankingScreen>.instance.hideInviteG();
        }
        else if (buttonName == "selectFriendInviteBT") {
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            // Sends the invite to this button's id and then hides the button, so each friend can
            // be picked only once while the object stays inactive.
            Singleton<LAPFacebook>.instance.sendSelectFriendInvite(id);
            gameObject.SetActive(false);
        }
        else if (buttonName == "globalRankingBT") {
            // Nothing happens when global ranking is already shown or when offline. Otherwise
            // loading is shown, the flag is set before setRankingBT, the friend list is cleared
            // and the global ranking load starts.
            if (Singleton<RankingScreen>.instance.isInGlobalRanking)
                return;
            if (!Singleton<LANetWork>.instance.isConnectedToInternet)
                return;
            Singleton<RankingScreen>.instance.showLoading(true);
            Singleton<RankingScreen>.instance.isInGlobalRanking = true;
            Singleton<RankingScreen>.instance.setRankingBT();
            Singleton<LAPPlayerInfo>.instance.resetFriend();
            Singleton<LAParse>.instance.loadGlobalRanking();
        }
        else if (buttonName == "friendRankingBT") {
            // Acts only while global ranking is shown. Without a login, friend data is cleared,
            // the slots are refreshed and the no-login view appears; the flag still switches to
            // friends, but nothing is loaded.
            if (!Singleton<RankingScreen>.instance.isInGlobalRanking)
                return;
            if(!Singleton<LAPFacebook>.instance.isLoggedIn()) {
                Debug.Log("not logged in");
                Singleton<LAPPlayerInfo>.instance.resetFriend();
                Singleton<LAPRankingSlotController>.instance.refreshRankingSlot();
                Singleton<RankingScreen>.instance.showNoLogin();
                Singleton<RankingScreen>.instance.isInGlobalRanking = false;
                Singleton<RankingScreen>.instance.setRankingBT();
                return;
            }
            // Logged in: the same steps as the global branch, but with the flag cleared and
            // friends plus their scores loaded instead.
            Singleton<RankingScreen>.instance.showLoading(true);
            Singleton<RankingScreen>.instance.isInGlobalRanking = false;
            Singleton<RankingScreen>.instance.setRankingBT();
            Singleton<LAPPlayerInfo>.instance.resetFriend();
            Singleton<LAPFacebook>.instance.loadFriendsAndRankingScore();
        }
        else if (buttonName == "rate_yesBT") {
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            // Opens a fixed page and records everRate, which rate_noBT also sets; rate_laterBT
            // only hides the popup.
            string url = "https://www.facebook.com/ExamplePage";
            Application.OpenURL(url);
            Singleton<LAPPlayerInfo>.instance.everRate = true;
            Singleton<RankingScreen>.instance.hideRateUsPopup();
        }
        else if (buttonName == "rate_noBT") {
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Singleton<LAPPlayerInfo>.instance.everRate = true;
            Singleton<RankingScreen>.instance.hideRateUsPopup();
        }
        else if (buttonName == "rate_laterBT") {
            if (Singleton<RankingScreen>.instance.isLoading)
                return;
            Singleton<RankingScreen>.instance.hideRateUsPopup();
        }
    }
}
