// Stand-in for the Google Mobile Ads plugin (GoogleMobileAd, its controller's events, GoogleMobileAdBanner,
// GADBannerSize): a local ad service. Loading an interstitial makes one ready at once; showing it opens and
// closes it; a banner keeps whether it is on screen and its height.
using System;
using UnityEngine;

public enum GADBannerSize
{
    BANNER
}

public class GoogleMobileAdController
{
    public event Action OnInterstitialLoaded = delegate { };
    public event Action OnInterstitialOpened = delegate { };
    public event Action OnInterstitialClosed = delegate { };

    internal void Loaded() { OnInterstitialLoaded(); }
    internal void Opened() { OnInterstitialOpened(); }
    internal void Closed() { OnInterstitialClosed(); }
}

public class GoogleMobileAdBanner
{
    public bool IsOnScreen = true;
    public int height;

    internal GoogleMobileAdBanner(GADBannerSize size)
    {
        height = 150;
    }

    public void Show()
    {
        IsOnScreen = true;
    }

    public void Hide()
    {
        IsOnScreen = false;
    }
}

public static class GoogleMobileAd
{
    public static readonly GoogleMobileAdController controller = new GoogleMobileAdController();
    public static bool IsInterstitialReady { get; private set; }
    public static int interstitialShowCount;

    public static void Init()
    {
    }

    public static void SetBannersUnitID(string android, string ios, string wp8)
    {
    }

    public static void SetInterstisialsUnitID(string android, string ios, string wp8)
    {
    }

    public static void AddTestDevice(string deviceId)
    {
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        return new GoogleMobileAdBanner(size);
    }

    public static void LoadInterstitialAd()
    {
        IsInterstitialReady = true;
        controller.Loaded();
    }

    public static void ShowInterstitialAd()
    {
        if (!IsInterstitialReady) return;
        IsInterstitialReady = false;
        interstitialShowCount++;
        controller.Opened();
        controller.Closed();
    }
}
