/*
 * Carries an AI actor notice of spawn, kill or health change, with the actor involved, on top of
 * EventBase's source object.
 */
using UnityEngine;

namespace Hail {
    public class AIAgentEvent : EventBase {
        public enum EventTypes { SPAWNED, KILLED, HEALTH_CHANGE }

        public AIAgentEvent (EventTypes e, HailActor actor, Object source) : base(source) {
            EventType = e;
            Actor = actor;
        }

        public EventTypes EventType { get; private set; }
        public HailActor Actor { get; private set; }
    }
}
