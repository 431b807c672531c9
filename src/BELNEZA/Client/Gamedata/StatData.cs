/*
 * Holds a unit's base and maximum value per stat, decoded into SafeInt, and serves them as
 * StatInfo objects keyed by StatDataType. GetInfo builds each StatInfo once by reflection over
 * this class's fields and keeps it in a per-instance cache. GetStatInfoList walks every enum
 * member through GetInfo, and Growth hands the level curve to the cached StatInfo.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;

namespace BELNEZA.Client.Gamedata
{
	public class StatData
	{
		[JsonProperty("id")]
		public string ID;

		[JsonProperty("init_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt InitiativeBase;

		[JsonProperty("init_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt InitiativeMax;

		[JsonProperty("hp_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt HealthBase;

		[JsonProperty("hp_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt HealthMax;

		[JsonProperty("str_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt StrengthBase;

		[JsonProperty("str_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt StrengthMax;

		[JsonProperty("def_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt DefenseBase;

		[JsonProperty("def_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt DefenseMax;

		[JsonProperty("eva_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt EvasionBase;

		[JsonProperty("eva_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt EvasionMax;

		[JsonProperty("crit_base")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt LuckBase;

		[JsonProperty("crit_max")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt LuckMax;

		[JsonProperty("offset")]
		[JsonConverter(typeof(SafeIntJsonConverter))]
		public SafeInt Offset;

		/// <summary>
		/// Keyed by enum value; each entry is built on first request and reused afterwards, so
		/// later changes to the SafeInt fields are not reflected.
		/// </summary>
		private Dictionary<StatDataType, StatInfo> _typeCache = new Dictionary<StatDataType, StatInfo>();

		private List<StatInfo> _typeListCache = new List<StatInfo>();

		public int Growth(StatDataType type, int level, int rarity = -1)
		{
			return GetInfo(type).Growth(level, rarity);
		}

		/// <summary>
		/// The enum name is the field prefix: a member named Health would read HealthBase and
		/// HealthMax, and a name with no matching field yields 0 for both.
		/// </summary>
		public StatInfo GetInfo(StatDataType type)
		{
			if (!_typeCache.ContainsKey(type))
			{
				_typeCache.Add(type, StatInfo.ValueOf(this, type.ToString()));
			}
			return _typeCache[type];
		}

		public List<StatInfo> GetStatInfoList()
		{
			// Filled in full on the first call, so a non-empty list means every enum member is
			// present.
			if (_typeListCache.Count > 0)
			{
				return _typeListCache;
			}
			string[] names = System.Enum.GetNames(typeof(StatDataType));
			for (int i = 0; i < names.Length; i++)
			{
				StatDataType type = (StatDataType)System.Enum.Parse(typeof(StatDataType), names[i]);
				_typeListCache.Add(GetInfo(type));
			}
			return _typeListCache;
		}
	}
}
