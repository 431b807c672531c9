/*
 * Shows one card in a loadout slot and reacts to taps, holds and card-donation events. Init stores
 * the card, builds a SlotConfig through CreateConfig from CardManager's release and unlock checks,
 * fills a card view prefab from it, then SetupSlot refreshes the progress bar and plays the
 * slot-state animation. Clicks read the stored state to notify the ISlotEventListener, open an
 * info popup or show a callout. A pointer hold starts a coroutine that opens a stats tooltip after
 * a threshold; click, exit or moving the slot close it. While enabled, the slot listens for
 * "ON_CARD_DONATED" and re-runs Init with fresh card data.
 */
using System.Collections.Generic;
using System.Collections;
using static GameplayCommon;
using static Hail.UI.SwapUtility;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.FTE;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;


namespace Hail.UI
{
    [DisallowMultipleComponent]
    public class LoadoutSlotController : ButtonBaseController, ISwapable, IPointerDownHandler, IPointerClickHandler, IPointerExitHandler
    {
        /// <summary>
        /// Receives this slot when it is picked for editing, and null when other slots should close
        /// their editing menu.
        /// </summary>
        public interface ISlotEventListener
        {
            void OnClickSlot(LoadoutSlotController slot);
        }

        /// <summary>
        /// None is only the starting value; the other three each select one slot animation in
        /// SetSlotState.
        /// </summary>
        public enum SlotState
        {
            None = -1,
            Owned,
            ComingSoon,
            NotFound
        }

        /// <summary>
        /// Built fresh on each Init by CreateConfig and copied into the card view's CharConfig.
        /// Unset fields keep empty text and white colors, and SlotState keeps 0, which is Owned.
        /// </summary>
        private class SlotConfig
        {
            public string SmallText = string.Empty;

            public string MainText = string.Empty;

            public Color MainTextColor = Color.white;

            public Color LabelColor = Color.white;

            public SlotState SlotState;

            public RarityTypes RarityType;
        }

        [SerializeField]
        private Transform CardSlot;

        [SerializeField]
        private Transform CardContainer;

        /// <summary>
        /// Init reads its child count to decide whether an open menu must be closed first.
        /// </summary>
        [SerializeField]
        public Transform MenuContainer;

        [SerializeField]
        private Animation _SlotAnimation;

        private const string ANIM_SLOT_OWNED = "CardStateIdle";

        private const string ANIM_SLOT_COMING_SOON = "CardStateComingSoon";

        private const string ANIM_SLOT_NOT_FOUND = "CardStateNotFound";

        private const string ANIM_SLOT_WIGGLE = "CardStateWiggle";

        [SerializeField]
        private LoadoutSlotProgressBarController _SlotProgressBar;

        private UICharacterCardView _characterCard;

        private UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();

        /// <summary>
        /// Starts as None and changes only when SetSlotState gets past its early return. The click
        /// and pointer handlers read it.
        /// </summary>
        private SlotState _currentState = SlotState.None;

        private UserCard _card;

        /// <summary>
        /// Kept so that a re-init after a donation event uses the same override as the last Init.
        /// </summary>
        private bool _forceActive;

        private IUserStatProvider _userStatProvider;

        internal int ScrollIndex;

        private ISlotEventListener _slotEventListener;

        /// <summary>
        /// Seconds the pointer must stay down before the tooltip opens; PointerDownRoutine adds up
        /// Time.deltaTime against it.
        /// </summary>
        [SerializeField]
        private float _HoldTooltipThreshold = 1f;

        [SerializeField]
        private float _TooltipYOffset = 0.5f;

        /// <summary>
        /// Non-null while a hold routine runs; OnPointerDown starts no second one until
        /// CloseTooltip clears it.
        /// </summary>
        private IEnumerator _pointerDownRoutine;

        private StatsTooltipController _statsTooltip;

        private bool _pointerDown;

        /// <summary>
        /// Taken from the FtueComponent on the first Init only, so each later Init appends the card
        /// ID to the base and not to an earlier result.
        /// </summary>
        private string _ftueBaseId;
        /// <summary>
        /// For swapping, the slot moves its own transform inside its parent.
        /// </summary>
        public Transform SwapTransform
        {
            get
            {
                return base.transform;
            }
        }
        public Transform SwapContainer
        {
            get
            {
                return base.transform.parent;
            }
        }
        public UserCard Card
        {
            get
            {
                return _card;
            }
        }

        /// <summary>
        /// Looked up from the ServiceLocator on first use and cached for later calls.
        /// </summary>
        private IUserStatProvider userStatProvider
        {
            get
            {
                if (_userStatProvider == null)
                    _userStatProvider = ServiceLocator.Get<IUserStatProvider>();
                return _userStatProvider;
            }
        }

        /// <summary>
        /// The listener is removed again in OnDisable, so disabled slots ignore donations.
        /// </summary>
        private void OnEnable()
        {
            GameEventsManager.Instance.RegisterListener("ON_CARD_DONATED",
                                                        OnCardDonated);
        }

        private void OnDisable()
        {
            GameEventsManager.Instance.UnregisterListener("ON_CARD_DONATED",
                                                          OnCardDonated);
        }

        private void OnCardDonated(object cardId)
        {
            string id = cardId as string;
            // Only events for the card in this slot count; any other ID or a non-string payload is
            // ignored.
            if (!string.IsNullOrEmpty(id) && id.Equals(_card.ID))
            {
                // Fetches the current UserCard so the re-init shows the new accumulated count.
                UserCard userCardById = CardManager.Instance.GetUserCardById(id);
                if (userCardById != null)
                    Init(userCardById, _slotEventListener, _forceActive);
            }
        }

        public void Init(UserCard card, ISlotEventListener slotEventListener,
                         bool forceActive = false)
        {
            // close any child components
            if (MenuContainer.childCount > 0 && _slotEventListener != null)
                _slotEventListener.OnClickSlot(null);

            // The card must be stored before CreateConfig, which reads _card.
            _card = card;
            _slotEventListener = slotEventListener;
            _forceActive = forceActive;

            // create slot config
            var config = CreateConfig(forceActive);

            // initialize card
            if (_characterCard == null)
            {
                // The prefab is picked by card type, but it is loaded only while no view exists,
                // so the first Init's card decides the prefab for all later calls.
                string prefabName = "CharacterCard";
                if (card.Model.CardType == CardTypes.TOWER)
                    prefabName = "TowerCard";
                else if (card.Model.CardType == CardTypes.SPECIAL)
                    prefabName = "AbilityCard";

                _characterCard = UIPrefabsManager.Load<UICharacterCardView>(
                        $"Hail/Cards/{prefabName}", false, false, false);
                // Stretches the new view over CardContainer.
                ExpandToParent(CardContainer,
                               _characterCard.GetComponent<RectTransform>());
            }

            string iconKey = card.Model.Icon;
            // Cards with no icon key show a fixed unreleased icon.
            if (iconKey == null)
                iconKey = "icon_card_unreleased";

            // Only an Owned slot draws the card as Normal; ComingSoon and NotFound draw it Locked.
            // The label is hidden whenever MainText is empty, as for an owned special card.
            _cardConfig = new UICharacterCardView.CharConfig
            {
                SpritePath = iconKey,
                Cost = card.Model.Cost,
                ShowCost = card.Model.CardType != CardTypes.TOWER,
                FramePath = string.Empty,
                Rarity = card.Model.Rarity,
                State = (config.SlotState == SlotState.Owned) ?
                    UICharacterCardView.State.Normal :
                    UICharacterCardView.State.Locked,
                SmallText = config.SmallText,
                MainText = config.MainText,
                MainTextColor = config.MainTextColor,
                LabelColor = config.LabelColor,
                ShowLabel = !string.IsNullOrEmpty(config.MainText)
            };

            // Other card types keep the empty frame path.
            if (card.Model.CardType == CardTypes.TOWER)
                _cardConfig.FramePath = "card_frame_tower";
            else if (card.Model.CardType == CardTypes.SPECIAL)
                _cardConfig.FramePath = "card_frame_ability";

            _characterCard.SetConfig(_cardConfig);

            SetupSlot(config);

            // FTE
            var ftue = GetComponent<FtueComponent>();
            // Example: a base ID "SLOT_" with card ID "knight" becomes "SLOT_KNIGHT".
            if (ftue != null)
            {
                if (_ftueBaseId == null)
                    _ftueBaseId = ftue.Id;
                ftue.SetId(_ftueBaseId + card.Model.ID.ToUpper());
            }
        }

        private void ExpandToParent(Transform parent, RectTransform childRt)
        {
            // Passing false keeps local values, so the anchor settings below fully decide the
            // layout.
            childRt.transform.SetParent(parent, false);
            // Anchors at the parent's corners plus zero size delta and position make the child
            // fill the parent exactly.
            childRt.anchorMin = Vector2.zero;
            childRt.anchorMax = Vector2.one;
            childRt.sizeDelta = Vector2.zero;
            childRt.anchoredPosition = Vector2.zero;
        }

        private bool Updated(UserCard card)
        {
            // True when the card is different, or the same card has a new accumulated count or
            // level.
            return !card.ID.Equals(_card.ID) ||
                   card.Accumulated != _card.Accumulated ||
                   card.Level != _card.Level;
        }

        /// <summary>
        /// The release check runs before the unlock check, so an unreleased card shows ComingSoon
        /// even if it is also locked. forceActive skips both checks and always ends in the
        /// available branch.
        /// </summary>
        private SlotConfig CreateConfig(bool forceActive = false)
        {
            var config = new SlotConfig();

            if (!CardManager.Instance.IsCardReleased(_card.ID) &&
                !forceActive)
            {
                // not available yet
                
                if (_card.Model.AvailableDateType == CardModel.AvailableType.Unreleased)
                {
                    // can't determine release date
                    config.SmallText = LocalizationProvider.Localize("ID_CARD_SLOT_AVAILABLE");
                    config.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_SOON");
                }
                else
                {
                    // available date
                    config.SmallText = LocalizationProvider.Localize("ID_CARD_SLOT_RELEASEDIN");
                    // Example: a span of 2 days 5 hours shows "2" plus the localized days word. A
                    // span under one day goes through GetFormattedTime instead.
                    var timeSpanToRelease = CardManager.Instance.GetTimeSpanToRelease(_card.Model.AvailableDate);

                    // use day or standard time format
                    if (timeSpanToRelease.Days > 0)
                        config.MainText = $"{timeSpanToRelease.Days} {LocalizationManager.Instance.Localize("ID_CARD_SLOT_DAYS")}";
                    else
                        config.MainText = timeSpanToRelease.GetFormattedTime(1);
                }

                // Locked states use the rarity's text color for the main text and its secondary
                // color for the label.
                config.MainTextColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).TextColor;
                config.LabelColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).SecondaryColor;
                config.SlotState = SlotState.ComingSoon;
            }
            else if (!CardManager.Instance.IsCardUnlocked(_card.ID) &&
                    (!forceActive))
            {
                // not yet unlocked

                if (_card.Model.ArenaUnlock >
                    (int)userStatProvider.UserStat.League)
                {
                    // league too low, show the arena that unlocks the card
                    config.SmallText = LocalizationProvider.Localize("ID_CARD_SLOT_UNLOCKSAT");
                    config.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_ARENA") + " " + _card.Model.ArenaUnlock;
                }

                // If the arena requirement is already met, SmallText and MainText stay empty, so
                // the card shows Locked with no label.
                config.SlotState = SlotState.NotFound;
                config.MainTextColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).TextColor;
                config.LabelColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).SecondaryColor;
            }
            else
            {
                // available!

                config.SmallText = string.Empty;

                // SlotState is not assigned in this branch, so it keeps its default value, Owned.
                if (_card.Model.CardType == CardTypes.SPECIAL)
                {
                    config.MainText = string.Empty;
                }
                else
                {
                    //slot preview logic
                    int slotCardLevel = _card.Level;

                    // Tower slots show the player's level instead of the card's own level.
                    if (_card.Model.CardType == CardTypes.TOWER)
                        slotCardLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;

                    config.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_LEVEL") + " " + slotCardLevel;
                    config.MainTextColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).TextColor;
                    config.LabelColor = global::UI.UIColorsHelper.GetRarityColor(_card.Model.RarityType).SecondaryColor;
                }
            }

            config.RarityType = _card.Model.RarityType;

            return config;
        }

        /// <summary>
        /// The bar is updated first, and SetSlotState then plays the state animation only if the
        /// object is active.
        /// </summary>
        private void SetupSlot(SlotConfig config)
        {
            // setup bars
            UpdateBar();

            // set states
            SetSlotState(config.SlotState);
        }

        private void UpdateBar()
        {
            // Requirements are looked up for the next level. Example: a level 3 card is compared
            // with what level 4 needs.
            int maxLevel =
                GamedataProvider.Gamedata.CardLevelRequirements.MaxLevelForRarity(_card.Model.RarityType);
            int required =
                GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(_card.Level + 1,
                        _card.Model.RarityType);
            int cost =
                GamedataProvider.Gamedata.CardCostRequirements.RequiredSoftCurrencyForLevel(_card.Level + 1,
                        _card.Model.RarityType);
            SetBarState(_card.Level, maxLevel,
                        _card.Accumulated, required, cost);
        }

        /// <summary>
        /// Example: level 3 of max 9, 10 of 10 duplicates, cost 100 and 50 soft currency gives
        /// Upgradable; with 100 or more currency it gives UpgradableLoop. A level at or above max
        /// gives Max whatever the duplicate count.
        /// </summary>
        public void SetBarState(int currentLevel, int maxLevel, int accumulated,
                            int required, int cost)
        {
            LoadoutSlotProgressBarController.BarState state =
                LoadoutSlotProgressBarController.BarState.Idle;

            if (currentLevel >= maxLevel)
                state = LoadoutSlotProgressBarController.BarState.Max;
            else if (accumulated >= required)
            {
                if (userStatProvider.UserStat.SoftCurrency >= cost)
                    state = LoadoutSlotProgressBarController.BarState.UpgradableLoop;
                else
                    state = LoadoutSlotProgressBarController.BarState.Upgradable;
            }

            // The state is worked out even when no bar is assigned, but it is only applied through
            // the bar.
            if (_SlotProgressBar != null)
                _SlotProgressBar.Set(accumulated, required, state);
        }

        public void ToggleWiggle(bool enabled)
        {
            // restore default state
            if (enabled)
            {
                if (_SlotAnimation != null)
                    _SlotAnimation.Play(ANIM_SLOT_WIGGLE);
            }
            else
            {
                // Turning wiggle off replays the animation for the stored slot state.
                SetSlotState(_currentState, true);
            }
        }

        private void SetSlotState(SlotState state, bool forceUpdate = false)
        {
            // An inactive slot or one with no Animation returns before _currentState changes, so
            // the previous state stays recorded.
            if (!gameObject.activeInHierarchy || _SlotAnimation == null)
                return;

            _currentState = state;

            switch (state)
            {
                case SlotState.Owned:
                    _SlotAnimation.Play(ANIM_SLOT_OWNED);
                    break;

                case SlotState.ComingSoon:
                    _SlotAnimation.Play(ANIM_SLOT_COMING_SOON);
                    break;

                case SlotState.NotFound:
                    _SlotAnimation.Play(ANIM_SLOT_NOT_FOUND);
                    break;

                default:
                    _SlotAnimation.Play(ANIM_SLOT_OWNED);
                    break;
            }
        }

        /// <summary>
        /// A slot counts as usable when the card is unlocked or its state is Owned, so forceActive
        /// slots pass as well. Only then is the listener told about this slot.
        /// </summary>
        public void OnClickCard()
        {
            if (CardManager.Instance.IsCardUnlocked(_card.ID) || _currentState == SlotState.Owned)
            {
                if (_slotEventListener != null)
                {
                    _slotEventListener.OnClickSlot(this);
                }
            }
            else if (_card.Model.AvailableDateType == CardModel.AvailableType.Unreleased)
            {
                // close any slot editing
                if (_slotEventListener != null)
                    _slotEventListener.OnClickSlot(null);

                // open info popup
                var popup = WindowsManager.Open<CardInfoPopupController>(
                        $"Hail/3.0_DeckManagement/3.1_CardInfo", UILayer.POPUP, false);
                if (popup != null)
                    popup.Init(_card, null, null);
            }
            else
            {
                // available soon 
                GlobalCalloutsController.ShowCallout(
                    LocalizationProvider.Localize("ID_CARD_SLOT_AVAILABLESOON"),
                    GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE),
                    "Hail/0.0_Global/HudTextCallout");
            }

            GameEventsManager.Instance.BroadcastMessage("loadout_slot_character_card_clicked");
        }

        /// <summary>
        /// Follows the same three cases as OnClickCard, but opens the tower info popup and
        /// broadcasts its own event.
        /// </summary>
        public void OnClickTowerCard()
        {
            if (CardManager.Instance.IsCardUnlocked(_card.ID) || _currentState == SlotState.Owned)
            {
                if (_slotEventListener != null)
                {
                    _slotEventListener.OnClickSlot(this);
                }
            }
            else if (_card.Model.AvailableDateType == CardModel.AvailableType.Unreleased)
            {
                // close any slot editing
                if (_slotEventListener != null)
                    _slotEventListener.OnClickSlot(null);

                // open info popup
                var popup =
                    WindowsManager.Open<TowerInfoPopupController>(
                        $"Hail/3.0_DeckManagement/3.5_TowerInfo", UILayer.POPUP, false);
                if (popup != null)
                    popup.Init(_card, null);
            }
            else
            {
                // available soon 
                GlobalCalloutsController.ShowCallout(
                    LocalizationProvider.Localize("ID_CARD_SLOT_AVAILABLESOON"),
                    GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE),
                    "Hail/0.0_Global/HudTextCallout");
            }

            GameEventsManager.Instance.BroadcastMessage("loadout_slot_tower_card_clicked");
        }

        public void ToggleProgressBar(bool on)
        {
            if (_SlotProgressBar != null)
                _SlotProgressBar.gameObject.SetActive(on);
        }

        /// <summary>
        /// Runs once per pointer press and loops once per frame until the pointer is released or
        /// the slot moves.
        /// </summary>
        private IEnumerator PointerDownRoutine()
        {
            Vector3 startPos = transform.position;
            float t = 0;

            while (_pointerDown)
            {
                // Any change of position, for example from a scroll or a swap drag, ends the hold.
                if (startPos != transform.position)
                    break;

                t += Time.deltaTime;

                // Opens at most one tooltip per hold, and none while another tooltip is open
                // anywhere.
                if (t > _HoldTooltipThreshold && _statsTooltip == null && !StatsTooltipController.TooltipOpen)
                {
                    var statTooltip =
                        UIPrefabsManager.Load<StatsTooltipController>("Hail/3.0_DeckManagement/CardStatsTooltip", false, false, false);

                    List<StatInfoUtility.IStatInfo> stats =
                        StatInfoUtility.GetStatsForCardPreviewTooltip(_card.Model, _card.Level, false);

                    statTooltip.SetStats(stats, false, "Hail/3.0_DeckManagement/TooltipStat");
                    statTooltip.YOffset = _TooltipYOffset;

                    // wait one frame until the textfields have updated to calculate correct size
                    yield return null;

                    // Tower and special cards put the tooltip on the DIALOGUE layer; other cards
                    // use OVERLAY.
                    UILayer layer = UILayer.OVERLAY;

                    if (_card.Model.CardType == CardTypes.TOWER || _card.Model.CardType == CardTypes.SPECIAL)
                        layer = UILayer.DIALOGUE;
                    
                    StatsTooltipController.ShowStatsTooltip(statTooltip, transform.position, layer);
                    // Recorded only after showing, so CloseTooltip hides a tooltip only once it is
                    // on screen.
                    _statsTooltip = statTooltip;
                }

                yield return null;
            }

            // Reached only when the loop ends by itself. If no tooltip opened, _pointerDownRoutine
            // stays set until a click or exit calls CloseTooltip.
            if (_statsTooltip != null)
                CloseTooltip();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            // A hold tooltip needs an interactable Owned slot whose card has preview stats, and no
            // hold routine already running.
            if (Interactable &&
                _currentState == SlotState.Owned &&
                _card.Model.StatsToShowPreview != null &&
                _card.Model.StatsToShowPreview.Count > 0 &&
                _pointerDownRoutine == null)
            {
                _pointerDown = true;
                _pointerDownRoutine = PointerDownRoutine();
                StartCoroutine(_pointerDownRoutine);
            }
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            CloseTooltip();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            CloseTooltip();
        }

        /// <summary>
        /// Does nothing unless the slot is Owned and a hold routine is running. Otherwise it stops
        /// the routine, clears its reference and hides any tooltip it showed.
        /// </summary>
        private void CloseTooltip()
        {
            if (_currentState == SlotState.Owned && _pointerDownRoutine != null)
            {
                _pointerDown = false;
                StopCoroutine(_pointerDownRoutine);
                _pointerDownRoutine = null;

                if (_statsTooltip != null)
                {
                    StatsTooltipController.HideStatsTooltip();
                    _statsTooltip = null;
                }
            }
        }
    }
}
