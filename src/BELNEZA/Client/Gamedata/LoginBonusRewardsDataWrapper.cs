using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: LoginBonusRewards
// REFERENCE: login_bonus_rewards
// MODEL_CLASS: LoginBonusRewardsData
// SHARED: False
// CACHE: False
// WRAPPER: LoginBonusRewardsDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################

  //############################################[CUSTOM_CODE]#############################################


public class LoginBonusRewardsDataWrapper : BaseGameData<LoginBonusRewardsData, Int32>
{
    //CONSTRUCTOR
    public LoginBonusRewardsDataWrapper()
    {
    }

    /// <summary>
    /// Utility method to look up login day rewards for a current bonus streak
    /// </summary>
    public LoginBonusRewardsData GetBonusRewardForCount(int days)
    {
        LoginBonusRewardsData retVal = null;
        if(Items != null)
        {
            foreach(LoginBonusRewardsData data in Items)
            {
                if(days == data.RequiredDays)
                {
                    retVal = data;
                    break;
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Utility method to get the next login day reward given a current login count.
    /// </summary>
    public LoginBonusRewardsData GetNextBonusReward(int days)
    {
        LoginBonusRewardsData retVal = null;

        if(Items != null)
        {
            foreach(LoginBonusRewardsData data in Items)
            {
                if(days < data.RequiredDays)
                {
                    retVal = data;
                    break;
                }
            }
        }

        return retVal;
    }
    //#################################################################################################





  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
