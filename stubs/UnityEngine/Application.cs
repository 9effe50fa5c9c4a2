// Part of the Unity stand-in: Application, Time, Debug, Screen and Caching.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>The platform the code believes it runs on (settable by the host; Android by default).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        /// <summary>
        /// Unlike Unity, which gives a cache folder of the app's own, this stub returns the
        /// system's shared temporary folder.
        /// </summary>
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always false in this stub, even when platform is set to an editor value; in Unity it is
        /// true when running in the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Set once Application.Quit has been called.</summary>
        public static bool quitRequested { get; private set; }

        /// <summary>
        /// This stub only prints the address to the console. Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// This stub only records the request and prints a line, and the process keeps running.
        /// Unity closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.WriteLine("[Application.Quit]"); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// This stub returns deltaTime unchanged. Unity's value is smoothed over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        static void Out(string kind, object message)
        {
            if (Engine.Quiet) return;
            Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        static void Err(string kind, object message)
        {
            Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Out("", message); }
        public static void Log(object message, Object context) { Out("", message); }
        public static void LogFormat(string format, params object[] args) { Out("", string.Format(format, args)); }
        public static void LogWarning(object message) { Out("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Out("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Out("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Err("Error: ", message); }
        public static void LogError(object message, Object context) { Err("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Err("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Err("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Err("Exception: ", exception); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static float dpi { get; set; } = 420f;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        /// <summary>
        /// This stub returns true without deleting anything. Unity clears its cache.
        /// </summary>
        public static bool CleanCache() { return true; }
    }
}

namespace UnityEngine.Assertions
{
    // Imported by the code (CircleLine), no member called.
    public static class Assert { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(System.Action<bool> callback);
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    // The platform sign-in: it answers for one local test account, Engine.SocialUserId.
    public static class Social
    {
        class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get { return authenticated ? Engine.SocialUserId : "0"; } }
            public string userName { get { return authenticated ? Engine.SocialUserId : ""; } }
            public void Authenticate(System.Action<bool> callback)
            {
                authenticated = Engine.SocialUserId != null;
                callback(authenticated);
            }
        }
        static readonly LocalUser user = new LocalUser();
        public static SocialPlatforms.ILocalUser localUser { get { return user; } }
    }
}
