// Engine stand-in: UnityEngine.Events (UnityAction delegates and UnityEvent with real listeners, persistent and run-time).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener an authored prefab sets on an event: the target object, its method's name, and the plain
    // argument the method takes when it takes one that the event does not give.
    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public object m_Argument;

        internal void Invoke(object[] eventArgs)
        {
            if (Object.IsNull(m_Target)) return;
            MethodInfo found = null;
            object[] args = null;
            foreach (MethodInfo m in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != m_MethodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && m_Argument == null && found == null) { found = m; args = null; }
                else if (ps.Length == 1 && m_Argument != null) { found = m; args = new[] { Convert.ChangeType(m_Argument, ps[0].ParameterType) }; break; }
                else if (ps.Length == 1 && m_Argument == null && eventArgs.Length == 1 && (eventArgs[0] == null || ps[0].ParameterType.IsInstanceOfType(eventArgs[0]))) { found = m; args = eventArgs; break; }
            }
            if (found == null) { Debug.LogError("Missing method " + m_MethodName + " on " + m_Target.GetType().Name + " for a persistent listener."); return; }
            try { found.Invoke(m_Target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, m_Target); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public abstract void RemoveAllListeners();

        internal void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }

        // Persistent listeners run before those added at run time, as the engine calls them.
        protected void InvokePersistent(params object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(eventArgs);
        }
    }

    // Listeners added at run time are held in a delegate, so Instantiate (which copies no
    // delegates) leaves the copy without them, as the engine does; persistent listeners are
    // copied with the object, pointing at the copy's own objects. A listener added or removed
    // during Invoke takes effect on the next Invoke.
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        UnityAction m_calls;

        public void AddListener(UnityAction call) { m_calls += call; }
        public override void RemoveAllListeners() { m_calls = null; }

        public void Invoke()
        {
            UnityAction calls = m_calls;
            InvokePersistent();
            if (calls != null) calls();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        UnityAction<T0> m_calls;

        public void AddListener(UnityAction<T0> call) { m_calls += call; }
        public override void RemoveAllListeners() { m_calls = null; }

        public void Invoke(T0 arg0)
        {
            UnityAction<T0> calls = m_calls;
            InvokePersistent(arg0);
            if (calls != null) calls(arg0);
        }
    }
}
