/*
 * Holds the server's prism shop state: expiry, refresh count, refresh price and the offered
 * products. Each PrismShopItem is a ProductDrop that also implements IGenericProduct by deriving
 * its members from its own data, and its currency is always PrismCurrency.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model
{
    public class PrismShop
    {
        [JsonProperty("_pid")]
        public string ID;

        [JsonProperty("expires_at")]
        public long ExpiresAt;

        [JsonProperty("p_count")]
        public int RefreshCount;

        [JsonProperty("products")]
        public List<PrismShopItem> Products;

        [JsonProperty("price")]
        public int RefreshPrice;
    }

    public class PrismShopItem : ProductDrop, IGenericProduct
    {
        /// <summary>
        /// This server _uid is separate from the item identity: GenericProductID and ItemID both
        /// come from the inherited GetID.
        /// </summary>
        [JsonProperty("_uid")]
        public int ID;

        [JsonProperty("price")]
        public int Price;

        [JsonProperty("bought")]
        public bool Bought;

        [JsonProperty("max_qty")]
        public int MaxQuantity;

        [JsonProperty("price_multi")]
        public int PriceMulti;

        [JsonProperty("multi")]
        public bool BuyMulti;

        [JsonIgnore]
        public string GenericProductID
        {
            get { return GetID(); }
        }

        [JsonIgnore]
        public System.Type GenericProductType
        {
            get { return typeof(PrismShopItem); }
        }

        [JsonIgnore]
        public float GenericProductPrice
        {
            // The integer price is widened to float for the generic product interface.
            get { return Price; }
        }

        [JsonIgnore]
        public string ItemID
        {
            get { return GetID(); }
        }

        [JsonIgnore]
        public Consumables.Types GenericProductCurrencyType
        {
            get { return Consumables.Types.PrismCurrency; }
        }

        [JsonIgnore]
        public Consumables.Types GenericProductConsumableType
        {
            get { return ConsumableType(); }
        }

        /// <summary>
        /// The item serves as its own consumable; JsonIgnore keeps these computed members out of
        /// serialized output.
        /// </summary>
        [JsonIgnore]
        public IConsumable GenericProductGetConsumble
        {
            get { return this; }
        }
    }
}
