/*
 * Fills a skill info popup for a given skill slug. It turns the slug into a sprite index in the UI
 * atlas and a description string, and caches both per slug. It then sets the icon, description and
 * header only when the icon or the text differs from what is already shown. Child components are
 * found by name on the first call. The atlas is read from LAPMainControl.instance.UIAtlas, so that
 * atlas must exist before setShow runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class LAPInfoSkillPopup : Singleton<LAPInfoSkillPopup>
{
    #region Private Property
    private exSprite _iconSpr;
    private exAtlas _uiAtlas;
    private exSpriteFont _textSprFnt;
    private exSpriteFont _textHeaderFnt;
    /// <summary>
    /// Filled in the same step as _skillSlugToStringTextDic, so any slug found here also has an
    /// entry in the text dictionary; the cache hit path reads both without a further check.
    /// </summary>
    private Dictionary<string, int> _skillSlugToSpriteIndexDic = new Dictionary<string, int>();
    private Dictionary<string, string> _skillSlugToStringTextDic = new Dictionary<string, string>();
    
    /// <summary>
    /// Seeded with the bomb sprite index on first call; the first request for the bomb skill still
    /// sets the icon, description and header, as the text shown differs.
    /// </summary>
    private int _lastIndex = -1;
    private readonly string _bombTextStr = "Chance to add a Bomb \n Capsule to Bubble.Destroy \n surrounding bubble when \n triggered. More Bomb Capsules \n and bigger destroy area for \n higher level.";
    private readonly string _timeTextStr = "Chance to add a Time Capsule to \n Bubble. Add more time to the \n give so you can play a little longer. \n More Time Capsules and more time \n adding for higher level.";
    private readonly string _sortColorTextStr = "Chance to add a Color Capsule \n to Bubble. Change a group of \n Bubbles to same color. More \n Color Capsules and bigger \n group for higher level.";
    private readonly string _upgradeUFOTextStr = "Increase power of UFO item. More \n powerful UFO for higher level.";
    private readonly string _comboTextStr = "Make combo easier and increase \n Combo Time. Make combo easier \n and increase Combo Time for \n higher level.";
	private readonly string _resetSkillStr = "Reset all skill point. \n All of your skills will reset \n to level 0";
	private readonly string _skillPointStr = "show skill points available. \n you can spend skill point to \n upgrade skills.";
	
    private string _headerText = "SKILL INFO";
    #endregion
    /// <summary>
    /// Expects child objects named "Icon", "textFnt" and "textHeaderFnt" under this transform. Each
    /// is looked up only while its field is still unset, so later calls reuse the cached
    /// components.
    /// </summary>
    public void setShow(string skillSlug)
    {
        if (!_iconSpr)
        {
            _iconSpr = transform.Find("Icon").GetComponent<exSprite>();
        }
        if(!_textSprFnt)
        {
            _textSprFnt = transform.Find("textFnt").GetComponent<exSpriteFont>();
        }
        if (!_textHeaderFnt)
        {
            _textHeaderFnt = transform.FindChild("textHeaderFnt").GetComponent<exSpriteFont>();
        }
        if(!_uiAtlas)
        {
       		_uiAtlas = LAPMainControl.instance.UIAtlas;
        }
        if(_lastIndex == -1)
        {
            _lastIndex = _uiAtlas.GetIndexByName("item_bomb");
        }
        int index = -1;
        string textStr = string.Empty;
        // A slug seen before skips the branch chain and the atlas name lookup entirely.
        if(_skillSlugToSpriteIndexDic.ContainsKey(skillSlug))
        {
            index = _skillSlugToSpriteIndexDic[skillSlug];
            textStr = _skillSlugToStringTextDic[skillSlug];
        }else
        {
            // A slug that matches none of the branches leaves spriteName and textStr empty, and
            // whatever index the atlas returns for that name is cached like any other.
            string spriteName = string.Empty;
            if(skillSlug == LAPPlayerInfo.BOMBSKILL)
            {
                spriteName = "item_bomb";
                textStr = _bombTextStr;
                
            }else if(skillSlug == LAPPlayerInfo.COMBOSKILL)
            {
                spriteName = "item_combo";
                textStr = _comboTextStr;
                
            }else if(skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
            {
                spriteName = "item_diamond";
                textStr = _sortColorTextStr;
                
            }else if(skillSlug == LAPPlayerInfo.TIMESKILL)
            {
                spriteName = "item_time";
                textStr = _timeTextStr;
                
            }else if(skillSlug == LAPPlayerInfo.UPGRADEUFOSKILL)
            {
                spriteName = "item_ufo";
                textStr = _upgradeUFOTextStr;
                
            }else if(skillSlug == LAPPlayerInfo.RESETSKILL)
            {
                spriteName = "re-skill-tiem";
                textStr = _resetSkillStr;
                
            }else if(skillSlug == LAPPlayerInfo.SKILLPOINT)
            {
                spriteName = "Star10001";
                textStr = _skillPointStr;
            }
            
            // The resolved index and text are stored under the slug, so each distinct slug is
            // looked up in the atlas at most once.
            index = _uiAtlas.GetIndexByName(spriteName);
            _skillSlugToSpriteIndexDic[skillSlug] = index;
            _skillSlugToStringTextDic[skillSlug] = textStr;
        }
        // Skips the update only when the same icon and text are already shown.
        if(_lastIndex == index && _textSprFnt.text == textStr)
        {
            return;
        }
        // The header text is a constant, so it is reassigned only along with the icon and
        // description.
        _lastIndex = index;
        _iconSpr.SetSprite(_uiAtlas, index, false);
       	_textSprFnt.text = textStr;
        _textHeaderFnt.text = _headerText;
    }
}
