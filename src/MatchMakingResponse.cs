/*
 * Declares the JSON shapes for matchmaking: the request reply, a direct match code, the
 * found-match payload with player info and a seed, and the start-game message.
 * HailMatchFoundResponse holds two HailPlayerInfo values, one for the opponent and one read from
 * "playerData".
 */
using BELNEZA.Client.Model;
using System.Collections.Generic;

public class MatchRequestResponse
{
	/// <summary>
	/// These three fields carry no JsonProperty, so Newtonsoft matches keys by field name, and
	/// renaming them changes the keys it expects.
	/// </summary>
	public string m_req_id;
	public string b_id;
	public int wait_time;
	[Newtonsoft.Json.JsonProperty("direct_match")]
	public bool directMatch;
}

public class DirectMatchRequestResponse
{
	[Newtonsoft.Json.JsonProperty("match_code")]
	public string matchCode;
}

public class HailMatchFoundResponse
{
	/// <summary>
	/// The initializers only matter for keys absent from the JSON, which keep these defaults.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("match_id")]
	public string match_id = null;
	[Newtonsoft.Json.JsonProperty("opponent")]
	public HailPlayerInfo opponent = null;
	/// <summary>
	/// The local player's info arrives under "playerData", not under a "player" key.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("playerData")]
	public HailPlayerInfo pc = null;
	[Newtonsoft.Json.JsonProperty("seed")]
	public int seed = 0;
	[Newtonsoft.Json.JsonProperty("match_async")]
	public bool IsAsync = false;
	[Newtonsoft.Json.JsonProperty("one_time_match")]
	public bool OneTimeMatch = false;
}

[System.Serializable]
public class HailPlayerInfo 
{
	[Newtonsoft.Json.JsonProperty("nickname")]
	public string Nickname = null;
	[Newtonsoft.Json.JsonProperty("trophies")]
	public int Trophies = 0;
	[Newtonsoft.Json.JsonProperty("guild_name")]
	public string GuildName = null;
	[Newtonsoft.Json.JsonProperty("guild_icon")]
	public string GuildIcon = null;
	[Newtonsoft.Json.JsonProperty("slot")]
	public int slot = 0;
	[Newtonsoft.Json.JsonProperty("towers")]
	public List<UserCard> Towers = null;
	[Newtonsoft.Json.JsonProperty("specials")]
	public List<UserCard> Abilities = null;
	[Newtonsoft.Json.JsonProperty("cards")]
	public List<UserCard> Cards = null;
	[Newtonsoft.Json.JsonProperty("requestId")]
	public string MatchRequestId = null;
}

public class StartGameMessage {
	[Newtonsoft.Json.JsonProperty(PropertyName = "match_id")]
	public string match_id;
	[Newtonsoft.Json.JsonProperty("start_timestamp_ms")]
	public double StartTimestamp;
}
