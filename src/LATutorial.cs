/*
 * Shows one-time tips on game screens. LATutorialData holds each tip's text, position and the
 * screen, level and skill points it needs. LATutorial walks the tips in list order, shows the
 * first one not yet done when its conditions hold, and records a tip as done in player prefs after
 * the player taps and releases. The tip object is made from tutorialPF on demand, moved between
 * tips and destroyed when no tip applies.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plain data for one tip; slug is also the player pref key for its done flag.
/// </summary>
public class LATutorialData
{
    public string slug;
    public string requireScreen;
    public int requireLv;
    public int requireSkillPts;
    public string msg;
    public Vector2 showPoint;

    public LATutorialData(string slug, string requireScreen, int reqLv, int reqSkillPts, string msg, Vector2 showPoint)
    {
        this.slug = slug;
        this.requireScreen = requireScreen;
        this.requireLv = reqLv;
        this.requireSkillPts = reqSkillPts;
        this.msg = msg;
        this.showPoint = showPoint;
    }
}

public class LATutorial : Singleton<LATutorial>
{
    public GameObject tutorialPF;

    private GameObject _tutorialObj;
    private Button[] _btArr;
    private Button[] _btScreenArr;
    private exSpriteFont _tutorialMsgSpr;
    private List<LATutorialData> _tipsList;
    private Dictionary<string, bool> _doneTutorial;
    private LATutorialData _currentTutorial;
    private bool _isShowingTutorial = false;
    private bool _everClick;

    /// <summary>
    /// The order of tips here sets the order they appear in; maxLvTest needs level 90 and 5 skill
    /// points.
    /// </summary>
    public LATutorial()
    {
        _tipsList = new List<LATutorialData>();
        _tipsList.Add(new LATutorialData("teachLvUp", LAPScreenControl.SELECTSKILLSCREEN, 2, 1, "Click + to upgrade skill", new Vector2(-30, 45.73f)));
        _tipsList.Add(new LATutorialData("teachEquipSkill", LAPScreenControl.SELECTSKILLSCREEN, 2, 1, "Click any skill to equip", new Vector2(-43, 104)));
        _tipsList.Add(new LATutorialData("maxLvTest", LAPScreenControl.SELECTSKILLSCREEN, 90, 5, "congratz you lv is max", new Vector2(-43, 104)));
        _doneTutorial = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Stays true for 0.2 s after a tip is hidden, because the flag is cleared by a delayed Invoke.
    /// </summary>
    public bool hasAnyShowingTutorial()
    {
       return _isShowingTutorial;
    }

    void Start()
    {

    }

    /// <summary>
    /// Clears each tip's saved done flag, so all tips can appear again.
    /// </summary>
    private void resetTutorial()
    {
        if (_tipsList == null)
            return;
        foreach (LATutorialData tutorialData in _tipsList)
        {
            Singleton<LAPSaveGameManager>.instance.setBoolPlayerPref(tutorialData.slug, false);
        }
    }

    public void checkShowNewTutorial()
    {
        // Cleared first, so if the loop finds nothing the tip object is destroyed below and the
        // showing flag cleared 0.2 s later.
        _currentTutorial = null;
        if (_tipsList == null)
            return;

        // Only the first tip not yet done is considered, since the loop breaks whether or not that
        // tip is shown. Example: if teachLvUp is done and the player is level 1, the loop stops at
        // teachEquipSkill, so maxLvTest is not checked.
        foreach (LATutorialData tutorialData in _tipsList)
        {
            if (everDoneTutorial(tutorialData.slug))
            {
                continue;
            }
            if (canShowTutorial(tutorialData))
            {
                if (_tutorialObj == null)
                {
                    // The first tip instantiates the prefab at showPoint, keeping the prefab's z;
                    // later tips move the same object.
                    _tutorialObj = Instantiate(tutorialPF, new Vector3(tutorialData.showPoint.x, tutorialData.showPoint.y, tutorialPF.transform.localPosition.z), Quaternion.identity) as GameObject;
                }
                else
                {
                    _tutorialObj.transform.localPosition = new Vector3(tutorialData.showPoint.x, tutorialData.showPoint.y, tutorialPF.transform.localPosition.z);
                }
                if (!_tutorialMsgSpr)
                {
                    if (_tutorialObj)
                    {
                        // The message sprite is looked up once under the child named textSprFnt
                        // and kept for later tips.
                        Transform textSprFntTr = _tutorialObj.transform.Find("textSprFnt");
                        _tutorialMsgSpr = textSprFntTr.GetComponentInChildren<exSpriteFont>();
                    }
                    else
                    {
                        Debug.LogError("Not found tutorialObj");
                    }
                }
                if (_tutorialMsgSpr)
                {
                    _tutorialMsgSpr.text = tutorialData.msg;
                    _currentTutorial = tutorialData;
                    _isShowingTutorial = true;
                }
                else
                {
                    Debug.LogError("Not found _tutorialMsgSpr");
                }

            }
            else
            {
                // Conditions not met: no tip is current, so the block below removes any tip
                // already on screen.
                _currentTutorial = null;
                this.Invoke("invokeResetCurrentTutorial", 0.2f);
            }
            break;

        }
        if (_currentTutorial == null && _tutorialObj != null)
        {
            Destroy(_tutorialObj.gameObject);
            _tutorialObj = null;
            this.Invoke("invokeResetCurrentTutorial", 0.2f);
        }
    }

    private void invokeResetCurrentTutorial()
    {
        _isShowingTutorial = false;
    }

    /// <summary>
    /// Reads the done flag from player prefs on every call and caches it in _doneTutorial.
    /// </summary>
    private bool everDoneTutorial(string tutorialSlug)
    {
        _doneTutorial[tutorialSlug] = Singleton<LAPSaveGameManager>.instance.getBoolPlayerPref(tutorialSlug);
        if (_doneTutorial.ContainsKey(tutorialSlug) && _doneTutorial[tutorialSlug])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: teachLvUp shows only on the skill selection screen, with level at least 2 and at
    /// least 1 skill point.
    /// </summary>
    private bool canShowTutorial(LATutorialData tutorialData)
    {
        if (everDoneTutorial(tutorialData.slug))
            return false;
        if (Singleton<LAPScreenControl>.instance.currentScreen != tutorialData.requireScreen)
            return false;
        if (Singleton<LAPPlayerInfo>.instance.level < tutorialData.requireLv)
            return false;
        if (Singleton<LAPPlayerInfo>.instance.skillPoint < tutorialData.requireSkillPts)
            return false;
        return true;
    }

    /// <summary>
    /// A tap finishes the current tip: a touch or mouse press sets _everClick, and the first later
    /// frame with no touches marks the tip done and looks for the next one.
    /// </summary>
    void Update()
    {
        if (_currentTutorial == null)
        {
            return;
        }
        // This check runs before _everClick is set in the same frame, so completion happens at the
        // earliest one frame after the press.
        if (Input.touchCount == 0 && _everClick)
        {
            Singleton<LAPSaveGameManager>.instance.setBoolPlayerPref(_currentTutorial.slug, true);
            this.checkShowNewTutorial();
            _everClick = false;
        }
        if (Input.touchCount > 0)
        {
            _everClick = true;
        }
        if (Input.GetMouseButtonDown(0))
        {
            _everClick = true;
        }
    }
}
