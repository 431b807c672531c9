/*
 * A store decorator that shows a character card and its upgrade progress bar for a card id taken
 * from the product view or a drop. Setup uses the player's card, or a level-one card with nothing
 * accumulated when the player has none, and stops early when the card has no model. It builds the
 * card view once and reconfigures it on later calls. It then draws the bar and subscribes to card
 * and deck events that call Refresh to redraw the bar from fresh card data. Listeners are removed
 * when the object is destroyed.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;
using BELNEZA.Events;
using BELNEZA.Client.Model;
using BELNEZA.Client;
using UI;

namespace Hail.UI
{
    public class StoreCharacterCard : StoreDecorator
    {
        [SerializeField]
        Transform _CardContainer;

        [SerializeField]
        LoadoutSlotProgressBarController _ProgressBar;

        UICharacterCardView _characterCard;

        UserCard _card;

        /// <summary>
        /// Starting point for the animated bar; it stays -1 until Setup records the card's
        /// accumulated count.
        /// </summary>
        int _lastAccumulated = -1;

        public override void ConfigView(DecoratorConfig config)
        {
            // Uses the view's quantity for the "+N" label and Available for the card's locked
            // look.
            this.Setup(config.ProductView.ViewId, config.Available, config.ProductView.Quantity);
        }

        public override void ConfigView(DecoratorConfig decoratorConfig, ProductDrop drop)
        {
            this.Setup(drop.GetID(), decoratorConfig.Available, drop.GetQuantity());
        }

        void RegisterEvents()
        {
            GameEventsManager.Instance.RegisterListener("ON_CARD_COLLECTION_UPDATED", Refresh);
            GameEventsManager.Instance.RegisterListener("ON_DECKS_UPDATED", Refresh);
            GameEventsManager.Instance.RegisterListener("ON_CARD_UPGRADED", Refresh);
        }

        void OnDestroy()
        {
            GameEventsManager.Instance.UnregisterListener("ON_CARD_COLLECTION_UPDATED", Refresh);
            GameEventsManager.Instance.UnregisterListener("ON_DECKS_UPDATED", Refresh);
            GameEventsManager.Instance.UnregisterListener("ON_CARD_UPGRADED", Refresh);
        }

        void Setup(string cardId, bool active = true, int quantityOverride = -1)
        {
            // Create card view
            UserCard card = CardManager.Instance.GetUserCardById(cardId);
            if (card == null)
            {
                card = new UserCard();
                card.ID = cardId;
                card.Level = 1;
                card.Accumulated = 0;
            }

            // Without a model nothing is built, _card stays as before and no listeners are
            // registered.
            if (card.Model == null)
            {
                return;
            }
            _card = card;
            CreateCard(_card, active, quantityOverride);

            // Show bar
            UpdateBar(_card, false);

            // Start listening to changes for cards
            RegisterEvents();

            // Recorded after the static bar draw, so the first RefreshBar animates from this
            // value.
            _lastAccumulated = _card.Accumulated;
        }

        void Refresh()
        {
            // Only reachable after Setup, since listeners are registered after _card is set. The
            // bar is redrawn without animation, and _lastAccumulated is left alone.
            UserCard card = CardManager.Instance.GetUserCardById(_card.ID);
            if (card == null)
            {
                card = new UserCard();
                card.ID = _card.ID;
                card.Level = 1;
                card.Accumulated = 0;
            }
            _card = card;

            // Show bar
            UpdateBar(_card, false);
        }

        void CreateCard(UserCard card, bool active, int quantityOverride = -1)
        {
            // First look for old object
            if (_characterCard == null)
            {
                // Loaded once and kept; later calls only push a new config into the same view.
                _characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/StoreCharacterCard");
                ExpandToParent(_CardContainer, _characterCard.GetComponent<RectTransform>());
            }

            string icon = card.Model.Icon;

            if (card.Model.AvailableDateType == CardModel.AvailableType.Unreleased)
            {
                // Unreleased cards show a fixed placeholder icon instead of the model's own.
                icon = "icon_card_unreleased";
            }

            UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();
            config.SpritePath = icon;
            config.Cost = card.Model.Cost;
            config.Rarity = card.Model.Rarity;
            config.State = active ? UICharacterCardView.State.Idle : UICharacterCardView.State.Locked;
            // Example: a quantity of 5 shows "+5" in the rarity's secondary color. A quantity of
            // 1, or the default -1, shows no label.
            config.ShowLabel = quantityOverride > 1;
            if (config.ShowLabel)
            {
                config.LabelColor = global::UI.UIColorsHelper.GetRarityColor(card.Model.RarityType).SecondaryColor;
                config.MainText = "+" + quantityOverride;
            }
            _characterCard.SetConfig(config);
        }

        void ExpandToParent(Transform parent, RectTransform childRt)
        {
            // Stretching the anchors to the corners with zero size delta and position makes the
            // card fill the container exactly.
            childRt.transform.SetParent(parent, false);
            childRt.anchorMin = Vector2.zero;
            childRt.anchorMax = Vector2.one;
            childRt.sizeDelta = Vector2.zero;
            childRt.anchoredPosition = Vector2.zero;
        }

        void UpdateBar(UserCard card, bool animate = false)
        {
            int maxLevel = GamedataProvider.Gamedata.CardLevelRequirements.MaxLevelForRarity(card.Model.RarityType);
            // Duplicates needed to reach the next level, card.Level + 1.
            int duplicatesRequired = GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(card.Level + 1, card.Model.RarityType);
            SetBarState(card.Level, maxLevel, card.Accumulated, duplicatesRequired, animate);
        }

        void SetBarState(int currentLevel, int maxLevel, int accumulated, int required, bool animate = false)
        {
            // Determine state
            LoadoutSlotProgressBarController.BarState state = LoadoutSlotProgressBarController.BarState.Idle;

            // Example: level 4 of a maximum 10, with 12 accumulated against 10 required, is
            // Upgradable. Below 10 accumulated it is Idle, and any level at or above the maximum
            // is Max.
            if (currentLevel >= maxLevel)
            {
                state = LoadoutSlotProgressBarController.BarState.Max;
            }
            else
            {
                if (accumulated >= required)
                {
                    state = LoadoutSlotProgressBarController.BarState.Upgradable;
                }
            }

            if (_ProgressBar != null)
            {
                if (!animate)
                {
                    _ProgressBar.Set(accumulated, required, state);
                }
                else
                {
                    // The animated path starts from the previously recorded count and passes None
                    // instead of the state computed above. It then records the new count as the
                    // next start.
                    _ProgressBar.AnimateWithText(this._lastAccumulated, accumulated, required, LoadoutSlotProgressBarController.BarState.None, null, 1);
                    this._lastAccumulated = accumulated;
                }
            }
        }

        public void RefreshBar()
        {
            UpdateBar(_card, true);
        }
    }
}
