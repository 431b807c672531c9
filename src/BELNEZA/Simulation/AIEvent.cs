/*
 * Event record pairing an optional agent with an event type and an untyped argument, as posted
 * through AIEventManager.
 */
namespace BELNEZA.Simulation {
	public class AIEvent {
		public enum AIEventTypes {
			MOVE,
			ATTACK,
			DEATH,
			AUDIO,
			DEPLOY,
			/// <summary>
			/// The explicit values reorder the numbers. DEPLOY is 4, SPAWN is 8, and HEALTH_UPDATED
			/// is 5, so DEACTIVATE is 6 and DEATH_REGISTERED is 7. PRESPAWN is 9, so
			/// DEPLOY_SUCCESSFUL is 10 and the later members count up from there. Inserting members
			/// shifts the numbers of those that follow.
			/// </summary>
			SPAWN = 8,
			HEALTH_UPDATED = 5,
			DEACTIVATE,
			DEATH_REGISTERED,
			PRESPAWN = 9,
			DEPLOY_SUCCESSFUL,
			CHANGE_STATE,
			LAND,
			DAMAGE,
			ENERGY_GENERATION,
			TIMER_END,
			ON_TICK_HIT_SECOND,
			TICK,
			CHARGE_START,
			CHARGE_END,
			CHARGE_HIT,
			ENERGY_ESCALATION,
			SPAWN_DAMAGE,
			DEATH_DAMAGE,
			ATTACK_END,
			ATTACK_COMPLETE,
			RESET,
			CREATE_UNIT,
			CARD_USED,
			SELF_PROJECTILE,
			SPLASH_INDICATOR,
			STUN_START,
			STUN_END,
			IDLE,
			TRANSFORM,
			TRANSFORM_REVERT,
			SHIELD_DEPLETED,
			CARD_LOAD,
			SLOW_START,
			SLOW_END,
			KNOCKBACK_START,
			KNOCKBACK_END,
			JUMP_START,
			JUMP_END,
			SHIELD_RECHARGE,
			CANCEL_ATTACK,
			MANA_GENERATION,
			SPAWN_SPECIAL,
			DESTROY,
			UPDATE_SPECIAL_COOLDOWN,
			ACTIVATE_SPECIAL,
			BOOST_START,
			BOOST_END,
			IMMUNE_START,
			IMMUNE_END,
			RESET_LOADOUT,
			AWAKE,
			DAMAGE_ORDER,
			MISSED_ACTION,
		}

		public AIAgent Agent;
		public AIEventTypes EventType;
		public object Arg;

		public AIEvent(AIAgent agent, AIEventTypes eventType, object arg) {
			Agent = agent;
			Arg = arg;
			EventType = eventType;
		}
	}
}
