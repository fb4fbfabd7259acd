using UnityEngine;
using System.Security.Cryptography;

public class LAStoreKit : Singleton<LAStoreKit>
{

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

    private bool _isBuying = false;
    /// <summary>
    /// Read-only from outside; buyHeart returns early while it is true, so a second heart purchase
    /// cannot start then.
    /// </summary>
    public bool isBuying
    {
        get
        {
            return _isBuying;
        }
    }

    public void buyItem(string itemId)
    {
    }

    /// <summary>
    /// Marks that coins were bought and adds the amount straight to the player's crystal balance,
    /// with no upper bound.
    /// </summary>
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
    }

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
    /// Stores the purchase count keyed by price tier through LAParse; the tier value is passed on
    /// as given.
    /// </summary>
    private void savePurchaseCount(int priceTier)
    {
        Singleton<LAParse>.instance.saveAddPurchase(priceTier);
    }
}
