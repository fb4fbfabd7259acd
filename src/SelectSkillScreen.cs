/*
 * Runs the skill selection screen: it looks up its popups and buttons once, hides the popups, and
 * builds maps between five slot buttons, their indexes, their occupancy and the skill names placed
 * in them. setSlotItem toggles a skill: an equipped one is removed and refunded, otherwise it
 * fills the first free slot of 0 to 3, and slot 4 takes it last, displacing whatever it held.
 * Popups close by first running their hide routine and then deactivating after a short Invoke
 * delay, and most of them re-enable LAPUpMain's buttons at that point. The maps are only filled in
 * Start, so slot methods rely on Start having run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelectSkillScreen : Singleton<SelectSkillScreen> {
    private exSpriteFont _skillPointFnt;
    private LAPPlusSkillBt[] _plusSkillBtArr;
    private LAPSkillBt[] _skillBtArr;

    private GameObject _ruSureSetGObj;
    private GameObject _loadingGObj;
    private GameObject _loadingIcon;
    private GameObject _infoSetGObj;
    private GameObject _bonusSkillPlusObj;
    private LAPConfirmPopup _confirmCo;
    private LAPConfirmPopup _upgradeConfirm;
    private PurchaseSuccessPopup _purchaseSuccessPopup;
    private LAPSkillPackPopup _skillpackPopup;
    /// <summary>
    /// Index 0 to 4 to slot button; _slotItemBtToNumDic below is its inverse and _numSlotToBoolDic
    /// marks which indexes are taken.
    /// </summary>
    private Dictionary<int, LAPSlotItemBt> _numToSlotItemBtDic = new Dictionary<int, LAPSlotItemBt>();
    private Dictionary<int, bool> _numSlotToBoolDic = new Dictionary<int, bool>();
    /// <summary>
    /// Skill name to the slot button holding it; unequipping sets the value to null and leaves the
    /// key in place.
    /// </summary>
    private Dictionary<string, LAPSlotItemBt> _nameSkillToSlotItemBtDic = new Dictionary<string, LAPSlotItemBt>();
    private Dictionary<LAPSlotItemBt, int> _slotItemBtToNumDic = new Dictionary<LAPSlotItemBt, int>();
    private Dictionary<string, LAPSkillBt> _nameSkillToSkillBt = new Dictionary<string, LAPSkillBt>();

    /// <summary>
    /// GameObject.Find only returns active objects, so these are fetched here while still active;
    /// _loadingIcon is hidden in Start.
    /// </summary>
    private void Awake() {
        _plusSkillBtArr = GameObject.Find("SelectSkillScreen").GetComponentsInChildren<LAPPlusSkillBt>();
        _skillpackPopup = GameObject.Find("SkillPackGroupPF").GetComponent<LAPSkillPackPopup>();
        _loadingIcon = GameObject.Find("loadingUi");

    }

    private void Start() {
        Singleton<LAPMainControl>.instance.googleTrack("SelectSkillScreen");
        Singleton<LATutorial>.instance.checkShowNewTutorial();

        _loadingIcon.SetActive(false);
        Singleton<LAPScreenControl>.instance.isLoading = false;

        Singleton<LAPPlayerInfo>.instance.resetSkillList();
        
        // Each popup is found before being deactivated, because Find could not locate it once
        // inactive.
        _ruSureSetGObj = GameObject.Find("areyouSureSetGroup");
        _confirmCo = _ruSureSetGObj.GetComponent<LAPConfirmPopup>();
        _ruSureSetGObj.SetActive(false);

        _upgradeConfirm = GameObject.Find("confirmPopupPf").GetComponent<LAPConfirmPopup>();
        _upgradeConfirm.gameObject.SetActive(false);

        _bonusSkillPlusObj = GameObject.Find("plusBonusSkillBt");

        if (_skillpackPopup) {
            _skillpackPopup.gameObject.SetActive(false);
        }


        _loadingGObj = GameObject.Find("loadingGroup");
        _loadingGObj.SetActive(false);

        _infoSetGObj = GameObject.Find("InfoSetGroup");
        _infoSetGObj.SetActive(false);

        _purchaseSuccessPopup = GameObject.Find("PurchaseSuccessPF").GetComponent<PurchaseSuccessPopup>();
        _purchaseSuccessPopup.gameObject.SetActive(false);

        Singleton<LAPSoundController>.instance.chageToNormalBGM();

        // Scene names slotItemBt1 to slotItemBt5 map to indexes 0 to 4.
        _numToSlotItemBtDic[0] = GameObject.Find("slotItemBt1").GetComponent<LAPSlotItemBt>();
        _numToSlotItemBtDic[1] = GameObject.Find("slotItemBt2").GetComponent<LAPSlotItemBt>();
        _numToSlotItemBtDic[2] = GameObject.Find("slotItemBt3").GetComponent<LAPSlotItemBt>();
        _numToSlotItemBtDic[3] = GameObject.Find("slotItemBt4").GetComponent<LAPSlotItemBt>();
        _numToSlotItemBtDic[4] = GameObject.Find("slotItemBt5").GetComponent<LAPSlotItemBt>();

        _slotItemBtToNumDic[_numToSlotItemBtDic[0]] = 0;
        _slotItemBtToNumDic[_numToSlotItemBtDic[1]] = 1;
        _slotItemBtToNumDic[_numToSlotItemBtDic[2]] = 2;
        _slotItemBtToNumDic[_numToSlotItemBtDic[3]] = 3;
        _slotItemBtToNumDic[_numToSlotItemBtDic[4]] = 4;

        _numSlotToBoolDic[0] = false;
        _numSlotToBoolDic[1] = false;
        _numSlotToBoolDic[2] = false;
        _numSlotToBoolDic[3] = false;
        _numSlotToBoolDic[4] = false;

        _nameSkillToSkillBt[LAPPlayerInfo.BOMBSKILL] = GameObject.Find("bombSkillBt").GetComponent<LAPSkillBt>();
        _nameSkillToSkillBt[LAPPlayerInfo.COMBOSKILL] = GameObject.Find("comboSkillBt").GetComponent<LAPSkillBt>();
        _nameSkillToSkillBt[LAPPlayerInfo.SORTCOLORSKILL] = GameObject.Find("sortColorSkillBt").GetComponent<LAPSkillBt>();
        _nameSkillToSkillBt[LAPPlayerInfo.TIMESKILL] = GameObject.Find("timeSkillBt").GetComponent<LAPSkillBt>();
        _nameSkillToSkillBt[LAPPlayerInfo.UPGRADEUFOSKILL] = GameObject.Find("upgradeUFOSkillBt").GetComponent<LAPSkillBt>();

        _skillBtArr = GameObject.Find("SelectSkillScreen").GetComponentsInChildren<LAPSkillBt>();

        _skillPointFnt = GameObject.Find("skillPointFnt").GetComponent<exSpriteFont>();

        updateSkillPointText();

        // Subscribed after the first refresh so later skill point changes redraw the text and
        // buttons.
        Singleton<LAPPlayerInfo>.instance.onSkillPoint += updateSkillPointText;

    }


    /// <summary>
    /// A plus button shows only while its level is below MAX_SKILLPOINT, and all are hidden when no
    /// points remain. For example, a level below the maximum with 0 points still ends up hidden.
    /// </summary>
    public void updateSkillPointText() {
        foreach (LAPPlusSkillBt item in _plusSkillBtArr) {
            item.updateSkillText();
            if (item.level < LAPSetting.MAX_SKILLPOINT) {
                item.gameObject.SetActive(true);
            }
            else {
                item.gameObject.SetActive(false);
            }
        }
        _skillPointFnt.text = Singleton<LAPPlayerInfo>.instance.skillPoint + string.Empty;

        if (Singleton<LAPPlayerInfo>.instance.skillPoint == 0) {
            foreach (LAPPlusSkillBt item in _plusSkillBtArr) {
                item.gameObject.SetActive(false);
            }
        }

        // The bonus plus button is hidden at the bonus point maximum, and is never
        // shown again here.
        if ((Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint >= LAPSetting.MAX_BONUS_SKILL_POINT)
             && _bonusSkillPlusObj) {
            _bonusSkillPlusObj.SetActive(false);
        }
    }


    /// <summary>
    /// After the points are reset, every plus button is shown again at level 0 and every skill
    /// button gets its can't-use colour.
    /// </summary>
    public void resetSkillPoint() {
        Singleton<LAPPlayerInfo>.instance.resetSkillpoint(true);
        foreach (LAPPlusSkillBt item in _plusSkillBtArr) {
            item.gameObject.SetActive(true);
            item.level = 0;
        }

        foreach (LAPSkillBt item in _skillBtArr) {
            item.setColorCantUseBT();
        }

    }

    /// <summary>
    /// setSkillUse is called first on both paths, when equipping and when unequipping.
    /// </summary>
    public void setSlotItem(string skillStr) {
        Singleton<LAPPlayerInfo>.instance.setSkillUse(skillStr);

        // A skill counts as equipped only when it has a key and a non-null slot button.
        if ((_nameSkillToSlotItemBtDic.ContainsKey(skillStr) == true)
            && (_nameSkillToSlotItemBtDic[skillStr] != null )) {
            _nameSkillToSlotItemBtDic[skillStr].setSlotItem(string.Empty);
            // The slot is freed through the inverse map from button back to index.
            _numSlotToBoolDic[_slotItemBtToNumDic[_nameSkillToSlotItemBtDic[skillStr]]] = false;
            _nameSkillToSlotItemBtDic[skillStr] = null;
            if ((_nameSkillToSkillBt.ContainsKey(skillStr) == true)) {
                _nameSkillToSkillBt[skillStr].deSelected();
                Singleton<LAPBuySkill>.instance.repay(Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(skillStr));
            }
        } else if (_numSlotToBoolDic[0] == false) {
            _numToSlotItemBtDic[0].setSlotItem(skillStr);
            _nameSkillToSlotItemBtDic[skillStr] = _numToSlotItemBtDic[0];
            _numSlotToBoolDic[0] = true;
        } else if (_numSlotToBoolDic[1] == false) {
            _numToSlotItemBtDic[1].setSlotItem(skillStr);
            _nameSkillToSlotItemBtDic[skillStr] = _numToSlotItemBtDic[1];
            _numSlotToBoolDic[1] = true;
        } else if (_numSlotToBoolDic[2] == false) {
            _numToSlotItemBtDic[2].setSlotItem(skillStr);
            _nameSkillToSlotItemBtDic[skillStr] = _numToSlotItemBtDic[2];
            _numSlotToBoolDic[2] = true;
        } else if (_numSlotToBoolDic[3] == false) {
            _numToSlotItemBtDic[3].setSlotItem(skillStr);
            _nameSkillToSlotItemBtDic[skillStr] = _numToSlotItemBtDic[3];
            _numSlotToBoolDic[3] = true;
        } else {
            // Example: slots 0 to 3 are full and slot 4 holds D, so choosing E deselects D, calls
            // setSkillUse for D, nulls D's mapping and puts E in slot 4.
            if (_numToSlotItemBtDic[4].skillStr != string.Empty) {
                string displacedSkillStr = _numToSlotItemBtDic[4].skillStr;
                _nameSkillToSlotItemBtDic[displacedSkillStr] = null;
                _nameSkillToSkillBt[displacedSkillStr].deSelected();
                Singleton<LAPPlayerInfo>.instance.setSkillUse(displacedSkillStr);
            }
            _numToSlotItemBtDic[4].setSlotItem(skillStr);
            _nameSkillToSlotItemBtDic[skillStr] = _numToSlotItemBtDic[4];
            _numSlotToBoolDic[4] = true;
        }

    }

    public void showRefreshSkillG() {
        Singleton<LAPUpMain>.instance.disableAllBt();
        _ruSureSetGObj.SetActive(true);
        _confirmCo.findSetObj();
    }

    /// <summary>
    /// The delay lets the hide routine play before the group is deactivated and buttons come back.
    /// </summary>
    public void hideRefreshSkillG() {
        _confirmCo.hideSetObj();
        Invoke("invokeHideRefreshSkillG", 0.6f);
    }

    private void invokeHideRefreshSkillG() {
        Singleton<LAPUpMain>.instance.enableAllBt();
        _ruSureSetGObj.SetActive(false);
    }

    /// <summary>
    /// Same as hideRefreshSkillG but leaves LAPUpMain's buttons disabled.
    /// </summary>
    public void hideRefreshSkillNoEnable() {
        _confirmCo.hideSetObj();
        Invoke("invokeHideRefreshSkillNoEnable", 0.6f);
    }

    private void invokeHideRefreshSkillNoEnable() {
        _ruSureSetGObj.SetActive(false);
    }

    public void showUpgradeConfirmG(string skillSlug) {
        Singleton<LAPUpMain>.instance.disableAllBt();
        _upgradeConfirm.gameObject.SetActive(true);
        _upgradeConfirm.findSetObj();
        _upgradeConfirm.setPopup(skillSlug);
    }

    public void hideUpgradeConfirmG() {
        _upgradeConfirm.hideSetObj();
        Invoke("invokeHideUpgradeConfirmG", 0.5f);
    }

    private void invokeHideUpgradeConfirmG() {
        Singleton<LAPUpMain>.instance.enableAllBt();
        _upgradeConfirm.gameObject.SetActive(false);
    }

    public void showSkillPackPopup() {
        Singleton<LAPUpMain>.instance.disableAllBt();
        _skillpackPopup.gameObject.SetActive(true);
        _skillpackPopup.findSetObj();
        _skillpackPopup.setPopup();
    }
    /// <summary>
    /// enableAllBT picks which delayed handler runs, with or without re-enabling LAPUpMain's
    /// buttons.
    /// </summary>
    public void hideSkillPackPopup(bool enableAllBT) {
        _skillpackPopup.hideSetObj();
        if (enableAllBT == true) {
            Invoke("invokeHideSkillPackPopup", 0.5f);
        } else {
            Invoke("invokeHideSkillPackPopupNoEnableBt", 0.5f);
        }
    }

    private void invokeHideSkillPackPopupNoEnableBt() {
        _skillpackPopup.gameObject.SetActive(false);
    }

    private void invokeHideSkillPackPopup() {
        Singleton<LAPUpMain>.instance.enableAllBt();
        _skillpackPopup.gameObject.SetActive(false);
    }
    /// <summary>
    /// Skills are unequipped, and refunded, before the points are reset.
    /// </summary>
    public void refreshSkill() {
        unequipAllSkill();
        resetSkillPoint();
        hideRefreshSkillG();
    }

    public void showInfoSetG(string skillSlug) {
        Singleton<LAPUpMain>.instance.disableAllBt();
        if (_infoSetGObj != null) {
            _infoSetGObj.SetActive(true);
        }
        Singleton<LAPInfoSkillPopup>.instance.setShow(skillSlug);
    }

    public void hideInfoSetG() {
        Singleton<LAPUpMain>.instance.enableAllBt();
        if (_loadingGObj != null) {
            _infoSetGObj.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the loading group and tips, then switches to the gameplay screen after 5 seconds.
    /// </summary>
    public void showLoadingGAndChangeScreen() {
        if (_loadingGObj != null) {
            _loadingGObj.SetActive(true);
        }
        Singleton<Ads>.instance.setLoadingShowAds(false);
        Singleton<LAPTips>.instance.showTips();
        Invoke("changeScreen", 5f);
    }

    private void changeScreen() {
        Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.GAMEPLAYSCREEN);
    }

    /// <summary>
    /// If the reference is null it looks for "loadIcon" by name, and only logs a warning if that
    /// also fails.
    /// </summary>
    public void ShowLoadingIcon() {
        if (_loadingIcon == null) {
            _loadingIcon = GameObject.Find("loadIcon");
        }
        if (_loadingIcon != null) {
            _loadingIcon.SetActive(true);
        }
        else {
            Debug.LogWarning("_loadingIcon is null");
        }

    }

    public void HideLoadingIcon() {
        // Unity's bool conversion also treats a destroyed object as missing here.
        if (!_loadingIcon) {
            _loadingIcon = GameObject.Find("loadIcon");
        }
        if (_loadingIcon != null) {
            _loadingIcon.SetActive(false);
        }
        else {
            Debug.LogWarning("_loadingIcon is null");
        }
    }

    public void ShowBuySuccess() {
        if (_purchaseSuccessPopup != null) {
            _purchaseSuccessPopup.gameObject.SetActive(true);
            _purchaseSuccessPopup.findSetObj();
        }
        else {
            Debug.LogWarning("_purchaseSuccessPopup is null");
        }
    }

    public void HideBuySuccess() {
        // The deactivating handler is scheduled 0.5 seconds ahead, then the hide routine starts.
        Invoke("invokeHideBuySuccess", 0.5f);
        if (_purchaseSuccessPopup != null) {
            _purchaseSuccessPopup.hideSetObj();
        }
        else {
            Debug.LogWarning("_purchaseSuccessPopup is null");
        }
    }

    public void invokeHideBuySuccess() {
        if (Singleton<PopUp>.instance) {
            Singleton<PopUp>.instance.enablePopup();
        }
        if (Singleton<PopUp>.instance) {
            Singleton<PopUp>.instance.enablePopup();
        }
        if (Singleton<PopUp>.instance) {
            Singleton<PopUp>.instance.enablePopup();
        }
        Singleton<LAPUpMain>.instance.enableAllBt();
    }

    /// <summary>
    /// Acts only when the skill is in skillUseList; the slot is cleared, the skill button
    /// deselected and the skill's level refunded through repay.
    /// </summary>
    public void unequipSkill(string skillStr) {
        if (Singleton<LAPPlayerInfo>.instance.skillUseList.Contains(skillStr)) {
            Singleton<LAPPlayerInfo>.instance.setSkillUse(skillStr);
            _nameSkillToSlotItemBtDic[skillStr].setSlotItem(string.Empty);
            _numSlotToBoolDic[_slotItemBtToNumDic[_nameSkillToSlotItemBtDic[skillStr]]] = false;
            _nameSkillToSlotItemBtDic[skillStr] = null;
            _nameSkillToSkillBt[skillStr].deSelected();

            Singleton<LAPBuySkill>.instance.repay(Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(skillStr));
        }
        else {
            Debug.Log("can't unequip skill. no [" + skillStr + "] equiped" );
        }
    }

    /// <summary>
    /// Each of the five skills is tried; ones not equipped only log a message.
    /// </summary>
    public void unequipAllSkill () {
        unequipSkill(LAPPlayerInfo.BOMBSKILL);
        unequipSkill(LAPPlayerInfo.COMBOSKILL);
        unequipSkill(LAPPlayerInfo.SORTCOLORSKILL);
        unequipSkill(LAPPlayerInfo.UPGRADEUFOSKILL);
        unequipSkill(LAPPlayerInfo.TIMESKILL);
    }

    /// <summary>
    /// The skill is unequipped and refunded before its level rises, then the points are redrawn and
    /// the confirm popup closed.
    /// </summary>
    public void upgradeSkill(string skillStr) {
        unequipSkill(skillStr);
        Singleton<LAPPlayerInfo>.instance.plusLevelSkill(skillStr);
        updateSkillPointText();
        hideUpgradeConfirmG();
    }

    /// <summary>
    /// Disables mouse input on every empty slot from 0 to 4 and leaves filled slots as they are.
    /// </summary>
    public void checkEquipSlotBt () {
        for (int i = 0; i < 5; i++) {
            if ( _numSlotToBoolDic.ContainsKey(i) && _numSlotToBoolDic[i] == false) {
                _numToSlotItemBtDic[i].disableMouse();
            }

        }


    }



}
