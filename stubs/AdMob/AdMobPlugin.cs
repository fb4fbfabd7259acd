// Stand-in for the AdMob plug-in's AdMobPlugin: no ads are shown; each call is logged. A banner ad requested
// after a banner view was created arrives at once (ReceivedAd), otherwise the request fails
// (FailedToReceiveAd).
using System;
using UnityEngine;

public static class AdMobPlugin
{
	public enum AdSize
	{
		Banner
	}

	private static bool _bannerCreated;

	public static event Action ReceivedAd;
	public static event Action<string> FailedToReceiveAd;
// The overlay events come from taps on a shown ad, which the stand-in never has.
#pragma warning disable 0067
	public static event Action ShowingOverlay;
	public static event Action DismissedOverlay;
	public static event Action LeavingApplication;
#pragma warning restore 0067

	public static void CreateBannerView(string publisherId, AdSize adSize, bool positionAtTop)
	{
		_bannerCreated = true;
		Debug.Log("AdMob stand-in: CreateBannerView " + publisherId + " " + adSize + (positionAtTop ? " top" : " bottom"));
	}

	public static void RequestBannerAd(bool isTesting, string extras)
	{
		Debug.Log("AdMob stand-in: RequestBannerAd testing=" + isTesting + " extras=" + extras);
		if (_bannerCreated)
		{
			if (ReceivedAd != null)
				ReceivedAd();
		}
		else if (FailedToReceiveAd != null)
		{
			FailedToReceiveAd("No banner view was created.");
		}
	}

	public static void ShowBannerView()
	{
		Debug.Log("AdMob stand-in: ShowBannerView");
	}

	public static void HideBannerView()
	{
		Debug.Log("AdMob stand-in: HideBannerView");
	}
}
