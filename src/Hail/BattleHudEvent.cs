/*
 * Carries a battle HUD notice whose Config payload is typed object, so each listener must cast it
 * back to whatever the posting code supplied for that event type.
 */
using UnityEngine;

namespace Hail {
    public class BattleHudEvent : EventBase
    {
        public enum EventTypes {
            BATTLE_START,
            MANA_UPDATE,
            CARD_SELECTED,
            LOADOUT_UPDATE,
            QUEUE_NEXT_CARD,
            BATTLE_END,
            UPDATE_SPECIAL
        }

        public BattleHudEvent (EventTypes eventType, object config, Object source) : base(source) {
            this.EventType = eventType;
            this.Config = config;
        }

        public EventTypes EventType { get; private set;}
        public object Config { get; private set; }
    }
}
