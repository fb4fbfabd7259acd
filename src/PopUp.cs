/*
 * Base class for sliding popups. showblackAlpha fades a black overlay in by 0.1 alpha per frame,
 * and only once it passes full opacity does showSetObj tween _groupObj to the origin. hideSetObj
 * tweens the group back to _startOptionGroup over 0.5 s and fades the overlay out. Subclasses must
 * set _groupObj and _startOptionGroup before showing, as PurchaseSuccessPopup.findSetObj does.
 */
using UnityEngine;

public class PopUp : Singleton<PopUp> {
	exSprite _blackAlpha;

	protected GameObject _groupObj;
	protected Vector3 _startOptionGroup;

	bool _isShowblackAlpha = false;
	bool _isHideBlackAlpha = false;
	/// <summary>
	/// Starts as an empty array rather than null, so disablePopup and enablePopup can read Length
	/// even before Start runs.
	/// </summary>
	Button[] _btArr = new Button[0];
	
	Color _hideAlpha = new Color(1, 1, 1, 0);
	Color _showAlpha = new Color(1, 1, 1, 1);
	Color _plusAlpha = new Color(0, 0, 0, 0.1f);

	/// <summary>
	/// A missing blackAlpha only logs a warning here; showblackAlpha looks it up again without this
	/// check.
	/// </summary>
	protected virtual void Start () {
		_btArr = GetComponentsInChildren<Button>();
		if(!_blackAlpha)
		{
			Transform blackAlphaTr = transform.Find("blackAlpha");
			if(blackAlphaTr)
			{
				_blackAlpha = blackAlphaTr.GetComponent<exSprite>();
				_blackAlpha.color = _hideAlpha;
			}
			else {
				Debug.LogWarning("not found blackAlpha");
			}
			_isShowblackAlpha = false;
		}
	}
	
	protected virtual void Update () {
		if(_isShowblackAlpha)
		{
			// Starting from alpha 0, about ten frames pass before alpha exceeds 1. The frame after
			// that stops the fade and starts the slide-in.
			if(_blackAlpha.color.a <= _showAlpha.a)
			{
				_blackAlpha.color += _plusAlpha;
			}
			else
			{
				_isShowblackAlpha = false;
				showSetObj();
			}
		}
		if(_isHideBlackAlpha)
		{
			// The fade-out stops only once alpha drops below 0, so it ends slightly under zero.
			if(_blackAlpha.color.a >= _hideAlpha.a)
			{
				_blackAlpha.color -= _plusAlpha;
			}
			else
			{
				_isHideBlackAlpha = false;
			}
		}
	}
	
	public void showblackAlpha()
	{
		if(!_blackAlpha)
		{
			_blackAlpha = transform.Find("blackAlpha").GetComponent<exSprite>();
		}
		_isHideBlackAlpha = false;
		_blackAlpha.color = _hideAlpha;
		_isShowblackAlpha = true;
	}
	
	public void hideblackAlpha()
	{
		// Stops a fade-in still running, so the two fades do not cancel out.
		_isShowblackAlpha = false;
		_isHideBlackAlpha = true;
	}

	void showSetObj()
	{
		if(!_groupObj)
		{
			return;
		}
		// The group moves to x=0, y=0 and keeps its starting z.
		iTween.MoveTo(_groupObj, Vector3.zero+new Vector3(0, 0, _startOptionGroup.z), 0.5f);
	}
	public virtual void hideSetObj()
	{
		iTween.MoveTo(_groupObj, _startOptionGroup, 0.5f);
		hideblackAlpha();
	}

	/// <summary>
	/// Buttons are collected here if Start has not yet filled the array. enablePopup never collects
	/// them itself, so it acts only on buttons found earlier.
	/// </summary>
	public virtual void disablePopup()
	{
		if(_btArr.Length == 0)
		{
			_btArr = GetComponentsInChildren<Button>();
		}
		if(_btArr.Length > 0)
		{
			foreach(Button bt in _btArr)
			{
				bt.disableMouse();
			}
		}
	}
	public virtual void enablePopup()
	{
		if(_btArr.Length > 0)
		{
			foreach(Button bt in _btArr)
			{
				bt.enableMouse();
			}
		}
	}
}
