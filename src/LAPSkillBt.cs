/*
 * Acts as a toggle button for one skill, identified by buttonName, in the skill selection screen.
 * Start finds the icon, level text, plus button and optional minus button among its children, and
 * gives the plus button its cost text, slug, level text, the saved level and a back reference. The
 * button is greyed out while the player's level for the skill is 0. A press is refused when the
 * button is disabled, the skill is unlearned or a tutorial is showing. If the skill is not yet in
 * the in-use list and cannot be bought at its level, the press opens the crystal shop instead of
 * selecting the skill.
 */
using UnityEngine;

public class LAPSkillBt : Button {

    public string buttonName;
    private LAPPlusSkillBt  _plusSkill;
    private LAPPlusSkillBt  _minusSkill;
    private bool            _isUse;
    private exSprite        _iconSpr;
    private exSpriteFont    _lvSprFnt;

    public bool isUse { get{ return this._isUse; } set{ this._isUse = value; } }

    protected override void Start()
    {
        base.Start();
        this.setSpr( "skill_UpBt", "skill_DownBt" );
        this.isToggle   = true;
        this._iconSpr   = this.transform.Find("Icon").GetComponent<exSprite>();
        this._lvSprFnt  = this.transform.Find("level").GetComponent<exSpriteFont>();

        // เอา sprite ลูกของ BT ออก แล้ว add ใน child BT
        this.setChildBtObj( this._iconSpr.gameObject );
        this.setChildBtObj( this.transform.Find("plusSkillBt").gameObject);
        Transform minusTr = this.transform.Find("minusBt");
        // The minus button is optional, so a null is passed when the child is absent.
        this.setChildBtObj( minusTr != null ? minusTr.gameObject : null );
        this.setChildBtObj( this.transform.Find("level").gameObject);
       
        // LV PLUS BUTTON
        this._plusSkill         = this.transform.Find("plusSkillBt").GetComponent<LAPPlusSkillBt>();
        this._plusSkill.costSprFnt = this.transform.Find("itemPriceBG").Find("cost").GetComponent<exSpriteFont>();
        this._plusSkill.skillSlug  = this.buttonName;
        this._plusSkill.setLevelFntSpr( this._lvSprFnt );
        this._plusSkill.level      = Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(this.buttonName);
        this._plusSkill.skillBTCo  = this;

        // Level MAX_SKILLPOINT or more hides the plus button, as that is the highest level.
        if( this._plusSkill.level >= LAPSetting.MAX_SKILLPOINT )
        {
            this._plusSkill.gameObject.SetActive(false);
        }

        // Level 0 means the skill has not been learned, so the button starts greyed.
        if( Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(this.buttonName) == 0 )
        { this.setColorCantUseBT();}
        

        // LV MINUS BUTTON
        this._minusSkill = minusTr != null ? minusTr.GetComponent<LAPPlusSkillBt>() : null;
        if( this._minusSkill != null )
        {
            this._minusSkill.skillSlug   = this.buttonName;
            this._minusSkill.setLevelFntSpr( this.transform.Find("level").GetComponent<exSpriteFont>() );
        }
    }

    /// <summary>
    /// Restores full brightness and is the counterpart of setColorCantUseBT.
    /// </summary>
    public void setColorCanUseBT()
    {
        this._iconSpr.color     = Color.white;
        this._btSpr.color       = Color.white;
        this._lvSprFnt.botColor = Color.white;
        this._lvSprFnt.topColor = Color.white;
    }

    public void setColorCantUseBT()
    {
        this._iconSpr.color     = new Color( 0.5f, 0.5f, 0.5f, 1f );
        this._btSpr.color       = new Color( 0.5f, 0.5f, 0.5f, 1f );
        // The three-argument Color gives r 0.5, g 0.5, b 1 with alpha 1, so the level text turns
        // bluish rather than the grey used on the sprites.
        this._lvSprFnt.botColor = new Color( 0.5f, 0.5f, 1 );
        this._lvSprFnt.topColor = this._lvSprFnt.botColor;
    }

    protected override void OnMouseDown()
    {
        if (!this._enabled)
        {
            return;
        }

        if( LAPPlayerInfo.instance.getLevelSkillFromSlug(this.buttonName) == 0 )
         { return;}

		if (Singleton<LATutorial>.instance.hasAnyShowingTutorial()) 
		{
			return;
		}

        // The purchase check applies only when selecting a skill that is not already in use, so a
        // skill already in the list can always be toggled.
        if( !Singleton<LAPPlayerInfo>.instance.skillUseList.Contains( this.buttonName ) )
        {
            if( Singleton<LAPBuySkill>.instance.canBuy( Singleton<LAPPlayerInfo>.instance.getLevelSkillFromSlug(this.buttonName) ) != true )
            {
                LAPUpMain.instance.showShopCrystalG();
                return;
            }
        }

        // The base press handling and the analytics event run only after every gate above has
        // passed.
        base.OnMouseDown();
        Singleton<LAPMainControl>.instance.googleTrack("buy skill "+this.buttonName);
        Singleton<SelectSkillScreen>.instance.setSlotItem(buttonName);
    }
}
