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
    string _skillPoint = "Show Skill Point.\n can use to upgrade powerup";

    Dictionary<string, int> _skillSlugToSpriteIndexDic = new Dictionary<string, int>();
    Dictionary<string, string> _skillSlugToStringTextDic = new Dictionary<string, string>();
	
	/// <summary>
	/// Records icon and text for the slug and refreshes the view only when the icon changes.
	/// Unknown slugs look up an empty sprite name.
	/// </summary>
	public void setShow(string slug)
	{
        SearchComponent();

        // The starting value is the bomb icon, so a bomb icon would not redraw on the first call.
        if (_lastIndex == -1)
            _lastIndex = _uiAtlas.GetIndexByName("item_bomb");
        
        int _spriteIndex = -1;
        string _string= string.Empty;
        string _spriteStr = string.Empty;

        if (slug == LAPPlayerInfo.RESETSKILL)
        {
            _spriteStr = "re-skill-tiem";
            _string = _resetSkillStr;
        }
        else if (slug == LAPPlayerInfo.SKILLPOINT)
        {
            _spriteStr = "Star10001";
            _string = _skillPoint;
        }
        _spriteIndex = _uiAtlas.GetIndexByName(_spriteStr);
        _skillSlugToSpriteIndexDic[slug] = _spriteIndex;
        _skillSlugToStringTextDic[slug] = _string;

        if (_lastIndex == _spriteIndex)
            return;

        _lastIndex = _spriteIndex;
        _iconSpr.SetSprite(_uiAtlas, _spriteIndex);
        _textDetailSprFnt.text = _string;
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
