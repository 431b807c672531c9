using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Gem
// REFERENCE: gem
// MODEL_CLASS: GemData
// SHARED: False
// CACHE: False
// WRAPPER: GemWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using Newtonsoft.Json;


    //###################[WRAPPER_CLASS_DEFINITION]#################################
    public class GemWrapper : BaseGameData<GemData, String>
    {
        //CONSTRUCTOR
        public GemWrapper()
        {
        }
    }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
