/*
 * Holds the stats and settings of one agent, read from JSON whose keys are three-letter short
 * names, plus fields that JSON never sets. CreateAgent deserializes the JSON, stamps the card ID
 * and level, passes the result through AgentUtility.GetAgentDataForLevel and then
 * AgentUtility.ParseDamageCurve. The two batch helpers build their lists by calling CreateAgent
 * repeatedly, so each element is a separate instance. Three helpers turn HitSpeed into tick counts
 * at 33 per tick. Clone builds a fresh instance and copies a chosen subset of fields into it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Simulation {
  /**
   * Data about an Agent instance when it was/is on the game board.
   */
  public class AgentData {
    /// <summary>
    /// Empty so every list and string field keeps its initializer; JsonConvert.DeserializeObject
    /// and Clone both start from an instance built this way.
    /// </summary>
    public AgentData() {}

    // Non-JSON fields.
    [JsonIgnore] public int CardType;
    [JsonIgnore] public int Level;
    [JsonIgnore] public int Slot;
    [JsonIgnore] public int SpawnX;
    [JsonIgnore] public int SpawnY;

    // Booleans.
    [JsonProperty("dyo")] public int DistanceYOnly;
    [JsonProperty("btf")] public int TargetFriendly;
    [JsonProperty("bnt")] public int NotTargettable;
    [JsonProperty("bnf")] public int NotTransformable;
    [JsonProperty("bst")] public int Stationary;
    [JsonProperty("bsi")] public int SpecialIdentifier;
    [JsonProperty("bat")] public int AgentType;
    [JsonProperty("btg")] public int TargetType;
    [JsonProperty("bmv")] public int MoveType;
    [JsonProperty("bpt")] public int ProjectileType;
    [JsonProperty("bsk")] public int SpawnFromBase;
    [JsonProperty("bcp")] public int CanPush;
    [JsonProperty("hsp")] public int UseSelfProjectile;
    [JsonProperty("hda")] public int DieOnAttack;
    [JsonProperty("hao")] public int AttackOriginOnSelf;
    [JsonProperty("hfd")] public int AlwaysFacePlayer;
    [JsonProperty("hpt")] public int TrajectoryMultiplier;
    // Constants.
    [JsonProperty("sms")] public int MoveSpeed;
    [JsonProperty("scs")] public int ChargeMoveSpeed;
    [JsonProperty("swt")] public int Weight;
    [JsonProperty("ssz")] public int Size;
    [JsonProperty("sbs")] public int BuildingSize;
    // Time.
    [JsonProperty("sdt")] public int DeployTime;
    [JsonProperty("spt")] public int SpellTime;
    [JsonProperty("set")] public int SpellEndTime;
    [JsonProperty("sch")] public int ChargeTime;
    [JsonProperty("sct")] public int CustomTime;
    [JsonProperty("slt")] public int Lifetime;
    [JsonProperty("ssr")] public int ShieldRechargeTime;
    [JsonProperty("srt")] public int RemoveTime;
    [JsonProperty("sxt")] public int DestroyTime;
    [JsonProperty("swu")] public int WindupTime;
    [JsonProperty("seg")] public int EnergyGenerationTime;

    // Stats.
    [JsonProperty("hhp")] public int Health;
    [JsonProperty("hsh")] public int Shield;
    [JsonProperty("hhs")] public int HitSpeed;
    [JsonProperty("hsi")] public int Sight;
    [JsonProperty("hrn")] public int Range;
    [JsonProperty("hsd")] public int SplashDiameter;
    [JsonProperty("hps")] public int ProjectileSpeed;
    [JsonProperty("hjm")] public int CanJumpRiver;
    [JsonProperty("hha")] public int ScanPreviousHordeAgentAttack;

    // Damage.
    [JsonProperty("dtc")] public int TargetCount;
    [JsonProperty("ddt")] public int SeparateDamageOrders;
    [JsonProperty("dfv")] public int DamageFieldOfView;
    [JsonProperty("ddv")] public int DivideDamageForTargets;
    [JsonProperty("dbd")] public int Damage;
    [JsonProperty("dmd")] public int MaxDamage;
    [JsonProperty("dmc")] public int DamageMultiplierCount;
    [JsonProperty("dct")] public int CrownTowerDamage;
    [JsonProperty("dcd")] public int ChargeDamage;
    [JsonProperty("dcc")] public int ChargeCrownTowerDamage;
    [JsonProperty("ddd")] public int DeathDamage;
    [JsonProperty("ddi")] public int DeathDamageDiameter;
    [JsonProperty("dsd")] public int SpawnDamage;
    [JsonProperty("dsi")] public int SpawnDamageDiameter;
    /// <summary>
    /// The list initializers matter: when the JSON has no such key, the list stays empty rather
    /// than null, and Clone's AddRange calls rely on having a list to fill.
    /// </summary>
    [JsonProperty("dcv")] public List<string> DamageCurveString = new List<string>();

    // Knockback.
    [JsonProperty("zkf")] public int KnockbackForce;      // Running knockback.
    [JsonProperty("zkd")] public int KnockbackDecay;      // Running knockback.
    [JsonProperty("ykf")] public int SpawnKnockbackForce; // Spawn knockback.
    [JsonProperty("ykd")] public int SpawnKnockbackDecay; // Spawn knockback.
    [JsonProperty("xkf")] public int DeathKnockbackForce; // Death knockback.
    [JsonProperty("xkd")] public int DeathKnockbackDecay; // Death knockback.

    // Spawning.
    [JsonProperty("wpn")] public List<string> SpawnUnitID = new List<string>();
    [JsonProperty("wpl")] public string SpawnLayout = string.Empty;
    [JsonProperty("wpc")] public List<int> SpawnCount = new List<int>();
    [JsonProperty("wsf")] public int SpawnFrequency;
    [JsonProperty("wlo")] public int SpawnLevelOffset;
    [JsonProperty("wfo")] public int SpawnFrameOffset;

    [JsonProperty("vpn")] public List<string> SpawnOnDeathUnitID = new List<string>();
    [JsonProperty("vpl")] public string SpawnOnDeathLayout = string.Empty;
    [JsonProperty("vpc")] public List<int> SpawnOnDeathCount = new List<int>();
    [JsonProperty("vlo")] public int SpawnOnDeathLevelOffset;

    [JsonProperty("upn")] public List<string> SpawnOnSpawnUnitID = new List<string>();
    [JsonProperty("upl")] public string SpawnOnSpawnLayout = string.Empty;
    [JsonProperty("upc")] public List<int> SpawnOnSpawnCount = new List<int>();
    [JsonProperty("ulo")] public int SpawnOnSpawnLevelOffset;

    // Levelling.
    [JsonProperty("lcm")] public int LevelCommon;
    [JsonProperty("lrr")] public int LevelRare;
    [JsonProperty("lep")] public int LevelEpic;
    [JsonProperty("lle")] public int LevelLegendary;

    // Transformation.
    [JsonProperty("tpn")] public List<string> TransformationIDs = new List<string>();
    [JsonProperty("tlo")] public int TransformationLevelOffset;
    [JsonProperty("tdu")] public int TransformationDuration;
    [JsonProperty("tdi")] public int TransformationDiameter;
    [JsonProperty("tsc")] public int TransformationSchedule;

    // StrategyCard additions.
    [JsonProperty("id")] public string DataID = string.Empty;
    [JsonProperty("gro")] public string GrowthFormula = string.Empty;
    [JsonProperty("pro")] public string ProgramID = string.Empty;

    // Additional.
    [JsonIgnore] public string CardID = string.Empty;
    [JsonIgnore] public string AttackLayout = string.Empty;
    /// <summary>
    /// Not read from JSON, so every new instance, including one made by Clone, starts with an empty
    /// dictionary. CreateAgent hands the deserialized data to AgentUtility.ParseDamageCurve after
    /// levelling.
    /// </summary>
    [JsonIgnore] public Dictionary<int, int> DamageCurveValues = new Dictionary<int, int>();

    // Status - Freeze, Stun, Slow.
    [JsonProperty("zfd")] public int FreezeDuration;
    [JsonProperty("zsd")] public int StunDuration;
    [JsonProperty("zsl")] public int SlowDuration;
    [JsonProperty("zbo")] public int BoostDuration;
    [JsonProperty("zim")] public int ImmuneDuration;

    [JsonProperty("yfd")] public int FreezeDurationOnSpawn;
    [JsonProperty("ysd")] public int StunDurationOnSpawn;
    [JsonProperty("ysl")] public int SlowDurationOnSpawn;
    [JsonProperty("ybo")] public int BoostDurationOnSpawn;
    [JsonProperty("yim")] public int ImmuneDurationOnSpawn;

    [JsonProperty("xfd")] public int FreezeDurationOnDeath;
    [JsonProperty("xsd")] public int StunDurationOnDeath;
    [JsonProperty("xsl")] public int SlowDurationOnDeath;
    [JsonProperty("xbo")] public int BoostDurationOnDeath;
    [JsonProperty("xim")] public int ImmuneDurationOnDeath;

    /// <summary>
    /// Returns the number of ticks where the agent is able to attack at least once.
    /// </summary>
    public int GetAttackWaitTicks() {
      // Integer division truncates: a HitSpeed of 1000 gives 30 ticks (1000 / 33 is about 30.3),
      // and any HitSpeed below 33 gives 0.
      return HitSpeed / 33;
    }

    /// <summary>
    /// Returns the number of ticks after the hit speed wind up takes time.
    /// </summary>
    public int GetAttackStartWaitTicks() {
      // Works together with GetAttackEndWaitTicks to split HitSpeed into two halves around the
      // attack.
      int waitTime = HitSpeed;
      // When HitSpeed is not a multiple of 200, 100 is added here and subtracted in
      // GetAttackEndWaitTicks, so the two adjusted values always sum to twice HitSpeed. A negative
      // HitSpeed gives a non-positive remainder and skips the adjustment.
      if (HitSpeed % 200 > 0) {
        waitTime += 100;
      }

      // The divisions are done in FInt and converted only at the end through IntValue. Example:
      // HitSpeed 1100 becomes 1200, and 1200 / 33 / 2 is about 18.2 before conversion; HitSpeed
      // 1000 needs no adjustment and gives about 15.2.
      return ((FInt)waitTime / (FInt)33 / (FInt)2).IntValue;
    }

    /// <summary>
    /// Mirror of GetAttackStartWaitTicks for the part of the attack after the start wait.
    /// </summary>
    public int GetAttackEndWaitTicks()
    {
        int waitTime = HitSpeed;

        if (HitSpeed % 200 > 0)
        {
            // Subtracting the same 100 the start half added keeps the pair balanced. Example:
            // HitSpeed 1100 becomes 1000 here, about 15.2 before IntValue, against about 18.2 for
            // the start half.
            waitTime -= 100;
        }

        return ((FInt)waitTime / (FInt)33 / (FInt)2).IntValue;
    }

    /// <summary>
    /// Returns null when the JSON fails to parse; the error is logged with the card ID and the raw
    /// JSON rather than thrown, so callers must check for null.
    /// </summary>
    public static AgentData CreateAgent(string cardID, int level, string json) {
      AgentData data = null;
      try {
        data = JsonConvert.DeserializeObject<AgentData>(json);
      } catch(Exception) {
        AIDebug.LogError("ERROR!!! caught: " + cardID + "\n" + json);
      }
      if (data != null) {
        // CardID and Level are set before GetAgentDataForLevel runs so that the object it receives
        // already carries them.
        data.CardID = cardID;
        data.Level = level;
        // The returned object replaces data, so ParseDamageCurve and the caller both work on
        // whatever GetAgentDataForLevel hands back.
        data = AgentUtility.GetAgentDataForLevel(data);
        AgentUtility.ParseDamageCurve(data);
      }

      return data;
    }

    /// <summary>
    /// Parses the same JSON count times instead of reusing one result, so the list holds
    /// independent objects that can be changed one by one. A count of zero or less gives an empty
    /// list, and a failed parse adds count null entries.
    /// </summary>
    public static List<AgentData> CreateMultipleOfAgent(string cardID, int level, string json, int count) {
      List<AgentData> datas = new List<AgentData>();
      for(int i = 0; i < count; i++) {
        datas.Add(AgentData.CreateAgent(cardID, level, json));
      }
      return datas;
    }

    /// <summary>
    /// counts is matched to jsons by index. A JSON with no matching count is created once, and
    /// extra counts are ignored. Example: jsons [a, b, c] with counts [2] gives a, a, b, c.
    /// </summary>
    public static List<AgentData> CreateMultiplesOfAgents(string cardID, int level, List<string> jsons, List<int> counts) {
      List<AgentData> datas = new List<AgentData>();
      for(int i = 0, size = jsons.Count; i < size; i++) {
        int count = 1;
        if (counts.Count > i) {
          // A count of 0 or less in the list adds nothing for that JSON.
          count = counts[i];
        }
        datas.AddRange(AgentData.CreateMultipleOfAgent(cardID, level, jsons[i], count));
      }
      return datas;
    }

    /// <summary>
    /// Only the fields assigned below carry over. Any other field, such as BuildingSize, SpellTime,
    /// TransformationDiameter or DamageCurveValues, keeps its default in the copy.
    /// </summary>
    public static AgentData Clone(AgentData agentData) {
      AgentData data = new AgentData();
      // Fields identifying.
      data.DataID = agentData.DataID;
      data.GrowthFormula = agentData.GrowthFormula;
      data.ProgramID = agentData.ProgramID;
      data.CardID = agentData.CardID;
      // Fields for CallOut.
      data.AgentType = agentData.AgentType;
      data.CardType = agentData.CardType;
      data.Level = agentData.Level;
      data.Slot = agentData.Slot;
      data.SpawnX = agentData.SpawnX;
      data.SpawnY = agentData.SpawnY;
      // Fields for Spawn.
      data.TargetFriendly = agentData.TargetFriendly;
      data.TargetType = agentData.TargetType;
      data.MoveType = agentData.MoveType;
      data.SpawnFromBase = agentData.SpawnFromBase;
      data.CanPush = agentData.CanPush;
      data.TrajectoryMultiplier = agentData.TrajectoryMultiplier;
      data.NotTargettable = agentData.NotTargettable;
      data.NotTransformable = agentData.NotTransformable;
      data.DieOnAttack = agentData.DieOnAttack;
      data.DistanceYOnly = agentData.DistanceYOnly;
      data.SpecialIdentifier = agentData.SpecialIdentifier;
      data.Stationary = agentData.Stationary;
      data.MoveSpeed = agentData.MoveSpeed;
      data.ChargeMoveSpeed = agentData.ChargeMoveSpeed;
      data.Weight = agentData.Weight;
      data.Size = agentData.Size;
      data.DeployTime = agentData.DeployTime;
      data.ChargeTime = agentData.ChargeTime;
      data.CustomTime = agentData.CustomTime;
      data.Lifetime = agentData.Lifetime;
      data.RemoveTime = agentData.RemoveTime;
      data.Health = agentData.Health;
      data.Shield = agentData.Shield;
      data.HitSpeed = agentData.HitSpeed;
      data.Sight = agentData.Sight;
      data.Range = agentData.Range;
      data.SplashDiameter = agentData.SplashDiameter;
      data.ProjectileSpeed = agentData.ProjectileSpeed;
      // Fields for Attack.
      data.AttackOriginOnSelf = agentData.AttackOriginOnSelf;
      data.AlwaysFacePlayer = agentData.AlwaysFacePlayer;
      data.Damage = agentData.Damage;
      data.MaxDamage = agentData.MaxDamage;
      data.DamageMultiplierCount = agentData.DamageMultiplierCount;
      data.CrownTowerDamage = agentData.CrownTowerDamage;
      data.ChargeCrownTowerDamage = agentData.ChargeCrownTowerDamage;
      data.ChargeDamage = agentData.ChargeDamage;
      data.DeathDamage = agentData.DeathDamage;
      data.DeathDamageDiameter = agentData.DeathDamageDiameter;
      data.SpawnDamage = agentData.SpawnDamage;
      data.SpawnDamageDiameter = agentData.SpawnDamageDiameter;
      // Fields for Spawn.
      data.SpawnUnitID.AddRange(agentData.SpawnUnitID);
      data.SpawnLayout = agentData.SpawnLayout;
      data.SpawnCount.AddRange(agentData.SpawnCount);
      data.SpawnFrequency = agentData.SpawnFrequency;
      data.SpawnLevelOffset = agentData.SpawnLevelOffset;
      data.SpawnFrameOffset = agentData.SpawnFrameOffset;
      data.SpawnOnDeathUnitID.AddRange(agentData.SpawnOnDeathUnitID);
      data.SpawnOnDeathLayout = agentData.SpawnOnDeathLayout;
      data.SpawnOnDeathCount.AddRange(agentData.SpawnOnDeathCount);
      data.SpawnOnDeathLevelOffset = agentData.SpawnOnDeathLevelOffset;
      data.SpawnOnSpawnUnitID.AddRange(agentData.SpawnOnSpawnUnitID);
      data.SpawnOnSpawnLayout = agentData.SpawnOnSpawnLayout;
      data.SpawnOnSpawnCount.AddRange(agentData.SpawnOnSpawnCount);
      data.SpawnOnSpawnLevelOffset = agentData.SpawnOnSpawnLevelOffset;
      // Fields for Attack.
      data.AttackLayout = agentData.AttackLayout;
      // Fields for Leveling.
      data.LevelCommon = agentData.LevelCommon;
      data.LevelRare = agentData.LevelRare;
      data.LevelEpic = agentData.LevelEpic;
      data.LevelLegendary = agentData.LevelLegendary;
      // Status effect fields.
      data.BoostDuration = agentData.BoostDuration;
      data.FreezeDuration = agentData.FreezeDuration;
      data.StunDuration = agentData.StunDuration;
      data.SlowDuration = agentData.SlowDuration;
      data.ImmuneDuration = agentData.ImmuneDuration;
      data.BoostDurationOnSpawn = agentData.BoostDurationOnSpawn;
      data.FreezeDurationOnSpawn = agentData.FreezeDurationOnSpawn;
      data.StunDurationOnSpawn = agentData.StunDurationOnSpawn;
      data.SlowDurationOnSpawn = agentData.SlowDurationOnSpawn;
      data.ImmuneDurationOnSpawn = agentData.ImmuneDurationOnSpawn;
      data.BoostDurationOnDeath = agentData.BoostDurationOnDeath;
      data.FreezeDurationOnDeath = agentData.FreezeDurationOnDeath;
      data.StunDurationOnDeath = agentData.StunDurationOnDeath;
      data.SlowDurationOnDeath = agentData.SlowDurationOnDeath;
      data.ImmuneDurationOnDeath = agentData.ImmuneDurationOnDeath;
      // Transformation fields.
      data.TransformationIDs.AddRange(agentData.TransformationIDs);
      data.TransformationLevelOffset = agentData.TransformationLevelOffset;
      data.TransformationDuration = agentData.TransformationDuration;
      // Knockback fields.
      data.KnockbackForce = agentData.KnockbackForce;
      data.KnockbackDecay = agentData.KnockbackDecay;
      data.SpawnKnockbackForce = agentData.SpawnKnockbackForce;
      data.SpawnKnockbackDecay = agentData.SpawnKnockbackDecay;
      data.DeathKnockbackForce = agentData.DeathKnockbackForce;
      data.DeathKnockbackDecay = agentData.DeathKnockbackDecay;
      // Multitarget fields.
      data.TargetCount = agentData.TargetCount;

      return data;
    }
  }
}
