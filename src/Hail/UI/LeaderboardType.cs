namespace Hail.UI
{
	/// <summary>
	/// Which ranking a leaderboard shows. Trophies (0) is the default for a leaderboard whose type
	/// was never set; the name is also part of LeaderboardDiff's cache keys, so renaming a member
	/// drops its saved positions.
	/// </summary>
	public enum LeaderboardType
	{
		Trophies,
		RAINBOW_ROAD
	}
}
