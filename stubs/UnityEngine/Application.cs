// Stand-in for Unity's Application: paths (persistent data in a temp folder or AOK_PERSISTENT_DATA_PATH), platform, quitting.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void RaiseQuitting() => quitting?.Invoke();
        [ThreadStatic] static bool t_InLog;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (!Engine.IsLoopThread && logMessageReceived != null) { Engine.OnLoop(() => RaiseLog(condition, stackTrace, type)); return; }
            if (t_InLog) return;
            t_InLog = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch (Exception) { } finally { t_InLog = false; }
        }

        static string s_PersistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("AOK_PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "AoK", "persistent") : env;
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        /// <summary>
        /// isPlaying and isBatchMode always return true in this stub, unlike Unity, where isPlaying
        /// is false in the editor outside Play mode and isBatchMode is true only when the player is
        /// started in batch mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isBatchMode => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "AoK";
        public static string identifier { get; set; } = "com.pelsalia.aok";
        public static int targetFrameRate { get; set; } = 60;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// OpenURL only writes a log line here, while Unity hands the address to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Engine.RequestQuit();
    }
}
