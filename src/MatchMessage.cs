/// <summary>
/// Declares JSON message shapes for in-match events: an opponent disconnect, a typed match message
/// with slot, emote and spectator count, and a revenge message that may carry a match code.
/// </summary>
public class OppponentDisconnectedMessage
{
	[Newtonsoft.Json.JsonProperty(PropertyName = "match_id")]
	public string match_id;
}

public class MatchMessage
{
    [Newtonsoft.Json.JsonProperty("type")]
    public MatchMessageType Type;

    [Newtonsoft.Json.JsonProperty("match_id")]
    public string MatchId;

    [Newtonsoft.Json.JsonProperty("slot")]
    public int Slot = 0;

    [Newtonsoft.Json.JsonProperty("emote_id")]
    public string EmoteId = null;

    [Newtonsoft.Json.JsonProperty("spectators")]
    public int Spectators = 0;
}

public class RevengeMessage
{
	[Newtonsoft.Json.JsonProperty("match_id")]
	public string matchId;

	[Newtonsoft.Json.JsonProperty("message")]
	public string message;

	/// <summary>
	/// Defaults to an empty string rather than null when the key is missing.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("match_code")]
	public string matchCode = string.Empty;
}
