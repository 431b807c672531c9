namespace ConstantsManager
{

/// <summary>
/// Keys into tuning and store data; the values, not the constant names, are what the data must
/// contain.
/// </summary>
public class DataConstants
{
	/// <summary>
	/// Keys here are matched as exact strings, so case and spelling must agree with the data.
	/// </summary>
	public const string CARD_CRIT_DAMAGE_FAMILY = "card_critdmg";
	public const string CARD_CRIT_RATE_FAMILY = "card_critrate";
	public const string INITIAL_CHARACTERS = "initial_characters";
	public const string INITIAL_ENERGY = "initial_energy";
    //add as a new const to get the name of the item for iap on ios
    public const string IOS_STORE = "ios_store";
    //add as a new const to get the name of the item for iap on android
    public const string ANDROID_STORE = "android_store";

    public const string ENERGY_RECOVER_MINUTES = "energy_recover_minutes";
    public const string INITIAL_SOFT_CURRENCY = "initial_soft_currency";
    public const string INITIAL_HARD_CURRENCY = "initial_hard_currency";
    //buy the 1 item for revive if it exists
    public const string REVIVE_ITEM_BUY_ONE = "revive_product_01";
    //buy the 10 item for revive if it exists
    public const string REVIVE_ITEM_BUY_TEN = "revive_product_10";
    
    //the item to use for revive
    public const string REVIVE_ITEM = "revive_item_id";
    //upsell product for revive, usually 10 item, with a special celebration if completes purchase
    public const string REVIVE_UPSELL_PRODUCT = "revive_upsell_product";
    
	//to restore rainbow road counters
	public const string RAINBOW_ROAD_REVIVE_ITEM = "rainbow_road_revive";
	//the key to the list of potions
	public const string RAINBOW_ROAD_POTION_LIST = "rainbow_road_potion_list";

	//the item to use energy refill
    public const string ENERGY_PVE_REFILL_ITEM_ID = "energy_pve_refill_item_id";
    //the key to the upsell item
    public const string ENERGY_PVE_REFILL_PRODUCT_ID = "energy_pve_refill_upsell_product";
    //the product to buy for the fte gacha pack (jack only)
    public const string FTE_GACHA_PACK = "fte_gacha_pack";
    //the conversion rate for gems to essences
    public const string CONVERSION_GEM_TO_ESSENCES = "essence_conversion";
    //the node in fte where we switch the ui from always visible to only available when fte is done
    public const string FINAL_FTE_ID = "final_fte_id";
    //the npc fte gacha pull
    public const string FTE_GACHA_PULL_ID = "fte_gacha_pull_id";

    //target fte to the companion slots
    public const string FTE_COMPANION_UNLOCK_ID = "fte_companion_unlock_id";

    //target fte for gemcrafting of a specific id
    public const string FTE_GEMCRAFTING_GEM = "fte_gemcrafting_gem";

    //fte target to pvp name
    public const string FTE_PVPNAME_ID = "fte_pvpname_id";
    //essence cost to create a guild
    public const string GUILD_CREATE_ESSENCE_COST = "guild_essence_create_cost";

    //the key to the tooltip that shows before normal battles in map
    public const string TOOLTIP_NORMAL_BATTLE_LOADING = "tooltip_normal_battle_loading";

    //the key to the tooltip that shows before normal battles in tower of shadows
    public const string TOOLTIP_PVP_BATTLE_LOADING = "tooltip_pvp_battle_loading";
    //free vip subscription id
    public const string FREE_TREE_SUB = "free_tree_subscription_product_id";
    //paid vip subscription id
    public const string PAID_TREE_SUB = "paid_tree_subscription_product_id";
    //moment of divine free gift
    public const string MOTD_BRONZE_PRODUCT = "motd_bronze";
    //moment of divine paid gift
    public const string MOTD_SILVER_PRODUCT = "motd_silver";
    // Pick one element
    public const string BATTLE_BONUS_ELEMENT = "bat_bonus_elem";
    //pick one affinity 
    public const string BATTLE_BONUS_AFFINITY = "bat_bonus_aff";
    //global scalar on all damage
    public const string BATTLE_DAMAGE_MULTIPLIER = "bat_dmg_factor";
    //global scalar on player damage done
    public const string BATTLE_PLAYER_DAMAGE_MULTIPLIER = "bat_pl_dmg_factor";
    //global scalar on enemy damage done
    public const string BATTLE_ENEMY_DAMAGE_MULTIPLIER = "bat_en_dmg_factor";
    //global scalar on companion damage done
    public const string BATTLE_COMPANION_DAMAGE_MULTIPLIER = "bat_cm_dmg_factor";
    //global starting critical chance
    public const string BATTLE_CRITICAL_BASE = "bat_crit_base";
    //critical chance power rate
    public const string BATTLE_CRITICAL_MULTIPLIER = "bat_crit_mult";
    //evade chance modifier
    public const string BATTLE_EVADE_MULTIPLIER = "bat_eva_mult";
    /// <summary>
    /// Shares the "bat_" prefix with the other battle tuning keys above.
    /// </summary>
    public const string BATTLE_STAT_MULTIPLIER = "bat_stat_pow";
    public const string BATTLE_EVADE_MIT = "bat_eva_mit";
    //knockback chance modifier
    public const string BATTLE_KNOCKBACK_MULTIPLIER = "bat_kb_mult";
    //attack constant for damage calc, varies the power of the formula
    public const string BATTLE_ATTACK_CONSTANT = "bat_atk_const";


    // The Characters level cap
    public const string GROWTH_LEVEL_CAP = "grow_lvl_cap";
    // How does Enemy Level relate to player level - +0.5 = 50% of player level + 50% of enemy base level
    public const string GROWTH_ENEMY_LEVEL_SWITCH = "grow_ene_cur";
    /// <summary>
    /// Enemy growth keys share the "grow_ene_" prefix; GROWTH_ENEMY_LEVEL_SWITCH uses
    /// "grow_ene_cur" rather than its own name.
    /// </summary>
    public const string GROWTH_ENEMY_LEVEL_MOD = "grow_ene_mod";
    public const string GROWTH_ENEMY_POW = "grow_ene_pow";
    public const string GROWTH_ENEMY_BASE_POW = "grow_ene_base_pow";
    public const string GROWTH_CHARACTER_POW = "grow_chr_pow";


    // Ability / Normal Attack Multipliers  Used for Power Calcs

    // Rarity Power Multipliers (Since many are 0 or near 0, a basically flat value to add to the power of the effect)
    public const string ABILITY_EXPONENT_COMMON = "abl_grow_com";
    /// <summary>
    /// One exponent key per rarity plus one for enemies; adding a rarity needs a matching key here.
    /// </summary>
    public const string ABILITY_EXPONENT_UNCOMMON = "abl_grow_unc";
    public const string ABILITY_EXPONENT_RARE = "abl_grow_rar";
    public const string ABILITY_EXPONENT_EPIC = "abl_grow_epi";
    public const string ABILITY_EXPONENT_LEGENDARY = "abl_grow_leg";
    public const string ABILITY_EXPONENT_ENEMY = "abl_grow_ene";
    // Target Power Multipliers 
    public const string ABILITY_CONSTANT_SINGLE = "abl_const_sng";
    /// <summary>
    /// One constant key per targeting shape, parallel to the ABILITY_MIGHT_ target keys in
    /// MightConstants.
    /// </summary>
    public const string ABILITY_CONSTANT_DOUBLE = "abl_const_dbl";
    public const string ABILITY_CONSTANT_TRIPLE = "abl_const_trp";
    public const string ABILITY_CONSTANT_RANDOM = "abl_const_rnd";
    public const string ABILITY_CONSTANT_ADJACENT = "abl_const_adj";

    //using a fixed curve for enemy ai and assigning a must have rarity from a quota, getting the minimum rarity
    public const string ENEMY_MIGHT_COMMON_MINIMUM = "enemy_abl_com_min";
    /// <summary>
    /// Each rarity minimum uses an "enemy_abl_" key.
    /// </summary>
    public const string ENEMY_MIGHT_UNCCOMMON_MINIMUM = "enemy_abl_unc_min";
    public const string ENEMY_MIGHT_RARE_MINIMUM = "enemy_abl_rar_min";
    public const string ENEMY_MIGHT_EPIC_MINIMUM = "enemy_abl_epi_min";
    public const string ENEMY_MIGHT_LEGENDARY_MINIMUM = "enemy_abl_leg_min";
    //total allotted might that can go to one character
    public const string ENEMY_MIGHT_MAXIMUM = "enemy_abl_com_max";

    
    //max number of pvp chest slots the user can have
    public const string MAX_PVP_CHEST_SLOTS = "max_pvp_chest_slots";
    //the user's primary timer
    public const string PVP_CHEST_TIMER_TOKEN = "PVP_CHEST_TIMER_TOKEN_ID";
    //what recipe id should sytar pvp reward use?
    public const string PVP_STAR_CHEST_RECIPE = "pvp_star_chest_recipe";
    //how many stars do you need for 1 recipe?
    public const string PVP_STAR_CHEST_REQUIRED_COUNT = "pvp_star_chest_required_count";
    //set how we get pvp chest drops based on what they got
    public const string PVP_CHEST_RECIPE_PREFIX = "pvp_chest_recipes_prefix";
    //the user's star chest timer
    public const string PVP_STAR_CHEST_TIMER_TOKEN = "PVP_STAR_TIMER_TOKEN_ID";
    //the user's card donation timer
    public const string CARD_DONATION_TIMER_TOKEN = "DONATION_TIMER_TOKEN_ID";
    //nickname length validation 3 - 6 12
    public const string NICKNAME_MIN_LENGTH = "nickname_min_length";
    //nickname length validation - again youll probably want more room for foreign languages
    public const string NICKNAME_MAX_LENGTH = "nickname_max_length";

    //regular expression for validating nickname, english word chars and spaces
    public const string REGEX_NICKNAME = "nickname_regex_csharp";

    /// <summary>
    /// Guild name length keys say "name_size" rather than "length", unlike the nickname keys.
    /// </summary>
    public const string GUILD_NAME_MIN_LENGTH = "guild_min_name_size";
    //guild length validation  - lower if you want to focus on english, because some languages may need more room for non roman chars
    public const string GUILD_NAME_MAX_LENGTH = "guild_max_name_size";
    //regular expression for validating guid names, english word chars and spaces
    public const string REGEX_GUILDNAME = "guild_regex_csharp";

    //maximum size of a chat message
    public const string MAX_CHAT_MESSAGE_LENGTH = "max_chat_message_length";

    //the highest privilege letter from client
    public const string DONATION_REQUEST_HIGHEST_RARITY = "donation_request_highest_rarity";
    
    //length of time the client can queue for a battle to happen
    public const string MATCH_REQUEST_MAX_TIMEOUT_SECONDS = "match_request_max_timeout_seconds";
    //length of time a user can send a request to play for
    public const string FRIENDLY_MATCH_REQUEST_MAX_TIMEOUT_SECONDS = "friendly_match_request_max_timeout_seconds";

    //maximum level yu can evolve any char to
    public const string MAX_CHARACTER_EVO = "max_character_evo";

    //offical facebook page
    public const string LINK_SOCIAL_FACEBOOK = "link_social_facebook";
    //offical wiki
    public const string LINK_SOCIAL_WIKI = "link_social_wiki";
    //update to the new default if you change how many multibuy
    public const string PRISM_SHOP_MULTI_QUANTITY = "prism_shop_multi_qty";
    //update to the new default if you change how much the multiby is discounted
    public const string PRISM_SHOP_MULTI_DISCOUNT = "prism_shop_multi_discount_percentage";
    //hours before rma prompts again, use float to change this value
    public const string RMA_TIMER = "rma_timer";
    //level user must be before prompt apprears
    public const string RMA_LEVEL_REQUIREMENT = "rma_lvl_req";
    //is it enabled or not
    public const string RMA_ENABLED = "rma_enabled";
    //link to leave apple review
    public const string RMA_URL_IOS_RATE = "rma_url_ios_rate";
    //send to this page if they want to give feedback - ios
    public const string RMA_URL_IOS_FEEDBACK = "rma_url_ios_feedback";
    //link to google play review
    public const string RMA_URL_ANDROID_RATE = "rma_url_android_rate";
    //send to this page if they want to give feedback - android
    public const string RMA_URL_ANDROID_FEEDBACK = "rma_url_android_feedback";
    //what level the hub features unlock
    public const string HUB_LEVEL = "hub_level";
    //primary currency token
    public const string FYBER_STORE_EMERALDS_TOKEN = "fyber_store_emeralds_token_id";
    //prism shop countdown
    public const string FYBER_PRISM_REFRESH_TOKEN = "fyber_prism_refresh_timer";
    //pvp chest counter
    public const string FYBER_PVP_CHEST_TIMER_TOKEN = "fyber_pvp_chest_timer";
    //disable fyber
    public const string FYBER_DISABLE = "fyber_disable";
    //precache video ads
    public const string FYBER_ENABLE_PRECACHING = "fyber_enable_precaching";

    //PVP Speed Chest Reduction in Hours
    public const string FYBER_PVP_CHEST_TIMER_DECREASE_HOURS = "fyber_pvp_chest_timer_decrease_hours";
    /// <summary>
    /// This key does not carry the "fyber_" prefix that its constant name has.
    /// </summary>
    public const string FYBER_SHOW_VIDEO_AD_IN_STORE = "should_show_video_ad_on_store";
    public const string FYBER_MAX_ATTEMPTS = "fyber_max_attempts";
    public const string FYBER_WAIT_RETRIES = "fyber_wait_retries";

    public const string HEARTBEAT_TIMEOUT = "heartbeat_timeout";


    // URLs
    public const string URL_CUSTOMER_SUPPORT = "url_customer_support";
    public const string URL_TERMS_OF_SERVICE = "url_terms_of_service";
    public const string URL_PRIVACY_POLICY = "url_privacy_policy";
    public const string URL_FORUMS = "url_forums";

    /// <summary>
    /// Fallback addresses used as values directly, unlike the keys above them.
    /// </summary>
    public const string URL_DEFAULT_CUSTOMER_SUPPORT = "https://www.publisher.example/game-support.html";
    public const string URL_DEFAULT_TERMS_OF_SERVICE = "https://www.publisher.example/mobile-terms-and-conditions/";
    public const string URL_DEFAULT_PRIVACY_POLICY = "https://www.publisher.example/mobile-privacy-policy/";
    public const string URL_DEFAULT_FORUMS = "https://forum.publisher.example/forum/games/game";

    //birthday event update
    public const string JACK_RECIPE_ITEM_REF_KEY = "jack_recipe_item_ref";
    //birthday event update
    public const string RAINBOW_HEALTH_POTION_ID = "rainbow_health_potion";
    //birthday event update
    public const string RAINBOW_ROAD_RESET_TIMER_TOKEN = "rainbow_road_reset_timer_token";
    //birthday event update
    public const string RAINBOW_ROAD_INITIAL_HEALTH_REMOVE = "rainbow_road_initial_health_remove";
    //birthday event update: the prefix for each event item product ('event_x')
    public const string EVENT_ITEM_PRODUCT_PREFIX = "event_{0}";
}
}
