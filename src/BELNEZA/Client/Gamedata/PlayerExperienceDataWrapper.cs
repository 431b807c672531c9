using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: PlayerExperience
// REFERENCE: xp
// MODEL_CLASS: PlayerExperienceData
// SHARED: False
// CACHE: False
// WRAPPER: PlayerExperienceDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################

  //############################################[CUSTOM_CODE]#############################################
using UnityEngine;
using System;

public class PlayerExperienceDataWrapper : BaseGameData<PlayerExperienceData,Int32 >  
{
    private int _maxLevel = -1;

    //CONSTRUCTOR
    public PlayerExperienceDataWrapper()
    {
    }



        public float CompletedLevelPercentage(int level, int xp)
        {
            ExperienceData nextLevel = FindByPK(level + 1);
            if(nextLevel == null)
            {
                return 1.0f;
            }

            float percentComplete = (float)xp / (float)nextLevel.XpReq;
            if(percentComplete > 1.0f)
            {
                percentComplete = 1.0f;
            }

            return percentComplete;
        }

        public int GetMaxLevel()
        {
            if(_maxLevel < 0)
            {
                SetMaxLevel();
            }
            return _maxLevel;
        }

        private void SetMaxLevel()
        {
            int maxLevel = 0;

            for(int i = 0; i < Items.Count; i++)
            {
                PlayerExperienceData expData = Items[i];
                if(expData.Level > maxLevel)
                {
                    maxLevel = expData.Level;
                }
            }

            _maxLevel = maxLevel;
        }

        public int GetRequiredXpForLevel(int nextLevel)
        {
            ExperienceData nextLevelData = FindByPK(nextLevel);

            if(nextLevelData == null)
            {
                return 0;
            }
            else
            {
                return nextLevelData.XpReq;
            }
        }
    //#################################################################################################





  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
