/*
 * Serves as the root object for the game-data JSON. Each field takes one top-level key, named in
 * its JsonProperty, and deserializes into a table wrapper such as ConstantWrapper or
 * FeatureWrapper, which carries its own pk and items. Some wrapper types serve more than one key,
 * giving separate instances with separate indexes. A key absent from the JSON leaves its field
 * null.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class GamedataWrapper {

		[JsonProperty("cards")]
		public CardWrapper Cards;

		[JsonProperty("units")]
		public UnitWrapper Units;
		
		[JsonProperty("programs")]
		public ProgramWrapper Programs;
		
		[JsonProperty("layouts")]
		public LayoutWrapper Layouts;

		[JsonProperty("constant")]
		public ConstantWrapper Constants;
		
		[JsonProperty("battlemodes")]
		public BattleModesWrapper BattleModes;
		
		[JsonProperty("ftebattles")]
		public FTEBattleWrapper FTEBattles;
		
		[JsonProperty("evolution")]
		public EvolutionWrapper Evolution;
		
		[JsonProperty("stats")]
		public StatWrapper Stats;
		
		[JsonProperty("properties")]
		public PropertyWrapper Properties;
		
		[JsonProperty("families")]
		public FamilyWrapper Families;
		
		/// <summary>
		/// This key holds the whole item table, whereas inside each table the same name holds that
		/// table's rows.
		/// </summary>
		[JsonProperty("items")]
		public ItemsWrapper Items;
		
		[JsonProperty("itemtypes")]
		public ItemTypesWrapper ItemTypes;
		
		[JsonProperty("gems")]
		public GemWrapper Gems;
		
		[JsonProperty("treasure")]
		public TreasureWrapper Treasure;
		
		[JsonProperty("hazards")]
		public HazardWrapper Hazards;

		[JsonProperty("playerexperience")]
		public PlayerExperienceDataWrapper PlayerExperience;

		/// <summary>
		/// Same type as CharacterTalentExperience, but each key gets its own instance, so their
		/// thresholds and cached max levels stay independent.
		/// </summary>
		[JsonProperty("characterexperience")]
		public ExperienceDataWrapper CharacterExperience;
		
		[JsonProperty("charactertalentexperience")]
		public ExperienceDataWrapper CharacterTalentExperience;

		[JsonProperty("cardupgraderequirements")]
		public CardLevelRequirementsDataWrapper CardLevelRequirements;

		[JsonProperty("cardupgradecost")]
		public CardCostRequirementsDataWrapper CardCostRequirements;

		[JsonProperty("cardupgradexp")]
		public CardUpgradeXpDataWrapper CardUpgradeXp;

		/// <summary>
		/// Companions reuse the card requirement wrapper types, so both sets of rows must share one
		/// row shape.
		/// </summary>
		[JsonProperty("companionlevelrequirements")]
		public CardLevelRequirementsDataWrapper CompanionLevelRequirements;

		[JsonProperty("companioncostrequirements")]
		public CardCostRequirementsDataWrapper CompanionCostRequirements;

		[JsonProperty("featureunlock")]
		public FeatureWrapper FeatureUnlock;

		[JsonProperty("achievements")]
		public AchievementsWrapper Achievements;

		[JsonProperty("localization")]
		public LocalizationWrapper Localization;

		[JsonProperty("dialogue")]
		public DialogueWrapper Dialogue;

		[JsonProperty("catalog")]
		public CatalogWrapper Catalog;

		[JsonProperty("fte")]
		public FTEWrapper FTE;

		[JsonProperty("telemetry")]
		public TelemetryWrapper Telemetry;

		[JsonProperty("botbehaviour")]
		public BotBehaviourWrapper BotBehaviour;

		[JsonProperty("pvpleagues")]
		public PvpLeaguesDataWrapper PvpLeaguesData;
		
		[JsonProperty("pvpdecks")]
		public PvpDecksDataWrapper PvpDecksData;
		
		[JsonProperty("pvpemotes")]
		public PvPEmotesWrapper PvPEmotesData;
		
		[JsonProperty("pvpemoteslogic")]
		public PVPEmotesAIWrapper PvPEmotesAIData;
		
		/// <summary>
		/// Guild locations use the localization row shape: an ID plus its text.
		/// </summary>
		[JsonProperty("guildlocations")]
		public LocalizationWrapper GuildLocations;
		
		[JsonProperty("guildexperience")]
		public GuildExperienceDataWrapper GuildExperience;
		
		[JsonProperty("guildperks")]
		public GuildPerksDataWrapper GuildPerks;
		
		[JsonProperty("donationrewards")]
		public DonationRewardsDataWrapper DonationRewards;

		/// <summary>
		/// JsonProperty names must match the data's keys exactly, including this spelling; changing
		/// the attribute alone would leave the field null.
		/// </summary>
		[JsonProperty("dailyrewardcalender")]
		public DailyLoginRewardsDataWrapper DailyLoginRewards;

		[JsonProperty("loginbonus")]
		public LoginBonusRewardsDataWrapper LoginBonusRewards;

		[JsonProperty("eventinfo")]
		public EventInfoWrapper EventInfo;

		[JsonProperty("rainbowroadrewards")]
		public RainbowRoadRewardsDataWrapper RainbowRoadRewards;

		[JsonProperty("pvpseasonrewards")]
		public PVPSeasonRewardsDataWrapper PVPSeasonRewards;
		
		/// <summary>
		/// With no JsonProperty, Newtonsoft binds this field by its member name, so it stays null
		/// unless the data holds that key or code assigns it.
		/// </summary>
		public LocalizationWrapper SettingsLocalization;
	}
}
