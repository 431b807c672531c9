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
    using Newtonsoft.Json;

    //###################[WRAPPER_CLASS_DEFINITION]#################################
    public partial class GuildExperienceDataWrapper : BaseGameData<GuildExperienceData, string>
    {
        //CONSTRUCTOR
        public GuildExperienceDataWrapper()
        {
        }
    }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
namespace BELNEZA.Client.Gamedata
{
    public partial class GuildExperienceDataWrapper
    {
        public GuildExperienceData FindByXP(int xp)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].ExpTotal >= xp)
                {
                    return Items[i];
                }
            }

            return null;
        }

        public GuildExperienceData FindByLevel(int level)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Level == level)
                {
                    return Items[i];
                }
            }

            return null;
        }
    }
}
