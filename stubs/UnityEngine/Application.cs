// Stand-in for UnityEngine.Application and Screen (the Unity engine is not part of this project).
// There is no device here: the platform is this machine's, and Quit only tells the host to stop.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        internal static bool s_QuitRequested;
        static string s_PersistentDataPath;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = "1.0";
        public static string identifier { get { return "com.telratia.trainracing"; } }
        public static string productName { get { return "TrainRacing"; } }
        public static string unityVersion { get { return "stand-in"; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "trainracing-" + Environment.UserName);
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        internal static void Reset(string persistentDataPath)
        {
            s_QuitRequested = false;
            isFocused = true;
            if (persistentDataPath != null) s_PersistentDataPath = persistentDataPath;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            s_QuitRequested = true;
        }

        public static void Quit(int exitCode) { Quit(); }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public enum SystemLanguage
    {
        Danish = 7,
        Dutch = 8,
        English = 10,
        Finnish = 13,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Norwegian = 25,
        Polish = 26,
        Portuguese = 27,
        Russian = 30,
        Spanish = 34,
        Swedish = 35,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }

        internal static void Reset()
        {
            width = 1024;
            height = 768;
            dpi = 160f;
            sleepTimeout = SleepTimeout.SystemSetting;
            fullScreen = true;
        }
    }
}
