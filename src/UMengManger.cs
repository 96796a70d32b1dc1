/*
 * Starts Umeng analytics with a platform-specific app key and channel, through a singleton created
 * on first use.
 */
using UnityEngine;


public class UMengManger : MonoBehaviour
{


    string androidID = "YOUR_UMENG_ANDROID_APPKEY";
    string iosID = "YOUR_UMENG_IOS_APPKEY";

    private static UMengManger _inter;



    public static UMengManger inter
    {
        get
        {
            // The first access creates a GameObject with this component and keeps it across scene
            // loads.
            if (_inter == null)
            {
                GameObject newGo = new GameObject();
                newGo.AddComponent<UMengManger>();
                DontDestroyOnLoad(newGo);
                _inter = newGo.GetComponent<UMengManger>();
            }
            return _inter;
        }
    }


    public void Init()
    {
        string appid = iosID;
        string channel = "App Store";
        // Android uses the Android key and the Google Play channel; any other platform uses the
        // iOS key and App Store.
        if (Application.platform == RuntimePlatform.Android)
        {
            appid = androidID;
            channel = "Google Play";
        }
        Umeng.Analytics.StartWithAppKeyAndChannelId(appid, channel);
        Umeng.Analytics.SetLogEnabled(false);
        Umeng.GA.StartLevel("Start");

    }

    // Update is called once per frame
    void Update()
    {

    }
}
