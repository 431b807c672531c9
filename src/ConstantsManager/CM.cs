/*
 * Holds one static table of compile-time constants that other code reads to find assets and to
 * drive the UI. It covers resource paths for scenes, models and UI prefabs, sprite folders and
 * name stems, rich-text templates with format placeholders, integer sprite indices, animation
 * parameter and clip names, and a few limits and delays. Most path values are built by joining a
 * root directory constant with a sub-folder or asset name, so changing a root such as UI_DIR moves
 * every path built on it. No code runs here; callers read the values directly by name.
 */
namespace ConstantsManager
{
    /// <summary>
    /// Every member is public const, so C# copies each value into the calling code at compile time.
    /// After a value changes, any assembly that references it must be rebuilt, or it keeps the old
    /// value. The class declares no methods and holds no instance state. Region blocks only fold
    /// the source and play no part in lookup.
    /// </summary>
    public class CM
    {
        #region INTEGER CONSTANTS

        // First Time Battle Tentative
        public const int FTE_BATTLE_CHAPTER = 0;

        #endregion

        #region STRING CONSTANTS (file path, uri, etc)

        #region Scene Files

        /// <summary>
        /// A folder-and-asset pair joined by a slash, with no file extension. Its folder part ends
        /// in _Bundle, like ABILITY_ICONS_BUNDLE, UI_BUNDLE_PREFIX and DIALOG_PORTRAITS_DIR further
        /// down.
        /// </summary>
        public const string WORLD_MAP_SCENE = "World_Map_merged_Bundle/World_Map_merged";

        #endregion

        #region Model Files

        /// <summary>
        /// These four model paths are literal strings rooted at Gameboard/Prefabs and share no
        /// directory constant, so moving that folder means editing each one by hand.
        /// </summary>
        public const string GAME_MAP_PREFAB = "Gameboard/Prefabs/GameMap";
        public const string WORLD_MAP_PREFAB = "Gameboard/Prefabs/WorldMap";
        public const string MAP_OBJECT_PREFAB = "Gameboard/Prefabs/MapObject";
        public const string HUB_PREFAB = "Gameboard/Prefabs/HubMap";

        #endregion

        #region Prefab Paths

        #region UI Prefabs

        /// <summary>
        /// UI_DIR is the root that most UI paths below are joined onto. It and every other
        /// directory constant end in a slash, so appending a bare asset name gives a relative path.
        /// For example, UI_DIR plus MainUI gives UI/MainUI.
        /// </summary>
        public const string UI_DIR = "UI/";
        /// <summary>
        /// These sub-folders are written out in full rather than built from UI_DIR or HUD_DIR, so
        /// they do not follow a change to those roots. CALLOUT_DIR, for instance, repeats the
        /// UI/Hud/ text that HUD_DIR holds.
        /// </summary>
        public const string CALLOUT_DIR = "UI/Hud/Callouts/";
        public const string EMOTES_DIR = "UI/Hud/Emotes/";
        public const string HUD_DIR = "UI/Hud/";
        public const string WIDGETS_DIR = "UI/Widgets/";
        public const string COMMON_ICONS_DIR = "UI/CommonIcons/";

        /// <summary>
        /// Feature folders under UI_DIR carry a numeric prefix that is part of the folder name.
        /// UI_GLOBAL_DIR resolves to UI/0.0_Global/ and UI_PVP_DIR to UI/17.0_DailyPvp/. That
        /// prefix is literal text and must match the asset folder exactly.
        /// </summary>
        public const string UI_GLOBAL_DIR = UI_DIR + "0.0_Global/";
        public const string UI_RESULTS_DIR = UI_DIR + "1.0_Results/";
        public const string UI_CAMPAIGN_DIR = UI_DIR + "2.0_Campaign/";
        public const string UI_QUESTS_DIR = UI_DIR + "3.0_Quests/";
        public const string UI_ACHIEVEMENTS_DIR = UI_DIR + "4.0_Achievements/";
        public const string UI_ABILITIES_DIR = UI_DIR + "7.0_Abilities/";
        public const string UI_CHARACTER_DIR = UI_DIR + "8.0_Character/";
        public const string UI_STORE_DIR = UI_DIR + "9.0_Store/";
        public const string UI_MAILBOX_DIR = UI_DIR + "10.0_Mailbox/";
        public const string UI_INVENTORY_DIR = UI_DIR + "13.0_Inventory/";
        public const string UI_GEM_CRAFTING_DIR = UI_DIR + "15.0_Gem_Crafting/";
        public const string UI_FTUE_DIR = UI_DIR + "16.0_FTUE/";
        public const string UI_PVP_DIR = UI_DIR + "17.0_DailyPvp/";
        public const string UI_OPTIONS_DIR = UI_DIR + "18.0_Options/";
        public const string UI_GUILDS_DIR = UI_DIR + "20.0_Guilds/";
        public const string UI_LEADERBOARDS_DIR = UI_DIR + "21.0_Leaderboards/";
        public const string UI_RAINBOW_ROAD_DIR = UI_DIR + "23.0_RainbowRoad/";
        public const string UI_DAILY_REWARDS_DIR = UI_DIR + "24.0_DailyLogin/";
        public const string UI_FONT_DIR = UI_DIR + "Fonts/";
        public const string UI_ITEMCARDS_DIR = UI_DIR + "ItemCards/";
        public const string UI_FX_DIR = UI_DIR + "FX/";
        public const string UI_TOOLTIPS_DIR = UI_DIR + "Tooltips/";
        /// <summary>
        /// Nested two levels deep: UI_GUILDS_DIR plus ChatCells/ resolves to
        /// UI/20.0_Guilds/ChatCells/. The chat cell paths in the Guilds block spell out this same
        /// text by hand.
        /// </summary>
        public const string UI_CHAT_CELLS_DIR = UI_GUILDS_DIR + "ChatCells/";

        /// <summary>
        /// Resolves to UI/0.0_Global/HUBContainer. It is a different asset from HUB_PREFAB, which
        /// points at Gameboard/Prefabs/HubMap.
        /// </summary>
        public const string NEW_HUB_PREFAB = UI_GLOBAL_DIR + "HUBContainer";

        #endregion Prefabs

        #region Sprites

        // Ribbons
        public const string RIBBON_ICONS_DIR = COMMON_ICONS_DIR + "Ribbon/";

        // Card Icons
        public const string CARD_DIR = COMMON_ICONS_DIR + "Card/";

        // Currency Icons
        public const string CURRENCY_DIR = COMMON_ICONS_DIR + "Currency/";

        // Gem Icons
        public const string GEM_ICONS_DIR = COMMON_ICONS_DIR + "Gems/";

        // Map Icons
        public const string MAP_ICONS_DIR = COMMON_ICONS_DIR + "MapIcons/";

        // Portrait Icons
        public const string PORTRAITS_DIR = COMMON_ICONS_DIR + "Portraits/";

        // Potion Icons
        public const string POTIONS_ICONS_DIR = COMMON_ICONS_DIR + "Potions/";

        // Recipe Icons
        public const string RECIPES_ICONS_DIR = COMMON_ICONS_DIR + "Recipes/";

        // Stat Icons
        public const string STAT_ICONS_DIR = COMMON_ICONS_DIR + "Stats/";

        // Skin Icons
        public const string SKINS_ICONS_DIR = COMMON_ICONS_DIR + "Skins/";

        // Characters
        public const string CHARACTER_ICONS_DIR = COMMON_ICONS_DIR + "Characters/";

        // Gacha
        public const string GACHA_ICONS_DIR = COMMON_ICONS_DIR + "Gacha/";

        // Quest Icons
        public const string QUEST_ICONS_DIR = COMMON_ICONS_DIR + "Quests/";

        // Win Lose Icons
        public const string WIN_LOSE_ICONS_DIR = COMMON_ICONS_DIR + "WinLose/";

        // Leaderboard Icons
        public const string LEADERBOARD_ICONS_DIR = COMMON_ICONS_DIR + "LeaderboardIcons/";

        // PVP Icons
        public const string PVP_ICONS_DIR = COMMON_ICONS_DIR + "PVP/";

        // Default
        public const string RARITY_DEFAULT = "rarity_01";

        // prefixing
        public const string ICON_PREFIX = "icon_";

        /// <summary>
        /// Name stems with no directory, which a caller completes with an id and joins to a sprite
        /// folder. ICON_PREFIX is reused further down to build the league and guild stems; for
        /// example, ICON_PREFIX plus league_ gives icon_league_.
        /// </summary>
        public const string BANNER_PREFIX = "banner_";

        /// <summary>
        /// Ends in a zero, so appending a one-digit rarity gives a two-digit name. RARITY_PREFIX
        /// plus 1 gives rarity_01, equal to RARITY_DEFAULT, and plus CARD_LEGENDARY_RARITY (5)
        /// gives rarity_05. A number of 10 or more would give rarity_010, a form no constant here
        /// uses.
        /// </summary>
        public const string RARITY_PREFIX = "rarity_0";

        /// <summary>
        /// CARD_BG is an open stem ending in an underscore that a caller completes.
        /// CARD_BUTTON_FRAME, by contrast, is a complete sprite name, so nothing should be appended
        /// to it.
        /// </summary>
        public const string CARD_BG = "card_bg_";
        public const string CARD_BUTTON_FRAME = "card_button_frame";       
        
        // Ability Icons
        public const string ABILITY_ICONS_BUNDLE = "AbilityIcons_Bundle/";

        // Avatar Icons
        public const string PROFILE_ICON_PREFIX = "icon_profile_";
        /// <summary>
        /// PROFILE_ICON_PREFIX and LEVELUP_ICON_PREFIX are bare name stems with no directory, to be
        /// completed with an identifier.
        /// </summary>
        public const string LEVELUP_ICON_PREFIX = "levelup_";

        // Property Icons
        public const string PROPERTY_ICONS_BUNDLE = "UI_Bundle/PropertyIcons/";

        // Misc
        public const string UI_BUNDLE_PREFIX = "UI_Bundle/";

        /// <summary>
        /// A bundle-style folder written as a literal, not derived from UI_DIR or COMMON_ICONS_DIR,
        /// so UI path changes leave it alone. PROPERTY_ICONS_BUNDLE above likewise repeats the
        /// UI_Bundle/ text of UI_BUNDLE_PREFIX rather than referencing it.
        /// </summary>
        public const string DIALOG_PORTRAITS_DIR = "Dialog_Bundle/Portraits/";

        /// <summary>
        /// CARD_BAR_SPRITE_PREFIX is a plain card_bar_ stem. CARD_BAR_ARROW_SPRITE_PREFIX starts
        /// with the same icon_ text as ICON_PREFIX but is written literally. The leaderboard place
        /// stem below repeats LEADERBOARD_ICONS_DIR's text in full, so appending 1 gives
        /// UI/CommonIcons/LeaderboardIcons/icon_leaderboard_place_1.
        /// </summary>
        public const string CARD_BAR_SPRITE_PREFIX = "card_bar_";
        public const string CARD_BAR_ARROW_SPRITE_PREFIX = "icon_arrow_upgrade_";

        // Sprites for PVP leaderboard medals
        public const string ICON_LEADERBOARD_PLACE_PREFIX = "UI/CommonIcons/LeaderboardIcons/icon_leaderboard_place_";


        // Inline Sprite String Indexing

        public const string ICON_CURRENCY_HARD_SUFFIX = "hc";
        /// <summary>
        /// These suffixes, together with the hard-currency one above, are short name keys rather
        /// than paths or indices; energy is the only full word among them. They are separate from
        /// the integer INLINE_CURRENCY_* values declared later, which pick sprites by position
        /// instead of by name.
        /// </summary>
        public const string ICON_CURRENCY_SOFT_SUFFIX = "sc";
        public const string ICON_CURRENCY_PRISM_SUFFIX = "pc";
        public const string ICON_CURRENCY_PVE_SUFFIX = "energy";

        #region TMP Sprite Icon Atlases

        // Combat Status Effects
        public const string INLINE_STATUS_PREFAB = "icons_callout";

        /// <summary>
        /// Sprite asset names spliced into the inline status templates below. The bonus name is the
        /// plain name plus _bonus.
        /// </summary>
        public const string INLINE_STATUS_BONUS_PREFAB = "icons_callout_bonus";
        #endregion

        #region Strings

        /// <summary>
        /// Composite format strings fixed at compile time: the atlas name is spliced in and {0} is
        /// left open for the sprite index. Formatting INLINE_STATUS_TEXT with 3 gives
        /// &lt;sprite="icons_callout" index=3&gt;. The escaped quotes around the name appear
        /// literally in the result.
        /// </summary>
        public const string INLINE_STATUS_TEXT = "<sprite=\"" + INLINE_STATUS_PREFAB + "\" index={0}>";
        public const string INLINE_STATUS_BONUS_TEXT = "<sprite=\"" + INLINE_STATUS_BONUS_PREFAB + "\" index={0}>";

        /// <summary>
        /// Unlike the two status templates, this one hard-codes the atlas name currency. Passing
        /// INLINE_CURRENCY_HARD (2) as {0} gives &lt;sprite="currency" index=2&gt;.
        /// </summary>
        public const string INLINE_CURRENCY_TEXT = "<sprite=\"currency\" index={0}>";

        #endregion

        /// <summary>
        /// Takes three arguments in order: font asset name, material name, and the text to wrap.
        /// With INLINE_RARITY_FONT_NAME, INLINE_RARITY_MAT_PREFIX plus rarity_02, and the text "
        /// +5", it yields exactly what INLINE_POSITIVE_DELTA_FORMAT gives when its {0} is 5.
        /// </summary>
        public const string INLINE_FONT_TEXT = "<font=\"{0}\" material=\"{1}\">{2}</font>";

        /// <summary>
        /// A font asset name that includes a space. When passed as {0} of INLINE_FONT_TEXT, it must
        /// match the font asset name exactly, spaces and case included.
        /// </summary>
        public const string INLINE_RARITY_FONT_NAME = "CHAPARRALPRO-BOLD SDF";

        /// <summary>
        /// Joined with a rarity name to form a material name: this prefix plus RARITY_PREFIX plus 2
        /// gives CHAPARRALPRO-rarity_02. The two delta formats near the integer constants spell out
        /// the same font and material text instead of using these constants, so renaming either
        /// value here does not update them.
        /// </summary>
        public const string INLINE_RARITY_MAT_PREFIX = "CHAPARRALPRO-";
        #endregion Sprites

        #region BATTLE

        // Emote Callout Battle State
        public const string WIN_CALLOUT_PREFAB = "BattleEndWin";

        /// <summary>
        /// The win and lose callouts are bare prefab names with no directory, unlike the UI paths
        /// above. Any folder is not part of the value.
        /// </summary>
        public const string LOSE_CALLOUT_PREFAB = "BattleEndLose";

        // 3D World Models and FX Prefabs
        public const string PLAYER_RETICLE_PREFAB = "PlayerTargetUI3D";

        //3D Models Prefab
        public const string STATUS_EFFECT_CARD_ICON_PREFAB = "StatusEffectCardIcon"; // 3D Model

        /// <summary>
        /// Several battle prefabs here are bare names with no folder, marked in their trailing
        /// comments as 3D models. They are distinct assets from the Card_ and Button_ paths under
        /// UI_ABILITIES_DIR further down.
        /// </summary>
        public const string CARD_VIEW_PREFAB = "AbilityCardView"; // 3D Model
        public const string CARD_VIEW_BUTTON_PREFAB = "AbilityCardButton"; // 3D Model
        public const string CARD_VIEW_BOOK_PREFAB = "AbilityCardBookView"; // 3D Model

        // Target Tray

        public const string ABILITY_BUTTON_TRAY_PREFAB = "AbilityTrayButton"; // 3D Model

        // Ability Cards
        public const string CARD_VIEW_ABILITY = UI_ABILITIES_DIR + "Card_Ability";
        /// <summary>
        /// These resolve under UI/7.0_Abilities/; for example, CARD_VIEW_COMPANION becomes
        /// UI/7.0_Abilities/Card_Companion. The ability and companion variants differ only in the
        /// last segment.
        /// </summary>
        public const string CARD_VIEW_COMPANION = UI_ABILITIES_DIR + "Card_Companion";

        public const string BUTTON_VIEW_ABILITY = UI_ABILITIES_DIR + "Button_Ability";
        public const string BUTTON_VIEW_COMPANION = UI_ABILITIES_DIR + "Button_Companion";

        /// <summary>
        /// Lives in the global folder rather than the abilities one, resolving to
        /// UI/0.0_Global/Card_Hero.
        /// </summary>
        public const string CARD_HERO = UI_GLOBAL_DIR + "Card_Hero";

        /// <summary>
        /// Three bare tooltip names with no directory. The path-based tooltip views sit in the
        /// TOOLTIPS block under UI_GLOBAL_DIR and UI_ITEMCARDS_DIR.
        /// </summary>
        public const string TOOLTIP_CONTROLLER_PREFAB = "TooltipController";
        public const string TOOLTIP_PREFAB = "Tooltip";
        public const string TOOLTIP_ITEM_PREFAB = "TooltipItem";

        #endregion BATTLE

        #region LOADING VIEW

        /// <summary>
        /// Resolves to UI/MainUI, directly under the UI root rather than inside a numbered feature
        /// folder.
        /// </summary>
        public const string MAIN_UI_PREFAB = UI_DIR + "MainUI";

        /// <summary>
        /// Uses a literal Windows/ sub-folder under UI/ that no other constant here shares, giving
        /// UI/Windows/GenericPopupDialogue.
        /// </summary>
        public const string GENERIC_ALERT_PREFAB = UI_DIR + "Windows/GenericPopupDialogue";

        /// <summary>
        /// Every path in this block is UI_DIR plus a literal LoadingView/ folder that has no
        /// constant of its own, so moving that folder means editing each line here.
        /// </summary>
        public const string DEFAULT_LOADING_PREFAB = UI_DIR + "LoadingView/LoadingView";
        public const string FADER_PREFAB = UI_DIR + "LoadingView/FaderView";
        public const string CENTER_THROBBER_PREFAB = UI_DIR + "LoadingView/CenterThrobber";
        public const string CORNER_THROBBER_PREFAB = UI_DIR + "LoadingView/CornerThrobber";
        public const string INVISIBLE_THROBBER_PREFAB = UI_DIR + "LoadingView/InvisibleThrobber";
        /// <summary>
        /// The four PVP throbber variants differ only in asset name; each resolves like
        /// UI/LoadingView/PVPWaitingThrobber.
        /// </summary>
        public const string PVP_WAITING_THROBBER_PREFAB = UI_DIR + "LoadingView/PVPWaitingThrobber";
        public const string PVP_RECONNECT_THROBBER_PREFAB = UI_DIR + "LoadingView/PVPReconnectingThrobber";
        public const string PVP_OPP_LEFT_THROBBER_PREFAB = UI_DIR + "LoadingView/PVPOpponentLeftThrobber";
        public const string PVP_OPP_ENTERED_THROBBER_PREFAB = UI_DIR + "LoadingView/PVPOpponentEnteredThrobber";
        public const string CONNECTION_CORNER_THROBBER_PREFAB = UI_DIR + "LoadingView/ConnectionCornerThrobber";
        public const string VERBOSE_SLOW_CONNECTION_PREFAB = UI_DIR + "LoadingView/VerboseSlowConnection";
        /// <summary>
        /// INPUT_BLOCKER_PREFAB and THROBBER_INPUT_BLOCKER_PREFAB are separate assets in the same
        /// folder, not one asset with two names.
        /// </summary>
        public const string INPUT_BLOCKER_PREFAB = UI_DIR + "LoadingView/InputBlocker";
        public const string THROBBER_INPUT_BLOCKER_PREFAB = UI_DIR + "LoadingView/ThrobberInputBlocker";

        #endregion LOADING VIEW

        #region DIALOG - HUD- Callouts

        // Damage Label
        public const string DAMAGE_PREFAB = "DamageText";
        /// <summary>
        /// The callout label names are bare prefab names with no folder. RIBBON_PREFAB and
        /// PROPERTY_PREFAB below differ: they are built on HUD_DIR, giving UI/Hud/TurnRibbon and
        /// UI/Hud/StatusProperty.
        /// </summary>
        public const string HEAL_PREFAB = "HealText";
        public const string ARMOR_PREFAB = "ArmorText";

        // Critical Hit Label
        public const string CRIT_PREFAB = "CriticalHitText";

        // Energy
        public const string BUFF_PREFAB = "BuffText";
        public const string STATUS_PREFAB = "StatusText";
        public const string BONUS_PREFAB = "BonusText";
        public const string MANATEXT_PREFAB = "ManaText";

        // Ability Messages
        public const string COMMONTEXT_PREFAB = "CommonText";

        // Dodge
        public const string DODGETEXT_PREFAB = "DodgeText";

        /// <summary>
        /// WAVE_START_PREFAB and RAINBOW_START_PREFAB are also bare names with no directory part.
        /// </summary>
        public const string WAVE_START_PREFAB = "WaveStart";

        public const string RAINBOW_START_PREFAB = "RainbowStart";

        // Turn Indicator
        public const string RIBBON_PREFAB = HUD_DIR + "TurnRibbon"; // HUD Overlay

        // Status Effect
        public const string PROPERTY_PREFAB = HUD_DIR + "StatusProperty"; // HUD Overlay

        /// <summary>
        /// Resolves to UI/DialogContainer at the UI root. It is separate from FTE_DIALOG_PREFAB,
        /// which lives in the FTUE folder.
        /// </summary>
        public const string DIALOG_PREFAB = UI_DIR + "DialogContainer";

        #endregion DIALOG - HUD- Callouts

        #region Main UI - Global Prefabs

        /// <summary>
        /// The global bar paths resolve under UI/0.0_Global/. The _v2 at the end of the top bar
        /// value is part of the asset name.
        /// </summary>
        public const string GLOBAL_TOP_BAR_PREFAB = UI_GLOBAL_DIR + "GlobalTopBar_v2";
        public const string WORLD_SIDE_BAR_PREFAB = UI_GLOBAL_DIR + "WorldHUDSidebar";
        public const string WORLD_BOTTOM_BAR_PREFAB = UI_GLOBAL_DIR + "WorldHUDFooter";
        public const string FX_ORIGIN_CENTER = UI_GLOBAL_DIR + "FXOriginCenter";

        /// <summary>
        /// HUD paths join HUD_DIR with asset names that include numeric prefixes and version
        /// suffixes; BATTLE_HUD_PREFAB becomes UI/Hud/1.2.1_Battle_HUD_v9. The battle and PVP HUDs
        /// carry different version numbers, so each must be updated on its own.
        /// </summary>
        public const string BATTLE_HUD_PREFAB = HUD_DIR + "1.2.1_Battle_HUD_v9";
        public const string HAIL_HUD_PREFAB = HUD_DIR + "HailHUD";
        public const string PVP_BATTLE_HUD_PREFAB = HUD_DIR + "1.2.1_PVPBattle_HUD_v10";
        public const string ABILITY_BATTLE_BUTTON_PREFAB = HUD_DIR + "AbilityBattleButton";
        public const string SPECIAL_BAR_PIP_PREFAB = HUD_DIR + "SpecialBarPip";
        public const string MANA_BAR_PIP_PREFAB = HUD_DIR + "ManaPip";
        /// <summary>
        /// HUD_EMPTY_SLOT_PREFAB resolves to UI/Hud/EmptySlot. ABILITY_LOADOUT_EMPTY_SLOT_PREFAB
        /// has the same final name but a different folder.
        /// </summary>
        public const string HUD_EMPTY_SLOT_PREFAB = HUD_DIR + "EmptySlot";
        public const string ENEMY_BAR_PREFAB = HUD_DIR + "EnemyBarInfo_v8";
        public const string TURN_ANIM_PREFAB = HUD_DIR + "17.4_TurnAnim";

        // Emotes
        public const string EMOTES_EXPRESSION_BUTTON_PREFAB = EMOTES_DIR + "ExpressionButton";

        /// <summary>
        /// Both emote buttons resolve under UI/Hud/Emotes/, because EMOTES_DIR is written out in
        /// full.
        /// </summary>
        public const string EMOTES_TEXT_BUTTON_PREFAB = EMOTES_DIR + "TextButton";

        #region STORE

        /// <summary>
        /// This STORE block mixes roots: the inventory entries use UI_INVENTORY_DIR
        /// (UI/13.0_Inventory/), while the rest use UI_STORE_DIR. A second STORE block further down
        /// adds more store screens under the same store folder.
        /// </summary>
        public const string INVENTORY_PREFAB = UI_INVENTORY_DIR + "13_InventoryScreen";
        public const string INVENTORY_SELL_POPUP_PREFAB = UI_INVENTORY_DIR + "13.4_InventorySellPopup";
        public const string GACHA_CONFIRMATION_POPUP_SCREEN = UI_STORE_DIR + "9.5.2.6_GachaConfirmation";
        public const string GACHA_BUNDLE_CELL_PREFAB = UI_STORE_DIR + "GachaBundleCell";
        public const string GACHA_FREE_CELL_PREFAB = UI_STORE_DIR + "GachaFreeCell";
        public const string STORE_SUBSCRIPTION_INFO_PREFAB = UI_STORE_DIR + "9.5.2.5_SubscriptionInfo";
        public const string STORE_BUNDLE_INFO_PREFAB = UI_STORE_DIR + "9.5.2.1_BundleInfo";
        public const string STORE_BUNDLE_CELL_PREFAB = UI_STORE_DIR + "BundleCell";
        public const string STORE_ITEM_INFO_PREFAB = UI_STORE_DIR + "9.5.2.2_ItemInfo";
        public const string DAILY_MESSAGE_SCREEN = UI_STORE_DIR + "22.1_MessageOfTheDay";
        public const string TOGGLE_PIP_PREFAB = UI_STORE_DIR + "PipGroup";
        #endregion

        #region RESULTS

        /// <summary>
        /// Results paths resolve under UI/1.0_Results/. BATTLE_RESULTS_PREFAB and
        /// BATTLE_RESULTS_LOSE_PREFAB differ only by a lowercase lose suffix, and that case is part
        /// of the value.
        /// </summary>
        public const string BATTLE_REVIVE_PREFAB = UI_RESULTS_DIR + "1.6_Revive";
        public const string BATTLE_RESULTS_PREFAB = UI_RESULTS_DIR + "1_PostBattleResults";
        public const string BATTLE_RESULTS_LOSE_PREFAB = UI_RESULTS_DIR + "1_PostBattleResultslose";
        public const string PLAYER_LEVEL_UP_PREFAB = UI_RESULTS_DIR + "0.3_TeamLevelUp";
        public const string CHARACTERS_STATS_UP_PREFAB = UI_RESULTS_DIR + "0.6_PlayerStatsUp";
        public const string CHARACTER_LEVEL_UP_PREFAB = UI_RESULTS_DIR + "1_CharacterLevelUpNew";
        public const string ENEMY_INFO_POPUP_PREFAB = UI_RESULTS_DIR + "1.3.1_EnemyInfo";
        public const string INFO_STATUS_CELL_PREFAB = UI_RESULTS_DIR + "StatusEffectCell";
        public const string CHARACTER_STATS_UP_WIDGET_PREFAB = UI_RESULTS_DIR + "PlayerStatsUpWidget";

        #endregion RESULTS

        #region CAMPAIGN

        // Node
        public const string GATE_UNLOCK_PREFAB = UI_CAMPAIGN_DIR + "2.2.3_GateLock";

        /// <summary>
        /// Campaign node popups share the 2.2.5_ prefix; NODE_POPUP_PREFAB, for example, resolves
        /// to UI/2.0_Campaign/2.2.5_BattleNode_1.
        /// </summary>
        public const string TREASURE_SUMMARY_PREFAB = UI_CAMPAIGN_DIR + "2.2.4.2_TreasureSummary";
        public const string NODE_POPUP_PREFAB = UI_CAMPAIGN_DIR + "2.2.5_BattleNode_1";
        public const string MIGHT_TOO_LOW_PREFAB = UI_CAMPAIGN_DIR + "2.2.5_MightTooLow";
        public const string NODE_HERO_POPUP_PREFAB = UI_CAMPAIGN_DIR + "2.2.5_SelectHero";
        public const string STAR_INFO_POPUP_PREFAB = UI_CAMPAIGN_DIR + "2.2.5_StarInfoPopup";
        public const string NODE_CHARACTER_BUTTON_PREFAB = UI_CAMPAIGN_DIR + "CampaignSelectCharacterButton";
        public const string TREASURE_SUMMARY_WIDGET_PREFAB = UI_CAMPAIGN_DIR + "TreasureSummaryWidget";

        // Chapter
        public const string CHAPTER_UNAVAILABLE_PREFAB = UI_CAMPAIGN_DIR + "2.2.8_AreaLocked";

        #endregion CAMPAIGN

        #region QUESTS
        /// <summary>
        /// Resolves to UI/3.0_Quests/3_BookOfRecords. The other quest entries share the same
        /// folder.
        /// </summary>
        public const string BOOK_OF_RECORDS_PREFAB = UI_QUESTS_DIR + "3_BookOfRecords";

        public const string QUEST_HUD_PREFAB = UI_QUESTS_DIR + "3.1_Quest";
        public const string QUEST_BOOK_LAYOUT_PREFAB = UI_QUESTS_DIR + "QuestLayout";
        public const string QUEST_CELL_PREFAB = UI_QUESTS_DIR + "QuestCell";
        #endregion QUESTS

        #region ACHIEVEMENTS
        /// <summary>
        /// Achievement paths resolve under UI/4.0_Achievements/, for instance
        /// UI/4.0_Achievements/4.3_AchievementsUnlockedPopup.
        /// </summary>
        public const string ACHIEVEMENTS_UNLOCKED_PREFAB = UI_ACHIEVEMENTS_DIR + "4.3_AchievementsUnlockedPopup";

        public const string ACHIEVEMENTS_HUD_PREFAB = UI_ACHIEVEMENTS_DIR + "4_Achievements";
        public const string ACHIEVEMENTS_BOOK_LAYOUT_PREFAB = UI_ACHIEVEMENTS_DIR + "AchievementsLayout";
        public const string ACHIEVEMENT_CELL_PREFAB = UI_ACHIEVEMENTS_DIR + "AchievementCell";
        #endregion ACHIEVEMENTS

        #region ABILITIES

        /// <summary>
        /// The two loadout variants are separate assets whose values differ only by a trailing 43
        /// on the asset name.
        /// </summary>
        public const string ABILITY_LOADOUT_PREFAB = UI_ABILITIES_DIR + "7.1.1_AbilityLoadout";
        public const string ABILITY_LOADOUT_PREFAB_4_3 = UI_ABILITIES_DIR + "7.1.1_AbilityLoadout43";
        public const string ABILITIES_BOOK_LAYOUT_PREFAB = UI_ABILITIES_DIR + "AbilitiesLayout";


        // Abilities
        public const string ABILITY_CARD_POPUP_PREFAB = UI_ABILITIES_DIR + "7.3.1_CardView";

        // Companion
        public const string COMPANION_CARD_POPUP_PREFAB = UI_ABILITIES_DIR + "17.3.3_CompanionCardView";

        /// <summary>
        /// ABILITY_LOADOUT_EMPTY_SLOT_PREFAB below ends in EmptySlot, like HUD_EMPTY_SLOT_PREFAB,
        /// but resolves to UI/7.0_Abilities/EmptySlot rather than UI/Hud/EmptySlot.
        /// </summary>
        public const string ABILITY_LOADOUT_CHARACTER_BUTTON_PREFAB = UI_ABILITIES_DIR + "ButtonCharacterImage";
        // UI Lanyards
        public const string ABILITY_LOADOUT_EMPTY_SLOT_PREFAB = UI_ABILITIES_DIR + "EmptySlot";

        public const string ABILITY_LOADOUT_LOCKED_SLOT_PREFAB = UI_ABILITIES_DIR + "LockedSlot";

        /// <summary>
        /// LOCKED_SLOT_NO_LEVEL_PREFAB and ABILITY_LOADOUT_LOCKED_SLOT_PREFAB are different assets
        /// in the same abilities folder.
        /// </summary>
        public const string LOCKED_SLOT_NO_LEVEL_PREFAB = UI_ABILITIES_DIR + "LockedSlotNoLevel";

        public const string ABILITY_CELL_WIDGET_PREFAB = UI_ABILITIES_DIR + "AbilityCellWidget";

        public const string ABILITY_LOCATION_WIDGET_PREFAB = UI_ABILITIES_DIR + "AbilityLocationWidget";

        // Companion
        public const string COMPANION_ABILITY_CELL_PREFAB = UI_ABILITIES_DIR + "CompanionAbilityCell";

        #endregion ABILITIES

        #region CHARACTER

        public const string CHARACTER_MANAGEMENT_PREFAB = UI_CHARACTER_DIR + "8.2_CharacterManagementMain";
        public const string CHARACTER_MANAGEMENT_INFO_PREFAB = UI_CHARACTER_DIR + "8.3.1_CharacterInfo";
        public const string CHARACTER_MANAGEMENT_SKILLS_PREFAB = UI_CHARACTER_DIR + "8.3.2_SkillPoints";
        public const string CHARACTER_MANAGEMENT_EVOLVE_PREFAB = UI_CHARACTER_DIR + "8.3.3_EvolveCharacters";
        public const string CHARACTER_MANAGEMENT_GEM_EQUIPPING_PREFAB = UI_CHARACTER_DIR + "8.3.4.1_GemEquipping";
        public const string CHARACTER_MANAGEMENT_SELECT_GEM_PREFAB = UI_CHARACTER_DIR + "8.3.4.2_SelectGem";
        public const string CHARACTER_MANAGEMENT_REMOVE_GEM_PREFAB = UI_CHARACTER_DIR + "8.3.4.3_RemoveGem";
        public const string CHARACTER_MANAGEMENT_SKINS_PREFAB = UI_CHARACTER_DIR + "8.3.4_Skins";
        public const string CHARACTER_MANAGEMENT_SELECT_BUTTON_PREFAB = UI_CHARACTER_DIR + "CharacterManagementCharacterButton";

        // 3D Models Components
        public const string CHARACTER_EVO_ICON_PREFAB = UI_CHARACTER_DIR + "IconEvo";

        public const string CHARACTER_GEM_SLOT_PREFAB = UI_CHARACTER_DIR + "BtnGemSlot";

        public const string CHARACTER_SELECT_GEM_CELL_PREFAB = UI_CHARACTER_DIR + "SelectGemCell";

        public const string CHARACTER_SKIN_CELL_PREFAB = UI_CHARACTER_DIR + "SkinCell";

        public const string CHARACTER_SKILL_CELL_PREFAB = UI_CHARACTER_DIR + "SkillCell";

        /// <summary>
        /// Potion selection lives in the character folder: UI/8.0_Character/8.4_SelectPotion and
        /// its PotionSelectCell.
        /// </summary>
        public const string SELECT_POTION_SCREEN_PREFAB = UI_CHARACTER_DIR + "8.4_SelectPotion";

        public const string SELECT_POTION_CELL_PREFAB = UI_CHARACTER_DIR + "PotionSelectCell";

        // CHARACTER INFO 3D
        public const string CHARACTER_VIEW_CONTROLLER_PREFAB = UI_CHARACTER_DIR + "CharacterViewController";

        // Stats / Attributes
        public const string STATS_INFO_POPUP_PREFAB = UI_CHARACTER_DIR + "AttributesPopup";
        public const string STATS_INFO_POPUP_CELL_PREFAB = UI_CHARACTER_DIR + "AttributesCell";

        /// <summary>
        /// Uses the 0.3_ prefix in the character folder. PLAYER_LEVEL_UP_PREFAB uses the same
        /// prefix, but under UI/1.0_Results/.
        /// </summary>
        public const string CHARACTER_EVO_UP_PREFAB = UI_CHARACTER_DIR + "0.3_EvoSummary";

        #endregion CHARACTER

        #region STORE

        /// <summary>
        /// A second STORE block with the same UI_STORE_DIR root as the first. GACHA_SUMMON_PREFAB
        /// and NEW_GACHA_SUMMON_PREFAB are separate assets whose names differ only by the 02
        /// suffix.
        /// </summary>
        public const string STORE_SCREEN_PREFAB = UI_STORE_DIR + "9.2_Store";
        public const string GACHA_SCREEN_PREFAB = UI_STORE_DIR + "9.1_Gacha";
        public const string GACHA_SUMMON_PREFAB = UI_STORE_DIR + "9.1.1_GachaSummon";
        public const string NEW_GACHA_SUMMON_PREFAB = UI_STORE_DIR + "9.1.1_GachaSummon02";
        public const string GACHA_INFO_PREFAB = UI_STORE_DIR + "9.1.2_GachaInfo";
        public const string STORE_GENERIC_CHECKOUT = UI_STORE_DIR + "9.5.2.4_GenericCheckout";
        public const string TREASURE_OPENING_PREFAB = UI_STORE_DIR + "9.3_TreasureOpening";
        public const string UPSELL_POPUP_PREFAB = UI_STORE_DIR + "9.5.3_Upsell";
        public const string UPSELL_ENERGY_POPUP_PREFAB = UI_STORE_DIR + "9.5.3.5_EnergyUpsell";
        public const string POPUP_CONFIRMATION = UI_STORE_DIR + "9.5.3.3_PurchaseConfirmed";

        // Store Widget
        public const string GACHA_WIDGET_PREFAB = UI_STORE_DIR + "GachaWidget";

        public const string DAILY_WIDGET_PREFAB = UI_STORE_DIR + "StoreDailyWidget";

        #endregion

        #region OPTIONS
        /// <summary>
        /// Options screens resolve under UI/18.0_Options/, e.g. UI/18.0_Options/18.1_Options.
        /// </summary>
        public const string OPTIONS_PREFAB = UI_OPTIONS_DIR + "18.1_Options";
        public const string BATTLE_OPTIONS_PREFAB = UI_OPTIONS_DIR + "18.2_HUDOptions";

        #endregion OPTIONS

        #region MAILBOX

        /// <summary>
        /// Mailbox paths resolve under UI/10.0_Mailbox/; the plain letter and the letter with
        /// rewards are distinct assets.
        /// </summary>
        public const string MAILBOX_PREFAB = UI_MAILBOX_DIR + "10_Mailbox";
        public const string MAILBOX_MESSAGE_PREFAB = UI_MAILBOX_DIR + "10.2_Letter";
        public const string MAILBOX_MESSAGE_GIFT_PREFAB = UI_MAILBOX_DIR + "10.3_LetterWithRewards";

        // Widget and Icons
        public const string MAILBOX_WIDGET_PREFAB = UI_MAILBOX_DIR + "MailboxWidget";
        /// <summary>
        /// These two icon paths use UI_DIR plus a literal CommonIcons/Quests/ folder, which matches
        /// QUEST_ICONS_DIR's text. They do not follow a change to COMMON_ICONS_DIR.
        /// </summary>
        public const string ICON_MAILBOX_GIFT = UI_DIR + "CommonIcons/Quests/icon_quests_gift";
        public const string ICON_MAILBOX_LETTER = UI_DIR + "CommonIcons/Quests/icon_quests_mail";
        #endregion MAILBOX

        #region GUILDS
        /// <summary>
        /// The character select button and popup resolve under UI/20.0_Guilds/.
        /// </summary>
        public const string SELECT_CHARACTER_BUTTON_PREFAB = UI_GUILDS_DIR + "SelectCharacterButton";

        public const string SELECT_CHARACTER_POPUP_PREFAB = UI_GUILDS_DIR + "20.4.2_FriendlyBattleCharacterSelect";
        #endregion GUILDS

        #region CRAFTING
        /// <summary>
        /// Crafting paths resolve under UI/15.0_Gem_Crafting/, e.g.
        /// UI/15.0_Gem_Crafting/15.1_CraftGems.
        /// </summary>
        public const string GEM_CRAFTING_PREFAB = UI_GEM_CRAFTING_DIR + "15.1_CraftGems";
        public const string GEM_MENU_BUTTON_PREFAB = UI_GEM_CRAFTING_DIR + "BtnGemMenu";
        public const string GEM_CRAFT_CELL_PREFAB = UI_GEM_CRAFTING_DIR + "GemCraftCell";
        #endregion CRAFTING

        #region PVP - Daily Battles

        // Daily Battles
        public const string PVP_LOCKED_POPUP_PREFAB = UI_PVP_DIR + "17.0.2_PVPLocked";

        // Screens
        public const string PVP_MAIN_SCREEN_PREFAB = UI_PVP_DIR + "17.1_PVPMain";
        /// <summary>
        /// PVP screen paths resolve under UI/17.0_DailyPvp/. PVP_FORFEIT_PREFAB has a dot,
        /// 17.4.1.PVPForfeit, where its neighbours have an underscore after the number; the value
        /// is used exactly as written.
        /// </summary>
        public const string PVP_SEARCH_OPPONENT_SCREEN_PREFAB = UI_PVP_DIR + "17.4_SearchOpponent";
        public const string PVP_POST_BATTLE_SCREEN_PREFAB = UI_PVP_DIR + "17.4.2_PostBattle";
        public const string PVP_VS_SCREEN_PREFAB = UI_PVP_DIR + "17.4.1_PreBattle";
        public const string PVP_SELECT_CHARACTER = UI_PVP_DIR + "17.3.1_PVPSelectCharacter";
        public const string PVP_LEAGUE_INFO_SCREEN_PREFAB = UI_PVP_DIR + "17.6_Leagues";
        public const string PVP_LEAGUE_INFO_POPUP_PREFAB = UI_PVP_DIR + "17.6.1_LeagueInfoPopup";
        public const string PVP_LEAGUE_BANNER_INFO_PREFAB = UI_PVP_DIR + "LeagueBannerInfo";
        public const string PVP_FORFEIT_PREFAB = UI_PVP_DIR + "17.4.1.PVPForfeit";

        // Sprites
        public const string PVP_LEAGUE_ICONS_DIR = UI_DIR + "CommonIcons/LeagueIcons/";
        /// <summary>
        /// Built from ICON_PREFIX, giving icon_league_. PVP_LEAGUE_ICONS_DIR above uses UI_DIR plus
        /// a literal CommonIcons/LeagueIcons/ folder, not COMMON_ICONS_DIR.
        /// </summary>
        public const string PVP_LEAGUE_ICON_PREFIX = ICON_PREFIX + "league_";
        /// <summary>
        /// Resolves to UI/CommonIcons/LeagueIcons/icon_league_0, the same text as
        /// PVP_LEAGUE_ICONS_DIR plus PVP_LEAGUE_ICON_PREFIX plus 0.
        /// </summary>
        public const string PVP_LEAGUE_ICON_PLACEHOLDER = PVP_LEAGUE_ICONS_DIR + ICON_PREFIX + "league_0";

        // Actions
        public const string PVP_USERNAME_SELECT_SCREEN = UI_PVP_DIR + "17_EnterName";
        public const string PVP_LEAGUE_LEVEL_UP_POPUP_PREFAB = UI_PVP_DIR + "17.4.3.1_NewLeaguePopup";

        // Daily Battles Tray View
        public const string PVP_SCREEN_PREFAB = UI_PVP_DIR + "17.1_DailyPvP";
        /// <summary>
        /// PVP_SCREEN_PREFAB and PVP_MAIN_SCREEN_PREFAB are different assets despite similar names:
        /// 17.1_DailyPvP versus 17.1_PVPMain.
        /// </summary>
        public const string PVP_FINDING_PRFAB = UI_PVP_DIR + "17.1.3_Find";

        // pvp chests
        public const string PVP_CHEST_UNLOCK_POPUP_PREFAB = UI_PVP_DIR + "17.5_ChestUnlock";
        /// <summary>
        /// Chest contents cells and chest slots are separate assets in UI/17.0_DailyPvp/.
        /// </summary>
        public const string PVP_CHEST_CONTENT_CELL_PREFAB = UI_PVP_DIR + "ChestAmountContents";
        public const string PVP_CHEST_SLOT_PREFAB = UI_PVP_DIR + "PVPRewardChest";

        public const string PVP_TURN_TIMEOUT_PREFAB = UI_PVP_DIR + "PvPTimeCallout";

        /// <summary>
        /// The PVP_CHEST_SLOT_PREF_PREFIX below is not a path: it has no directory and no UI root.
        /// It is an upper-case stem to be completed by whatever suffix is appended to it.
        /// </summary>
        public const string PVP_CHEST_CAM_PREFAB = UI_PVP_DIR + "PVPChestCam";

        // Defaults
        public const string PVP_CHEST_SLOT_PREF_PREFIX = "PVP_CHEST_SLOT_PREF_INFO_";

        /// <summary>
        /// Despite the _PREFAB names, these two are built on PVP_ICONS_DIR, the sprite folder. They
        /// resolve to UI/CommonIcons/PVP/pvp_header_banner_player and
        /// UI/CommonIcons/PVP/pvp_header_banner_opponent.
        /// </summary>
        public const string PVP_BANNER_YOUR_TURN_PREFAB = PVP_ICONS_DIR + "pvp_header_banner_player";
        public const string PVP_BANNER_OPPONENT_TURN_PREFAB = PVP_ICONS_DIR + "pvp_header_banner_opponent";

        // pvp season rewards
        public const string PVP_SEASON_REWARDS_PREFAB = UI_PVP_DIR + "17.9_Rewards";
        /// <summary>
        /// The season results entry below is rooted in UI_MAILBOX_DIR, not the PVP folder, giving
        /// UI/10.0_Mailbox/10.4_SeasonRewardsMail.
        /// </summary>
        public const string PVP_SEASON_REWARDS_CELL_PREFAB = UI_PVP_DIR + "PVPRewardWidget";

        // season results
        public const string PVP_SEASON_RESULTS_PREFAB = UI_MAILBOX_DIR + "10.4_SeasonRewardsMail";
        #endregion PVP

        #region Guilds

        // Sprites
        public const string GUILDS_ICONS_DIR = UI_DIR + "CommonIcons/GuildIcons/";

        /// <summary>
        /// Builds on ICON_PREFIX to give icon_guild_. The default and none values are complete
        /// sprite names that do not start with that stem, so they are not formed by appending to
        /// it.
        /// </summary>
        public const string GUILDS_ICON_PREFIX = ICON_PREFIX + "guild_";
        public const string GUILDS_ICON_DEFAULT = "guild_icon_default";
        public const string GUILDS_ICON_NONE = "guild_icon_none";

        // UI Lanyards
        public const string GUILDS_GROUP_CELL_PREFAB = UI_GUILDS_DIR + "GuildGroupCell";

        public const string GUILDS_MEMBER_CELL_PREFAB = UI_GUILDS_DIR + "GuildMemberCell";

        public const string SEARCH_USER_CELL_PREFAB = UI_GUILDS_DIR + "PlayerCell";

        public const string GUILD_LOCATION_BUTTON_CELL = UI_GUILDS_DIR + "BtnLocation";

        /// <summary>
        /// The guild cell and button paths resolve under UI/20.0_Guilds/, e.g.
        /// UI/20.0_Guilds/GuildBadgeCell.
        /// </summary>
        public const string GUILDS_BADGE_CELL_PREFAB = UI_GUILDS_DIR + "GuildBadgeCell";

        public const string GUILDS_SELECT_CARD_HERO_BUTTON_PREFAB = UI_GUILDS_DIR + "SelectCardHeroButton";

        /// <summary>
        /// Grouped with the guilds entries, but resolves under the global folder:
        /// UI/0.0_Global/19_Rate_App.
        /// </summary>
        public const string RATE_MY_APP_PREFAB = UI_GLOBAL_DIR + "19_Rate_App";

        // Screens
        public const string GUILDS_FEED_PREFAB = UI_GUILDS_DIR + "20.1.1_GuildFeed";

        /// <summary>
        /// Guild screens and popups use nested 20.x numbering inside UI/20.0_Guilds/, e.g.
        /// 20.2.1_RecommendedGuilds.
        /// </summary>
        public const string GUILDS_RECOMMENDED_PREFAB = UI_GUILDS_DIR + "20.2.1_RecommendedGuilds";

        public const string GUILDS_CREATE_PREFAB = UI_GUILDS_DIR + "20.3.1_CreateGuild";

        // Guild Setup Popups
        public const string GUILDS_GUILD_INFO_POPUP_PREFAB = UI_GUILDS_DIR + "20.1.2.1.2_GuildInfoPopup";

        public const string GUILDS_LOCATION_SELECT_SCREEN_PREFAB = UI_GUILDS_DIR + "20.2.2.2_GuildLocation";

        public const string GUILDS_BADGE_SELECT_SCREEN_PREFAB = UI_GUILDS_DIR + "20.3.2_GuildBadgeSelection";

        public const string GUILDS_REQUEST_CARD_PREFAB = UI_GUILDS_DIR + "20.1.4_RequestCards";

        public const string GUILDS_USER_PROFILE_PREFAB = UI_GUILDS_DIR + "20.1.3_PlayerProfile";

        // Chat

        // Cells
        public const string CHAT_MESSAGE_CELL_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatMessageCell";
        /// <summary>
        /// Chat cell paths join UI_GUILDS_DIR with a literal ChatCells/, producing the same folder
        /// as UI_CHAT_CELLS_DIR without referencing it; this one becomes
        /// UI/20.0_Guilds/ChatCells/ChatUserChatBubble.
        /// </summary>
        public const string CHAT_USER_MESSAGE_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatUserChatBubble";
        public const string CHAT_MEMBER_MESSAGE_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatMemberChatBubble";

        public const string CHAT_JOIN_REQUEST_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatGuildRequest";
        public const string CHAT_NOTIFICATION_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatNotification";
        /// <summary>
        /// CHAT_DONATE_PREFAB resolves to an asset named ChatRequestCard, so the constant name and
        /// asset name differ. Search by value when renaming assets.
        /// </summary>
        public const string CHAT_DONATE_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatRequestCard";
        public const string CHAT_FRIENDLY_BATTLE_PREFAB = UI_GUILDS_DIR + "ChatCells/ChatUserFriendlyBattle";

        #endregion Guilds

        #region LEADERBOARDS

        /// <summary>
        /// Leaderboard paths resolve under UI/21.0_Leaderboards/. The user and guild rows are
        /// separate widgets.
        /// </summary>
        public const string LEADERBOARDS_SCREEN_PREFAB = UI_LEADERBOARDS_DIR + "21.0_Leaderboards";
        public const string LEADERBOARDS_CELL_USER = UI_LEADERBOARDS_DIR + "LeaderboardWidget";
        public const string LEADERBOARDS_CELL_GUILD = UI_LEADERBOARDS_DIR + "LeaderboardWidgetGuild";
        #endregion LEADERBOARDS

        #region TOOLTIPS

        /// <summary>
        /// Tooltip views sit in the global folder with 0.4.x numbering, e.g.
        /// UI/0.0_Global/0.4.1_EnemyView. The card variants below are in UI/ItemCards/.
        /// </summary>
        public const string TOOLTIP_ENEMYVIEW_PREFAB = UI_GLOBAL_DIR + "0.4.1_EnemyView";
        public const string TOOLTIP_ITEMVIEW_PREFAB = UI_GLOBAL_DIR + "0.4.2_ItemView";
        public const string TOOLTIP_AFFINITYVIEW_PREFAB = UI_GLOBAL_DIR + "0.4.3_AffinityView";

        public const string TOOLTIP_GEMCARD_PREFAB = UI_ITEMCARDS_DIR + "GemCard";
        public const string TOOLTIP_ENEMYCARD_PREFAB = UI_ITEMCARDS_DIR + "EnemyCard";
        public const string TOOLTIP_KEYCARD_PREFAB = UI_ITEMCARDS_DIR + "KeyCard";
        public const string TOOLTIP_CURRENCYCARD_PREFAB = UI_ITEMCARDS_DIR + "CurrencyCard";
        public const string TOOLTIP_EVOPEARLCARD_PREFAB = UI_ITEMCARDS_DIR + "EvoPearlCard";
        public const string TOOLTIP_POTIONCARD_PREFAB = UI_ITEMCARDS_DIR + "PotionCard";
        public const string TOOLTIP_GACHACARD_PREFAB = UI_ITEMCARDS_DIR + "GachaCard";
        #endregion TOOLTIPS

        #region FTUE

        // Title
        public const string TITLE_SCREEN_PREFAB = UI_FTUE_DIR + "16.1_TitleScreen";

        // Dialog Interface
        public const string FTE_DIALOG_PREFAB = UI_FTUE_DIR + "FTUE_dialog";

        // Dimmer Prefab
        public const string FTE_DIMMER_PREFAB = UI_FTUE_DIR + "FTEDimmer";

        // Finger Prefab
        public const string FTE_FINGER_DRAG_PREFAB = UI_FTUE_DIR + "TutorialFinger";
        /// <summary>
        /// The finger prefabs all resolve under UI/16.0_FTUE/. Names mix styles, such as
        /// TutorialFinger_Companion and FTE_finger_right, and each must be kept as written.
        /// </summary>
        public const string FTE_FINGER_DRAG_COMPANION_PREFAB = UI_FTUE_DIR + "TutorialFinger_Companion";
        public const string FTE_FINGER_PULSE_PREFAB = UI_FTUE_DIR + "TutorialFingerPulse";
        public const string FTE_FINGER_RIGHT_PREFAB = UI_FTUE_DIR + "FTE_finger_right";


        // FTUE Arrow and Finger Widget
        public const string FTE_ARROW_PREFAB = UI_DIR + "Widgets/FtueArrow";

        /// <summary>
        /// The arrow and finger widgets use UI_DIR plus a literal Widgets/, the same folder text as
        /// WIDGETS_DIR, giving UI/Widgets/FtueFinger. They are separate from the FTUE-folder finger
        /// prefabs above.
        /// </summary>
        public const string FTE_FINGER_PREFAB = UI_DIR + "Widgets/FtueFinger";

        #endregion FTUE

        #region WIDGETS

        /// <summary>
        /// Widget paths are UI_DIR plus a literal Widgets/ rather than WIDGETS_DIR, so they do not
        /// follow a change to that constant.
        /// </summary>
        public const string INVENTORY_WIDGET_PREFAB = UI_DIR + "Widgets/InventoryWidget";
        public const string ICON_WIDGET_PREFAB = UI_DIR + "Widgets/IconWidget";
        public const string STORE_WIDGET_PREFAB = UI_DIR + "Widgets/StoreWidget";
        public const string EVENT_STORE_WIDGET_PREFAB = UI_DIR + "Widgets/EventStoreWidget";
        public const string RECIPE_CELL_PREFAB = UI_DIR + "Widgets/RecipeCell";
        public const string STAT_WIDGET_PREFAB = UI_DIR + "Widgets/StatWidget";
        public const string STAT_WIDGET_DELTA_PREFAB = UI_DIR + "Widgets/StatWidgetDelta";
        public const string ITEM_CELL_WIDGET_PREFAB = UI_DIR + "Widgets/ItemCellWidget";
        public const string TEXT_CALLOUT_WIDGET_PREFAB = UI_DIR + "Widgets/TextCalloutWidget";
        public const string ITEM_CELL_WIDGET_HORIZONTAL_PREFAB = UI_DIR + "Widgets/ItemCellWidgetHorizontal";
        public const string ENEMY_CELL_WIDGET_PREFAB = UI_DIR + "Widgets/EnemyCellWidget";
        public const string FRAGMENT_CARD_PREFAB = UI_DIR + "Widgets/FragmentCard";
        public const string CHARACTER_CELL_WIDGET_PREFAB = UI_DIR + "Widgets/CharacterCellWidget";
        /// <summary>
        /// Listed among the widgets, but resolves to UI/7.0_Abilities/CardCellWidget.
        /// </summary>
        public const string CARD_CELL_WIDGET_PREFAB = UI_ABILITIES_DIR + "CardCellWidget";
        public const string SKIP_MOVIE_BUTTON_PREFAB = UI_DIR + "Widgets/ButtonMovieSkip";

        public const string REPLAY_KIT_OPTIONS_MENU_PREFAB = UI_OPTIONS_DIR + "2.5.1.1_ReplayKit";

        public const string REPLAY_KIT_COUNTDOWN_PREFAB = UI_OPTIONS_DIR + "RecordTimeCallout";
        #endregion WIDGETS

        #region DAILY REWARDS

        /// <summary>
        /// Resolves to UI/24.0_DailyLogin/24_DailyLogin. The folder and asset names say DailyLogin,
        /// while the constant names say DAILY_REWARDS.
        /// </summary>
        public const string DAILY_REWARDS_SCREEN_PREFAB = UI_DAILY_REWARDS_DIR + "24_DailyLogin";
        public const string DAILY_REWARDS_DAY_CELL_PREFAB = UI_DAILY_REWARDS_DIR + "DailyLoginWidget";
        public const string DAILY_BONUS_REWARDS_SCREEN_PREFAB = UI_DAILY_REWARDS_DIR + "24_3_DailyLogin_RewardList";
        public const string DAILY_BONUS_REWARDS_WIDGET_PREFAB = UI_DAILY_REWARDS_DIR + "RewardListWidget";
        #endregion

        #region Rainbow_Road
        // popups
        public const string RAINBOW_ROAD_LOCKED_POPUP_PREFAB = UI_RAINBOW_ROAD_DIR + "23.0.2_RainbowLocked";

        // main screen
        public const string RAINBOW_ROAD_MAIN_SCREEN_PREFAB = UI_RAINBOW_ROAD_DIR + "23.0_RainbowMain";

        // wave cells
        public const string RAINBOW_ROAD_WAVE_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "WaveCell";

        // character select
        public const string RAINBOW_ROAD_HERO_SELECT_PREFAB = UI_RAINBOW_ROAD_DIR + "23.1.1_RainbowCharacterSelect";
        /// <summary>
        /// Rainbow Road paths resolve under UI/23.0_RainbowRoad/; the potion select value points at
        /// 23.7_RainbowInventory.
        /// </summary>
        public const string RAINBOW_ROAD_POTION_SELECT_PREFAB = UI_RAINBOW_ROAD_DIR + "23.7_RainbowInventory";

        // results
        public const string RAINBOW_ROAD_RESULTS_WIN_PREFAB = UI_RAINBOW_ROAD_DIR + "23.1.4_PostBattleResultsWin";
        public const string RAINBOW_ROAD_RESULTS_LOSE_PREFAB = UI_RAINBOW_ROAD_DIR + "23.1.6_PostBattleResultslose";
        public const string RAINBOW_ROAD_RESULTS_WIN_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "PlayerWinWidget";

        // leaderboards
        public const string RAINBOW_ROAD_LEADERBOARDS_SCREEN_PREFAB = UI_RAINBOW_ROAD_DIR + "23.0_RainbowLeaderboards";
        /// <summary>
        /// The player and guild leaderboard widgets here are separate from LEADERBOARDS_CELL_USER
        /// and LEADERBOARDS_CELL_GUILD, which live in UI/21.0_Leaderboards/.
        /// </summary>
        public const string RAINBOW_ROAD_PLAYER_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "RainbowLeaderboardWidget";
        public const string RAINBOW_ROAD_GUILD_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "RainbowLeaderboardWidgetGuild";
        public const string RAINBOW_ROAD_INFO_PREFAB = UI_RAINBOW_ROAD_DIR + "23.1.3_RainbowRoadInfo";
        public const string EVENT_INFO_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "EventInfoGroup";
        /// <summary>
        /// Uses UI_DIR plus a literal CommonIcons/Events/ folder that has no directory constant of
        /// its own.
        /// </summary>
        public const string EVENT_INFO_CELL_DEFAULT_IMAGE = UI_DIR + "CommonIcons/Events/rainbowroad_info_01";

        // itemselect
        public const string RAINBOW_ROAD_ITEM_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "SelectRainbowItemCell";

        // Rainbow Road Rewards
        public const string RAINBOW_ROAD_REWARDS_SCREEN_PREFAB = UI_RAINBOW_ROAD_DIR + "23.6_RainbowRewards";
        public const string RAINBOW_ROAD_REWARD_CELL_PREFAB = UI_RAINBOW_ROAD_DIR + "RainbowRewardWidget";

        // Wins
        public const string RAINBOW_ROAD_CHECKPOINT_PREFAB = UI_RAINBOW_ROAD_DIR + "23.1.5_PostBattleResultsCheckpoint";
        /// <summary>
        /// Checkpoint, all-waves and leaderboard results are three separate result screens under
        /// UI/23.0_RainbowRoad/.
        /// </summary>
        public const string RAINBOW_ROAD_ALL_WAVES_PREFAB = UI_RAINBOW_ROAD_DIR + "23.5.4_PostBattleResultsAllWaves";
        public const string RAINBOW_ROAD_LEADERBOARD_RESULTS_PREFAB = UI_RAINBOW_ROAD_DIR + "23.5.2_LeaderboardResults";

        #endregion Rainbow_Road

        #endregion Prefabs

        #endregion

        #endregion

        #region INTEGER CONSTANTS

        // Inline Icon Indexing

        // Character Affinity
        public const int INLINE_AFFINITY_ICON_ARM = 7;

        /// <summary>
        /// The affinity and combat values are sprite index numbers running 7 to 12 without gaps. No
        /// atlas is named for them here, and they are separate from the 0 to 3 currency indices
        /// below.
        /// </summary>
        public const int INLINE_AFFINITY_ICON_DEX = 8;
        public const int INLINE_AFFINITY_ICON_INT = 9;
        public const int INLINE_AFFINITY_ICON_STR = 10;

        // Combat
        public const int INLINE_ABILITY_ICON_SHIELD = 11;

        public const int INLINE_ABILITY_ICON_HEAL = 12;

        // Currency Indexing

        // Currencies
        public const int INLINE_CURRENCY_SOFT = 0;

        /// <summary>
        /// Currency indices run 0 to 3. Passing INLINE_CURRENCY_MIGHT as {0} of
        /// INLINE_CURRENCY_TEXT gives &lt;sprite="currency" index=3&gt;.
        /// </summary>
        public const int INLINE_CURRENCY_ENERGY = 1;
        public const int INLINE_CURRENCY_HARD = 2;
        public const int INLINE_CURRENCY_MIGHT = 3;

        // Card Rarity
        public const int CARD_EPIC_RARITY = 4;

        /// <summary>
        /// Epic 4 and legendary 5 line up with the rarity names: RARITY_PREFIX plus 5 gives
        /// rarity_05, the material suffix that INLINE_GEM_DELTA_FORMAT hard-codes.
        /// </summary>
        public const int CARD_LEGENDARY_RARITY = 5;

        /// <summary>
        /// A ready-made INLINE_FONT_TEXT result with font and material fixed and only {0} left
        /// open. The leading space and plus sign are part of the template, so formatting with 12
        /// gives " +12" inside the tag, using the rarity_02 material.
        /// </summary>
        public const string INLINE_POSITIVE_DELTA_FORMAT = "<font=\"CHAPARRALPRO-BOLD SDF\" material=\"CHAPARRALPRO-rarity_02\"> +{0}</font>";

        /// <summary>
        /// Same shape, but with the rarity_05 material and the value in parentheses: formatting
        /// with 3 gives " (+3)".
        /// </summary>
        public const string INLINE_GEM_DELTA_FORMAT = "<font=\"CHAPARRALPRO-BOLD SDF\" material=\"CHAPARRALPRO-rarity_05\"> (+{0})</font>";

        #endregion INTEGER CONSTANTS

        #region FLOAT CONSTANTS

        #region FLOAT CONSTANTS - Timings

        // FX Prefabs

        public const string FX_GATE_UNLOCK_PREFAB = UI_FX_DIR + "GameMapGateUnlockFX";
        /// <summary>
        /// FX paths resolve under UI/FX/, e.g. UI/FX/GameMapNodeActivateFX for node activation.
        /// </summary>
        public const string FX_NODE_UNLOCK_PREFAB = UI_FX_DIR + "GameMapNodeActivateFX";

        #endregion FLOAT CONSTANTS - Timings

        #endregion FLOAT CONSTANTS

        #region Bool

        // UI uGUI Animation
        public const string BOOL_EXPANDED = "Expanded";

        /// <summary>
        /// These values are names used as written, so each must match the spelling and case of the
        /// animation parameter it stands for, e.g. HUDIn, not HudIn.
        /// </summary>
        public const string BOOL_HUD_IN = "HUDIn";
        public const string BOOL_ICON_ON = "IconOn";
        public const string BOOL_ICON_FULL = "IconFull";
        public const string BOOL_ACTIVE = "Active";
        public const string BOOL_PRESS = "Press";
        public const string BOOL_FOCUS = "Focus";
        public const string BOOL_GLOW = "Glow";
        public const string BOOL_SELECTED = "Selected";
        public const string BOOL_TARGET = "Target";

        #endregion Bool

        #region TRIGGER

        // Generic
        public const string TRIGGER_REFRESH = "Refresh"; // Called at HUD UI refresh data

        public const string TRIGGER_FADE_OUT = "FadeOut"; // Transition prefab out
        public const string TRIGGER_FADE_IN = "FadeIn"; // Transition prefab in
        public const string TRIGGER_POPUP_OUT = "PopupOut"; // Transition popup out

        /// <summary>
        /// Generic transition triggers: Intro, Outro, Notify and Play, each a plain one-word name.
        /// </summary>
        public const string TRIGGER_INTRO = "Intro";
        public const string TRIGGER_OUTRO = "Outro";
        public const string TRIGGER_NOTIFY = "Notify";
        public const string TRIGGER_PLAY = "Play";

        // Character stances
        public const string TRIGGER_CASTING = "Casting";

        /// <summary>
        /// Icon triggers share the Icon prefix; In, Out, Left and Right are four distinct names,
        /// not one parameterized trigger.
        /// </summary>
        public const string TRIGGER_HIT = "Hit";
        public const string TRIGGER_ICON_IN = "IconIn";
        public const string TRIGGER_ICON_OUT = "IconOut";
        public const string TRIGGER_ICON_LEFT = "IconLeft";
        public const string TRIGGER_ICON_RIGHT = "IconRight";

        /// <summary>
        /// TRIGGER_COMPLETE's value is TurnComplete, not Complete; it pairs with TurnActive for the
        /// turn ribbon.
        /// </summary>
        public const string TRIGGER_TURN_ACTIVE = "TurnActive"; // Turn Ribbon
        public const string TRIGGER_COMPLETE = "TurnComplete"; // Turn Ribbon

        // Card View
        public const string TRIGGER_FLIP = "Flip";

        public const string TRIGGER_IDLE = "Idle";
        public const string TRIGGER_PULSE = "Pulse";
        public const string TRIGGER_NEW = "New";
        public const string TRIGGER_UPGRADE = "Upgrade";
        public const string TRIGGER_HIDE_EXTRAS = "HideExtras";
        /// <summary>
        /// The star rating group uses two separate trigger names, On and Off, rather than one bool.
        /// </summary>
        public const string TRIGGER_STAR_RATING_ON = "StarRatingGroupOn";
        public const string TRIGGER_STAR_RATING_OFF = "StarRatingGroupOff";

        #endregion TRIGGER

        #region HUD Clip Enum Indexer

        // The following clips need a 'Loop' counterpart because they are idle settled states in which we can easily control
        // but without any loop the Animator Controller will use the last state of the top state transition

        public const string ANIMATOR_LOOP_SUFIX = "Loop";

        // Mana Bar
        public const string CLIP_MANA_DEACTIVATED = "ManaBarDeactivated";

        /// <summary>
        /// Looped variants are named by appending ANIMATOR_LOOP_SUFIX directly, with no separator:
        /// CLIP_MANA_IDLE plus Loop gives ManaBarIdleLoop.
        /// </summary>
        public const string CLIP_MANA_IDLE = "ManaBarIdle";

        // Special Bar
        public const string CLIP_SPECIAL_DEACTIVATED = "SpecialBarDeactivated";

        public const string CLIP_SPECIAL_IDLE = "SpecialBarIdle";

        // Global HUD
        public const string CLIP_HUD_OUT_IDLE = "HUDTransitionIdle";

        /// <summary>
        /// CLIP_HUD_OUT_IDLE's value is HUDTransitionIdle, so the Out in its name does not appear
        /// in the clip name.
        /// </summary>
        public const string CLIP_HUD_IN = "HUDTransitionIn";
        public const string CLIP_HUD_OUT = "HUDTransitionOut";

        // Profile
        public const string CLIP_PROFILE_IDLE = "ProfileIdle";

        /// <summary>
        /// Profile clips share the Profile prefix; hit, focus and casting each have their own clip.
        /// </summary>
        public const string CLIP_PROFILE_HIT = "ProfileHit";
        public const string CLIP_PROFILE_FOCUS = "ProfileFocus";
        public const string CLIP_PROFILE_CASTING = "ProfileCasting";

        // Ability Animator
        // Card Animations
        public const string CLIP_ABILITY_CARD_UNLOCKED = "AbilityCard01Active";

        /// <summary>
        /// Card clip names carry a fixed 01 after AbilityCard. The locked state maps to the
        /// NotObtained clip.
        /// </summary>
        public const string CLIP_ABILITY_CARD_LOCKED = "AbilityCard01NotObtained";
        public const string CLIP_ABILITY_CARD_NEW = "AbilityCard01New";
        public const string CLIP_ABILITY_CARD_UPGRADE = "AbilityCard01Upgrade";

        // Button Animations
        // CardView Button Animations
        public const string CLIP_ABILITY_BUTTON_ACTIVE = "AbilityButtonActive2";

        /// <summary>
        /// All five button clip names end in 2, and that digit is part of each name.
        /// </summary>
        public const string CLIP_ABILITY_BUTTON_DOWN = "AbilityButtonDown2";
        public const string CLIP_ABILITY_BUTTON_RELEASE = "AbilityButtonRelease2";
        public const string CLIP_ABILITY_BUTTON_IN = "AbilityButtonIn2";
        public const string CLIP_ABILITY_BUTTON_OUT = "AbilityButtonOut2";

        // Status
        public const string CLIP_ABILITY_BTN_STATUS_ENABLED = "AbilityStatusGroupActive";

        /// <summary>
        /// The status group has three clips: Active for the enabled state, plus Disabled and
        /// CoolDown.
        /// </summary>
        public const string CLIP_ABILITY_BTN_STATUS_DISABLED = "AbilityStatusGroupDisabled";
        public const string CLIP_ABILITY_BTN_STATUS_COOLDOWN = "AbilityStatusGroupCoolDown";

        #endregion HUD Clip Enum Indexer

        #region Strings

        /// <summary>
        /// Plain names, not paths; none of these three has a directory part.
        /// </summary>
        public const string UI_CANVAS = "MainUICanvas";
        public const string UI_CAMERA = "UICamera";
        public const string UI_DIMMER = "Dimmer";

        /// <summary>
        /// TITLE and MESSAGE are short keys, not paths.
        /// </summary>
        public const string TITLE = "Title";
        public const string MESSAGE = "Message";

        // Card Bg Sprites
        public const string RING_ICON = "card_ring";

        /// <summary>
        /// All four ring sprite names start with card_ring, and RING_ICON is card_ring itself, so a
        /// test by that prefix matches every one of them.
        /// </summary>
        public const string RING_BASIC = "card_ring_basic";
        public const string RING_EMPTY = "card_ring_empty";
        public const string RING_BG = "card_ring_bg";

        #endregion Strings

        #region Misc
        public const string ANIMATION_CONTAINER = "AnimationContainer";
        /// <summary>
        /// Unlike the asset paths above, this name includes its file extension.
        /// </summary>
        public const string INTRO_MOVIE_NAME = "oz.mp4";

        /// <summary>
        /// Upper limits as plain integers: an ability's evolution tops out at 5, gem slots at 6,
        /// and ability level at 20.
        /// </summary>
        public const int MAX_ABILITY_EVO = 5;
        public const int MAX_CHARACTER_GEM_SLOTS = 6;
        /// <summary>
        /// MAX_STAR_RATING is 3.
        /// </summary>
        public const int MAX_STAR_RATING = 3;
        public const int MAX_ABILITY_LEVEL = 20;

        /// <summary>
        /// Float delays written with the f suffix. The quick delay is 0.15 shorter: 0.23 against
        /// 0.38.
        /// </summary>
        public const float CALLOUT_DELAY = 0.38f;
        public const float CALLOUT_DELAY_QUICK = 0.23f;
        #endregion Misc
    }
}
