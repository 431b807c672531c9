/*
 * Achievement definitions table that filters achievements into the entries the UI shows.
 * GetAchievements keeps only rows with no reset frequency. GetDisplayAchievements walks those
 * rows, read from the global gamedata rather than this instance, and pairs each with the player's
 * progress, creating a placeholder where none exists. GetDisplayDailyQuests filters a quest's own
 * achievements. Both display methods hide claimed entries and entries whose prerequisite the
 * player has not completed.
 */
using System.Collections.Generic;
using BELNEZA.Client.Model;

namespace BELNEZA.Client.Gamedata {
	public class AchievementsWrapper : BaseGameData <AchievementData, string> {
		/// <summary>
		/// Gets the achievements.
		/// Only the "regular" type track, without a reset frequency.
		/// </summary>
		/// <returns>The achievements.</returns>
		public List<AchievementData> GetAchievements() {
			List<AchievementData> list = new List<AchievementData>();

			for (int i = 0; i < Items.Count; i++) {
				if (Items[i].ResetFreq == null) {
					list.Add(Items[i]);
				}
			}

			return list;
		}

		public List<Achievement> GetDisplayAchievements(List<Achievement> achievements) {
			List<Achievement> displayAchievements = new List<Achievement>();

			// Output order follows the gamedata order, not the order of the passed list.
			foreach (var aData in GamedataManager.Instance.Gamedata.Achievements.GetAchievements()) {
				Achievement achievement = achievements.Find(m => aData.Id.Equals(m.ID));

				// Setup.ShowAllQuests bypasses this check. Otherwise an entry with a prereq is
				// hidden unless the passed list holds that prereq id marked Completed.
				if (!Setup.ShowAllQuests && aData.Prereq != null && 
					!achievements.Exists(m => aData.Prereq.Equals(m.ID) && m.Completed)) {
					continue;
				}

				if (achievement != null) {
					if (achievement.Claimed) {
						continue;
					}

					// update achievement units collected
					if (achievement.Completed) {
						// This changes the caller's Achievement object itself, so a completed
						// entry shows full progress.
						achievement.Progress = achievement.Total;
					}
				}
				else {
					// create new achievement
					achievement = new Achievement();
					achievement.ID = aData.Id;
					achievement.Completed = false;
					achievement.Claimed = false;
					achievement.Progress = 0;
					achievement.Total = 1; // assume 1 points from beating the mission
				}

				displayAchievements.Add(achievement);
			}

			return displayAchievements;
		}

		public List<Achievement> GetDisplayDailyQuests(Quest quest, List<Achievement> achievements) {
			List<Achievement> displayQuests = new List<Achievement>();

			for (int i = 0; i < quest.Achievements.Count; i++) {
				// Prerequisites are checked against the passed achievements list, not the quest's
				// own list, and here there is no ShowAllQuests override.
				if (quest.Achievements[i].GetAchievementData().Prereq != null && 
					!achievements.Exists(m => quest.Achievements[i].GetAchievementData().Prereq.Equals(m.ID) && m.Completed)) {
					continue;
				}
	
				if (quest.Achievements[i].Claimed) {
					continue;
				}
					
				displayQuests.Add(quest.Achievements[i]);
			}

			return displayQuests;
		}
	}
}
