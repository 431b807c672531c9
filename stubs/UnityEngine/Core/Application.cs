// Engine stand-in: Application (platform, folders, quit, log event) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return "com.example.game"; } }
        [Obsolete] public static string bundleIdentifier { get { return identifier; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-player-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        static string s_dataPath;
        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
                if (!string.IsNullOrEmpty(env)) return env;
                if (s_dataPath == null) s_dataPath = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory) ?? Path.GetFullPath("assets");
                return s_dataPath;
            }
        }
        static string FindAssets(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "assets");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static void Quit() { EngineLoop.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        [Obsolete] public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Single); }
        [Obsolete] public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive); }

        // The thread that first runs a frame counts as the main thread: logMessageReceived
        // is raised there; logs from other threads reach it at the start of the next frame.
        static int s_mainThread = -1;
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_threadedLogs = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        internal static void FlushThreadedLogs()
        {
            s_mainThread = Environment.CurrentManagedThreadId;
            Action a;
            while (s_threadedLogs.TryDequeue(out a)) a();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback threaded = logMessageReceivedThreaded;
            if (threaded != null) threaded(condition, stackTrace, type);
            if (s_mainThread >= 0 && Environment.CurrentManagedThreadId != s_mainThread)
            {
                s_threadedLogs.Enqueue(() => RaiseMain(condition, stackTrace, type));
                return;
            }
            RaiseMain(condition, stackTrace, type);
        }

        static void RaiseMain(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null)
            {
                try { cb(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
            }
        }
    }
}
