/*
 * Bridges to an Android cross-promotion Java library through Unity's JNI helpers; on other
 * platforms every call does nothing. Most calls are posted to the current activity's UI thread
 * with runOnUiThread, so they run after the C# call returns. InitZYCrossPromotion sets the
 * library's context, initialises it and requests the exit and pop-window content that
 * ShowPopWindow and CallAppExit show later.
 */
using UnityEngine;

public class ZyManager : MonoBehaviour
{
    /// <summary>
    /// This flag is static, so the pop window is requested at most once per app run. It is set even
    /// on platforms where nothing is shown.
    /// </summary>
    static bool isWindowPopped = false;

    private static string ZYCPClassName = "com.veldalio.crosspromotion.ZYCrossPromotion";

    public static void InitZYCrossPromotion()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass logEx = new AndroidJavaClass("com.veldalio.crosspromotion.LogEx");
            // The library calls run on the Android UI thread in this order: debug logging off,
            // context, init, then the two content requests.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                logEx.CallStatic("setDebug", false);
                AndroidJavaClass crossCPClass = new AndroidJavaClass(ZYCPClassName);

                crossCPClass.CallStatic("setCurrentContext", activity);
                crossCPClass.CallStatic("init");
                crossCPClass.CallStatic("requestExitCP");
                crossCPClass.CallStatic("requestNewPopWindow");
              })
                );
        }
    }

    public static void ShowPopWindow()
    {
        if (!isWindowPopped)
        {

            CallStaticAndroid(ZYCPClassName, "showPopWindow");
            isWindowPopped = true;
        }
    }


    public static void RequestExitCP()
    {
        CallStaticAndroid(ZYCPClassName, "requestExitCP");
    }



    public static void CallAppExit()    {
        if (Application.platform == RuntimePlatform.Android)  {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            
            AndroidJavaClass cp = new AndroidJavaClass(ZYCPClassName);
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>           {
                // If the library reports that it handled the back press, nothing more happens;
                // otherwise its exit cross-promotion is shown.
                if (cp.CallStatic<bool>("onBackPressed"))
                {
                    return;
                }
                
                cp.CallStatic("showExitCP");
                
            })
             );
        }
    }

    /// <summary>
    /// Posts a static call to the UI thread and returns without waiting. Arguments are passed only
    /// when args is not null.
    /// </summary>
    private static void CallStaticAndroid(string className, string methodName, object[] args = null)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass androidClass = new AndroidJavaClass(className);
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                if (args != null)

                {

                    androidClass.CallStatic(methodName, args);

                }


                else

                { androidClass.CallStatic(methodName); }
            }));
        }

    }
    /// <summary>
    /// Calls on the current thread and returns the Java result; off Android it returns default(T),
    /// such as false for bool.
    /// </summary>
    private static T CallStaticAndroid<T>(string className, string methodName, object[] args = null)
    {


        T result = default(T);
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass androidClass = new AndroidJavaClass(className);
            if (args != null)            {               result = androidClass.CallStatic<T>(methodName, args);            }
            else   {   result = androidClass.CallStatic<T>(methodName);  }
        }   return result;

    }



}
