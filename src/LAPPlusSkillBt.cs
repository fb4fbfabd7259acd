/*
 * Skill upgrade button that keeps a skill's level and shows it on two optional fonts. Assigning
 * skillSlug reads the level from LAPPlayerInfo, and assigning level rewrites both the level text
 * and the cost text. A release opens the upgrade confirmation for this skill only while skill
 * points remain.
 */
using UnityEngine;

public class LAPPlusSkillBt : Button {

    private string _skillSlug = string.Empty;
    private exSpriteFont _levelFntSpr;
    private int _level;

    public bool _isMinus;
    private exSpriteFont _costSprFnt;

    private LAPSkillBt _skillBTCo;

    public string skillSlug {
        get { return _skillSlug; }
        set {
            _skillSlug = value;
            // The two fonts must be set before skillSlug, or their text stays unfilled until level
            // is assigned again.
            level = Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(skillSlug);
        }
    }

    public void setLevelFntSpr(exSpriteFont levelFntSpr) {
        _levelFntSpr = levelFntSpr;
    }

    public int level {
        get { return _level; }
        set { 
            _level = value;
            if(_levelFntSpr)
                _levelFntSpr.text = _level +string.Empty;

            if (_costSprFnt) {
                // Cost is LVTOCOST indexed by level, so level 2 shows LVTOCOST[2]; zero or below
                // shows a dash, and any positive level must lie within the table.
                if (_level > 0)
                    _costSprFnt.text = string.Empty + LAPBuySkill.LVTOCOST[_level];
                else
                    _costSprFnt.text = "-";
            }
        }
    }

    public exSpriteFont costSprFnt {
        get { return _costSprFnt; }
        set { _costSprFnt = value; }
    }

    public LAPSkillBt skillBTCo {
        get { return _skillBTCo; }
        set { _skillBTCo = value; }
    }

    //===================================================================== Basic
    protected override void Start() {
        base.Start();
    }

    protected override void OnMouseDown() {
        if (!_enabled)
            return;
        if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;

        base.OnMouseDown();
    }

    protected override void OnMouseUp() {
        if (!_enabled)
            return;
        if (Singleton<LATutorial>.instance.hasAnyShowingTutorial())
            return;
        
        base.OnMouseUp();

        // With no skill points left, the release does nothing beyond the base step.
        if (Singleton<LAPPlayerInfo>.instance.skillPoint > 0)
            Singleton<SelectSkillScreen>.instance.showUpgradeConfirmG(skillSlug);
    }

    public void updateSkillText() {
        level = Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(skillSlug);
        // skillBTCo switches to its usable colour only when the re-read level is exactly 1, and it
        // must be set by then.
        if (_level - 1 == 0) {
            _skillBTCo.setColorCanUseBT();
        }
    }
}
