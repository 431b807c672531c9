/*
 * Holds per-feature unlock thresholds, a minimum level and a minimum league, in a string-keyed
 * table and checks them against the current player's stats. IsLocked is the gate. The other
 * getters expose the thresholds, giving 0 or null for an unknown feature. Level and League are
 * SafeInt values filled through a custom JSON converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
 
namespace BELNEZA.Client.Gamedata {
	public class FeatureWrapper : BaseGameData<FeatureData, string> {
		public FeatureWrapper() {}
		
		public List<FeatureData> GetAbilitySlotUnlockData() {
			List<FeatureData> abilitySlotUnlockData = new List<FeatureData>();
			
			return abilitySlotUnlockData;
		}
		
		/// <summary>
		/// A feature is locked when the player's level is below Level or the player's league is
		/// below League. An unknown ID counts as unlocked, and so does everything when
		/// Setup.FTEEnabled is false. Example: Level 5, League 0 and player level 4 means locked.
		/// </summary>
		public bool IsLocked(string featureID) {
			if(!Setup.FTEEnabled) {
				return false;
			}
			
			FeatureData featureData = FindByPK(featureID);

			if(featureData != null) {
				if(featureData.Level > ClientManager.Instance.UserStat.Level ) {
					return true;
				} else if(featureData.League > ClientManager.Instance.UserStat.League) {
					return true;
				}
			}
			return false;
		}
		
		public int GetUnlockLevel(string featureID) {
			FeatureData featureData = FindByPK(featureID);
			
			if(featureData != null) {
				return featureData.Level;
			} else {
				return 0;
			}
		}
		
		public int GetUnlockLeague(string featureID) {
			FeatureData featureData = FindByPK(featureID);
			
			if(featureData != null) {
				return featureData.League;
			} else {
				return 0;
			}
		}
		
		public FeatureData GetFeatureDataForID(string featureID) {
			FeatureData featureData = FindByPK(featureID);
			
			if(featureData != null) {
				return featureData;
			} 

			return null;
		}
	}

	public class FeatureData {
        [JsonProperty("id")]
        public string ID;
                
        [JsonProperty("lvl")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
        public Keystone.SafeInt Level;

        [JsonProperty("desc_id")]
        public string DESC_ID;

        [JsonProperty("title_id")]
        public string TITLE_ID;
        
        [JsonProperty("league")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
        public Keystone.SafeInt League;
	}
}
