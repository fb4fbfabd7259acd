/*
 * Draws a combo timer bar whose width is 210 × progress / maxProgress and which turns red at
 * maxProgress. While DiamondControl is enabled, Update shrinks it by the seconds since lastTime.
 * When the width goes negative, progress becomes -1; the next frame resets it to 0, restamps
 * lastTime and calls deleteCombo.
 */
using UnityEngine;

public class UIComboBar : MonoBehaviour {
	float _progress = 0;
	exSprite _spr;
	
	readonly Color BLUECOLOR = new Color(0.16f, 0.74f, 1f, 1f);
	readonly Color REDCOLOR = new Color(1.0f, 0f, 0.26f, 1f);
	
	float _maxWidth = 210;
	float _maxProgress = 5;
	
	float _lastTime;
	float _difTime;
	
	float _tgWidth;
	
	public float progress
	{
		set
		{
			_progress = value;
			setSpr();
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

	public bool isMax()
	{
		return _progress >= _maxProgress;
	}
	
	public float lastTime
	{
		set
		{
			_lastTime = value;
		}
		
		get
		{
			return _lastTime;
		}
	}
	
	public float difTime
	{
		get
		{
			return _difTime;
		}
	}
	
	// Use this for initialization
	void Start () {
		findSpr();
		setSpr();
		if(!_spr)
		{
			Debug.LogError("no spr");
			enabled = false;
		}
	}
	
	void findSpr()
	{
		if(!_spr)
		{
			_spr = GetComponent<exSprite>();
			_spr.color = BLUECOLOR;
		}
	}
	
	// Sets the sprite status
	void setSpr()
	{
		findSpr();

		_tgWidth = _maxWidth * _progress/_maxProgress;
		_spr.width = _tgWidth;
		
		// Only full and zero progress change the colour; values in between keep the last one.
		if(isMax())
		{
			_spr.color = REDCOLOR;
		}
		else if(_progress == 0)
		{
			_spr.color = BLUECOLOR;
		}
	}
	
	void Update () {
		if(!Singleton<DiamondControl>.instance.enable)
		{
			return;
		}

		if(progress > 0)
		{
			_difTime = Time.time-lastTime;

			// For example, with progress 3, max 5 and 1.5 s elapsed, the width is 210 × 1.5 / 5 =
			// 63.
			_tgWidth = _maxWidth * (_progress - _difTime)/_maxProgress;
			if(_spr.width != _tgWidth)
			{
				_spr.width = _tgWidth;
			}
			
			if(_tgWidth < 0)
			{
				progress = -1;
			}
		}
		else if(progress < 0)
		{
			_difTime = 0;
			progress = 0;

			_lastTime = Time.time;
			Singleton<DiamondControl>.instance.deleteCombo();
		}
	}
}
