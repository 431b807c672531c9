/*
 * An objective start or completion event; Objective is source cast with as, so it is null when the
 * source is not a HailGameObjective.
 */
using UnityEngine;

namespace Hail {
    public class GameObjectiveEvent : EventBase {
        public enum EventTypes {
            START, COMPLETE
        }

        public GameObjectiveEvent (EventTypes e, Object source) : base(source) {
            EventType = e;
            Objective = source as HailGameObjective;
        }

        public EventTypes EventType { get; private set; }
        public HailGameObjective Objective { get; private set; }
    }
}
