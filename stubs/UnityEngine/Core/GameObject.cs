// Engine stand-in: GameObject (components, activation, tags, layers, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_activeCached;      // activeInHierarchy as last announced to the behaviours
        internal bool m_template;          // a loaded prefab asset: not in the scene, never awakened
        internal bool m_dontDestroyOnLoad;
        string m_tag = "Untagged";
        int m_layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null) foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_template = template;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!template)
            {
                EngineLoop.Register(this);
                m_activeCached = true;
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }

        /// <summary>
        /// In this stub any string is stored as the tag and null becomes "Untagged", while Unity
        /// rejects a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_tag == tag; }
        public int layer
        {
            get { return m_layer; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                m_layer = value;
            }
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_template || m_destroyed) return false;
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            EngineLoop.RefreshActive(this);
        }

        /// <summary>
        /// This stub creates only an empty object named after the primitive type, with just its
        /// Transform, while Unity's CreatePrimitive also adds a mesh filter, a mesh renderer and a
        /// collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            if (componentType == typeof(RectTransform) || componentType.IsSubclassOf(typeof(Transform)))
            {
                if (componentType.IsInstanceOfType(m_transform)) return m_transform;
                Transform nt = (Transform)EngineLoop.CreateComponentInstance(componentType);
                m_transform.ReplaceWith(nt);
                return nt;
            }
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            }
            Component c = EngineLoop.CreateComponentInstance(componentType);
            c.m_gameObject = this;
            ObjectCloner.InitSerializedFields(c, 0);
            m_components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }
        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.m_template && !go.activeInHierarchy) return;
            if (!includeInactive && go.m_template && !go.m_activeSelf) return;
            foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in go.m_transform.m_children) CollectInChildren(child.m_gameObject, type, includeInactive, list);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_gameObject.m_template && !t.m_gameObject.activeInHierarchy) continue;
                Component c = t.m_gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        internal static T[] ToArray<T>(Component[] comps)
        {
            T[] arr = new T[comps.Length];
            for (int i = 0; i < comps.Length; i++) arr[i] = (T)(object)comps[i];
            return arr;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool any = Messages.Send(go, methodName, parameter);
            foreach (Transform child in go.m_transform.m_children.ToArray()) any |= Broadcast(child.m_gameObject, methodName, parameter);
            return any;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (rooted && go.m_transform.m_parent != null) continue;
                if (parts.Length == 1) return go;
                Transform t = go.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            foreach (Component c in m_components) c.MarkDestroyed();
        }
    }
}
