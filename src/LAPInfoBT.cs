/*
 * Skill info button. A press enlarges infoSprObj by 10% of the scale captured in Start; a release
 * restores that scale and asks SelectSkillScreen to show info for skillSlug. Both are ignored
 * while a tutorial shows.
 */
using UnityEngine;

public class LAPInfoBT : Button {

    public string skillSlug;
    public GameObject infoSprObj;
    private Vector3 _startInfoScale;
	protected override void Start () {
        base.Start();
        
        if(infoSprObj) {
            _startInfoScale = infoSprObj.transform.localScale;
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
        if(infoSprObj) {
            // Scaling the stored start scale rather than the current one keeps repeated presses
            // from compounding.
            infoSprObj.transform.localScale = _startInfoScale * 1.1f;
        }
    }
    
    protected override void OnMouseUp() {
        if(!_enabled) {
            return;
        }
        
        if(Singleton<LATutorial>.instance.hasAnyShowingTutorial()) {
            return;
        }
        
        base.OnMouseUp();
        Singleton<SelectSkillScreen>.instance.showInfoSetG(skillSlug);
        
        if(infoSprObj) {
            infoSprObj.transform.localScale = _startInfoScale;
        }
    }
}
