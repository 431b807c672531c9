using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: PVPEmotesAI
// REFERENCE: pvp_emotes_ai
// MODEL_CLASS: PVPEmotesAIData
// SHARED: False
// CACHE: False
// WRAPPER: PVPEmotesAIWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class PVPEmotesAIWrapper : BaseGameData<PVPEmotesAIData,String >  
  {
    //CONSTRUCTOR
    public PVPEmotesAIWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
