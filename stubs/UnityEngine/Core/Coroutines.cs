// Engine stand-in: coroutines and yield instructions, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_isDone;
        public bool isDone { get { return m_isDone; } }
        /// <summary>
        /// Only stored here, so a false value delays nothing; in Unity it holds a scene load back
        /// from activating.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        // Marks the operation finished (stand-ins that derive from this call it).
        protected internal void Complete()
        {
            m_isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_phase;            // 0 = after Update, 1 = after FixedUpdate, 2 = end of frame
        internal Func<bool> m_ready;     // null: ready
        internal int m_yieldFrame;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            s_all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_all.ToArray())
                if (c.m_owner == (object)owner && !c.m_done && match(c)) Finish(c);
        }
        internal static void StopOwner(MonoBehaviour owner) { Stop(owner, c => true); }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_stack.Clear();
            s_all.Remove(c);
        }

        // Resumes every coroutine waiting in the given phase whose wait is over.
        internal static void Resume(int phase)
        {
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.m_done || c.m_phase != phase) continue;
                if (phase == 0 && c.m_yieldFrame >= Time.frameCount) continue;
                if (c.m_ready != null && !c.m_ready()) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.m_done && c.m_stack.Count > 0)
            {
                if (Object.IsNull(c.m_owner)) { Finish(c); return; }
                IEnumerator top = c.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Finish(c); Debug.LogException(e, c.m_owner); return; }
                if (c.m_done) return;
                if (!moved) { c.m_stack.Pop(); continue; }
                object cur = top.Current;
                c.m_yieldFrame = Time.frameCount;
                c.m_phase = 0;
                c.m_ready = null;
                if (cur is IEnumerator) { c.m_stack.Push((IEnumerator)cur); continue; }
                if (cur is WaitForSeconds)
                {
                    float until = Time.time + ((WaitForSeconds)cur).m_Seconds;
                    c.m_ready = () => Time.time >= until;
                }
                else if (cur is WaitForEndOfFrame) c.m_phase = 2;
                else if (cur is WaitForFixedUpdate) c.m_phase = 1;
                else if (cur is Coroutine)
                {
                    Coroutine other = (Coroutine)cur;
                    c.m_ready = () => other.m_done;
                }
                else if (cur is AsyncOperation)
                {
                    AsyncOperation op = (AsyncOperation)cur;
                    c.m_ready = () => op.isDone;
                }
                return;
            }
            if (!c.m_done) Finish(c);
        }

        internal static void Clear() { s_all.Clear(); }
    }
}
