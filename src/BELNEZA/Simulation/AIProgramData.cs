/*
 * Holds one program entry read from or written to JSON under short keys. Its fields are the id,
 * three condition string lists, an And flag stored under "ctype", order, state, command strings
 * and a bypass flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Simulation
{
    public class AIProgramData
    {
        [JsonProperty("id")]
        public string ID;
        [JsonProperty("andcond")]
        public List<string> AndConditions;
        [JsonProperty("orcond")]
        public List<string> OrConditions;
        [JsonProperty("cond")]
        public List<string> Condition;
        [JsonProperty("ctype")]
        public bool And;
        [JsonProperty("order")]
        public int Order;
        [JsonProperty("state")]        
        public int State;
        [JsonProperty("commands")]
        public List<string> Commands;
        [JsonProperty("bypass")]
        public bool Bypass;
    }

}
