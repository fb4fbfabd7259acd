/*
 * Prices skill purchases, level upgrades and hearts in crystals and changes the player's crystal
 * balance held by LAPPlayerInfo. Lookups use the indexers of the two tables, so a slug or level
 * not listed throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class LAPBuySkill : Singleton<LAPBuySkill>
{

    public static readonly Dictionary<string, int> SLUGTOCOST = new Dictionary<string, int>
    {
      {LAPPlayerInfo.BOMBSKILL, 1000},
      {LAPPlayerInfo.COMBOSKILL, 1000},
      {LAPPlayerInfo.SORTCOLORSKILL, 1000},
      {LAPPlayerInfo.TIMESKILL, 1000},
      {LAPPlayerInfo.UPGRADEUFOSKILL, 1000},
    };

    /// <summary>
    /// Level upgrade costs grow by 200 per level, from 200 for level 1 to 1000 for level 5.
    /// </summary>
    public static readonly Dictionary<int, int> LVTOCOST = new Dictionary<int, int>
    {
        {1, 200},
        {2, 400},
        {3, 600},
        {4, 800},
        {5, 1000},
    };

    public static readonly int HEARTCOST = 3000;

    /// <summary>
    /// Deducts the cost when it can be paid, so true means the crystals are already spent: 1500
    /// crystals and a 1000-crystal slug leave 500. buy deducts the cost again, and repay adds it
    /// back.
    /// </summary>
    public bool canBuy(string slug)
    {
        if (Singleton<LAPPlayerInfo>.instance.myCrystal >= SLUGTOCOST[slug])
        {
            Singleton<LAPPlayerInfo>.instance.myCrystal -= SLUGTOCOST[slug];
            return true;
        }
        return false;
    }

    public void buy(string slug)
    {
        Singleton<LAPPlayerInfo>.instance.myCrystal -= SLUGTOCOST[slug];
    }

    public void repay(string slug)
    {
        Singleton<LAPPlayerInfo>.instance.myCrystal += SLUGTOCOST[slug];
    }

    public bool canBuy(int lv)
    {
        if (Singleton<LAPPlayerInfo>.instance.myCrystal >= LVTOCOST[lv])
        {
            Singleton<LAPPlayerInfo>.instance.myCrystal -= LVTOCOST[lv];
            return true;
        }
        return false;
    }

    public void buy(int lv)
    {
        Singleton<LAPPlayerInfo>.instance.myCrystal -= LVTOCOST[lv];
    }

    public void repay(int lv)
    {
        Singleton<LAPPlayerInfo>.instance.myCrystal += LVTOCOST[lv];
    }

    /// <summary>
    /// Only checks the balance; on a shortfall it closes the popup and opens the crystal shop
    /// instead.
    /// </summary>
    public bool canBuyHeart()
    {
        if (Singleton<LAPPlayerInfo>.instance.myCrystal >= HEARTCOST)
        {
            return true;
        }
        Singleton<PopUp>.instance.disablePopup();
        Singleton<LAPUpMain>.instance.showShopCrystalG();
        return false;
    }

    /// <summary>
    /// Deducts without checking the balance, so canBuyHeart is expected first; 3000 crystals buy 5
    /// hearts, and success is shown only on the ranking or skill selection screen.
    /// </summary>
    public void buyHeart()
    {
        Singleton<LAPPlayerInfo>.instance.myCrystal -= HEARTCOST;
        Singleton<LAPPlayerInfo>.instance.heartCount += 5;
        Singleton<PopUp>.instance.disablePopup();
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN)
        {
            Singleton<RankingScreen>.instance.ShowBuySuccess();
        }
        else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN)
        {
            Singleton<SelectSkillScreen>.instance.ShowBuySuccess();
        }
    }

}
