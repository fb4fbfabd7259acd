/*
 * Fills a level-up popup. It finds its child fonts and sprite animations by name on first use,
 * then shows the displayed level, the crystal bonus from lastBonusLvUp, and one of two things: a
 * star bonus of one when the displayed level is a multiple of five, or otherwise the next star
 * milestone, which is hidden once MAX_LV is reached.
 */
using UnityEngine;

public class LAPLVUpPopup : Singleton<LAPLVUpPopup> 
{
    #region Game Object Property
	private exSpriteFont _lvFnt;
	private exSpriteFont _bonusFnt;
	private exSpriteFont _starBonusFnt;
	private exSpriteFont _nextStarFnt;
	private exSpriteFont _nextStarLvFnt;

	private exSpriteAnimation _bonusIconSprAnim;
	private exSpriteAnimation _starIconSprAnim;
	private exSpriteAnimation _nextStarIconSprAnim;
	
    #endregion

    public void setLv()
	{
		if(!_lvFnt)
		{
			_lvFnt = transform.Find("lvFnt").GetComponent<exSpriteFont>();
		}
		if(!_bonusFnt)
		{
			_bonusFnt = transform.Find("bonusFnt").GetComponent<exSpriteFont>();
		}
		if(!_bonusIconSprAnim)
		{
			_bonusIconSprAnim = transform.Find("iconSprAnim").GetComponent<exSpriteAnimation>();
		}
		
		if(!_starBonusFnt)
		{
			_starBonusFnt = transform.Find("starBonusFnt").GetComponent<exSpriteFont>();
		}
		if(!_starIconSprAnim)
		{
			_starIconSprAnim = transform.Find("starIconSprAnim").GetComponent<exSpriteAnimation>();
		}
		if(!_nextStarFnt)
		{
			_nextStarFnt = transform.Find("nextStarFnt").GetComponent<exSpriteFont>();
		}
		if(!_nextStarLvFnt)
		{
			_nextStarLvFnt = transform.Find("nextStarLvFnt").GetComponent<exSpriteFont>();
		}
		if(!_nextStarIconSprAnim)
		{
			_nextStarIconSprAnim = transform.Find("nextStarIconSprAnim").GetComponent<exSpriteAnimation>();
		}
		
		// The multiple-of-five test uses this displayed value, which includes START_LV, while the
		// next-milestone sum below uses the raw level.
		int playerLevel = LAPPlayerInfo.instance.level + LAPSetting.START_LV;
		_lvFnt.text = "Lv " + playerLevel;

		if(playerLevel%5 != 0) 	// emphasize crystal gift, when show It will changing
		{
			_starBonusFnt.gameObject.SetActive(false);
			_starIconSprAnim.gameObject.SetActive(false);
			
			_bonusFnt.text = "+  " + LAPPlayerInfo.instance.lastBonusLvUp;
			showCrystalIcon(LAPPlayerInfo.instance.lastBonusLvUp);
			// From MAX_LV upward, the next-star font, level and icon are all hidden.
			if(LAPPlayerInfo.instance.level < LAPSetting.MAX_LV) 
			{
				// *5 or /5 = show round number( if LV = 17 /5 = 3.4 but int = 3)
				int next = (LAPPlayerInfo.instance.level/5*5) + 5;
				_nextStarLvFnt.text = next.ToString();
				_nextStarFnt.gameObject.SetActive(true);
				_nextStarLvFnt.gameObject.SetActive(true);
				_nextStarIconSprAnim.gameObject.SetActive(true);
			}else
			{
				_nextStarFnt.gameObject.SetActive(false);
				_nextStarLvFnt.gameObject.SetActive(false);
				_nextStarIconSprAnim.gameObject.SetActive(false);
			}
			_starIconSprAnim.Play("StarIcon");
		}else
		{
			_bonusFnt.text = "+  " + LAPPlayerInfo.instance.lastBonusLvUp;
			showCrystalIcon(LAPPlayerInfo.instance.lastBonusLvUp);
			_starBonusFnt.gameObject.SetActive(true);
			_starIconSprAnim.gameObject.SetActive(true);
			_starBonusFnt.text = "+  " + 1;				// star + 1 when lv % 5 == 0
			_starIconSprAnim.Play("StarIcon");
			_nextStarFnt.gameObject.SetActive(false);
			_nextStarLvFnt.gameObject.SetActive(false);
			_nextStarIconSprAnim.gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Shifts the crystal icon left for wider numbers: 100 to 999 puts it at x -95, and 1000 or
	/// more at -111. Below 100 its position is left as it is before the animation plays.
	/// </summary>
	private void showCrystalIcon(int crystal)
	{
		if(crystal >= 100 && crystal < 1000)   	// position for 3 digit num  (July 23)
		{
			_bonusIconSprAnim.transform.position = new Vector3(-95f, _bonusIconSprAnim.transform.position.y, _bonusIconSprAnim.transform.position.z);
		}else if(crystal >= 1000)				// position for 4 digit num  (July 23) = 4x(digit width) + dist width(-4)
		{
			_bonusIconSprAnim.transform.position = new Vector3(-95f - 16, _bonusIconSprAnim.transform.position.y, _bonusIconSprAnim.transform.position.z);
		}
		_bonusIconSprAnim.Play("CrystalIcon");
	}

}
