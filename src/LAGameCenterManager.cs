/*
 * Singleton that keeps fifteen string identifiers in five groups of three, a login flag that
 * outside code can only read, and public collections for achievements and per-identifier progress
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class LAGameCenterManager : Singleton<LAGameCenterManager>
{
	/// <summary>
	/// Each identifier is a public static field, so other code reads it by class name without the
	/// singleton instance.
	/// </summary>
	public static string COMBO_BEGINNER = "lab_combo_beginner";
	public static string COMBO_INTERMEDIATE = "lab_combo_intermediate";
	public static string COMBO_MASTER = "lab_combo_master";
	
	public static string SCORE_BEGINNER = "lab_score_beginner";
	public static string SCORE_INTERMEDIATE = "lab_score_intermediate";
	public static string SCORE_MASTER = "lab_score_master";
	
	public static string CRYSTAL_BEGINNER = "lab_crystal_beginner";
	public static string CRYSTAL_INTERMEDIATE = "lab_crystal_intermediate";
	public static string CRYSTAL_MASTER = "lab_crystal_master";

	public static string TROPHY_GOLD = "lab_trophy_gold";
	public static string TROPHY_SILVER = "lab_trophy_silver";
	public static string TROPHY_BRONZE = "lab_trophy_bronze";
	
	public static string LEVEL_BEGINNER= "lab_level_beginner";
	public static string LEVEL_INTERMEDIATE = "lab_level_intermediate";
	public static string LEVEL_MASTER= "lab_level_master";
	
	private bool _isLoggedIn = false;

	/// <summary>
	/// Has no initialiser, so it is null until something assigns it.
	/// </summary>
	public List<IAchievement> allAchivements;

	/// <summary>
	/// Starts empty and maps an identifier string to a float progress value.
	/// </summary>
	public Dictionary<string, float> achivementProgress = new Dictionary<string, float>();

	/// <summary>
	/// Read-only view of _isLoggedIn, which starts false.
	/// </summary>
	public bool isLoggedIn
	{
		get{return _isLoggedIn;}
	}
}
