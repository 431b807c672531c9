using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: GuildExperience
// REFERENCE: guild_xp
// MODEL_CLASS: GuildExperienceData
// SHARED: False
// CACHE: False
// WRAPPER: GuildExperienceDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using System.Collections.Generic;
    using Newtonsoft.Json;

    //################################[CLASS_DEFINITION]########################################
    public class GuildExperienceData
    {
        //MEMBER_VARIABLES
        [JsonProperty("level")]
        public int Level;
        [JsonProperty("exp_req")]
        public int ExpRequired;
        [JsonProperty("exp_tot")]
        public int ExpTotal;
        [JsonProperty("rewards")]
        public List<GamedataKeyValueStringInteger> rewards = new List<GamedataKeyValueStringInteger>();
    }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
