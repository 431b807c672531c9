/*
 * Carries one stat's base and maximum, read by field name from a StatData, and computes its value
 * at a given level.
 */
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;
using OZ;

namespace BELNEZA.Client.Gamedata
{
	public class StatInfo
	{
		public string Description;
		public string ID;
		public int Base;
		public int Max;

		public StatInfo()
		{
		}

		public StatInfo(StatInfo stat)
		{
			this.ID = stat.ID;
			this.Description = stat.Description;
			this.Base = stat.Base;
			this.Max = stat.Max;
		}

		/// <summary>
		/// The default rarity of -1 selects the character formula; any other value uses the
		/// companion formula, which also takes rarity.
		/// </summary>
		public int Growth(int level, int rarity = -1)
		{
			if (rarity == -1)
			{
				return OZ.GameplayUtility.CalculateCharacterStatGrowth(Base, Max, level);
			}
			return OZ.GameplayUtility.CalculateCompanionStatGrowth(Base, Max, rarity, level);
		}

		public static StatInfo ValueOf(StatData data, string key)
		{
			StatInfo statInfo = new StatInfo();
			statInfo.ID = key;
			statInfo.Description = key;
			statInfo.Base = StatInfo.GetValue(data, key + "Base");
			statInfo.Max = StatInfo.GetValue(data, key + "Max");
			return statInfo;
		}

		private static int GetValue(StatData data, string property)
		{
			// A missing field yields 0; a field that does exist must hold a SafeInt, or the cast
			// throws.
			System.Reflection.FieldInfo field = data.GetType().GetField(property);
			if (field == null)
			{
				return 0;
			}
			return ((SafeInt)field.GetValue(data)).GetValue();
		}
	}
}
