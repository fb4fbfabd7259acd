/*
 * Play button whose press and release act by the current screen: from the intro it starts guest
 * play, on skill select it spends a heart, and from the ranking screen it opens skill select.
 */
using UnityEngine;

public class LAPPlayButton : Button {

    //===================================================================== Basic
    protected override void Start() {
        base.Start();
        // On the intro screen no sprite pair is set; the intro look comes from scale instead, 0.4
        // while pressed and 0.5 after release.
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.INTROSCREEN)
            return;
        setSpr("playUpBt","playDownBt");
    }

    protected override void OnMouseDown() {
        if (!_enabled)
            return;
        // A showing tutorial blocks both the press and the release.
        if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;
        
        base.OnMouseDown();
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.INTROSCREEN) {
            _btSpr.scale = new Vector2(0.4f, 0.4f);
        }
    }

    protected override void OnMouseUp() {
        if (!_enabled)
            return;
        if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;

        base.OnMouseUp();
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.INTROSCREEN) {
            _btSpr.scale = new Vector2(0.5f, 0.5f);
            // Guest play first logs out any logged-in user, then sets isPlayByGuest before the
            // ranking screen opens.
            if(Singleton<LAPFacebook>.instance.isLoggedIn())
                Singleton<LAPFacebook>.instance.logoutFB();
            Singleton<LAPFacebook>.instance.isPlayByGuest = true;
            Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.RANKINGSCREEN);
        }
        else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
            // With a heart, one is removed and the mouse is disabled, so a second tap cannot spend
            // another; without one, the friend request flow starts instead.
            if (Singleton<LAPPlayerInfo>.instance.isHasHeart) {
                Singleton<LAPUpMain>.instance.removeHeart();
                disableMouse();
            }
            else {
                Debug.Log("no heart");
                Singleton<LAPFacebook>.instance.callFBToFindFriendSendReq();
            }
        }
        else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN) {
            // Avatar rewards are re-enabled before leaving for skill select.
            Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
            Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.SELECTSKILLSCREEN);
        }
        
    }
}
