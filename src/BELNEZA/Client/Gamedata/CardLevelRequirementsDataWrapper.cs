/*
 * Duplicate-requirement table keyed by level. Per rarity, it reports how many duplicates a level
 * requires and the highest reachable level. Enum lookups select one column. The int overloads turn
 * undefined rarity values into Common before delegating. The four max levels are found lazily, on
 * the first MaxLevelForRarity call, from the first row holding -1 for each rarity.
 */
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

using System;

namespace BELNEZA.Client.Gamedata {
	public class CardLevelRequirementsDataWrapper : BaseGameData <CardLevelRequirementsData, int> {
		public int MaxLevelCommon { get; private set; }
		public int MaxLevelRare { get; private set; }
		public int MaxLevelEpic { get; private set; }
		public int MaxLevelLegendary { get; private set; }
		
		public int RequiredDuplicatesForLevel(int level, GameplayCommon.RarityTypes rarity) {
			CardLevelRequirementsData data = FindByPK (level);
			// A missing level row means no duplicates are required, so 0 is returned.
			if (data == null) {
				return 0;
			}
			
			switch (rarity) {
				case GameplayCommon.RarityTypes.Common: { return data.RequiredDuplicatesCommon; }
				case GameplayCommon.RarityTypes.Rare: { return data.RequiredDuplicatesRare; }
				case GameplayCommon.RarityTypes.Epic: { return data.RequiredDuplicatesEpic; }
				case GameplayCommon.RarityTypes.Legendary: { return data.RequiredDuplicatesLegendary; }
				default: { return data.RequiredDuplicatesCommon; }
			}
		}

		public int MaxLevelForRarity(GameplayCommon.RarityTypes rarity) {
			// A zero MaxLevelCommon is treated as not yet computed, which triggers one scan that
			// sets all four properties.
			if (MaxLevelCommon == 0) {
				SetMaxLevels ();
			}

			switch (rarity) {
				case GameplayCommon.RarityTypes.Common: { return MaxLevelCommon; }
				case GameplayCommon.RarityTypes.Rare: { return MaxLevelRare; }
				case GameplayCommon.RarityTypes.Epic: { return MaxLevelEpic; }
				case GameplayCommon.RarityTypes.Legendary: { return MaxLevelLegendary; }
				default: { return MaxLevelCommon; }
			}
		}

		public int RequiredDuplicatesForLevel(int level, int rarity) {
			GameplayCommon.RarityTypes rarityType = GameplayCommon.RarityTypes.Common;
			// Values outside the enum, for example 7, are read as Common.
			if (Enum.IsDefined(typeof(GameplayCommon.RarityTypes), rarity)) {
				rarityType = (GameplayCommon.RarityTypes)rarity;
			}
			return RequiredDuplicatesForLevel(level, rarityType);
		}

		public int MaxLevelForRarity(int rarity) {
			GameplayCommon.RarityTypes rarityType = GameplayCommon.RarityTypes.Common;
			if (Enum.IsDefined(typeof(GameplayCommon.RarityTypes), rarity)) {
				rarityType = (GameplayCommon.RarityTypes) rarity;
			}
			return MaxLevelForRarity(rarityType);
		}

		private void SetMaxLevels() {
			// 20 is the fallback for any rarity whose column never contains -1.
			MaxLevelCommon = 20;
			MaxLevelRare = 20;
			MaxLevelEpic = 20;
			MaxLevelLegendary = 20;

			bool foundCommon = false;
			bool foundRare = false;
			bool foundEpic = false;
			bool foundLegendary = false;

			for (int i = 0; i < Items.Count; i++) {
				// Each rarity is checked independently, so several can be recorded on one row.
				if (Items [i].RequiredDuplicatesCommon == -1 && !foundCommon) {
					// This uses the index in Items, not the Level field. A first -1 at index 15
					// gives a max level of 14.
					MaxLevelCommon = i - 1;
					foundCommon = true;
				}
				if (Items [i].RequiredDuplicatesRare == -1 && !foundRare) {
					MaxLevelRare = i - 1;
					foundRare = true;
				}
				if (Items [i].RequiredDuplicatesEpic == -1 && !foundEpic) {
					MaxLevelEpic = i - 1;
					foundEpic = true;
				}
				if (Items [i].RequiredDuplicatesLegendary == -1 && !foundLegendary) {
					MaxLevelLegendary = i - 1;
					foundLegendary = true;
				}
			}
		}
	}
}
