/*
 * Rewards for a band of PvP season levels, running from Level to LevelTo, with separate lists for
 * solo and guild rewards. PVPSeasonRewardsDataWrapper keys these rows by an Int32.
 */
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {

    public class PVPSeasonRewardsData 
    {
        //MEMBER_FIELDS

        [JsonProperty ("level")]
        public int Level;
        [JsonProperty ("level_to")]
        public int LevelTo;
        /// <summary>
        /// Either list is null when its key is absent, since no initializer is given.
        /// </summary>
        [JsonProperty ("solo_rewards")]
        public List<GamedataKeyValueStringInteger> SoloRewards;
        [JsonProperty ("guild_rewards")]
        public List<GamedataKeyValueStringInteger> GuildRewards;
    }
}
