// Engine stand-in: the player loop (frames, lifecycle calls, Destroy, Invoke) and the registry of scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

// The Player plays the device's part: its finger, keyboard and IMGUI taps.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static bool s_quitNotified;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float rate; }

        public static bool QuitRequested { get; internal set; }

        /// <summary>True while the device has the application in the background: no frame runs.</summary>
        public static bool Paused { get; private set; }

        /// <summary>The device sends the application to the background (true) or brings it back (false): each awake script gets OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            if (paused == Paused) return;
            Paused = paused;
            foreach (Behaviour b in Behaviours())
                if (b.m_awoken && !b.m_destroyed && b is MonoBehaviour) Messages.Send(b, "OnApplicationPause", paused);
        }

        /// <summary>Runs one frame of the player loop (none while paused).</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            if (Paused) return;
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            Application.FlushThreadedLogs();
            SceneManager.ProcessPendingLoads();
            RunStarts();

            Time.s_inFixedStep = true;
            try
            {
                while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6f)
                {
                    Time.s_fixedTime += Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    Coroutines.Resume(1);
                }
            }
            finally { Time.s_inFixedStep = false; }

            CallAll("Update");
            Coroutines.Resume(0);
            RunInvokes();
            CallAll("LateUpdate");
            GUI.BeginPass();
            // OnGUI runs once per frame here, whereas Unity calls it several times a frame, once
            // for each GUI event such as layout and repaint.
            CallAll("OnGUI");
            Coroutines.Resume(2);
            RunDestroys();

            // A quit request only calls OnApplicationQuit and saves PlayerPrefs, once; any later
            // Frame call still runs a full frame, whereas Unity ends the player after quitting.
            if (QuitRequested && !s_quitNotified)
            {
                s_quitNotified = true;
                foreach (Behaviour b in Behaviours()) if (b.m_awoken) Messages.CallIfExists(b, "OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        /// <summary>Destroys every object and clears all engine state, so a test can start clean.</summary>
        public static void Reset()
        {
            Paused = false;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            s_objects.Clear();
            s_pendingDestroy.Clear();
            s_invokes.Clear();
            Coroutines.Clear();
            SceneManager.ResetState();
            AssetStore.Clear();
            PlayerPrefs.ResetCache();
            Time.ResetState();
            Screen.ResetState();
            QuitRequested = false;
            s_quitNotified = false;
        }

        // ---- registry ----
        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static GameObject[] AllGameObjects()
        {
            s_objects.RemoveAll(g => g.m_destroyed);
            return s_objects.ToArray();
        }
        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in s_objects)
            {
                if (go.m_transform == t) return i;
                if (go.m_transform.m_parent == null && !go.m_destroyed) i++;
            }
            return 0;
        }
        internal static void SetRootIndex(Transform t, int index)
        {
            GameObject me = t.m_gameObject;
            if (!s_objects.Remove(me)) return;
            int roots = 0;
            for (int i = 0; i < s_objects.Count; i++)
            {
                if (s_objects[i].m_transform.m_parent != null || s_objects[i].m_destroyed) continue;
                if (roots == index) { s_objects.Insert(i, me); return; }
                roots++;
            }
            s_objects.Add(me);
        }
        internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                else foreach (Component c in go.m_components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }
        static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in AllGameObjects())
                foreach (Component c in go.m_components) if (c is Behaviour) list.Add((Behaviour)c);
            return list;
        }

        // ---- lifecycle ----
        internal static Component CreateComponentInstance(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("Cannot add component of type " + type.FullName);
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !c.m_gameObject.m_activeCached || c.m_gameObject.m_template) return;
            Awake(b);
            if (b.m_enabled && !b.m_destroyed && c.m_gameObject.m_activeCached) Enable(b);
        }

        internal static void BehaviourEnabledChanged(Behaviour b)
        {
            if (b.m_gameObject == null || b.m_gameObject.m_template || !b.m_gameObject.m_activeCached || !b.m_awoken) return;
            if (b.m_enabled && !b.m_onEnableCalled) Enable(b);
            else if (!b.m_enabled && b.m_onEnableCalled) Disable(b);
        }

        static void Awake(Behaviour b)
        {
            if (b.m_awoken) return;
            b.m_awoken = true;
            Messages.CallIfExists(b, "Awake");
        }
        static void Enable(Behaviour b)
        {
            b.m_onEnableCalled = true;
            Messages.CallIfExists(b, "OnEnable");
        }
        static void Disable(Behaviour b)
        {
            b.m_onEnableCalled = false;
            Messages.CallIfExists(b, "OnDisable");
        }

        // Announces a change of activeInHierarchy to the behaviours of go and its children.
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_template || go.m_destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == go.m_activeCached) return;
            go.m_activeCached = now;
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_destroyed) continue;
                if (go.m_activeCached != now) return;   // a callback changed the state again
                if (now)
                {
                    Awake(b);
                    if (b.m_enabled && !b.m_onEnableCalled && !b.m_destroyed && go.m_activeCached) Enable(b);
                }
                else
                {
                    if (b.m_onEnableCalled) Disable(b);
                    if (b is MonoBehaviour) Coroutines.StopOwner((MonoBehaviour)b);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) RefreshActive(child.m_gameObject);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Behaviour b in Behaviours())
                {
                    if (b.m_started || !b.m_onEnableCalled || !b.m_enabled || b.m_destroyed) continue;
                    b.m_started = true;
                    any = true;
                    object r = Messages.CallIfExists(b, "Start");
                    if (r is IEnumerator && b is MonoBehaviour && b.m_gameObject.activeInHierarchy)
                        Coroutines.Start((MonoBehaviour)b, (IEnumerator)r, null);
                }
                if (!any) break;
            }
        }

        static void CallAll(string method)
        {
            foreach (Behaviour b in Behaviours())
                if (b.m_started && b.m_enabled && b.m_onEnableCalled && !b.m_destroyed)
                    Messages.CallIfExists(b, method);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (Object.IsNull(e.owner)) { s_invokes.Remove(e); continue; }
                if (e.due > Time.time) continue;
                if (e.rate > 0f) e.due += e.rate; else s_invokes.Remove(e);
                // When the named method exists only with one reference-type or object parameter,
                // FindMethod returns it and Call passes null, whereas Unity's Invoke calls only
                // methods without parameters.
                MethodInfo m = Messages.FindMethod(e.owner.GetType(), e.method, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                Messages.Call(e.owner, m, null);
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }
        static void RunDestroys()
        {
            foreach (var p in s_pendingDestroy.ToArray())
            {
                if (p.Value > Time.time + 1e-6f) continue;
                s_pendingDestroy.Remove(p);
                if (!p.Key.m_destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                TearDown(go);
                Transform p = go.m_transform.m_parent;
                if (p != null) { p.m_children.Remove(go.m_transform); go.m_transform.m_parent = null; }
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
                Behaviour b = c as Behaviour;
                if (b != null) Finish(b);
                if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
                c.MarkDestroyed();
                return;
            }
            if (obj is ScriptableObject)
            {
                Messages.CallIfExists(obj, "OnDisable");
                Messages.CallIfExists(obj, "OnDestroy");
            }
            obj.MarkDestroyed();
        }

        static void TearDown(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is Behaviour) Finish((Behaviour)c);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (!child.m_gameObject.m_destroyed) TearDown(child.m_gameObject);
            go.m_activeCached = false;
            go.MarkDestroyed();
            s_objects.Remove(go);
        }

        static void Finish(Behaviour b)
        {
            if (b.m_destroyed) return;
            if (b.m_onEnableCalled) Disable(b);
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null) { Coroutines.StopOwner(mb); CancelInvoke(mb, null); }
            if (b.m_awoken) Messages.CallIfExists(b, "OnDestroy");
        }

        // Called by SceneManager when a scene replaces the current one.
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in AllGameObjects())
                if (go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
        }
    }

    // Finds and calls script methods by name (lifecycle calls, SendMessage, Invoke).
    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Candidates(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            lock (s_cache)
            {
                if (s_cache.TryGetValue(key, out found)) return found;
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                            && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                found = list.ToArray();
                s_cache[key] = found;
            }
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; }
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || ps[0].ParameterType == typeof(object) : ps[0].ParameterType.IsInstanceOfType(value)))
                    one = m;
            }
            if (value != null) return one ?? zero;
            return zero ?? one;
        }

        internal static object Call(object target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return null;
            }
        }

        internal static object CallIfExists(object target, string name)
        {
            foreach (MethodInfo m in Candidates(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Call(target, m, null);
            return null;
        }

        // Calls a named method on one component; true if it has one.
        internal static bool Send(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name, value);
            if (m == null) return false;
            Call(c, m, value);
            return true;
        }

        // Calls a named method on every script of an active object; true if any had one.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) any |= Send(c, name, value);
            return any;
        }
    }

    internal static class TypeResolver
    {
        static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            lock (s_cache)
            {
                if (s_cache.TryGetValue(name, out found)) return found;
                Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in asms) { found = a.GetType(name, false); if (found != null) break; }
                if (found == null)
                    foreach (Assembly a in asms)
                    {
                        Type[] types;
                        try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                        foreach (Type t in types) if (t != null && t.Name == name) { found = t; break; }
                        if (found != null) break;
                    }
                if (found != null) s_cache[name] = found;
            }
            return found;
        }
    }
}
