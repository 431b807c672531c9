using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: PVPSeasonRewards
// REFERENCE: pvp_season_rewards
// MODEL_CLASS: PVPSeasonRewardsData
// SHARED: False
// CACHE: False
// WRAPPER: PVPSeasonRewardsDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;


  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class PVPSeasonRewardsDataWrapper : BaseGameData<PVPSeasonRewardsData,Int32 >  
  {
    //CONSTRUCTOR
    public PVPSeasonRewardsDataWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
