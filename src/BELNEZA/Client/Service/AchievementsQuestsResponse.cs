/*
 * Response shape holding the achievements and quests lists, each read from its own JSON key by
 * Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
	public class AchievementsQuestsResponse {
		[JsonProperty("achievements")]
		public List<Model.Achievement> Achievements;
		
		[JsonProperty("quests")]
		public List<Model.Quest> Quests;
	}
}
