/// <summary>
/// League numbers (LeaguesData.Number); the training league is 0.
/// </summary>
public enum PVPLeagueTypes
{
	LEAGUE_TRAINING = 0,
}
