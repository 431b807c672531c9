/*
 * Describes one match as JSON from the player's side: both players' names, stars, trophies and
 * guilds, plus each side's card lists, a timestamp and a game data version.
 */
using System.Collections.Generic;
using BELNEZA.Client.Model;

public class MatchInfo
{
	[Newtonsoft.Json.JsonProperty("id")]
	public string MatchId;

	[Newtonsoft.Json.JsonProperty("player_id")]
	public string PlayerID;
	/// <summary>
	/// The C# field names differ from the JSON keys, and only the attribute string has to match the
	/// wire; for example, PlayerScore reads "player_stars".
	/// </summary>
	[Newtonsoft.Json.JsonProperty("player_stars")]
	public int PlayerScore;
	[Newtonsoft.Json.JsonProperty("opponent_stars")]
	public int OpponentScore;

	[Newtonsoft.Json.JsonProperty("player_name")]
	public string PlayerName;
	[Newtonsoft.Json.JsonProperty("opponent_name")]
	public string OpponentName;

	/// <summary>
	/// Each side has three separate UserCard lists, and a key missing from the JSON leaves its list
	/// null rather than empty.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("player_cards")]
	public List<UserCard> PlayerCards;
	[Newtonsoft.Json.JsonProperty("player_towers")]
	public List<UserCard> PlayerTowers;
	[Newtonsoft.Json.JsonProperty("player_abilities")]
	public List<UserCard> PlayerAbilities;
	[Newtonsoft.Json.JsonProperty("opponent_cards")]
	public List<UserCard> OpponentCards;
	[Newtonsoft.Json.JsonProperty("opponent_towers")]
	public List<UserCard> OpponentTowers;
	[Newtonsoft.Json.JsonProperty("opponent_abilities")]
	public List<UserCard> OpponentAbilities;

	[Newtonsoft.Json.JsonProperty("player_guild_name")]
	public string PlayerGuildName;
	[Newtonsoft.Json.JsonProperty("opponent_guild_name")]
	public string OpponentGuildName;
	[Newtonsoft.Json.JsonProperty("player_guild_icon")]
	public string PlayerGuildIcon;
	[Newtonsoft.Json.JsonProperty("opponent_guild_icon")]
	public string OpponentGuildIcon;

	[Newtonsoft.Json.JsonProperty("player_trophies")]
	public int PlayerTrophies;
	[Newtonsoft.Json.JsonProperty("opponent_trophies")]
	public int OpponentTrophies;
	/// <summary>
	/// Taken as sent under "trophies_awarded"; nothing here computes it from the two trophy counts.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("trophies_awarded")]
	public int TrophyDelta;

	/// <summary>
	/// Kept as a long exactly as the JSON number arrives, with no unit conversion in this class.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("ts")]
	public long Timestamp;

	[Newtonsoft.Json.JsonProperty("gamedata_version")]
	public string GameDataVersion;
}
