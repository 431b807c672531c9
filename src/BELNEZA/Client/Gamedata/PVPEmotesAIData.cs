/*
 * One rule for AI emotes in PvP, read from JSON: an event, a condition made of a variable, an
 * operator, a value and targets, plus timing and candidate response emotes.
 */
using System;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace BELNEZA.Client.Gamedata {
  public class PVPEmotesAIData 
  {
    //MEMBER_FIELDS
    [JsonProperty ("action_id")]
    public String ActionID;
    [JsonProperty ("event")]
    public String Event;
    [JsonProperty ("condition_var")]
    public String ConditionVariable;
    [JsonProperty ("condition_op")]
    public String ConditionOperator;
    [JsonProperty ("condition_val")]
    public String ConditionValue;
    /// <summary>
    /// Stays 10 when the JSON omits the key.
    /// </summary>
    [JsonProperty ("interval")]
    public Single Interval = 10.0f;
    [JsonProperty ("delay")]
    public List<Single>Delay = new List<Single>(
            );
    [JsonProperty ("condition_targ")]
    public List<String>ConditionTargets = new List<String>(
            );
    [JsonProperty ("res_emote_id")]
    public List<GamedataKeyValueStringInteger>ResponseEmotes = new List<GamedataKeyValueStringInteger>(
            );
  }
}
