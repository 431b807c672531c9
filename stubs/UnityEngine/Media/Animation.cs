// Engine stand-in: legacy Animation and Animator (they keep their parameters and states and move nothing; clips are zero-length, so a state finishes as soon as it starts unless it loops).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        internal AnimationClip() { }
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        // Samples nothing: a placeholder clip has no curves.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal bool m_playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        internal bool Loops { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default); return w == WrapMode.Loop || w == WrapMode.PingPong; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in m_states) if (s.name == name) return s;
            return null;
        }

        // A placeholder's clips are unknown, so a state named by the caller is made on first use
        // (a blank zero-length clip), as the authored component would hold it.
        AnimationState State(string name)
        {
            if (name == null) return null;
            AnimationState s = Find(name);
            if (s == null)
            {
                AnimationClip c = (clip != null && clip.name == name) ? clip : new AnimationClip { name = name };
                s = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
                m_states.Add(s);
            }
            return s;
        }

        public AnimationState this[string name] { get { return State(name); } }
        public AnimationClip GetClip(string name) { AnimationState s = State(name); return s != null ? s.clip : null; }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

        public bool isPlaying { get { foreach (AnimationState s in m_states) if (s.m_playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.m_playing; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null) return false;
            foreach (AnimationState o in m_states) if (o != s) { o.m_playing = false; o.enabled = false; }
            s.enabled = true;
            s.weight = 1f;
            s.time = s.Loops ? 0f : s.length;
            s.m_playing = s.Loops;
            return true;
        }
        public AnimationState PlayQueued(string animation)
        {
            // Every non-looping state has already finished, so a queued one starts now.
            Play(animation);
            return Find(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states) { s.m_playing = false; s.enabled = false; s.time = 0f; }
        }
        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null) { s.m_playing = false; s.enabled = false; s.time = 0f; }
        }
        public void Sample() { }
    }

    // Optimising moves no transforms here: the hierarchy stays as it is.
    public static class AnimatorUtility
    {
        public static void OptimizeTransformHierarchy(GameObject go, string[] exposedTransforms) { }
        public static void DeoptimizeTransformHierarchy(GameObject go) { }
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        internal AnimatorOverrideController() { }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClipPair[] clips { get; set; } = new AnimationClipPair[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_fullPath, m_shortName;
        internal float m_normalizedTime, m_length, m_speed;
        internal bool m_loop;

        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }
        public float speed { get { return m_speed; } }
        public bool loop { get { return m_loop; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == m_fullPath || h == m_shortName);
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        // Parameters live beside the component, so a copy made by Instantiate starts from none, as a new animator does.
        static readonly ConditionalWeakTable<Animator, Dictionary<int, object>> s_params = new ConditionalWeakTable<Animator, Dictionary<int, object>>();
        Dictionary<int, object> m_params { get { return s_params.GetOrCreateValue(this); } }
        int m_stateHash, m_statePathHash;
        int m_stateFrame = -1;

        public float speed { get; set; } = 1f;
        public float playbackTime { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // A name hash: CRC-32 of the UTF-8 name.
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        // Entering a state: its clip is zero-length, so it is current for the frame it was entered in only.
        void Enter(string stateName) { Enter(StringToHash(stateName), StringToHash("Base Layer." + stateName)); }
        void Enter(int shortHash, int pathHash)
        {
            m_stateHash = shortHash;
            m_statePathHash = pathHash;
            m_stateFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_speed = 1f;
            if (m_stateFrame == Time.frameCount)
            {
                info.m_shortName = m_stateHash;
                info.m_fullPath = m_statePathHash;
                info.m_normalizedTime = 0f;
            }
            else
            {
                info.m_normalizedTime = 1f;
            }
            return info;
        }

        public void Play(string stateName) { Enter(stateName); }
        public void Play(string stateName, int layer) { Enter(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); }
        public void Play(int stateNameHash) { Enter(stateNameHash, stateNameHash); }
        public void Play(int stateNameHash, int layer) { Enter(stateNameHash, stateNameHash); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash, stateNameHash); }

        T Get<T>(int id) { object v; return m_params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        // A trigger is taken at once by the transition into the state of the same name.
        public void SetTrigger(string name) { m_params[StringToHash(name)] = true; Enter(name); m_params.Remove(StringToHash(name)); }
        public void SetTrigger(int id) { Enter(id, id); }
        public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { m_params.Remove(id); }
        public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_params[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_params[id] = value; }

        // The state machine behaviours come from the controller asset, which a placeholder does not have.
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return new T[0]; }
    }
}
