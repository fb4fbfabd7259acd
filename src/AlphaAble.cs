/*
 * Fades every child exSprite and exSpriteFont together by rewriting only the alpha of their colors
 * and keeping red, green and blue. Start caches the children. The alpha setter and Update both
 * lead to updateAlphaAllChild, which stores the applied value in _lastAlphaForAnim so Update can
 * tell when alphaForAnim has moved.
 */
using UnityEngine;

public class AlphaAble : MonoBehaviour {
    private exSprite[] _sprAr;
    private exSpriteFont[] _sprFontAr;
    private float _alpha;
    public float _lastAlphaForAnim = 1f;
    public float alphaForAnim = 1f;

    // Use this for initialization
    protected virtual void Start () {
       _sprAr = GetComponentsInChildren<exSprite>(); 
        _sprFontAr = GetComponentsInChildren<exSpriteFont>();
    }
    
    public float alpha {
        set {
            // Skips the child walk when the value is unchanged and already applied, so repeated
            // sets cost nothing.
            if(_alpha != value || _lastAlphaForAnim != value) {
                _alpha = value;
                updateAlphaAllChild();
            }
        }
    }
    
    /// <summary>
    /// Before Start both arrays are null, so no child changes, though _lastAlphaForAnim still takes
    /// the value. An empty array is fetched again so that children added later are picked up.
    /// </summary>
    public void updateAlphaAllChild() {
        if(_sprAr != null) {
            if(_sprAr.Length == 0) {
                _sprAr = GetComponentsInChildren<exSprite>();
            }
            foreach(exSprite spr in _sprAr) {
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, _alpha);
            }
        }
        
        if(_sprFontAr != null) {
            if(_sprFontAr.Length == 0) {
                _sprFontAr = GetComponentsInChildren<exSpriteFont>();
            }
            foreach(exSpriteFont fontSpr in _sprFontAr) {
                fontSpr.topColor = new Color(fontSpr.topColor.r, fontSpr.topColor.g, fontSpr.topColor.b, _alpha);
                fontSpr.botColor = new Color(fontSpr.botColor.r, fontSpr.botColor.g, fontSpr.botColor.b, _alpha);
            }
        }
        _lastAlphaForAnim = _alpha;
    }
    
    
    /// <summary>
    /// Example: alphaForAnim goes to 0.5 while the last applied value is 1, so alpha becomes 0.5;
    /// the next frame sees no difference.
    /// </summary>
    protected virtual void Update() {
        if(alphaForAnim != _lastAlphaForAnim) {
            alpha = alphaForAnim;
        }
    }
}
