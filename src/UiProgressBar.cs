/*
 * Scales a sprite's width to show progress. The progress setter stores progress, capping it at
 * maxProgress. Each Update then sets the width to the 525-unit full width times progress over
 * maxProgress.
 */
using UnityEngine;

public class UiProgressBar : MonoBehaviour
{
	private float _progress;
	
	private float _maxProgress;
	
	private exSprite _spr;
	
	private float _tgWidth;
	
	private float _maxWidth = 525f;
	
	public float progress
	{
		get
		{
			return this._progress;
		}
		set
		{
			if (value <= this.maxProgress)
			{
				this._progress = value;
			}
			else if (value > this.maxProgress)
			{
				// Overshooting the maximum zeroes the sprite width until Update next sets it from
				// the progress.
				this._spr.width = 0f;
				this._progress = this.maxProgress;
			}
		}
	}
	
	public float maxProgress
	{
		get
		{
			return this._maxProgress;
		}
		set
		{
			this._maxProgress = value;
		}
	}
	
	public bool isMax()
	{
		return this._progress >= this._maxProgress;
	}
	
	private void Start()
	{
		this._spr = base.GetComponent<exSprite>();
		if (!this._spr)
		{
			Debug.LogError("no exSprite");
			base.enabled = false;
		}
	}
	
	private void Update()
	{
		// A zero or negative maximum skips the update, so there is no division by zero and the
		// width stays as it was.
		if (this._maxProgress > 0f)
		{
			// Example: a progress of 30 out of 60 gives 525 * 30 / 60 = 262.5.
			this._tgWidth = this._maxWidth * this._progress / this._maxProgress;
			if (this._spr.width != this._tgWidth)
			{
				this._spr.width = this._tgWidth;
			}
			// A negative progress gives a negative width, which is clamped to zero here.
			if (this._spr.width <= 0f)
			{
				this._spr.width = 0f;
			}
		}
	}
}
