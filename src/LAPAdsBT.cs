/*
 * Ad button: after the base release it records a tracking event with the URL and opens _urlStr
 * through Application.OpenURL.
 */
using UnityEngine;

public class LAPAdsBT : Button {
    private string _urlStr = string.Empty;
    
    public string urlStr {
        get {
            return _urlStr;
        }
        set {
            _urlStr = value;
        }
    }
    
	protected override void Start () {
        base.Start();
	}
    
    protected override void OnMouseDown() {
        base.OnMouseDown();
    }
    
    protected override void OnMouseUp() {
        base.OnMouseUp();
        
        // An empty URL leaves only the base release effects: sound and the up move.
        if(_urlStr == string.Empty) {
            return;
        }
        
        Singleton<LAPMainControl>.instance.googleTrack("tap Ads : "+_urlStr);
        Application.OpenURL(_urlStr);
    }
}
