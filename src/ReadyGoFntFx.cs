/*
 * Plays the ready/go text animation and, after a countdown of MAXDELAY frames, calls
 * DiamondControl.setToStart. Each showReady call restarts the countdown and sets timeScale to 1.
 */
using UnityEngine;

public class ReadyGoFntFx : Singleton<ReadyGoFntFx> {
	
	private static readonly int MAXDELAY = 60;
		
	private GameObject _textSprFnt;
	private int _delayToStart = MAXDELAY;
	
	void Start()
	{
		showReady();
	}
	
	public void showReady()
	{
		
		_delayToStart = MAXDELAY;
		
		
		if(_textSprFnt == null)
		{
			_textSprFnt = GameObject.Find("readyGoG");
		}
		
		if(_textSprFnt != null)
		{
			if(_textSprFnt.animation != null)
			{
				_textSprFnt.animation.Play("readyGo");
			}
		}
		
		Time.timeScale = 1;
		
	}
		
	void Update()
	{
	
		// The counter runs from 60 down to 0 and stops at -1, so setToStart runs once, on the 60th
		// Update after showReady.
		if(_delayToStart >= 0)
		{
			_delayToStart--;
		}
		
		
		if(_delayToStart == 0)
		{
			Singleton<DiamondControl>.instance.setToStart();
		}
	}
	
	
	
	
}
