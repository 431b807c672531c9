//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {
    /// <summary>
    /// Prism rewards for a band of levels running from Level to LevelTo, with separate solo and
    /// guild amounts; the wrapper keys these rows by an Int32.
    /// </summary>
    public class RainbowRoadRewardsData 
    {
        //MEMBER_FIELDS

        [JsonProperty ("level")]
        public int Level;
        [JsonProperty ("level_to")]
        public int LevelTo;
        /// <summary>
        /// Plain ints, so a missing key reads as 0.
        /// </summary>
        [JsonProperty ("solo_prism_reward")]
        public int SoloReward;
        [JsonProperty ("guild_prism_reward")]
        public int GuildReward;
    }
}
