/*
 * Popup showing one chest slot's contents, the single action its state allows, and an optional
 * rewarded-video button. Init stores the slot config and the caller's open handler, starts a
 * once-a-second price refresh and fills the view. Refresh sets name, icon, rank and guaranteed
 * contents, then SetupChestState shows the layout for the state and picks _buttonClickAction. A
 * tap disables both buttons and hands the config to the open handler; the popup closes when that
 * handler calls back. The video path may first start the timer, then requests the ad and on
 * success broadcasts REFRESH_CHEST_SLOTS and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Events;
using BELNEZA.FTE;
using BELNEZA.Keystone.Services;
using System.Collections;

namespace Hail.UI
{

    public class ChestInfoPopupController : WindowController
    {
        [SerializeField] StateLayout _UnlockTimeGroup;
        [SerializeField] StateLayout _UnlockingGroup;
        [SerializeField] GameObject _ReadyGroup;
        [SerializeField] GameObject _UnlockingMessageGroup;
        [SerializeField] TextMeshProUGUI _ChestName;
        [SerializeField] ButtonView _BuyButton;
        [SerializeField] TextMeshProUGUI _ChestRank;
        [SerializeField] Image _ChestIcon;
        [SerializeField] TextMeshProUGUI _GuaranteedCurrencyText;
        [SerializeField] TextMeshProUGUI _GuaranteedCardsText;
        [SerializeField] Transform _GuaranteedRaritiesContainer;
        [SerializeField] GameObject _GuaranteedRarityObject;
        [SerializeField] ButtonBaseController _WatchButton;
        /// <summary>
        /// Label under the watch button: a cooldown countdown, or how many hours one video takes
        /// off the timer.
        /// </summary>
        [SerializeField] global::UI.TimerWidgetController _WatchVideoTimer;

        ChestSlotController.Config _chestConfig;
        /// <summary>
        /// Open handler from the caller; it takes the config and a completion to run when the
        /// action is done.
        /// </summary>
        Action<ChestSlotController.Config, Action> _onOpenChest;
        /// <summary>
        /// Action run by OnButtonClick, chosen per state in SetupChestState.
        /// </summary>
        Action _buttonClickAction;
        ChestData _chestData;
        /// <summary>
        /// Part of RecipeName before its last underscore, used to pick the chest icon.
        /// </summary>
        string _chestRank = string.Empty;
        /// <summary>
        /// One wait object reused by AutoRefresh, so the loop does not allocate a new one every
        /// second.
        /// </summary>
        WaitForSeconds _refreshRate = new WaitForSeconds(1);

        ChestSlotController.SlotState _previousState = ChestSlotController.SlotState.IDLE;

        /// <summary>
        /// Chest data is looked up only when the config has a product. The coroutine starts before
        /// Refresh, which closes the popup when the config is null.
        /// </summary>
        public void Init(ChestSlotController.Config config, Action<ChestSlotController.Config, Action> onOpenChest)
        {
            _chestConfig = config;
            if (config != null && config.Product != null)
            {
                _chestData = ChestData.GetChestDataForProduct(config.Product);
            }
            _onOpenChest = onOpenChest;
            StartCoroutine(AutoRefresh());
            Refresh();
        }

        /// <summary>
        /// Loops only while the chest is OPENING, checked at start and after each wait, and every
        /// second re-prices the open-now button because the scaled cost falls as the countdown
        /// runs. A chest in another state at Init ends the loop at once, and later state changes do
        /// not restart it.
        /// </summary>
        IEnumerator AutoRefresh()
        {
            if (_chestConfig == null)
            {
                yield break;
            }
            while (_chestConfig.State == ChestSlotController.SlotState.OPENING)
            {
                yield return _refreshRate;
                int cost = GetScalingEmeraldCost();
                SetButtonText(_BuyButton,
                LocalizationProvider.Localize("ID_2_2_BUTTON_OPENNOW"),
                string.Format("<sprite=\"currency\" index={0}>", 2) + cost, GetPriceColor(cost));
            }
        }

        public override void Refresh()
        {
            // Without a config there is nothing to show, so the popup closes.
            if (_chestConfig == null)
            {
                Close();
                return;
            }

            if (_chestConfig.Product != null)
            {
                if (_ChestName != null)
                {
                    _ChestName.text = LocalizationProvider.Localize(_chestConfig.Product.Name);
                }

                // The recipe name is split at its last underscore: a name like name_3 gives the
                // icon key name and the rank 3.
                string recipeName = _chestConfig.Product.RecipeName;
                int index = recipeName.LastIndexOf('_');
                _chestRank = recipeName.Substring(0, index);
                string rank = recipeName.Substring(index + 1);

                _ChestIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_" + _chestRank);

                // Tutorial chests show a fixed league label instead of the numbered rank.
                if (recipeName.Contains("tutorial"))
                {
                    _ChestRank.text = LocalizationProvider.Localize("ID_CHEST_TUTORIAL_LEAGUE");
                }
                else
                {
                    _ChestRank.text = string.Format(LocalizationProvider.Localize("ID_CHEST_NAME_FORMAT"), rank);
                }

                if (_chestData != null)
                {
                    if (_GuaranteedCurrencyText != null)
                    {
                        _GuaranteedCurrencyText.text = _chestData.SoftCurrency;
                    }
                    if (_GuaranteedCardsText != null)
                    {
                        _GuaranteedCardsText.text = _chestData.TotalCards.ToString();
                    }
                    if (_GuaranteedRaritiesContainer != null)
                    {
                        // Old rarity entries are destroyed before new ones are added.
                        for (int i = _GuaranteedRaritiesContainer.childCount - 1; i >= 0; i--)
                        {
                            GameObject.Destroy(_GuaranteedRaritiesContainer.transform.GetChild(i).gameObject);
                        }

                        if (_chestData.GuaranteedCountForRarity != null && _chestData.GuaranteedCountForRarity.Length > 0)
                        {
                            // The array index is the rarity: one entry is added per index with a
                            // positive count, so {0, 2, 1} adds entries for rarities 1 and 2 with
                            // counts 2 and 1.
                            for (int i = 0; i < _chestData.GuaranteedCountForRarity.Length; i++)
                            {
                                if (_chestData.GuaranteedCountForRarity[i] <= 0)
                                {
                                    continue;
                                }

                                CardRarityAmountController rarityAmount = UIPrefabsManager.Load<CardRarityAmountController>("Hail/2.0_MainHub/CardRarityAmount");
                                rarityAmount.transform.SetParent(_GuaranteedRaritiesContainer.transform, false);
                                rarityAmount.Init((GameplayCommon.RarityTypes)i, _chestData.GuaranteedCountForRarity[i]);
                            }
                        }
                    }

                    // The guaranteed rarity row is visible only while the container has children.
                    _GuaranteedRarityObject.SetActive(_GuaranteedRaritiesContainer.childCount > 0);
                }
            }

            // The state layout is applied even when the config has no product.
            SetupChestState();
        }

        void ToggleObject(GameObject obj, bool toggle)
        {
            if (obj != null)
            {
                obj.SetActive(toggle);
            }
        }

        /// <summary>
        /// Hides every state group and the watch button first, so only the group for the current
        /// state ends up shown.
        /// </summary>
        void SetupChestState()
        {
            ToggleObject(_UnlockingMessageGroup, false);
            ToggleObject(_UnlockTimeGroup.Group, false);
            ToggleObject(_UnlockingGroup.Group, false);
            ToggleObject(_ReadyGroup, false);
            ToggleObject(_WatchButton.gameObject, false);

            switch (_chestConfig.State)
            {
                case ChestSlotController.SlotState.IDLE:
                    ToggleObject(_UnlockTimeGroup.Group, true);
                    _UnlockTimeGroup.TimerHeader.text = LocalizationProvider.Localize("ID_2_2_UNLOCKTIME");
                    // IDLE shows the full unlock duration: TokenRefresh hours turned into seconds,
                    // so 3 hours becomes 10800 s before formatting.
                    TimeSpan time = TimeSpan.FromSeconds(_chestConfig.Product.TokenRefresh * Constants.TimeConstants.SECONDS_IN_HOUR);
                    _UnlockTimeGroup.TimerWidget.TimeLabel.text = time.GetFormattedTime(2);
                    // An empty bottom text selects the single-label button layout.
                    SetButtonText(_BuyButton, LocalizationProvider.Localize("ID_2_2_START_UNLOCK"), string.Empty, MaterialPresetAnimation.MaterialStyles.IDLE);
                    if (_BuyButton != null)
                    {
                        _BuyButton.ButtonBase.SetState(ButtonState.ACTIVE, false);
                    }
                    _buttonClickAction = OnClickStartUnlock;
                    SetupWatchVideoButton();
                    break;
                // LOCKED offers only paying the scaled cost, with no timer and no watch button.
                case ChestSlotController.SlotState.LOCKED:
                    ToggleObject(_UnlockingMessageGroup, true);
                    int price = GetScalingEmeraldCost();
                    SetButtonText(_BuyButton,
                    LocalizationProvider.Localize("ID_2_2_BUTTON_OPENNOW"),
                    string.Format("<sprite=\"currency\" index={0}>", 2) + price, GetPriceColor(price));
                    if (_BuyButton != null)
                    {
                        _BuyButton.ButtonBase.SetState(ButtonState.ACTIVE, false);
                    }
                    _buttonClickAction = OnClickPayToUnlock;
                    break;
                case ChestSlotController.SlotState.OPENING:
                    ToggleObject(_UnlockingGroup.Group, true);

                    // The countdown widget closes the popup when it runs out, so an unlocked chest
                    // does not keep showing the pay option.
                    if (_chestConfig.Countdown > 0)
                    {
                        _UnlockingGroup.TimerHeader.text = LocalizationProvider.Localize("ID_2_2_TIMELEFT");
                        _UnlockingGroup.TimerWidget.Init(_chestConfig.Countdown, delegate ()
                        {
                            Close();
                        }, string.Empty);
                    }

                    int p = GetScalingEmeraldCost();
                    SetButtonText(_BuyButton,
                    LocalizationProvider.Localize("ID_2_2_BUTTON_OPENNOW"),
                    string.Format("<sprite=\"currency\" index={0}>", 2) + GetScalingEmeraldCost(), GetPriceColor(p));
                    if (_BuyButton != null)
                    {
                        _BuyButton.ButtonBase.SetState(ButtonState.ACTIVE, false);
                    }
                    _buttonClickAction = OnClickPayToUnlock;

                    SetupWatchVideoButton();
                    break;
                // The button shows SELECTED and opens the chest without a price.
                case ChestSlotController.SlotState.READY:
                    if (_BuyButton != null)
                    {
                        _BuyButton.ButtonBase.SetState(ButtonState.SELECTED, false);
                    }
                    ToggleObject(_ReadyGroup, true);
                    SetButtonText(_BuyButton,
                    LocalizationProvider.Localize("ID_2_2_BUTTON_OPENNOW"), string.Empty, MaterialPresetAnimation.MaterialStyles.IDLE);
                    _buttonClickAction = OnClickOpen;
                    break;
                // Any other state, such as EMPTY, has no view here: the popup closes and the state
                // is logged.
                default:
                    {
                        Close();
                        Debug.LogError("Unhandled chest state: " + _chestConfig.State);
                    }
                    break;
            }
        }

        /// <summary>
        /// The video button appears only when Fyber is enabled and no tutorial is running. During
        /// the token's cooldown it is disabled and its timer counts down to the token's expiry,
        /// then refreshes the popup; otherwise it is active and shows how many hours one video
        /// removes.
        /// </summary>
        void SetupWatchVideoButton()
        {
            if (global::UI.FyberUtils.IsFyberEnabled() && !FtueManager.InTutorial)
            {
                _WatchButton.gameObject.SetActive(true);
                InventoryToken token = global::UI.FyberUtils.GetFyberPVPChestTimerToken();
                if (global::UI.FyberUtils.IsOnCooldown(token))
                {
                    _WatchButton.SetState(ButtonState.DISABLED, true);
                    _WatchVideoTimer.Init(token.ExpiresAt, delegate ()
                    {
                        Refresh();
                    },
                            "<sprite=\"currency\" index=14> {0}");
                }
                else
                {
                    _WatchButton.SetState(ButtonState.ACTIVE, true);
                    _WatchVideoTimer.TimeLabel.text = "<sprite=\"currency\" index=14> -" + global::UI.FyberUtils.GetFyberPVPChestTimerDecreaseTime() + "h";
                }
            }
            else
            {
                _WatchButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing until SetupChestState has set an action.
        /// </summary>
        public void OnButtonClick()
        {
            if (_buttonClickAction != null)
            {
                _buttonClickAction();
            }
        }

        void OnClickStartUnlock()
        {
            ChestActionCallback();
            GameEventsManager.Instance.BroadcastMessage("hub_chest_start_unlock");
        }

        void OnClickPayToUnlock()
        {
            ChestActionCallback();
        }

        void OnClickOpen()
        {
            ChestActionCallback();
        }

        /// <summary>
        /// Both buttons are disabled first so a second tap cannot send the action twice. The
        /// completion given to the open handler runs callback when one was passed and otherwise
        /// closes the popup; with no handler set, nothing happens after the buttons are disabled.
        /// </summary>
        void ChestActionCallback(Action callback = null)
        {
            _previousState = _chestConfig.State;
            _BuyButton.ButtonBase.SetState(ButtonState.DISABLED, true);
            _WatchButton.SetState(ButtonState.DISABLED, true);

            if (_onOpenChest != null)
            {
                _onOpenChest(_chestConfig, delegate ()
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    else
                    {
                        Close();
                    }
                });
            }
        }

        /// <summary>
        /// Re-checks Fyber and the cooldown, since the button can be tapped before the view
        /// updates. An IDLE chest must have its timer started first, so the ad is requested from
        /// the completion of that action, while an OPENING chest requests it at once. Other states
        /// do nothing.
        /// </summary>
        public void OnClickWatch()
        {
            if (!global::UI.FyberUtils.IsFyberEnabled() || global::UI.FyberUtils.IsOnCooldown(global::UI.FyberUtils.GetFyberPVPChestTimerToken()))
            {
                return;
            }

            _previousState = _chestConfig.State;
            if (_chestConfig.State == ChestSlotController.SlotState.IDLE)
            {
                ChestActionCallback(delegate ()
                {
                    CallRequestPvpChestAd();
                });
            }
            else if (_chestConfig.State == ChestSlotController.SlotState.OPENING)
            {
                CallRequestPvpChestAd();
            }
        }

        /// <summary>
        /// On error the Fyber error message shows and the popup stays open. On success
        /// REFRESH_CHEST_SLOTS makes the slot group reload its slots before the popup closes.
        /// </summary>
        void CallRequestPvpChestAd()
        {
            _BuyButton.ButtonBase.SetState(ButtonState.DISABLED, true);
            _WatchButton.SetState(ButtonState.DISABLED, true);
            WindowsManager.ShowLoading(LoadingViewType.UI);
            ProductsManager.Instance.RequestPVPChestAd(delegate (ResponseError err, ProductDropWrapper response)
            {
                WindowsManager.HideLoading(LoadingViewType.UI);
                if (err != null)
                {
                    global::UI.FyberUtils.ShowFyberTransactionError();
                    return;
                }
                GameEventsManager.Instance.BroadcastMessage("REFRESH_CHEST_SLOTS");

                Close();
            });
        }

        /// <summary>
        /// Same scaled cost the slot group charges, worked out for this popup's chest.
        /// </summary>
        int GetScalingEmeraldCost()
        {
            return ChestGroupController.GetScalingEmeraldCost(_chestConfig);
        }

        /// <summary>
        /// INVALID price style when the balance from the user stat provider is below amount, IDLE
        /// otherwise; the purchase itself is not blocked here.
        /// </summary>
        MaterialPresetAnimation.MaterialStyles GetPriceColor(int amount)
        {
            MaterialPresetAnimation.MaterialStyles color = MaterialPresetAnimation.MaterialStyles.IDLE;
            var userStat = ServiceLocator.Get<IUserStatProvider>().UserStat;
            if (userStat.TotalPremiumCurrency < amount)
            {
                color = MaterialPresetAnimation.MaterialStyles.INVALID;
            }
            return color;
        }

        /// <summary>
        /// A null or empty bot shows top alone on the single label; otherwise top and bot go on two
        /// labels. The price style is applied to the text material in both cases.
        /// </summary>
        void SetButtonText(ButtonView button, string top, string bot, MaterialPresetAnimation.MaterialStyles priceTextColor)
        {
            if (button == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(bot))
            {
                ToggleObject(button.TopText.gameObject, false);
                ToggleObject(button.BotText.gameObject, false);
                ToggleObject(button.SingleText.gameObject, true);
                button.SingleText.text = top;
            }
            else
            {
                ToggleObject(button.TopText.gameObject, true);
                ToggleObject(button.BotText.gameObject, true);
                ToggleObject(button.SingleText.gameObject, false);
                button.TopText.text = top;
                button.BotText.text = bot;
            }
            button.ButtonBase.SetTextMaterial(priceTextColor);
        }

        /// <summary>
        /// The buy button and its three labels, grouped for the inspector.
        /// </summary>
        [Serializable]
        public class ButtonView
        {
            public ButtonBaseController ButtonBase;
            public TextMeshProUGUI TopText;
            public TextMeshProUGUI BotText;
            public TextMeshProUGUI SingleText;
        }

        /// <summary>
        /// Container, header and timer widget of one state layout, set in the inspector.
        /// </summary>
        [Serializable]
        public class StateLayout
        {
            public GameObject Group;
            public TextMeshProUGUI TimerHeader;
            public global::UI.TimerWidgetController TimerWidget;
        }
    }
}
