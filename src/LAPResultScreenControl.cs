/*
 * Fills the result screen's text from LAPPlayerInfo and toggles the high-score and level-up groups
 * layered over it. Start and setSprFnt each look up the resultSet text fields only while a cached
 * one is missing, so either may run first. setObj must run before the show and enable methods,
 * because it caches both groups and their buttons. Showing either group disables this popup and
 * pauses the character animation; hiding it re-enables the popup and restarts the animation.
 */
using UnityEngine;

public class LAPResultScreenControl : PopUp {

    exSpriteFont _scoreSprFnt;
    exSpriteFont _bestScoreSprFnt;
    exSpriteFont _crystalScoreSprFnt;
    exSpriteFont _expLabelSprFnt;
    exSpriteFont _maxComboSprFnt;
    exSpriteFont _playTimeSprFnt;
    exSpriteFont _expMaxLabelSprFnt;
    exSpriteAnimation _charIconSprAnim;
    GameObject _highScoreSetGObj;
    GameObject _lvUpSetGObj;
    LAPHighScorePopup _highScoreCo;
    Button[] _highScoreBtArr;
    Button[] _lvUpBtArr;

	protected override void Start () {
		base.Start();

        if(!_bestScoreSprFnt){
            _bestScoreSprFnt = transform.Find("resultSet").Find("BestScore").GetComponent<exSpriteFont>();
        }

        if(!_crystalScoreSprFnt){
            _crystalScoreSprFnt = transform.Find("resultSet").Find("CrystalScore").GetComponent<exSpriteFont>();
        }

        if(!_expLabelSprFnt){
            _expLabelSprFnt = transform.Find("resultSet").Find("EXPLabel").GetComponent<exSpriteFont>();
            // The EXP number starts hidden; setSprFnt later shows either it or the max label,
            // depending on level.
            _expLabelSprFnt.gameObject.SetActive(false);
        }

        if(!_expMaxLabelSprFnt){
            _expMaxLabelSprFnt = transform.Find("resultSet").Find("EXPMaxLabel").GetComponent<exSpriteFont>();
        }

        if(!_playTimeSprFnt){
            _playTimeSprFnt = transform.Find("resultSet").Find("playTimeFnt").GetComponent<exSpriteFont>();
        }

        if(!_charIconSprAnim){
            _charIconSprAnim = transform.Find("resultSet").Find("charIcon").GetComponent<exSpriteAnimation>();
            // Started only when first looked up here; disablePopup and enablePopup pause and
            // restart it later.
            _charIconSprAnim.Play("charScoreSprAnim");
        }
    }

    public void setSprFnt(){
        if(!_scoreSprFnt){
            _scoreSprFnt = transform.Find("resultSet").Find("Score").GetComponent<exSpriteFont>();
        }

        if(!_maxComboSprFnt){
            _maxComboSprFnt = transform.Find("resultSet").Find("maxComboFnt").GetComponent<exSpriteFont>();
        }

        if(!_expLabelSprFnt){
            _expLabelSprFnt = transform.Find("resultSet").Find("EXPLabel").GetComponent<exSpriteFont>();
        }

        if(!_expMaxLabelSprFnt){
            _expMaxLabelSprFnt = transform.Find("resultSet").Find("EXPMaxLabel").GetComponent<exSpriteFont>();
        }

        if(!_crystalScoreSprFnt){
            _crystalScoreSprFnt = transform.Find("resultSet").Find("CrystalScore").GetComponent<exSpriteFont>();
        }

        if(!_bestScoreSprFnt){
            _bestScoreSprFnt = transform.Find("resultSet").Find("BestScore").GetComponent<exSpriteFont>();
        }

        if(!_playTimeSprFnt){
            _playTimeSprFnt = transform.Find("resultSet").Find("playTimeFnt").GetComponent<exSpriteFont>();
        }

        // For example, with highScore 500 and score 620, highScore becomes 620 and BestScore shows
        // 620; a lower score leaves both unchanged.
        if(LAPPlayerInfo.instance.highScore < LAPPlayerInfo.instance.score){
            // must set highScore before continue, else (if highScore have set from serv but not set number ) will set bestScore again.
            LAPPlayerInfo.instance.highScore = LAPPlayerInfo.instance.score;
        }
        // Numbers become text by concatenating them with an empty string.
        _maxComboSprFnt.text = "" + LAPPlayerInfo.instance.maxBonusCombo;
        _scoreSprFnt.text = "" + LAPPlayerInfo.instance.score;
        // At or above LAPSetting.MAX_LV, the EXP number is swapped for the max label.
        if(LAPPlayerInfo.instance.level >= LAPSetting.MAX_LV){
            _expLabelSprFnt.gameObject.SetActive(false);
            _expMaxLabelSprFnt.gameObject.SetActive(true);
        } else {
            _expLabelSprFnt.gameObject.SetActive(true);
            _expMaxLabelSprFnt.gameObject.SetActive(false);
            _expLabelSprFnt.text = "" + LAPPlayerInfo.instance.lastExp;
        }

        _crystalScoreSprFnt.text = "" + LAPPlayerInfo.instance.lastCrystal;
        _bestScoreSprFnt.text = "" + LAPPlayerInfo.instance.highScore;
        _playTimeSprFnt.text = "" + LAPPlayerInfo.instance.timeCountPlay;
    }

    public void setObj(){
        // GameObject.Find only sees active objects, so both groups must be active when this runs.
        // The buttons are collected before the groups are hidden, because GetComponentsInChildren
        // skips inactive objects by default.
        _highScoreSetGObj = GameObject.Find("highScoreSetGroup");
        _highScoreBtArr = _highScoreSetGObj.GetComponentsInChildren<Button>();
        _highScoreCo = _highScoreSetGObj.GetComponent<LAPHighScorePopup>();
        _highScoreSetGObj.SetActive(false);
        
        _lvUpSetGObj = GameObject.Find("lvUpSetGroup");
        _lvUpBtArr = _lvUpSetGObj.GetComponentsInChildren<Button>();
        _lvUpSetGObj.SetActive(false);
    }

    /// <summary>
    /// The group is activated before setHighScore runs on it, and this popup stays disabled while
    /// the group shows.
    /// </summary>
    public void showHideHighScoreSetGroup(bool isShow){
        _highScoreSetGObj.SetActive(isShow);
        if(isShow){
            _highScoreCo.setHighScore();
            disablePopup();
        } else {
            enablePopup();
        }
    }

    /// <summary>
    /// Looks up the icon here as well, so this works even if Start has not cached it yet.
    /// </summary>
    public override void disablePopup(){
        base.disablePopup();
        if(!_charIconSprAnim){
            _charIconSprAnim = transform.Find("resultSet").Find("charIcon").GetComponent<exSpriteAnimation>();
        }
        _charIconSprAnim.Pause();
    }

    public override void enablePopup(){
        base.enablePopup();
        if(!_charIconSprAnim){
            _charIconSprAnim = transform.Find("resultSet").Find("charIcon").GetComponent<exSpriteAnimation>();
        }
        _charIconSprAnim.PlayDefault();
    }

    	
	/// <summary>
	/// Caches resultSet and its start position once; unlike the pause popup, later calls do not
	/// move it back, and showblackAlpha runs on every call.
	/// </summary>
	public void findSetObj(){
        if (!_groupObj) {
			// find config set
			_groupObj = transform.Find("resultSet").gameObject;
			_startOptionGroup = _groupObj.transform.position;
		} 

        // change alpha
		showblackAlpha();
    }

    /// <summary>
    /// Unlike the high-score group, this popup is disabled before LAPLVUpPopup.setLv runs.
    /// </summary>
    public void showHideLvUpSetGroup(bool isShow){
        _lvUpSetGObj.SetActive(isShow);
        if(isShow){
            disablePopup();
            LAPLVUpPopup.instance.setLv();
        } else {
            enablePopup();
        }
    }

    /// <summary>
    /// Toggles mouse input on each button that setObj cached; an empty array changes nothing.
    /// </summary>
    public void enableDisableLvUp(bool isEnable){
        if(isEnable){
            foreach(Button bt in _lvUpBtArr){
                bt.enableMouse();
            }
        } else {
            foreach(Button bt in _lvUpBtArr){
                bt.disableMouse();
            }
        }
    }

    /// <summary>
    /// Same as enableDisableLvUp, but for the high-score group's buttons.
    /// </summary>
    public void enableDisableHighScore(bool isEnable){
        if(isEnable){
            foreach(Button bt in _highScoreBtArr){
                bt.enableMouse();
            }
        } else {
            foreach(Button bt in _highScoreBtArr){
                bt.disableMouse();
            }
        }
    }
}
