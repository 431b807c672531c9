using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: GuildPerks
// REFERENCE: guild_perks
// MODEL_CLASS: GuildPerksData
// SHARED: False
// CACHE: False
// WRAPPER: GuildPerksDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using Newtonsoft.Json;

    //###################[WRAPPER_CLASS_DEFINITION]#################################
    public partial class GuildPerksDataWrapper : BaseGameData<GuildPerksData, string>
    {
        //CONSTRUCTOR
        public GuildPerksDataWrapper()
        {
        }
    }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
namespace BELNEZA.Client.Gamedata
{
    public partial class GuildPerksDataWrapper
    {
        public GuildPerksData FindByLevel(int level)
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
