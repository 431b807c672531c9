/*
 * Builds the stat rows shown for a card. It reads the card's stat list entries of the form
 * id:index and resolves each short id to a StatTypes value. It then picks the agent the index
 * points at, either one of the card's own units or a spawned, death-spawned or transformed child.
 * That agent's attribute becomes a UnitStatInfo holding current and next-level numbers plus
 * display strings. The card-level entry points call LocalizeCommonString first, which swaps the
 * public Localized* keys for text and fills the speed name table. UnitStatInfo.ParseByStatType
 * then turns the numbers into text by stat type, and GetStatIcon and the name key prefix supply
 * each row's icon and default name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using BELNEZA.Simulation;
using BELNEZA.Client;

public static class StatInfoUtility {

	/// <summary>
	/// Joins a damage value with its secondary value; for example 120 and 150 give "120-150".
	/// ParseByStatType uses it only when both secondary values are nonzero.
	/// </summary>
	public const string DAMAGE_FORMAT = "{0}-{1}";
	public const string SPAWN_FORMAT = "{0} {1}";
	/// <summary>
	/// Whole seconds followed by the localized seconds word.
	/// </summary>
	public const string SECONDS_FORMAT = "{0} {1}";
	/// <summary>
	/// Whole seconds, one tenths digit, then the seconds word; 1500 ms becomes "1.5" plus the word.
	/// </summary>
	public const string DETAILED_SECONDS_FORMAT = "{0}.{1} {2}";

	/// <summary>
	/// Each Localized* field starts as a localization key and is overwritten with localized text by
	/// LocalizeCommonString, so anything read before that call is the raw key.
	/// </summary>
	public static string LocalizedTargetBuilding = "ID_STAT_CARD_TARGET_BUILDING";
	public static string LocalizedTargetGround = "ID_STAT_CARD_TARGET_GROUND";
	public static string LocalizedTargetGroundAir = "ID_STAT_CARD_TARGET_GROUND_AIR";
	public static string LocalizedMovementBuilding = "ID_STAT_CARD_MOVEMENT_BUILDING";
	public static string LocalizedMovementGround = "ID_STAT_CARD_MOVEMENT_GROUND";
	public static string LocalizedMovementAir = "ID_STAT_CARD_MOVEMENT_AIR";
	public static string LocalizedSeconds = "ID_STAT_CARD_SECONDS";
	public static string LocalizedMelee = "ID_STAT_CARD_MELEE";
	public static string LocalizedLevel = "ID_CARD_SLOT_LEVEL";
	public static string LocalizedCount = "ID_CARD_SLOT_COUNT";
	public static string LocalizedAreaDamage = "ID_STAT_CARD_AREA_DAMAGE";

	/// <summary>
	/// Maps a move speed id to its localized speed name. It is filled once by LocalizeCommonString
	/// and read by GetLocalizedSpeedString.
	/// </summary>
	static private Dictionary<int, string> _locDict = new Dictionary<int, string>();

	/// <summary>
	/// Maps the short stat ids used in card stat lists to StatTypes, and ids not present here
	/// produce no rows in GetStatInfoListForAgentDataByID. "sumct" and "sumlv" are intercepted
	/// earlier in GetStatInfoListForStatIds and built from the card model instead of an agent.
	/// </summary>
	public static Dictionary<string, StatTypes> _statTypeById = new Dictionary<string, StatTypes>()
	{
		{ "btg", StatTypes.TARGET_TYPE },
		{ "bmv", StatTypes.MOVEMENT_TYPE },
		{ "sms", StatTypes.MOVE_SPEED },
		{ "scs", StatTypes.CHARGE_MOVE_SPEED },
		{ "swt", StatTypes.WEIGHT },
		{ "ssz", StatTypes.SIZE },
		{ "sdt", StatTypes.DEPLOY_TIME },
		{ "sct", StatTypes.CUSTOM_TIME },
		{ "slt", StatTypes.LIFE_TIME },
		{ "srt", StatTypes.REMOVE_TIME },
		{ "hhp", StatTypes.HEALTH },
		{ "hsh", StatTypes.SHIELD },
		{ "hhs", StatTypes.HIT_SPEED },
		{ "hsi", StatTypes.SIGHT },
		{ "hrn", StatTypes.ATTACK_RANGE },
		{ "hsd", StatTypes.SPLASH_DIAMETER },
		{ "hps", StatTypes.PROJECTILE_SPEED },
		{ "dbd", StatTypes.DAMAGE },
		{ "dmd", StatTypes.MAX_DAMAGE },
		{ "dct", StatTypes.TOWER_DAMAGE },
		{ "dcd", StatTypes.CHARGE_DAMAGE },
		{ "ddd", StatTypes.DEATH_DAMAGE },
		{ "dsd", StatTypes.SPAWN_DAMAGE },
		{ "ddi", StatTypes.DEATH_DAMAGE_DIAMETER },
		{ "dsi", StatTypes.SPAWN_DAMAGE_DIAMETER },
		{ "wpn", StatTypes.SPAWN_ID },
		{ "wpc", StatTypes.SPAWN_COUNT },
		{ "wsf", StatTypes.SPAWN_FREQUENCY },
		{ "wlo", StatTypes.SPAWN_LEVEL },
		{ "vpc", StatTypes.DEATH_SPAWN_COUNT },
		{ "vpn", StatTypes.DEATH_SPAWN_ID },
		{ "vlo", StatTypes.DEATH_SPAWN_LEVEL },
		{ "upc", StatTypes.SPAWN_SPAWN_COUNT },
		{ "upn", StatTypes.SPAWN_SPAWN_ID },
		{ "ulo", StatTypes.SPAWN_SPAWN_LEVEL },
		{ "lcm", StatTypes.LEVEL_COMMON },
		{ "lrr", StatTypes.LEVEL_RARE },
		{ "lep", StatTypes.LEVEL_EPIC },
		{ "lle", StatTypes.LEVEL_LEGENDARY },
		{ "zbo", StatTypes.BOOST_DURATION },
		{ "zfd", StatTypes.FREEZE_DURATION },
		{ "zkf", StatTypes.KNOCKBACK_FORCE },
		{ "zkd", StatTypes.KNOCKBACK_DECAY },
		{ "zsd", StatTypes.STUN_DURATION },
		{ "zsl", StatTypes.SLOW_DURATION },
		{ "xfd", StatTypes.DEATH_FREEZE_DURATION },
		{ "xkf", StatTypes.DEATH_KNOCKBACK_FORCE },
		{ "xkd", StatTypes.DEATH_KNOCKBACK_DECAY },
		{ "xsd", StatTypes.DEATH_STUN_DURATION },
		{ "xsl", StatTypes.DEATH_SLOW_DURATION },
		{ "yfd", StatTypes.SPAWN_FREEZE_DURATION },
		{ "ykf", StatTypes.SPAWN_KNOCKBACK_FORCE },
		{ "ykd", StatTypes.SPAWN_KNOCKBACK_DECAY },
		{ "ysd", StatTypes.SPAWN_STUN_DURATION },
		{ "ysl", StatTypes.SPAWN_SLOW_DURATION },
		{ "tpn", StatTypes.TRANSFORM_ID },
		{ "tlo", StatTypes.TRANSFORM_LEVEL },
		{ "tdu", StatTypes.TRANSFORM_DURATION },
		{ "zim", StatTypes.IMMUNE_DURATION },
		{ "yim", StatTypes.SPAWN_IMMUNE_DURATION },
		{ "xim", StatTypes.DEATH_IMMUNE_DURATION },
		{ "dcc", StatTypes.CHARGE_TOWER_DAMAGE },
		{ "ssr", StatTypes.SHIELD_RECHARGE_TIME },
		{ "tdi", StatTypes.TRANSFORM_DIAMETER },
		{ "sumct", StatTypes.SUMMON_COUNT },
		{ "sumlv", StatTypes.SUMMON_LEVEL_OFFSET },
		{ "dps", StatTypes.DAMAGE_PER_SECOND }
	};

	/// <summary>
	/// Keys passed to the localizer. They are kept apart from the public fields above because those
	/// fields get overwritten with localized text.
	/// </summary>
	private const string LOC_TARGET_BULDING = "ID_STAT_CARD_TARGET_BUILDING";
	private const string LOC_TARGET_GROUND = "ID_STAT_CARD_TARGET_GROUND";
	private const string LOC_TARGET_GROUND_AIR = "ID_STAT_CARD_TARGET_GROUND_AIR";
	private const string LOC_MOVEMENT_BULDING = "ID_STAT_CARD_MOVEMENT_BUILDING";
	private const string LOC_MOVEMENT_GROUND = "ID_STAT_CARD_MOVEMENT_GROUND";
	private const string LOC_MOVEMENT_AIR = "ID_STAT_CARD_MOVEMENT_AIR";
	private const string LOC_SECONDS = "ID_STAT_CARD_SECONDS";
	private const string LOC_MELEE = "ID_STAT_CARD_MELEE";
	private const string LOC_LEVEL = "ID_CARD_SLOT_LEVEL";
	private const string LOC_COUNT = "ID_CARD_SLOT_COUNT";
	private const string LOC_AREA_DAMAGE = "ID_STAT_CARD_AREA_DAMAGE";

	/// <summary>
	/// Joined with the upper-cased StatTypes name in GetLocalizedName; for example HIT_SPEED
	/// becomes ID_STAT_CARD_HIT_SPEED.
	/// </summary>
	private const string LOC_PREFIX_CARD_STAT_NAME = "ID_STAT_CARD_";
	/// <summary>
	/// Resource folder prepended to the icon names below in GetIconPath.
	/// </summary>
	private const string PATH_PREFIX_STAT_ICON = "Hail/CommonIcons/StatIcons/";
	
	/// <summary>
	/// Records that localization has run. It stops LocalizeCommonString from repeating the work or
	/// adding speed ids to _locDict a second time.
	/// </summary>
	private static bool _localized = false;

	/// <summary>
	/// Icon names only; GetStatIcon picks one per stat type, and several types share an icon.
	/// </summary>
	private const string STAT_ICON_AREA_DAMAGE = "pf_icon_stat_area_damage";
	private const string STAT_ICON_BOOST = "pf_icon_stat_boost";
	private const string STAT_ICON_DAMAGE = "pf_icon_stat_damage";
	private const string STAT_ICON_DAMAGEPERSECOND = "pf_icon_stat_damage_per_second";
	private const string STAT_ICON_TOWER_DAMAGE = "pf_icon_stat_tower_damage";
	private const string STAT_ICON_CHARGE_DAMAGE = "pf_icon_stat_charge_damage";
	private const string STAT_ICON_DEATH_DAMAGE = "pf_icon_stat_death_damage";
	private const string STAT_ICON_DEATH_DAMAGE_RADIUS = "pf_icon_stat_death_damage_radius";
	private const string STAT_ICON_DEPLOY_TIME = "pf_icon_stat_deploy_time";
	private const string STAT_ICON_FREEZE = "pf_icon_stat_freeze_duration";
	private const string STAT_ICON_IMMUNE = "pf_icon_stat_immune_duration";
	private const string STAT_ICON_HEALTH = "pf_icon_stat_health";
	private const string STAT_ICON_HIT_SPEED = "pf_icon_stat_hit_speed";
	private const string STAT_ICON_LIFETIME = "pf_icon_stat_life_time";
	private const string STAT_ICON_RADIUS = "pf_icon_stat_splash_diameter";
	private const string STAT_ICON_RANGE = "pf_icon_stat_attack_range";
	private const string STAT_ICON_RARITY_COMMON = "pf_icon_stat_level_common";
	private const string STAT_ICON_RARITY_RARE = "pf_icon_stat_level_rare";
	private const string STAT_ICON_RARITY_EPIC = "pf_icon_stat_level_epic";
	private const string STAT_ICON_RARITY_LEGENDARY = "pf_icon_stat_level_legendary";
	private const string STAT_ICON_MOVE = "pf_icon_stat_movement_type";
	private const string STAT_ICON_SHIELD = "pf_icon_stat_shield";
	private const string STAT_ICON_SLOW = "pf_icon_stat_slow";
	private const string STAT_ICON_SPAWN_COUNT = "pf_icon_stat_spawn_count";
	private const string STAT_ICON_SPAWN_DAMAGE = "pf_icon_stat_spawn_damage";
	private const string STAT_ICON_SPAWN_DAMAGE_RADIUS = "pf_icon_stat_spawn_damage_radius";
	private const string STAT_ICON_SPAWN_FREQUENCY = "pf_icon_stat_spawn_frequency";
	private const string STAT_ICON_SPEED = "pf_icon_stat_move_speed";
	private const string STAT_ICON_SUMMON_COUNT = "pf_icon_stat_spawn_count";
	private const string STAT_ICON_TARGET = "pf_icon_stat_target_type";
	private const string STAT_ICON_TRANSFORM_DURATION = "pf_icon_stat_transform";
	private const string STAT_ICON_TRANSFORM_RADIUS = "pf_icon_stat_transform_radius";
	
	/// <summary>
	/// Fills the common localized strings and the speed table. While LocalizationManager.Instance
	/// is null it returns without setting the flag, so a later call can still do the work.
	/// </summary>
	public static void LocalizeCommonString()
	{
		if (_localized || LocalizationManager.Instance == null)
		{
			return;
		}

		// The flag is set before any lookup runs, so the block executes at most once per process
		// even if a later step throws.
		_localized = true;
		LocalizedMovementBuilding = LocalizationManager.Instance.Localize(LOC_MOVEMENT_BULDING);
		LocalizedMovementGround = LocalizationManager.Instance.Localize(LOC_MOVEMENT_GROUND);
		LocalizedMovementAir = LocalizationManager.Instance.Localize(LOC_MOVEMENT_AIR);
		LocalizedTargetBuilding = LocalizationManager.Instance.Localize(LOC_TARGET_BULDING);
		LocalizedTargetGround = LocalizationManager.Instance.Localize(LOC_TARGET_GROUND);
		LocalizedTargetGroundAir = LocalizationManager.Instance.Localize(LOC_TARGET_GROUND_AIR);
		LocalizedSeconds = LocalizationManager.Instance.Localize(LOC_SECONDS);
		LocalizedMelee = LocalizationManager.Instance.Localize(LOC_MELEE);
		LocalizedLevel = LocalizationManager.Instance.Localize(LOC_LEVEL);
		LocalizedAreaDamage = LocalizationManager.Instance.Localize(LOC_AREA_DAMAGE);
		LocalizedCount = LocalizationManager.Instance.Localize(LOC_COUNT);

		// The constant's text is parsed as a JSON object that is expected to hold its entries
		// under a property of the same name.
		var s = GamedataManager.Instance.Gamedata.Constants.GetConstantByID("ms_json");
		JToken constants = JObject.Parse(s);
		
		if (constants.SelectToken("ms_json") != null)
		{
			var moveSpeeds = constants.SelectToken("ms_json");
			// Entries without an id are skipped, and a missing lc falls back to the
			// ID_SPEED_MEDIUM key. Dictionary.Add throws when the same id appears twice.
			foreach (var moveSpeed in moveSpeeds.Children())
			{
				int id = moveSpeed.SelectToken("id") != null? moveSpeed.SelectToken("id").Value<int>() : -1;
				if (id == -1) continue;
				
				string lc = moveSpeed.SelectToken("lc") != null? moveSpeed.SelectToken("lc").Value<string>() : "ID_SPEED_MEDIUM";
				_locDict.Add(id, LocalizationManager.Instance.Localize(lc));
			}
		}
	}

	// COMMON STRING METHODS
	// ==================================================================
	
	public static string GetLocalizedTargetString(GameplayCommon.TargetTypes type)
	{
		// Any target type other than BUILDING or GROUND, including values cast from unexpected
		// integers, yields the ground-and-air text.
		switch(type)
		{
			case GameplayCommon.TargetTypes.BUILDING:
				return LocalizedTargetBuilding;
				
			case GameplayCommon.TargetTypes.GROUND:
				return LocalizedTargetGround;
		}
		return LocalizedTargetGroundAir;
	}

	/// <summary>
	/// Movement types other than BUILDING and AIR fall back to the ground text.
	/// </summary>
	public static string GetLocalizedMovementString(GameplayCommon.MovementTypes type)
	{
		switch(type)
		{
			case GameplayCommon.MovementTypes.BUILDING:
				return LocalizedMovementBuilding;
				
			case GameplayCommon.MovementTypes.AIR:
				return LocalizedMovementAir;
		}
		return LocalizedMovementGround;
	}

	/// <summary>
	/// Reads the table filled by LocalizeCommonString. The indexer throws KeyNotFoundException for
	/// an id not in the table, so that method must have run and loaded this id.
	/// </summary>
	public static string GetLocalizedSpeedString(int speed)
	{
		return _locDict[speed];
	}

	/// <summary>
	/// Maps a stat type to its icon name, and unlisted types such as HEALTH fall through to the
	/// health icon. Related stats share icons: knockback and stun use the freeze icon, REMOVE_TIME
	/// uses the deploy-time icon, and SIZE and WEIGHT use the health icon.
	/// </summary>
	public static string GetStatIcon(StatTypes type)
	{
		switch(type)
		{
			case StatTypes.DAMAGE:
			case StatTypes.MAX_DAMAGE:
				return STAT_ICON_DAMAGE;

            case StatTypes.DAMAGE_PER_SECOND:
                return STAT_ICON_DAMAGEPERSECOND;

			case StatTypes.AREA_DAMAGE:
				return STAT_ICON_AREA_DAMAGE;

			case StatTypes.CHARGE_DAMAGE:
				return STAT_ICON_CHARGE_DAMAGE;

			case StatTypes.TOWER_DAMAGE:
			case StatTypes.CHARGE_TOWER_DAMAGE:
				return STAT_ICON_TOWER_DAMAGE;

			case StatTypes.DEATH_DAMAGE:
				return STAT_ICON_DEATH_DAMAGE;

			case StatTypes.SPAWN_DAMAGE:
				return STAT_ICON_SPAWN_DAMAGE;

			case StatTypes.DEATH_DAMAGE_DIAMETER:
				return STAT_ICON_DEATH_DAMAGE_RADIUS;

			case StatTypes.SPAWN_DAMAGE_DIAMETER:
				return STAT_ICON_SPAWN_DAMAGE_RADIUS;

			case StatTypes.MOVE_SPEED:
			case StatTypes.MOVEMENT_TYPE:
			case StatTypes.MOVEMENT_DELAY:
			case StatTypes.GRID_SPEED:
			case StatTypes.CHARGE_MOVE_SPEED:
				return STAT_ICON_SPEED;
			
			case StatTypes.HIT_SPEED:
			case StatTypes.HIT_SPEED_START:
			case StatTypes.HIT_SPEED_END:
				return STAT_ICON_HIT_SPEED;

			case StatTypes.ATTACK_RANGE:
			case StatTypes.SIGHT:
				return STAT_ICON_RANGE;
				
			case StatTypes.SPLASH_DIAMETER:
				return STAT_ICON_RADIUS;
			
			case StatTypes.DEPLOY_TIME:
				return STAT_ICON_DEPLOY_TIME;

			case StatTypes.LIFE_TIME:
				return STAT_ICON_LIFETIME;
			
			case StatTypes.SPAWN_FREQUENCY:
				return STAT_ICON_SPAWN_FREQUENCY;
				
			case StatTypes.TARGET_TYPE:
			case StatTypes.PROJECTILE_SPEED:
			case StatTypes.PROJECTILE_DISTANCE:
				return STAT_ICON_TARGET;

			case StatTypes.REMOVE_TIME:
			case StatTypes.CUSTOM_TIME:
				return STAT_ICON_DEPLOY_TIME;

			case StatTypes.SIZE:
			case StatTypes.WEIGHT:
				return STAT_ICON_HEALTH;
			
			case StatTypes.SHIELD:
			case StatTypes.SHIELD_RECHARGE_TIME:
				return STAT_ICON_SHIELD;

			case StatTypes.LEVEL_COMMON:
				return STAT_ICON_RARITY_COMMON;

			case StatTypes.LEVEL_RARE:
				return STAT_ICON_RARITY_RARE;

			case StatTypes.LEVEL_EPIC:
				return STAT_ICON_RARITY_EPIC;

			case StatTypes.LEVEL_LEGENDARY:
				return STAT_ICON_RARITY_LEGENDARY;

			case StatTypes.BOOST_DURATION:
			case StatTypes.SPAWN_BOOST_DURATION:
			case StatTypes.DEATH_BOOST_DURATION:
				return STAT_ICON_BOOST;

			case StatTypes.FREEZE_DURATION:
			case StatTypes.STUN_DURATION:
			case StatTypes.KNOCKBACK_FORCE:
			case StatTypes.SPAWN_FREEZE_DURATION:
			case StatTypes.SPAWN_STUN_DURATION:
			case StatTypes.SPAWN_KNOCKBACK_FORCE:
			case StatTypes.DEATH_FREEZE_DURATION:
			case StatTypes.DEATH_STUN_DURATION:
			case StatTypes.DEATH_KNOCKBACK_FORCE:
			case StatTypes.KNOCKBACK_DECAY:
			case StatTypes.SPAWN_KNOCKBACK_DECAY:
			case StatTypes.DEATH_KNOCKBACK_DECAY:
				return STAT_ICON_FREEZE;

			case StatTypes.IMMUNE_DURATION:
			case StatTypes.SPAWN_IMMUNE_DURATION:
			case StatTypes.DEATH_IMMUNE_DURATION:
				return STAT_ICON_IMMUNE;

			case StatTypes.SLOW_DURATION:
			case StatTypes.SPAWN_SLOW_DURATION:
			case StatTypes.DEATH_SLOW_DURATION:
				return STAT_ICON_SLOW;

			case StatTypes.SPAWN_ID:
			case StatTypes.SPAWN_COUNT:
			case StatTypes.SPAWN_LEVEL:
			case StatTypes.SPAWN_LAYOUT:
			case StatTypes.DEATH_SPAWN_ID:
			case StatTypes.DEATH_SPAWN_COUNT:
			case StatTypes.DEATH_SPAWN_LEVEL:
			case StatTypes.DEATH_SPAWN_LAYOUT:
			case StatTypes.SPAWN_SPAWN_ID:
			case StatTypes.SPAWN_SPAWN_COUNT:
			case StatTypes.SPAWN_SPAWN_LEVEL:
			case StatTypes.SPAWN_SPAWN_LAYOUT:
			case StatTypes.SUMMON_COUNT:
			case StatTypes.SUMMON_LEVEL_OFFSET:
				return STAT_ICON_SPAWN_COUNT;

			case StatTypes.TRANSFORM_ID:
			case StatTypes.TRANSFORM_LEVEL:
			case StatTypes.TRANSFORM_DURATION:
				return STAT_ICON_TRANSFORM_DURATION;

			case StatTypes.TRANSFORM_DIAMETER:
				return STAT_ICON_TRANSFORM_RADIUS;
		}
		return STAT_ICON_HEALTH;
	}

	// STAT GETTERS
	// ==================================================================

	public static List<IStatInfo> CastToStatInfoList<T>(List<T> list) where T : IStatInfo
	{
		// A null list gives null rather than an empty list; otherwise the result is a new list of
		// the same elements typed as IStatInfo.
		if(list == null)
		{
			return null;
		}
		return list.Cast<IStatInfo>().ToList();
	}

	/// <summary>
	/// Damage stats that GetStatInfoForAgentData scales by the agent's damage curve when a curve is
	/// present.
	/// </summary>
	private static bool IsDamageStat(StatTypes type)
	{
		switch(type)
		{
			case StatTypes.MAX_DAMAGE:
			case StatTypes.CHARGE_DAMAGE:
			case StatTypes.DEATH_DAMAGE:
			case StatTypes.SPAWN_DAMAGE:
			case StatTypes.DAMAGE:
			case StatTypes.TOWER_DAMAGE:
				return true;
				
			default:
				return false;
		}
	}

	/// <summary>
	/// Stats whose row is named after the matching unit in the sibling id list plus a Level or
	/// Count suffix, through GetCorrespondingValueNameByIndex.
	/// </summary>
	private static bool HasCorrespondingValueAsName(StatTypes type)
	{
		switch(type)
		{
			case StatTypes.SPAWN_COUNT:
			case StatTypes.SPAWN_LEVEL:
			case StatTypes.DEATH_SPAWN_COUNT:
			case StatTypes.DEATH_SPAWN_LEVEL:
			case StatTypes.SPAWN_SPAWN_COUNT:
			case StatTypes.SPAWN_SPAWN_LEVEL:
			case StatTypes.TRANSFORM_LEVEL:
				return true;
			
			default:
				return false;
		}
	}

	/// <summary>
	/// Reports whether a stat holds one value per spawned unit. ID stats fill the string list and
	/// count or level stats fill the int list, so on true exactly one out list comes from
	/// AgentUtility. On false both out lists are null.
	/// </summary>
	private static bool IsStatList(StatTypes type, AgentData data, out List<string> sList, out List<int> iList)
	{
		switch(type)
		{
			case StatTypes.SPAWN_ID:
			case StatTypes.DEATH_SPAWN_ID:
			case StatTypes.SPAWN_SPAWN_ID:
				sList = AgentUtility.GetAgentDataAttributeStringList(type, data);
				iList = null;
				return true;

			case StatTypes.SPAWN_COUNT:
			case StatTypes.SPAWN_LEVEL:
			case StatTypes.DEATH_SPAWN_COUNT:
			case StatTypes.DEATH_SPAWN_LEVEL:
			case StatTypes.SPAWN_SPAWN_COUNT:
			case StatTypes.SPAWN_SPAWN_LEVEL:
				sList = null;
				iList = AgentUtility.GetAgentDataAttributeIntList(type, data);
				return true;

			default:
				iList = null;
				sList = null;
				return false;
		}
	}

	/// <summary>
	/// Stats whose rows offer a popup with the spawned or transformed units' own stats.
	/// </summary>
	private static bool HasPopup(StatTypes type)
	{
		switch(type)
		{
			case StatTypes.SPAWN_COUNT:
			case StatTypes.SPAWN_LEVEL:
			case StatTypes.DEATH_SPAWN_COUNT:
			case StatTypes.DEATH_SPAWN_LEVEL:
			case StatTypes.TRANSFORM_LEVEL:
			case StatTypes.TRANSFORM_DURATION:
			case StatTypes.SPAWN_SPAWN_COUNT:
			case StatTypes.SPAWN_SPAWN_LEVEL:
				return true;

			default:
				return false;
		}
	}

	/// <summary>
	/// Builds agents for the units a stat refers to, at the level they would have. A level offset
	/// of -1 pins them at level 1; otherwise the level is the parent's plus the offset, so level 9
	/// with offset -2 gives 7. Types not handled by the switch pass empty lists to
	/// CreateMultiplesOfAgents.
	/// </summary>
	private static List<AgentData> GetChildrenAgentDatas(StatTypes type, AgentData agentData)
	{
		List<string> statsJsons = new List<string>();
		List<int> counts = new List<int>();
		int level = agentData.Level;

		switch(type)
		{
			case StatTypes.SPAWN_SPAWN_LEVEL:
				for(int i = 0; i < agentData.SpawnOnSpawnUnitID.Count; i++)
				{
					UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agentData.SpawnOnSpawnUnitID[i]);
					statsJsons.Add(unit.StatsJSON);
				}
				level = agentData.SpawnOnSpawnLevelOffset == -1 ? 1 : agentData.SpawnOnSpawnLevelOffset + level;
				counts.AddRange(agentData.SpawnOnSpawnCount);
				break;

			case StatTypes.SPAWN_LEVEL:
				for(int i = 0; i < agentData.SpawnUnitID.Count; i++)
				{
					UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agentData.SpawnUnitID[i]);
					statsJsons.Add(unit.StatsJSON);
				}
				level = agentData.SpawnLevelOffset == -1 ? 1 : agentData.SpawnLevelOffset + level;
				counts.AddRange(agentData.SpawnCount);
				break;

			case StatTypes.DEATH_SPAWN_LEVEL:
				for(int i = 0; i < agentData.SpawnOnDeathUnitID.Count; i++)
				{
					UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agentData.SpawnOnDeathUnitID[i]);
					statsJsons.Add(unit.StatsJSON);
				}
				level = agentData.SpawnOnDeathLevelOffset == -1 ? 1 : agentData.SpawnOnDeathLevelOffset + level;
				counts.AddRange(agentData.SpawnOnDeathCount);
				break;

			case StatTypes.TRANSFORM_LEVEL:
			case StatTypes.TRANSFORM_DURATION:
				for(int i = 0; i < agentData.TransformationIDs.Count; i++)
				{
					UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agentData.TransformationIDs[i]);
					statsJsons.Add(unit.StatsJSON);
				}
				level = agentData.TransformationLevelOffset == -1 ? 1 : agentData.TransformationLevelOffset + level;
				// A single count of 1 is passed for transformations, however many transformation
				// ids are listed.
				counts.Add(1);
				break;
		}
		return AgentData.CreateMultiplesOfAgents(agentData.CardID, level, statsJsons, counts);
	}

	/// <summary>
	/// Returns the list element at listIndex for the listed types. It returns -1 when the type is
	/// not listed or the index is past the end of the list.
	/// </summary>
	private static int GetStatIntListByIndex(StatTypes type, AgentData agentData, int listIndex)
	{
		switch(type)
		{
			case StatTypes.SPAWN_ID:
			case StatTypes.SPAWN_COUNT:
			case StatTypes.SPAWN_LEVEL:
			case StatTypes.DEATH_SPAWN_ID:
			case StatTypes.DEATH_SPAWN_COUNT:
			case StatTypes.DEATH_SPAWN_LEVEL:
			case StatTypes.SPAWN_SPAWN_ID:
			case StatTypes.SPAWN_SPAWN_COUNT:
			case StatTypes.SPAWN_SPAWN_LEVEL:
				List<int> values = AgentUtility.GetAgentDataAttributeIntList(type, agentData);
				if(listIndex < values.Count)
				{
					return values[listIndex];
				}
				break;
		}
		return -1;
	}

	/// <summary>
	/// Builds a row name such as "&lt;unit name&gt; &lt;count word&gt;" for the unit at listIndex.
	/// For example, SPAWN_COUNT at index 1 takes element 1 of the SPAWN_ID list, localizes "ID_"
	/// plus its upper-cased id, and appends LocalizedCount.
	/// </summary>
	private static string GetCorrespondingValueNameByIndex(StatTypes type, AgentData agentData, int listIndex)
	{
		List<string> ids = null;
		string suffix = string.Empty;

		switch(type)
		{
			case StatTypes.SPAWN_LEVEL:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.SPAWN_ID, agentData);
				suffix = LocalizedLevel;
				break;

			case StatTypes.SPAWN_COUNT:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.SPAWN_ID, agentData);
				suffix = LocalizedCount;
				break;

			case StatTypes.DEATH_SPAWN_LEVEL:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.DEATH_SPAWN_ID, agentData);
				suffix = LocalizedLevel;
				break;

			case StatTypes.DEATH_SPAWN_COUNT:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.DEATH_SPAWN_ID, agentData);
				suffix = LocalizedCount;
				break;

			case StatTypes.SPAWN_SPAWN_LEVEL:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.SPAWN_SPAWN_ID, agentData);
				suffix = LocalizedLevel;
				break;

			case StatTypes.SPAWN_SPAWN_COUNT:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.SPAWN_SPAWN_ID, agentData);
				suffix = LocalizedCount;
				break;

			case StatTypes.TRANSFORM_LEVEL:
				ids = AgentUtility.GetAgentDataAttributeStringList(StatTypes.TRANSFORM_ID, agentData);
				suffix = LocalizedLevel;
				break;
		}

		// An empty result makes ParseByStatType fall back to the default key-based name.
		if(ids == null || listIndex >= ids.Count)
		{
			return string.Empty;
		}

		string unitName = LocalizationManager.Instance.Localize("ID_" + ids[listIndex].ToUpper());
		return string.Format("{0} {1}", unitName, suffix);
	}

	/// <summary>
	/// Summon level row built from the card model rather than an agent. Card level 9 with
	/// LevelOffset -2 gives 7, and the next value is 8 when upgradeable, so the delta reads "1",
	/// otherwise "0". SUMMON_LEVEL_OFFSET falls to ParseByStatType's default branch, so the value
	/// prints as a plain integer.
	/// </summary>
	private static IStatInfo GetStatInfoForSummonLevelOffset(CardData data, int index, bool upgradeable = false)
	{
		UnitStatInfo info = new UnitStatInfo();
		info.StatType = StatTypes.SUMMON_LEVEL_OFFSET;
		info.IntValue = data.Model.LevelOffset[index] + data.Level;
		info.IntNextValue = upgradeable ? info.IntValue + 1 : info.IntValue;
		info.PopUp = true;
		info.ListIndex = index;
		info.GetChildren = false;
		// The name uses the unit id at the same index as the offset, so Unit and LevelOffset must
		// line up by index.
		info.ParseByStatType(info.StatType, info.IntValue, string.Format("{0} {1}", LocalizationManager.Instance.Localize("ID_" + data.Model.Unit[index].ToUpper()), LocalizedLevel));
		return info;
	}

	/// <summary>
	/// Summon count row. Its next value equals the current one, so the delta always reads "0", and
	/// it has no popup.
	/// </summary>
	private static IStatInfo GetStatInfoForSummonCount(CardData data, int index, bool upgradeable = false)
	{
		UnitStatInfo info = new UnitStatInfo();
		info.StatType = StatTypes.SUMMON_COUNT;
		info.IntValue = data.Model.SummonCount[index];
		info.IntNextValue = info.IntValue;
		info.PopUp = false;
		info.ListIndex = index;
		info.GetChildren = false;
		info.ParseByStatType(info.StatType, info.IntValue, string.Format("{0} {1}", LocalizationManager.Instance.Localize("ID_" + data.Model.Unit[index].ToUpper()), LocalizedCount));
		return info;
	}

	/// <summary>
	/// Produces one row for a stat on one agent. A non-empty string attribute is stored as
	/// StringValue and skips the numeric work. Otherwise the value is paired with the same
	/// attribute on a copy raised by one level to give the next value.
	/// </summary>
	private static IStatInfo GetStatInfoForAgentData(StatTypes statType, AgentData agentData, bool isList, int listIndex = 0)
	{
		UnitStatInfo info = new UnitStatInfo();
		info.ListIndex = listIndex;

		string stringValue = AgentUtility.GetAgentDataAttributeString(statType, agentData);
		string overrideName = string.Empty;
		info.PopUp = HasPopup(statType);

		if(!string.IsNullOrEmpty(stringValue))
		{
			info.StringValue = stringValue;
		}
		else
		{
			int value = AgentUtility.GetAgentDataAttribute(statType, agentData);
			// A clone is raised so that building the next-level preview leaves the agent being
			// shown unchanged.
			AgentData nextLevelData = AgentUtility.GetDeltaLevelAgentData(AgentData.Clone(agentData), 1);
			int nextValue = AgentUtility.GetAgentDataAttribute(statType, nextLevelData);

			// For list stats the scalar lookup is replaced by the element at listIndex, taken from
			// both the current and the next-level data.
			if(isList)
			{
				value = GetStatIntListByIndex(statType, agentData, listIndex);
				nextValue = GetStatIntListByIndex(statType, nextLevelData, listIndex);
			}

			if(HasCorrespondingValueAsName(statType))
			{
				overrideName = GetCorrespondingValueNameByIndex(statType, agentData, listIndex);
			}

			info.IntValue = value;
			info.IntNextValue = nextValue;

			// Spawn level rows always preview exactly one level above the current value rather
			// than reading the next-level data.
			if(statType == StatTypes.SPAWN_LEVEL || statType == StatTypes.SPAWN_SPAWN_LEVEL || statType == StatTypes.DEATH_SPAWN_LEVEL)
			{
				info.IntNextValue = info.IntValue + 1;
			}

			// With a damage curve, the raw values move to the secondary pair. The primary pair
			// becomes the raw value scaled by the first percent the dictionary yields, and the
			// loop stops after that one entry. ParseByStatType then prints "scaled-raw" when both
			// secondary values are nonzero.
			if(IsDamageStat(statType) && agentData.DamageCurveValues != null && agentData.DamageCurveValues.Count > 0)
			{
				info.IntSecondaryValue = value;
				info.IntNextSecondaryValue = nextValue;
				foreach(int percent in agentData.DamageCurveValues.Values)
				{
					info.IntValue = AIMath.IntPercent(value, percent);
					info.IntNextValue = AIMath.IntPercent(nextValue, percent);
					break;
				}
			}
		}

		// Only ATTACK_RANGE reads this value, and ParseByStatType only checks whether it is zero.
		// A range below Size + 2 counts as melee: Size 500 with Range 501 gives 0 and the melee
		// text, while Range 1200 keeps the radius.
		int overrideIntValue = 0;
		if(statType == StatTypes.ATTACK_RANGE)
		{
			overrideIntValue = agentData.Range < agentData.Size + 2 ? 0 : agentData.Range;
		}

		// Damage from a splashing agent is relabelled as area damage. This also changes its icon
		// and default key, because ParseByStatType stores the new type.
		if(statType == StatTypes.DAMAGE && agentData.SplashDiameter > 0)
		{
			statType = StatTypes.AREA_DAMAGE;
			overrideName = LocalizedAreaDamage;
		}

		info.ParseByStatType(statType, overrideIntValue, overrideName);
		return info;
	}

	/// <summary>
	/// Card stat rows for the ids in StatsToShow. The FTE and preview variants below differ only in
	/// which list they read.
	/// </summary>
	public static List<IStatInfo> GetStatsForCard(CardModel card, int level = 1, bool upgradeable = false)
	{
		LocalizeCommonString();
		CardData data = new CardData(card, level);
		return GetStatInfoListForStatIds(data, card.StatsToShow, upgradeable);
	}

	public static List<IStatInfo> GetStatsForCardFTE(CardModel card, int level = 1, bool upgradeable = false)
	{
		LocalizeCommonString();
		CardData data = new CardData(card, level);
		return GetStatInfoListForStatIds(data, card.StatsToShowFTE, upgradeable);
	}

	public static List<IStatInfo> GetStatsForCardPreviewTooltip(CardModel card, int level = 1, bool upgradeable = false)
	{
		LocalizeCommonString();
		CardData data = new CardData(card, level);
		return GetStatInfoListForStatIds(data, card.StatsToShowPreview, upgradeable);
	}

	/// <summary>
	/// Popup rows for the children of every unit on the card. Each unit's spawned, death-spawned or
	/// transformed agents are built for the given type, and the child at listIndex is read with the
	/// StatsToShowPopup ids.
	/// </summary>
	public static List<IStatInfo> GetStatInfoListForSpawnUnitPopup(StatTypes type, CardModel card, int level = 1, bool upgradeable = false, int listIndex = 0)
	{
		LocalizeCommonString();
		CardData data = new CardData(card, level);
		List<UnitData> units = data.Units;
		List<AgentData> agentDatas = new List<AgentData>();
		for(int i = 0; i < units.Count; i++)
		{
			agentDatas.Add(units[i].Data);
		}
		return GetStatInfoForChildren(type, agentDatas, card.StatsToShowPopup, listIndex);
	}

	/// <summary>
	/// Popup rows for one summoned unit. Units are deduplicated by model id in first-seen order, so
	/// listIndex counts distinct units, and an out-of-range index gives an empty list.
	/// </summary>
	public static List<IStatInfo> GetStatInfoListForSummonUnits(CardModel card, int listIndex, int level = 1, bool upgradeable = false)
	{
		LocalizeCommonString();
		CardData data = new CardData(card, level);
		List<UnitData> units = data.Units;
		List<AgentData> agentDatas = new List<AgentData>();
		List<string> unitIds = new List<string>();
		for(int i = 0; i < units.Count; i++)
		{
			if(unitIds.Contains(units[i].Model.ID))
			{
				continue;
			}
			unitIds.Add(units[i].Model.ID);
			agentDatas.Add(units[i].Data);
		}

		if(listIndex >= agentDatas.Count)
		{
			return new List<IStatInfo>();
		}

		List<IStatInfo> result = new List<IStatInfo>();
		List<StatSchema> schemas = ParseStatsToShow(card.StatsToShowPopup);
		for(int i = 0; i < schemas.Count; i++)
		{
			StatSchema schema = schemas[i];
			// Schema.Index is only checked against the unit count; the rows always come from the
			// unit at listIndex.
			if(schema.Index < agentDatas.Count)
			{
				result.AddRange(GetStatInfoListForAgentDataByID(schema.ID, agentDatas[listIndex]));
			}
		}
		return result;
	}

	/// <summary>
	/// Resolves a short stat id and returns its rows for one agent: none for an unknown id, one per
	/// element for list stats, and one otherwise. It does not call LocalizeCommonString itself.
	/// </summary>
	public static List<IStatInfo> GetStatInfoListForAgentDataByID(string statId, AgentData agentData)
	{
		List<IStatInfo> result = new List<IStatInfo>();
		StatTypes statType = StatTypes.NONE;
		if(_statTypeById.ContainsKey(statId))
		{
			statType = _statTypeById[statId];
		}
		else
		{
			return result;
		}

		List<int> intList;
		List<string> stringList;
		// For ID list stats each element still goes through GetStatInfoForAgentData, which stores
		// the agent's string attribute when it is non-empty.
		if(IsStatList(statType, agentData, out stringList, out intList))
		{
			if(intList != null)
			{
				for(int i = 0; i < intList.Count; i++)
				{
					IStatInfo info = GetStatInfoForAgentData(statType, agentData, true, i);
					if(info != null)
					{
						result.Add(info);
					}
				}
			}
			if(stringList != null)
			{
				for(int i = 0; i < stringList.Count; i++)
				{
					IStatInfo info = GetStatInfoForAgentData(statType, agentData, true, i);
					if(info != null)
					{
						result.Add(info);
					}
				}
			}
		}
		else
		{
			IStatInfo info = GetStatInfoForAgentData(statType, agentData, false, 0);
			if(info != null)
			{
				result.Add(info);
			}
		}
		return result;
	}

	/// <summary>
	/// Card rows in StatsToShow order. Each schema's Index selects an agent from a flattened list
	/// that holds the card's own agents first, with their children appended behind them.
	/// </summary>
	private static List<IStatInfo> GetStatInfoListForStatIds(CardData data, List<string> statIds, bool upgradeable = false)
	{
		LocalizeCommonString();
		List<IStatInfo> result = new List<IStatInfo>();
		List<StatSchema> schemas = ParseStatsToShow(statIds);
		List<AgentData> agentDatas = data.GetAgentDatas();
		// Count is re-read on every pass, so appended children are expanded too and their own
		// children follow. One unit that spawns two units gives indexes 0, 1 and 2.
		for(int i = 0; i < agentDatas.Count; i++)
		{
			agentDatas.AddRange(GetChildrenData(agentDatas[i]));
		}

		for(int i = 0; i < schemas.Count; i++)
		{
			StatSchema schema = schemas[i];
			// Summon rows treat the schema index as an index into the card model's unit arrays,
			// not the agent list.
			if(schema.ID == "sumct")
			{
				result.Add(GetStatInfoForSummonCount(data, schema.Index, upgradeable));
			}
			else if(schema.ID == "sumlv")
			{
				result.Add(GetStatInfoForSummonLevelOffset(data, schema.Index, upgradeable));
			}
			else if(schema.Index < agentDatas.Count)
			{
				result.AddRange(GetStatInfoListForAgentDataByID(schema.ID, agentDatas[schema.Index]));
			}
		}
		return result;
	}

	/// <summary>
	/// For each parent agent and each stat id, builds that parent's children for the given type and
	/// reads the one at listIndex. Parents with too few children contribute nothing, and
	/// Schema.Index is not used here.
	/// </summary>
	private static List<IStatInfo> GetStatInfoForChildren(StatTypes type, List<AgentData> datas, List<string> statIds, int listIndex = 0)
	{
		LocalizeCommonString();
		List<IStatInfo> result = new List<IStatInfo>();
		for(int i = 0; i < datas.Count; i++)
		{
			List<StatSchema> schemas = ParseStatsToShow(statIds);
			for(int j = 0; j < schemas.Count; j++)
			{
				StatSchema schema = schemas[j];
				List<AgentData> children = GetChildrenAgentDatas(type, datas[i]);
				if(listIndex >= children.Count)
				{
					continue;
				}
				result.AddRange(GetStatInfoListForAgentDataByID(schema.ID, children[listIndex]));
			}
		}
		return result;
	}

	/// <summary>
	/// Parses entries of the form "id:index", so "sumct:1" gives ID "sumct" and Index 1. Entries
	/// without exactly one colon, or whose index is not an integer, are dropped. A null list throws
	/// when Count is read.
	/// </summary>
	private static List<StatSchema> ParseStatsToShow(List<string> statsToShow)
	{
		List<StatSchema> schemas = new List<StatSchema>();
		for(int i = 0; i < statsToShow.Count; i++)
		{
			string[] parts = statsToShow[i].Split(':');
			if(parts.Length != 2)
			{
				continue;
			}

			int index = 0;
			if(int.TryParse(parts[1], out index))
			{
				schemas.Add(new StatSchema() { ID = parts[0], Index = index });
			}
		}
		return schemas;
	}

	/// <summary>
	/// Builds child agents for spawned, spawn-on-spawn and death-spawned units, in that order. That
	/// order fixes their positions in the flattened list of GetStatInfoListForStatIds, and
	/// transformations are not included.
	/// </summary>
	private static List<AgentData> GetChildrenData(AgentData data)
	{
		List<AgentData> children = new List<AgentData>();
		for(int i = 0; i < data.SpawnUnitID.Count; i++)
		{
			UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(data.SpawnUnitID[i]);
			// An offset of -1 pins the child at level 1, as in GetChildrenAgentDatas.
			children.Add(AgentData.CreateAgent(data.CardID, data.SpawnLevelOffset == -1 ? 1 : data.Level + data.SpawnLevelOffset, unit.StatsJSON));
		}
		for(int i = 0; i < data.SpawnOnSpawnUnitID.Count; i++)
		{
			UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(data.SpawnOnSpawnUnitID[i]);
			children.Add(AgentData.CreateAgent(data.CardID, data.SpawnOnSpawnLevelOffset == -1 ? 1 : data.Level + data.SpawnOnSpawnLevelOffset, unit.StatsJSON));
		}
		for(int i = 0; i < data.SpawnOnDeathUnitID.Count; i++)
		{
			UnitModel unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(data.SpawnOnDeathUnitID[i]);
			children.Add(AgentData.CreateAgent(data.CardID, data.SpawnOnDeathLevelOffset == -1 ? 1 : data.Level + data.SpawnOnDeathLevelOffset, unit.StatsJSON));
		}
		return children;
	}
	
	public enum StatsDisplayType { ALL, PREVIEW, FTE }

	/// <summary>
	/// One display row. The numeric fields are set first; ParseByStatType then fixes the stat type
	/// and renders the value, delta and name strings that the interface getters return.
	/// </summary>
	public class UnitStatInfo : IStatInfo
	{
		public StatTypes StatType;

		/// <summary>
		/// Starts at -1. ParseByStatType renders whatever is here, so the field must be assigned
		/// before that call.
		/// </summary>
		public int IntValue = -1;
		public int IntNextValue = -1;

		/// <summary>
		/// Holds the raw, uncurved damage when a damage curve applies and zero otherwise, which
		/// selects the single-number damage format.
		/// </summary>
		public int IntSecondaryValue;
		public int IntNextSecondaryValue;

		/// <summary>
		/// Index of the element this row shows within a list stat; 0 for scalar stats.
		/// </summary>
		public int ListIndex = 0;

		/// <summary>
		/// Set to false by the summon row builders.
		/// </summary>
		public bool GetChildren = true;
		public bool PopUp = false;
		/// <summary>
		/// Set by ParseByStatType for duration stats, whose values are in milliseconds.
		/// </summary>
		public bool TimeStat = false;

		public string StringValue = string.Empty;


		/// <summary>
		/// Output of ParseByStatType; these stay empty until it runs.
		/// </summary>
		private string _parsedValue = string.Empty;
		private string _parsedDeltaValue = string.Empty;
		private string _parsedName = string.Empty;

		public UnitStatInfo()
		{
		}


		// IStatInfo interface
		// ------------------------------------------------------------------
		
		public int GetIntValue()
		{
			// The numeric getters drop the sign, while the parsed strings keep it.
			return Mathf.Abs(IntValue);
		}

		public int GetIntNextValue()
		{
			return Mathf.Abs(IntNextValue);
		}
		
		public int GetSecondaryIntValue()
		{
			return Mathf.Abs(IntSecondaryValue);
		}

		public int GetSecondaryIntNextValue()
		{
			return Mathf.Abs(IntNextSecondaryValue);
		}

		public string GetStringValue()
		{
			return StringValue;
		}

		public string GetLocalizedName()
		{
			// The default row name is built from the stored StatType, so after the area damage
			// relabel it looks up the area damage key.
			return LocalizationManager.Instance.Localize(LOC_PREFIX_CARD_STAT_NAME + StatType.ToString().ToUpper());
		}

		public string GetIconPath()
		{
			return PATH_PREFIX_STAT_ICON + GetStatIcon(StatType);
		}

		public string GetParsedValue()
		{
			return _parsedValue;
		}

		public string GetParsedDeltaValue()
		{
			return _parsedDeltaValue;
		}

		public string GetParsedName()
		{
			return _parsedName;
		}

		public bool HasPopUp()
		{
			return PopUp;
		}

		public bool IsTimeStat()
		{
			return TimeStat;
		}

		// Generating parsed strings by stat type
		// ------------------------------------------------------------------

		public void ParseByStatType(StatTypes statType, int overrideIntValue, string overrideName)
		{
			// Both deltas are taken before the switch and can be negative.
			int deltaValue = (IntNextValue - IntValue);
			int deltaSecondaryValue = (IntNextSecondaryValue - IntSecondaryValue);

			// The type is stored first so that GetLocalizedName and GetIconPath use the type
			// passed in, which may differ from the one the row was built with.
			StatType = statType;
			// Callers pass an empty name to get the default key-based name.
			if(string.IsNullOrEmpty(overrideName))
			{
				_parsedName = GetLocalizedName();
			}
			else
			{
				_parsedName = overrideName;
			}

			switch(StatType)
			{
			case StatTypes.DAMAGE:
			case StatTypes.TOWER_DAMAGE:
			case StatTypes.MAX_DAMAGE:
			case StatTypes.CHARGE_DAMAGE:
			case StatTypes.DEATH_DAMAGE:
			case StatTypes.SPAWN_DAMAGE:
			case StatTypes.AREA_DAMAGE:
				// Both secondary values must be nonzero for the range format; otherwise only the
				// primary number and its delta are shown.
				if(IntSecondaryValue != 0 && IntNextSecondaryValue != 0)
				{
					_parsedValue = string.Format(DAMAGE_FORMAT, IntValue, IntSecondaryValue);
					_parsedDeltaValue = string.Format(DAMAGE_FORMAT, deltaValue, deltaSecondaryValue);
				}
				else
				{
					_parsedValue = IntValue.ToString();
					_parsedDeltaValue = deltaValue.ToString();
				}
				break;

			case StatTypes.HIT_SPEED:
            case StatTypes.DEPLOY_TIME:
            case StatTypes.LIFE_TIME:
            case StatTypes.SPAWN_FREQUENCY:
            case StatTypes.REMOVE_TIME:
            case StatTypes.CUSTOM_TIME:
			case StatTypes.BOOST_DURATION:
			case StatTypes.FREEZE_DURATION:
			case StatTypes.SLOW_DURATION:
			case StatTypes.STUN_DURATION:
			case StatTypes.SPAWN_FREEZE_DURATION:
			case StatTypes.SPAWN_STUN_DURATION:
			case StatTypes.SPAWN_SLOW_DURATION:
			case StatTypes.DEATH_FREEZE_DURATION:
			case StatTypes.DEATH_STUN_DURATION:
			case StatTypes.DEATH_SLOW_DURATION:
			case StatTypes.TRANSFORM_DURATION:
			case StatTypes.IMMUNE_DURATION:
			case StatTypes.SPAWN_IMMUNE_DURATION:
			case StatTypes.DEATH_IMMUNE_DURATION:
				// Values are milliseconds. Above 10 whole seconds, or on exact seconds, only whole
				// seconds print: 12300 gives 12 and 2000 gives 2. Otherwise one truncated tenths
				// digit is added: 1500 gives whole 1, remainder 500, digit 5, shown as 1.5.
				TimeStat = true;

				int wholeNumber = IntValue / 1000;
				if(wholeNumber > 10 || IntValue % 1000 == 0)
				{
					_parsedValue = string.Format(SECONDS_FORMAT, wholeNumber, LocalizedSeconds);
				}
				else
				{
					int decimalNumber = IntValue - (wholeNumber * 1000);
					decimalNumber = (decimalNumber) / 100;
					_parsedValue = string.Format(DETAILED_SECONDS_FORMAT, wholeNumber, decimalNumber, LocalizedSeconds);
				}

				// The delta follows the same rule, so going from 1500 to 1600 is a delta of 100,
				// shown as 0.1.
				int wholeNumberDelta = (deltaValue /  1000);
				if(wholeNumberDelta > 10 || deltaValue % 1000 == 0)
				{
					_parsedDeltaValue = string.Format(SECONDS_FORMAT, wholeNumberDelta, LocalizedSeconds);
				}
				else
				{
					int decimalNumberDelta = deltaValue - (wholeNumberDelta * 1000);
					decimalNumberDelta = decimalNumberDelta / 100;
					_parsedDeltaValue = string.Format(DETAILED_SECONDS_FORMAT, wholeNumberDelta, decimalNumberDelta, LocalizedSeconds);
				}
				break;
				
			case StatTypes.TARGET_TYPE:
				// The stored integer is cast to the enum, and the delta repeats the value text
				// instead of a difference.
				_parsedValue = GetLocalizedTargetString((GameplayCommon.TargetTypes)IntValue);
				_parsedDeltaValue = _parsedValue;
				break;
				
			case StatTypes.MOVEMENT_TYPE:
				_parsedValue = GetLocalizedMovementString((GameplayCommon.MovementTypes)IntValue);
				_parsedDeltaValue = _parsedValue;
				break;
			
			case StatTypes.MOVE_SPEED:
				// IntValue is used as a key into _locDict, so the text is a speed name rather than
				// a number.
				_parsedValue = GetLocalizedSpeedString(IntValue);
				_parsedDeltaValue = _parsedValue;
				break;

			case StatTypes.ATTACK_RANGE:
				// Zero means GetStatInfoForAgentData judged the range to be melee.
				if(overrideIntValue == 0)
				{
					_parsedValue = LocalizedMelee;
					_parsedDeltaValue = _parsedValue;
				}
				else
				{
					// The shown radius comes from IntValue; overrideIntValue only chose this
					// branch.
					_parsedValue = ParseDiameterToRadius(IntValue);
					_parsedDeltaValue = ParseDiameterToRadius(deltaValue);
				}
				break;

			case StatTypes.SPLASH_DIAMETER:
			case StatTypes.DEATH_DAMAGE_DIAMETER:
			case StatTypes.SPAWN_DAMAGE_DIAMETER:
			case StatTypes.TRANSFORM_DIAMETER:
				_parsedValue = ParseDiameterToRadius(IntValue);
				_parsedDeltaValue = ParseDiameterToRadius(deltaValue);
				break;

			default:
				_parsedValue = IntValue.ToString();
				_parsedDeltaValue = deltaValue.ToString();
				break;
			}
		}

		/// <summary>
		/// Halves a diameter for display and keeps one decimal for odd values, so 1200 gives "600"
		/// and 5 gives "2.5". Integer arguments are widened to float.
		/// </summary>
		private static string ParseDiameterToRadius(float value)
		{
			string format = "0";
			if(value % 2f == 1)
			{
				format = "0.0";
			}
			return (value / 2f).ToString(format);
		}
	}
	
	/// <summary>
	/// One parsed stat list entry: the short stat id and the index of the agent or summon unit it
	/// applies to.
	/// </summary>
	public class StatSchema
	{
		public string ID;
		public int Index;
	}

	/// <summary>
	/// What a stat row exposes to the display code; UnitStatInfo implements it here.
	/// </summary>
	public interface IStatInfo
	{
		/// <summary>
		/// In UnitStatInfo these return absolute values.
		/// </summary>
		int GetIntValue();
		int GetIntNextValue();

		int GetSecondaryIntValue();
		int GetSecondaryIntNextValue();

		string GetStringValue();

		string GetLocalizedName();
		string GetIconPath();
		
		/// <summary>
		/// Strings prepared by ParseByStatType: the display value, the change to the next level,
		/// and the row name.
		/// </summary>
		string GetParsedValue();
		string GetParsedDeltaValue();
		string GetParsedName();

		bool HasPopUp();
		bool IsTimeStat();
	}
}
