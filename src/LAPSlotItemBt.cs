/*
 * Shows one slot in the skill loadout. setSlotItem either clears the slot, with the empty sprite,
 * a hidden icon and disabled input, or fills it with the slot-up sprite and an icon chosen from
 * the skill slug. Update keeps the sprite offset in line with whether the slot is filled. Tapping
 * a filled slot passes its slug to SelectSkillScreen.setSlotItem, the same call a skill button
 * makes.
 */
using UnityEngine;

public class LAPSlotItemBt : Button {
    private exSprite    _slotItemBtSpr;
    private exSprite    _iconSpr;
    private int         _mainslotIndex;
    private bool        _isHasSlot;
    /// <summary>
    /// Starts empty, which setSlotItem treats as "no skill".
    /// </summary>
    private string      _skillStr = string.Empty;
    /// <summary>
    /// The filled slot sprite is drawn 7 units up, as applied in Update.
    /// </summary>
    private Vector2     _downOffset = new Vector2 (0f,7f);

    public string skillStr{ get{ return this._skillStr; }}

    protected override void Start ()
    {
        base.Start();

        this._slotItemBtSpr         = this.GetComponent<exSprite>();
        this._iconSpr               = this.transform.Find("Icon").GetComponent<exSprite>();
        this._iconSpr.renderer.enabled = false;
        
        if( LAPMainControl.instance.UIAtlas != null )
        {
            // The empty-slot sprite index is cached here; if the atlas is missing, it stays at 0.
            this._mainslotIndex         = LAPMainControl.instance.UIAtlas.GetIndexByName("slotItem");
        }
        else
        {
            Debug.LogWarning("puzzleAtlas == null");
        }

        // The slot starts empty, so it ignores taps until a skill is assigned.
        this.disableMouse();
    }

    public void setSlotItem( string skillStr = "" )
    {
        if( LAPMainControl.instance.UIAtlas == null )
        {
            Debug.LogWarning("no puzzleAtlas");
            return;
        }
        // The slug is stored before branching, so skillStr reflects an empty slot as well as a
        // filled one.
        this._skillStr  = skillStr;
        if( skillStr == string.Empty )
        {
            if( LAPMainControl.instance.UIAtlas != null )
            {
                this._isHasSlot = false;
                this._slotItemBtSpr.SetSprite( LAPMainControl.instance.UIAtlas ,this._mainslotIndex );
                this._iconSpr.renderer.enabled = false;
                this.disableMouse();
            }
            else
            {
                Debug.LogWarning("puzzleAtlas == null");
            }
        }
        else if( skillStr != string.Empty )
        {
            // Each of the five known skill slugs maps to an icon name; any other slug leaves the
            // name empty before the atlas lookup.
            string setIconStr = string.Empty;
            this._slotItemBtSpr.SetSprite( LAPMainControl.instance.UIAtlas ,LAPMainControl.instance.UIAtlas.GetIndexByName("slotItemUp") );

            if(skillStr == LAPPlayerInfo.BOMBSKILL)
            {
                setIconStr = "item_bomb";
            }
            else if(skillStr == LAPPlayerInfo.COMBOSKILL)
            {
                setIconStr = "item_combo";
            }
            else if(skillStr == LAPPlayerInfo.SORTCOLORSKILL)
            {
                setIconStr = "item_diamond";
            }
            else if(skillStr == LAPPlayerInfo.TIMESKILL)
            {
                setIconStr = "item_time";
            }
            else if(skillStr == LAPPlayerInfo.UPGRADEUFOSKILL)
            {
                setIconStr = "item_ufo";
            }

            this._iconSpr.SetSprite( LAPMainControl.instance.UIAtlas, LAPMainControl.instance.UIAtlas.GetIndexByName(setIconStr) );
            this._iconSpr.renderer.enabled = true;

            this._isHasSlot = true;
            // Taps are enabled only once a skill fills the slot, matching the disableMouse used
            // for an empty slot.
            this.enableMouse();
        }
    }

    protected override void OnMouseDown()
    {
        if (!this._enabled)
        {
            return;
        }
        base.OnMouseDown();
        Singleton<SelectSkillScreen>.instance.setSlotItem(this._skillStr);
    }

    void Update () {
        // The equality checks avoid writing the offset each frame once it already matches the slot
        // state.
        if(this._isHasSlot == false )
        {
            if( this._slotItemBtSpr.offset != Vector2.zero )
            {
                this._slotItemBtSpr.offset = Vector2.zero;
            }
        }
        else
        {
            if( this._slotItemBtSpr.offset != this._downOffset )
            {
                this._slotItemBtSpr.offset = this._downOffset;
            }
        }
    }
}
