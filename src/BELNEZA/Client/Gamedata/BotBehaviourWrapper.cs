using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

namespace BELNEZA.Client.Gamedata {
	/// <summary>
	/// Bot opponent settings keyed by string id, chosen from the user's win count.
	/// </summary>
	public class BotBehaviourWrapper : BaseGameData <BotBehaviourData, string> {
		/// <summary>
		/// Returns the current FTE opponent.
		/// </summary>
		/// <returns>The current fte opponent.</returns>
		public BotBehaviourData GetCurrentFteBot() {
			// Total wins are truncated to int for key lookups.
			int totalWins = (int)ClientManager.Instance.UserStat.TotalWins;

			// FTE battles are numbered from 1, so a user with 0 wins gets battle 1; past the last
			// entry this returns null.
			FTEBattleData fteBattleData = GamedataManager.Instance.Gamedata.FTEBattles.FindByPK(totalWins + 1);
			if (fteBattleData == null) {
				return null;
			}

			BotBehaviourData botBehaviourData = FindByPK(fteBattleData.BotBehaviourId);
			if (botBehaviourData == null) {
				return null;
			}

			return botBehaviourData;
		}

		/// <summary>
		/// Returns the opponent based on the user's wins.
		/// </summary>
		/// <returns>The current by wins.</returns>
		public BotBehaviourData GetCurrentBotByWins() {
			int totalWins = (int)ClientManager.Instance.UserStat.TotalWins;

			// Unlike the FTE lookup, the key is the raw win count as text, e.g. 3 wins looks up
			// "3".
			BotBehaviourData botBehaviourData = FindByPK(totalWins.ToString());
			if (botBehaviourData == null) {
				return null;
			}

			return botBehaviourData;
		}
	}
}
