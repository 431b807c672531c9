/*
 * Holds the display data for one store entry, or for one item inside an entry. The data covers
 * view id, localized name and description, consumable type, image, quantity, league, bonus labels,
 * cell background and nested contents. Views are built from a Product, a ProductDrop or a
 * PrismShopItem. For a Product, the JSON-mapped fields can also come from its payload, which
 * Override merges over the built values. GetNestedViews turns contents into id and quantity pairs,
 * creating any missing view and registering it with the IStoreProductViewsProvider service.
 */
namespace Hail.UI
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using BELNEZA.Client.Service;
    using BELNEZA.Client.Model;
    using BELNEZA.Client;
    using static BELNEZA.Client.Consumables;
    using BELNEZA.Client.Gamedata;
    using BELNEZA.Keystone.Services;

    public class StoreProductView
    {
        /// <summary>
        /// The JsonIgnore fields are never filled from a payload, so a deserialized override always
        /// carries them at their defaults.
        /// </summary>
        [JsonIgnore]
        public string ViewId = null;
        [JsonIgnore]
        public string NameLoc = string.Empty;
        [JsonIgnore]
        public string DescLoc = string.Empty;
        [JsonIgnore]
        public Types ConsumableType;

        /// <summary>
        /// Defaults to -1. Override copies whatever the override holds, so a payload without
        /// "league" sets it back to -1.
        /// </summary>
        [JsonProperty("league")]
        public int League = -1;

        [JsonProperty("img")]
        public string Image = string.Empty;

        [JsonProperty("bonus")]
        public string[] BonusLabel = null;

        [JsonProperty("qty")]
        public int Quantity = 0;

        [JsonProperty("cell_bg")]
        public string CellBackground = string.Empty;

        [JsonProperty("contents")]
        public List<GamedataKeyValueStringInteger> Contents = null;

        public StoreProductView()
        {
        }

        public StoreProductView(string viewId)
        {
            ViewId = viewId;
        }

        /// <summary>
        /// The consumable type and quantity are read only when the product has a consumable;
        /// otherwise they keep their defaults. A non-empty payload is parsed as this same type and
        /// merged through Override, so payload values win wherever Override lets them.
        /// </summary>
        public StoreProductView(Product product)
        {
            ViewId = product.ID;
            NameLoc = ServiceLocator.Get<ILocalizationProvider>().Localize(product.Name);
            DescLoc = ServiceLocator.Get<ILocalizationProvider>().Localize(product.Description);
            Image = string.Empty;
           
            if (product.HasConsumable)
            {
                ConsumableType = product.GenericProductConsumableType;
            }

            if (product.HasConsumable)
            {
                Quantity = product.GenericProductGetConsumble.GetQuantity();
            }

            string payload =  product.Payload == null ? string.Empty : product.Payload.ToString();
   
            if (!string.IsNullOrEmpty(payload))
            {
                // Only JSON-mapped fields are set on overrideData. Its NameLoc and DescLoc stay
                // empty, so Override keeps the localized name and description computed above.
                StoreProductView overrideData = JsonConvert.DeserializeObject<StoreProductView>(payload);
                Override(overrideData);
            }
        }

        public StoreProductView(string id, ProductDrop product)
        {
            ViewId = id;
            NameLoc = product.GetLocalizedName();
            DescLoc = product.GetLocalizedDescription();
            Image = product.GetIcon();
            Quantity = product.GetQuantity();
            ConsumableType = product.ConsumableType();
        }

        public StoreProductView(PrismShopItem product)
        {
            ViewId = product.GenericProductID;
            NameLoc = product.GetLocalizedName();
            DescLoc = product.GetLocalizedDescription();
            Image = product.GetIcon();

            ConsumableType = product.GenericProductConsumableType;


            if (product.GenericProductGetConsumble != null)
            {
                Quantity = product.GenericProductGetConsumble.GetQuantity();
            }
        }

        public override string ToString()
        {
            return string.Format("ViewId: "+ViewId+" Type: "+ConsumableType+" NameLoc: "+NameLoc);
        }

        /// <summary>
        /// Builds a copy through the id constructor and copies every field except Contents, which
        /// stays null; BonusLabel shares the original's array instance. quantityOverride applies
        /// only when above zero, and idOverride only when non-empty. Clone(v, 5) keeps v's id with
        /// quantity 5, while Clone(v, 0, "gem") keeps v's quantity under the id gem.
        /// </summary>
        public static StoreProductView Clone(StoreProductView originalView, int quantityOverride = -1, string idOverride = "")
        {
            StoreProductView result = new StoreProductView(originalView.ViewId);
            result.NameLoc = originalView.NameLoc;
            result.DescLoc = originalView.DescLoc;
            result.ConsumableType = originalView.ConsumableType;
            result.Image = originalView.Image;
            result.BonusLabel = originalView.BonusLabel;
            result.Quantity = originalView.Quantity;
            result.CellBackground = originalView.CellBackground;
            result.League = originalView.League;

            if (quantityOverride > 0)
            {
                result.Quantity = quantityOverride;
            }

            if (!string.IsNullOrEmpty(idOverride))
            {
                result.ViewId = idOverride;
            }
            
            return result;
        }

        /// <summary>
        /// Image, NameLoc and DescLoc are replaced only by non-empty values, and Quantity only by a
        /// positive one. League, Contents, BonusLabel and CellBackground are always replaced, even
        /// by null or -1. Example: current Quantity 100 and Image "a" with override Quantity 0 and
        /// Image "b" give Quantity 100 and Image "b".
        /// </summary>
        public void Override(StoreProductView overrideProductView)
        {
            League = overrideProductView.League;
            Image = string.IsNullOrEmpty(overrideProductView.Image) ? Image : overrideProductView.Image;
            NameLoc = string.IsNullOrEmpty(overrideProductView.NameLoc) ? NameLoc : overrideProductView.NameLoc;
            DescLoc = string.IsNullOrEmpty(overrideProductView.DescLoc) ? DescLoc : overrideProductView.DescLoc;
            Quantity = overrideProductView.Quantity <= 0 ? Quantity : overrideProductView.Quantity;
            Contents = overrideProductView.Contents;
            BonusLabel = overrideProductView.BonusLabel;
            CellBackground = overrideProductView.CellBackground;
        }

        /// <summary>
        /// One entry of a product's contents: the view id to display and how many.
        /// </summary>
        public class NestedView
        {
            public string ViewId;
            public int Quantity;
        }

        /// <summary>
        /// Payload contents take precedence over the product's drop list. When both are null or
        /// empty, the result is null rather than an empty list.
        /// </summary>
        public List<NestedView> GetNestedViews(StoreProduct product)
        {
            if (Contents != null && Contents.Count > 0)
            {
                return CreateContentsInfoFromKeyVal(Contents);
            }
            else if (product.Contents != null && product.Contents.Count > 0)
            {
                return CreateContentsInfoFromDrops(product.Contents);
            }

            return null;
        }

        private List<NestedView> CreateContentsInfoFromKeyVal(List<GamedataKeyValueStringInteger> contentsKeyVals)
        {
            List<NestedView> result = new List<NestedView>();
            for (int i = 0; i < contentsKeyVals.Count; ++i)
            {
                // A key with a registered view reuses that view's id and takes its quantity from
                // the key/value pair.
                StoreProductView view = GetStoreProductViewForKey(contentsKeyVals[i].Key);
                
                if(view != null)
                {
                    NestedView nView = new NestedView 
                    {
                        ViewId = view.ViewId,
                        Quantity = contentsKeyVals[i].GetValue()
                    };
                    result.Add(nView);
                }
                else
                {
                    NestedView nView = new NestedView ();
                     //a key with no related view payload, try to create a guessed one
                     string key = contentsKeyVals[i].Key;
                     // The drop's type is set only when the key matches a known consumable;
                     // otherwise it keeps the ProductDrop default.
                     IConsumable cons = Consumables.FindItemByKey(key);
                        
                     ProductDrop drop = new ProductDrop();
                     drop.Key = key;
                     drop.Quantity = contentsKeyVals[i].GetValue();
                     if(cons != null)
                        drop.Type = (int)cons.ConsumableType();

                     view = new StoreProductView(key, drop);
                     // Registers the guessed view, whose ViewId is this key, with the views
                     // provider.
                     AddStoreProductViewForKey(view);
                     nView.ViewId = view.ViewId;
                     nView.Quantity = drop.GetQuantity();
                     result.Add(nView);
                }
            }

            return result;
        }

        private List<NestedView> CreateContentsInfoFromDrops(List<ProductDrop> drops)
        {
            List<NestedView> result = new List<NestedView>();
            for (int i = 0; i < drops.Count; ++i)
            {
                string key = drops[i].Key;
                if (string.IsNullOrEmpty(key))
                {
                    // Drops without a key are keyed by their consumable type name, so keyless
                    // drops of the same type look up the same view.
                    key = drops[i].ConsumableType().ToString();
                }

                StoreProductView view = GetStoreProductViewForKey(key);
                NestedView nView = new NestedView();
                if (view != null)
                {
                    nView.ViewId = view.ViewId;
                    nView.Quantity = drops[i].GetQuantity();
                }
                else
                {
                    view = new StoreProductView(key, drops[i]);
                    AddStoreProductViewForKey(view);
                    nView.ViewId = view.ViewId;
                    nView.Quantity = drops[i].GetQuantity();
                }
                result.Add(nView);
            }
            return result;
        }

        /// <summary>
        /// Both helpers resolve IStoreProductViewsProvider through ServiceLocator on every call.
        /// </summary>
        public static void AddStoreProductViewForKey(StoreProductView view)
        {
            //usually nested views which consumables not defined in the store, contained in any store product's content
            ServiceLocator.Get<IStoreProductViewsProvider>().AddViewForProduct(view);
        }

        public static StoreProductView GetStoreProductViewForKey(string key)
        {
            return ServiceLocator.Get<IStoreProductViewsProvider>().GetViewForStoreProduct(key);
        }

    }
}
