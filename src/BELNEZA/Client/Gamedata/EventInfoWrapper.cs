using System;
using System.Collections.Generic;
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
    using System.Collections.Generic;
    using Newtonsoft.Json;


    //###################[WRAPPER_CLASS_DEFINITION]#################################
    public class EventInfoWrapper : BaseGameData<EventInfoData, string>
    {
        //CONSTRUCTOR
        public EventInfoWrapper()
        {
        }

        //############################################[CUSTOM_CODE]#############################################

        public List<EventInfoData> GetEventInfo(string id)
        {
            if (this.Items != null && this.Items.Count > 0)
            {
                List<EventInfoData> list = this.Items.FindAll(
                    delegate(EventInfoData eventInfo)
                    {
                        return eventInfo.Id.StartsWith(id);
                    }
                );
                return list;
            }
            else
            {
                return null;
            }
        }

        //#################################################################################################
    }

}
//###################################[CUSTOM_CODE_EXTENSION]#################################
