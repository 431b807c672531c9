/*
 * Sends event objects to listeners keyed by each event's exact runtime type, through a lazily
 * created scene singleton. Each typed listener is wrapped in an untyped delegate. delegates holds
 * one combined delegate per event type, delegateLookup maps each listener to its wrapper for later
 * removal, and oneTimeLookup marks wrappers to drop after one delivery.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hail {
	public class EventManager : MonoBehaviour
	{
		public delegate void EventDelegate<T>(T e) where T : EventBase;

		public delegate void EventDelegate(EventBase e);

		private Dictionary<System.Type, EventDelegate> delegates = new Dictionary<System.Type, EventDelegate>();

		private Dictionary<System.Delegate, EventDelegate> delegateLookup = new Dictionary<System.Delegate, EventDelegate>();

		private Dictionary<System.Delegate, System.Delegate> oneTimeLookup = new Dictionary<System.Delegate, System.Delegate>();

		private static EventManager _instance = null;
		public static EventManager Instance 
		{
			get 
			{
				// Unity's null check also treats a destroyed component as null, so a missing or
				// destroyed manager is replaced by a fresh one on a new GameObject.
				if (_instance == null)
				{
					GameObject obj = new GameObject("pf_core_event_manager");
					_instance = obj.AddComponent<EventManager>();
				}
				return _instance;
			}
		}

		public void Awake()
		{
			// Keeps the first instance; a later EventManager leaves _instance unchanged and is not
			// destroyed.
			if (_instance == null)
			{
				_instance = this;
			}
		}

        public void RegisterListener<T>(EventDelegate<T> d) where T : EventBase
        {
            AddDelegate(d);
        }

        // This is a single time registration.  We wrap the orginal delegate and then remove it after the first call returns.
        public void RegisterOneTimeListener<T>(EventDelegate<T> d) where T : EventBase
        {
            EventDelegate newDelegate = AddDelegate(d);
            // Null means the listener was already registered, so it stays an ordinary listener and
            // is not made one-time.
            if (newDelegate == null)
            {
                return;
            }

            //Setup to remove the registered delegate when it's called
            oneTimeLookup[newDelegate] = d;
        }

        public void UnRegisterListener<T>(EventDelegate<T> d) where T : EventBase
		{
			EventDelegate internalDelegate;
			// The stored wrapper is needed because a newly made lambda would never compare equal
			// to the one combined into delegates.
			if (delegateLookup.TryGetValue(d, out internalDelegate))
			{
				EventDelegate tempDel;
				if (delegates.TryGetValue(typeof(T), out tempDel))
				{
					tempDel -= internalDelegate;
					if (tempDel == null)
					{
						delegates.Remove(typeof(T));
					} 
					else 
					{
						delegates[typeof(T)] = tempDel;
					}
				}
				delegateLookup.Remove(d);
				oneTimeLookup.Remove(internalDelegate);
			}
		}

		public void ClearAll()
		{
			delegates.Clear();
			delegateLookup.Clear();
			oneTimeLookup.Clear();
		}

        public bool IsRegistered<T>(EventDelegate<T> d) where T : EventBase
        {
            return delegateLookup.ContainsKey(d);
        }

        public void Post(EventBase e) {
			EventDelegate del;
			// Only listeners registered for exactly e.GetType() run; one registered for a base
			// event type gets no subclass events.
			if (delegates.TryGetValue(e.GetType(), out del)) {
				del(e);

				// Handle removing OneTimeDelegates
				System.Delegate[] dels = del.GetInvocationList();
				foreach (EventDelegate d in dels)
                {
                    if (oneTimeLookup.ContainsKey(d))
                    {
                        delegates[e.GetType()] -= d;
                        if (delegates[e.GetType()] == null)
                        {
                            delegates.Remove(e.GetType());
                        }

                        delegateLookup.Remove(oneTimeLookup[d]);
                        oneTimeLookup.Remove(d);
                    }
                }
			}
		}

        private EventManager.EventDelegate AddDelegate<T>(EventDelegate<T> d) where T : EventBase
        {
            // Early-out if we've already registered this delegate
            if (delegateLookup.ContainsKey(d))
            {
                return null;
            }

            // Create a new non-generic delegate which calls our generic one.
            // This is so we can store it in delegate relevant to the actual event type.
            EventDelegate internalDelegate = (e) => d((T)e);
            delegateLookup[d] = internalDelegate;

            EventDelegate tempDel;
            if (delegates.TryGetValue(typeof(T), out tempDel))
            {
                tempDel += internalDelegate;
                delegates[typeof(T)] = tempDel;
            }
            else
            {
                delegates[typeof(T)] = internalDelegate;
            }

            return internalDelegate;
        }
    }

}
