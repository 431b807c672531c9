using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Stat
// REFERENCE: stat
// MODEL_CLASS: StatData
// SHARED: False
// CACHE: False
// WRAPPER: StatWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class StatWrapper : BaseGameData<StatData,String >  
  {
    //CONSTRUCTOR
    public StatWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
