using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;

namespace BELNEZA.Client
{
    /// <summary>
    /// Concrete consumables are defined in the gamedata (e.g. ItemData, TowerData, etc.). For our purposes though,
    /// an item/chest/etc doesn't have to represent a gamedata object but can simply encapsulate some consumable reward
    /// we receive from the server. In such case, the TemporaryReward type is used to store the info we receive from the
    /// server in order to display the actual content of the reward.
    /// </summary>
    public class Consumables
    {
        /// <summary> 
        /// These types directly map to ItemTypeData gamedata ids 
        /// <see cref="Gamedata.ItemTypeData"/>
        /// </summary>
        public enum Types
        {
            Null = 0,
            /// <summary>
            /// Values matter, not declaration order: GetType and gamedata lookups match on the
            /// numeric id, so renumbering a member breaks the mapping.
            /// </summary>
            Card = 24,
            Chest = 2,
            SoftCurrency = 6,
            HardCurrency = 7,
            Ability = 3,
            TeamXP = 4,
            PrismCurrency = 8,
            SkillPoint = 11,
            Gem = 12,
            Recipe = 13,
            XPPotion = 14,
            PvEEnergyPotion = 15,
            PvPEnergyPotion = 16,
            TalentXPPotion = 17,
            RevivePotion = 18,
            InAppPurchase = 19,
            PVEEnergyRefill = 20,
            PVPEnergyRefill = 21,
            Companion = 22,
            RainbowRoadPotion = 23,
            Character = 31,
            Skin = 32,
        }

        /// <summary> Retrieves a gameitem, rewarditem or consumable based on provided key </summary>
        public static IConsumable FindItemByKey(string key)
        {
            var gd = Keystone.Services.ServiceLocator.Get<Keystone.Services.IGamedataProvider>().Gamedata;

            // Items are searched before cards, so a key present in both tables resolves to the
            // item; null when neither has it.
            var gameItem = gd.Items.FindByPK(key);                  if (gameItem != null)               return gameItem;
            var cardItem = gd.Cards.GetCardModelByID(key);          if (cardItem != null)               return cardItem;
            return null;
        }

        /// <summary>
        /// Maps a raw type id to Types by the enum's integer value; an id with no matching member
        /// falls back to SoftCurrency, not Null.
        /// </summary>
        public static Types GetType(int type)
        {
            var types = Enum.GetValues(typeof(Types)) as Types[];
            foreach (var t in types)
                if (t.GetHashCode() == type)
                    return t;
            return Types.SoftCurrency;
        }

        /// <summary>
        /// Parses the rewards and converts them into consumables.
        /// </summary>
        public static List<IConsumable> GetRewardConsumables(List<GamedataKeyValueStringInteger> rewards)
        {
            var gamedata            = Keystone.Services.ServiceLocator.Get<Keystone.Services.IGamedataProvider>().Gamedata;
            var consumables         = new List<IConsumable>();

            for (var i = 0; i < rewards.Count; i++)
            {
                // Only the items table is consulted here, so a reward key that exists only as a
                // card is logged and dropped from the result.
                var item = gamedata.Items.FindByPK(rewards[i].Key);
                if (item != null)
                {
                    // The JSON round trip builds a separate ItemData, so setting Quantity below
                    // leaves the gamedata entry itself unchanged.
                    var serializedItem      = JsonConvert.SerializeObject(item);
                    var deserializedItem    = JsonConvert.DeserializeObject<ItemData>(serializedItem);
                        // A reward with value 3 yields a copy of the item with Quantity 3.
                        deserializedItem.Quantity = (Keystone.SafeInt)rewards[i].GetValue();
                    consumables.Add(deserializedItem);
                }
                else
                {
                    SafeLog.LogError("Can not find IConsumable with key " + rewards[i].Key);
                }
            }
            return consumables;
        }

        public static IConsumable FindByProduct(ProductDrop drop)
        {
            // A keyless drop is a plain amount of a type, wrapped with its quantity; a keyed drop
            // returns the gamedata entry and its own Quantity is not applied.
            if (drop.Key == null)
            {
                var it = Keystone.Services.ServiceLocator.Get<Keystone.Services.IGamedataProvider>().Gamedata.ItemTypes.FindByPK((int)drop.ConsumableType());
                return ItemTypeData.ValueOf(it, drop.Quantity);
            }
            else
                return FindItemByKey(drop.Key);
        }

        /// <summary>
        /// Output keeps the order and count of keys; an unknown key leaves a null at its position.
        /// </summary>
        public static List<IConsumable> FindItems(List<string> keys)
        {
            List<IConsumable> items = new List<IConsumable>();

            for (int i = 0; i < keys.Count; i++)
                items.Add(FindItemByKey(keys[i]));

            return items;
        }
        

        /// <summary>
        /// This is called after a transaction is processed by the server. Based on the transaction reward, which is a list of consumables in this case,
        /// the client up updated (if needed).
        /// </summary>
        public static void UpdateClientWithDrops(List<IConsumable> drops, string action_src = "placeholder")
        {
            // A null list is a no-op.
            if (drops == null)
                return;

            Dictionary<string, int> cards               = new Dictionary<string, int>();
            Dictionary<string, int> pvpPowerUps         = new Dictionary<string, int>();
            Dictionary<string, int> recipes             = new Dictionary<string, int>();
            Dictionary<string, int> gems                = new Dictionary<string, int>();
            Dictionary<string, int> potions             = new Dictionary<string, int>();
            

            for (int i = 0; i < drops.Count; i++)
            {
                IConsumable consumable = drops[i];
                string id = consumable.GetID();
                int quantity = consumable.GetQuantity();

                switch (consumable.ConsumableType())
                {
                    // Repeated card ids are summed, e.g. drops of 2 and 3 for one card report 5.
                    case Types.Card:
                        if (cards.ContainsKey(id))
                            cards[id] += quantity;
                        else
                            cards.Add(id, quantity);
                        break;
                    case Types.Recipe:
                        if (recipes.ContainsKey(id))
                            recipes[id] += quantity;
                        else
                            recipes.Add(id, quantity);
                        break;
                    case Types.Gem:
                        if (gems.ContainsKey(id))
                            gems[id] += quantity;
                        else
                            gems.Add(id, quantity);
                        break;
                    case Types.XPPotion:
                    case Types.PvEEnergyPotion:
                    case Types.PvPEnergyPotion:
                    case Types.TalentXPPotion:
                    case Types.RevivePotion:
                    case Types.RainbowRoadPotion:
                        if (potions.ContainsKey(id))
                            potions[id] += quantity;
                        else
                            potions.Add(id, quantity);
                        break;
                }
            }

            // Each manager is called only when it has entries to apply.
            if (cards.Count > 0)
                CardManager.Instance.UpdateCardAmounts(cards);
            if (recipes.Count > 0)
            {
                ProductsManager.Instance.UpdateProductsWithRecipes(recipes);
                InventoryManager.Instance.UpdateInventoryRecipes(recipes);
            }
            if (gems.Count > 0)
                InventoryManager.Instance.UpdateInventoryGems(gems);
            if (potions.Count > 0)
                InventoryManager.Instance.UpdateInventoryPotions(potions);
        }
        
        /// <summary> Is a currency consumable? </summary>
        public static bool IsCurrency(IConsumable consumable)
        {
            return IsCurrency(consumable.ConsumableType());
        }

        /// <summary>
        /// Only soft and hard currency count here; PrismCurrency and others return false.
        /// </summary>
        public static bool IsCurrency(Types type)
        {
            return type == Types.SoftCurrency || type == Types.HardCurrency;
        }
    }
}
