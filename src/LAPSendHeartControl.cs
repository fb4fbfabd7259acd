/*
 * Tracks the friend ids the player has sent a heart to, saved through LAParse.saveSendHeart as one
 * ';'-joined string such as "11;22". checkResetSendHeart must run before splitStringIdToList,
 * because the reset flag it sets decides whether the saved list is loaded or wiped. The add
 * methods append new ids and save the whole list again.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using System;

public class LAPSendHeartControl : Singleton<LAPSendHeartControl>
{
    bool _isResetDay;
    TimeSpan _oneDay = new TimeSpan(1,0,0,0,0);
    List<string> _userIdSendHeartList = new List<string>();

    void Start()
    {

    }

    public List<string> userIdSendHeartList
    {
        get { return _userIdSendHeartList; }
    }

    public void checkResetSendHeart(string date)
    {
        if (date == string.Empty)
            return;

        DateTime savedDate;

        // DateTime.Parse throws on text it can't read as a date.
        savedDate = DateTime.Parse(date);

        TimeSpan elapsed = DateTime.Now - savedDate;

        if (elapsed > _oneDay)
            _isResetDay = true;
        else
        {
            // A new calendar day also resets: saved at 23:00, checked at 01:00, only 2 hours pass
            // but the day differs.
            if (DateTime.Now.Day != savedDate.Day)
                _isResetDay = true;
            else
                _isResetDay = false;
        }
    }

    public void splitStringIdToList(string idStr)
    {
        _userIdSendHeartList.Clear();

        if (idStr == string.Empty)
            return;

        // On a new day the saved string is replaced by an empty one and the list stays empty.
        if (_isResetDay)
        {
            LAParse.instance.saveSendHeart(string.Empty);
            return;
        }

        // Duplicate ids in the saved string are kept once.
        string[] idArr = idStr.Split(';');

        if (idArr.Length > 0)
        {
            foreach(string id in idArr)
            {
                if (!_userIdSendHeartList.Contains(id))
                _userIdSendHeartList.Add(id);
            }
        }
    }

    /// <summary>
    /// An id already in the list causes no save; otherwise the full list is saved, e.g. "11;22"
    /// plus 33 becomes "11;22;33".
    /// </summary>
    public void addIdListToStringforAddLAParse(string friendId)
    {
        if (_userIdSendHeartList.Contains(friendId))
            return;

        _userIdSendHeartList.Add(friendId);

        string resultStr = string.Empty;

        if (_userIdSendHeartList.Count > 0)
        {
            foreach (string id in _userIdSendHeartList)
            {
                if (resultStr != string.Empty)
                    resultStr += ";";
                resultStr += id;
            }
        }

        LAParse.instance.saveSendHeart(resultStr);
    }

    /// <summary>
    /// Reads '&amp;'-separated pairs and keeps the value of each part starting with "to":
    /// "x=1&amp;to[0]=11&amp;to[1]=22" adds 11 and 22. Each new id also hides its send-heart
    /// button, and the whole list is saved when not empty.
    /// </summary>
    public void addSetIdListForAddLAParse(string textStr)
    {
        if (textStr == string.Empty)
            return;

        string[] parts = textStr.Split('&');
        string joinedIds = string.Empty;
        foreach (string part in parts)
        {
            if (!part.StartsWith("to"))
                continue;
            string[] toPair = part.Split('=');
            if (!_userIdSendHeartList.Contains(toPair[1]))
            {
                _userIdSendHeartList.Add(toPair[1]);
                LAPRankingSlotController.instance.hideSendHeartBT(toPair[1]);
            }
        }

        if (_userIdSendHeartList.Count > 0)
        {
            foreach (string id in _userIdSendHeartList)
            {
                if (joinedIds != string.Empty)
                    joinedIds += ";";
                joinedIds += id;
            }
        }

        if (joinedIds != string.Empty)
        LAParse.instance.saveSendHeart(joinedIds);
    }
}
