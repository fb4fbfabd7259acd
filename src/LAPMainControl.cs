/*
 * Kept across scenes, this singleton caches the atlas indices of the five idle gem sprites. It
 * also saves and restores heart timing around app pause and quit, forwards screen names to Google
 * Analytics and reloads a logged-in player's data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Debug = UnityEngine.Debug;


public class LAPMainControl : Singleton<LAPMainControl>
{
    private bool _cheatMode = false;
    public bool cheatMode
    {
        get
        {
            return _cheatMode;
        }
    }

    public exAtlas puzzleAtlas;
    Dictionary<string, int> _cacheAtlasIndex = new Dictionary<string, int>();
    private string[] _gemKeys = {
        "red_Idle_01"  , "blue_Idle_01",   "green_Idle_01"  , 
        "yellow_Idle_01", "purple_Idle_01"};


    public exAtlas UIAtlas;
    public exAtlas UIAtlas2;


    private float _version;
    private bool _everPause;

    private bool _isCall = false;
    private bool _isCallSeasonEnd = false;
    private DateTime _pauseTime;
    private DateTime _resumeTime;

    /// <summary>
    /// Indices are looked up once here on the singleton instance's puzzleAtlas; getCacheAtlasIndex
    /// only reads this cache.
    /// </summary>
    private void Awake()
    {
        this.isDontDestroy = true;
        _pauseTime = DateTime.Now;
        for (int i = 0; i < _gemKeys.Length; i++)
        {
            string gemKey = _gemKeys[i];
            _cacheAtlasIndex[gemKey] = Singleton<LAPMainControl>.instance.puzzleAtlas.GetIndexByName(gemKey);
        }
    }

    /// <summary>
    /// Unknown keys are logged as errors and map to index 0.
    /// </summary>
    public int getCacheAtlasIndex(string key)
    {
        if (!_cacheAtlasIndex.ContainsKey(key))
        {
            Debug.LogError("not found key " + key);
            return 0;
        }
        return _cacheAtlasIndex[key];
    }


    void Start()
    {
    }

    /// <summary>
    /// The pause time is stored when the app pauses, and the gap until resume is handed to
    /// checkPauseIncreaseHeart. _pauseTime starts at Awake, so a resume with no pause before it
    /// measures from startup.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _pauseTime = DateTime.Now;
            Singleton<LAPPlayerInfo>.instance.saveHeartTime();
        }
        else
        {
            _resumeTime = DateTime.Now;
            Singleton<LAPPlayerInfo>.instance.checkPauseIncreaseHeart(_resumeTime - _pauseTime);
        }
    }

    /// <summary>
    /// Saves the heart time first, then writes PlayerPrefs to disk.
    /// </summary>
    void OnApplicationQuit()
    {
        Singleton<LAPPlayerInfo>.instance.saveHeartTime();
        PlayerPrefs.Save();
    }

    public void googleTrack(string message)
    {
        // Logs a warning instead of throwing when no GoogleAnalytics instance exists.
        if (GoogleAnalytics.instance)
        {
            GoogleAnalytics.instance.LogScreen(message);
        }
        else
        {
            Debug.LogWarning("google analytic instance not found.");
        }
    }

    /// <summary>
    /// Does nothing unless the Facebook session is logged in; skill points and friend data are
    /// reset before user data and friend scores are loaded again.
    /// </summary>
    public void resetAll()
    {
        if (!Singleton<LAPFacebook>.instance.isLoggedIn())
        {
            return;
        }
        Singleton<LAPPlayerInfo>.instance.resetSkillpoint(false);
        Singleton<LAPPlayerInfo>.instance.resetFriendsParse();
        Singleton<LAParse>.instance.loadMyUserData();
        Singleton<LAParse>.instance.loadFriendScore(Singleton<LAPPlayerInfo>.instance.friendIdList);
    }
}
