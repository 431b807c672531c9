/*
 * Adds max PvE energy, level-up rewards and unlock IDs to the base ExperienceData row.
 * PlayerExperienceDataWrapper uses the inherited Level and XpReq for level progress.
 */
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {

    public class PlayerExperienceData  : ExperienceData
    {
        [JsonProperty ("e_pve_max")]
        public int MaxPVEEnergy;
        [JsonProperty ("rewards")]
        public List<GamedataKeyValueStringInteger> LevelUpRewards;
        [JsonProperty ("unlock")]
        public List<string> UnlockIDs;
    }
}
