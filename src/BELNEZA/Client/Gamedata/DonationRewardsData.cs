/*
 * Holds what a donation of one rarity grants: partner XP and essence, both read through
 * SafeIntJsonConverter. DonationRewardsDataWrapper looks rows up by rarity and returns 0 when none
 * exists.
 */
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
using BELNEZA.Keystone;
namespace BELNEZA.Client.Gamedata {

    public class DonationRewardsData 
    {
        //MEMBER_FIELDS

        [JsonProperty ("donation_rarity")]
        public int DonationRarity;
        [JsonProperty ("donation_xp")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt DonationXP;
        [JsonProperty ("donation_essence")]
        [JsonConverter(typeof(SafeIntJsonConverter))]
        public SafeInt DonationEssence;
    }
}
