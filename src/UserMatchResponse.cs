/*
 * Declares the JSON replies for replays: replay game data with untyped commands, a user's
 * MatchInfo list, and the latest match ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetMatchReplayResponse
{
	[Newtonsoft.Json.JsonProperty("game_data")]
	public String GameData;

	[Newtonsoft.Json.JsonProperty("commands")]
	public List<Dictionary<String,Object>> commands;
}

[Serializable]
public class GetUserReplaysResponse
{
	[Newtonsoft.Json.JsonProperty("matches")]
	public List<MatchInfo> Matches;
}

[Serializable]
public class GetLatestMatchesResponse
{
	[Newtonsoft.Json.JsonProperty("latest_matches")]
	public List<string> matchIds;
}
