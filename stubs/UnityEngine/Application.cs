// Stand-in for UnityEngine.Application and Resources: the loaded level, LoadLevel at the end of the frame,
// the platform (the game is a phone game: Android), and the assets the start registers under Resources paths.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static int targetFrameRate { get; set; }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void LoadLevel(string name)
        {
            Player.LoadLevel(name);
        }
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            Object asset;
            return Player.resources.TryGetValue(path, out asset) && type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
