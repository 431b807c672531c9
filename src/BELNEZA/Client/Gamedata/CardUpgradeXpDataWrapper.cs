/*
 * Looks up the XP value for a card level and rarity in a table keyed by level. A missing level row
 * gives 0.
 */
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

namespace BELNEZA.Client.Gamedata {
	public class CardUpgradeXpDataWrapper : BaseGameData <CardUpgradeXpData, int> {
		public int GetXpReward(int level, GameplayCommon.RarityTypes rarity) {
			CardUpgradeXpData data = FindByPK (level);
			if (data == null) {
				return 0;
			}

			switch (rarity) {
			case GameplayCommon.RarityTypes.Common: { return data.XpCommon; }
			case GameplayCommon.RarityTypes.Rare: { return data.XpRare; }
			case GameplayCommon.RarityTypes.Epic: { return data.XpEpic; }
			case GameplayCommon.RarityTypes.Legendary: { return data.XpLegendary; }
			// Unlike the cost and duplicate tables, an unlisted rarity gives 0 rather than the
			// Common value.
			default: { return 0; }
			}
		}
	}
}
