/*
 * Extends the section display for guild offers. Once the base coroutine has built the product
 * cells, it shows the player's guild name and icon. It then fills a second container with one item
 * cell per guild gift of the first product. The base sort runs in place beforehand, so that first
 * product is the cheapest. Each gift's cell prefab is chosen from its consumable type.
 */
namespace Hail.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using BELNEZA.Keystone;
    using BELNEZA.Keystone.Services;
    using UnityEngine;
    using BELNEZA.Client.Model;
    using static BELNEZA.Client.Consumables;

    public class StoreGuildDisplayController : StoreDisplayController
    {
        [SerializeField]
        private Transform _GuildGiftsContainer = null;

        [SerializeField]
        private GuildInfoWidgetController _GuildInfo = null;

        /// <summary>
        /// yield return on StartCoroutine suspends until the base routine finishes, including its
        /// per-cell frame waits, so the guild gifts are built after the product cells.
        /// </summary>
        protected override IEnumerator InternalInit(ViewConfig config)
        {
            yield return StartCoroutine(base.InternalInit(config));

            if (_GuildInfo != null)
            {
                // When no IUserStatProvider is registered, the guild info widget is left as it
                // was.
                IUserStatProvider userStatProvider = ServiceLocator.Get<IUserStatProvider>();

                if (userStatProvider != null)
                {
                    _GuildInfo.Set(userStatProvider.UserStat.GuildName, userStatProvider.UserStat.GuildIcon);
                }
            }

            if (config.Products.Count > 0)
            {
                SetupGuildGifts(config.Products[0]);
            }
        }

        /// <summary>
        /// ProductObj is cast directly to Product, so this expects a Product-backed StoreProduct; a
        /// null ProductObj yields no drops. The gift container is cleared in every case, so a
        /// product without gifts leaves it empty.
        /// </summary>
        private void SetupGuildGifts(StoreProduct storeProduct)
        {
            Product product = (Product)storeProduct.ProductObj;
            List<ProductDrop> drops = new List<ProductDrop>();
            if (product != null)
            {
                drops = product.GetGuildGifts();
            }

            for (int i = _GuildGiftsContainer.childCount - 1; i >= 0; --i)
            {
                GameObject.Destroy(_GuildGiftsContainer.GetChild(i).gameObject);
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
        /// Maps each drop to a layout key: Card to card, Chest to chest, and soft or hard currency
        /// to currency. A Recipe maps to chest only when its ID contains "chest". Any other type
        /// maps to chest or currency by the same ID test. A HardCurrency drop, for example, loads
        /// pf_store_item_currency_bundle.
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
