/*
 * Holds the JSON shape of one active property, mapped from snake_case keys by Newtonsoft
 * attributes. It links a source UID and a target UID with a property id, counters and an affinity
 * icon, and arrives in the active-property lists of the start and reconnect messages.
 */
#pragma warning disable 1591
using Newtonsoft.Json;

namespace BELNEZA.Client.Service {
	public class ActivePropertyData {
		[JsonProperty (PropertyName = "srcUid")]
		public int SourceUID;

		[JsonProperty (PropertyName = "trgUid")]
		public int TargetUID;

		[JsonProperty (PropertyName = "property_id")]
		public string PropertyID;

		[JsonProperty (PropertyName = "total_applied")]
		public int TotalApplied;

		[JsonProperty (PropertyName = "game_turn_added")]
		public int GameTurnAdded;

		[JsonProperty (PropertyName = "expiry")]
		public int Expiry;

		[JsonProperty (PropertyName = "affinity_icon_active")]
		public bool AffinityIconActiveProperty;

		[JsonProperty (PropertyName = "affinity_icon_id")]
		public string AffinityIconID = string.Empty;
	}
}
