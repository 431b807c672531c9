using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Hazard
// REFERENCE: hazard
// MODEL_CLASS: HazardData
// SHARED: False
// CACHE: False
// WRAPPER: HazardWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class HazardWrapper : BaseGameData<HazardData,String >  
  {
    //CONSTRUCTOR
    public HazardWrapper()
    {
    }

  //############################################[CUSTOM_CODE]#############################################


public void Foo()
{
}

    //#################################################################################################

  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
