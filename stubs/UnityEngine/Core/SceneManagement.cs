// Engine stand-in: scenes. No scene files exist: loading a scene clears the old one's objects and brings none.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_name;
        internal Scene(string name) { m_name = name; }
        public string name { get { return m_name; } }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).m_name == m_name; }
        public override int GetHashCode() { return m_name == null ? 0 : m_name.GetHashCode(); }
    }

    public static class SceneManager
    {
        internal const string BootScene = "Boot";
        internal static string s_activeSceneName = BootScene;
        static readonly List<KeyValuePair<string, LoadSceneMode>> s_pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<AsyncOperation> s_pendingOps = new List<AsyncOperation>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(s_activeSceneName); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Queue(sceneName, mode, op);
            return op;
        }
        static void Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            // Any scene name is queued and later loaded. For a scene that is not in the build
            // settings, Unity instead logs an error and loads nothing.
            s_pending.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
            s_pendingOps.Add(op);
        }

        // Runs the loads asked for before this frame (a scene load finishes on the next frame).
        internal static void ProcessPendingLoads()
        {
            for (int i = 0; i < s_pending.Count; i++)
            {
                AsyncOperation op = s_pendingOps[i];
                // A held-back async load is skipped, and loads queued after it still run. In
                // Unity, a load whose activation is held back also holds the loads queued behind
                // it.
                if (op != null && !op.allowSceneActivation) continue;
                string name = s_pending[i].Key;
                LoadSceneMode mode = s_pending[i].Value;
                s_pending.RemoveAt(i); s_pendingOps.RemoveAt(i); i--;
                if (mode == LoadSceneMode.Single)
                {
                    EngineLoop.DestroySceneObjects();
                    s_activeSceneName = name;
                }
                Scene loaded = new Scene(name);
                if (sceneLoaded != null) sceneLoaded(loaded, mode);
                if (op != null) op.Complete();
            }
        }

        internal static void ResetState()
        {
            s_activeSceneName = BootScene;
            s_pending.Clear();
            s_pendingOps.Clear();
        }
    }
}
