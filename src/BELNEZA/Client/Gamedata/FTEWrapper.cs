/*
 * Holds step rows in which several rows may share one ID and are told apart by Sequence, so one ID
 * names an ordered run of steps. Lookups go through FindMultipleByPK and direct scans of Items,
 * both of which tolerate repeated IDs. The FindByPK index would throw on a repeated key. Rows
 * carry prerequisites, the UI pieces to show, skip lists and free-form conditions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class FTEWrapper : BaseGameData <FTEData, string> {
	// Note:
	// The FTE data is not a "BaseGameData" by concept. It has the extra-functionality to include sub-FTEs for Checkpoints.

		public FTEWrapper() {}
	    
	    /// <summary>
	    /// Gathers every row with this id, then sorts by Sequence ascending, e.g. seq 3, 1, 2 come
	    /// back as 1, 2, 3. List.Sort is not stable, so rows with equal Sequence may come back in
	    /// any order.
	    /// </summary>
	    public List<FTEData> GetFTESequence(string id) {
	        List<FTEData> list = FindMultipleByPK(id);
	        list.Sort(delegate(FTEData dataA, FTEData dataB) { return dataA.Sequence.CompareTo(dataB.Sequence); });
	        return list;
	    }
	    
	    /// <summary>
	    /// Returns each distinct ID that starts with prefix, in first-seen order; an empty prefix
	    /// matches every ID, and StartsWith here uses the current culture.
	    /// </summary>
	    public List<string> GetIdsFromPrefix(string prefix) {
    		List<string> list = new List<string>();
	        for(int i = 0; i < Items.Count; i++) {
	            if (Items[i].ID.StartsWith(prefix)) {
		            if (!list.Contains(Items[i].ID)) {
		                list.Add(Items[i].ID);
		            }
	            }
	        }
	        return list;
	    }
	}

	public class FTEData {
		//key (pk)
		[JsonProperty("id")]
		public string ID;

		[JsonProperty("seq")]
		public int Sequence;
		
		[JsonProperty("checkpoint")]
		public bool Checkpoint;
		
		[JsonProperty("prereq_ids")]
		public List<string> PrereqIds;

		[JsonProperty("event_id")]
		public string EventId;
		
		[JsonProperty("event_only")]
		public bool EventOnly;
		
		[JsonProperty("component_ids")]
		public List<string> ComponentIds;

		[JsonProperty("force_component")]
		public bool ForceComponent;

		[JsonProperty("arrow_prefab")]
		public string ArrowPrefab;

		[JsonProperty("mask_bool")]
		public bool ShowMask;

		[JsonProperty("allow_popup")]
		public bool AllowPopup;
		
		[JsonProperty("popup_prefab")]
		public string PopupPrefab;

	    [JsonProperty("continue_sequence")]
	    public bool ContinueSequence;

		[JsonProperty("skippable_ids")]
		public List<string> SkipIds;
		
		/// <summary>
		/// Values keep their JSON shapes as plain objects, so readers must cast by what the data
		/// actually holds.
		/// </summary>
		[JsonProperty("contextual_conditions")]
		public Dictionary<string, object> ContextualConditions;

		[JsonProperty("speaker_id")]
		public string SpeakerId;

		[JsonProperty("portrait_id")]
		public string PortraitId;
		
		[JsonProperty("dialogue")]
		public string DialogueId;

		[JsonProperty("callout_text")]
		public string CalloutText;
	}
}
