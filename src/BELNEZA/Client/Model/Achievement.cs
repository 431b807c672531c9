using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// Model to keep of certain events tracked by the server (example; enemy kills)
    /// </summary>
    public class Achievement
    {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("completed")]
        public bool Completed;

        [JsonProperty("progress")]
        public int Progress;

        /// <summary>
        /// Progress counts toward Total; Completed and Claimed come from the server as separate
        /// flags.
        /// </summary>
        [JsonProperty("total")]
        public int Total;

        [JsonProperty("claimed")]
        public bool Claimed;

        /// <summary>
        /// The static definition is looked up in gamedata by ID on each call.
        /// </summary>
        public AchievementData GetAchievementData()
        {
            return GamedataManager.Instance.Gamedata.Achievements.FindByPK(ID);
        }
    }
}
