/*
 * Runs the top status bar of a screen: level, crystals, the experience bar, heart icons with a
 * refill countdown, and a mail counter. It also opens and closes the option, message,
 * crystal-shop, request-heart and credit popups. Start caches every object by name, hides the
 * popups, draws the current values, and subscribes to LAPPlayerInfo and LAPAppRequestsController
 * events so the display follows later changes. Opening a popup locks this bar's buttons and the
 * current screen's buttons through disableAllBt. Each hide method starts the popup's 0.5 s
 * slide-out and, after the same delay, unlocks the buttons and deactivates the popup object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPUpMain : Singleton<LAPUpMain> {
	/// <summary>
	/// Buttons under this bar, collected once in Start. _btScreenArr holds the current screen's
	/// buttons and stays null on screens other than ranking and skill select.
	/// </summary>
	Button[] _btArr;
	Button[] _btScreenArr;
	
	exSpriteFont _timeCountHeartSprFnt;
	exSpriteFont _lvSprFnt;
	exSpriteFont _crystalSprFnt;

	Transform[] _heartSetGArr;
	UIEXP _uiExp;

	GameObject _optionGObj;
	GameObject _msgGObj;
	GameObject _purchaseCrystalGObj;
	GameObject _creditGObj;
	GameObject _requestHeartGObj;
	GameObject _lvMaxObj;

	LAPMessagePopUp _msgPopup;

	exSpriteAnimation _charOptionIconSprAnim;
	LAPOptionPopup _optionCo;
	LAPPurchaseCrystalPopup _purchaseCrystalCo;
	LAPReqHeartPopup _reqHeartCo;


	/// <summary>
	/// Animations of the hearts currently shown. Hearts are removed from the top and added back
	/// from the top, so the list stays in ascending heart order and its last item is the highest
	/// full heart, which removeHeart uses.
	/// </summary>
	List<exSpriteAnimation> _hasHeartList = new List<exSpriteAnimation>();
	string _countMinuteStr = string.Empty;
	string _countSecondStr = string.Empty;

	//slot mail
	GameObject _slotMailSetObj;
	exSpriteFont _slotMailTextSprFnt;

	bool _isEnableMain = true;

	/// <summary>
	/// Order matters: lvMaxObj is found and hidden before setlvSprFnt, which may switch it back on
	/// at max level. The fonts and heart transforms must also be cached before onAddHeart and
	/// onTimeHeart draw them.
	/// </summary>
	void Start () {
		//option popup
		_optionGObj = GameObject.Find("OptionGroup");
		_optionCo = _optionGObj.GetComponent<LAPOptionPopup>();
		_charOptionIconSprAnim = _optionGObj.transform.Find("optionSet").Find("charOptionIcon").GetComponent<exSpriteAnimation>();
		_charOptionIconSprAnim.Stop();
		_optionGObj.SetActive(false);

		//message popup
		_msgGObj = GameObject.Find("MessageGroupPF");
		_msgPopup = _msgGObj.GetComponent<LAPMessagePopUp>();
		_msgGObj.SetActive(false);

		//purchase crystal popup
		_purchaseCrystalGObj = GameObject.Find("PurchaseCrystalGroup");
		_purchaseCrystalCo = _purchaseCrystalGObj.GetComponent<LAPPurchaseCrystalPopup>();
		if(_purchaseCrystalGObj)
		{
			_purchaseCrystalGObj.SetActive(false);
		}

		//credit
		_creditGObj = GameObject.Find("CreditGroupPF");
		if(_creditGObj)
		{
			_creditGObj.SetActive(false);
		}

		//lv max
		_lvMaxObj = GameObject.Find("lvMaxFnt");
		if(_lvMaxObj)
		{
			_lvMaxObj.SetActive(false);
		}

		//request heart popup
		_requestHeartGObj = GameObject.Find("RequestHeartGroupPF");
		_reqHeartCo = _requestHeartGObj.GetComponent<LAPReqHeartPopup>();
		if(_requestHeartGObj)
		{
			_requestHeartGObj.SetActive(false);
		}
	
		// Without includeInactive, GetComponentsInChildren skips inactive children, so buttons
		// under objects inactive at this moment are not collected.
		_btArr = GetComponentsInChildren<Button>();

		_lvSprFnt = transform.Find("lvFnt").GetComponent<exSpriteFont>();
		_crystalSprFnt = transform.Find("crystalFnt").GetComponent<exSpriteFont>();

		_uiExp = GameObject.Find("lvTotalBar").GetComponent<UIEXP>();
		setlvSprFnt();

		// The result includes heartSetGroup's own Transform at index 0, which is why onAddHeart
		// walks indices 1 to 5.
		_heartSetGArr = GameObject.Find("heartSetGroup").GetComponentsInChildren<Transform>();
		_timeCountHeartSprFnt = transform.Find("timeCountHeart").GetComponent<exSpriteFont>();
		onAddHeart();
		onTimeHeart();
		
		Singleton<LAPPlayerInfo>.instance.onAddHeart += onAddHeart;
		Singleton<LAPPlayerInfo>.instance.onTimeHeart += onTimeHeart;
		Singleton<LAPPlayerInfo>.instance.onAddCrystal += onAddCrystal;

		//pass the pagers
		if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN)
		{
			_btScreenArr = GameObject.Find("rankingScreenSet").GetComponentsInChildren<Button>();
		}
		else if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN)
		{
			_btScreenArr = GameObject.Find("SelectSkillScreen").GetComponentsInChildren<Button>();
		}

		//slot mail
		_slotMailSetObj = transform.Find("SlotMailSet").gameObject;
		onAddTextSlotMail();
		Singleton<LAPAppRequestsController>.instance.onAddAppReqIdSend += onAddTextSlotMail;
		
		_isEnableMain = true;
	}

	/// <summary>
	/// Shows the mail badge with the number of pending app request ids, or hides it when that list
	/// is empty. It runs once from Start and again on each onAddAppReqIdSend event.
	/// </summary>
	void onAddTextSlotMail()
	{
		if(!_slotMailTextSprFnt)
		{
			_slotMailTextSprFnt = _slotMailSetObj.transform.Find("mailFnt").GetComponent<exSpriteFont>();
		}
		if(Singleton<LAPAppRequestsController>.instance.appReqIdList.Count > 0)
		{
			_slotMailSetObj.SetActive(true);
			_slotMailTextSprFnt.text = Singleton<LAPAppRequestsController>.instance.appReqIdList.Count+string.Empty;
		}
		else
		{
			_slotMailSetObj.SetActive(false);
		}
	}

	void onAddCrystal()
	{
		_crystalSprFnt.text = Singleton<LAPPlayerInfo>.instance.myCrystal+string.Empty;
	}

	public void setlvSprFnt()
	{
		// The displayed level is the stored level plus LAPSetting.START_LV, so the shown number is
		// offset from the stored value.
		_lvSprFnt.text = (Singleton<LAPPlayerInfo>.instance.level + LAPSetting.START_LV)+string.Empty;
		_crystalSprFnt.text = Singleton<LAPPlayerInfo>.instance.myCrystal+string.Empty;
		_uiExp.setSprProgress();
		// The max-level label is only switched on here, never off.
		if(Singleton<LAPPlayerInfo>.instance.level >= LAPSetting.MAX_LV)
		{
			_lvMaxObj.SetActive(true);
		}
	}
	
	void onTimeHeart()
	{
		// Each shown value is one less than its stored counter, padded to two digits; for example,
		// 5 minutes and 30 seconds show "04:29".
		_countMinuteStr = (Singleton<LAPPlayerInfo>.instance.countTimeMinuteToAddHeart-1).ToString("00");
		_countSecondStr = (Singleton<LAPPlayerInfo>.instance.countTimeSecondToAddHeart-1).ToString("00");
		_timeCountHeartSprFnt.text = _countMinuteStr+":"+_countSecondStr;
		if(Singleton<LAPPlayerInfo>.instance.isMaxHeart)
		{
			_timeCountHeartSprFnt.text = "max";
		}
	}

	void onAddHeart()
	{
		// Heart i is shown when i <= heartCount, so a heartCount of 3 shows hearts 1 to 3 and
		// hides 4 and 5. Any count above 5 shows all five.
		for(int i=1; i<6; i++)
		{
			exSpriteAnimation heartSprAnim = _heartSetGArr[i].GetComponent<exSpriteAnimation>();
			if(i <= Singleton<LAPPlayerInfo>.instance.heartCount)
			{
				_heartSetGArr[i].renderer.enabled = true;
				if(heartSprAnim && !_hasHeartList.Contains(heartSprAnim))
				{
					_hasHeartList.Add(heartSprAnim);
				}
			}
			else
			{
				_heartSetGArr[i].renderer.enabled = false;
				if(heartSprAnim && _hasHeartList.Contains(heartSprAnim))
				{
					_hasHeartList.Remove(heartSprAnim);
				}
			}
		}
		// The "max" label is driven by maxHeart, not by the five icons, so a maxHeart below 5 can
		// show "max" while icons are still hidden.
		if(Singleton<LAPPlayerInfo>.instance.heartCount >= Singleton<LAPPlayerInfo>.instance.maxHeart)
		{
			_timeCountHeartSprFnt.text = "max";
		}
	}

	/// <summary>
	/// Spends a heart: it locks all buttons, plays the highest full heart's animation, and 0.3 s
	/// later decrements heartCount and calls SelectSkillScreen.showLoadingGAndChangeScreen. With no
	/// hearts shown it returns right after locking, so neither the decrement nor the screen change
	/// happens.
	/// </summary>
	public void removeHeart()
	{
		disableAllBt();
		if(_hasHeartList.Count == 0)
		{
			return;
		}
		int lastHeartIndex = _hasHeartList.Count-1;
		if(_hasHeartList.Count > lastHeartIndex && lastHeartIndex >= 0)
		{
			exSpriteAnimation lastHeartSprAnim = _hasHeartList[lastHeartIndex];
			if(lastHeartSprAnim != null)
			{
				lastHeartSprAnim.PlayDefault();
			}
		}
		Invoke("removeHeartCount", 0.3f);
	}
	void removeHeartCount()
	{
		Singleton<LAPPlayerInfo>.instance.heartCount--;
		Singleton<SelectSkillScreen>.instance.showLoadingGAndChangeScreen();
	}

	public void showOptionG()
	{
		_optionGObj.SetActive(true);
		_optionCo.findSetObj();
		_optionCo.showblackAlpha();
		_charOptionIconSprAnim.PlayDefault();
		disableAllBt();
	}
	/// <summary>
	/// Hiding takes two steps. hideSetObj starts a 0.5 s slide back and the overlay fade, and
	/// invokeHideOptionG waits the same 0.5 s before unlocking and deactivating, so the slide is
	/// not cut short. The other hide methods follow the same pattern.
	/// </summary>
	public void hideOptionG()
	{
		_charOptionIconSprAnim.Stop();
		_optionCo.hideSetObj();
		Invoke("invokeHideOptionG", 0.5f);
	}
	void invokeHideOptionG()
	{
		enableAllBt();
		_optionGObj.SetActive(false);
	}

	public void showMsgG()
	{
		_msgGObj.SetActive(true);
		// App requests are re-checked only when the request list has finished loading and the user
		// is logged in.
		if(Singleton<LAPAppRequestsController>.instance.isLoadAppReqFinish && Singleton<LAPFacebook>.instance.isLoggedIn())
		{
			Singleton<LAPFacebook>.instance.callcheckAppreq();
		}
		_msgPopup.findSetObj();
		_msgPopup.showblackAlpha();
		_msgPopup.setShow();
		disableAllBt();
	}
	public void hideMsgG()
	{
		Singleton<LAPFacebook>.instance.resetEvent();
		_msgPopup.hideSetObj();
		_msgPopup.clearAppReqSelectedList();
		Invoke("invokeHideMsgG", 0.5f);
	}
	void invokeHideMsgG()
	{
		enableAllBt();
		_msgGObj.SetActive(false);
	}

	public void showShopCrystalG()
	{
		_purchaseCrystalGObj.SetActive(true);
		_purchaseCrystalCo.findSetObj();
		_purchaseCrystalCo.showblackAlpha();
		disableAllBt();
	}
	public void hideShopCrystalG()
	{
		_purchaseCrystalCo.hideSetObj();
		Invoke("invokeHidePurcCrystalG", 0.5f);
	}
	void invokeHidePurcCrystalG()
	{
		enableAllBt();
		_purchaseCrystalGObj.SetActive(false);
	}

	public void showRequestHeartG()
	{
		
	}
	public void hideRequestHeartG()
	{
		_reqHeartCo.hideSetObj();
		Invoke("invokeHideReqHeartG", 0.5f);
	}
	void invokeHideReqHeartG()
	{
		enableAllBt();
		_requestHeartGObj.SetActive(false);
	}

	/// <summary>
	/// The credit screen is laid over the open option popup. The option popup's buttons and
	/// character icon are disabled rather than the group being closed, and hideCreditG restores
	/// them.
	/// </summary>
	public void showCreditG()
	{
		_optionCo.disablePopup();
		_charOptionIconSprAnim.renderer.enabled = false;
		_creditGObj.SetActive(true);
		Singleton<LAPCreditScreen>.instance.show();
	}
	public void hideCreditG()
	{
		_optionCo.enablePopup();
		_charOptionIconSprAnim.renderer.enabled = true;
		_creditGObj.SetActive(false);
	}

	/// <summary>
	/// False from disableAllBt until the next enableAllBt.
	/// </summary>
	public bool isEnableMain
	{
		get
		{
			return _isEnableMain;
		}
	}

	/// <summary>
	/// Buttons destroyed since they were collected are skipped by the null checks. This also clears
	/// isAvatarRewardEnable, which enableAllBt sets back to true.
	/// </summary>
	public void disableAllBt()
	{
		if(_btArr != null)
		{
			foreach(Button bt in _btArr)
			{
				if(bt != null)
				{
					bt.disableMouse();
				}
			}
		}
		if(_btScreenArr != null)
		{
			foreach(Button bt in _btScreenArr)
			{
				if(bt != null)
				{
					bt.disableMouse();
				}
			}
		}
		_isEnableMain = false;
		Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = false;
	}
	public void enableAllBt()
	{
		if(_btArr != null)
		{
			foreach(Button bt in _btArr)
			{
				if(bt != null)
				{
					bt.enableMouse();
				}
			}
		}
		if(_btScreenArr != null)
		{
			foreach(Button bt in _btScreenArr)
			{
				if(bt != null)
				{
					bt.enableMouse();
				}
			}
		}
		// After the blanket unlock, the skill-select screen re-checks its equip slot buttons.
		if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN)
		{
			Singleton<SelectSkillScreen>.instance.checkEquipSlotBt();
		}
		_isEnableMain = true;
		Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
	}

}
