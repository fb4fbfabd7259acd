/*
 * Wraps Unity PlayerPrefs with typed getters and setters keyed by the string constants below. The
 * crystal and level values are guarded by a check key: setIntPlayerPrefWithKey stores the value
 * together with a key derived by getSecurityKey, and getIntPlayerPref recomputes that key on read
 * and replaces a mismatching value with a fallback. Booleans are stored as the ints 0 and 1.
 */
using UnityEngine;


public class LAPSaveGameManager : Singleton<LAPSaveGameManager> {
	public static readonly string FB_ID = "fbid";
	public static readonly string HEART = "heart";
	public static readonly string MYEXP = "myExp";
	public static readonly string MYLV = "myLv";
	public static readonly string MYCRYSTAL = "myCrystal";
	public static readonly string MYSKILLPOINT = "mySkillPoint";
	public static readonly string HIGHSCORE = "myHighScore";
	public static readonly string RANK = "rank";
	public static readonly string EVER_INVITE = "everinvite";
	public static readonly string EVER_RATE = "everrate";
	public static readonly string IS_IN_GLOBAL_RANKING = "isInGlobalRanking";
	public static readonly string CURRENT_SKILLBONUS = "currentskillbonus";
	public static readonly string SKILLPACK01 = "skillpack01";
	public static readonly string SKILLPACK02 = "skillpack02";
	public static readonly string K_CRYSTAL_SLUG = "k1";
	public static readonly string K_LV_SLUG = "k2";
	public static readonly string PLAY_FIRSTTIME = "isFirstTimePlay";
	public static readonly string LASTDATEPLAY = "lastDatePlay";
	public static readonly string LASTTIMEPLAYED = "lasttimeplayed";
	public static readonly string TIMEHOUR = "timeHour";
	public static readonly string TIMEMINUTE = "timeMinute";
	public static readonly string HEART_TIME_MINUTE = "counthearttimeminute";
	public static readonly string HEART_TIME_SECOND = "counthearttimesecond";
	public static readonly string LASTTIMESENDHEARTID = "lastTimeSendHeartId";
	public static readonly string LAST_TIME_INVITE_SHOW = "lasttimeinviteshow";
	public static readonly string LAST_TIME_RATE_SHOW = "lasttimerateshow";


    public static readonly string MUTESFX = "muteSFX";
    public static readonly string MUTEBGM = "muteBGM";


	private bool _isGameCenterEnabled = true;
	
	public bool isGameCenterEnabled {
		get { return _isGameCenterEnabled; }
		set { _isGameCenterEnabled = value; }
	}
	
	/// <summary>
	/// Returns 0 for every slug; no stored data is read.
	/// </summary>
	public int getAchivementProgress (string slug) {
		return 0;
	}
	
	public void setIntPlayerPref (string slug, int intValue) {
		PlayerPrefs.SetInt(slug,intValue);
	}
	
	/// <summary>
	/// Plain keys return the stored int, or 0 when missing. For crystal and level, the matching
	/// check key is read through the plain path and compared. A value with no check key saved is
	/// accepted as is, so values written with setIntPlayerPref alone pass until a key exists. A
	/// mismatch logs, reports to LAPMainControl and returns 0 crystals or START_LV.
	/// </summary>
	public int getIntPlayerPref (string slug) {
		int securityKeyValue = 0;
		int dataValue = PlayerPrefs.GetInt(slug);
		if(slug == MYCRYSTAL) {
			securityKeyValue = getIntPlayerPref(K_CRYSTAL_SLUG);
			if(securityKeyValue == getSecurityKey(K_CRYSTAL_SLUG, dataValue) || PlayerPrefs.HasKey(K_CRYSTAL_SLUG) == false) {
				return dataValue;
			}else {
				Debug.Log("cheat detected <MYCRYSTAL>");
				Singleton<LAPMainControl>.instance.googleTrack("crystal Cheated");
				return 0;
			}
		}else if(slug == MYLV) {
			securityKeyValue = getIntPlayerPref(K_LV_SLUG);
			if(securityKeyValue == getSecurityKey(K_LV_SLUG, dataValue) || PlayerPrefs.HasKey(K_LV_SLUG) == false) {
				return dataValue;
			}else {
				Debug.Log("cheat detected <MYLV> "+securityKeyValue+" - "+getSecurityKey(K_LV_SLUG, dataValue));
				Singleton<LAPMainControl>.instance.googleTrack("level Cheated");
				return LAPSetting.START_LV;
			}
		}
		return PlayerPrefs.GetInt(slug);
	}
	
	
	public void setFloatPlayerPref (string slug, float fltValue) {
		PlayerPrefs.SetFloat(slug,fltValue);
	}
	
	public float getFloatPlayerPref (string slug) {
		return PlayerPrefs.GetFloat(slug);
	}
	
	
	public void setStrPlayerPref (string slug, string strValue) {
		PlayerPrefs.SetString(slug,strValue);
	}
	
	public string getStrPlayerPref (string slug) {
		return PlayerPrefs.GetString(slug);
	}
	
	/// <summary>
	/// Integer division floors non-negative data before 7 is added. For example, 3000 crystals give
	/// 3000/20 = 150, so the key is 157; level 5 gives 5/2 = 2, so the key is 9. Every value in the
	/// same bucket (crystals 3000 to 3019) therefore shares a key. Other key types log an error and
	/// return 0.
	/// </summary>
	public int getSecurityKey (string keyType, int data) {
		int keyValue = 0;
		
		if(keyType == K_CRYSTAL_SLUG) {
			keyValue = Mathf.FloorToInt(data / 20) + 7; 
		}else if (keyType == K_LV_SLUG) {
			keyValue = Mathf.FloorToInt(data / 2) + 7; 
		}else {
			Debug.LogError("LAPSaveGameManager : getSecurityKey error : securitykey invalid");
		}
		
		return keyValue;
	}
	
	/// <summary>
	/// Only MYCRYSTAL and MYLV are handled; any other slug is ignored without writing anything.
	/// </summary>
	public void setIntPlayerPrefWithKey (string keyType, int data) {
		if(keyType == MYCRYSTAL) {
			setIntPlayerPref(MYCRYSTAL, data);
			setIntPlayerPref(K_CRYSTAL_SLUG, getSecurityKey(K_CRYSTAL_SLUG, data));
		}else if(keyType == MYLV) {
			setIntPlayerPref(MYLV, data);
			setIntPlayerPref(K_LV_SLUG, getSecurityKey(K_LV_SLUG, data));
		}
	}
	
	
	public void setBoolPlayerPref (string slug, bool boolValue) {
		int valueInt = 0;
		if(boolValue == true) {
			valueInt = 1;
		}else {
			valueInt = 0;
		}
		PlayerPrefs.SetInt(slug,valueInt);
	}
	
	/// <summary>
	/// Only a stored 1 reads as true; a missing key (0) or any other int reads as false.
	/// </summary>
	public bool getBoolPlayerPref (string slug) {
		int valueInt = PlayerPrefs.GetInt(slug);
		if(valueInt == 1) {
			return true;
		}else {
			return false;
		}
	}
}
