/*
 * Shows a floating "combo N" label. showCombo resets the sprite font's text, colour, scale and
 * position and makes it visible. Each Update then grows the label by a fixed step while raising
 * its alpha. Once past the maximum scale it fades out until both top and bottom alpha reach zero,
 * and then it hides itself again. The steps are applied per frame, not per second.
 */
using UnityEngine;

public class ComboFnt : MonoBehaviour {
    private exSpriteFont _comboSprFnt;
    private static readonly Color NORMAL = new Color(1f, 1f, 1f, 0.6f);
    private static readonly Color ALPHA = new Color(1f, 1f, 1f, 0f);
    
    private bool _isShow;
    private Color _plusAlpha = new Color(0f, 0f, 0f, 0.1f);
    private static readonly Color MINUSALPHA = new Color(0f, 0f, 0f, 0.05f);
    private Vector2 _normalScale = new Vector2(0.2f,0.2f);
    private Vector2 _maxScale = new Vector2(0.6f, 0.6f);
    private Vector2 _plusScale = new Vector2(0.1f, 0.1f);
    
    void Start () {
        _comboSprFnt = GetComponent<exSpriteFont>();
        _comboSprFnt.renderer.enabled = false;
    }
    
    /// <summary>
    /// Start must have cached the sprite font first. Calling this again mid-animation restarts it
    /// from the small, 0.6-alpha state.
    /// </summary>
    public void showCombo (float x, float y, int count) {
        _comboSprFnt.text = "combo "+count;
        _comboSprFnt.botColor = NORMAL;
        _comboSprFnt.topColor = NORMAL;
        _comboSprFnt.scale = _normalScale;
        transform.position = new Vector3(x ,y, transform.position.z);
        _comboSprFnt.renderer.enabled = true;
        _isShow = true;
    }
    
    void Update () {
        if(_isShow) {
            if(_comboSprFnt.scale.x <= _maxScale.x) {
                _comboSprFnt.scale += _plusScale;
                _comboSprFnt.botColor += _plusAlpha;
                _comboSprFnt.topColor += _plusAlpha;
            }else {
                _comboSprFnt.botColor -= MINUSALPHA;
                _comboSprFnt.topColor -= MINUSALPHA;
                
                if(_comboSprFnt.botColor.a <= ALPHA.a) {
                    if(_comboSprFnt.topColor.a <= ALPHA.a) {
                        _comboSprFnt.renderer.enabled = false;
                        _isShow = false;
                    }
                }
            }
        }
    }
}
