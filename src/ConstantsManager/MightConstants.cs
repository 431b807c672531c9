namespace ConstantsManager
{

/// <summary>
/// Keys for might weights used in power calculations.
/// </summary>
public class MightConstants
{

	public const string MIGHT_NORMALIZE = "mt_norm";
    public const string MIGHT_HEALTH = "mt_hp";
    public const string MIGHT_ATTACK = "mt_atk";
    public const string MIGHT_DEFENSE = "mt_def";
	public const string MIGHT_EVASION = "mt_eva";
	public const string MIGHT_LUCK = "mt_luk";
	public const string MIGHT_INITIATIVE = "mt_init";
	/// <summary>
	/// Same value as DataConstants.BATTLE_DAMAGE_MULTIPLIER, so both names read one tuning entry.
	/// </summary>
	public const string BATTLE_DAMAGE_MULTIPLIER = "bat_dmg_factor";

	/// <summary>
	/// Normalizers per ability category, one key per kind of effect.
	/// </summary>
	public const string ABILITY_MIGHT_NORMALIZE = "mt_abl_norm";
	public const string ABILITY_MIGHT_DAMAGE_NORMALIZE = "mt_abl_dmg_norm";
	public const string ABILITY_MIGHT_AILMENT_NORMALIZE = "mt_abl_ail_norm";
	public const string ABILITY_MIGHT_DOT_NORMALIZE = "mt_abl_dot_norm";
	public const string ABILITY_MIGHT_DELAY_NORMALIZE = "mt_abl_del_norm";
	
	public const string ABILITY_MIGHT_HOT_NORMALIZE = "mt_abl_hot_norm";
	public const string ABILITY_MIGHT_BUFF_NORMALIZE = "mt_abl_buf_norm";
	public const string ABILITY_MIGHT_SUPPORT_NORMALIZE = "mt_abl_sup_norm";

	//damage various
	public const string ABILITY_MIGHT_SINGLE = "mt_abl_single";
	public const string ABILITY_MIGHT_DOUBLE = "mt_abl_double";
	public const string ABILITY_MIGHT_TRIPLE = "mt_abl_triple";
	public const string ABILITY_MIGHT_RANDOM = "mt_abl_random";
	public const string ABILITY_MIGHT_ADJACENT = "mt_abl_adjacent";
	public const string ABILITY_MIGHT_ADAPTIVE = "mt_abl_adaptive";
	//healing (hot and heal)
	public const string ABILITY_MIGHT_HEAL = "mt_abl_heal";
	//shielding
	public const string ABILITY_MIGHT_SHIELD = "mt_abl_shield";
	//thorns (retaliation)
	public const string ABILITY_MIGHT_THORNS = "mt_abl_thorns";
	//cleanse
	public const string ABILITY_MIGHT_CLEANSE = "mt_abl_cleanse";
	//crit up
	public const string ABILITY_MIGHT_MOD_CRIT_RATE = "mt_abl_crit_rate";
	//damage up when it's a crit rate
	public const string ABILITY_MIGHT_MOD_CRIT_DMG = "mt_abl_crit_dmg";
	//stuns bosses
    public const string ABILITY_MIGHT_KNOCKBACK = "mt_abl_kb";
	//std stun ailment
	public const string ABILITY_MIGHT_STUN = "mt_abl_stun";
	//std sleep ailment
	public const string ABILITY_MIGHT_SLEEP = "mt_abl_sleep";
	//std blind ailment
	public const string ABILITY_MIGHT_BLIND = "mt_abl_blind";
	//std foolish/overwhelmed ailment
	public const string ABILITY_MIGHT_OVERWHELEMED = "mt_abl_overwhelmed";
	//std paralyze/chill ailememt
	public const string ABILITY_MIGHT_CHILL = "mt_abl_chill";
	//std dot ailment: bleed, burning, poison
	public const string ABILITY_MIGHT_BLEED = "mt_abl_bleed";
	public const string ABILITY_MIGHT_BURN = "mt_abl_burn";
	public const string ABILITY_MIGHT_POISON = "mt_abl_poison";
	public const string ABILITY_MIGHT_MANA_GENERATION = "mt_abl_man_gen";
	public const string ABILITY_MIGHT_PROTECT = "mt_abl_protect";
    public const string ABILITY_MIGHT_BUFF_ATK = "mt_abl_atk";
    public const string ABILITY_MIGHT_BUFF_DEF = "mt_abl_def";
	public const string ABILITY_MIGHT_BUFF_EVA = "mt_abl_eva";
	public const string ABILITY_MIGHT_BUFF_LUK = "mt_abl_luk";
	public const string ABILITY_MIGHT_BUFF_INIT = "mt_abl_init";

	//damage up buffs, dmg up veil for instance
	public const string ABILITY_MIGHT_POW_MOD = "mt_abl_pow_mod";
	//damage of this ability is boosted by a percentage of the total base might of the ability
	public const string ABILITY_MIGHT_POW_BOOST = "mt_abl_pow_boost";
	/// <summary>
	/// One key per mana cost from zero to ten; a cost above ten has no key here.
	/// </summary>
	public const string ABILITY_MANA_ZERO = "mt_mana_zero";
	public const string ABILITY_MANA_ONE = "mt_mana_one";
	public const string ABILITY_MANA_TWO  = "mt_mana_two";
	public const string ABILITY_MANA_THREE = "mt_mana_three";
	public const string ABILITY_MANA_FOUR = "mt_mana_four";
	public const string ABILITY_MANA_FIVE = "mt_mana_five";
	public const string ABILITY_MANA_SIX = "mt_mana_six";
	public const string ABILITY_MANA_SEVEN = "mt_mana_seven";
	public const string ABILITY_MANA_EIGHT = "mt_mana_eight";
	public const string ABILITY_MANA_NINE = "mt_mana_nine";
	public const string ABILITY_MANA_TEN = "mt_mana_ten";

	//duration of effect
	public const string ABILITY_MIGHT_DURATION = "mt_abl_dur";
	//duration of buff
	public const string ABILITY_MIGHT_BUFF_DURATION = "mt_abl_buff_dur";
	//above 0 means it will exponentially add duration for every miss (resets after hit)
	public const string ABILITY_MIGHT_CHANCE_EXP = "mt_abl_c_exp";
	//either none or random, rng to pick 1 of 5 special status ailments from devilish warlock
	public const string ABILITY_MIGHT_SPECIAL = "mt_abl_spec";

	//mult year if you have 2 enemies
	public const string BATTLE_ENEMY_MULTIPLIER_DOUBLE = "mt_bat_enem";
	//mult year if you have 3 enemies
	public const string BATTLE_ENEMY_MULTIPLIER_TRIPLE = "mt_bat_enem_tri";

}
}
