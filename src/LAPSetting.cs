/*
 * Holds fixed game tuning values as static readonly fields read by other classes;
 * LAPSaveGameManager, for example, falls back to START_LV when a saved level fails its check. The
 * values are set when the type initializes and cannot change at run time.
 */
using UnityEngine;

public static class LAPSetting {
	public static readonly int SEASON_DAY_CNT = 7;
	public static readonly int MAX_SEASON = 4;
	public static readonly int MAX_RANKING_LIST = 100;
	
	public static readonly int START_LV = 1;
	public static readonly int START_CRYSTAL = 3000;
	public static readonly int START_SKILL_POINT = 1;
	public static readonly int SKILL_POINT_MULT = 5;
	public static readonly int EXP_MULT = 1;
	/// <summary>
	/// Has no initializer, so it is always 0.
	/// </summary>
	public static readonly int HARDCODE_EXP;
	
	public static readonly int MAX_LV = 49;
	public static readonly int MAX_SKILLPOINT = 5;
	
	public static readonly float COMBO_CANCEL_PERSKILL_TIME = 0.2f;
	public static readonly int ADD_HEART_TIME_MINUTE = 10;
	public static readonly int PLAY_TIME = 60;
	
	public static readonly float COMBO_CANCEL_TIME = 1f;
	public static readonly int INVITE_CRYSTAL_BONUS = 1000;
	public static readonly int INVITE_LIST_NUMBER = 10;
	
	public static readonly int INVITE_NOTIF_DAYS = 3;
	public static readonly int RATE_NOTIF_DAYS = 2;
	
	public static readonly int IAP_SKILL_POINT_MULT = 5;
	public static readonly int MAX_BONUS_SKILL_POINT = 5;
	
}
