using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: GuildPerks
// REFERENCE: guild_perks
// MODEL_CLASS: GuildPerksData
// SHARED: False
// CACHE: False
// WRAPPER: GuildPerksDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using System.Collections.Generic;
    using Newtonsoft.Json;

    //################################[CLASS_DEFINITION]########################################
    public class GuildPerksData
    {
        //MEMBER_VARIABLES
        [JsonProperty("id")]
        public int Level;
        [JsonProperty("xp_inc")]
        public float ExpIncrease;
        [JsonProperty("sc_inc")]
        public float SCIncrease;
        [JsonProperty("card_dec")]
        public float CardDiscount;
        [JsonProperty("free_token_qty")]
        public int FreeChestQty;
        [JsonProperty("quest_item_inc")]
        public List<GamedataKeyValueStringFloat> questItemsIncrease = new List<GamedataKeyValueStringFloat>();

    }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
