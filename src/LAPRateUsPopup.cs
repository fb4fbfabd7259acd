/*
 * Rate-us popup whose findSetObj caches popupSet and its start position once, then calls
 * showblackAlpha on every call.
 */
using UnityEngine;

public class LAPRateUsPopup : PopUp {

	protected override void Start () {
		base.Start();
    }

    public void findSetObj(){
        if (!_groupObj) {
			_groupObj = transform.Find("popupSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}

		showblackAlpha();
    }
}
