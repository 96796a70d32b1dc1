// Stand-in for the Umeng analytics plugin: each call is logged.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Debug.Log("Umeng: start " + appKey + " " + channelId);
        }

        public static void SetLogEnabled(bool value)
        {
            Debug.Log("Umeng: log " + value);
        }
    }

    public static class GA
    {
        public static void StartLevel(string level)
        {
            Debug.Log("Umeng: start level " + level);
        }
    }
}
