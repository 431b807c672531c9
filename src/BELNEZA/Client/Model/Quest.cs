/*
 * Quest with a type, an expiry stamp and the achievements that track its progress.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Model
{
    public class Quest
    {
        [JsonProperty("type")]
        public QuestType Type;

        [JsonProperty("e_at")]
        public long ExpiresAt;

        [JsonProperty("items")]
        public List<Achievement> Achievements;
    }
}
