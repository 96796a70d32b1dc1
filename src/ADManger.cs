/*
 * Manages Google Mobile Ads banner and interstitial ads plus Unity Ads through one lazily created
 * instance that survives scene loads. Init sets the unit IDs and hooks the interstitial events. It
 * then creates a bottom-centre banner, preloads an interstitial and initializes Unity Ads.
 * Interstitials follow a cycle: a load sets isInterstitialAdReady, opening one clears it, and a
 * new load is requested after each show and each close. The static Show, Hide and ADHight act on
 * the banner and do nothing or return 0 while it does not exist.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class ADManger : MonoBehaviour
{
    /// <summary>
    /// Ad unit IDs handed to GoogleMobileAd in Init, one pair per platform.
    /// </summary>
    private static string androidBanner = "YOUR_ANDROID_BANNER_UNIT_ID";
    private static string androidInterstitial = "YOUR_ANDROID_INTERSTITIAL_UNIT_ID";
    private static string iosBanner = "YOUR_IOS_BANNER_UNIT_ID";
    private static string iosInterstitial = "YOUR_IOS_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// Unity Ads game IDs; Init picks the Android one on Android and the iOS one on every other
    /// platform.
    /// </summary>
    private static string unityAdsAndroidID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    private static string unityAdsIosID = "YOUR_UNITY_ADS_IOS_GAME_ID";

    /// <summary>
    /// Ads start only once the local clock reaches this moment; see isShowDate.
    /// </summary>
    private static DateTime showDate = new DateTime(2014, 8, 18);

    /// <summary>
    /// Set by OnInterstitialLoaded and cleared by OnInterstitialOpened; ShowInterstitial does
    /// nothing while it is false.
    /// </summary>
    private bool isInterstitialAdReady = false;

    /// <summary>
    /// Stays null until Init gets past its checks, and while it is null OnLevelWasLoaded keeps
    /// calling Init.
    /// </summary>
    private GoogleMobileAdBanner banner;

    private static ADManger _inter;

    /// <summary>
    /// Banner height rescaled to a 1920-pixel-high reference screen and truncated by integer
    /// division; e.g. a 100 px banner on a 960 px screen gives 100 * 1920 / 960 = 200. Reading it
    /// creates the manager if none exists yet.
    /// </summary>
    public static int ADHight
    {
        get
        {
            if (null == inter.banner)
            {
                return 0;
            }
            if (!inter.banner.IsOnScreen)
            {
                return 0;
            }
            return (inter.banner.height * 1920) / Screen.height;
        }
    }

    /// <summary>
    /// Returns the Android banner ID on every platform.
    /// </summary>
    public static string getAdmobBannerId
    {
        get
        {
            return androidBanner;
        }
    }

    public static ADManger inter
    {
        get
        {
            // The first access builds a GameObject carrying this component and keeps it across
            // scene loads, so the instance and its banner persist and OnLevelWasLoaded keeps
            // firing on it.
            if (_inter == null)
            {
                GameObject obj = new GameObject();
                obj.AddComponent<ADManger>();
                DontDestroyOnLoad(obj);
                _inter = obj.GetComponent<ADManger>();

            }
            return _inter;
        }
    }
    /// <summary>
    /// Does nothing before showDate or while offline. No banner is created then, and the static
    /// Show and Hide find banner null and do nothing.
    /// </summary>
    public void Init()
    {
        if (!isShowDate)
        {
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Not Reachable");
            return;
        }
        Debug.Log("InitAD");

        GoogleMobileAd.Init();

        GoogleMobileAd.SetBannersUnitID(androidBanner, iosBanner, string.Empty);
        GoogleMobileAd.SetInterstisialsUnitID(androidInterstitial, iosInterstitial, string.Empty);

        GoogleMobileAd.AddTestDevice("YOUR_TEST_DEVICE_ID");
        // These handlers keep isInterstitialAdReady in step with the SDK and request the next
        // interstitial after one closes.
        GoogleMobileAd.controller.OnInterstitialLoaded += OnInterstitialLoaded;
        GoogleMobileAd.controller.OnInterstitialOpened += OnInterstitialOpened;
        GoogleMobileAd.controller.OnInterstitialClosed += OnInterstitialClosed;

        banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.BANNER);

        // Preloading here is what lets ShowInterstitial find an ad ready later.
        GoogleMobileAd.LoadInterstitialAd();

        string unityAdsID = unityAdsIosID;
        if (Application.platform == RuntimePlatform.Android)
        {
            unityAdsID = unityAdsAndroidID;
        }
        // The second argument turns on Unity Ads test mode.
        Advertisement.Initialize(unityAdsID, true);
    }

    /// <summary>
    /// Runs on every scene load and, while no banner exists (Init skipped it before the show date
    /// or offline), runs Init again, so the banner comes only with the SDK set up.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (null == banner)
        {
            Init();
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        // Each return of focus schedules an interstitial 0.3 s later, which is shown only if one
        // is ready by then.
        if (focus == true)
        {
            DelayShowInterstitial(0.3f);
        }
    }

    void showAds()
    {
        ShowInterstitial();
    }

    public void DelayShowInterstitial(float delay)
    {
        // Invoke finds the method by its name string, so renaming showAds breaks this call without
        // a compile error.
        Invoke("showAds", delay);
    }

    public static void ShowInterstitial()
    {
        // Nothing is shown until Init has loaded an interstitial, so not before the show date.
        if (!inter.isInterstitialAdReady)
        {
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Not Reachable");
            return;
        }
        GoogleMobileAd.ShowInterstitialAd();
        // Requests the next interstitial right after showing this one.
        GoogleMobileAd.LoadInterstitialAd();
    }

    public static bool ShowUnityAds()
    {
        return ShowUnityAds(null);
    }

    /// <summary>
    /// With no options the default placement is shown; with options the rewardedVideo placement is
    /// used and the options are passed along. Returns true only if an ad was shown and false when
    /// that placement is not ready.
    /// </summary>
    public static bool ShowUnityAds(ShowOptions options)
    {
        if (options == null)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
                return true;
            }
        }
        else
        {
            string zone = "rewardedVideo";
            if (Advertisement.IsReady(zone))
            {
                Advertisement.Show(zone, options);
                return true;
            }
        }
        return false;
    }

    public static void Hide()
    {
        if (null != inter.banner)
        {
            inter.banner.Hide();
        }
    }

    public static void Show()
    {
        if (null != inter.banner)
        {
            inter.banner.Show();
        }
    }

    void OnInterstitialLoaded()
    {
        isInterstitialAdReady = true;
    }

    void OnInterstitialOpened()
    {
        isInterstitialAdReady = false;
    }

    void OnInterstitialClosed()
    {
        GoogleMobileAd.LoadInterstitialAd();
    }

    /// <summary>
    /// True once showDate is earlier than or equal to the current local time, and it logs every
    /// time it is true; Init reads it on each call.
    /// </summary>
    public static bool isShowDate
    {
        get
        {
            DateTime time = DateTime.Now;
            if (DateTime.Compare(showDate, time) <= 0)
            {
                Debug.Log("Is Show AD Date.");
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
