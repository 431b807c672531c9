/*
 * JSON-mapped definition of one achievement: prerequisite id, type, display text, reset frequency,
 * free-form conditions and store references. Rewards arrive as key/value pairs and are turned into
 * consumables on demand.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class AchievementData {
		[JsonProperty("id")]
		public string Id;
		[JsonProperty("prereq")]
		public string Prereq;
		[JsonProperty("q_type")]
		public AchievementType Type;
		[JsonProperty("cat")]
		public string Category;
		[JsonProperty("scene")]
		public string Scene;
		[JsonProperty("title")]
		public string Title;
		[JsonProperty("desc")]
		public string Description;
		[JsonProperty("icon")]
		public string Icon;
		[JsonProperty("reset_freq")]
		public string ResetFreq;
		[JsonProperty("conditions")]
		public Dictionary <string, object> Conditions;
		[JsonProperty("rewards")]
		public List <GamedataKeyValueStringInteger> _rewards;

		[JsonProperty("product_reward")]
		public string ProductReward;
		[JsonProperty("gamecenter_ref")]
		public string GameCenterRef;
		[JsonProperty("googleplay_ref")]
		public string GooglePlayRef;

		/// <summary>
		/// Recomputed from _rewards on every read and skipped by JSON serialization.
		/// </summary>
		[JsonIgnore ()]
		public List<IConsumable> Rewards {
			get { return Consumables.GetRewardConsumables(_rewards); }
		}
	}
}
