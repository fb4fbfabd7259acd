/*
 * Facebook login button. Start draws the connected or plain frame from UIAtlas according to the
 * current login state and sets the matching press frames. A release while online and logged out
 * starts the login. Both press and release are ignored offline or once logged in, so a logged-in
 * button shows no press.
 */
using UnityEngine;

public class LAPFacebookBT : Button {

    private int _onIndex;
    private int _offIndex;
    
	protected override void Start () {
        base.Start();
        // These indices come only from UIAtlas, while setSpr may fall back to UIAtlas2. base.Start
        // must run first so that _btSpr is set.
        _onIndex = Singleton<LAPMainControl>.instance.UIAtlas.GetIndexByName("facebookOnUpBT");
        _offIndex = Singleton<LAPMainControl>.instance.UIAtlas.GetIndexByName("facebookUpBT");
        
        if(Singleton<LAPFacebook>.instance.isLoggedIn()) {
           _btSpr.SetSprite(Singleton<LAPMainControl>.instance.UIAtlas, _onIndex, false);
           setSpr("facebookOnUpBT", "facebookOnDownBT");
        }
        else {
           _btSpr.SetSprite(Singleton<LAPMainControl>.instance.UIAtlas, _offIndex, false);
           setSpr("facebookUpBT", "facebookDownBT");
        }
	}
    
    protected override void OnMouseDown() {
        if(!_enabled || !Singleton<LANetWork>.instance.isConnectedToInternet || Singleton<LAPFacebook>.instance.isLoggedIn()) {
            return;
        }
        base.OnMouseDown();
    }
    
    protected override void OnMouseUp() {
        if(!_enabled || !Singleton<LANetWork>.instance.isConnectedToInternet || Singleton<LAPFacebook>.instance.isLoggedIn()) {
            return;
        }
        
        base.OnMouseUp();
        Singleton<LAPFacebook>.instance.loginFB();
    }
}
