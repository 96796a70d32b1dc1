// Stand-in for Unity Ads (UnityEngine.Advertisements): a local video service, ready once initialised; showing
// a video "plays" it at once and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady()
        {
            return initialized;
        }

        public static bool IsReady(string zoneId)
        {
            return initialized;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(initialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
