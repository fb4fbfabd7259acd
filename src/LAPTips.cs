/*
 * Shows a randomly chosen gameplay hint on a tip panel. The constructor fills a fixed list of
 * hints. showTips finds or creates the panel, picks a hint and writes it with a "Tips: " prefix.
 * It then moves the panel and sizes its background to the hint's line count.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPTips : Singleton<LAPTips> {
	

	
	public GameObject tipsPF;
	private GameObject _tipsObj;
	private exSpriteFont _tipsSpr;
	private exSprite _tipsBg;
	
	private string _showingTip;
	private List<string> _tipsList;

	/// <summary>
	/// TIP_POS_Y is the panel y for a tip with TIP_LINE_MAX lines; shorter tips are placed higher.
	/// </summary>
	private readonly float TIP_POS_Y ;
	private readonly int TIP_LINE_MAX ;
	
	
	public LAPTips()
	{
		TIP_POS_Y = 395;
		
		TIP_LINE_MAX = 3;
		
		
		_showingTip = string.Empty; 
		
		List<string> tempTips = new List<string>();
		tempTips.Add("Make more combo for higher score.");
		tempTips.Add("Upgrade skills and equip them\nto get higher score.");
		tempTips.Add("You will get double score in \nSpace Combo Time.");
		tempTips.Add("Higher skill will make game \nmore fun and give you more score");
		tempTips.Add("You can ask for hearts and\nsend hearts to your friends\nfor free!!");
		tempTips.Add("You can reset skill and gain\nall your skill points again\nto find your best skill set.");
		tempTips.Add("Keep destroying bubbles\nand don't lost your combo\nto get higher score.");
		tempTips.Add("Use skill to gain more score");
		tempTips.Add("Choose what skill you want\nto upgrade wisely.");
		tempTips.Add("Destroy bubbles by tapping\non it. The more bubbles destroy\nthe more score you gain!!");
		tempTips.Add("With higher level you will\ngain skill points to upgrade\nyou skill set.");
		tempTips.Add("You can earn free " + LAPSetting.INVITE_CRYSTAL_BONUS + "\nGems by inviting Your Friend.");
		
		
		
		_tipsList = tempTips;
	}
	
	private void randomTips()
	{
		int tipsIndex = -1;
		// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
		// Count - 1; with an empty list it returns 0, the bounds check fails and the previous tip
		// stays.
		tipsIndex = Random.Range(0, _tipsList.Count);
		
		if(tipsIndex != -1 && _tipsList.Count > tipsIndex)
		{
			_showingTip = _tipsList[tipsIndex];
		}
	}
	
	public void showTips()
	{
		findTipObjIns();
		if(_tipsSpr == null)
		{
			return;
		}
		
		
		randomTips();
		if(_showingTip.Length > 0)
		{
			_tipsSpr.text = "Tips: " + _showingTip;
			
			string[] lineArr = _showingTip.Split(new char[] {'\n'});
			
			// Each line a tip differs from three moves it up by 20, so a one-line tip sits at 395
			// + 2 * 20 = 435; because of Abs, a four-line tip also moves up, to 415.
			float currY = TIP_POS_Y + Mathf.Abs(TIP_LINE_MAX - lineArr.Length) * 20;	// move forward when tip have less line.
			_tipsObj.transform.position = new Vector3(0, currY, - 10);
			
			
			// The background height scales by 0.08 per line and its center drops by 10 per line;
			// three lines give scale y 0.24 at local y -35.
			_tipsBg.scale = new Vector2(2f, 0.08f * lineArr.Length);
			_tipsBg.transform.localPosition = new Vector3(0, -5 - 10 * lineArr.Length, 0.1f);
			
			
		}
	}
	

	
	/// <summary>
	/// Reuses a panel clone found by name, and otherwise instantiates the prefab at TIP_POS_Y. The
	/// text sprite and the background, found by the global name tipsBg, are looked up only while
	/// still unset.
	/// </summary>
	private void findTipObjIns()
	{
		if(_tipsObj == null)
		{
			_tipsObj = GameObject.Find("tipsPF(Clone)");
		}
		
		if (_tipsObj == null)
		{
			_tipsObj = Instantiate(tipsPF,new Vector3(0,TIP_POS_Y, - 10), Quaternion.identity)as GameObject;
		}
		
		
		// Find textField.
		if(_tipsSpr == null && _tipsObj != null)
		{
			_tipsSpr = _tipsObj.GetComponentInChildren<exSpriteFont>();
		}
		
		if(_tipsBg == null)
		{
			_tipsBg = GameObject.Find("tipsBg").GetComponent<exSprite>();
		}
	}
	
	
}
