/*
 * Pause popup with an are-you-sure group layered over it. setObj must run first: it finds the
 * group by global name, so the group must be active then, and then hides it. Disabling this popup
 * shows the group, and enabling hides it. findSetObj caches pauseSet once and later moves it back
 * to its start position.
 */
using UnityEngine;

public class LAPPusePopup : PopUp {

	GameObject _areuSureSetGObj;
	LAPConfirmPopup _confirmCo;

	public void setObj(){
		_areuSureSetGObj = GameObject.Find("areyouSureSetGroup");
		_confirmCo = _areuSureSetGObj.GetComponent<LAPConfirmPopup>();
		_areuSureSetGObj.SetActive(false);
	}

	public override void disablePopup(){
		base.disablePopup();
		_areuSureSetGObj.SetActive(true);
		_confirmCo.findSetObj();
	}

	public override void enablePopup(){
		base.enablePopup();
		_areuSureSetGObj.SetActive(false);
	}
	
	public void findSetObj(){
        if (!_groupObj) {
			// find config set
			_groupObj = transform.Find("pauseSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		} else {
			// reset pos
			_groupObj.transform.position = _startOptionGroup;
		}
		// change alpha
		showblackAlpha();
    }
}
