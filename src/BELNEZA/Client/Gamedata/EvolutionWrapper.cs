using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Evolution
// REFERENCE: evolution
// MODEL_CLASS: EvolutionData
// SHARED: False
// CACHE: False
// WRAPPER: EvolutionWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class EvolutionWrapper : BaseGameData<EvolutionData,String >  
  {
    //CONSTRUCTOR
    public EvolutionWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
