/*
 * Checks that crystals and level written through the save manager read back unchanged after a
 * saved engine reset and reboot, and that writing those prefs directly, without the manager, makes
 * its reads fall back to 0 and the start level.
 */
using UnityEngine;
using StandInPlayer;
using Xunit;

public class SaveGameManagerTests : GameTest
{
	// Crystals and level are written with their check values; a tampered value reads as 0 / the start level.
	[Fact]
	public void CheckValuesGuardCrystalsAndLevelAcrossARelaunch()
	{
		GamePlayer.Boot();
		LAPSaveGameManager save = The<LAPSaveGameManager>();
		save.setIntPlayerPrefWithKey(LAPSaveGameManager.MYCRYSTAL, 3000);
		save.setIntPlayerPrefWithKey(LAPSaveGameManager.MYLV, 5);
		PlayerPrefs.Save();
		// Saving before the reset keeps these prefs for the next boot.
		Engine.Reset();

		Assert.Equal(157, PlayerPrefs.GetInt(LAPSaveGameManager.K_CRYSTAL_SLUG));
		GamePlayer.Boot();
		save = The<LAPSaveGameManager>();
		Assert.Equal(3000, save.getIntPlayerPref(LAPSaveGameManager.MYCRYSTAL));
		Assert.Equal(5, save.getIntPlayerPref(LAPSaveGameManager.MYLV));

		// Direct writes leave the check values as they were, so the reads below reject them.
		PlayerPrefs.SetInt(LAPSaveGameManager.MYCRYSTAL, 99999);
		PlayerPrefs.SetInt(LAPSaveGameManager.MYLV, 40);
		Assert.Equal(0, save.getIntPlayerPref(LAPSaveGameManager.MYCRYSTAL));
		Assert.Equal(LAPSetting.START_LV, save.getIntPlayerPref(LAPSaveGameManager.MYLV));
	}
}
