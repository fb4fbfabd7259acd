/*
 * Shows a random downloaded ad picture on the loading group's "adsShow" object and brings the
 * continue button back after a delay. Picture URLs and their links are registered through
 * addUrlAdsList. loadTextureList downloads one random URL per call into the texture cache.
 * setLoadingShowAds picks only from URLs whose textures are cached, then shows the ad. The two URL
 * lists, the two dictionaries and the last-pick indexes are shared by these methods; the last-pick
 * indexes keep two picks in a row from landing on the same entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class Ads : Singleton<Ads>
{
    GameObject _loadingGroupObj;
    GameObject _adsObj;
    GameObject _closeAdsObj;
    GameObject _continueBTObj;
    GameObject _frameSetObj;
    GameObject _loadingIconObj;
    LAPAdsBT _adsCo;
    /// <summary>
    /// Frame countdown that Update decrements; reaching zero calls invokeShowBT, and 0 means no
    /// countdown is running.
    /// </summary>
    int _delayShow =0;

    List<string> _urlAdsList = new List<string>();
    List<string> _urlAdsLoadedList = new List<string>();
    Dictionary<string, Texture> _urlStrToTextureDic = new Dictionary<string, Texture>();
    Dictionary<string, string> _urlStrToUrlLinkDic = new Dictionary<string, string>();
    string _toLoadAds = string.Empty;
    /// <summary>
    /// Last 1-based pick of randomLoadedUrl after its no-repeat shift, so it can be 0; -1 until the
    /// first pick.
    /// </summary>
    int _lastRandomLoadedUrl = -1;
    /// <summary>
    /// Same as _lastRandomLoadedUrl, but for randomUrl over every known URL.
    /// </summary>
    int _lastRandomUrl = -1;

    /// <summary>
    /// A picture URL already in the list is ignored, so the link it was first added with is kept.
    /// </summary>
    public void addUrlAdsList(string picUrlStr, string urlLinkStr)
    {
        if (!_urlAdsList.Contains(picUrlStr))
        {
            _urlAdsList.Add(picUrlStr);
            _urlStrToUrlLinkDic[picUrlStr] = urlLinkStr;
        }
    }

    /// <summary>
    /// Starts at most one download per call, and only for a URL not yet cached; an empty pick means
    /// randomUrl has already asked LAParse to load ads again.
    /// </summary>
    public void loadTextureList()
    {
        _toLoadAds = randomUrl();

        if (_toLoadAds != string.Empty)
        if (!_urlStrToTextureDic.ContainsKey(_toLoadAds))
        StartCoroutine(onLoadTextureList(_toLoadAds));
    }

    IEnumerator onLoadTextureList(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // Checked again after the download because another load of the same URL may have finished
        // first, which would otherwise add it to the loaded list twice. A failed download is not kept.
        if (!_urlStrToTextureDic.ContainsKey(url) && string.IsNullOrEmpty(www.error))
        {
            _urlAdsLoadedList.Add(url);
            _urlStrToTextureDic[url] = www.texture;
        }
    }

    string randomLoadedUrl()
    {
        // When nothing has been downloaded yet, asks LAParse for ads again and returns empty,
        // which setLoadingShowAds treats as no ad to show.
        if (!(_urlAdsLoadedList != null && _urlAdsLoadedList.Count != 0))
        {
            //reset list
            LAParse.instance.loadAds();
            return string.Empty;
        }


        //find random index
        int rndIndex = UnityEngine.Random.Range(1, _urlAdsLoadedList.Count + 1);

        //avoid same index compared with last
        if (_lastRandomLoadedUrl != -1)
            if (rndIndex == _lastRandomLoadedUrl)
            {
                // A repeat of the last pick moves one step, down at the top end and up otherwise:
                // with Count 3 and last 2, a roll of 2 becomes 3, list index 2. With one entry, 1
                // becomes 0, which still maps to index 0.
                if (rndIndex >= _urlAdsLoadedList.Count)
                    rndIndex--;
                else
                    rndIndex++;
            }

        _lastRandomLoadedUrl = rndIndex;

        int listIndex = rndIndex > 0 ? rndIndex - 1 : 0;
        print("-- rndIndex " + listIndex);
        if (_urlAdsLoadedList.Count > listIndex && listIndex >= 0)
            return _urlAdsLoadedList[listIndex];
        else
            return _urlAdsLoadedList[0];
    }

    string randomUrl()
    {
        if (!(_urlAdsList != null && _urlAdsList.Count != 0))
        {
            //reset list
            LAParse.instance.loadAds();
            return string.Empty;
        }

        //find random index
        int rndIndex = UnityEngine.Random.Range(1, _urlAdsList.Count + 1);

        //avoid same index compared with last
        if (_lastRandomUrl != -1)
            if (rndIndex == _lastRandomUrl)
            {
                if (rndIndex >= _urlAdsList.Count)
                    rndIndex--;
                else
                    rndIndex++;
            }

        _lastRandomUrl = rndIndex;

        int listIndex = rndIndex > 0 ? rndIndex - 1 : 0;
        if (_urlAdsList.Count > listIndex && listIndex >= 0)
            return _urlAdsList[listIndex];
        else
            return _urlAdsList[0];
    }

    /// <summary>
    /// Caches the loading group and its continue button only when created on the gameplay screen;
    /// otherwise later methods find them lazily.
    /// </summary>
    void Awake()
    {
        if (LAPScreenControl.instance.currentScreen == LAPScreenControl.GAMEPLAYSCREEN)
        {
            if (!_loadingGroupObj)
                _loadingGroupObj = GameObject.Find("loadingGroup");

            if (!_continueBTObj && _loadingGroupObj)
                _continueBTObj = _loadingGroupObj.transform.Find("continueBT").gameObject;
        }
    }

	// Use this for initialization
	void Start () {
        //get ads url from Parse
        LAParse.instance.loadAds();
    }

    /// <summary>
    /// Hides the continue button while an ad shows; invokeShowBT brings it back.
    /// </summary>
    void closeContinueBt()
    {
        if (_continueBTObj == null && _loadingGroupObj != null)
            _continueBTObj = _loadingGroupObj.transform.Find("continueBT").gameObject;
        
        if (_continueBTObj != null)
        _continueBTObj.SetActive(false);
    }

    /// <summary>
    /// Each object is looked up only while its field is empty, and none of them is looked up
    /// without "loadingGroup" in the scene.
    /// </summary>
    void findAdsObj()
    {
        if (_loadingGroupObj == null)
            _loadingGroupObj = GameObject.Find("loadingGroup");

        if (_adsObj == null && _loadingGroupObj != null)
            _adsObj = _loadingGroupObj.transform.Find("adsShow").gameObject;

        if (_adsCo == null && _adsObj != null)
            _adsCo = _adsObj.GetComponent<LAPAdsBT>();

        if (_loadingGroupObj != null)
        {
            if (_frameSetObj == null)
                _frameSetObj = _loadingGroupObj.transform.Find("frameSet").gameObject;

            if (_loadingIconObj == null)
                _loadingIconObj = _loadingGroupObj.transform.Find("loadingIcon").gameObject;
        }
    }

    void hideAds()
    {
        if (_adsObj != null)
            _adsObj.SetActive(false);

        if (_frameSetObj != null)
            _frameSetObj.SetActive(false);
    }

    /// <summary>
    /// Shows a cached ad on the loading screen. When no ad URLs are known, the continue button
    /// reappears after 8 seconds if isNeedShowBT is set.
    /// </summary>
    public void setLoadingShowAds(bool isNeedShowBT = false)
    {

        findAdsObj();

        closeContinueBt();

        // With no ad URLs known, the continue button returns after 8 s by Invoke or 480 frames (8
        // s at 60 fps), whichever comes first, and ads are reloaded when online.
        if (!(_urlAdsList != null && _urlAdsList.Count != 0))
        {
            hideAds();

            if (isNeedShowBT)
            {
                _delayShow = 8 * 60;
                Invoke("invokeShowBT", 8f);
            }

            if (LANetWork.instance.isConnectedToInternet )
            LAParse.instance.loadAds();

            return;
        }

        if (_adsCo == null || _adsObj == null)
            return;

        // Only a cached texture is shown; an empty pick hides the ad and its frame.
        string adPicUrl = randomLoadedUrl();
        if (adPicUrl != string.Empty && _urlStrToTextureDic.ContainsKey(adPicUrl))
        {
            _adsCo.urlStr = _urlStrToUrlLinkDic[adPicUrl];
            _adsObj.renderer.material.mainTexture = _urlStrToTextureDic[adPicUrl];

            LAPMainControl.instance.googleTrack("show Ads : " + adPicUrl);
        }
        else
        {
            hideAds();       
        }

        // With an ad shown the button comes sooner: 5 s by Invoke or 360 frames.
        if (isNeedShowBT)
        {
            _delayShow = 6 * 60;
            Invoke("invokeShowBT", 5f);
        }
    }

    void invokeShowBT()
    {
        // Whichever of Invoke and the frame counter fires first shows the button; the other is dropped.
        _delayShow = 0;
        CancelInvoke("invokeShowBT");

        if (_loadingGroupObj == null)
            _loadingGroupObj = GameObject.Find("loadingGroup");

        if (_continueBTObj == null && _loadingGroupObj != null)
            _continueBTObj = _loadingGroupObj.transform.Find("continueBT").gameObject;

        if (_continueBTObj)
            _continueBTObj.SetActive(true);
        else
            Debug.Log("_continueBTObj is null"); 

        if(_loadingIconObj)
            _loadingIconObj.SetActive(false);
        else
            Debug.Log("_loadingIconObj is null");
    }

    /// <summary>
    /// Counts frames rather than scaled time, so it still reaches zero when Time.timeScale is 0 and
    /// the Invoke timer is paused.
    /// </summary>
    void Update()
    {
        if (_delayShow > 0)
        {
            _delayShow--;
            if (_delayShow == 0)
            {
                invokeShowBT();
            }
        }
    }
}
