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
		BUILDING
	}

	public enum CardTypes {
		TROOP,
		BUILDING,
		SPELL,
		TOWER,
		SPECIAL,
		SPANWED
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
