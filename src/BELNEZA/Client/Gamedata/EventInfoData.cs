using BELNEZA.Client.Gamedata;

//
// ### GENERATED CODE - DO NOT EDIT OUTSIDE OF SECTION MARKERS ###
// ID: EventInfo
// REFERENCE: event_info
// MODEL_CLASS: EventInfoData
// SHARED: False
// CACHE: False
// WRAPPER: EventInfoWrapper
// READONLY: False
//
namespace BELNEZA.Client.Gamedata
{
    //###################################[USING_DIRECTIVES]#####################################
    using Newtonsoft.Json;


    public class EventInfoData
    {
        //MEMBER_FIELDS
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("locid")]
        public string Description;
        [JsonProperty("imgpath")]
        public string ImagePath;
    }
}
