/*
 * A large store cell that replaces the base layout handling. Every SetLayout call destroys all
 * layout children and builds one item per nested view of the product, with no cap on their number.
 * Each item's layout comes from GetLayout, which can mark a lone chest as "chest_single". When
 * such an item exists, the chest product's guaranteed card counts per rarity are shown in a
 * separate container; otherwise that container is emptied.
 */
using System.Collections.Generic;
using static BELNEZA.Client.Consumables;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using UnityEngine;
using BELNEZA.Client.Model;
using BELNEZA.Client;
using TMPro;

namespace Hail.UI
{
    public class StoreLargeCellController : StoreBaseCellController, IDecoratable
    {
        // Editor

        [SerializeField]
        Transform _ChestCardAmountsContainer;

        // Methods

        protected override void SetLayout(string layoutId, StoreProduct productConfig, DecoratorConfig config)
        {
            // Pop all children
            for (int i = _LayoutContainer.childCount - 1; i >= 0; i--)
            {
                // The layout is always rebuilt, so the base class's reuse of an unchanged layout
                // never applies here. The base's layout-level SetDecorators call is not made
                // either.
                Destroy(_LayoutContainer.GetChild(i).gameObject);
            }

            List<StoreProductView.NestedView> nested = config.ProductView.GetNestedViews(productConfig);
            string chestId = string.Empty;

            // Create new layout
            if (nested != null)
            {
                for (int i = 0; i < nested.Count; i++)
                {
                    StoreProductView nestedViewData = StoreProductView.GetStoreProductViewForKey(nested[i].ViewId);
                    StoreProductView overrideProductView = StoreProductView.Clone(nestedViewData, nested[i].Quantity, string.Empty);

                    // nested.Count is passed so GetLayout can tell a single-item product from a
                    // multi-item one.
                    string layout = GetLayout(overrideProductView, nested.Count);

                    // Special case
                    if (layout.Contains("chest_single"))
                    {
                        // A "_single" suffix needs exactly one nested view, so at most one item
                        // can set chestId.
                        chestId = overrideProductView.ViewId;
                    }

                    string prefab = "Hail/4.0_Store/ItemLayouts/pf_store_item_" + layout;
                    StoreItemCell item = UIPrefabsManager.Load<StoreItemCell>(prefab);
                    item.transform.SetParent(_LayoutContainer, false);

                    // Init the insides
                    item.Init(overrideProductView);
                }
            }

            // Special case for chests:
            if (!string.IsNullOrEmpty(chestId))
            {
                // We need to preview the contents of the chest!
                Product product = ProductsManager.Instance.GetProductById(chestId);
                // The chest's view id doubles as the product id. An unknown id leaves the previous
                // card amounts in place.
                if (product != null)
                {
                    ChestData chestData = ChestData.GetChestDataForProduct(product);
                    SetChestCardAmounts(chestData);
                }
            }
            else if (_ChestCardAmountsContainer != null)
            {
                // Without a single chest, old rarity amounts are cleared so they do not carry over
                // from an earlier product.
                for (int i = _ChestCardAmountsContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(_ChestCardAmountsContainer.GetChild(i).gameObject);
                }
            }
        }

        // Populate the container with card rarity amount controllers.
        void SetChestCardAmounts(ChestData chestData)
        {
            // A null chest data returns before clearing, so any amounts already shown stay.
            if (chestData == null)
            {
                return;
            }
            if (_ChestCardAmountsContainer != null)
            {
                for (int i = _ChestCardAmountsContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(_ChestCardAmountsContainer.transform.GetChild(i).gameObject);
                }

                if (chestData.GuaranteedCountForRarity != null && chestData.GuaranteedCountForRarity.Length > 0)
                {
                    // The array index is cast to the rarity type. Example: counts {0, 3, 1} add
                    // two controllers, for rarity values 1 and 2, with 3 and 1 cards.
                    for (int i = 0; i < chestData.GuaranteedCountForRarity.Length; i++)
                    {
                        if (chestData.GuaranteedCountForRarity[i] <= 0)
                        {
                            continue;
                        }

                        CardRarityAmountController item = UIPrefabsManager.Load<CardRarityAmountController>("Hail/2.0_MainHub/CardRarityAmount");
                        item.transform.SetParent(_ChestCardAmountsContainer.transform, false);
                        item.Init((GameplayCommon.RarityTypes)i, chestData.GuaranteedCountForRarity[i]);
                    }
                }
            }
        }

        string GetLayout(StoreProductView dropView, int dropCount)
        {
            Types contentType = dropView.ConsumableType;
            string layout = string.Empty;
            // Only Recipe and unlisted types can yield "chest_single", and only when the view id
            // contains "chest" and dropCount is 1. A Types.Chest item always gets plain "chest".
            switch (contentType)
            {
                // Sub-layouts are handled differently, for now...
                case Types.Card:
                {
                    layout = "card";
                    break;
                }
                case Types.Chest:
                {
                    layout = "chest";
                    break;
                }
                case Types.SoftCurrency:
                case Types.HardCurrency:
                {
                    layout = "currency";
                    break;
                }
                case Types.Recipe:
                {
                    if (dropView.ViewId.Contains("chest"))
                    {
                        layout = "chest";
                    }
                    if (dropCount == 1)
                    {
                        layout += "_single";
                    }
                    break;
                }
                default:
                {
                    if (dropView.ViewId.Contains("chest"))
                    {
                        layout = "chest";
                        if (dropCount == 1)
                        {
                            layout += "_single";
                        }
                    }
                    else
                    {
                        // Non-chest unlisted types never get the suffix, even when alone.
                        layout = "currency";
                    }
                    break;
                }
            }
            return layout;
        }
    }
}
