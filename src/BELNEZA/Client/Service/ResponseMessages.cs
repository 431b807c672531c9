/*
 * Defines the payloads the server sends during a match, each read by Newtonsoft from snake_case
 * keys. Most carry only a match_id, so the class chosen when reading tells them apart.
 * StartGameMessage carries the full starting state, and TargetMessage adds an integer target.
 */
#pragma warning disable 1591
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BELNEZA.Client.Service
{
    #region Messages Received From Server
    public class ResyncMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    public class DesyncMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    /// <summary>
    /// Matches MatchReconnectMessage in seed, turn position, abilities and active properties, but
    /// lacks players, venue and async. The lists start empty, so keys left out give empty lists.
    /// </summary>
    public class StartGameMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;

        [JsonProperty(PropertyName = "seed")]
        public int seed;

		[JsonProperty(PropertyName = "last_turn_count")]
		public int LastTurnCount;

		[JsonProperty(PropertyName = "last_turn_index")]
		public int LastTurnIndex;

		[JsonProperty(PropertyName = "equipped_abilities")]
        public List<EquippedAbilityData> EquippedAbilities = new List<EquippedAbilityData>();

		[JsonProperty(PropertyName = "empowered_abilities")]
		public List<EmpoweredAbilityData> EmpoweredAbilities = new List<EmpoweredAbilityData>();

		[JsonProperty(PropertyName = "active_properties")]
		public List<ActivePropertyData> ActiveProperties = new List<ActivePropertyData>();

        /// <summary>
        /// A List&lt;int&gt; here, while the reconnect message reads the same key into an int[].
        /// </summary>
        [JsonProperty(PropertyName = "actor_turn_counts")]
        public List<int> ActorTurnCounts = new List<int>();
    }

    /// <summary>
    /// Pairs a match id with an int target under the key "target".
    /// </summary>
    public class TargetMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;

        [JsonProperty(PropertyName = "target")]
        public int target;
    }

    /// <summary>
    /// This and the next three classes have the same single-field shape and differ only by type.
    /// </summary>
    public class OppReconnectMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    public class OppDisconnectMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    public class CheckConnectionMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    public class ConnectionVerifiedMessage
    {
        [JsonProperty(PropertyName = "match_id")]
        public string match_id;
    }

    #endregion
}
