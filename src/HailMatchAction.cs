/*
 * Holds one match action as JSON: a card-use command with its own action id, the previous action's
 * id and a latency value.
 */
using BELNEZA.Client.Model;
using BELNEZA.Simulation;
using UnityEngine;

public class HailMatchAction
{
    public string match_id;

    [Newtonsoft.Json.JsonProperty("action_id")]
    public string ActionID;

    [Newtonsoft.Json.JsonProperty("last_action_id")]
    public string LastActionID;

    [Newtonsoft.Json.JsonProperty("lat")]
    public float Latency;

    [Newtonsoft.Json.JsonProperty("command")]
    public UseCardAISystemCommand Command;
}
