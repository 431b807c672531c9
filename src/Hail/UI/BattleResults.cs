namespace Hail.UI
{
	/// <summary>
	/// Outcome of a finished match as the player sees it. The numbers follow the server's result
	/// code: 0 when the opponent won, 1 when the player won, 2 for a draw.
	/// </summary>
	public enum BattleResults
	{
		DEFEAT,
		VICTORY,
		DRAW
	}
}
