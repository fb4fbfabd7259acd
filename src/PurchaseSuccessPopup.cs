/*
 * A PopUp whose content is the PurchaseSuccessSet child; findSetObj records its start position
 * once and then fades in.
 */
using UnityEngine;

public class PurchaseSuccessPopup : PopUp {

	protected override void Start ()
	{
		base.Start ();
	}
	
	public void findSetObj()
	{
		if(!_groupObj)
		{
			_groupObj = transform.Find("PurchaseSuccessSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}
		showblackAlpha();
	}
}
