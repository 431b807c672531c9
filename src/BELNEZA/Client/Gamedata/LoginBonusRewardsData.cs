/*
 * One streak milestone: the number of login days required and its rewards. The wrapper either
 * matches RequiredDays exactly or takes the first row in list order above the count.
 */
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {

    public class LoginBonusRewardsData 
    {
        //MEMBER_FIELDS
        [JsonProperty ("required_days")]
        public int RequiredDays;
        [JsonProperty ("login_bonus")]
        public List<GamedataKeyValueStringInteger> Rewards;
    }
}
