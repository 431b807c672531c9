/// <summary>
/// Nests PlayerTags, whose PLAYER and OPPONENT members are 0 and 1.
/// </summary>
public class AITags {

	public enum PlayerTags {
		PLAYER,
		OPPONENT
	}
}
