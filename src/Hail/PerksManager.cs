/*
 * Turns gamedata guild perk rows into per-level GuildPerks records and answers perk queries from
 * them. Loading is lazy: the first call to GetAllGuildPerks or GetPerksForLevel runs LoadPerks,
 * which fills both the list and the level index. Each row is compared with the row before it, and
 * a field is stored only where its value rose. Fields that did not rise stay 0 or empty, so a
 * record holds what changed at that level. GetUserCardDiscount relies on this by walking down
 * levels until it finds a stored discount. GuildPerks also turns its values into localized
 * description strings.
 */
using UnityEngine;
using System.Collections.Generic;

using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.Services;
using BELNEZA.Client;

using System.Text;

namespace Hail
{
    public class PerksManager
    {
        public const int DEFAULT_EXP_INCREASE = 0;
        public const int DEFAULT_SC_INCREASE = 0;
        public const int DEFAULT_FREE_CHEST_COUNT = 2;
        public const int DEFAULT_CARD_DISCOUNT = 0;

        private IGamedataProvider _gamedataProvider;

        private List<GuildPerks> _cachedPerks = new List<GuildPerks>();
        /// <summary>
        /// Keyed by perk level; gamedata levels must be unique, or Dictionary.Add throws after the
        /// list has already received that record.
        /// </summary>
        private Dictionary<int, GuildPerks> _perksIndexPerLevel = new Dictionary<int, GuildPerks>();

        public List<GamedataKeyValueStringFloat> DEFAULT_QUEST_ITEM_INC = new List<GamedataKeyValueStringFloat>();

        public PerksManager(IGamedataProvider gamedataProvider)
        {
            _gamedataProvider = gamedataProvider;
        }

        public List<GuildPerks> GetAllGuildPerks()
        {
            // Count doubles as the "loaded" flag, so with zero gamedata rows LoadPerks simply runs
            // again on each call.
            if (_cachedPerks.Count == 0)
            {
                LoadPerks();
            }

            return _cachedPerks;
        }

        public GuildPerks GetPerksForLevel(int level)
        {
            if (_cachedPerks.Count == 0)
            {
                LoadPerks();
            }

            // Levels with no gamedata row give null instead of throwing.
            if(_perksIndexPerLevel.ContainsKey(level) == false)
            {
                return null;
            }

            return _perksIndexPerLevel[level];
        }

        public float GetUserCardDiscount(int guildLevel)
        {
            // No guild means no perks
            if(guildLevel == 0)
            {
                return 0.0f;
            }

            // Get th cards perks available
            for(int i = guildLevel; i >= 0; i--)
            {
                // Levels are searched from the requested one down to 0, because a discount is
                // stored only at the level where it rose. Example: rows 1:0, 2:0.05, 3:0.05, 4:0.1
                // give records 2:0.05, 3:0, 4:0.1. A query for level 3 finds 0 there and returns
                // 0.05 from level 2. A negative level skips the loop and returns 0.
                var perks = GetPerksForLevel(i);

                if(perks != null && perks.CardDiscount > 0.0f)
                {
                    return perks.CardDiscount;
                }
            }

            // No perk for user or guild found
            return 0.0f;
        }

        private void LoadPerks()
        {
            // Easier to build the hash here
            float                   prevXP                  = 0.0f;
            float                   prevSC                  = 0.0f;
            // Starts at the default chest count, so a first row with 2 or fewer free chests
            // records 0.
            int                     prevFreeChests          = DEFAULT_FREE_CHEST_COUNT;
            float                   prevCardDiscount        = 0.0f;
            Dictionary<string, float> prevQuestItemsIncrease  = new Dictionary<string,float>();
           
            // Rows are processed in gamedata order, and "previous" means the prior row, not the
            // prior level number.
            for (int i=0; i<_gamedataProvider.Gamedata.GuildPerks.Items.Count; ++i)
            {
                var perk = _gamedataProvider.Gamedata.GuildPerks.Items[i];
                var newPerks = new GuildPerks();
                newPerks.Level = perk.Level;

                if (perk.ExpIncrease > prevXP)
                    newPerks.XPIncrease = perk.ExpIncrease;

                if (perk.SCIncrease > prevSC)
                    newPerks.SCIncrease = perk.SCIncrease;

                // Passed by ref so the helper can swap in this row's quest values as the baseline
                // for the next row.
                newPerks.QuestItemsIncrease = GetQuestItemsIncreased(ref prevQuestItemsIncrease, perk.questItemsIncrease);

                if (perk.FreeChestQty > prevFreeChests)
                {
                    newPerks.FreeChestQty = perk.FreeChestQty;
                }

                if (perk.CardDiscount > prevCardDiscount)
                {
                    newPerks.CardDiscount = perk.CardDiscount;
                }

                _cachedPerks.Add(newPerks);
                _perksIndexPerLevel.Add(newPerks.Level, newPerks);

                // The baseline becomes this row's raw value even when it did not rise. For
                // example, XP 0.1, 0.05, 0.1 records 0.1 on the first and third rows, because the
                // third row is compared with 0.05.
                prevXP = perk.ExpIncrease;
                prevSC = perk.SCIncrease;
                prevFreeChests = perk.FreeChestQty;
                prevCardDiscount = perk.CardDiscount;
            }
        }

        /// <summary>
        /// Returns the items of this row that are new or higher than in the previous row, then
        /// replaces prevItemsIndex with all of this row's values. A key repeated within one row
        /// makes tempDictionary.Add throw.
        /// </summary>
        private List<GamedataKeyValueStringFloat> GetQuestItemsIncreased(ref Dictionary<string, float> prevItemsIndex, List<GamedataKeyValueStringFloat> currentItems)
        {
            Dictionary<string, float> tempDictionary = new Dictionary<string,float>();
            List<GamedataKeyValueStringFloat> increasedItems = new List<GamedataKeyValueStringFloat>();

            for(int i = 0; i < currentItems.Count; ++i)
            {
                tempDictionary.Add(currentItems[i].Key, currentItems[i].GetValue());

                if(prevItemsIndex.ContainsKey(currentItems[i].Key) == false || (prevItemsIndex.ContainsKey(currentItems[i].Key) && prevItemsIndex[currentItems[i].Key] < currentItems[i].GetValue()))
                {
                    increasedItems.Add(currentItems[i]);
                }
            }
            
            prevItemsIndex = tempDictionary;

            return increasedItems;
        }

        public class GuildPerks
        {
            public int                                     Level;
            public float                                   XPIncrease;
            public float                                   SCIncrease;
            public List<GamedataKeyValueStringFloat>    QuestItemsIncrease;
            public int                                     FreeChestQty;
            public float                                   CardDiscount;

            /// <summary>
            /// Resolved through the service locator on every access rather than stored on the
            /// record.
            /// </summary>
            ILocalizationProvider LocalizationProvider { get { return BELNEZA.Keystone.Services.ServiceLocator.Get<ILocalizationProvider>(); } }

            public string XPIncreaseDescription
            {
                get
                {
                    // Values are fractions shown as percentages; 0.05 is formatted as 5.
                    return string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_DONATION_XP"), XPIncrease * 100);
                }
            }

            public string SCIncreaseDescription
            {
                get
                {
                    return string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_DONATION_SC"), SCIncrease * 100);
                }
            }

            public string QuestItemsIncreaseDescription
            {
                get
                {
                    StringBuilder strBuild = new StringBuilder();
                    for (int i = 0; i < QuestItemsIncrease.Count; i++)
                    {
                        GamedataKeyValueStringFloat quest = QuestItemsIncrease[i];
                        BELNEZA.Client.Gamedata.IConsumable qItem = Consumables.FindItemByKey(quest.Key);

                        // Falls back to the raw key when no consumable matches it.
                        string displayName = qItem == null ? quest.Key : qItem.GetLocalizedName();

                        // Entries are joined with ", " and no leading separator.
                        if (i != 0)
                        {
                            strBuild.Append(", ");
                        }
                        strBuild.Append(string.Format(string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_INCREASED"), displayName, quest.GetValue() * 100)));
                    }
                    return strBuild.ToString();
                }
            }

            public string FreeChestQtyDescription
            {
                get
                {
                    return string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_FREE_CHEST_SLOTS"), FreeChestQty);
                }
            }

            public string CardDiscountDescription
            {
                get
                {
                    return string.Format(LocalizationProvider.Localize("ID_GUILD_PERK_SHOP_DISCOUNT"), CardDiscount * 100);
                }
            }

            /// <summary>
            /// Adds only the fields that are nonzero or non-empty, always in the order XP, SC,
            /// quest items, chests, discount. A level with no stored changes returns an empty list.
            /// </summary>
            public List<string> GetDescriptions()
            {
                List<string> descriptions = new List<string>();

                // XP
                if(XPIncrease != 0.0f)
                {
                    descriptions.Add(XPIncreaseDescription);
                }

                // SC
                if(SCIncrease != 0.0f)
                {
                    descriptions.Add(SCIncreaseDescription);
                }

                // Quest Items
                if(QuestItemsIncrease != null && QuestItemsIncrease.Count > 0)
                {
                    descriptions.Add(QuestItemsIncreaseDescription);
                }

                // Extra Chests
                if(FreeChestQty > 0)
                {
                    descriptions.Add(FreeChestQtyDescription);
                }

                // Card Discount
                if(CardDiscount > 0.0f)
                {
                    descriptions.Add(CardDiscountDescription);
                }

                return descriptions;
            }
        }
    }   
}
