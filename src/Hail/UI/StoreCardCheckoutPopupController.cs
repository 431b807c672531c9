/*
 * Drives the checkout popup for a single card product with limited stock and two buttons: one buys
 * a single card, the other buys every remaining card for soft currency. Setting the view reads the
 * remaining quantity and the multi-buy price from the product's PrismShopItem, passes the count to
 * the card stack animation, and then shows either the sold-out state or the priced buttons. A
 * click first finishes any running child animations, then locks the top bar and both buttons
 * before calling the stored callback. Refresh, PlayBuyOne and PlayBuyAll are public entry points
 * that redraw the count and animate the card stack.
 */
using System;
using UI;
using UnityEngine;

using TMPro;

using BELNEZA.Client.Model;
using static BELNEZA.Client.Consumables;

using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
    public class StoreCardCheckoutPopupController : StoreCheckoutPopupController
    {
        [SerializeField] private BELNEZA.Keystone.UI.ButtonBaseController _MultiButton;
        [SerializeField] private TextMeshProUGUI _MultiQuantityText;


        [SerializeField] private TextMeshProUGUI _CardsLeftAmount;
        [SerializeField] private StoreCardCheckoutAnimationController _CardAnimationGroup;
        [SerializeField] private GameObject _SoldOutObject;

        [SerializeField] private StoreCharacterCard _StoreCard;

        private string _cardID;
        private Action _buyMultipleCallback;

        /// <summary>
        /// Looked up from the service locator on each access, so the balance check uses whichever
        /// provider is registered at that moment.
        /// </summary>
        private BELNEZA.Keystone.Services.IUserStatProvider UserStatProvider { get { return BELNEZA.Keystone.Services.ServiceLocator.Get<BELNEZA.Keystone.Services.IUserStatProvider>(); } }


        public void Init( StoreProduct product, Action buyCallback, Action buyMultiCallback )
        {
            // The base Init stores the single-buy callback and calls the overridden SetView, so
            // stock, prices and sold-out state are applied before the multi callback and card id
            // are stored here.
            Init( product, buyCallback );
            _buyMultipleCallback = buyMultiCallback;
            _cardID = product.Id;

            DecoratorConfig config = new DecoratorConfig();
            config.ProductView = StoreProductView.GetStoreProductViewForKey(product.ViewId);
            _StoreCard.ConfigView(config);
        }

        public void Refresh( StoreProduct product, Action buyCallback, Action buyMultiCallback )
        {
            Init( product, buyCallback );
            _buyMultipleCallback = buyMultiCallback;
            _cardID = product.Id;
            // Unlike Init, this keeps the existing card view and only refreshes its bar.
            _StoreCard.RefreshBar();
        }

        public void PlayBuyOne()
        {
            // Lays out one card more than the current count, and the single-buy sequence then
            // decrements it again. With a count of 3, four cards are shown and the stack animates
            // back down to 3.
            _CardAnimationGroup.Setup(_CardAnimationGroup.CurrentCount + 1);
            _CardAnimationGroup.PlayBuy1Sequence();
        }

        public void PlayBuyAll( Action callback )
        {
            // The buttons stay locked for the whole sequence. The sold-out state is applied when
            // the animation completes, before the caller's callback runs.
            LockButtons( true );
            _CardAnimationGroup.PlayBuyAllSequence( () => {
                SetSoldOutState();
                if (callback != null)
                {
                    callback();
                }
            } );
        }

        protected override void SetView(StoreProduct product, DecoratorConfig config)
        {
            base.SetView(product, config);

            // Requires ProductObj to be a PrismShopItem; any other type leaves prismItem null.
            PrismShopItem prismItem = (product.ProductObj as PrismShopItem);
            int amount = prismItem.MaxQuantity;        //Amount of cards remaining
            int multiAmount = prismItem.PriceMulti;     //cost for the multiple cards
            
            _CardAnimationGroup.Setup(prismItem.MaxQuantity);
            if (prismItem.MaxQuantity <= 0)
            {//The Sold Out State
                SetSoldOutState();
            }
            else
            {//Still have cards to sell
                LockButtons(false);
                _Button.SetText( StoreUtilities.FormatPrice( product ) );
                _Button.SetTextMaterial( StoreUtilities.GetPriceMaterialStyle( product ) );
                if ( _MultiButton != null) {
                    _MultiButton.SetText( StoreUtilities.FormatPrice( Types.SoftCurrency, multiAmount ) );
                    // The multi-buy price is always shown, and its text style tells whether the
                    // player's soft currency covers it. For example, a price of 500 against a
                    // balance of 400 gets the INVALID style.
                    if (UserStatProvider.UserStat.SoftCurrency < multiAmount)
                    {
                        _MultiButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
                    }
                    else
                    {
                        _MultiButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
                    }
                }
                _MultiQuantityText.Text( string.Format( BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_4_2_CHECKOUT_BUY_X_CARDS"), amount) );
            }

            // Runs in both branches, so in the sold-out case the "0" written by SetSoldOutState is
            // replaced by the item's own quantity.
            _CardsLeftAmount.Text(amount.ToString());
        }

        /// <summary>
        /// Disables and hides both buy buttons and shows the sold-out object. Each of these is
        /// optional; _CardsLeftAmount is not.
        /// </summary>
        private void SetSoldOutState()
        {
            if (_Button != null)
            {
                _Button.SetState(ButtonState.DISABLED, true);
                _Button.gameObject.SetActive( false );
            }
            if (_MultiButton != null)
            {
                _MultiButton.SetState(ButtonState.DISABLED, true);
                _MultiButton.gameObject.SetActive( false );
            }
            if (_SoldOutObject != null)
            {
                _SoldOutObject.SetActive( true );
            }
            _CardsLeftAmount.Text( "0" );
        }

        public void ShowSuccessCallout()
        {
            CardModel model = GamedataProvider.Gamedata.Cards.GetCardModelByID(_cardID);
            // Nothing is shown when _cardID matches no card model.
            if (model != null)
            {
                GlobalCalloutsController.ShowCallout(
                    string.Format(BELNEZA.Client.Localization.LocalizationProvider.Localize("ID_STORE_CALLOUT_CARD_PURCHASED"), model.GetLocalizedName()),
                    GlobalCalloutsController.GetPresetPosition( GlobalCalloutsController.PresetPosition.TOP ),
                    "Hail/0.0_Global/HudTextCallout",
                    null );
            }
        }

        public void LockButtons( bool locked )
        {
            if (_Button != null)
            {
                _Button.Interactable = !locked;
            }
            if (_MultiButton != null)
            {
                _MultiButton.Interactable = !locked;
            }
        }

        public override void OnClickBuy()
        {
            // Unlike the base version, this also locks the multi-buy button. It first finishes
            // running child animations so the popup reaches its final state before the purchase
            // callback fires.
            Skip(); //skip any prior animations
            if (_TopBarContainer != null)
            {
                _TopBarContainer.LockUpdates(true, true);
            }

            LockButtons( true );
            if (_buyCallback != null)
            {
                _buyCallback();
            }
        }

        public void OnClickBuyMultiple()
        {
            Skip(); //skip any prior animations
            if (_TopBarContainer != null)
            {
                _TopBarContainer.LockUpdates(true, true);
            }

            LockButtons( true );
            if (_buyMultipleCallback != null)
            {
                _buyMultipleCallback();
            }
        }

        private void Skip()
        {
            // Only active children are searched, because GetComponentsInChildren without
            // includeInactive skips inactive objects. Animations that are not playing are left
            // alone.
            ISkippable[] skippables = GetComponentsInChildren<ISkippable>();

            for (int i = 0; i < skippables.Length; i++)
            {
                if (skippables[i].IsPlaying())
                {
                    skippables[i].Skip();
                }
            }
        }

        public void OnClickCard()
        {
            var cardInfoPopup = WindowsManager.Open<CardInfoPopupController>("Hail/3.0_DeckManagement/3.1_CardInfo", UILayer.POPUP, false);
            if (cardInfoPopup != null)
            {
                BELNEZA.Client.Model.UserCard userCard = CardManager.Instance.GetUserCardById(_cardID);
                // Cards the player doesn't own yet are shown at level 1.
                int CardLevel = userCard == null ? 1 : userCard.Level;

                CardModel card = GamedataProvider.Gamedata.Cards.GetCardModelByID(_cardID);
                cardInfoPopup.Init(card, CardLevel, false);
            }
        }
    }
}
