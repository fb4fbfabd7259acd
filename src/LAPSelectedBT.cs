/*
 * Toggle button for one app request in a message popup: each release marks the request selected or
 * unselected and shows or hides a check object to match.
 */
using UnityEngine;

public class LAPSelectedBT : Button {

    private string _appReq;
    private GameObject _okayObj;
    private LAPMessagePopUp _msgPopupCo;

    public string appReq {
        get { return _appReq; }
        set { _appReq = value; }
    }

    public GameObject okayObj {
        get { return _okayObj; }
        set {
            _okayObj = value;
            // Assigning the check object hides it at once, so every row starts unchecked.
            _okayObj.SetActive(false);
        }
    }

    public LAPMessagePopUp msgPopupCo {
        get { return _msgPopupCo; }
        set { _msgPopupCo = value; }
    }

    //===================================================================== Basic
    protected override void Start() {
        base.Start();
        isToggle = true;
    }

    protected override void OnMouseDown() {
        if (!_enabled)
            return;
        // A pan of the popup blocks both the press and the release.
        if(_msgPopupCo.everPan)
            return;

        base.OnMouseDown();
    }

    protected override void OnMouseUp() {
        if (!_enabled)
            return;
        if (_msgPopupCo.everPan)
            return;

        base.OnMouseUp();
        // _isSelected is read after base.OnMouseUp; the request is added to or removed from the
        // popup's selection by its appReq string.
        if (_isSelected) {
            _okayObj.SetActive(true);
            _msgPopupCo.addAppReqSelected(_appReq);
        }
        else {
            _okayObj.SetActive(false);
            _msgPopupCo.removeAppReqSelected(_appReq);
        }
    }
}
