/*
 * Holds per-level experience thresholds in an integer-keyed table and reports progress toward the
 * next level. It also finds the highest level present, computing it once and caching it.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class ExperienceDataWrapper : BaseGameData<ExperienceData, int> {
		public ExperienceDataWrapper() {}

        private int _maxLevel = -1;

        /// <summary>
        /// Divides xp by XpReq of row level+1 and caps the result at 1, e.g. level 3, xp 50 and
        /// XpReq 200 give 0.25; with no next row it returns 1.
        /// </summary>
        public float CompletedLevelPercentage(int level, int xp) {
            ExperienceData data = FindByPK(level+1);
            if (data == null) {
                return 1;
            }

            float percent = (xp * 1.0f) / data.XpReq;
            if (percent > 1) {
                percent = 1;
            }
            return percent;
        }

        public int GetMaxLevel() {
            if (_maxLevel < 0) {
                SetMaxLevel();
            }
            return _maxLevel;
        }

         private void SetMaxLevel() {
            int max_lvl = 0;
            for (int i = 0; i < Items.Count; i++) {
                if (Items[i].Level > max_lvl) {
                    max_lvl = Items[i].Level;
                }
            }
            _maxLevel = max_lvl;
        }
	}

	public class ExperienceData {
        [JsonProperty("level")]
        public int Level;
        
        [JsonProperty("exp_req")]
        public int XpReq;
        
        [JsonProperty("exp_tot")]
        public int XpTot;
	}
}
