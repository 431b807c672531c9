/*
 * Models a PvP match result as JSON, keeping the raw drops and exposing them as consumables.
 */
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using System;
using BELNEZA.Client;

[Serializable]
public class PVPMatchCompleteResponse
{
	[Newtonsoft.Json.JsonProperty(PropertyName = "match_id")]
	public string match_id;

	[Newtonsoft.Json.JsonProperty("drops")]
	public List<GamedataKeyValueStringInteger> _drops;

	[Newtonsoft.Json.JsonProperty("trophy_delta")]
	public Int32 TrophyDelta;

	[Newtonsoft.Json.JsonProperty("received")]
	public Boolean DropsRewarded;

	[Newtonsoft.Json.JsonProperty("stars_received")]
	public Int32 StarsReceived;

	[Newtonsoft.Json.JsonProperty("daily_rewards_available")]
	public Int32 DailyRewardsAvailable;

	/// <summary>
	/// Excluded from JSON and rebuilt from _drops by Consumables.GetRewardConsumables on every
	/// read, so each access repeats the conversion.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public List<IConsumable> Drops
	{
		get
		{
			return Consumables.GetRewardConsumables(this._drops);
		}
	}
}
