/*
 * Sizes the experience bar from LAPPlayerInfo: maxProgress is the experience span of the current
 * level, and progress is the part still missing.
 */
using UnityEngine;

public class UIEXP : MonoBehaviour {
	float _progress = 0;
	float _maxProgress = 0;

	exSprite _spr;
	float _tgWidth;
	float _maxWidth = 110;

	public float progress
	{
		set
		{
			// A value above maxProgress is capped, and the width is zeroed; setSprProgress then
			// overwrites that width.
			if(value <= maxProgress)
			{
				_progress = value;
			}
			else if(value > maxProgress)
			{
				_spr.width = 0;
				_progress = maxProgress;
			}
		}
		get
		{
			return _progress;
		}
	}
	
	public float maxProgress
	{
		set
		{
			_maxProgress = value;
		}
		get
		{
			return _maxProgress;
		}
	}

	// Use this for initialization
	void Start () {
		_spr = GetComponent<exSprite>();

		setSprProgress();
	}

	public void setSprProgress()
	{
		maxProgress = Singleton<LAPPlayerInfo>.instance.getexpToNextLv()-Singleton<LAPPlayerInfo>.instance.getexpToLv();
		// For example, a span from 100 to 300 with myExp 250 gives max 200, progress 50 and width
		// 27.5, so the bar shrinks as experience grows.
		progress = maxProgress-(Singleton<LAPPlayerInfo>.instance.myExp-Singleton<LAPPlayerInfo>.instance.getexpToLv());
		
		_tgWidth = _maxWidth * _progress/_maxProgress;
		_spr.width = _tgWidth;

		if(Singleton<LAPPlayerInfo>.instance.level >= LAPSetting.MAX_LV)
		{
			_spr.width = 0;
		}
	}
}
