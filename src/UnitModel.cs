/*
 * Maps a unit's JSON entry from short keys; StatsJSON holds JSON text that UnitData passes to
 * AgentData.CreateAgent.
 */
using Newtonsoft.Json;

public class UnitModel
{
	[JsonProperty("id")]
	public string ID;

	[JsonProperty("ch")]
	public string Character;

	[JsonProperty("pr")]
	public string Program;

	[JsonProperty("stats")]
	public string StatsJSON;

	[JsonProperty("gr")]
	public string GrowthFormula;

	[JsonProperty("sip")]
	public string RangeIndicatorPrefab;

	[JsonProperty("hbs")]
	public int HealthBarSize;
}
