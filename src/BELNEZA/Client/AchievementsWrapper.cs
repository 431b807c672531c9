/*
 * Deserializes a JSON list of received achievement ids under "items". Each id can be resolved to
 * its definition through the global GamedataManager achievements table.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client {
	public class AchievementsWrapper {
		[JsonProperty("items")]
		public List<AchievementReceived> Achievements;
	}

	public class AchievementReceived {
		[JsonProperty("id")]
		public string Id;

		/// <summary>
		/// Gets the achievement data.
		/// </summary>
		/// <returns>The achievement data.</returns>
		public AchievementData GetAchievementData() {
			return GamedataManager.Instance.Gamedata.Achievements.FindByPK(Id);
		}
	}
}
