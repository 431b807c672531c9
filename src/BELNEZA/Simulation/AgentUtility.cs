/*
 * Reads, scales and exposes the numeric stats of an AgentData record. Growth formulas stored as
 * comma-separated text are applied in place. Each formula names a stat by a three-letter code,
 * reads it through one lookup switch, grows it over some levels and writes it back through a
 * second, smaller switch; codes missing from the write switch are read but never changed.
 * StatTypes lookups serve single values and per-unit lists, and a move-speed table is loaded
 * lazily on first use and cached.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BELNEZA.Simulation
{
    public static class AgentUtility
    {
        /// <summary>
        /// Rebuilds DamageCurveValues from DamageCurveString. Its entries have the form
        /// count:percent, so "3:80" maps attack count 3 to 80 percent. Entries with fewer than two
        /// colon-separated parts are skipped, and parts past the second are ignored.
        /// </summary>
        public static void ParseDamageCurve(AgentData data)
        {
            // Clearing first means a repeat call rebuilds the curve instead of adding to entries
            // from an earlier parse.
            data.DamageCurveValues.Clear();
            for (int i = 0; i < data.DamageCurveString.Count; i++)
            {
                string[] parts = data.DamageCurveString[i].Split(':');
                if (parts.Length < 2) continue;

                int attackCount = -1;
                int percent = 100;
                // int.TryParse writes 0 to its output on failure, so the defaults -1 and 100 are
                // overwritten. An unreadable count is kept under key 0, an unreadable percent
                // becomes 0, and only a parsed negative count is dropped below.
                int.TryParse(parts[0], out attackCount);
                int.TryParse(parts[1], out percent);

                if (attackCount >= 0)
                    data.DamageCurveValues.Add(attackCount, percent);
            }
        }

        /// <summary>
        /// Returns the percent for an attack count: the value of the last entry, in enumeration
        /// order, whose count is at or below attackCount, or 100 when none qualifies. With entries
        /// 0:100, 3:80, 6:50 enumerated in that order, count 4 gives 80 and count 7 gives 50.
        /// </summary>
        public static int GetDamageAtCurve(AgentData data, int attackCount)
        {
            // Parses lazily on first use; a curve that parses to no entries is reparsed on every
            // call.
            if (data.DamageCurveValues.Count < 1)
                ParseDamageCurve(data);

            int percent = 100;
            foreach (KeyValuePair<int, int> entry in data.DamageCurveValues)
            {
                if (entry.Key <= attackCount)
                    percent = entry.Value;
            }
            return percent;
        }

        /// <summary>
        /// Applies every growth formula for Level - 1 steps, so level 1 keeps base values. Results
        /// are written into agent itself and the same object is returned. Each call grows from the
        /// current values, so calling it twice on one record grows the stats twice.
        /// </summary>
        public static AgentData GetAgentDataForLevel(AgentData agent)
        {
            // GrowthFormula holds code:amount:op entries separated by commas. Entries with fewer
            // than three parts or a non-integer amount are skipped.
            foreach (string formula in agent.GrowthFormula.Split(','))
            {
                string[] parts = formula.Split(':');
                if (parts.Length < 3) continue;

                int definition = 0;
                if (!int.TryParse(parts[1], out definition)) continue;

                int input = GetAgentAttributeByID(parts[0], agent);
                string op = parts[2];
                definition = AdjustAgentAttributeByID(parts[0], GetGrowthDefinitionsByLevel(input, definition, agent.Level - 1, op), agent);
            }
            return agent;
        }

        /// <summary>
        /// Does the same in-place growth as GetAgentDataForLevel, but applies exactly level steps
        /// to the current values. Passing 2 grows a record by two levels from wherever it stands,
        /// and a level of 0 or below writes back the values as read.
        /// </summary>
        public static AgentData GetDeltaLevelAgentData(AgentData agent, int level)
        {
            foreach (string formula in agent.GrowthFormula.Split(','))
            {
                string[] parts = formula.Split(':');
                if (parts.Length < 3) continue;

                int definition = 0;
                if (!int.TryParse(parts[1], out definition)) continue;

                int input = GetAgentAttributeByID(parts[0], agent);
                string op = parts[2];
                definition = AdjustAgentAttributeByID(parts[0], GetGrowthDefinitionsByLevel(input, definition, level, op), agent);
            }
            return agent;
        }

        /// <summary>
        /// Writes amount to the field named by a growth code and returns it. Any other code writes
        /// nothing and returns 0, so a growth formula on a read-only code such as "hps" has no
        /// effect.
        /// </summary>
        private static int AdjustAgentAttributeByID(string id, int amount, AgentData data)
        {
            switch (id)
            {
                case "hhp": return data.Health = amount;
                case "hsh": return data.Shield = amount;
                case "dbd": return data.Damage = amount;
                case "dmd": return data.MaxDamage = amount;
                case "dct": return data.CrownTowerDamage = amount;
                case "dcd": return data.ChargeDamage = amount;
                case "dcc": return data.ChargeCrownTowerDamage = amount;
                case "ddd": return data.DeathDamage = amount;
                case "dsd": return data.SpawnDamage = amount;
                case "wlo": return data.SpawnLevelOffset = amount;
                case "vlo": return data.SpawnOnDeathLevelOffset = amount;
                case "ulo": return data.SpawnOnSpawnLevelOffset = amount;
                case "lcm": return data.LevelCommon = amount;
                case "lrr": return data.LevelRare = amount;
                case "lep": return data.LevelEpic = amount;
                case "lle": return data.LevelLegendary = amount;
                case "zfd": return data.FreezeDuration = amount;
                case "zsd": return data.StunDuration = amount;
                case "zsl": return data.SlowDuration = amount;
                case "zbo": return data.BoostDuration = amount;
                case "zim": return data.ImmuneDuration = amount;
                case "yfd": return data.FreezeDurationOnSpawn = amount;
                case "ysd": return data.StunDurationOnSpawn = amount;
                case "ysl": return data.SlowDurationOnSpawn = amount;
                case "ybo": return data.BoostDurationOnSpawn = amount;
                case "yim": return data.ImmuneDurationOnSpawn = amount;
                case "xfd": return data.FreezeDurationOnDeath = amount;
                case "xsd": return data.StunDurationOnDeath = amount;
                case "xsl": return data.SlowDurationOnDeath = amount;
                case "xbo": return data.BoostDurationOnDeath = amount;
                case "xim": return data.ImmuneDurationOnDeath = amount;
                case "tdu": return data.TransformationDuration = amount;
                case "tlo": return data.TransformationLevelOffset = amount;
                case "zkf": return data.KnockbackForce = amount;
                case "zkd": return data.KnockbackDecay = amount;
                case "ykf": return data.SpawnKnockbackForce = amount;
                case "ykd": return data.SpawnKnockbackDecay = amount;
                case "xkf": return data.DeathKnockbackForce = amount;
                case "xkd": return data.DeathKnockbackDecay = amount;
            }
            return 0;
        }

        /// <summary>
        /// Reads the integer stat named by a three-letter code and returns 0 for an unknown code.
        /// data is dereferenced without a null check, unlike in GetAgentDataAttribute.
        /// </summary>
        public static int GetAgentAttributeByID(string id, AgentData data)
        {
            switch (id)
            {
                case "btf": return data.TargetFriendly;
                case "bst": return data.Stationary;
                case "bnt": return data.NotTargettable;
                case "bat": return data.AgentType;
                case "bsi": return data.SpecialIdentifier;
                case "btg": return data.TargetType;
                case "bpt": return data.ProjectileType;
                case "bmv": return data.MoveType;
                case "bsk": return data.SpawnFromBase;
                case "bcp": return data.CanPush;
                case "hao": return data.AttackOriginOnSelf;
                case "hda": return data.DieOnAttack;
                case "hsp": return data.UseSelfProjectile;
                case "hfd": return data.AlwaysFacePlayer;
                case "sms": return data.MoveSpeed;
                case "scs": return data.ChargeMoveSpeed;
                case "swt": return data.Weight;
                case "ssz": return data.Size;
                case "sbs": return data.BuildingSize;
                case "sdt": return data.DeployTime;
                case "spt": return data.SpellTime;
                case "set": return data.SpellEndTime;
                case "sch": return data.ChargeTime;
                case "sct": return data.CustomTime;
                case "slt": return data.Lifetime;
                case "ssr": return data.ShieldRechargeTime;
                case "srt": return data.RemoveTime;
                case "sxt": return data.DestroyTime;
                case "swu": return data.WindupTime;
                case "seg": return data.EnergyGenerationTime;
                case "hhp": return data.Health;
                case "hsh": return data.Shield;
                case "hhs": return data.HitSpeed;
                case "hsi": return data.Sight;
                case "hrn": return data.Range;
                case "hsd": return data.SplashDiameter;
                case "hps": return data.ProjectileSpeed;
                case "hpt": return data.TrajectoryMultiplier;
                case "hjm": return data.CanJumpRiver;
                case "hha": return data.ScanPreviousHordeAgentAttack;
                case "dbd": return data.Damage;
                case "dmd": return data.MaxDamage;
                case "dtc": return data.TargetCount;
                case "ddv": return data.DivideDamageForTargets;
                case "dct": return data.CrownTowerDamage;
                case "dcd": return data.ChargeDamage;
                case "dcc": return data.ChargeCrownTowerDamage;
                case "dmc": return data.DamageMultiplierCount;
                case "ddd": return data.DeathDamage;
                case "ddi": return data.DeathDamageDiameter;
                case "dsd": return data.SpawnDamage;
                case "dsi": return data.SpawnDamageDiameter;
                // The spawn and transformation list codes return the number of list entries, not a
                // stored value.
                case "wpn": return data.SpawnUnitID.Count;
                case "wpc": return data.SpawnCount.Count;
                case "wsf": return data.SpawnFrequency;
                case "wlo": return data.SpawnLevelOffset;
                case "wfo": return data.SpawnFrameOffset;
                case "vpn": return data.SpawnOnDeathUnitID.Count;
                case "vpc": return data.SpawnOnDeathCount.Count;
                case "vlo": return data.SpawnOnDeathLevelOffset;
                case "upn": return data.SpawnOnSpawnUnitID.Count;
                case "upc": return data.SpawnOnSpawnCount.Count;
                case "ulo": return data.SpawnOnSpawnLevelOffset;
                case "lcm": return data.LevelCommon;
                case "lrr": return data.LevelRare;
                case "lep": return data.LevelEpic;
                case "lle": return data.LevelLegendary;
                case "tpn": return data.TransformationIDs.Count;
                case "tlo": return data.TransformationLevelOffset;
                case "tdu": return data.TransformationDuration;
                case "tdi": return data.TransformationDiameter;
                case "tsc": return data.TransformationSchedule;
                case "zfd": return data.FreezeDuration;
                case "zsd": return data.StunDuration;
                case "zsl": return data.SlowDuration;
                case "zbo": return data.BoostDuration;
                case "zim": return data.ImmuneDuration;
                case "yfd": return data.FreezeDurationOnSpawn;
                case "ysd": return data.StunDurationOnSpawn;
                case "ysl": return data.SlowDurationOnSpawn;
                case "ybo": return data.BoostDurationOnSpawn;
                case "yim": return data.ImmuneDurationOnSpawn;
                case "xfd": return data.FreezeDurationOnDeath;
                case "xsd": return data.StunDurationOnDeath;
                case "xsl": return data.SlowDurationOnDeath;
                case "xbo": return data.BoostDurationOnDeath;
                case "xim": return data.ImmuneDurationOnDeath;
                case "zkf": return data.KnockbackForce;
                case "zkd": return data.KnockbackDecay;
                case "ykf": return data.SpawnKnockbackForce;
                case "ykd": return data.SpawnKnockbackDecay;
                case "xkf": return data.DeathKnockbackForce;
                case "xkd": return data.DeathKnockbackDecay;
            }
            return 0;
        }

        public static string GetAgentDataAttributeString(StatTypes statType, AgentData data)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns the list held by data for the four ID stats, or a new empty list for any other
        /// stat type.
        /// </summary>
        public static List<string> GetAgentDataAttributeStringList(StatTypes statType, AgentData data)
        {
            switch (statType)
            {
                case StatTypes.SPAWN_SPAWN_ID:
                    return data.SpawnOnSpawnUnitID;
                case StatTypes.SPAWN_ID:
                    return data.SpawnUnitID;
                case StatTypes.DEATH_SPAWN_ID:
                    return data.SpawnOnDeathUnitID;
                case StatTypes.TRANSFORM_ID:
                    return data.TransformationIDs;
                default:
                    return new List<string>();
            }
        }

        /// <summary>
        /// Count stats return the list held by data. Level stats build a new list with one entry
        /// per unit ID of that spawn kind. Any other stat type gives an empty list.
        /// </summary>
        public static List<int> GetAgentDataAttributeIntList(StatTypes statType, AgentData data)
        {
            List<int> result = new List<int>();
            switch (statType)
            {
                case StatTypes.SPAWN_COUNT:
                    return data.SpawnCount;
                case StatTypes.DEATH_SPAWN_COUNT:
                    return data.SpawnOnDeathCount;
                case StatTypes.SPAWN_SPAWN_COUNT:
                    return data.SpawnOnSpawnCount;
                // Every entry holds the same value, because the spawn level depends only on the
                // offset and the agent level: three spawn IDs, SpawnLevelOffset 1 and Level 5 give
                // [6, 6, 6].
                case StatTypes.SPAWN_LEVEL:
                    for (int i = 0; i < data.SpawnUnitID.Count; i++)
                        result.Add(GetAgentDataAttribute(statType, data));
                    return result;
                case StatTypes.DEATH_SPAWN_LEVEL:
                    for (int i = 0; i < data.SpawnOnDeathUnitID.Count; i++)
                        result.Add(GetAgentDataAttribute(statType, data));
                    return result;
                case StatTypes.SPAWN_SPAWN_LEVEL:
                    for (int i = 0; i < data.SpawnOnSpawnUnitID.Count; i++)
                        result.Add(GetAgentDataAttribute(statType, data));
                    return result;
                default:
                    return new List<int>();
            }
        }

        /// <summary>
        /// Maps a StatTypes value to one integer from data. It returns 0 for a null record, for
        /// MOVEMENT_DELAY and for any unlisted stat.
        /// </summary>
        public static int GetAgentDataAttribute(StatTypes statType, AgentData data)
        {
            if (data == null) return 0;

            switch (statType)
            {
                case StatTypes.HEALTH: return data.Health;
                case StatTypes.DAMAGE: return data.Damage;
                case StatTypes.CHARGE_DAMAGE: return data.ChargeDamage;
                case StatTypes.TOWER_DAMAGE: return data.CrownTowerDamage;
                case StatTypes.CHARGE_TOWER_DAMAGE: return data.ChargeCrownTowerDamage;
                case StatTypes.MOVE_SPEED: return data.MoveSpeed;
                // MoveSpeed holds an ID into the move-speed table, which turns it into a grid
                // speed, or 50 when the ID is not listed.
                case StatTypes.GRID_SPEED: return MoveSpeed.GetGridSpeed(data.MoveSpeed);
                case StatTypes.HIT_SPEED: return data.HitSpeed;
                case StatTypes.ATTACK_RANGE: return data.Range;
                case StatTypes.SIGHT: return data.Sight;
                case StatTypes.SPLASH_DIAMETER: return data.SplashDiameter;
                case StatTypes.DEPLOY_TIME: return data.DeployTime;
                case StatTypes.LIFE_TIME: return data.Lifetime;
                case StatTypes.SPAWN_FREQUENCY: return data.SpawnFrequency;
                case StatTypes.TARGET_TYPE: return data.TargetType;
                case StatTypes.MOVEMENT_TYPE: return data.MoveType;
                case StatTypes.MOVEMENT_DELAY: return 0;
                case StatTypes.PROJECTILE_SPEED: return data.ProjectileSpeed;
                // Splits HitSpeed into a start part rounded up and an end part rounded down, each
                // a multiple of 33. HitSpeed 1000 gives 1000 / 33 / 2 ≈ 15.15, so start is 16 × 33
                // = 528 and end, below, is 15 × 33 = 495.
                case StatTypes.HIT_SPEED_START: return (int)Math.Ceiling(data.HitSpeed / 33d / 2d) * 33;
                case StatTypes.HIT_SPEED_END: return (int)Math.Floor(data.HitSpeed / 33d / 2d) * 33;
                case StatTypes.PROJECTILE_DISTANCE: return data.ProjectileSpeed;
                case StatTypes.SIZE: return data.Size;
                case StatTypes.REMOVE_TIME: return data.RemoveTime;
                case StatTypes.CUSTOM_TIME: return data.CustomTime;
                // A level offset of -1 fixes spawned units at level 1; any other offset is added
                // to the agent's level, so offset 0 at Level 9 gives 9.
                case StatTypes.SPAWN_LEVEL: return data.SpawnLevelOffset == -1 ? 1 : data.SpawnLevelOffset + data.Level;
                case StatTypes.DEATH_SPAWN_LEVEL: return data.SpawnOnDeathLevelOffset == -1 ? 1 : data.SpawnOnDeathLevelOffset + data.Level;
                case StatTypes.SPAWN_SPAWN_LEVEL: return data.SpawnOnSpawnLevelOffset == -1 ? 1 : data.SpawnOnSpawnLevelOffset + data.Level;
                // Transformation level has no -1 case: the offset is always added to Level.
                case StatTypes.TRANSFORM_LEVEL: return data.TransformationLevelOffset + data.Level;
                case StatTypes.TRANSFORM_DURATION: return data.TransformationDuration;
                case StatTypes.DEATH_DAMAGE: return data.DeathDamage;
                case StatTypes.SPAWN_DAMAGE: return data.SpawnDamage;
                case StatTypes.TRANSFORM_DIAMETER: return data.TransformationDiameter;
                case StatTypes.DEATH_DAMAGE_DIAMETER: return data.DeathDamageDiameter;
                case StatTypes.SPAWN_DAMAGE_DIAMETER: return data.SpawnDamageDiameter;
                case StatTypes.SHIELD: return data.Shield;
                case StatTypes.STUN_DURATION: return data.StunDuration;
                case StatTypes.DEATH_STUN_DURATION: return data.StunDurationOnDeath;
                case StatTypes.SPAWN_STUN_DURATION: return data.StunDurationOnSpawn;
                case StatTypes.FREEZE_DURATION: return data.FreezeDuration;
                case StatTypes.DEATH_FREEZE_DURATION: return data.FreezeDurationOnDeath;
                case StatTypes.SPAWN_FREEZE_DURATION: return data.FreezeDurationOnSpawn;
                case StatTypes.SLOW_DURATION: return data.SlowDuration;
                case StatTypes.DEATH_SLOW_DURATION: return data.SlowDurationOnDeath;
                case StatTypes.SPAWN_SLOW_DURATION: return data.SlowDurationOnSpawn;
                case StatTypes.BOOST_DURATION: return data.BoostDuration;
                case StatTypes.DEATH_BOOST_DURATION: return data.BoostDurationOnDeath;
                case StatTypes.SPAWN_BOOST_DURATION: return data.BoostDurationOnSpawn;
                case StatTypes.IMMUNE_DURATION: return data.ImmuneDuration;
                case StatTypes.DEATH_IMMUNE_DURATION: return data.ImmuneDurationOnDeath;
                case StatTypes.SPAWN_IMMUNE_DURATION: return data.ImmuneDurationOnSpawn;
                case StatTypes.KNOCKBACK_FORCE: return data.KnockbackForce;
                case StatTypes.KNOCKBACK_DECAY: return data.KnockbackDecay;
                case StatTypes.SPAWN_KNOCKBACK_FORCE: return data.SpawnKnockbackForce;
                case StatTypes.SPAWN_KNOCKBACK_DECAY: return data.SpawnKnockbackDecay;
                case StatTypes.DEATH_KNOCKBACK_FORCE: return data.DeathKnockbackForce;
                case StatTypes.DEATH_KNOCKBACK_DECAY: return data.DeathKnockbackDecay;
                // Damage per second is Damage × 1000 / HitSpeed in integer math, and a
                // non-positive HitSpeed gives 0. Damage 200 and HitSpeed 1500 give 200000 / 1500 =
                // 133.
                case StatTypes.DAMAGE_PER_SECOND:
                    if (data.HitSpeed <= 0) return 0;
                    int dps = data.Damage * 1000;
                    dps /= data.HitSpeed;
                    return dps;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Grows input over level steps. For op "mult", each step's increment is recomputed from
        /// the running value by AIMath.IntPercent with definition, so growth compounds. For any
        /// other op, each step adds definition as a flat amount: input 100, definition 10 and three
        /// steps give 130. A level of zero or below returns input unchanged.
        /// </summary>
        private static int GetGrowthDefinitionsByLevel(int input, int definition, int level, string op)
        {
            int value = input;
            int increment = definition;
            for (int i = 0; i < level; i++)
            {
                if (op == "mult")
                    increment = AIMath.IntPercent(value, definition);
                value += increment;
            }
            return value;
        }

        /// <summary>
        /// Maps move-speed IDs to grid speeds and localisation IDs. They are loaded once from the
        /// game constant "ms_json" and cached in static dictionaries shared by all callers. An ID
        /// not in the table falls back to DEFAULT_SPEED and DEFAULT_LOC.
        /// </summary>
        public static class MoveSpeed
        {
            private const int DEFAULT_SPEED = 50;
            private const string DEFAULT_LOC = "Reasonably Speedy";

            /// <summary>
            /// Set only after JObject.Parse succeeds, so a load that throws while parsing is tried
            /// again on the next lookup.
            /// </summary>
            public static bool _init = false;
            private static Dictionary<int, int> _dict = new Dictionary<int, int>();
            private static Dictionary<int, string> _locDict = new Dictionary<int, string>();

            public static int GetGridSpeed(int moveSpeed)
            {
                if (!_init) Init();

                if (_dict.ContainsKey(moveSpeed))
                    return _dict[moveSpeed];

                return DEFAULT_SPEED;
            }

            public static string GetLocID(int moveSpeed)
            {
                if (!_init) Init();

                if (_locDict.ContainsKey(moveSpeed))
                    return _locDict[moveSpeed];

                return DEFAULT_LOC;
            }

            /// <summary>
            /// Expects the constant to be a JSON object whose "ms_json" property lists entries with
            /// "id", "ms" and "lc" fields. An entry without an id is skipped, and a missing ms or
            /// lc takes the default.
            /// </summary>
            private static void Init()
            {
                string json = AISystem.Instance.GameDataProvider.GetConstant("ms_json");
                JToken root = JObject.Parse(json);
                if (root == null) return;

                _init = true;

                JToken speeds = root.SelectToken("ms_json");
                if (speeds != null)
                {
                    foreach (JToken entry in speeds.Children())
                    {
                        int id = entry.SelectToken("id") != null ? entry.SelectToken("id").Value<int>() : -1;
                        if (id == -1) continue;

                        int speed = entry.SelectToken("ms") != null ? entry.SelectToken("ms").Value<int>() : DEFAULT_SPEED;
                        string loc = entry.SelectToken("lc") != null ? entry.SelectToken("lc").Value<string>() : DEFAULT_LOC;

                        // IDs must be unique: Dictionary.Add throws on a repeated id. Because
                        // _init is already true, the load is not tried again and later entries are
                        // never read.
                        _dict.Add(id, speed);
                        _locDict.Add(id, loc);
                    }
                }
            }
        }
    }
}
