using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Family
// REFERENCE: family
// MODEL_CLASS: FamilyData
// SHARED: False
// CACHE: False
// WRAPPER: FamilyWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class FamilyWrapper : BaseGameData<FamilyData,String >  
  {
    //CONSTRUCTOR
    public FamilyWrapper()
    {
    }
  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
