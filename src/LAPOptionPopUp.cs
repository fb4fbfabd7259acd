/*
 * Option popup whose findSetObj caches the optionSet child and its starting world position on the
 * first call; its other overrides just defer to PopUp.
 */
using UnityEngine;

public class LAPOptionPopup : PopUp {

	protected override void Start () {
		base.Start();
    }

    public void findSetObj(){
        if (!_groupObj) {
			_groupObj = transform.Find("optionSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		}
    }

    public override void disablePopup(){
        base.disablePopup();
    }

    public override void enablePopup(){
        base.enablePopup();
    }
}
