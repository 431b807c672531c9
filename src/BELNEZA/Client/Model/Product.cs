/*
 * Product holds one shop offer as the server sends it, read by Newtonsoft.Json using the JSON keys
 * in its attributes, and ProductWrapper carries a list of them under "products". Product meets
 * IGenericProduct by forwarding to its own fields and to the first entry of FeaturedItems. Those
 * entries are ProductDrop objects, which implement IConsumable and look up icons and text through
 * Consumables. The JsonIgnore fields and ProductInfo are filled or cached on the client.
 * OriginalProduct is resolved lazily from Payload through ProductsManager, and GetGuildGifts
 * parses the GuildGifts string once and keeps the result. ProductDropWrapper is the shape
 * AchievementService reads claimed drops and tokens from.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Model{
    public class Product : IGenericProduct{
        [JsonProperty("_id")]
        public string ID;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("desc")]
        public string Description;
        [JsonProperty("currencyType")]
        public int CurrencyType;
        [JsonProperty("price")]
        public float Price;
        [JsonProperty("gacha")]
        public bool Gacha;
        [JsonProperty("one_time_only")]
        public bool OneTimeOnly;
        [JsonProperty("tot_drops")]
        public int TotalDrops;
        [JsonProperty("prism")]
        public bool Prism; //this is for being a special item that was gotten as a result of a prism currency buy
        [JsonProperty("prism_refresh")]
        public int PrismRefresh;
        [JsonProperty("club")]
        public bool ClubCard;
        [JsonProperty("club_card_days")]
        public int ClubCardDays;
        [JsonProperty("bundle_id")]
        public string ProductBundleId;
        [JsonProperty("items")]
        public List<ProductDrop> FeaturedItems;
        [JsonProperty("tokens")]
        public ProductTokens Tokens;
        [JsonProperty("token_refresh")]
        public float TokenRefresh;

        [JsonProperty("expires")]
        public int ExpiresAt;

        [JsonProperty("category")]
        public string Category;

        [JsonProperty("recipe_name")]
        public string RecipeName;

        /// <summary>
        /// IsSubscriptionActive and SubscriptionDaysRemaining compare these timestamps with
        /// ClientManager.Instance.GetUTCTime(), so they must be on the same clock.
        /// </summary>
        [JsonProperty("sub_exp_at")]
        public int SubscriptionExpiresAt;

        [JsonProperty("sub_next_claim")]
        public int SubscriptionNextClaimAt;
        
        //sale offer
        [JsonProperty("payload")]
        public System.Object Payload;
        // If the user has purchased this item
        [JsonProperty("bought")]
        public bool Bought;

        // Guild Gifts
        [JsonProperty("guild_gifts")]
        public string GuildGifts;

        // The fields below are all local fields (not from server)
        [JsonIgnore]
        private Product _originalProduct;
        /// <summary>
        /// Set on the client. OriginalProduct discards a looked-up product whose ProductInfo is
        /// still null.
        /// </summary>
        public InAppPurchaseManager.ProductInfo ProductInfo;
        /// <summary>
        /// Cache for GetGuildGifts. Once it is set, later changes to GuildGifts are not parsed
        /// again.
        /// </summary>
        [JsonIgnore]
        private List<ProductDrop> _guildGuifts;

        public Product(){ }

        [JsonIgnore]
        public Product OriginalProduct{
            get{
                // Payload is turned into a string, parsed as a JSON object, and its
                // "original_prod" value is passed to ProductsManager.GetOriginalProductById. A
                // result without ProductInfo is dropped, and the cache then stays null, so the
                // lookup runs again on the next access. JObject.Parse throws if Payload's string
                // form is not a JSON object, and a missing "original_prod" key casts to a null id.
                if(_originalProduct == null && Payload != null){
                    JObject json = JObject.Parse(Payload.ToString());
                    string origId = (string)json["original_prod"];
                    _originalProduct = ProductsManager.Instance.GetOriginalProductById( origId );
                    if(_originalProduct != null && _originalProduct.ProductInfo == null){
                        _originalProduct = null;
                    }
                }
                return _originalProduct;
            }
        }

        #region IGenericProduct //so the Product class can work with either shop screen
        [JsonIgnore]
        public string GenericProductID{
            get{
                return ID;
            }
        }

        [JsonIgnore]
        public Type GenericProductType{
            get{
                return typeof(Product);
            }
        }

        [JsonIgnore]
        public float GenericProductPrice{
            get{
                return Price;
            }
        }

        [JsonIgnore]
        public string ItemID{
            get{
                // Only the first featured item is used. With no featured items, the exception is
                // caught at once, so the getter returns null and never throws to its caller. The
                // next two getters follow the same pattern with their own fallbacks.
                if(FeaturedItems != null && FeaturedItems.Count > 0){
                    return FeaturedItems[0].GetID();
                }else{
                    try{
                        throw new InvalidOperationException("If the product doesn't have a featured item we can't get an ID, returning null");
                    }catch(InvalidOperationException){
                        return null;
                    }
                }
            }
        }

        [JsonIgnore]
        public Consumables.Types GenericProductCurrencyType{
            get{
                // This is a plain cast of the server integer; nothing checks that it names a
                // defined member.
                return (Consumables.Types) CurrencyType;
            }
        }

        [JsonIgnore]
        public Consumables.Types GenericProductConsumableType{
            get{
                if (FeaturedItems != null && FeaturedItems.Count > 0){
                    // Without featured items this falls back to Consumables.Types.Ability rather
                    // than null.
                    return FeaturedItems[0].ConsumableType();
                }else{
                    try{
                        throw new InvalidOperationException("If the product doesn't have a featured item we can't get a consumable type, returning ability type");
                    }catch(InvalidOperationException){
                        return Consumables.Types.Ability;
                    }
                }
            }
        }

        [JsonIgnore]
        public IConsumable GenericProductGetConsumble{
            get{
                if (FeaturedItems != null && FeaturedItems.Count > 0){
                    return FeaturedItems[0];
                }else{
                    try{
                        throw new InvalidOperationException("If the product doesn't have a featured item we can't get a consumable, returning null");
                    }catch(InvalidOperationException){
                        return null;
                    }
                }
            }
        }

        [JsonIgnore]
        public bool HasConsumable{
            get{
                // This applies the same non-null, non-empty test as the getters above. When it
                // returns true, they return the first featured item instead of their fallbacks.
                if(FeaturedItems != null && FeaturedItems.Count > 0){
                    return true;
                }else{
                    return false;
                }
            }
        }
        #endregion

        public bool IsSubscriptionActive(){
            double currentTime = ClientManager.Instance.GetUTCTime();
            // The int timestamp is compared as a double. A product whose JSON has no "sub_exp_at"
            // keeps 0 here and reads as inactive for any positive current time.
            return SubscriptionExpiresAt > currentTime;
        }

        public int SubscriptionDaysRemaining(){
            double currentTime = ClientManager.Instance.GetUTCTime();
            double difference = SubscriptionExpiresAt - currentTime;
            // Gives whole days left, truncated toward zero by the int cast. 200000 seconds left
            // gives 2.31, so 2. 50000 seconds past expiry gives -0.58, so 0. 100000 seconds past
            // gives -1.
            return (int)(difference / (60 * 60 * 24));
        }


        public CatalogData GetCatalogData(){
            // Each call looks up catalog data for this product's ID through the service locator's
            // gamedata provider; nothing is cached.
            return Keystone.Services.ServiceLocator.Get<Keystone.Services.IGamedataProvider>().Gamedata.Catalog.FindByProductId(ID);
        }

        public string GetCurrencyIconPath(){
            // The path ends with whatever string Consumables.GetType yields for CurrencyType, so
            // the resource name must match it.
            return "UI/CommonIcons/Currency/" + Consumables.GetType(CurrencyType).ToString();
        }

        // Returns true if the client should open the IAP receipt, rather than the store 
        public bool IsIAP(){
            // Compares the raw integer CurrencyType with the integer value of the InAppPurchase
            // member.
            return (int)Consumables.Types.InAppPurchase == CurrencyType;
        }

        public List<ProductDrop> GetGuildGifts(){
            // After the first successful parse the same list object is returned each time. A null
            // or empty GuildGifts returns null without caching anything.
            if(_guildGuifts != null){
                return _guildGuifts;
            }

            if(string.IsNullOrEmpty(GuildGifts)){
                return null;
            }

            List<ProductDrop> drops = new List<ProductDrop>();
            // GuildGifts is a comma-separated list of key:quantity pairs. For example, "a:5,b:2"
            // yields two drops: key a with Quantity 5 and key b with Quantity 2.
            string[] split = GuildGifts.Split(',');
            if(split.Length > 0){
                for(int idx=0; idx<split.Length; ++idx){
                    string[] result = split[idx].Split( ':' );
                    // Entries without a colon are skipped, and anything after a second colon is
                    // ignored, so "a:3:x" gives key a with Quantity 3.
                    if(result.Length > 1){
                        IConsumable consumable = Consumables.FindItemByKey(result[0]);
                        ProductDrop drop = new ProductDrop();
                        drop.Key = result[0];
                        // int.Parse throws FormatException on a non-numeric quantity. That ends
                        // the parse before the cache is set.
                        drop.Quantity = int.Parse(result[1]);
                        // When FindItemByKey returns null, Type keeps its default of 0.
                        if(consumable != null){
                            drop.Type = (int)consumable.ConsumableType();
                        }
                        drops.Add(drop);
                    }
                }
            }

            _guildGuifts = drops;
            return drops;
        }
    }

    public class ProductWrapper{
        [JsonProperty("products")]
        public List<Product> Products;
        
        public ProductWrapper(){ }
    }

    /// <summary>
    /// One reward line. Type is the integer form of Consumables.Types, Key names the consumable,
    /// and Quantity is read from the "value" key.
    /// </summary>
    public class ProductDrop : IConsumable{
        [JsonProperty("type")]
        public int Type;
        [JsonProperty("key")]
        public string Key;
        [JsonProperty("value")]
        public int Quantity;
        [JsonProperty("bonus")]
        public int Bonus;

        public ProductDrop(){ }

        public string GetID(){
            return Key;
        }

        public Consumables.Types ConsumableType(){
            return (Consumables.Types) Type;
        }

        public string GetIcon(){
            // GetIcon, GetLocalizedName and GetLocalizedDescription each repeat the
            // Consumables.FindByProduct lookup on every call; nothing is cached on the drop.
            return Consumables.FindByProduct( this ).GetIcon();
        }

        public int GetQuantity(){
            return Quantity;
        }

        public string GetLocalizedName(){
            return Consumables.FindByProduct( this ).GetLocalizedName();
        }

        public string GetLocalizedDescription(){
            return Consumables.FindByProduct( this ).GetLocalizedDescription();
        }

        public int GetSellValue(){
            return 0; // we don't have any idea how much this is worth (sell value is something the player gets for selling back to vendor)
        }
    }

    public class ProductDropWrapper {
        [JsonProperty("drops")]
        public List<ProductDrop> Drops;
        [JsonProperty("tokens")]
        public ProductTokens Tokens;
        [JsonProperty("next_claim")]
        public int SubscriptionNextClaimAt;
        /// <summary>
        /// Starts as an empty string, which stays in place when the response has no "receipt_id"
        /// key.
        /// </summary>
        [JsonProperty("receipt_id")]
        public string receipt = string.Empty;

        public ProductDropWrapper() { }
    }

    public class ProductTokens {
        [JsonProperty("inventory")]
        public int Inventory;
        [JsonProperty("c")]
        public int Count;
        [JsonProperty("e_at")]
        public long ExpiresAt;
        [JsonProperty("max")]
        public int MaxFreeTokens;
        [JsonProperty("used_count")]
        public int TotalUsedCount;

        public ProductTokens() { }
        /// <summary>
        /// Sum of Inventory and the "c" count; for example, Inventory 3 and Count 2 give 5.
        /// </summary>
        public int Total {
            get {
                return Inventory + Count;
            }
        }
    }
}
