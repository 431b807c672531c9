using System;
using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Property
// REFERENCE: property
// MODEL_CLASS: PropertyData
// SHARED: False
// CACHE: False
// WRAPPER: PropertyWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class PropertyWrapper : BaseGameData<PropertyData,String >  
  {
    //CONSTRUCTOR
    public PropertyWrapper()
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
