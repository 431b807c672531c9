/*
 * Drives one store cell from a StoreProduct. Init resolves the product's view data and picks a
 * state. It then applies decorators, background, layout, price and bonus label in that order, and
 * finally remembers the background and layout ids in _lastViewConfig. On the first Init the
 * background and layout prefabs are loaded into their containers. On later calls a prefab is
 * swapped only when its id changed; otherwise the existing one is reused. The state decides both
 * the button look and whether OnClick buys or shows an unavailable callout.
 */
using System.Collections.Generic;
using static BELNEZA.Client.Consumables;
using BELNEZA.Keystone.UI;
using UnityEngine;
using TMPro;
using System;
using BELNEZA.Events;
using BELNEZA.Client.Model;

namespace Hail.UI
{
    public class StoreBaseCellController : UIMonoBehaviour, IDecoratable
    {
        // Constructs
        public enum State
        {
            Idle,
            Inactive,
            Locked
        }

        /// <summary>
        /// Prefab suffixes of the current background and layout, compared on the next Init to
        /// decide whether to reload.
        /// </summary>
        public class ViewConfig
        {
            public string bgId = string.Empty;
            public string layoutId = string.Empty;
        }

        // Editor

        [SerializeField]
        Transform _BackgroundContainer;

        [SerializeField]
        protected Transform _LayoutContainer;

        [SerializeField]
        protected StorePriceController _PriceController;

        [SerializeField]
        protected StoreBonusLabelController _StoreBonusLabel;

        [SerializeField]
        List<StoreDecorator> _Decorators;

        [SerializeField]
        protected ButtonBaseController _Button;

        //----------------------------------------------

        StoreProduct _storeProduct;
        StoreBaseCellController.State _currentState;
        protected StoreProductView _productViewData;

        /// <summary>
        /// Null until the first Init finishes. SetBackground and SetLayout use that null to know
        /// they must load rather than compare.
        /// </summary>
        ViewConfig _lastViewConfig;

        public void Init(StoreProduct product)
        {
            _storeProduct = product;
            _productViewData = StoreProductView.GetStoreProductViewForKey(product.Id);

            // Determine state
            State state = State.Idle;
            // Example: an in-app purchase product is Inactive while purchases are unavailable,
            // even if Active is true. Any product with Active false is Inactive too.
            if (product.PriceType == Types.InAppPurchase && !InAppPurchaseManager.InAppPurchaseAvailable())
            {
                state = State.Inactive;
            }
            else if (!product.Active)
            {
                state = State.Inactive;
            }
            // Must run before GetBackgroundId, which reads _currentState to choose the inactive
            // background.
            SetState(state);

            // Set decorators
            DecoratorConfig config = new DecoratorConfig();
            // The same config goes to the cell's own decorators here and, inside SetLayout, to the
            // layout's decorators.
            config.ProductView = _productViewData;
            // Decorators receive availability from Active alone, not from the
            // purchase-availability check above.
            config.Available = _storeProduct.Active;

            // Get next view config
            ViewConfig viewConfig = new ViewConfig();
            // Ids are computed before anything is shown. _lastViewConfig is only replaced at the
            // end of Init, so the steps below compare against the previous Init's ids.
            viewConfig.layoutId = GetLayoutId(product);
            viewConfig.bgId = GetBackgroundId(product);

            // Show views
            SetDecorators(config);
            SetBackground(viewConfig.bgId);
            SetLayout(viewConfig.layoutId, product, config);

            // Set the price
            SetPrice(product);

            // Set the bonus label
            SetBonusLabel(product);

            // Update last config
            _lastViewConfig = viewConfig;
        }

        void SetState(State state)
        {
            switch (state)
            {
                case State.Idle:
                    if (_Button != null)
                    {
                        _Button.SetState(ButtonState.ACTIVE, true);
                    }
                    break;
                case State.Inactive:
                case State.Locked:
                    if (_Button != null)
                    {
                        _Button.SetState(ButtonState.DISABLED, true);
                    }
                    break;
            }
            // Set after either branch, so the button stays interactable in every state and OnClick
            // itself tells Idle from the rest.
            _Button.Interactable = true;
            _currentState = state;
        }

        void SetPrice(StoreProduct productConfig)
        {
            _PriceController.SetProduct(productConfig);
        }

        void SetBonusLabel(StoreProduct productConfig)
        {
            if (_StoreBonusLabel != null)
            {
                // A null or empty label array hides the bonus label; otherwise its strings go to
                // StoreBonusLabelController.Set.
                if (_productViewData != null && _productViewData.BonusLabel != null && _productViewData.BonusLabel.Length > 0)
                {
                    _StoreBonusLabel.gameObject.SetActive(true);
                    _StoreBonusLabel.Set(_productViewData.BonusLabel);
                }
                else
                {
                    _StoreBonusLabel.gameObject.SetActive(false);
                }
            }
        }

        string GetBackgroundId(StoreProduct product)
        {
            // Example: an Idle product with CellBackground "gold" gives "gold", and an Idle
            // product without one gives "default". Any other state gives "inactive". The id
            // becomes the suffix of the background prefab path.
            string result = "default";

            if (_currentState == State.Idle)
            {
                if (_productViewData != null && !string.IsNullOrEmpty(_productViewData.CellBackground))
                {
                    result = _productViewData.CellBackground;
                }
                else
                {
                    result = "default";
                }
            }
            else
            {
                result = "inactive";
            }
            return result;
        }

        void SetBackground(string bgId)
        {
            // Only load
            if (_lastViewConfig == null)
            {
                GameObject go = UIPrefabsManager.Load("Hail/4.0_Store/CellBackgrounds/pf_store_cell_background_" + bgId);
                go.transform.SetParent(_BackgroundContainer, false);
            }
            // Destroy and load new prefab
            else if (_lastViewConfig != null && !_lastViewConfig.bgId.Equals(bgId))
            {
                // When the id matches the previous one, neither branch runs and the loaded
                // background stays. On a change only child 0 is removed, and Destroy takes effect
                // at the end of the frame.
                if (_BackgroundContainer != null && _BackgroundContainer.childCount > 0)
                {
                    Destroy(_BackgroundContainer.GetChild(0).gameObject);
                }
                GameObject go = UIPrefabsManager.Load("Hail/4.0_Store/CellBackgrounds/pf_store_cell_background_" + bgId);
                go.transform.SetParent(_BackgroundContainer, false);
            }
        }

        string GetLayoutId(StoreProduct productConfig)
        {
            // Example: a Card view whose product has two contents first gets "card" and is then
            // turned into "bundle". With one content it stays "card".
            Types contentType = _productViewData.ConsumableType;

            string layoutId = string.Empty;

            // Treat chests and bundles specially!
            switch (contentType)
            {
                // Sub-layouts are handled differently, for now...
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
                default:
                {
                    // For other consumable types the store section decides: the chests section
                    // gets "chest" and every other section gets "currency".
                    if (productConfig.SectionType == StoreController.Section.Chests)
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

            // More than one content on either the product or its view makes the cell a bundle,
            // whatever the type chose above.
            if ((productConfig.Contents != null && productConfig.Contents.Count > 1) ||
                (_productViewData.Contents != null && _productViewData.Contents.Count > 1))
            {
                layoutId = "bundle";
            }

            return layoutId;
        }

        protected virtual void SetLayout(string layoutId, StoreProduct productConfig, DecoratorConfig config)
        {
            // Assigned in every branch: freshly loaded on the first Init or on an id change,
            // otherwise taken from the child already under _LayoutContainer.
            StoreBaseCellLayout targetLayout;

            // Only load
            if (_lastViewConfig == null)
            {
                string prefab = "Hail/4.0_Store/CellLayouts/pf_store_cell_layout_" + layoutId;
                targetLayout = UIPrefabsManager.Load<StoreBaseCellLayout>(prefab);
                targetLayout.transform.SetParent(_LayoutContainer, false);
            }
            // Destroy and load new prefab
            else if (_lastViewConfig != null && !_lastViewConfig.layoutId.Equals(layoutId))
            {
                if (_LayoutContainer != null && _LayoutContainer.childCount > 0)
                {
                    Destroy(_LayoutContainer.GetChild(0).gameObject);
                }
                string prefab = "Hail/4.0_Store/CellLayouts/pf_store_cell_layout_" + layoutId;
                targetLayout = UIPrefabsManager.Load<StoreBaseCellLayout>(prefab);
                targetLayout.transform.SetParent(_LayoutContainer, false);
            }
            // Get the current layout and reconfigure it
            else
            {
                // Reached only when the layout id is unchanged, so the container still holds the
                // prefab loaded for it earlier.
                targetLayout = _LayoutContainer.GetChild(0).GetComponent<StoreBaseCellLayout>();
            }
            targetLayout.SetDecorators(config);

            // Only the bundle layout needs the product's nested views; the others stop after their
            // decorators.
            StoreBundleCellLayout bundleLayout = targetLayout as StoreBundleCellLayout;
            if (bundleLayout != null)
            {
                // Bundle items are loaded into their slots on every Init, in place of earlier ones.
                bundleLayout.SetBundleItems(config.ProductView, productConfig);
            }
        }

        public void OnClick()
        {
            // Non-Idle cells never buy. The callout is placed on the cell's position converted to
            // a UI rect.
            if (_currentState == State.Idle)
            {
                if (_storeProduct != null && _storeProduct.BuyAction != null)
                {
                    // The buy callback receives the product and the cell's world position. A
                    // missing product or callback makes the click do nothing.
                    _storeProduct.BuyAction(_storeProduct, transform.position);
                }
            }
            else
            {
                GlobalCalloutsController.ShowCallout("This purchase is not available!",
                    WindowsManager.ScreenPointToUIRect(WindowsManager.WorldToUIScreen(transform.position)),
                    "Hail/0.0_Global/HudTextCallout", null);
            }
        }

        //-------------------------------------------------------------
        // Decorators
        //-------------------------------------------------------------

        public List<StoreDecorator> Decorators { get { return _Decorators; } }

        public void SetDecorators(DecoratorConfig config)
        {
            for (int i = 0; i < Decorators.Count; i++)
            {
                // Null list entries are skipped, so an empty slot in the serialized list is
                // allowed.
                if (Decorators[i] != null)
                {
                    Decorators[i].ConfigView(config);
                }
            }
        }
    }
}
