/*
 * Collects the short string keys for AI unit stats, grouped under the section comments. No two
 * values in the class are equal, and most are three characters long. Because they are const, each
 * value is compiled into every place that uses it, so a changed value only reaches another
 * assembly once that assembly is rebuilt. Many keys form families that share their last characters
 * and differ only in the first one, as traced below.
 */
namespace BELNEZA.Simulation
{
    public static class AIStatConstants
    {
        //TEXT
        public const string ID = "id";
        public const string PROGRAM = "pro";
        public const string GROWTH = "gro";

        //BOOLEAN
        public const string SPECIAL_IDENTIFIER = "bsi";
        public const string DISTANCE_Y_ONLY = "dyo";
        public const string TARGET_FRIENDLY = "btf";
        public const string AGENT_TYPE = "bat";
        public const string TARGET_TYPE = "btg";
        public const string NOT_TARGETTABLE = "bnt";
        public const string NOT_TRANSFORMABLE = "bnf";
        public const string STATIONARY = "bst";
        public const string PROJECTILE_TYPE = "bpt";
        public const string MOVEMENT_TYPE = "bmv";
        public const string SPAWN_FROM_BASE = "bsk";
        public const string CAN_PUSH = "bcp";

        //HOOK

        public const string ATTACK_ORIGIN_ON_SELF = "hao";
        public const string DIE_ON_ATTACK = "hda";
        public const string USE_SELF_PROJECTILE = "hsp";
        public const string ALWAYS_FACE_PLAYER = "hfd";

        //BALANCING

        public const string MOVE_SPEED = "sms";
        public const string CHARGE_MOVE_SPEED = "scs";
        public const string WEIGHT = "swt";
        public const string SIZE = "ssz";
        public const string BUILDING_SIZE = "sbs";
        public const string DEPLOY_TIME = "sdt";
        public const string SPELL_TIME = "spt"; 
        public const string SPELL_END_TIME = "set"; 
        public const string CHARGE_TIME = "sch";
        public const string CUSTOM_TIME = "sct";
        public const string LIFE_TIME = "slt";
        public const string SHIELD_RECHARGE_TIME = "ssr";
        public const string REMOVE_TIME = "srt";
        public const string DESTROY_TIME = "sxt";
        public const string WINDUP_TIME = "swu";
        public const string ENERGY_GENERATION_TIME = "seg";

        /// <summary>
        /// HEALTH through SCAN_PREVIOUS_HORDE_AGENT_ATTACK begin with h, the same letter as the
        /// HOOK group, so any new h key must be checked against both runs to stay unique.
        /// </summary>
        public const string HEALTH = "hhp";
        public const string SHIELD = "hsh";
        public const string HIT_SPEED = "hhs";
        public const string SIGHT = "hsi";
        public const string RANGE = "hrn";
        public const string SPLASH_DIAMETER = "hsd";
        public const string PROJECTILE_SPEED = "hps";
        public const string TRAJECTORY= "hpt";
        public const string CAN_JUMP_RIVER = "hjm";
        public const string SCAN_PREVIOUS_HORDE_AGENT_ATTACK = "hha";

        /// <summary>
        /// The damage keys down to SPAWN_DAMAGE_SPLASH_DIAMETER begin with d, as do DISTANCE_Y_ONLY
        /// and DAMAGE_PER_SECOND.
        /// </summary>
        public const string DAMAGE_CURVE = "dcv";
        public const string DAMAGE = "dbd";
        public const string TARGET_COUNT = "dtc";
        public const string SEPARATE_DAMAGE_ORDERS = "ddt";
        public const string DAMAGE_FIELD_OF_VIEW = "dfv";
        public const string DIVIDE_DAMAGE_TARGETS = "ddv";

        public const string MAX_DAMAGE = "dmd";
        public const string CROWN_TOWER_DAMAGE = "dct";
        public const string CHARGE_DAMAGE = "dcd";
        public const string CHARGE_CROWN_TOWER_DAMAGE = "dcc";
        public const string DAMAGE_MULT_TICK_COUNT = "dmc";
        /// <summary>
        /// DEATH_DAMAGE and SPAWN_DAMAGE each pair with a diameter key that changes only the last
        /// character: ddd/ddi and dsd/dsi.
        /// </summary>
        public const string DEATH_DAMAGE = "ddd";
        public const string DEATH_DAMAGE_SPLASH_DIAMETER = "ddi";
        public const string SPAWN_DAMAGE = "dsd";
        public const string SPAWN_DAMAGE_SPLASH_DIAMETER = "dsi";

        /// <summary>
        /// The spawn families differ only in their first character: SPAWN_ uses w, DEATH_SPAWN_
        /// uses v and SPAWN_SPAWN_ uses u, as in wpn, vpn and upn. Only SPAWN_ has FREQUENCY and
        /// FRAME_OFFSET keys.
        /// </summary>
        public const string SPAWN_UNIT = "wpn";
        public const string SPAWN_LAYOUT = "wpl";
        public const string SPAWN_COUNT = "wpc";
        public const string SPAWN_FREQUENCY = "wsf";
        public const string SPAWN_LEVEL_OFFSET = "wlo";
        public const string SPAWN_FRAME_OFFSET = "wfo";

        public const string DEATH_SPAWN_UNIT = "vpn";
        public const string DEATH_SPAWN_LAYOUT = "vpl";
        public const string DEATH_SPAWN_COUNT = "vpc";
        public const string DEATH_SPAWN_LEVEL_OFFSET = "vlo";

        public const string SPAWN_SPAWN_UNIT = "upn";
        public const string SPAWN_SPAWN_LAYOUT = "upl";
        public const string SPAWN_SPAWN_COUNT = "upc";
        public const string SPAWN_SPAWN_LEVEL_OFFSET = "ulo";

        /// <summary>
        /// One level key per rarity, each beginning with l.
        /// </summary>
        public const string LEVEL_COMMON = "lcm";
        public const string LEVEL_RARE = "lrr";
        public const string LEVEL_EPIC = "lep";
        public const string LEVEL_LEGENDARY = "lle";

        /// <summary>
        /// The transformation unit and level offset reuse the pn and lo endings of the spawn
        /// families, with t in front.
        /// </summary>
        public const string TRANSFORMATION_UNIT = "tpn";
        public const string TRANSFORMATION_LEVEL_OFFSET = "tlo";
        public const string TRANSFORMATION_DURATION = "tdu";
        public const string TRANSFORMATION_DIAMETER = "tdi";
        public const string TRANSFORMATION_SCHEDULE = "tsc";

        /// <summary>
        /// Status durations come in three sets that differ only in the first character: z for plain
        /// keys, y for SPAWN_ and x for DEATH_, as in zfd, yfd and xfd for freeze.
        /// </summary>
        public const string FREEZE_DURATION = "zfd";
        public const string STUN_DURATION = "zsd";
        public const string SLOW_DURATION = "zsl";
        public const string BOOST_DURATION = "zbo";
        public const string IMMUNE_DURATION = "zim";

        public const string SPAWN_FREEZE_DURATION = "yfd";
        public const string SPAWN_STUN_DURATION = "ysd";
        public const string SPAWN_SLOW_DURATION = "ysl";
        public const string SPAWN_BOOST_DURATION = "ybo";
        public const string SPAWN_IMMUNE_DURATION = "yim";

        public const string DEATH_FREEZE_DURATION = "xfd";
        public const string DEATH_STUN_DURATION = "xsd";
        public const string DEATH_SLOW_DURATION = "xsl";
        public const string DEATH_BOOST_DURATION = "xbo";
        public const string DEATH_IMMUNE_DURATION = "xim";

        /// <summary>
        /// The two summon keys are the only five-character values in the class.
        /// </summary>
        public const string SUMMON_LEVEL = "sumlv";
        public const string SUMMON_COUNT = "sumct";

        /// <summary>
        /// Knockback keys use the same z, y and x leads as the durations, with kf for force and kd
        /// for decay.
        /// </summary>
        public const string KNOCKBACK_FORCE = "zkf";
        public const string KNOCKBACK_DECAY = "zkd";
        public const string SPAWN_KNOCKBACK_FORCE = "ykf";
        public const string SPAWN_KNOCKBACK_DECAY = "ykd";
        public const string DEATH_KNOCKBACK_FORCE = "xkf";
        public const string DEATH_KNOCKBACK_DECAY = "xkd";

        public const string DAMAGE_PER_SECOND = "dps";        
    }
}
