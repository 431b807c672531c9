using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// This is the client inventory data structure.
    /// </summary>
    public class Inventory
    {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("gems")]
        public List<InventoryItem> Gems;

        [JsonProperty("recipes")]
        public List<InventoryItem> Recipes;

        [JsonProperty("potions")]
        public List<InventoryItem> Potions;

        [JsonProperty("tokens")]
        public List<InventoryToken> Tokens;


        /// <summary>
        /// Retrieves a list of items based on type
        /// Null values and invalid values are not added
        /// </summary>
        /// <param name="type">Item Type</param>
        /// <returns></returns>
        public List<InventoryItem> GetItemsOfType(Consumables.Types type)
        {
            List<InventoryItem> items = new List<InventoryItem>();

            // Adds InventoryItem depending on the type
            for (int i = 0; i < Gems.Count; i++)
            {
                if (!IsItemValid(Gems[i]))
                    continue;

                if (Gems[i].GetConsumable().ConsumableType() == type)
                    items.Add(Gems[i]);
            }

            for (int i = 0; i < Recipes.Count; i++)
            {
                if (!IsItemValid(Recipes[i]))
                    continue;

                if (Recipes[i].GetConsumable().ConsumableType() == type)
                    items.Add(Recipes[i]);
            }

            for (int i = 0; i < Potions.Count; i++)
            {
                if (!IsItemValid(Potions[i]))
                    continue;

                if (Potions[i].GetConsumable().ConsumableType() == type)
                    items.Add(Potions[i]);
            }

            return items;
        }


        /// <summary>
        /// Retrieves the current quantity an item; if item is not found the
        /// method will return 0
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public int GetItemQuantity(string itemId)
        {
            // The first match across gems, recipes and potions, in that order, wins; an absent id
            // gives 0.
            foreach (var item in Gems)
                if (item.ID == itemId)
                    return item.Quantity;

            foreach (var item in Recipes)
                if (item.ID == itemId)
                    return item.Quantity;

            foreach (var item in Potions)
                if (item.ID == itemId)
                    return item.Quantity;

            return 0;
        }

        public InventoryToken GetToken(string tokenId)
        {
            // Tokens may be missing from the data; no list means no token.
            if (Tokens == null)
                return null;

            for (int i = 0; i < Tokens.Count; i++)
                if (Tokens[i].Id.Equals(tokenId))
                    return Tokens[i];

            return null;
        }

        /// <summary>
        /// Determines if an item is valid
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool IsItemValid(InventoryItem item)
        {
            // Check if item reference is null
            if (item.GetConsumable() == null)
                return false;

            // An item is valid only while its id resolves in gamedata.
            return true;
        }
    }

    /// <summary>
    /// This is an item in the inventory and the current copies (quantity) that a users has
    /// </summary>
    public class InventoryItem
    {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("qty")]
        public int Quantity;

        /// <summary>
        /// Retrieves the consumable object; returns null in case it does not exist
        /// </summary>
        public IConsumable GetConsumable()
        {
            // Null when the id is in neither the items nor the cards table.
            return Consumables.FindItemByKey(ID);
        }
    }

    public class InventoryToken
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("e_at")]
        public int ExpiresAt;

        [JsonProperty("ref_id")]
        public string ReferenceId;

        [JsonProperty("used_count")]
        public int TotalUsedCount;
    }
}
