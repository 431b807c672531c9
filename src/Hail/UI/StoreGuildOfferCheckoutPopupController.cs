/*
 * Checkout popup for guild offers. After the base bundle popup fills its view for a product, it
 * rebuilds a gift container with one item cell per guild gift of that product. The gift lookup and
 * the prefab-choosing rules match those of the guild section display, so a drop gets the same
 * layout in the section and in this popup.
 */
namespace Hail.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using BELNEZA.Client.Model;
    using static BELNEZA.Client.Consumables;
    using BELNEZA.Keystone.UI;

    public class StoreGuildOfferCheckoutPopupController : StoreBundleCheckoutPopupController
    {
        [SerializeField]
        private Transform _GuildGiftsContainer = null;

        /// <summary>
        /// The base view is filled first and the gifts second; each call rebuilds the gift list
        /// from scratch.
        /// </summary>
        protected override void SetView(StoreProduct product, DecoratorConfig config)
        {
            base.SetView(product, config);
            SetupGuildGifts(product);
        }

        private void SetupGuildGifts(StoreProduct storeProduct)
        {
            // Requires ProductObj to be a Product or null. With null, the container is only
            // cleared.
            Product product = (Product)storeProduct.ProductObj;
            List<ProductDrop> drops = new List<ProductDrop>();
            if (product != null)
            {
                drops = product.GetGuildGifts();
            }

            for (int i = _GuildGiftsContainer.childCount - 1; i >= 0; --i)
            {
                Object.Destroy(_GuildGiftsContainer.GetChild(i).gameObject);
            }

            if (drops != null)
            {
                for (int i = 0; i < drops.Count; ++i)
                {
                    string layoutKey = GetLayout(drops[i]);
                    string layoutPath = "Hail/4.0_Store/ItemLayouts/pf_store_item_" + layoutKey;
                    StoreItemCell itemCell = UIPrefabsManager.Load<StoreItemCell>(layoutPath);
                    itemCell.transform.SetParent(_GuildGiftsContainer, false);
                    itemCell.Init(drops[i], storeProduct);
                }
            }
        }

        /// <summary>
        /// Returns card, chest or currency followed by "_bundle". An unlisted type whose ID lacks
        /// "chest" falls back to currency.
        /// </summary>
        private string GetLayout(ProductDrop drop)
        {
            Types consumableType = drop.ConsumableType();
            string result = string.Empty;
            switch (consumableType)
            {
                case Types.Card:
                    result = "card";
                    break;

                case Types.Chest:
                    result = "chest";
                    break;

                case Types.SoftCurrency:
                case Types.HardCurrency:
                    result = "currency";
                    break;

                case Types.Recipe:
                    if (drop.GetID().Contains("chest"))
                    {
                        result = "chest";
                    }
                    break;

                default:
                    if (drop.GetID().Contains("chest"))
                    {
                        result = "chest";
                    }
                    else
                    {
                        result = "currency";
                    }
                    break;
            }

            return result + "_bundle";
        }

    }
}
