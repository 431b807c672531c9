using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: RainbowRoadRewards
// REFERENCE: rainbow_road_rewards
// MODEL_CLASS: RainbowRoadRewardsData
// SHARED: False
// CACHE: False
// WRAPPER: RainbowRoadRewardsDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;


  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class RainbowRoadRewardsDataWrapper : BaseGameData<RainbowRoadRewardsData,Int32 >  
  {
    //CONSTRUCTOR
    public RainbowRoadRewardsDataWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
