/*
 * Shows a banner ad through AdMobPlugin. The banner is created and requested once, when the
 * network check passes, either at Start or on a later ShowBanner call. Plugin events are
 * subscribed in OnEnable and removed in OnDisable, and a received ad is shown only while the
 * device is still online.
 */
using UnityEngine;

public class LAPAdMobControl : Singleton<LAPAdMobControl>
{

    private string _adId = "YOUR_ADMOB_PUBLISHER_ID";
    private bool _everCreatedBanner = false;

    private void checkCreateBanner()
    {
        if (_everCreatedBanner)
        {
            return;
        }
        if (!Singleton<LANetWork>.instance.isConnectedToInternet)
        {
            return;
        }
        // The flag is set only after the connectivity check, so if the app starts offline a later
        // ShowBanner can still create the banner.
        _everCreatedBanner = true;
        // The JSON carries background colors for the ad request.
        string json = @"{""color_bg"":""AAAAFF"", ""color_bg_top"":""FFFFFF""}";
        AdMobPlugin.CreateBannerView(_adId, AdMobPlugin.AdSize.Banner, false);
        print("-- Created Banner View");
        AdMobPlugin.RequestBannerAd(true, json);
        print("-- Requested Banner Ad");
    }

    void Start()
    {
        print("-- LAPAdMobControl Start");
        checkCreateBanner();
    }

    /// <summary>
    /// Each += here is paired with a -= in OnDisable, so a disabled object keeps no plugin
    /// subscriptions.
    /// </summary>
    void OnEnable()
    {
        print("-- Registering for AdMob Events");
        AdMobPlugin.ReceivedAd += HandleReceivedAd;
        AdMobPlugin.FailedToReceiveAd += HandleFailedToReceiveAd;
        AdMobPlugin.ShowingOverlay += HandleShowingOverlay;
        AdMobPlugin.DismissedOverlay += HandleDismissedOverlay;
        AdMobPlugin.LeavingApplication += HandleLeavingApplication;
    }

    void OnDisable()
    {
        print("-- Unregistering for AdMob Events");
        AdMobPlugin.ReceivedAd -= HandleReceivedAd;
        AdMobPlugin.FailedToReceiveAd -= HandleFailedToReceiveAd;
        AdMobPlugin.ShowingOverlay -= HandleShowingOverlay;
        AdMobPlugin.DismissedOverlay -= HandleDismissedOverlay;
        AdMobPlugin.LeavingApplication -= HandleLeavingApplication;
    }

    public void HandleReceivedAd()
    {
        print("-- HandleReceivedAd event received");
        if (Singleton<LANetWork>.instance.isConnectedToInternet)
        {
            AdMobPlugin.ShowBannerView();
        }
    }

    public void HandleFailedToReceiveAd(string message)
    {
        print("-- HandleFailedToReceiveAd event received with message:");
        print(message);
    }

    public void HandleShowingOverlay()
    {
        print("-- HandleShowingOverlay event received");
    }

    public void HandleDismissingOverlay()
    {
        print("-- HandleDismissingOverlay event received");
    }

    public void HandleDismissedOverlay()
    {
        print("-- HandleDismissedOverlay event received");
    }

    public void HandleLeavingApplication()
    {
        print("-- HandleLeavingApplication event received");
    }

    /// <summary>
    /// Hides the banner without any network check or creation.
    /// </summary>
    public void HideBanner()
    {
        AdMobPlugin.HideBannerView();
    }

    /// <summary>
    /// Does nothing while offline; otherwise makes sure the banner exists before showing it.
    /// </summary>
    public void ShowBanner()
    {
        if (Singleton<LANetWork>.instance.isConnectedToInternet)
        {
            checkCreateBanner();
            AdMobPlugin.ShowBannerView();
        }
    }

}
