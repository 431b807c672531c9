/*
 * Enums that classify actors, abilities, properties and targeting, nested in OZ's GameplayCommon
 * class. None of them set explicit values, so each member's number is its position counting from
 * zero. Inserting or reordering a member shifts the number of every member after it.
 */
namespace OZ
{
	public class GameplayCommon
	{
		public enum AIAttributes
		{
			HEALTH
		}

		public enum AITypes
		{
			OFFENSIVE,
			DEFENSIVE
		}

		/// <summary>
		/// NONE is last here (3), so a default-initialized AbilityTypes reads as ATTACK.
		/// </summary>
		public enum AbilityTypes
		{
			ATTACK,
			HEAL,
			SHIELD,
			NONE
		}

		public enum ActivationTypes
		{
			ACTIVE,
			PASSIVE,
			HIDDEN,
			INNATE,
			UNRELEASED
		}

		/// <summary>
		/// Unlike most enums here, NONE is 0, so a default value means no affinity.
		/// </summary>
		public enum AffinityTypes
		{
			NONE,
			STR,
			DEX,
			INT,
			ARM,
			HEAL,
			SHIELD
		}

		public enum ClassTypes
		{
			NONE,
			OPHELIA,
			SCARECROW,
			TINMAN,
			LION,
			ENEMY,
			COMPANION,
			FTE,
			JACK
		}
		
		public enum CoreStateKeys
		{
			ACTIVE_PROPERTY_ID,
			ACTIVE_PROPERTY_FAMILY,
			NONE
		}

		public enum CoreTypes
		{
			ACTOR,
			ABILITY,
			PROPERTY,
			NONE
		}

		public enum ElementTypes
		{
			NONE,
			FIRE,
			ICE,
			LIGHTNING,
			EARTH,
			WIND,
			SHADOW
		}

		/// <summary>
		/// The _DEAD members repeat FRIENDLY, ENEMY and ALL at positions 3 to 5.
		/// </summary>
		public enum FactionTypes
		{
			FRIENDLY,
			ENEMY,
			ALL,
			FRIENDLY_DEAD,
			ENEMY_DEAD,
			ALL_DEAD
		}

		/// <summary>
		/// NONE is 4 here, so a default-initialized FocusTypes is SOURCE, not NONE.
		/// </summary>
		public enum FocusTypes
		{
			SOURCE,
			TARGET,
			PARENT,
			ANY,
			NONE
		}

		public enum HazardTypes
		{
			NONE,
			ALL_DAMAGE,			
			CLASS_DAMAGE,
			AFFINITY_DAMAGE,
			ELEMENT_DAMAGE,
			CRITICAL_CHANCE,
			CRITICAL_DAMAGE,
			FAMILY_DAMAGE,
			PROPERTY,
			PROPERTY_DURATION,
			FILL_MANA,
			FILL_SPECIAL,
			INCOMING_DAMAGE,
			BLOCK_DAMAGE,
			ADD_STAT,
			ADDMULT_STAT
		}

		/// <summary>
		/// A default-initialized IntensityTypes is LIGHT (0), not NONE (2).
		/// </summary>
		public enum IntensityTypes
		{
			LIGHT,
			HEAVY,
			NONE
		}

		public enum LocationTypes
		{
			ACTOR_EXACT,
			STAGE_CENTER_AIR,
			STAGE_CENTER_GROUND,
			ACTOR_AVERAGE
		}

		public enum ModTypes
		{
			ADD,
			ADDMULT,
			MULTIPLY,
			BOOL,
			SET
		}

		public enum MovementTypes
		{
			GRD,
			AIR
		}

		public enum OutputTypes
		{
			PHYSICAL,
			MAGICAL,
			DUAL
		}
		
		public enum PlayerTypes
		{
			PLAYER,
			OPPONENT
		}

		/// <summary>
		/// NULL is the last member (9), so a zeroed PropertyTypes field reads as DAMAGE.
		/// </summary>
		public enum PropertyTypes
		{
			DAMAGE,
			HEAL,
			SHIELD,
			CLEANSE,
			REVIVE,
			BUFF,
			DEBUFF,
			AILMENT,
			MODIFY,
			NULL
		}

		public enum RangeTypes
		{
			RANGED,
			MELEE
		}

		public enum RigTypes
		{
			UNDEFINED,
			HUMANOID_FEMALE,
			HUMANOID_MALE,
			HUMANOID_STOUT,
			QUADRAPED,
			QUADRAPED_STOUT,
			ARACHNID,
			BIRD,
			SERPENT
		}

		public enum TargetOrder
		{
			DEFAULT,
			LEFT_TO_RIGHT,
			RIGHT_TO_LEFT
		}

		public enum TargetTypes
		{
			SINGLE,
			DOUBLE,
			TRIPLE,
			ADJACENT,
			RANDOM,
			AOE,
			ADJACENT_ALL
		}
	}
}
