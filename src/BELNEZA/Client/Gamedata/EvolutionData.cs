using System;
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Evolution
// REFERENCE: evolution
// MODEL_CLASS: EvolutionData
// SHARED: False
// CACHE: False
// WRAPPER: EvolutionWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;
  using BELNEZA.Keystone;

  //##################################[CLASS_DEFINITION]######################################
  public partial class EvolutionData
  {
    //MEMBER_VARIABLES
    [JsonProperty("id")]
    public String ID

                ;
    [JsonProperty("stat")]
    public String Stat

                ;
    [JsonProperty("skin")]
    public String Skin

                ;
    [JsonProperty("level")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt Level

                ;
    [JsonProperty("level_req")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt LevelRequired

                ;
    [JsonProperty("next_id")]
    public String NextEvoId

                ;
    [JsonProperty("gem_slots_unlocked")]
    [JsonConverter(typeof(SafeIntJsonConverter))]
    public BELNEZA.Keystone.SafeInt GemSlotsUnlocked

                ;
    [JsonProperty("chr_req_items")]
    public List<GamedataKeyValueStringInteger> CharacterRequiredItems

                ;
    [JsonProperty("abil_req_items")]
    public List<GamedataKeyValueStringInteger> AbilityRequiredItems

                ;
  }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
namespace BELNEZA.Client.Gamedata 
{
    public partial class EvolutionData
    {

        public List<GamedataKeyValueStringInteger> GetNextEvoCharacterRequiredItems()
        {
            EvolutionData evoData = GetNextEvoDataInternal();
            if(evoData == null)
            {
                return null;
            }
            return evoData.CharacterRequiredItems;
        }
        
        public EvolutionData GetNextEvoData()
        {
            return GetNextEvoDataInternal();
        }

        private EvolutionData GetNextEvoDataInternal()
        {
            EvolutionData evoData = GamedataManager.Instance.Gamedata.Evolution.FindByPK(NextEvoId);
            if(evoData == null)
            {
                //this is the last one... 
                return null;
            }
            return evoData;
        }
    }

}
