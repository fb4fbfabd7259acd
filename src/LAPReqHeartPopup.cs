/*
 * Popup whose findSetObj caches the ReqHeartSet child and its starting world position on the first
 * call only.
 */
using UnityEngine;

public class LAPReqHeartPopup : PopUp {

	protected override void Start () {
		base.Start();
    }

    public void findSetObj(){
        if (!_groupObj) {
			_groupObj = transform.Find("ReqHeartSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}
    }
}
