using System;
using BELNEZA.Client.Gamedata;
using System.Collections.Generic;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: Dialogue
// REFERENCE: dialogue
// MODEL_CLASS: DialogueData
// SHARED: False
// CACHE: False
// WRAPPER: DialogueWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
  //###################################[USING_DIRECTIVES]#####################################
  using Newtonsoft.Json;
  using System.Collections.Generic;
  using BELNEZA.Keystone;

  //###################[WRAPPER_CLASS_DEFINITION]#################################
  public class DialogueWrapper : BaseGameData<DialogueData,String >  
  {
    //CONSTRUCTOR
    public DialogueWrapper()
    {
    }

    //############################################[CUSTOM_CODE]#############################################


public List<DialogueData> GetDialogueSequence(string id)
{
    List<DialogueData> dialogueList = FindMultipleByPK(id);
    dialogueList.Sort();

    return dialogueList;
}

    //#################################################################################################





  }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
