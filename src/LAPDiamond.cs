/*
 * Represents one gem on the match board. It holds a color and an optional skill, draws them
 * through two child sprite animations, and falls to a target height after a refill. setColor
 * stores the values and calls setSpr either at once or after a frame countdown kept in Update.
 * Update also counts down the fall delay set by setMoveTargetY, then moves the gem until it snaps
 * onto the target. A press locks DiamondControl through disableForCheck and hands this gem to
 * doCheckToDeleteToCurrentList. The three hash sets collect gems for deletion, the bomb skill and
 * combos. A self-rescheduling Invoke plays an idle animation every few seconds.
 */
using UnityEngine;

public class LAPDiamond : Button {
    
    private string _color;
    private string _skillSlug;
    public bool showIsDoSkill;

    /// <summary>
    /// Public copies that the setters of the matching private values keep in step.
    /// </summary>
    public string showColor;
    public string showUFO;
    public string showSkillSlug;
    public int showRow;
    public int showCol;
    /// <summary>
    /// Frames left before a delayed setSpr; Update decrements it and redraws when it reaches 1.
    /// </summary>
    private int _changeColorDelay;
    
    private bool _isBombSkillLv2;
    private bool _isDoSkill;
    private bool _isDoBombUpgrade;
    private bool _isChangeToUFO;
    private bool _isMarkToDestroy;

    private int _row;
    private int _col;

    
    private GameObject _sprAnimObj;
    private GameObject _sprAnimSkillObj;
    private exSpriteAnimation _sprAnim;
    private exSpriteAnimation _sprAnimSkill;
    private exSprite _sprAnimSkillSpr;
    private exSpriteAnimation _particleAnim;
    private exSpriteAnimation _ufoParticleAnim;
    private int _idleAnimDelay;
    
    private bool _hasBombInList;
    
    
    /// <summary>
    /// Hash sets, so a gem is held at most once in each, and their iteration order is not defined.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<LAPDiamond> _gemCoToDeleteList 
        = new System.Collections.Generic.HashSet<LAPDiamond>();
    
    private readonly System.Collections.Generic.HashSet<LAPDiamond> _gemCoForSkillBombList 
        = new System.Collections.Generic.HashSet<LAPDiamond>();
    private readonly System.Collections.Generic.HashSet<LAPDiamond> _gemCoForComboList 
        = new System.Collections.Generic.HashSet<LAPDiamond>();
    private LAPDiamond _nextGemCo;
    
    
    private bool _isOnDestroy;
    private bool _isDoBombSkill;
    private bool _isDoColorSkill;
    public bool showIsDoColorSkill;
    
  
    
    /// <summary>
    /// Color last drawn by setSpr. The color's start or idle clip plays only when _color differs
    /// from it.
    /// </summary>
    private string _oldColor = string.Empty;
    
    /// <summary>
    /// Fall speed in units per second. setMoveTargetY replaces the default with 1400 + row * 200.
    /// </summary>
    private float _moveSpeed = 1500f;
    private float _difY;
    private float _targetY;
    
    private bool _isMove;
    
    public float showTargetY;
    
    private int _checkMoveDelay;
    
    /// <summary>
    /// Distance from the target within which the gem snaps instead of moving.
    /// </summary>
    private float _stopZone = 80f;
    
    public string color {
        get {
            return _color;
        }
    }
    
    public string skillSlug {
        get {
            return _skillSlug;
        }
    }
    
    /// <summary>
    /// isDoSkill is cleared on every call. Example: setColor("red", "", 3) stores red, and setSpr
    /// runs on the second Update after it, because the countdown goes 3, 2, 1 and fires at 1.
    /// </summary>
    public void setColor(string colorStr, string skillSlugStr = "", int delay = 0) {
        isDoSkill = false;
        // Unchanged color and skill means no redraw; only the color and bomb skill flags are
        // reset.
        if(_color == colorStr && _skillSlug == skillSlugStr) {
            isDoColorSkill = false;
            _isDoBombSkill = false;
            return;
        }
        
        _color = colorStr;
        _skillSlug = skillSlugStr;
        showColor = _color;
        showSkillSlug = _skillSlug;
        if(delay != 0) {
            _changeColorDelay = delay;
        }
        else {
            setSpr();
        }
    }
    
    public bool isBombSkillLv2 {
        get {
            return _isBombSkillLv2;
        }
        set {
            _isBombSkillLv2 = value;
        }
    }
    
    public bool isDoSkill {
        get {
            return _isDoSkill;
        }
        set {
            _isDoSkill = value;
            showIsDoSkill = _isDoSkill;
        }
    }
    public bool isDoBombUpgrade {
        get {
            return _isDoBombUpgrade;
        }
        set {
            _isDoBombUpgrade = value;
        }
    }
    
    /// <summary>
    /// Only false is accepted here; changeToUFO is the one place that sets the flag true.
    /// </summary>
    public bool isChangeToUFO {
        get {
            return _isChangeToUFO;
        }
        set {
            if(value == false) {
                _isChangeToUFO = value;
            }
        }
    }
    public bool isMarkToDestroy {
        get {
            return _isMarkToDestroy;
        }
        set {
            _isMarkToDestroy = value;
        }
    }
    
    public int row {
        get {
            return _row;
        }
        set {
            _row = value;
            showRow = _row;
        }
    }
    
    public int col {
        get {
            return _col;
        }
        set {
            _col = value;
            showCol = _col;
        }
    }
    
    public float moveSpeed {
        set {
            _moveSpeed = value;
            Debug.Log("set _moveSpeed "+_moveSpeed);
        }
    }
    
    public System.Collections.Generic.HashSet<LAPDiamond> gemCoToDeleteList {
        get {
            return _gemCoToDeleteList;
        }
    }
    
    /// <summary>
    /// Adding a gem that is already present leaves the set unchanged.
    /// </summary>
    public void addGemCoToDeleteList(LAPDiamond gemCo) {
        _gemCoToDeleteList.Add(gemCo);
    }
    
    private void addListToGemCoToDeleteList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList) {
        if(gemCoList.Count > 0) {
            foreach(LAPDiamond gemCo in gemCoList) {
                _gemCoToDeleteList.Add(gemCo);
            }
        }
    }
    
    private void removeGemCoFromGemCoToDeleteList(LAPDiamond gemCo) {
        _gemCoToDeleteList.Remove(gemCo);
    }
    
    public bool hasBombInList {
        get {
            return _hasBombInList;
        }
        set {
            _hasBombInList = value;
        }
    }
    public System.Collections.Generic.HashSet<LAPDiamond> gemCoForSkillBombList {
        get {
            return _gemCoForSkillBombList;
        }
    }
    
    public void addGemCoInSkillBombList(LAPDiamond gemCo) {
        _gemCoForSkillBombList.Add(gemCo);
    }
    
    public void addHashSetToSkillBombList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList) {
        if(gemCoList.Count > 0) {
            foreach(LAPDiamond gemCo in gemCoList) {
                _gemCoForSkillBombList.Add(gemCo);
            }
        }
    }
    
    public System.Collections.Generic.HashSet<LAPDiamond> gemCoForComboList {
        get {
            return _gemCoForComboList;
        }
    }
    
    public void addgemCoForComboList(LAPDiamond gemCo) {
        _gemCoForComboList.Add(gemCo);
    }
    
    /// <summary>
    /// Unlike the other bulk adders this one has no count check; an empty set simply adds nothing.
    /// </summary>
    public void addListToForComboList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList) {
        foreach(LAPDiamond gemCo in gemCoList) {
            _gemCoForComboList.Add(gemCo);
        }
    }
    
    
    private bool checkList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList, LAPDiamond gemCo) {
        return gemCoList.Contains(gemCo);
    }
    
    /// <summary>
    /// These helpers change the set they receive and return that same instance, so callers do not
    /// need to reassign the result.
    /// </summary>
    private System.Collections.Generic.HashSet<LAPDiamond> addListToList(System.Collections.Generic.HashSet<LAPDiamond> mainGemCoList, 
                                                  System.Collections.Generic.HashSet<LAPDiamond> gemCoList) {
        if(gemCoList.Count > 0) {
            foreach(LAPDiamond gemCo in gemCoList) {
                mainGemCoList.Add(gemCo);
            }
        }
        return mainGemCoList;
    }
    
    private System.Collections.Generic.HashSet<LAPDiamond> addGemCoToList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList, 
                                                  LAPDiamond gemCo) {
            gemCoList.Add(gemCo);
        return gemCoList;
    }
    
    
    private System.Collections.Generic.HashSet<LAPDiamond> removeGemCoToList(System.Collections.Generic.HashSet<LAPDiamond> gemCoList, 
                                                  LAPDiamond gemCo) {
        if(gemCoList.Contains(gemCo)) {
            gemCoList.Remove(gemCo);
        }
        return gemCoList;
    }

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the first idle comes after 3 to 8
	/// seconds.
	/// </summary>
	protected override void Start () {
        base.Start();
        _idleAnimDelay = UnityEngine.Random.Range(3,9);
        Invoke("playSprAnim",_idleAnimDelay);
	}
    
    /// <summary>
    /// Reschedules itself every 4 to 8 seconds for the gem's whole life. The idle plays only for a
    /// plain colored gem with no skill, and never cuts into a miss animation.
    /// </summary>
    void playSprAnim() {
        if(isUFOColor == false && skillSlug == string.Empty) {
            if(_enabled && _sprAnim) {
                if(!_sprAnim.IsPlaying(color+"_Miss")) {
                    _sprAnim.Play(color+"_Idle");
               
                }
            }
        }
        _idleAnimDelay = UnityEngine.Random.Range(4,9);
        Invoke("playSprAnim",_idleAnimDelay);
    }
    
    public void playIdleAnim() {
        _sprAnim.Play(color+"_Idle");
    }
    
    public void playMissAnim() {
        if(_enabled) {
            if(_sprAnim) {
                // Cancels any pending return to the skill animation so that repeated misses do not
                // queue up several returns; the return is set again 0.5 seconds after this miss.
                if(IsInvoking("playIdleSkillAnim")) {
                    CancelInvoke("playIdleSkillAnim");
                    Invoke("playIdleSkillAnim", 0.5f);
                }
                // A skill animation interrupted by the miss comes back half a second later through
                // playIdleSkillAnim.
                if(_sprAnim.IsPlaying(color+"_Skill")) {
                    _sprAnim.Stop();
                    Invoke("playIdleSkillAnim", 0.5f);
                }
                _sprAnim.Play(color+"_Miss"); 
            }
        }
    }
    
    public void playIdleSkillAnim() {
        _sprAnim.Play(color+"_Skill");
    }


    /// <summary>
    /// The two child objects are looked up by name on the first call and must exist, since
    /// gameObject is read from each Find result. Stop clears the current clip; if the color is
    /// unchanged and there is no skill, nothing plays until the idle loop.
    /// </summary>
    private void setSpr() {
        _isOnDestroy = false;
        
        if(!_sprAnimObj) {
            _sprAnimObj = transform.Find("charSprAnimPF").gameObject;
            _sprAnim = _sprAnimObj.GetComponent<exSpriteAnimation>();
            
            _sprAnimSkillObj = transform.Find("skillPF").gameObject;
            _sprAnimSkill = _sprAnimSkillObj.GetComponent<exSpriteAnimation>();
            _sprAnimSkillSpr = _sprAnimSkill.GetComponent<exSprite>();
        }
        
        if(_sprAnim != null) {
            _sprAnim.Stop();
            if(_oldColor != _color) {
                // Each of the three UFO colors plays a start clip, and playIdle switches to its
                // looping idle after 0.4 seconds.
                if(_color == DiamondControl.BOMB) {
                    _sprAnim.Play("UFO_Bomb_Start");
                    Invoke("playIdle", 0.4f);
                }
                else if(_color == DiamondControl.BOMBLINE) {
                    _sprAnim.Play("UFO_Line_Start");
                    Invoke("playIdle", 0.4f);
                }
                else if(_color == DiamondControl.BOMBCOLOR) {
                    _sprAnim.Play("UFO_Color_Start");
                    Invoke("playIdle", 0.4f);
                }
                else if(_color != string.Empty) {
                    _sprAnim.Play(color+"_Idle");
                }
                _oldColor = _color;
                
                // A UFO gem drops its skill here, so the skill check below takes the destroySkill
                // branch.
                if(isUFOColor) {
                    destroySkill();
                }
            }
            
            if(skillSlug != string.Empty) {
                _sprAnim.Play(color+"_Skill"); 
                // Each skill shows its own icon clip at a fixed local offset below the gem; only
                // the bomb icon is scaled to 0.8.
                if(skillSlug == LAPPlayerInfo.BOMBSKILL) {
                    _sprAnimSkill.Play("bomb_Skill");
                    _sprAnimSkillSpr.scale = new Vector2(0.8f,0.8f);
                    _sprAnimSkillObj.transform.localPosition = new Vector3(26.03336f,-23.03015f, -0.1f);
                }
                else if(skillSlug == LAPPlayerInfo.SORTCOLORSKILL) {
                    _sprAnimSkill.Play("sortColor_Skill");
                    _sprAnimSkillObj.transform.localPosition = new Vector3(0,-22.93433f, -0.1f);
                    isDoColorSkill = false;
                }
                else if(skillSlug == LAPPlayerInfo.TIMESKILL) {
                    _sprAnimSkill.Play("TimeIcon");
                    _sprAnimSkillObj.transform.localPosition = new Vector3(26.03336f,-23.03015f, -0.1f);
                }
                _sprAnimSkill.renderer.enabled = true;
            }
            else {
                destroySkill();
            }
        }
        else {
            Debug.LogError("_sprAnim is Null");
        }

    }
    
    private void playIdle() {
        if(_color == DiamondControl.BOMB) {
            _sprAnim.Play("UFO_Bomb_Idle");
        }
        else if(_color == DiamondControl.BOMBLINE) {
            _sprAnim.Play("UFO_Line_Idle");
        }
        else if(_color == DiamondControl.BOMBCOLOR) {
            _sprAnim.Play("UFO_Color_Idle");
        }
    }

    /// <summary>
    /// Does not call the base press, so _state stays up and the base release in OnMouseUp only
    /// plays the sound. sumProcessTime is reset even for ignored presses.
    /// </summary>
    protected override void OnMouseDown() {
        Singleton<DiamondControl>.instance.sumProcessTime = 0;
        if((Singleton<DiamondControl>.instance.disableForCheck == true) || _isMove) {
            Debug.LogWarning("DisableForCheck or _isMove "+Singleton<DiamondControl>.instance.disableForCheck+" , "+_isMove);
            return;
        }
        
        if(!_enabled || !Singleton<DiamondControl>.instance.enable) {
            Debug.LogWarning("!_enabled or !enable "+(!_enabled)+" , "+(!Singleton<DiamondControl>.instance.enable)+" or -- GAMEOVER --");
            return;
        }
        
        // The board stays locked until other code clears disableForCheck, since nothing in this
        // class does. The lock is set even for a gem with an empty color.
        Singleton<DiamondControl>.instance.disableForCheck = true;
        if(color != string.Empty) {
            Singleton<DiamondControl>.instance.doCheckToDeleteToCurrentList(this);
        }
    }
    
    /// <summary>
    /// True for a gem turned into a UFO, or for any of the three bomb colors.
    /// </summary>
    public bool isUFOColor {
        get {
            if(_isChangeToUFO == true) {
                return true;
            }
            return (_color == DiamondControl.BOMB || _color == DiamondControl.BOMBCOLOR || _color == DiamondControl.BOMBLINE);
        }
    }
    
    protected override void OnMouseUp() {
        base.OnMouseUp();
    }
    
    public bool isOnDestroy {
        get {
            return _isOnDestroy;
        }
        set {
            if(value == false) {
                _isOnDestroy = value;
            }
        }
    }
    
    public bool isDoBombSkill {
        get {
            return _isDoBombSkill;
        }
        set {
            _isDoBombSkill = value;
        }
    }
    public bool isDoColorSkill {
        get {
            return _isDoColorSkill;
        }
        set {
            _isDoColorSkill = value;
            showIsDoColorSkill = _isDoColorSkill;
        }
    }

    /// <summary>
    /// Moves the gem to y 1000, off the board, and sets _isOnDestroy, which only this method can
    /// set true. setSpr clears it again when the gem is recolored.
    /// </summary>
    public void removeGem() {
        gameObject.transform.position = new Vector3(gameObject.transform.position.x,1000f,gameObject.transform.position.z);
        _isOnDestroy = true;
        _isDoBombSkill = false;
        isDoColorSkill = false;
        isDoSkill = false;
        _isChangeToUFO = false;
        _isDoBombUpgrade = false;
    }
    
    /// <summary>
    /// Only while DiamondControl reports combo time, the shared bomb combo counter is reset to 0
    /// and then logged.
    /// </summary>
    private void checkAndDoCombo() {
        if(Singleton<DiamondControl>.instance.isComboTime) {
            Singleton<DiamondControl>.instance.sumBombComboCnt = 0;
            
            System.Collections.Generic.HashSet<LAPDiamond> comboGemCoList = new System.Collections.Generic.HashSet<LAPDiamond>();
            addListToList(comboGemCoList, _gemCoToDeleteList);
            Debug.Log("[SumBombComboCnt] : "+Singleton<DiamondControl>.instance.sumBombComboCnt);
        }
    }
    
    /// <summary>
    /// Everything pauses while the board is disabled, including both countdowns and any fall in
    /// progress.
    /// </summary>
    void Update() {
        if(Singleton<DiamondControl>.instance.enable == false) {
            return;
        }
        
        if(_changeColorDelay > 0) {
            _changeColorDelay--;
            if(_changeColorDelay == 1) {
                setSpr();
            }
        }
        
        // The fall countdown comes from setMoveTargetY, and movement begins when it reaches 1.
        if(_checkMoveDelay > 0) {
            _checkMoveDelay--;
            
            if(_checkMoveDelay == 1) {
                _isMove = true;
            }
        }
        
        if(_isMove) {
            _difY =Mathf.Abs(transform.position.y - _targetY);
         
            // Example: from y 600 to target 200 at the row 2 speed of 1800, the gem moves about 30
            // units a frame at 60 fps until it is within 80, then snaps to 200. A target at or
            // above the current y snaps at once.
            if(_difY > _stopZone) {
                if(_targetY < transform.position.y) {
                    transform.Translate(Vector3.down*Time.deltaTime*_moveSpeed);
                }
                else {
                    transform.position = new Vector3(transform.position.x,
                                                 _targetY,transform.position.z);
                     if(transform.position.y > 500) {
                        Debug.Log("_isMove false on " + color);
                     }
                            _isMove = false;
                            // Turning the collider back on undoes setMoveTargetY. enableMouse is
                            // skipped for a gem under the level-2 bomb skill.
                            gameObject.collider.enabled = true;
                            if(Singleton<DiamondControl>.instance.enable && !_isBombSkillLv2) {
                                enableMouse();
                            }
                }
            }
            else {
                    transform.position = new Vector3(transform.position.x,
                                                 _targetY,transform.position.z);
                    _isMove = false;
                    if(transform.position.y > 500) {
                        Debug.Log("_isMove false on 2 " + color);
                    }
                gameObject.collider.enabled = true;
                    if(Singleton<DiamondControl>.instance.enable && !_isBombSkillLv2) {
                        enableMouse();
                    }
            }
        }
    }
    
    /// <summary>
    /// An empty slug is ignored. setColor redraws before the flag is set, so setSpr's UFO check
    /// sees only the bomb color.
    /// </summary>
    public void changeToUFO(string ufoSlug) {
        if(ufoSlug != string.Empty) {
            setColor(ufoSlug);
            _isChangeToUFO = true;
            isDoSkill = false;
            isDoColorSkill = false;
        }
    }
    
    
    
    /// <summary>
    /// Example: row 3 gives 1400 + 600 = 2000 units per second.
    /// </summary>
    private void updateDefaultSpeed() {
        _moveSpeed = 1400 + (row * 200);
    }
    
    public void moveYTo(float y) {
        gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                                                    y,
                                                    gameObject.transform.position.z);
    }
    /// <summary>
    /// Example: maxRow 8 and row 2 give a countdown of 9, so the fall begins on the eighth Update;
    /// row 8 gives 3 and starts on the second. The collider stays off until the gem lands.
    /// </summary>
    public void setMoveTargetY(float y) {
        _targetY = y;
        
        _checkMoveDelay = Singleton<DiamondControl>.instance.maxRow - _row + 3;
        updateDefaultSpeed();
        gameObject.collider.enabled = false;
        
        showTargetY = _targetY;
        
        if(_targetY == 0) {
            Debug.LogWarning("_targetY is 0");
        }
    }
    
    /// <summary>
    /// Acts only after setSpr has found the skill object; before that the slug is kept.
    /// </summary>
    private void destroySkill() {
        if(_sprAnimSkillObj) {
            _sprAnimSkill.Stop();
            _sprAnimSkillObj.renderer.enabled = false;
            _skillSlug = string.Empty;
        }
    }
    
}
