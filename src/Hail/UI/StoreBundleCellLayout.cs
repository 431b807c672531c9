/*
 * Fills the two item slots of a bundle cell layout with item prefabs built from the product's
 * nested views. Each call first destroys whatever the slots held, then takes at most the first two
 * nested views. For each one it picks an item layout from the consumable type and loads the
 * matching bundle item prefab into slot one or two. It then initialises that item with the view
 * returned by Clone for the nested entry's quantity.
 */
using System.Collections.Generic;
using static BELNEZA.Client.Consumables;
using UnityEngine;
using BELNEZA.Client;
using TMPro;
using BELNEZA.Events;

namespace Hail.UI
{
    public class StoreBundleCellLayout : StoreBaseCellLayout, IDecoratable
    {
        // Editor
        [SerializeField]
        Transform _Item1;

        [SerializeField]
        Transform _Item2;

        // Methods

        public void SetBundleItems(StoreProductView productView, StoreProduct productConfig)
        {
            List<StoreProductView.NestedView> nested = productView.GetNestedViews(productConfig);

            // Items of an earlier layout of this cell are removed first.
            for (int i = _Item1.childCount - 1; i >= 0; i--)
            {
                // Iterating back to front keeps the remaining child indexes valid. Destroy takes
                // effect at the end of the frame, so old items linger until then.
                Destroy(_Item1.GetChild(i).gameObject);
            }
            for (int i = _Item2.childCount - 1; i >= 0; i--)
            {
                Destroy(_Item2.GetChild(i).gameObject);
            }

            // A null nested list leaves both slots empty after the clearing above.
            if (nested != null)
            {
                for (int i = 0; i < nested.Count; i++)
                {
                    // Hard cap of 2 items for layout
                    if (i >= 2)
                    {
                        break;
                    }

                    StoreProductView nestedViewData = StoreProductView.GetStoreProductViewForKey(nested[i].ViewId);
                    // nested[i].ViewId is used as the view lookup key, and Clone receives that
                    // entry's quantity and an empty string.
                    StoreProductView overrideProductView = StoreProductView.Clone(nestedViewData, nested[i].Quantity, string.Empty);

                    Types consumableType = overrideProductView.ConsumableType;

                    string layoutId = string.Empty;
                    switch (consumableType)
                    {
                        case Types.Card:
                        {
                            layoutId = "card";
                            break;
                        }
                        case Types.Chest:
                        {
                            layoutId = "chest";
                            break;
                        }
                        case Types.SoftCurrency:
                        case Types.HardCurrency:
                        {
                            layoutId = "currency";
                            break;
                        }
                        case Types.Recipe:
                        {
                            // Recipes are checked by the product's content id at the same index
                            // rather than by the view id, so nested views must line up with
                            // productConfig.Contents. Without "chest" in that id, layoutId stays
                            // empty.
                            if (productConfig.Contents[i].GetID().Contains("chest"))
                            {
                                layoutId = "chest";
                            }
                            break;
                        }
                        default:
                        {
                            // Example: a view id containing "chest" gives "chest", and anything
                            // else gives "currency".
                            if (overrideProductView.ViewId.Contains("chest"))
                            {
                                layoutId = "chest";
                            }
                            else
                            {
                                layoutId = "currency";
                            }
                            break;
                        }
                    }

                    // Example: layout "card" loads pf_store_item_card_bundle from the ItemLayouts
                    // folder.
                    string prefab = "Hail/4.0_Store/ItemLayouts/pf_store_item_" + layoutId + "_bundle";
                    StoreItemCell item = UIPrefabsManager.Load<StoreItemCell>(prefab);
                    if (i == 0)
                    {
                        item.transform.SetParent(_Item1, false);
                    }
                    else if (i == 1)
                    {
                        item.transform.SetParent(_Item2, false);
                    }

                    // Init the insides
                    item.Init(overrideProductView);
                }
            }
        }
    }
}
