using UnityEngine;

/// <summary>
/// This class has no namespace and shares its name with OZ.GameplayCommon, so code that imports
/// both must qualify the name.
/// </summary>
public class GameplayCommon {
	public enum BotAIActions {
		play_next_f_unit,
		play_next_f_tower,
		play_next_e_unit,
		play_next_e_tower,
		play_bridge,
		target_e_tower,///spawn and target current enemy tower with the current best unit the AI has in a lane.
		target_e_unit, //spawn and target current best nenemy unit with the current best unit the AI has in a lane.
	}

	public enum BotAIRoles{
		OFFENSIVE,
		DEFENSIVE,
		SUPPORT,
		TANK,
		SPAWNER,
		BUILDING,
		offensive = OFFENSIVE,
		invokeQuery = BUILDING // played on a place, not on a target
	}

	public enum CardTypes {
		UNKNOWN = -1,
		TROOP = 0,
		BUILDING,
		SPELL,
		TOWER,
		SPECIAL,
		SPANWED,
		double_cast = SPELL // area cards the bot aims at a group
	}

	/// <summary>
	/// AgentData.AgentType values, compared with the int field directly.
	/// </summary>
	public static class AgentTypes {
		public const int SPELL = 2;
	}

	public enum PlayerTeam {
		A,
		B
	}

	/// <summary>
	/// cast is the spawn delay in ticks of a card play, as battle_spawn_delay_ticks' default.
	/// </summary>
	public enum TripleCode {
		cast = 30
	}

	/// <summary>
	/// AgentData.MoveType values the bot sorts agents by; SONGOKU (spells) are not rated.
	/// </summary>
	public enum UnitMoveTypes {
		BUILDING = 0,
		SONGOKU = 3
	}

	public enum MovementTypes {
		BUILDING,
		GROUND,
		AIR,
		SPELL
	}

	public enum PlayerTypes{
		PLAYER,
		OPPONENT
	}

	public enum RarityTypes {
		Common,
		Rare,
		Epic,
		Legendary
	}

	public enum TargetTeamTypes {
		ENEMY,
		FRIENDLY
	}

	/// <summary>
	/// Marked as Flags, but the values are implicitly 0 to 3, so BUILDING is 0 and GROUND_AIR
	/// equals GROUND combined with 1.
	/// </summary>
	[System.Flags]public enum TargetTypes {
		BUILDING,
		GROUND,
		GROUND_AIR,
		SPELL
	}
}
