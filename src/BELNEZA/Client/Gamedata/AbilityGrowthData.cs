using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: AbilityGrowth
// REFERENCE: ability_growth
// MODEL_CLASS: AbilityGrowthData
// SHARED: False
// CACHE: False
// WRAPPER: None
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using Newtonsoft.Json;
    using BELNEZA.Keystone;


    //##################################[CLASS_DEFINITION]######################################
    public class AbilityGrowthData 
    {

        //MEMBER_VARIABLES
        [JsonProperty("rarity")]
        public Int32 Rarity 

        ;
        [JsonProperty("pow_lv_wt")]
        public Single PowerWeightLV 

        ;
        [JsonProperty("pow_ev_wt")]
        public Single PowerWeightEV 

        ;
        [JsonProperty("mx_pow")]
        public Single MaxPower 

        ;
        [JsonProperty("cost_min")]
        public Single MinCost 

        ;
        [JsonProperty("cost_max")]
        public Single MaxCost 

        ;
        [JsonProperty("cost_exp")]
        public Single CostExponent 

        ;

        //CONSTRUCTOR
        public AbilityGrowthData()
        {   
        }
    }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
