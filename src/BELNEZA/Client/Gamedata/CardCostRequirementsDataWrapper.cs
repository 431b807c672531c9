/*
 * Cost table keyed by level that answers two questions per rarity: how much soft currency a level
 * requires, and what the highest level is. Lookups by the rarity enum pick one column. The int
 * overloads first map unknown values to Common. Max levels are computed lazily on the first query
 * by scanning the rows for a -1 cost, and are stored in the four properties.
 */
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

using System;

namespace BELNEZA.Client.Gamedata {
	public class CardCostRequirementsDataWrapper : BaseGameData<CardCostRequirementsData, int> {
		public int MaxLevelCommon { get; private set; }
		public int MaxLevelRare { get; private set; }
		public int MaxLevelEpic { get; private set; }
		public int MaxLevelLegendary { get; private set; }

		public int RequiredSoftCurrencyForLevel(int level, GameplayCommon.RarityTypes rarity) {
			CardCostRequirementsData data = FindByPK(level);
			// A level with no row costs 0.
			if (data == null) {
				return 0;
			}

			switch (rarity) {
				case GameplayCommon.RarityTypes.Common: { return data.RequiredCurrencyCommon; }
				case GameplayCommon.RarityTypes.Rare: { return data.RequiredCurrencyRare; }
				case GameplayCommon.RarityTypes.Epic: { return data.RequiredCurrencyEpic; }
				case GameplayCommon.RarityTypes.Legendary: { return data.RequiredCurrencyLegendary; }
				default: { return data.RequiredCurrencyCommon; }
			}
		}

		public int MaxLevelForRarity(GameplayCommon.RarityTypes rarity) {
			// Zero means the levels are not yet computed; SetMaxLevels fills all four at once.
			if (MaxLevelCommon == 0) {
				SetMaxLevels();
			}

			switch (rarity) {
				case GameplayCommon.RarityTypes.Common: { return MaxLevelCommon; }
				case GameplayCommon.RarityTypes.Rare: { return MaxLevelRare; }
				case GameplayCommon.RarityTypes.Epic: { return MaxLevelEpic; }
				case GameplayCommon.RarityTypes.Legendary: { return MaxLevelLegendary; }
				default: { return MaxLevelCommon; }
			}
		}

		public int RequiredSoftCurrencyForLevel(int level, int rarity) {
			GameplayCommon.RarityTypes rarityType = GameplayCommon.RarityTypes.Common;
			// An unknown rarity int such as 99 falls back to Common instead of being cast.
			if (Enum.IsDefined(typeof(GameplayCommon.RarityTypes), rarity)) {
				rarityType = (GameplayCommon.RarityTypes)rarity;
			}
			return RequiredSoftCurrencyForLevel(level, rarityType);
		}

		public int MaxLevelForRarity(int rarity) {
			GameplayCommon.RarityTypes rarityType = GameplayCommon.RarityTypes.Common;
			if (Enum.IsDefined(typeof(GameplayCommon.RarityTypes), rarity)) {
				rarityType = (GameplayCommon.RarityTypes)rarity;
			}
			return MaxLevelForRarity(rarityType);
		}

		/// <summary>
		/// Each rarity keeps 20 when no row holds -1 for it.
		/// </summary>
		private void SetMaxLevels() {
			MaxLevelCommon = 20;
			MaxLevelRare = 20;
			MaxLevelEpic = 20;
			MaxLevelLegendary = 20;

			bool foundCommon = false;
			bool foundRare = false;
			bool foundEpic = false;
			bool foundLegendary = false;

			for (int i = 0; i < Items.Count; i++) {
				// Each rarity is checked on its own, so several rarities may first hit -1 on
				// the same row.
				if (Items[i].RequiredCurrencyCommon == -1 && !foundCommon) {
					// The max level comes from the row's position in Items, not its Level field.
					// If Common first hits -1 at index 12, MaxLevelCommon becomes 11.
					MaxLevelCommon = i - 1;
					foundCommon = true;
				}
				if (Items[i].RequiredCurrencyRare == -1 && !foundRare) {
					MaxLevelRare = i - 1;
					foundRare = true;
				}
				if (Items[i].RequiredCurrencyEpic == -1 && !foundEpic) {
					MaxLevelEpic = i - 1;
					foundEpic = true;
				}
				if (Items[i].RequiredCurrencyLegendary == -1 && !foundLegendary) {
					MaxLevelLegendary = i - 1;
					foundLegendary = true;
				}
			}
		}
	}
}
