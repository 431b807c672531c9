/*
 * A preset PvP deck: its ID, the league required to use it, and the card and tower ID lists it
 * contains.
 */
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {

    public class PvpDecksData 
    {
        //MEMBER_FIELDS
        [JsonProperty ("id")]
        public string Id;
        [JsonProperty ("req")]
        public int LeagueRequired;
        [JsonProperty ("cards")]
        public List<string> Cards;
        [JsonProperty ("towers")]
        public List<string> Tower;
    }
}
