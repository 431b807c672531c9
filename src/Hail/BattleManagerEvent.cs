/*
 * An event with one kind, BATTLE_END, and no payload beyond its source object.
 */
using UnityEngine;

namespace Hail {
    public class BattleManagerEvent : EventBase {
        public BattleManagerEvent (EventTypes eventType, Object source) : base(source) {
            this.EventType = eventType;
        }

        public enum EventTypes { BATTLE_END }

        public EventTypes EventType { get; private set; }
    }
}
