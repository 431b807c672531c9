/*
 * Holds the state a client receives to rebuild a match after reconnecting. It carries the match
 * id, seed, turn position and per-actor turn counts, and lists of players, equipped and empowered
 * abilities and active properties, all filled by Newtonsoft from the named keys.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service {
	public class MatchReconnectMessage {
		[JsonProperty (PropertyName = "_id")]
		public string MatchId;

		[JsonProperty (PropertyName = "seed")]
		public int Seed;

		[JsonProperty (PropertyName = "last_turn_count")]
		public int LastTurnCount;

		[JsonProperty (PropertyName = "last_turn_index")]
		public int LastTurnIndex;

		[JsonProperty (PropertyName = "async")]
		public bool AsyncMatch;

		[JsonProperty (PropertyName = "venue")]
		public string Venue;

		/// <summary>
		/// An array here, while StartGameMessage reads the same key into a List&lt;int&gt;.
		/// </summary>
		[JsonProperty (PropertyName = "actor_turn_counts")]
		public int [] ActorTurnCounts;

		/// <summary>
		/// The lists start empty, so a payload that leaves out a key yields an empty list rather
		/// than null.
		/// </summary>
		[JsonProperty(PropertyName = "players")]
		public List<PlayerInfo> Players = new List<PlayerInfo>();

		[JsonProperty (PropertyName = "equipped_abilities")]
		public List<EquippedAbilityData> EquippedAbilities = new List<EquippedAbilityData>();

		[JsonProperty (PropertyName = "empowered_abilities")]
		public List<EmpoweredAbilityData> EmpoweredAbilities = new List<EmpoweredAbilityData>();

		[JsonProperty (PropertyName = "active_properties")]
		public List<ActivePropertyData> ActiveProperties = new List<ActivePropertyData>();
	}
}
