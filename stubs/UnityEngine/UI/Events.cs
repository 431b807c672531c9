// Engine stand-in: UnityEngine.Events (UnityAction delegates and UnityEvent with real listeners).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    // Listeners added at run time are held in a delegate, so Instantiate (which copies no
    // delegates) leaves the copy without them, as the engine does. A listener added or removed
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
            if (calls != null) calls(arg0);
        }
    }
}
