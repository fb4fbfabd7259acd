/*
 * Info popup that shows an icon and detail text for the reset-skill and skill-point slugs. setShow
 * looks up the sprite for the slug in the UI atlas and records the sprite index and text per slug.
 * It redraws only when that index differs from the last shown. _lastIndex starts at the
 * "item_bomb" sprite's index, so the first call repaints unless that sprite is the one picked.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPInfoPopup : Singleton<LAPInfoPopup>
{

    exSprite _iconSpr;
    exAtlas _uiAtlas;
    exSpriteFont _textDetailSprFnt;
    exSpriteFont _textHeaderSprFnt;
    int _lastIndex = -1;

    string _resetSkillStr = "Reset all skill point.";
    string _skillPointStr = "Show Skill Point.\n can use to upgrade powerup";

    Dictionary<string, int> _skillSlugToSpriteIndexDic = new Dictionary<string, int>();
    Dictionary<string, string> _skillSlugToStringTextDic = new Dictionary<string, string>();
	
	public void setShow(string slug)
	{
        SearchComponent();

        if (_lastIndex == -1)
            _lastIndex = _uiAtlas.GetIndexByName("item_bomb");
        
        int spriteIndex = -1;
        string detailText= string.Empty;
        string spriteName = string.Empty;

        if (slug == LAPPlayerInfo.RESETSKILL)
        {
            spriteName = "re-skill-tiem";
            detailText = _resetSkillStr;
        }
        else if (slug == LAPPlayerInfo.SKILLPOINT)
        {
            spriteName = "Star10001";
            detailText = _skillPointStr;
        }
        spriteIndex = _uiAtlas.GetIndexByName(spriteName);
        _skillSlugToSpriteIndexDic[slug] = spriteIndex;
        _skillSlugToStringTextDic[slug] = detailText;

        // Skips the redraw on a matching sprite index, leaving the detail text as it is even if
        // the slug changed.
        if (_lastIndex == spriteIndex)
            return;

        _lastIndex = spriteIndex;
        _iconSpr.SetSprite(_uiAtlas, spriteIndex);
        _textDetailSprFnt.text = detailText;
    }   

    public void SearchComponent()
    {
        if (!_iconSpr)
            _iconSpr = transform.FindChild("Icon").GetComponent<exSprite>();

        if (!_textDetailSprFnt)
            _textDetailSprFnt = transform.FindChild("textFnt").GetComponent<exSpriteFont>();

        if (!_uiAtlas)
            _uiAtlas = LAPMainControl.instance.UIAtlas;

        if (!_textHeaderSprFnt)
            _textHeaderSprFnt = transform.FindChild("textHeaderFnt").GetComponent<exSpriteFont>();
    }
}
