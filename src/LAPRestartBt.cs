/*
 * Restart-styled button: a release while enabled runs the base release step and then calls
 * disablePopup on the shared PopUp; a press runs only the base step.
 */
using UnityEngine;

public class LAPRestartBt : Button {

    //===================================================================== Basic
    protected override void Start() {
        base.Start();

        setSpr("BT-restart","BT-restart-down");
    }

    protected override void OnMouseDown() {
        if (!_enabled)
            return;
        base.OnMouseDown();
    }

    protected override void OnMouseUp() {
        if (!_enabled)
            return;
        base.OnMouseUp();

        Singleton<PopUp>.instance.disablePopup();
    }

}
