/*
 * Shows a row of selectable cards read from gamedata and mirrors the picked one in a larger detail
 * panel. Start fills the card models from a comma-separated constant through SetUpCardsView, then
 * selects slot 0. OnClickSlot keeps _selectedIndex, the detail panel and the button states in
 * step, and OnClickConfirm reads that index. Confirming opens an alert whose only button sends the
 * choice to the server. Only a null error closes this window, broadcasts the completion event and
 * opens a treasure reveal of the chosen card.
 */
using System.Collections.Generic;
using Hail.UI;
using BELNEZA.Client;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.FTE
{
    public class FteChooseCardController : Hail.UI.WindowController
    {
        [SerializeField]
        private UICharacterCardView _SelectedCardView;

        [SerializeField]
        private TextMeshProUGUI _UnitNameText;

        [SerializeField]
        private TextMeshProUGUI _DescriptionText;

        [SerializeField]
        private TextMeshProUGUI _UnitTypeText;

        [SerializeField]
        private StatsDisplayController _StatsDisplay;

        [SerializeField]
        private List<UICharacterCardView> _SelectableCards;

        [SerializeField]
        private List<ButtonBaseController> _CardButtons;

        /// <summary>
        /// Card models resolved from the gamedata id list, in list order. SetUpCardsView fills this
        /// once, and it stays empty if the constant is missing or its id count differs from
        /// _SelectableCards. Unknown ids are skipped, so it can be shorter than the view list.
        /// </summary>
        private List<CardModel> _selectableCardModels = new List<CardModel>();

        /// <summary>
        /// -1 means nothing is selected yet. The first OnClickSlot call is therefore never rejected
        /// as a repeat, and OnClickConfirm returns early until a slot has been picked.
        /// </summary>
        private int _selectedIndex = -1;

        protected override void Start()
        {
            base.Start();
            SetUpCardsView();
            // Fills the detail panel straight away. If no models were loaded, the bounds check in
            // OnClickSlot turns this into a no-op.
            OnClickSlot(0);
        }

        public void OnClickSlot(int index)
        {
            // The index must fit both the view list and the model list, because a skipped card id
            // leaves fewer models than views.
            if (index < 0 || index >= _SelectableCards.Count || index >= _selectableCardModels.Count)
            {
                // Invalid index
                return;
            }
            if (index == _selectedIndex)
            {
                // Already selected this card
                return;
            }
            CardModel selectedCard = _selectableCardModels[index];
            SetUpUICard(_SelectedCardView, selectedCard);
            _UnitNameText.text = selectedCard.GetLocalizedName();
            // The description key is built from the upper-cased card id, for example id "abc"
            // gives "ID_ABC_DESC_FTE".
            _DescriptionText.text = LocalizationProvider.Localize("ID_" + selectedCard.ID.ToUpper() + "_DESC_FTE");
            _UnitTypeText.text = UICardUtility.GetLocalizedCardType(selectedCard.CardType);
            // Passes level 1 and the FTE display type. The remaining flags and the widget prefab
            // path are passed straight to StatsDisplayController.
            _StatsDisplay.SetStats(selectedCard, 1, StatInfoUtility.StatsDisplayType.FTE, false, false, false, "Hail/3.0_DeckManagement/CardInfoStatWidget", true);
            _selectedIndex = index;

            // Update the button states accordingly
            for (int i = 0; i < _CardButtons.Count; i++)
            {
                if (i == index)
                {
                    _CardButtons[i].SetState(ButtonState.SELECTED, true);
                }
                else
                {
                    _CardButtons[i].SetState(ButtonState.ACTIVE, true);
                }
            }
        }

        public void OnClickConfirm()
        {
            // Uses the same double bounds check as OnClickSlot. While _selectedIndex is still -1,
            // nothing happens.
            if (_selectedIndex < 0 || _selectedIndex >= _SelectableCards.Count || _selectedIndex >= _selectableCardModels.Count)
            {
                // Invalid index
                return;
            }
            // Captured here, so the callbacks below keep this card even if the selection changes
            // while the alert or the request is pending.
            CardModel selectedCard = _selectableCardModels[_selectedIndex];
            // Not run now. It is handed to the alert as the action of its single confirm button.
            System.Action onConfirm = () =>
            {
                // The server loading view is shown before the request and hidden first thing in
                // the callback, whether or not the request failed.
                Hail.UI.WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
                ClientManager.Instance.UserSettingsService.FTEChooseCard(selectedCard.ID, (err) =>
                {
                    Hail.UI.WindowsManager.HideLoading(LoadingViewType.SERVER);
                    // On error the window stays open with the same selection, so the player can
                    // confirm again.
                    if (err != null)
                    {
                        // Error
                        return;
                    }
                    Close();
                    GameEventsManager.Instance.BroadcastMessage("fte_choose_card_complete");
                    // Number of copies granted in the reveal. It falls back to 0 when the constant
                    // is absent.
                    int cardAmount = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("fte_choose_card_amount", 0);
                    List<TreasureRevealController.TreasureConfig> treasures = new List<TreasureRevealController.TreasureConfig>();
                    TreasureRevealController.TreasureConfig treasureConfig = new TreasureRevealController.TreasureConfig(selectedCard);
                    treasureConfig.Count = cardAmount;
                    treasures.Add(treasureConfig);

                    TreasureRevealController.TreasureRevealConfig revealConfig = new TreasureRevealController.TreasureRevealConfig();
                    revealConfig.Treasures = treasures;
                    // A missing or empty chest constant falls back to "silver".
                    string chestAddress = GamedataManager.Instance.Gamedata.Constants.GetStringConstant("fte_choose_card_chest_type");
                    if (string.IsNullOrEmpty(chestAddress))
                    {
                        chestAddress = "silver";
                    }
                    revealConfig.ChestId = chestAddress;
                    // The reveal-complete event is broadcast only when the reveal popup reports it
                    // has finished, after the earlier choose-card-complete event.
                    revealConfig.OnComplete = () =>
                    {
                        GameEventsManager.Instance.BroadcastMessage("fte_choose_card_reveal_complete");
                    };
                    // Opened on the POPUP layer and initialised on the next line, so revealConfig
                    // must be fully built before this point.
                    TreasureRevealController revealController = Hail.UI.WindowsManager.Open<TreasureRevealController>("Hail/2.0_MainHub/2.2.2_ChestOpening", Hail.UI.UILayer.POPUP, false);
                    revealController.Init(revealConfig);
                });
            };

            // The alert message formats the card's localized name into the localized body text.
            Alert.Show(new Alert.Config()
            {
                Title = LocalizationProvider.Localize("ID_FTE_CHOOSEANEPIC_TITLE"),
                Message = string.Format(LocalizationProvider.Localize("ID_FTE_CHOOSEANEPIC_BODY"), selectedCard.GetLocalizedName()),
                UILayer = Hail.UI.UILayer.POPUP,
                ButtonInfo = new List<string>()
                {
                    LocalizationProvider.Localize("ID_BUTTON_CONFIRM")
                },
                WindowActions = new List<System.Action>()
                {
                    onConfirm
                }
            });
        }

        private void SetUpCardsView()
        {
            // With no constant, both lists stay empty and no slot view is filled.
            string selectableCardIds = GamedataManager.Instance.Gamedata.Constants.GetStringConstant("fte_choose_card_ids");
            if (string.IsNullOrEmpty(selectableCardIds))
            {
                return;
            }
            // Split keeps any spaces around each id, and those spaces are passed unchanged to
            // FindByPK.
            string[] cardIds = selectableCardIds.Split(',');
            // The id count must exactly equal the number of slot views. For example, three views
            // with two ids leaves every slot unfilled.
            if (cardIds.Length != _SelectableCards.Count)
            {
                return;
            }
            for (int i = 0; i < cardIds.Length; i++)
            {
                CardModel cardModel = GamedataManager.Instance.Gamedata.Cards.FindByPK(cardIds[i]);
                if (cardModel == null)
                {
                    // An unknown id is skipped, which shifts every later model down one slot.
                    continue;
                }
                _selectableCardModels.Add(cardModel);
            }
            // Views beyond the model count are left as they are.
            for (int i = 0; i < _SelectableCards.Count && i < _selectableCardModels.Count; i++)
            {
                SetUpUICard(_SelectableCards[i], _selectableCardModels[i]);
            }
        }

        /// <summary>
        /// Builds an ACTIVE card face from the model's icon, cost and rarity, with cost shown and
        /// label hidden. It is used for both the slot cards and the detail view.
        /// </summary>
        private void SetUpUICard(UICharacterCardView cardView, CardModel cardModel)
        {
            UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();
            config.SpritePath = cardModel.Icon;
            config.Cost = cardModel.Cost;
            config.ShowCost = true;
            config.Rarity = cardModel.Rarity;
            config.State = UICharacterCardView.State.ACTIVE;
            config.ShowLabel = false;
            cardView.SetConfig(config);
        }
    }
}
