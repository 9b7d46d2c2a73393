// Stand-in for the ad service: prints what would be shown; nothing is fetched. The remove-ads
// purchase is not made here: nothing sets _RemoveAdPrefs, so ads stay on.
using System;

public static class MoPubAds
{
    public static string _interstitialOnGpEndId = "gameplay-end-interstitial";
    public static string _RemoveAdPrefs = "RemoveAdsPurchased";

    public static void hideBanner ()
    {
        Console.WriteLine ("Ads: banner hidden");
    }

    public static void showBanner ()
    {
        Console.WriteLine ("Ads: banner shown");
    }

    public static void showAd (string adUnitId)
    {
        Console.WriteLine ("Ads: showing " + adUnitId);
    }
}
