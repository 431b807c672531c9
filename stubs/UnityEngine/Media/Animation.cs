// Engine stand-in: legacy Animation and Animator (they keep their parameters and states and move nothing; a clip is zero-length, so a state plays for the frame it started in only, unless it loops, or has the length and events that prefabs.json gives it: it then plays for that time and sends its events to the object's scripts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2 }
    public enum AnimationCullingType { AlwaysAnimate = 0 }

    public class Motion : Object { }

    // A function a clip calls on the scripts of the object that plays it, at its time.
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Motion
    {
        internal AnimationClip() { }
        internal List<AnimationEvent> m_events = new List<AnimationEvent>();
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        // Samples nothing: a placeholder clip has no curves.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal bool m_playing;
        internal int m_frame = -1;
        // A zero-length clip is still playing in the frame it was started in: the animation system evaluates it after that frame's scripts, as the engine does.
        internal bool Playing { get { return m_playing && (Loops || time < length || m_frame == Time.frameCount); } }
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
        internal bool Loops { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default); return w == WrapMode.Loop; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips an authored component holds, in order, as prefabs.json describes them.
        [Serializable] sealed class AuthoredClip
        {
            public string name;
            public float length;
            public WrapMode wrapMode;
            public List<AnimationEvent> events = new List<AnimationEvent>();
        }

        [SerializeField] List<AuthoredClip> m_Animations = new List<AuthoredClip>();
        readonly List<AnimationState> m_states = new List<AnimationState>();
        AnimationClip m_clip;
        bool m_clipsMade;

        // The authored clips become this component's states, the first being its default clip.
        void MakeClips()
        {
            if (m_clipsMade) return;
            m_clipsMade = true;
            foreach (AuthoredClip a in m_Animations)
            {
                AnimationClip c = new AnimationClip { name = a.name, length = a.length, wrapMode = a.wrapMode, m_events = a.events ?? new List<AnimationEvent>() };
                if (m_clip == null) m_clip = c;
                m_states.Add(new AnimationState { name = a.name, clip = c, wrapMode = wrapMode });
            }
        }

        // An authored component has a default clip; a placeholder gets a blank one.
        public AnimationClip clip
        {
            get { MakeClips(); if (m_clip == null) m_clip = new AnimationClip { name = "Default" }; return m_clip; }
            set { m_clip = value; }
        }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        AnimationState Find(string name)
        {
            MakeClips();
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
                AnimationClip c = clip.name == name ? clip : new AnimationClip { name = name };
                s = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
                m_states.Add(s);
            }
            return s;
        }

        public AnimationState this[string name] { get { return State(name); } }
        public AnimationClip GetClip(string name) { AnimationState s = State(name); return s != null ? s.clip : null; }
        public IEnumerator GetEnumerator() { MakeClips(); return new List<AnimationState>(m_states).GetEnumerator(); }

        public bool isPlaying { get { foreach (AnimationState s in m_states) if (s.Playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.Playing; }

        public bool Play() { return Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null) return false;
            foreach (AnimationState o in m_states) if (o != s) { o.m_playing = false; o.enabled = false; }
            s.enabled = true;
            s.weight = 1f;
            s.time = s.Loops || s.length > 0f ? 0f : s.length;
            s.m_playing = true;
            s.m_frame = Time.frameCount;
            return true;
        }

        // After the frame's scripts: a playing clip of some length goes on by the frame's time, calling the events it
        // passes (from where it was up to where it is now) on the object's scripts, and stops at its end unless it loops.
        void Update()
        {
            foreach (AnimationState s in m_states.ToArray())
            {
                if (!s.m_playing || s.length <= 0f) continue;
                float from = s.time, to = from + Time.deltaTime * s.speed;
                bool ends = !s.Loops && to >= s.length;
                foreach (AnimationEvent e in s.clip.m_events.ToArray())
                    if (e.time >= from && (e.time < to || (ends && e.time <= s.length)) && s.m_playing)
                        Messages.Send(gameObject, e.functionName, null);
                s.time = s.Loops ? to % s.length : Mathf.Min(to, s.length);
                if (ends) s.m_playing = false;
            }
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
        public AnimationClipPair[] clips { get; set; } = new AnimationClipPair[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_nameHash;
        internal float m_normalizedTime;

        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return 0f; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && h == m_nameHash;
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
        int m_stateHash;
        int m_stateFrame = -1;

        public float speed { get; set; } = 1f;
        public float playbackTime { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // A stable name hash (FNV-1a over the UTF-8 bytes).
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint h = 2166136261u;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) h = (h ^ b) * 16777619u;
            return (int)h;
        }

        // Entering a state: its clip is zero-length, so it is current for the frame it was entered in only.
        void Enter(int nameHash)
        {
            m_stateHash = nameHash;
            m_stateFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (m_stateFrame == Time.frameCount) info.m_nameHash = m_stateHash;
            else info.m_normalizedTime = 1f;
            return info;
        }

        // A trigger enters its state at once, so no transition is ever running.
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash); }

        // A trigger is taken at once by the transition into the state of the same name.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_params.Remove(id); Enter(id); }
        public void ResetTrigger(string name) { m_params.Remove(StringToHash(name)); }
        public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }

        // The state machine behaviours come from the controller asset, which a placeholder does not have.
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return new T[0]; }
    }
}
