using System;
using BELNEZA.Client.Gamedata;
using UnityEngine;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: DailyLoginRewards
// REFERENCE: daily_login_rewards
// MODEL_CLASS: DailyLoginRewardsData
// SHARED: False
// CACHE: False
// WRAPPER: DailyLoginRewardsDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using System;
    using Newtonsoft.Json;
    using BELNEZA.Keystone;

    //###################[WRAPPER_CLASS_DEFINITION]#################################
    public class DailyLoginRewardsDataWrapper : BaseGameData<DailyLoginRewardsData, Int32>
    {
        //CONSTRUCTOR
        public DailyLoginRewardsDataWrapper()
        {
        } 
       
        
    //############################################[CUSTOM_CODE]#############################################
        
    
    public DailyLoginRewardsData GetRewardDataForDay(int day)
    {
        DailyLoginRewardsData reward = FindByPK(day);
        return reward;
    }
    
    //#################################################################################################
        
    }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
