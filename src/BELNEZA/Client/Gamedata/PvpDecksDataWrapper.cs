using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: PvpDecksData
// REFERENCE: pvpdecks
// MODEL_CLASS: PvpDecksData
// SHARED: False
// CACHE: False
// WRAPPER: PvpDecksDataWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;


  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class PvpDecksDataWrapper : BaseGameData<PvpDecksData,String >  
  {
    //CONSTRUCTOR
    public PvpDecksDataWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
