/*
 * Runs in-app purchases through Billing and applies their results. Crystal packs add crystals and
 * record the price tier, the skill packs save bonus skill points through LAParse, and a heart
 * purchase fills hearts to the maximum. Each answer, paid or not, hides the loading icon and
 * enables popups and buttons again. Restoring purchases goes through the same answer handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using Store;

public class LAStoreKit : Singleton<LAStoreKit>
{

    /// <summary>
    /// Set by addCoin after a crystal pack is paid; callers can read or clear it.
    /// </summary>
    private bool _hasBuyCoin = false;
    public bool hasBuyCoin
    {
        set
        {
            _hasBuyCoin = value;
        }
        get
        {
            return _hasBuyCoin;
        }
    }

    /// <summary>
    /// Guards buyHeart, so a second heart purchase cannot start before the first answer arrives.
    /// </summary>
    private bool _isBuying = false;
    public bool isBuying
    {
        get
        {
            return _isBuying;
        }
    }

    // Crystal packs of the shop: crystals given by buy01..buy03; the price tier is the place (1..3).
    private static readonly string[] CRYSTAL_PACK_IDS = { "buy01", "buy02", "buy03" };
    private static readonly int[] CRYSTAL_PACK_AMOUNTS = { 5000, 12000, 30000 };

    public void buyItem(string itemId)
    {
        Billing.Purchase(this, itemId, onBuyItemAnswer);
    }

    /// <summary>
    /// Example: a paid buy02 is pack 1, giving 12000 crystals and price tier 2; an id not in the
    /// table gives -1 and skips the crystal branch.
    /// </summary>
    private void onBuyItemAnswer(string itemId, bool paid)
    {
        int pack = System.Array.IndexOf(CRYSTAL_PACK_IDS, itemId);
        if (paid && pack >= 0)
        {
            addCoin(CRYSTAL_PACK_AMOUNTS[pack]);
            savePurchaseCount(pack + 1);
        }
        else if (paid && itemId == "skillBonusPack")
        {
            // Saves one more than the current bonus skill point count.
            Singleton<LAParse>.instance.saveSkillPackPurchase(Singleton<LAPPlayerInfo>.instance.currentBonusSkillPoint + 1);
        }
        else if (paid && itemId == "maxSkillPoint")
        {
            Singleton<LAParse>.instance.saveSkillPackPurchase(LAPSetting.MAX_BONUS_SKILL_POINT);
        }
        hideLoadingIcon();
        enablePopup();
        // Only paid crystal packs show the success message.
        if (paid && pack >= 0)
        {
            showBuySuccess();
        }
    }

    public void restorePurchase()
    {
        Billing.Restore(this, onRestoreAnswer);
    }

    // Only maxSkillPoint is given back: crystals and single bonus points are used up when bought.
    private void onRestoreAnswer(List<string> itemIds)
    {
        // If maxSkillPoint is absent, paid is false and the call only resets the UI.
        onBuyItemAnswer("maxSkillPoint", itemIds.Contains("maxSkillPoint"));
    }

    private void addCoin(int coin)
    {

        _hasBuyCoin = true;
        Singleton<LAPPlayerInfo>.instance.myCrystal += coin;

    }

    public void buyHeart(string heartId)
    {
        if (isBuying)
        {
            return;
        }
        _isBuying = true;
        Billing.Purchase(this, heartId, onBuyHeartAnswer);
    }

    /// <summary>
    /// Sets hearts to maxHeart rather than adding to them; _isBuying is cleared whether or not the
    /// purchase was paid.
    /// </summary>
    private void onBuyHeartAnswer(string heartId, bool paid)
    {
        if (paid)
        {
            Singleton<LAPPlayerInfo>.instance.heartCount = Singleton<LAPPlayerInfo>.instance.maxHeart;
        }
        _isBuying = false;
        hideLoadingIcon();
        enablePopup();
    }

    /// <summary>
    /// Only the ranking and skill selection screens have a loading icon to hide.
    /// </summary>
    private void hideLoadingIcon()
    {
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN)
        {
            Singleton<RankingScreen>.instance.HideLoadingIcon();
        }
        else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN)
        {
            Singleton<SelectSkillScreen>.instance.HideLoadingIcon();
        }
    }

    private void enablePopup()
    {
        if (Singleton<PopUp>.instance)
        {
            Singleton<PopUp>.instance.enablePopup();
        }

        if (Singleton<PopUp>.instance)
        {
            Singleton<PopUp>.instance.enablePopup();
        }

        if (Singleton<PopUp>.instance)
        {
            Singleton<PopUp>.instance.enablePopup();
        }

        if (Singleton<LAPUpMain>.instance != null)
        {
            Singleton<LAPUpMain>.instance.enableAllBt();
        }
    }

    private void showBuySuccess()
    {
        if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.RANKINGSCREEN)
        {
            Singleton<RankingScreen>.instance.ShowBuySuccess();
        }
        else if (Singleton<LAPScreenControl>.instance.currentScreen == LAPScreenControl.SELECTSKILLSCREEN)
        {
            Singleton<SelectSkillScreen>.instance.ShowBuySuccess();
        }
    }

    /// <summary>
    /// priceTier is the 1-based pack place, passed on to LAParse.
    /// </summary>
    private void savePurchaseCount(int priceTier)
    {
        Singleton<LAParse>.instance.saveAddPurchase(priceTier);
    }
}
