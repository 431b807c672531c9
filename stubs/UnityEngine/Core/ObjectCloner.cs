// Engine stand-in: Instantiate as a deep copy of an object tree and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly HashSet<Type> EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };
        static readonly Dictionary<Type, List<FieldInfo>> s_fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> s_serializedCache = new Dictionary<Type, List<FieldInfo>>();

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).m_gameObject : null);
            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            if (srcGo == null)
            {
                Object copy = (Object)CopyInstance(original, map, 0, true);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Messages.CallIfExists(copy, "Awake"); Messages.CallIfExists(copy, "OnEnable"); }
                return copy;
            }

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(srcGo, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.name = srcGo.name + "(Clone)";

            Transform rt = root.m_transform;
            Transform st = srcGo.m_transform;
            if (parent != null) { rt.m_parent = parent; parent.m_children.Add(rt); }
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            else if (worldSpace && parent != null) { rt.position = st.position; rt.rotation = st.rotation; }

            Activate(root, parent);
            EngineLoop.RefreshActive(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, true);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            dst.m_activeSelf = src.m_activeSelf;
            if (src.m_transform.GetType() != typeof(Transform))
                dst.m_transform.ReplaceWith((Transform)EngineLoop.CreateComponentInstance(src.m_transform.GetType()));
            Transform s = src.m_transform, d = dst.m_transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            map[s] = d;
            pairs.Add(new KeyValuePair<Component, Component>(s, d));
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n = EngineLoop.CreateComponentInstance(c.GetType());
                n.m_gameObject = dst;
                n.hideFlags = c.hideFlags;
                if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
                dst.m_components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in s.m_children)
            {
                if (child.m_gameObject.m_destroyed) continue;
                GameObject cc = CopyTree(child.m_gameObject, map, pairs);
                cc.m_transform.m_parent = d;
                d.m_children.Add(cc.m_transform);
            }
            return dst;
        }

        // Turns a copied tree into scene objects (registered, not yet awakened).
        static void Activate(GameObject go, Transform parent)
        {
            bool template = parent != null && parent.m_gameObject != null && parent.m_gameObject.m_template;
            go.m_template = template;
            if (!template)
            {
                go.m_activeCached = false;
                EngineLoop.Register(go);
            }
            foreach (Transform c in go.m_transform.m_children) Activate(c.m_gameObject, go.m_transform);
        }

        // ---- fields ----
        static bool IsEngineType(Type t) { return t.Assembly == EngineAssembly; }

        // Fields that the editor would serialize on a script: public or [SerializeField], not static/readonly/[NonSerialized].
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> all;
            lock (s_serializedCache)
            {
                if (s_serializedCache.TryGetValue(type, out all)) return all;
                all = new List<FieldInfo>();
                for (Type t = type; t != null && !EngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                            all.Add(f);
                s_serializedCache[type] = all;
            }
            return all;
        }

        // As the serializer does for a new script: a null serialized field of a [Serializable] class gets
        // a new instance (its own such fields likewise, depth-bounded), an array or list an empty one.
        internal static void InitSerializedFields(object obj, int depth)
        {
            if (depth > 6 || (depth == 0 && IsEngineType(obj.GetType()))) return;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(obj) != null || !IsSerializable(t, 0) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t == typeof(string)) continue;
                object v;
                if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType) v = Activator.CreateInstance(t);
                else if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(InstanceFields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                {
                    v = Activator.CreateInstance(t, true);
                    InitSerializedFields(v, depth + 1);
                }
                else continue;
                f.SetValue(obj, v);
            }
        }

        // Fields copied by Instantiate: every field of engine-declared parts, serialized fields of game-declared parts.
        static List<FieldInfo> CopiedFields(Type type)
        {
            List<FieldInfo> list;
            lock (s_fieldCache)
            {
                if (s_fieldCache.TryGetValue(type, out list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && !EngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                    {
                        if (IsEngineType(t)) { if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f); }
                        else if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, 0))
                            list.Add(f);
                    }
                s_fieldCache[type] = list;
            }
            return list;
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // This stub counts a collection of collections as serializable, for example a
            // List<List<int>> or an int[][] whose innermost element type is at most two levels
            // deep, while Unity's serializer does not serialize such nested collections directly.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType) return false;
            if (IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Type || v is Delegate) return v is Delegate ? null : v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;   // outside the copied tree: shared
            if (depth > 8) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), typeof(Delegate).IsAssignableFrom(t.GetElementType()) ? 0 : a.Length);
                map[v] = n;
                for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v;
                IList n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (object e in l) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (t.IsValueType)
            {
                if (IsEngineType(t) || t.IsPrimitive) return v;
                object boxed = CopyInstance(v, map, depth, false);
                return boxed;
            }
            if (!IsEngineType(t) && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            if (t.IsGenericType && !IsEngineType(t)) return v;
            return CopyInstance(v, map, depth, false);
        }

        // A new object of the same type with its fields copied (engine types: all fields; game types: serialized ones).
        static object CopyInstance(object src, Dictionary<object, object> map, int depth, bool isObject)
        {
            Type t = src.GetType();
            object dst;
            try { dst = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { dst = RuntimeHelpers.GetUninitializedObject(t); }
            map[src] = dst;
            for (Type tt = t; tt != null && tt != typeof(object) && !EngineBases.Contains(tt); tt = tt.BaseType)
                foreach (FieldInfo f in tt.GetFields(InstanceFields))
                {
                    bool copy = IsEngineType(tt)
                        ? !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, 0);
                    if (copy) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
                }
            if (isObject) ((Object)dst).hideFlags = ((Object)src).hideFlags;
            return dst;
        }
    }
}
