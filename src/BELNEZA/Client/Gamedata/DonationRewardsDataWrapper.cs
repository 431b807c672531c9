using System;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: DonationRewards
// REFERENCE: donation_rewards
// MODEL_CLASS: DonationRewardsData
// SHARED: False
// CACHE: False
// WRAPPER: DonationRewardsDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;
  using BELNEZA.Keystone;

  //###################[WRAPPER_CLASS_DEFINITION]#################################

  //############################################[CUSTOM_CODE]#############################################


public class DonationRewardsDataWrapper : BaseGameData<DonationRewardsData, Int32>
{
    //CONSTRUCTOR
    public DonationRewardsDataWrapper()
    {
    }

    /// <summary>
    /// Utility method to look up the amount of xp the partner receives for a donation of a specific rarity
    /// </summary>
    public int GetXpRewardForRarity(int rarity)
    {
        DonationRewardsData data = FindByPK(rarity);
        if(data != null)
        {
            return (int)data.DonationXP;
        }
        return 0;
    }
    /// <summary>
    /// Utility method to look up the amount of currency the user receives for a donation of a specific rarity
    /// </summary>
    public  int GetCurrencyRewardForRarity(int rarity)
    {
        DonationRewardsData data = FindByPK(rarity);
        if(data != null)
        {
            return (int)data.DonationEssence;
        }
        return 0;
    }
    //#################################################################################################





  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
