using UnityEngine;

/// <summary>
/// Popup offering skill packs; both buy buttons are looked up once in Awake so setPopup can hide
/// them before Start runs.
/// </summary>
public class LAPSkillPackPopup : PopUp {
	GameObject _skillPack01BT;
	GameObject _skillPack02BT;
	
	void Awake()
	{
		Transform skillPackSetTr = transform.Find("SkillPackSet");
		_skillPack01BT = skillPackSetTr.Find("Pack01Group").Find("buyBT").gameObject;
		_skillPack02BT = skillPackSetTr.Find("Pack02Group").Find("buyBT").gameObject;
	}

	protected override void Start ()
	{
		base.Start ();
	}

	public void findSetObj()
	{
		if(!_groupObj)
		{
			_groupObj = transform.Find("SkillPackSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}
		showblackAlpha();
	}
	
	public void setPopup()
	{
		// At the maximum of bonus skill points both pack buy buttons are hidden; they are never
		// re-shown here.
		if(Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint >= LAPSetting.MAX_BONUS_SKILL_POINT)
		{
			_skillPack01BT.SetActive(false);
			_skillPack02BT.SetActive(false);
		}
	}
}
