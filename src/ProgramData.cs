/*
 * Maps one AI program rule from JSON: its ID, condition lists, ordering, state, commands and a
 * bypass flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ProgramData
{
	[JsonProperty("id")]
	public string ID;

	[JsonProperty("andcond")]
	public List<string> AndConditions;

	[JsonProperty("orcond")]
	public List<string> OrConditions;

	[JsonProperty("cond")]
	public List<string> Condition;

	/// <summary>
	/// The JSON key ctype is read as a bool into And.
	/// </summary>
	[JsonProperty("ctype")]
	public bool And;

	[JsonProperty("order")]
	public int Order;

	[JsonProperty("state")]
	public int State;

	[JsonProperty("commands")]
	public List<string> Commands;

	[JsonProperty("bypass")]
	public bool Bypass;
}
