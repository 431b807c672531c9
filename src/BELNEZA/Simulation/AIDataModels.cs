/*
 * Data objects deserialized from JSON with short keys, describing battle mode timers and bot
 * pacing settings.
 */
using Newtonsoft.Json;


namespace BELNEZA.Simulation
{
    /// <summary>
    /// Battle mode existent in game
    /// </summary>
    public class AIBattleModesData
    {
        [JsonProperty("id")]
        public string Mode;
        [JsonProperty("rt")]
        public int RegularTimer;
        [JsonProperty("et")]
        public int EscalationTimer;
        [JsonProperty("ev")]
        public int EscalationMultipler;
        [JsonProperty("ol")]
        public int OvertimeLength;
    }

    /// <summary>
    /// Bot behaviour data.
    /// </summary>
    public class AIBotBehaviourData
    {
        [JsonProperty("id")]
        public string Id;
        /// <summary>
        /// Compared in AIBot.CanUpdate against seconds since the last action. A value of 0 or below
        /// turns that wait off.
        /// </summary>
        [JsonProperty("action_freq")]
        public float ActionFrequency;
        /// <summary>
        /// The number of opponent card plays the bot waits for before acting at all.
        /// </summary>
        [JsonProperty("card_wait")]
        public int InitialCardWait;
    }
}
