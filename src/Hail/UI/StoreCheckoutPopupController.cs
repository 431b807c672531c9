/*
 * Base checkout popup. Init stores the buy callback, builds a DecoratorConfig from the product's
 * view id, and lets the virtual SetView fill in the title, description and price. It then passes
 * the same config to every decorator. Subclasses override SetView to add their own content.
 * Clicking buy locks top bar updates, disables the button and invokes the stored callback.
 */
using BELNEZA.Client.Model;
using System.Collections.Generic;
using TMPro;

using UnityEngine;

using BELNEZA.Keystone.UI;
using System;
using UI;


namespace Hail.UI
{
    public class StoreCheckoutPopupController : WindowController
    {
        [SerializeField] protected PopupTopBarContainer _TopBarContainer;
        [SerializeField] protected TextMeshProUGUI _TitleText;
        [SerializeField] protected TextMeshProUGUI _DescriptionText;
        [SerializeField] protected BELNEZA.Keystone.UI.ButtonBaseController _Button;
        [SerializeField] private List<StoreDecorator> _Decorators;

        protected Action _buyCallback;


        public void Init( StoreProduct product, Action buyCallback )
        {
            _buyCallback = buyCallback;

            DecoratorConfig config = new DecoratorConfig();
            config.ProductView = StoreProductView.GetStoreProductViewForKey(product.ViewId);

            // SetView runs before the decorators, so overrides can rely on config.ProductView
            // being set but not on anything the decorators write.
            SetView(product, config);
            SetDecorators(config);

            if (_TopBarContainer != null)
            {
                // Updates are unlocked when the popup is filled and locked again on buy.
                _TopBarContainer.LockUpdates(false, true);
            }
        }

        protected virtual void SetView( StoreProduct product, DecoratorConfig config )
        {
            _TitleText.Text( string.Format( BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_STORE_CHECKOUT_TITLE_FORMAT"), config.ProductView.NameLoc ) );
            _DescriptionText.Text( string.Format( BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_STORE_CHECKOUT_DESC_FORMAT"), config.ProductView.DescLoc ) );
        
            _Button.SetText( StoreUtilities.FormatPrice( product ) );
            _Button.SetTextMaterial( StoreUtilities.GetPriceMaterialStyle( product ) );
        }

        void SetDecorators( DecoratorConfig config)
        {
            for (int i = 0; i < _Decorators.Count; i++)
            {
                _Decorators[i].ConfigView(config);
            }
        }

        public virtual void OnClickBuy()
        {
            if (_TopBarContainer != null)
            {
                _TopBarContainer.LockUpdates(true, true);
            }
            _Button.Interactable = false;
            if (_buyCallback != null)
            {
                _buyCallback();
            }
        }
    }
}
