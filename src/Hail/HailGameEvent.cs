/*
 * A game-level event naming a state change, score or objective kind, with no payload beyond its
 * source.
 */
using UnityEngine;

namespace Hail {
    public class HailGameEvent : EventBase {
        public enum EventTypes {
            GAME_STATE_CHANGE,
            SCORE,
            OBJECTIVE
        }
        public HailGameEvent (EventTypes eventType, Object source) : base(source) {
            this.EventType = eventType;
        }

        public EventTypes EventType {get; private set; }
    }
}
