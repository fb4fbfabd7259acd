/*
 * Turns pointer calls from an outside input source into state and events for one object. The
 * caller reports down, move, up, click, in and out; each handler updates the stored positions and
 * flags, then raises the matching event if anyone subscribed. Update derives dragPos from the
 * press point every frame and raises the start-drag event once per press when the pointer has
 * moved far enough. disable gates almost every entry point, and enable restores the blocked flag
 * saved at disable; blocked itself is not read here.
 */
using UnityEngine;

public class MouseListener : MonoBehaviour {
    public delegate void basicMouseFunc();
    public Vector3 startPos;
    public Vector3 currentPos;
    public Vector3 dragPos;
    public Vector3 movePos;
    private Vector3 _lastTransformPos;
    private bool _everMouseOut;
    private bool _everDrag;
    private bool _selfEnabled = true;
    private bool _isDraging;
    private bool _isDown;
    
    private bool _blockedBeforeDisable;
    
    private float _doubleClickDistance = 20f;
    
    public bool blocked = true;
    public float doubleClickDelay = 0.2f;
    public float minPos2Drag = 20f;
    
    
    private float _lastClickTime;
    private bool _isDoubleClick;
    
    private Vector3 _lastPos; 
    
    public event basicMouseFunc mouseDownFunc;
    public event basicMouseFunc mouseInFunc;
    public event basicMouseFunc mouseOutFunc;
    public event basicMouseFunc mouseUpOutSideFunc;
    public event basicMouseFunc mouseUpFunc;
    public event basicMouseFunc mouseClickFunc;
    public event basicMouseFunc mouseMoveFunc;
    public event basicMouseFunc mouseCancelFunc;
    public event basicMouseFunc mouseStartDragFunc;
    public event basicMouseFunc mouseDoubleClickFunc;
    
    public bool everMouseOut {
        get {
            return _everMouseOut;
        }
    }
    
    public bool everDrag {
        get {
            return _everDrag;
        }
    }
    
    public bool isDraging {
        get {
            return _isDraging;
        }
    }
    
    public bool selfEnabled {
        get {
            return _selfEnabled;
        }
    }
    
    #region public 
    /// <summary>
    /// Restores blocked from the value saved by disable; called without a prior disable, it sets
    /// blocked to false.
    /// </summary>
    public void enable () {
        _selfEnabled = true;
        blocked = _blockedBeforeDisable;
    }
    
    public void disable () {
        _blockedBeforeDisable = blocked;
        _selfEnabled = false;
    }
    
    /// <summary>
    /// Resets drag state and makes currentPos equal startPos, so dragPos is zero until the first
    /// move.
    /// </summary>
    public void mouseDown (Vector3 pos3D) {
        if(!_selfEnabled) return;
        startPos = pos3D;
        dragPos.Set(0f, 0f, 0f);
        movePos.Set(0f, 0f, 0f);
        currentPos = startPos;
        _isDraging = false;
        _everDrag = false;
        _isDown = true;
        
        if (mouseDownFunc != null) {
            mouseDownFunc();
        }
    }
    
    public void mouseIn () {
        if(!_selfEnabled) return;
        
        if (mouseInFunc != null) {
            mouseInFunc();
        }
        
        _everMouseOut = false;
    }
    public void mouseOut () {
        if(!_selfEnabled) return;
        if (mouseOutFunc != null) {
            mouseOutFunc();
        }
        _everMouseOut = true;
    }
    
    public void mouseUpOutSide () {
        if(!_selfEnabled) return;
        if (mouseUpOutSideFunc != null) {
            mouseUpOutSideFunc();
        }
        _everMouseOut = true;
        _isDown = false;
    }
    
    /// <summary>
    /// The event fires before _isDraging is cleared, so handlers can still read isDraging to tell a
    /// drag release from a tap.
    /// </summary>
    public void mouseUp () {
        if(!_selfEnabled) return;
        if (mouseUpFunc != null) {
            mouseUpFunc();
        }
        
        if(_isDraging) {
            _isDraging = false;
        }
        _isDown = false;
    }
    /// <summary>
    /// A second click within doubleClickDelay seconds of real time, with its press point within 20
    /// units of the previous one on both axes, raises the double-click event instead, and zeroing
    /// _lastClickTime stops a third click from chaining. Detection needs a double-click subscriber,
    /// and the previous time and point are recorded only when a click subscriber exists.
    /// </summary>
    public void mouseClick () {
        if(!_selfEnabled) return;
        
        #region doubleclick
        float sinceLastClick = Time.realtimeSinceStartup - _lastClickTime;
        
        if(sinceLastClick < doubleClickDelay && mouseDoubleClickFunc != null) {
            if(Mathf.Abs(_lastPos.x - startPos.x) <= _doubleClickDistance &&
                Mathf.Abs(_lastPos.y - startPos.y) <= _doubleClickDistance) {
                _isDoubleClick = true;
                mouseDoubleClickFunc();
                _lastClickTime = 0f;
                _isDraging = false;
                return;
            }
        }
        #endregion doubleclick

        if (mouseClickFunc != null) {
            // The first single click after a double-click is swallowed here.
            if(_isDoubleClick) {
                _isDoubleClick = false;
                return;
            }
            mouseClickFunc();
            _lastClickTime = Time.realtimeSinceStartup;
            _lastPos = startPos;
        }
        _isDraging = false;
    }
    public void mouseMove (Vector3 pos3D) {
        if(!_selfEnabled) return;
        // movePos is the step since the last move; for example, moving from (10,0) to (25,0) gives
        // (15,0).
        movePos = pos3D - currentPos;
        currentPos = pos3D;

        if (mouseMoveFunc != null) {
            mouseMoveFunc();
        }
    }
    
    /// <summary>
    /// Making currentPos the press point zeroes dragPos on the next Update and measures the next
    /// move from the press point.
    /// </summary>
    public void fixCurrentPostForInvertDrag () {
        currentPos = startPos;
    }
    
    public void cancel () {
        if(!_selfEnabled) return;
        if (mouseCancelFunc != null) {
            mouseCancelFunc();
        }
        _isDraging = false;
    }
    
    public void reset () {
        _isDraging = false;
        _everDrag = false;
        _everMouseOut = false;
        dragPos = Vector3.zero;
    }
    
    public void resetMovePos () {
        movePos = Vector3.zero;
    }
    #endregion public
    
    #region dragevent

    public void mouseStartDrag () {
        if(!_selfEnabled) return;
        _isDraging = true;
        _everDrag = true;
        if (mouseStartDragFunc != null) {
            mouseStartDragFunc();
        }
    }

    /// <summary>
    /// Unlike the other handlers, this runs even while disabled and raises no event.
    /// </summary>
    public void mouseStopDrag () {
        Debug.Log("mouseStopDrag ");
        _isDraging = false;
        _everDrag = false;
    }
    #endregion dragevent

    /// <summary>
    /// Runs even while disabled, but mouseStartDrag checks selfEnabled. With minPos2Drag at 20, a
    /// press at (0,0) that is now at (15,25) starts a drag because y reached 20; either axis
    /// reaching the threshold is enough.
    /// </summary>
    public void Update () {
        dragPos = currentPos - startPos;
        if(Mathf.Abs(dragPos.x) >= minPos2Drag || Mathf.Abs(dragPos.y) >= minPos2Drag) {
            if(_isDown && !_isDraging) {
                mouseStartDrag();
            }
        }
    }
}
