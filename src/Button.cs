/*
 * Gives sprite buttons their press-and-release behavior. A press swaps the exSprite to a down
 * frame and shifts the button, or its registered child objects, down by _moveGap; a release undoes
 * both. Subclasses call setSpr with up and down frame names, which are resolved to an atlas and
 * indices that downBt and upBt pass to SetSprite. _state records which half was applied last, so
 * neither move is applied twice in a row. Toggle buttons stay down from one click to the next.
 */
using UnityEngine;

public class Button : MonoBehaviour {
    
    protected bool _enabled = true;
    public bool isToggle;
    protected bool _isSelected;
    public bool isPlaySoundBt = true;
    /// <summary>
    /// An empty name means no frame swap; the press then moves only the button itself, and only
    /// when isUpOnHit is set.
    /// </summary>
    protected string _downStr = string.Empty;
    protected string _upStr = string.Empty;
    public bool isUpOnHit = true;
    /// <summary>
    /// Holds "up" or "down" and is compared with UP and DOWN in upBt and downBt to skip a repeated
    /// move.
    /// </summary>
    private string _state = "up";
    
    private readonly string UP = "up";
    private readonly string DOWN = "down";
    private exAtlas _btAtlas;
    /// <summary>
    /// Empty rather than null before Start, so disableMouse and enableMouse can read Length at any
    /// time.
    /// </summary>
    private exSpriteAnimation[] _btSprAnimArr = new exSpriteAnimation[0];
    public bool isStopAnim;
    
    private int _downIndex;
    private int _upIndex;
    
    /// <summary>
    /// When this list is non-empty, presses move these objects instead of the button's own
    /// transform.
    /// </summary>
    private System.Collections.Generic.List<GameObject> _childBtSprList 
        = new System.Collections.Generic.List<GameObject>();
    
    /// <summary>
    /// Vertical travel in world units: 5 down on press and 5 back up on release.
    /// </summary>
    protected float _moveGap = 5f;
    protected exSprite _btSpr;
    
    /// <summary>
    /// Offset of the down frame: (0, 2) when isUpOnHit is set, otherwise (0, -2). upBt resets the
    /// offset to zero.
    /// </summary>
    private Vector2 _downBtOffset = new Vector2(0f, 2f);
    private Vector2 _downDownBtOffset = new Vector2(0f, -2f);
        
    public string state {
        get {
            return _state;
        }
    }
    
    /// <summary>
    /// Null is ignored. The list is not deduplicated, so an object added twice moves twice per
    /// press.
    /// </summary>
    protected void setChildBtObj(GameObject childBtObj) {
        if(childBtObj == null) {
            return;
        }
        _childBtSprList.Add(childBtObj);
    }

    
	// Use this for initialization
	protected virtual void Start () {
        _enabled = true;
        _btSpr = GetComponent<exSprite>();
        _btSprAnimArr = GetComponentsInChildren<exSpriteAnimation>();
        _isSelected = false;
	}
    
    
    
    
    
    
    /// <summary>
    /// Turning off the collider stops mouse hits; _enabled is the flag the handlers check.
    /// isStopAnim is cleared at the end, so child animations pause or resume for one call only, and
    /// the flag must be set again before the matching enableMouse.
    /// </summary>
    public void disableMouse() {
        this.collider.enabled = false;
        this.enabled = false;
        _enabled = false;
        if(isStopAnim && _btSprAnimArr.Length > 0) {
            foreach(exSpriteAnimation btSprAnim in _btSprAnimArr) {
                btSprAnim.Pause();
            }
        }
        isStopAnim = false;
    }
    
    public void enableMouse() {
        this.collider.enabled = true;
        this.enabled = true;
        _enabled = true;
        if(isStopAnim && _btSprAnimArr.Length > 0) {
            foreach(exSpriteAnimation btSprAnim in _btSprAnimArr) {
                btSprAnim.Resume();
            }
        }
        isStopAnim = false;
    }
    
    /// <summary>
    /// For a toggle, the first click selects and moves down. The second click deselects without a
    /// down move, but _state still becomes DOWN, so the release that follows runs upBt and restores
    /// the up look.
    /// </summary>
    protected virtual void OnMouseDown() {
        if(!_enabled) {
            return;
        }
        
        if(isToggle) {
            _isSelected = !_isSelected;
        }
        
        if((isToggle && _isSelected) || !isToggle) {
            downBt();
        }
        _state = DOWN;
    }
    
    protected virtual void OnMouseUp() {
        if(!_enabled) {
            return;
        }
        // The sound plays on every enabled release, including a toggle's first release that leaves
        // the button down.
        if(isPlaySoundBt) {
            Singleton<LAPSoundController>.instance.playSound("normalBt", true);
        }
        
        if((isToggle && !_isSelected) || !isToggle) {
            upBt();
            _state = UP;
        }
    }
    
    /// <summary>
    /// Returns at once when already up, so a release with no matching press moves nothing.
    /// </summary>
    private void upBt() {
        if(_state == UP) {
            return;
        }
        
        // With an up frame name the button or its children move back up first; then the up frame
        // is drawn and the offset zeroed. With one child, the single-item branch does the same as
        // the loop.
        if(_upStr != string.Empty) {
            if(_btSpr != null) {
                if(Singleton<LAPMainControl>.instance.UIAtlas != null
                    || Singleton<LAPMainControl>.instance.UIAtlas2 != null) {
                      if(_childBtSprList.Count > 0) {
                        if(_childBtSprList.Count == 1) {
                            _childBtSprList[0].transform.position = new Vector3(_childBtSprList[0].transform.position.x,
                                _childBtSprList[0].transform.position.y + _moveGap,
                                _childBtSprList[0].transform.position.z);
                        }
                        else {
                            foreach(GameObject childBtSprObj in _childBtSprList) {
                                childBtSprObj.transform.position = new Vector3(childBtSprObj.transform.position.x,
                                                                              childBtSprObj.transform.position.y + _moveGap,
                                                                              childBtSprObj.transform.position.z);
                            }
                        }
                    }
                    else {
                        transform.position = new Vector3(transform.position.x,
                                                         transform.position.y + _moveGap,
                                                         transform.position.z);
                    }
                    
                    _btSpr.SetSprite(_btAtlas, _upIndex, false);
                    _btSpr.offset = Vector2.zero;
                }
                else {
                    Debug.LogWarning("puzzleAtlas == null");
                }
            }
            else {
                Debug.LogWarning("btSpr == null");
            }
        }
        else if(isUpOnHit) {
            transform.position = new Vector3(transform.position.x,
                                     transform.position.y + _moveGap,
                                     transform.position.z);
        }
    }
    
    private void downBt() {
        if(_state == DOWN) {
            return;
        }
        // Mirror of upBt: with a down frame name the frame and offset change first, then the
        // children or the button move down by _moveGap.
        if(_downStr != string.Empty) {
            if(_btSpr != null) {
                if(Singleton<LAPMainControl>.instance.UIAtlas != null
                    || Singleton<LAPMainControl>.instance.UIAtlas2 != null) {
                    _btSpr.SetSprite(_btAtlas, _downIndex, false);
                    if(isUpOnHit) {
                        _btSpr.offset = _downBtOffset;        
                    }
                    else {
                        _btSpr.offset = _downDownBtOffset;        
                    }
                    
                    if(_childBtSprList.Count > 0) {
                        if(_childBtSprList.Count == 1) {
                            _childBtSprList[0].transform.position = new Vector3(_childBtSprList[0].transform.position.x,
                                                                                _childBtSprList[0].transform.position.y - _moveGap,
                                                                                _childBtSprList[0].transform.position.z);
                        }
                        else {
                            foreach(GameObject childBtSprObj in _childBtSprList) {
                                childBtSprObj.transform.position = new Vector3(childBtSprObj.transform.position.x,
                                                                               childBtSprObj.transform.position.y - _moveGap,
                                                                               childBtSprObj.transform.position.z);  
                            }
                        }
                    }
                    else {
                        transform.position = new Vector3(transform.position.x,
                                                     transform.position.y - _moveGap,
                                                     transform.position.z);
                    }
                }
                else {
                    Debug.LogWarning("puzzleAtlas == null");
                }
            }
            else {
                Debug.LogWarning("btSpr == null");
            }
        }
        else if(isUpOnHit) {
            transform.position = new Vector3(transform.position.x,
                                     transform.position.y - _moveGap,
                                     transform.position.z);
        }
    }
    
    /// <summary>
    /// Only stores names and indices; downBt and upBt use them later. When neither atlas exists,
    /// the old atlas and indices stay and the press logs a warning instead of drawing.
    /// </summary>
    protected void setSpr(string upStr, string downStr) {
        _upStr = upStr;
        _downStr = downStr;
        
        if(Singleton<LAPMainControl>.instance.UIAtlas != null
            || Singleton<LAPMainControl>.instance.UIAtlas2 != null) {
            _btAtlas = Singleton<LAPMainControl>.instance.UIAtlas;
            // A missing first atlas counts as the down name not found there.
            _downIndex = _btAtlas != null ? _btAtlas.GetIndexByName(_downStr) : -1;
            _upIndex = _btAtlas != null ? _btAtlas.GetIndexByName(_upStr) : -1;
            // Only the down name is checked, so an up name missing from the first atlas keeps
            // index -1; without a second atlas the first one stays.
            if(_downIndex == -1 && Singleton<LAPMainControl>.instance.UIAtlas2 != null) {
                _btAtlas = Singleton<LAPMainControl>.instance.UIAtlas2;
                _downIndex = _btAtlas.GetIndexByName(_downStr);
                _upIndex = _btAtlas.GetIndexByName(_upStr); 
            }
        }
        else {
            Debug.LogWarning("puzzleAtlas == null");
        }
    }
    
    
    /// <summary>
    /// Lets code select a button whatever isToggle says. _state is set after downBt because downBt
    /// skips its work when the state is already DOWN.
    /// </summary>
    public void selected() {
        _isSelected = true;
        downBt();
        _state = DOWN;
    }
    
    public void deSelected() {
        _isSelected = false;
        upBt();
        _state = UP;
    }
}
