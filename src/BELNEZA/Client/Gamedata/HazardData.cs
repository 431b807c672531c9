using System;
using static OZ.GameplayCommon;
//
// ### CUSTOM CODE SECTION ###
//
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
  using BELNEZA.Keystone;

  //##################################[CLASS_DEFINITION]######################################
  public class HazardData
  {
    //MEMBER_VARIABLES
    [JsonProperty("id")]
    public String ID

                ;
    [JsonProperty("fid")]
    public String FriendlyName

                ;
    [JsonProperty("icon")]
    public String Icon

                ;
    [JsonProperty("family")]
    public String Family

                ;
    [JsonProperty("hpbar")]
    public String HUDDisplay

                ;
    [JsonProperty("htype")]
    public OZ.GameplayCommon.HazardTypes HazardType

                ;
    [JsonProperty("tid")]
    public String TargetID

                ;
    [JsonProperty("mod")]
    public Int32 ModValue

                ;
    [JsonProperty("dur")]
    public Int32 TriggerCount

                ;
    [JsonProperty("tfilter")]
    public String TagFilter

                ;
  }
}
//###################################[CUSTOM_CODE_EXTENSION]#################################
