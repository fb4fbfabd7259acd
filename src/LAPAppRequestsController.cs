/*
 * Keeps a registry of pending Facebook app requests, each id paired with its raw request object,
 * and raises onAddAppReqIdSend whenever an id is added or removed so listeners can refresh.
 * removeReq and removeReqSelected read the sender id from the request's "from" dictionary, may
 * send a request back through LAPFacebook, drop the id locally and then issue an FB.API DELETE for
 * it. The local removal happens before the DELETE result arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LAPAppRequestsController : Singleton<LAPAppRequestsController> 
{
	/// <summary>
	/// Raised after every successful add and every successful remove, despite the name.
	/// </summary>
	public delegate void addappReqIdSentEvent();
	public event addappReqIdSentEvent onAddAppReqIdSend;
	
	private bool _isLoadAppReqFinish = false;
	/// <summary>
	/// Keeps ids unique and in arrival order; the dictionary below holds the request object per id,
	/// and add, remove and clear keep both in step.
	/// </summary>
	private List<string> _appReqIdList = new List<string>();
	private Dictionary<string, object> _appReqIdToObjDic = new Dictionary<string, object>();
	
	/// <summary>
	/// Matched against the text after "type:" in a request's "data" field in removeReqSelected.
	/// </summary>
	public static readonly string SEND = "send";
    public static readonly string SENDBACK = "sendback";
	
	public bool isLoadAppReqFinish {
		get { 
			return _isLoadAppReqFinish; 
		}
		set { 
			_isLoadAppReqFinish = value; 
		}
	}
	
	/// <summary>
	/// Returns the live list, so changes made through it skip the dictionary and the event.
	/// </summary>
	public List<string> appReqIdList {
		get {
			return _appReqIdList;
		}
		
	}
	
	public Dictionary<string, object> appReqIdToObjDic {
		get { 
			return _appReqIdToObjDic; 
		}
	}
	
	public void resetEvent() {
		onAddAppReqIdSend = null;
	}
	
	/// <summary>
	/// A duplicate id is ignored: the stored object is not replaced and no event fires.
	/// </summary>
	public void addappReqIdSend (string appReqId, object obj) {
		if (!appReqIdList.Contains(appReqId)) {
			appReqIdList.Add(appReqId);
			appReqIdToObjDic[appReqId] = obj;

			if (onAddAppReqIdSend != null) {
				onAddAppReqIdSend();
			}
		}
		
	}

	public void removeAppReqIdSend (string appReqId) {
		if (appReqIdList.Contains(appReqId)) {
			appReqIdList.Remove(appReqId);
			appReqIdToObjDic.Remove(appReqId);
			
			if (onAddAppReqIdSend != null) {
				onAddAppReqIdSend();
			}
		}

	}

    /// <summary>
    /// Unlike add and remove, clearing raises no event.
    /// </summary>
    public void clearAppReqId() {
        appReqIdList.Clear();
        appReqIdToObjDic.Clear();
    }

	/// <summary>
	/// The stored object must be a Dictionary with a "from" Dictionary holding "id", or the casts
	/// throw. Here a request is sent back to the sender with no check of the request type.
	/// </summary>
	public void removeReq (string appReq) {
		if (appReqIdList.Contains(appReq)) {
            Dictionary<string, object> requestDic = (Dictionary<string, object>)appReqIdToObjDic[appReq];
            Dictionary<string, object> userFromDic = (Dictionary<string, object>)requestDic["from"];
            string idStr = userFromDic["id"].ToString();
            Debug.Log ("[remove userId]: " + idStr );

            Singleton<LAPFacebook>.instance.callFBToSendReqBack(userFromDic["id"].ToString());

            // The id leaves the local registry even if the DELETE later fails.
            removeAppReqIdSend(appReq);
            FB.API("/" + appReq, Facebook.HttpMethod.DELETE, removeReqCallback);
		}
	}

	/// <summary>
	/// The parameter hides the appReqIdList property; every key must already be in appReqIdToObjDic
	/// or the lookup throws.
	/// </summary>
	public void removeReqSelected (List<string> appReqIdList) {
        List<string> sendToInviteIdList = new List<string>();
		foreach (string key in appReqIdList) {
            Dictionary<string, object> requestDic = (Dictionary<string, object>)appReqIdToObjDic[key];
            Dictionary<string, object> userFromDic = (Dictionary<string, object>)requestDic["from"];
            string idStr = userFromDic["id"].ToString();
            Debug.Log ("[remove userId]: " + idStr );
            sendToInviteIdList.Add(idStr);

            removeAppReqIdSend(key);

            string[] dataSplit;
            string dataStr;
            string appReqTypeStr = string.Empty;

            // For data "type:sendback,x", the first comma field "type:sendback" yields "sendback".
            // Without the prefix or the "data" key the type stays empty and neither branch below
            // runs.
            if (requestDic.ContainsKey("data")) {
                dataStr = requestDic["data"].ToString();
                dataSplit = dataStr.Split(',');
                string typeField = dataSplit[0];
                string typePrefix = "type:";
                if (typeField.StartsWith(typePrefix)) {
                    appReqTypeStr = typeField.Substring(typePrefix.Length);
                }
            } else {
                Debug.LogError("message type not founded.");
            }


            // A "send" request is deleted with the heart callback; a "sendback" request first
            // sends a request to the sender and is deleted without a heart.
            if (appReqTypeStr == SEND) {
                FB.API("/" + key, Facebook.HttpMethod.DELETE, removeReqCallback);
            } else if (appReqTypeStr == SENDBACK) {
                Singleton<LAPFacebook>.instance.callFBToSendReq(idStr);
                FB.API("/" + key, Facebook.HttpMethod.DELETE, removeReqNoHeartCallback);
            }
        }


	}

	/// <summary>
	/// Adds one heart whenever the call completes, whatever r.Error holds.
	/// </summary>
	private void removeReqCallback(FBResult r) {
		Debug.Log("inDeleteIdReq");
		Debug.Log("[text]: " + r.Text);
		Debug.Log("[Err]: " + r.Error);
		
		Singleton<LAPPlayerInfo>.instance.heartCount++;
	}

    private void removeReqNoHeartCallback(FBResult r) {
        Debug.Log("inDeleteIdReq");
        Debug.Log("[text]: " + r.Text);
        Debug.Log("[Err]: " + r.Error);

    }
}
