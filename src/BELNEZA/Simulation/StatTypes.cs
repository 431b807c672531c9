/*
 * Stat identifiers with implicit values numbered 0 to 79 in declaration order: NONE is 0, HEALTH
 * 2, DAMAGE 3 and DEATH_IMMUNE_DURATION 79. Inserting or reordering a member shifts every later
 * number. For example, a new member placed before KNOCKBACK_FORCE moves it from 46 to 47, so any
 * stored or sent integer form would then name a different stat.
 */
namespace BELNEZA.Simulation
{
    public enum StatTypes
    {
        NONE,
        VARIABLE,
        HEALTH,
        DAMAGE,

        TOWER_DAMAGE,
        MOVE_SPEED,
        HIT_SPEED,
        ATTACK_RANGE,
        SIGHT,

        SPLASH_DIAMETER,
        DEPLOY_TIME,
        LIFE_TIME,
        SPAWN_ID,
        SPAWN_COUNT,

        SPAWN_FREQUENCY,
        SPAWN_LEVEL,
        TARGET_TYPE,
        MOVEMENT_TYPE,
        MOVEMENT_DELAY,

        PROJECTILE_SPEED,
        HIT_SPEED_START,
        HIT_SPEED_END,
        PROJECTILE_DISTANCE,
        SIZE,

        GRID_SPEED,
        REMOVE_TIME,
        CUSTOM_TIME,
        WEIGHT,
        SHIELD,

        MAX_DAMAGE,
        CHARGE_DAMAGE,
        DEATH_DAMAGE,
        SPAWN_DAMAGE,
        LEVEL_COMMON,

        LEVEL_RARE,
        LEVEL_EPIC,
        LEVEL_LEGENDARY,
        BOOST_DURATION,
        FREEZE_DURATION,

        SLOW_DURATION,
        SPAWN_LAYOUT,
        DEATH_SPAWN_ID,
        DEATH_SPAWN_COUNT,
        DEATH_SPAWN_LEVEL,

        DEATH_SPAWN_LAYOUT,
        STUN_DURATION,
        KNOCKBACK_FORCE,

        /// <summary>
        /// SPAWN_ and DEATH_ effects fill 47 to 50 and 51 to 54, each in the order freeze, stun,
        /// slow, knockback force.
        /// </summary>
        SPAWN_FREEZE_DURATION,
        SPAWN_STUN_DURATION,
        SPAWN_SLOW_DURATION,
        SPAWN_KNOCKBACK_FORCE,

        DEATH_FREEZE_DURATION,
        DEATH_STUN_DURATION,
        DEATH_SLOW_DURATION,
        DEATH_KNOCKBACK_FORCE,

        DEATH_DAMAGE_DIAMETER,
        SPAWN_DAMAGE_DIAMETER,
        TRANSFORM_ID,
        TRANSFORM_LEVEL,
        TRANSFORM_DURATION,

        CHARGE_TOWER_DAMAGE,
        CHARGE_MOVE_SPEED,
        SHIELD_RECHARGE_TIME,

        SPAWN_SPAWN_ID,
        SPAWN_SPAWN_COUNT,
        SPAWN_SPAWN_LEVEL,
        SPAWN_SPAWN_LAYOUT,

        AREA_DAMAGE,
        TRANSFORM_DIAMETER,

        SUMMON_COUNT,
        SUMMON_LEVEL_OFFSET,

        KNOCKBACK_DECAY,
        SPAWN_KNOCKBACK_DECAY,
        DEATH_KNOCKBACK_DECAY,
        DAMAGE_PER_SECOND,

        SPAWN_BOOST_DURATION,
        DEATH_BOOST_DURATION,
        IMMUNE_DURATION,
        SPAWN_IMMUNE_DURATION,
        /// <summary>
        /// A member added after this one gets 80 and leaves every existing number unchanged.
        /// </summary>
        DEATH_IMMUNE_DURATION
    }
}
