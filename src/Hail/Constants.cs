/*
 * Holds compile-time constants: resource paths for UI prefabs and icons, bare asset names, name
 * prefixes, rich-text format strings, and key strings for game data, settings and links. Many
 * paths are built by joining a directory constant that ends in a slash with a child name, so each
 * result is a full relative path with no extension. Every member is const, so the compiler folds
 * each concatenation into one literal and copies that literal into every caller. A change here
 * therefore reaches other assemblies only after they are recompiled.
 */
using UnityEngine;

namespace Hail {
	/// <summary>
	/// Has only const members and nested types, so values are read through the type name, for
	/// example Constants.TimeConstants.SECONDS_IN_HOUR, and no instance is ever needed.
	/// </summary>
	public class Constants
	{
        /// <summary>
        /// Folded at compile time: SECONDS_IN_DAY is 24 * 60 * 60 = 86400 and SECONDS_IN_HOUR is 60
        /// * 60 = 3600, both well inside int range.
        /// </summary>
        public  class TimeConstants {
            public const int SECONDS_IN_DAY = 24 * 60 * 60;
            public const int SECONDS_IN_HOUR = 60 * 60;
            public const int DAYS_IN_WEEK = 7;
        };

        /// <summary>
        /// A bare folder name with a trailing slash; no other constant in this class is built from
        /// it, so any caller must join it with a name itself.
        /// </summary>
        public const string CORE_DIR = "Core/";

		// Names of named manager singletons
		public const string GAME_MANAGERS_PREFAB = "pf_core_game_managers";

		/// <summary>
		/// Like GAME_MANAGERS_PREFAB above, these are plain names with no directory part.
		/// </summary>
		public const string DOWNLOAD_MANAGER_PREFAB = "download_manager";
		public const string POOL_MANAGER_PREFAB = "pool_manager";

		/// <summary>
		/// Ends in a slash so a name can be appended directly; no other constant here is built from
		/// it.
		/// </summary>
		public const string UI_BUNDLE = "ui_bundle/";

		// different formats for time
		public const string TIME_FORMAT_RELEASE_DATE = "yyyyMMddHH";

		// UI Prefab Locations
		public const string UI_DIR = "Hail/";
		/// <summary>
		/// Holds the same value as UI_DIR, "Hail/", but every composed path below starts from
		/// UI_DIR or a literal, so editing HAIL_DIR changes none of them.
		/// </summary>
		public const string HAIL_DIR = "Hail/";
		/// <summary>
		/// Each composed directory is UI_DIR plus a subfolder: UI_LOADING_DIR becomes
		/// "Hail/Loading/" and GLOBAL_DIR becomes "Hail/0.0_Global/".
		/// </summary>
		public const string UI_LOADING_DIR = UI_DIR + "Loading/";
		public const string GLOBAL_DIR = UI_DIR + "0.0_Global/";
		/// <summary>
		/// The same directory as GLOBAL_DIR, under the name the global HUD and callout code uses.
		/// </summary>
		public const string GlobalPath = GLOBAL_DIR;
		/// <summary>
		/// Resolves to "Hail/1.0_Battle/"; the battle screens, HUD indicators, health bars and
		/// callouts below are built from it.
		/// </summary>
		public const string BATTLE_DIR = UI_DIR + "1.0_Battle/";
		/// <summary>
		/// These two are literals, not built from BATTLE_DIR, even though BATTLE_INDICATORS_DIR has
		/// the same value as BATTLE_DIR + "Indicators/"; a change to UI_DIR or BATTLE_DIR will not
		/// reach them.
		/// </summary>
		public const string BATTLE_INDICATORS_DIR = "Hail/1.0_Battle/Indicators/";
		public const string EMOTES_DIR = "Hail/1.0_Battle/Emotes/";
		public const string MAIN_HUB_DIR = UI_DIR + "2.0_MainHub/";
		/// <summary>
		/// These repeat the "2.0_MainHub/" segment instead of extending MAIN_HUB_DIR, so a rename
		/// of that folder has to be made in all three spellings.
		/// </summary>
		public const string MAIN_HUB_TABS_DIR = UI_DIR + "2.0_MainHub/MainHubTabs/";
		public const string MAIN_HUB_GUILDS_DIR = UI_DIR + "2.0_MainHub/Guilds/";
		/// <summary>
		/// UI_FX_DIR resolves to "Hail/FX/" and DECK_MANAGEMENT_DIR to "Hail/3.0_DeckManagement/".
		/// </summary>
		public const string CARDS_DIR = UI_DIR + "Cards/";
		public const string UI_FX_DIR = UI_DIR + "FX/";
		public const string DECK_MANAGEMENT_DIR = UI_DIR + "3.0_DeckManagement/";
		public const string STORE_DIR = UI_DIR + "4.0_Store/";
		public const string MESSAGING_DIR = UI_DIR + "5.0_Messaging/";
		public const string TOOLTIP_DIR = UI_DIR + "Tooltips/";
		public const string UI_LEADERBOARDS_DIR = UI_DIR + "Leaderboards/";

        // 3.0 Deck Management prefabs
        public const string CARD_STATS_POPUP_PREFAB = DECK_MANAGEMENT_DIR + "3.1_CardInfo";
        /// <summary>
        /// Resolves to "Hail/Cards/CharacterCardSlot", in the cards folder rather than the deck
        /// management folder used by the constants around it.
        /// </summary>
        public const string SLOT_CHARACTER_CARD = CARDS_DIR + "CharacterCardSlot";

        /// <summary>
        /// Worked value: "Hail/3.0_DeckManagement/3.2_CardLevelUpScreen";
        /// PLAYER_LEVEL_UP_SCREEN_PREFAB below reuses the 3.2 number with a different name, so the
        /// two paths differ.
        /// </summary>
        public const string CARD_LEVEL_UP_SCREEN_PREFAB = DECK_MANAGEMENT_DIR + "3.2_CardLevelUpScreen";
		public const string CARD_STATS_POPUP_STAT_WIDGET = DECK_MANAGEMENT_DIR + "CardInfoStatWidget";
		public const string LEVEL_UP_STAT_WIDGET = DECK_MANAGEMENT_DIR + "StatWidget";

		public const string PLAYER_LEVEL_UP_SCREEN_PREFAB = DECK_MANAGEMENT_DIR + "3.2_PlayerLevelUp";

		public const string TOWER_SELECT_SCREEN_PREFAB = DECK_MANAGEMENT_DIR + "3.4_SelectTower";

		/// <summary>
		/// Resolves to "Hail/3.0_DeckManagement/TowerEquipSlot", in the deck management folder,
		/// while the character slot above sits under CARDS_DIR.
		/// </summary>
		public const string SLOT_TOWER_CARD = DECK_MANAGEMENT_DIR + "TowerEquipSlot";
		public const string TOWER_STATS_POPUP_PREFAB = DECK_MANAGEMENT_DIR + "3.5_TowerInfo";

        public const string CARD_STATS_TOOLTIP_PREFAB = DECK_MANAGEMENT_DIR + "CardStatsTooltip";
        public const string CARD_STATS_TOOLTIP_STAT_WIDGET_PREFAB = DECK_MANAGEMENT_DIR + "TooltipStat";

        /// <summary>
        /// Worked value: "Hail/3.0_DeckManagement/CardSpawnUnitInfoTooltip".
        /// </summary>
        public const string CARD_STATS_UNIT_INFO_TOOLTIP_PREFAB = DECK_MANAGEMENT_DIR + "CardSpawnUnitInfoTooltip";
        public const string CARD_STATS_UNIT_INFO_TOOLTIP_STAT_WIDGET_PREFAB = DECK_MANAGEMENT_DIR + "CardSpawnUnitInfoStatWidget";
        public const string DECK_CHANGE_NAME_POPUP_PREFAB = DECK_MANAGEMENT_DIR + "3.0.4_NameDeck";

        // 0.0 Global prefabs
        public const string MAIN_UI_PREFAB = "MainUI";
        /// <summary>
        /// Every loading view sits under UI_LOADING_DIR; UI_FADER_PREFAB, for example, resolves to
        /// "Hail/Loading/Fader". MAIN_UI_PREFAB above carries no directory.
        /// </summary>
        public const string UI_FADER_PREFAB = UI_LOADING_DIR + "Fader";
		public const string GENERIC_LOADING_PREFAB = UI_LOADING_DIR + "GenericLoadingView";
		public const string SERVER_LOADING_PREFAB = UI_LOADING_DIR + "ServerLoadingView";
		public const string UI_LOADING_PREFAB = UI_LOADING_DIR + "UILoadingView";
        public const string DESYNC_LOADING_PREFAB = UI_LOADING_DIR + "GameplayDesyncThrobber";
        public const string INVISIBLE_LOADING_PREFAB = UI_LOADING_DIR + "InvisibleBlocker";
        public const string DIMMER_LOADING_PREFAB = UI_LOADING_DIR + "DimmerBlocker";
        public const string FTE_LOADING_PREFAB = UI_LOADING_DIR + "FteBlocker";
		public const string IAP_LOADING_PREFAB = UI_LOADING_DIR + "IAPLoadingView";

        // 0.0 Global
        public const string GLOBAL_HUD_LAYER_PREFAB = GLOBAL_DIR  + "GlobalHudController";
		/// <summary>
		/// These global prefabs resolve under "Hail/0.0_Global/", for example
		/// "Hail/0.0_Global/GlobalBottomBar".
		/// </summary>
		public const string GLOBAL_BOTTOM_BAR_PREFAB = GLOBAL_DIR  + "GlobalBottomBar";
		public const string GLOBAL_TOP_BAR_PREFAB = GLOBAL_DIR  + "GlobalTopBar";
		public const string TITLE_SCREEN_PREFAB = GLOBAL_DIR  + "TitleScreen";
		public const string LOADING_SCREEN_PREFAB = GLOBAL_DIR  + "LoadingScreen";
		public const string GLOBAL_POPUP_PREFAB = GLOBAL_DIR  + "GlobalPopup";
		public const string GLOBAL_CALLOUT_PREFAB = GLOBAL_DIR  + "HudTextCallout";
		/// <summary>
		/// The long callout is a separate asset, "Hail/0.0_Global/HudTextCalloutLong", not a
		/// setting of the short one.
		/// </summary>
		public const string GLOBAL_CALLOUT_LONG_PREFAB = GLOBAL_DIR  + "HudTextCalloutLong";
		public const string GLOBAL_CURRENCY_CALLOUT_PREFAB = GLOBAL_DIR  + "CurrencyTextCallout";
		public const string GLOBAL_NOTIFIER_TOP_PREFAB = GLOBAL_DIR + "Global_NotifierTop";
		public const string EDIT_ACCOUNT_NAME_PREFAB = GLOBAL_DIR  + "EditAccountName";
		/// <summary>
		/// These two take their numbered names under GLOBAL_DIR, giving
		/// "Hail/0.0_Global/8.4_Notifications" and "Hail/0.0_Global/9.0_History".
		/// </summary>
		public const string ALLOW_NOTIFICATIONS_POPUP_PREFAB = GLOBAL_DIR + "8.4_Notifications";
		public const string MATCH_HISTORY_POPUP_PREFAB = GLOBAL_DIR + "9.0_History";
		public const string MATCH_HISTORY_MATCH_CELL_PREFAB = GLOBAL_DIR + "HistoryCell";

        //9.2 Global Tooltips
        public const string PROFILE_TOOLTIP_PREFAB = TOOLTIP_DIR + "ProfileTooltip";

        // 2.0 Main hub prefabs
        public const string PVP_CHEST_SLOT_PREFAB = MAIN_HUB_DIR + "ChestSlot";
		/// <summary>
		/// Worked value: "Hail/2.0_MainHub/2.2.1_ChestInfo".
		/// </summary>
		public const string PVP_CHEST_INFO_POPUP_PREFAB = MAIN_HUB_DIR + "2.2.1_ChestInfo";
		public const string TREASURE_REVEAL_SCREEN_PREFAB = MAIN_HUB_DIR + "2.2.2_ChestOpening";

		// ChestOpeningLayouts
		public const string TREASURE_REVEAL_LAYOUT_CARD_PREFAB = MAIN_HUB_DIR + "ChestOpeningLayouts/ChestOpeningCardLayout";
		/// <summary>
		/// The subfolder is part of the name string, so the result is
		/// "Hail/2.0_MainHub/ChestOpeningLayouts/ChestOpeningItemLayout".
		/// </summary>
		public const string TREASURE_REVEAL_LAYOUT_ITEM_PREFAB = MAIN_HUB_DIR + "ChestOpeningLayouts/ChestOpeningItemLayout";

		// Dynamic/Spawned Toasterprefabs
		public const string TREASURE_REVEAL_TOASTERS_DIR = MAIN_HUB_DIR + "ChestPrefabs/";
		/// <summary>
		/// A name prefix, not a path; it has no directory and ends in an underscore. Placed after
		/// TREASURE_REVEAL_TOASTERS_DIR it gives "Hail/2.0_MainHub/ChestPrefabs/pf_reveal_toaster_"
		/// with a suffix still to be added.
		/// </summary>
		public const string TREASURE_REVEAL_TOASTER_PREFAB_PREFIX = "pf_reveal_toaster_";

		public const string SETTINGS_PREFAB = MAIN_HUB_DIR + "8.0_Settings";
		public const string CHEST_INFO_CARD_RARITY_AMOUNT_PREFAB = MAIN_HUB_DIR + "CardRarityAmount";
        public const string ARENA_LIST_POPUP_PREFAB = MAIN_HUB_DIR + "2.3.1_SearchArenaList";
        public const string ARENA_LIST_CELL_PREFAB = MAIN_HUB_DIR + "ArenaListCell";
        public const string ARENA_LIST_UNLOCKS_CELL_PREFAB = MAIN_HUB_DIR + "ArenaUnlocksCell";
        public const string ARENA_INFO_POPUP_PREFAB = MAIN_HUB_DIR + "2.3.2_ArenaInfo";
        public const string CHEST_CONTENTS_TOOLTIP = MAIN_HUB_DIR + "ChestContentsTooltip";
        /// <summary>
        /// Built on MAIN_HUB_TABS_DIR, it resolves to
        /// "Hail/2.0_MainHub/MainHubTabs/MainHubTab_locked".
        /// </summary>
        public const string MAINHUBTAB_LOCKED_PREFAB = MAIN_HUB_TABS_DIR + "MainHubTab_locked";

        public const string BATTLE_CONFIRM_POPUP = MAIN_HUB_DIR + "2.1.1_BattleConfirm";

		/// <summary>
		/// These two literals hold the same text MAIN_HUB_DIR plus a name would give, but they will
		/// not follow a change to UI_DIR or MAIN_HUB_DIR.
		/// </summary>
		public const string LEAGUE_PROMOTION_UNLOCKS_POPUP = "Hail/2.0_MainHub/2.0.2.1_NewTower";
		public const string FREE_CHEST_UPGRADE_POPUP = "Hail/2.0_MainHub/2.2.1.1_FreeChestUpgrade";


        //4.0 Store
        public const string STORE_SECTION_DISPLAYS_PREFABS_DIR = STORE_DIR + "SectionDisplays/";
        /// <summary>
        /// Store subfolders, for example STORE_CELL_LAYOUTS_DIR resolves to
        /// "Hail/4.0_Store/CellLayouts/".
        /// </summary>
        public const string STORE_CELL_LAYOUTS_DIR = STORE_DIR + "CellLayouts/";
        public const string STORE_CELL_BG_DIR = STORE_DIR + "CellBackgrounds/";

        public const string STORE_CELL_PREFAB = STORE_DIR + "StoreCellWidget";

        /// <summary>
        /// Like the toaster prefix, these three carry no directory and end in an underscore, so a
        /// suffix goes straight after them.
        /// </summary>
        public const string STORE_CELL_LAYOUTS_PREFIX = "pf_store_cell_layout_";
        public const string STORE_CELL_BG_PREFIX = "pf_store_cell_background_";
        public const string STORE_SECTION_DISPLAYS_PREFIX = "pf_store_display_";

        public const string UPSELL_POPUP_PREFAB = STORE_DIR + "4.3_Upsell";
        /// <summary>
        /// Resolves to "Hail/0.0_Global/GlobalPopup", the same value as GLOBAL_POPUP_PREFAB, so
        /// both constants name one asset.
        /// </summary>
        public const string STORE_CONFIRMATION_POPUP = GLOBAL_DIR + "GlobalPopup";
        public const string STORE_CHECKOUT_CURRENCY_POPUP = STORE_DIR + "4.2.1_CurrencyCheckout";
        public const string STORE_CHECKOUT_CARDS_POPUP = STORE_DIR + "4.2.2_CardCheckout";
        public const string STORE_CHECKOUT_CHEST_POPUP = STORE_DIR + "4.2.3_ChestCheckout";
        public const string STORE_CHECKOUT_BUNDLE_POPUP = STORE_DIR + "4.2.4_BundleCheckout";
        public const string STORE_CHECKOUT_GUILD_OFFER_POPUP = STORE_DIR + "4.2.4.1_GuildGiftCheckout";

		// Battle
		public const string SEARCH_OPPONENT_SCREEN_PREFAB = MAIN_HUB_TABS_DIR + "SearchForOpponents";

		/// <summary>
		/// Worked value: "Hail/1.0_Battle/1_Battle".
		/// </summary>
		public const string PRE_BATTLE_SCREEN_PREFAB = BATTLE_DIR + "1_Battle";
		public const string BATTLE_HUD_SCREEN_PREFAB = BATTLE_DIR + "HailHUD";
        public const string BATTLE_HUD_MANA_BAR_PIP_PREFAB = BATTLE_DIR + "ManaBarPip";
		public const string POST_BATTLE_SCREEN_PREFAB = BATTLE_DIR + "PostBattleScreen";

		// Battle HUD
		public const string BATTLE_AGGRO_PREFAB = BATTLE_DIR + "Indicators/AggroGroup";
		/// <summary>
		/// Built as BATTLE_DIR + "Indicators/...", which gives the same folder as the literal
		/// BATTLE_INDICATORS_DIR; for example "Hail/1.0_Battle/Indicators/DropZone".
		/// </summary>
		public const string BATTLE_DROP_ZONE_PREFAB = BATTLE_DIR + "Indicators/DropZone";
		public const string BATTLE_SPAWN_TIMER_PREFAB = BATTLE_DIR + "Indicators/SpawnTimer";

		// Battle HUD Health Bars
		public const string BATTLE_HUD_HP_BAR_UNIT_PREFAB = BATTLE_DIR + "HealthBars/HealthBarUnit";
		/// <summary>
		/// Worked value: "Hail/1.0_Battle/HealthBars/HealthBarTower".
		/// </summary>
		public const string BATTLE_HUD_HP_BAR_TOWER_PREFAB = BATTLE_DIR + "HealthBars/HealthBarTower";
		public const string BATTLE_HUD_HP_BAR_TOWER_KING = BATTLE_DIR + "HealthBars/HealthBarKingTower";

		// Battle HUD Callout Prefabs
		public const string BATTLE_HUD_CALLOUT_BASE_PREFAB = BATTLE_DIR + "BattleTextCallout";
		/// <summary>
		/// Each timed callout is its own asset under "Hail/1.0_Battle/Callouts/", for example
		/// "Hail/1.0_Battle/Callouts/Time_30secs".
		/// </summary>
		public const string BATTLE_HUD_TIME_CALLOUT_COUNTDOWN = BATTLE_DIR + "Callouts/Time_FinalCountdown";
		public const string BATTLE_HUD_TIME_CALLOUT_30 = BATTLE_DIR + "Callouts/Time_30secs";
		public const string BATTLE_HUD_TIME_MATCH_OVER = BATTLE_DIR + "Callouts/Time_MatchOver";
		public const string BATTLE_HUD_TIME_60_SEC = BATTLE_DIR + "Callouts/Time_60secs";
		public const string BATTLE_HUD_DOUBLE_ENERGY = BATTLE_DIR + "Callouts/Time_DoubleEnergy";
		public const string BATTLE_HUD_EXTRA_TIME = BATTLE_DIR + "Callouts/Time_ExtraTime";
		public const string BATTLE_HUD_SUDDEN_DEATH = BATTLE_DIR + "Callouts/Time_SuddenDeath";

		// Spawn range indicators
		public const string BATTLE_SPAWN_RANGE_INDICATOR_PREFIX = "pf_ui_indicator_";

		// End of battle prefabs
		public const string POST_BATTLE_REWARD_WIDGET_PREFAB = BATTLE_DIR + "RewardWidget";
		/// <summary>
		/// Worked value: "Hail/1.0_Battle/ConfirmRevengePopup".
		/// </summary>
		public const string POST_BATTLE_REVENGE_REQUEST_POPUP_PREFAB = BATTLE_DIR + "ConfirmRevengePopup";


        // Emotes prefabs
        public const string EMOTES_DISPLAY_CONTROLLER = EMOTES_DIR + "EmotesLayer";
        /// <summary>
        /// Built on the literal EMOTES_DIR, so these resolve to paths such as
        /// "Hail/1.0_Battle/Emotes/BtnEmoteIcon" and do not follow edits to BATTLE_DIR.
        /// </summary>
        public const string EMOTES_BUTTON_ICON = EMOTES_DIR + "BtnEmoteIcon";
        public const string EMOTES_BUTTON_TEXT = EMOTES_DIR + "BtnEmoteText";
		
		// Card prefabs
		public const string LOADOUT_SLOT_PREFAB = "LoadoutSlot";
		/// <summary>
		/// The card prefab names and the frame names below carry no directory part.
		/// </summary>
		public const string SPECTATE_CARD_SLOT_PREFAB = "SpectateCardSlot";
        public const string CARD_CHARACTER_PREFAB = "CharacterCard";
        public const string CARD_STORE_CHARACTER_PREFAB = "StoreCharacterCard";
        public const string CARD_CHARACTER_EMPTY_PREFAB = "CharacterCardSlotEmpty";

        public const string CARD_ITEM_PREFAB = "ItemCard";
		public const string CARD_TOWER_PREFAB = "TowerCard";
		public const string CARD_ABILITY_PREFAB = "AbilityCard";
        public const string CARD_ITEM_FRAME = "card_frame_item";
        public const string CARD_TOWER_FRAME = "card_frame_tower";
        public const string CARD_ABILITY_FRAME = "card_frame_ability";

        
        /// <summary>
        /// Worked value: "Hail/Cards/DeckDisplayCardCell".
        /// </summary>
        public const string DECK_DISPLAY_CARD_CELL = CARDS_DIR  + "DeckDisplayCardCell";

        // Icons
        public const string COMMON_ICONS_DIR = "Hail/CommonIcons/";
        /// <summary>
        /// Icon folders hang from the literal COMMON_ICONS_DIR, not UI_DIR; CARD_ICONS_DIR becomes
        /// "Hail/CommonIcons/CardIcons/".
        /// </summary>
        public const string CARD_ICONS_DIR = COMMON_ICONS_DIR  + "CardIcons/";
        public const string GLOBAL_ICONS_DIR = COMMON_ICONS_DIR  + "Global/";
        public const string STATS_ICONS_DIR = COMMON_ICONS_DIR  + "StatIcons/";
		public const string LEAGUE_ICONS_DIR = COMMON_ICONS_DIR  + "Leagues/";
		public const string SPRITES_DIR = COMMON_ICONS_DIR  + "Sprites/";
        public const string PVP_ICONS_DIR = COMMON_ICONS_DIR  + "PVP/";
        public const string GUILDS_ICONS_DIR = COMMON_ICONS_DIR  + "GuildIcons/";
        public const string NEWS_ICONS_DIR = COMMON_ICONS_DIR + "News/";
        public const string LEADERBOARD_ICONS_DIR = COMMON_ICONS_DIR + "Leaderboards/";
        public const string CURRENCY_ICONS_DIR= COMMON_ICONS_DIR  + "Currency/";

        /// <summary>
        /// These are name prefixes with no directory; a suffix is appended straight after each one.
        /// </summary>
        public const string CARD_ICON_PREFIX = "pf_icon_card";
        public const string GLOBAL_ICON_PREFIX = "pf_icon_global_";
        public const string STAT_ICON_PREFIX = "pf_icon_stat_";
		public const string SPRITES_PREFIX = "pf_sprite_";
		public const string GUILDS_ICON_PREFIX = "pf_guild_icon";
		
		/// <summary>
		/// Unlike the prefixes above, these are full paths, for example
		/// "Hail/CommonIcons/PVP/pf_icon_free_chest_off".
		/// </summary>
		public const string ICON_CHEST_OFF_IMAGE = PVP_ICONS_DIR + "pf_icon_free_chest_off";
        public const string ICON_CHEST_ON_IMAGE = PVP_ICONS_DIR + "pf_icon_free_chest_on";

        // Guild  Prefabs
        public const string GUILD_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildCell";
        /// <summary>
        /// Guild cells resolve under "Hail/2.0_MainHub/Guilds/", for example
        /// "Hail/2.0_MainHub/Guilds/GuildCell".
        /// </summary>
        public const string GUILD_PLAYER_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "PlayerCell";
        public const string GUILD_FRIEND_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "FriendCell";

        // Tab 2.5 
        public const string GUILD_VIEW_IN_GUILD_PREFAB = MAIN_HUB_GUILDS_DIR + "MainHubTab_Guilds";
        public const string GUILD_VIEW_NOT_IN_GUILD_PREFAB = MAIN_HUB_GUILDS_DIR + "MainHubTab_NoGuilds";

        // Tab 2.5.3
        public const string GUILD_CHAT_USER_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatBubbleUser";
        public const string GUILD_CHAT_GUILD_MEMBER_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatBubbleGuildMembers";
        public const string GUILD_CHAT_POSITIVE_NOTIFICATION_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatPositiveNotification";
        public const string GUILD_CHAT_NEGATIVE_NOTIFICATION_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatNegativeNotification";
        public const string GUILD_CHAT_DONATION_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatDonationRequest";
        public const string GUILD_CHAT_FRIENDLY_BATTLE_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatFriendlyBattleRequest";
        public const string GUILD_CHAT_JOIN_REQUEST_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatJoinRequest";
        public const string GUILD_CHAT_SHARE_REPLAY_PREFAB = MAIN_HUB_GUILDS_DIR + "ChatShare";
        /// <summary>
        /// Uses the 9.1 number inside the guilds folder:
        /// "Hail/2.0_MainHub/Guilds/9.1_ShareMessage".
        /// </summary>
        public const string GUILD_SHARE_REPLAY_MESSAGE = MAIN_HUB_GUILDS_DIR + "9.1_ShareMessage";

        //6.0 Guild Prefabs
        public const string BATTLE_RESULTS_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.1.2.2_BattleResult";
        public const string GUILD_INFO_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.6_GuildInfo";
        public const string GUILD_REQUEST_CARD_PREFAB = MAIN_HUB_GUILDS_DIR + "6.1.1_RequestCards";
        public const string GUILD_QUEST_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildQuestCell";
        public const string PLAYER_INFO_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.7_PlayerInfo";
        /// <summary>
        /// The badge and region popups share the "6.3.1_" number, but their names differ, so the
        /// two paths differ.
        /// </summary>
        public const string GUILD_BADGE_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.3.1_SelectBadge";
        public const string GUILD_LOCATION_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.3.1_SelectRegion";
        public const string GUILDS_BADGE_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildBadgeCell";
        public const string GUILDS_LOCATION_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildLocationCell";
        public const string GUILD_SETTINGS_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.6.1_GuildSettings";
        public const string GUILD_FRIENDLY_BATTLE_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.1.2.1_FriendlyBattlePopup";
        public const string GUILD_PERKS_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildPerkCell";
        public const string GUILD_PERKS_WIDGET_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildPerkWidget";
        public const string GUILD_JOIN_REQUEST_MESSAGE_PREFAB = MAIN_HUB_GUILDS_DIR + "AskToJoinMessagePopup";
        public const string PLAYER_INFO_STAT_CELL_PREFAB = MAIN_HUB_GUILDS_DIR + "PlayerInfoStatCell";
        public const string GUILD_LEVEL_UP_POPUP_PREFAB = MAIN_HUB_GUILDS_DIR + "6.8_GuildLevelUp";
        public const string GUILD_LEVEL_UP_PERK_WIDGET_PREFAB = MAIN_HUB_GUILDS_DIR + "GuildLevelUpPerkWidget";


        // Leaderboard Prefabs
        public const string ICON_LEADERBOARD_PLACE_PREFIX = LEADERBOARD_ICONS_DIR + "icon_leaderboard_place_";
        /// <summary>
        /// Worked value: "Hail/Leaderboards/LeaderboardPlayerCell".
        /// </summary>
        public const string LEADERBOARDS_CELL_USER = UI_LEADERBOARDS_DIR + "LeaderboardPlayerCell";
        public const string LEADERBOARDS_CELL_GUILD = UI_LEADERBOARDS_DIR + "LeaderboardGuildCell";
        public const string GLOBAL_LEADERBOARDS_SCREEN_PREFAB = UI_LEADERBOARDS_DIR + "9.1_Leaderboards";

        //5.0 Messaging/MOTD Prefabs
        public const string MESSAGING_POPUP_PREFAB = MESSAGING_DIR + "5.0_MOTD";
        /// <summary>
        /// Worked value: "Hail/5.0_Messaging/MOTD_NewsWidget".
        /// </summary>
        public const string NEWS_WIDGET_BASE_PREFAB = MESSAGING_DIR + "MOTD_NewsWidget";
        public const string MAILBOX_CELL_PREFAB = MESSAGING_DIR + "MailboxCell";
        public const string MAILBOX_LETTER_POPUP_PREFAB = MESSAGING_DIR + "MailboxLetterPopup";
        public const string DONATIONS_RECEIVED_NOTIFICATION_PREFAB = MESSAGING_DIR + "5.0.1_CardReceived";

		// UI FX Prefabs
		public const string UI_FX_MANAGER_PREFAB = "UIFXManager";
		public const string UI_FX_GROUP_PREFAB = UI_FX_DIR + "UIFXGroup";
		public const string UI_FX_RAW_IMAGE_PREFAB = UI_FX_DIR + "UIFXRawImage";

        // First Time Experience
        public const string FTE_DIR = "Hail/FTE/";  // hard-coded path for resources, so we gotta do literals here.
        /// <summary>
        /// Worked value: "Hail/FTE/FteDialog".
        /// </summary>
        public const string FTE_DIALOG_PREFAB = FTE_DIR + "FteDialog";
        public const string FTE_CALLOUT_PREFAB = FTE_DIR + "FTETextCallout";

        /// <summary>
        /// A composite format string: string.Format with 5 gives "&lt;color=green&gt; +
        /// 5&lt;/color&gt;", keeping the spaces around the plus.
        /// </summary>
        public const string INLINE_POSITIVE_DELTA_FORMAT = "<color=green> + {0}</color>";
        /// <summary>
        /// The escaped quotes put literal quotes into the tag; {0} takes the sprite index.
        /// </summary>
        public const string INLINE_CURRENCY_TEXT = "<sprite=\"currency\" index={0}>";
        /// <summary>
        /// The {0} text is wrapped in a fixed-width tag of 2.50em.
        /// </summary>
        public const string INLINE_MONOSPACE_TEXT_FORMAT = "<mspace=2.50em>{0}</mspace>";

        /// <summary>
        /// Formatting INLINE_CURRENCY_TEXT with INLINE_CURRENCY_HARD gives &lt;sprite="currency"
        /// index=2&gt;.
        /// </summary>
        public const int INLINE_CURRENCY_SOFT = 0;
        public const int INLINE_CURRENCY_XP = 1;
        public const int INLINE_CURRENCY_HARD = 2;
        /// <summary>
        /// The same tag as INLINE_CURRENCY_TEXT with its index written into the literal, so it has
        /// no placeholder to fill.
        /// </summary>
        public const string INLINE_ICON_TIMER = "<sprite=\"currency\" index=14>";

        /// <summary>
        /// Id prefixes are plain strings with a trailing underscore, so the rest of the id follows
        /// directly.
        /// </summary>
        public const string ID_ITEM_PREFIX_PVP_CHEST = "pvp_chest_";
        public const string ID_ITEM_PREFIX_START_CHEST = "star_chest_";

        //const keys for gameobjective data 
        public const string DATA_BATTLE_TIMER = "battle_timer";
        /// <summary>
        /// Like DATA_BATTLE_TIMER, these values are key names, not durations.
        /// </summary>
        public const string DATA_OVERTIME_START = "overtime_start";
        public const string DATA_SUDDEN_DEATH_TIMER = "sudden_death_timer";

        /// <summary>
        /// Plain numbers, not derived from one another and not ordered by position: right is 1,
        /// left is 2, central is 4.
        /// </summary>
        public const int LEFT_TOWER_OBJECTIVE_INDEX = 2;
        public const int RIGHT_TOWER_OBJECTIVE_INDEX = 1;
        public const int CENTRAL_TOWER_OBJECTIVE_INDEX = 4;


        //Store
        public const string CONVERSION_GEM_TO_ESSENCES = "currency_conversion_soft";

        // tooltips
        public const string TOOLTIP_ID_PREFIX = "tooltip_id_prefix";

        // Guilds
        public const string DATA_GUILD_CREATE_COST = "guild_create_cost";

        //PvP Leagues and Chests
        public const string LEAGUE_DATA_CHEST_LIST = "league_info_chest_list";
        /// <summary>
        /// The value is a key string, not the limit itself.
        /// </summary>
        public const string BATTLE_CURRENCY_REWARD_DAILY_LIMIT = "max_coin_reward_per_day";

        // URLS
        public const string URL_CUSTOMER_SUPPORT = "url_customer_support";
        /// <summary>
        /// Each URL constant holds a key name such as "url_terms_of_service", not an address.
        /// </summary>
        public const string URL_TERMS_OF_SERVICE = "url_terms_of_service";
        public const string URL_PRIVACY_POLICY = "url_privacy_policy";
        public const string URL_FORUMS = "url_forums";

    }
}
