/*
 * Declares the JSON shapes for spectating and match simulation data: lists of tower-creation and
 * card-use commands, plus the found-match payload, slot, start time and spectator count when
 * spectating.
 */
using System;
using BELNEZA.Simulation;
using System.Collections.Generic;

public class SpectateMatchResponse
{
	[Newtonsoft.Json.JsonProperty("create_tower_commands")]
	public List<CreateTowerAISystemCommand> CreateTowerCommands;
	[Newtonsoft.Json.JsonProperty("use_card_commands")]
	public List<UseCardAISystemCommand> UseCardCommands;
	[Newtonsoft.Json.JsonProperty("match")]
	public HailMatchFoundResponse Match;
	[Newtonsoft.Json.JsonProperty("slot")]
	public int Slot;
	[Newtonsoft.Json.JsonProperty("start_ts")]
	public double StartTimestamp;
	[Newtonsoft.Json.JsonProperty("spectators")]
	public int Spectators;
}

/// <summary>
/// Uses the same two command keys as SpectateMatchResponse but carries no match metadata.
/// </summary>
public class GetMatchCommandsResponse
{
	[Newtonsoft.Json.JsonProperty("create_tower_commands")]
	public List<CreateTowerAISystemCommand> CreateTowerCommands;
	[Newtonsoft.Json.JsonProperty("use_card_commands")]
	public List<UseCardAISystemCommand> UseCardCommands;
}



public class MatchSimResult
{
	[Newtonsoft.Json.JsonProperty("game_data_p1")]
	public String GameData;
	/// <summary>
	/// Both maps are keyed by int, and because JSON object keys are strings, Newtonsoft converts
	/// them; a non-numeric key fails deserialization.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("hashes")]
	public Dictionary<int, string> Hashes;
	[Newtonsoft.Json.JsonProperty("snapshots")]
	public Dictionary<int, BELNEZA.Simulation.AISystem.AISystemSnapshotDescription> Snapshots;
	[Newtonsoft.Json.JsonProperty("last_tick")]
	public int LastTick;
}
