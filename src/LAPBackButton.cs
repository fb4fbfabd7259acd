/*
 * Back button whose action depends on the current screen. On gameplay a release shows loading,
 * hides the result group and shows tips; on skill selection it unequips every skill and changes to
 * ranking. Input is ignored while any tutorial shows, and other screens get only the base
 * behavior.
 */
using UnityEngine;

public class LAPBackButton : Button {

    private GameObject _resultPopupObj;

    /// <summary>
    /// Awake runs before Start. The result group is looked up only on the gameplay screen, the same
    /// screen where the release handler uses it; GameObject.Find returns only active objects.
    /// </summary>
    void Awake() {
        if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.GAMEPLAYSCREEN) {
            _resultPopupObj = GameObject.Find("resultSetGroup");
        }
    }
	protected override void Start () {
        base.Start();
        // Other screens set no frame names, so a press moves the button itself only when isUpOnHit
        // is set.
        if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.GAMEPLAYSCREEN) {
            setSpr("backUpBT", "backDownBT");
        }
        else if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
            setSpr("miniBackUpBT", "miniBackDownBT");
        }
	}
    
    
    protected override void OnMouseDown() {
        if(!_enabled) {
            return;
        }
        if(Singleton<LATutorial>.instance.hasAnyShowingTutorial()) {
            return;
        }
        
        base.OnMouseDown();
    }
    
    protected override void OnMouseUp() {
        if(!_enabled) {
            return;
        }
        
        if(Singleton<LATutorial>.instance.hasAnyShowingTutorial()) {
            return;
        }
        
        base.OnMouseUp();
        
        if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.GAMEPLAYSCREEN) {
            Singleton<GamePlayScreen>.instance.showLoadingPopup();

            // The result group is hidden after the loading popup is requested and before the tips
            // appear.
            _resultPopupObj.SetActive(false);
            Singleton<LAPTips>.instance.showTips();
        }
        else if(Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN) {
            Singleton<SelectSkillScreen>.instance.unequipAllSkill();
            Singleton<LAPScreenControl>.instance.changeScreen(LAPScreenControl.RANKINGSCREEN);
            Singleton<LAPPlayerInfo>.instance.isAvatarRewardEnable = true;
        }
        
    }
}
