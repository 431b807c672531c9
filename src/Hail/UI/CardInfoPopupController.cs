/*
 * Shows a card's rarity, type, name, description, XP gain and stats, and offers upgrade and use
 * actions. The UserCard Init is for an owned copy: using game data for the next level, it decides
 * whether the card is at max level, has enough duplicates to upgrade, or neither, and sets object
 * groups and the upgrade button to match. The CardModel Init shows a card at a given level with
 * both action buttons hidden. OnClickUpgrade checks the requirements again, then either passes the
 * card to the upgrade callback and closes, or opens an upsell popup when soft currency is short.
 */
namespace Hail.UI
{
    using System;
    using BELNEZA.Client.Model;
    using UnityEngine;
    using TMPro;
    using BELNEZA.Keystone.UI;
    using global::UI;

    public class CardInfoPopupController : WindowController
    {
        [SerializeField]
        PopupTopBarContainer _TopBarContainer;

        [SerializeField]
        private TextMeshProUGUI _RarityText = null;
        [SerializeField]
        private TextMeshProUGUI _UnitTypeText = null;
        [SerializeField]
        private TextMeshProUGUI _UnitNameText = null;
        [SerializeField]
        private TextMeshProUGUI _DescriptionText = null;
        [SerializeField]
        private TextMeshProUGUI _UpgradeCostText = null;
        [SerializeField]
        private TextMeshProUGUI _XpGainText = null;
        [SerializeField]
        private ButtonBaseController _UseButton = null;
        [SerializeField]
        private ButtonBaseController _UpgradeButton = null;

        /// <summary>
        /// Object groups switched by the view states below; null entries inside an array are
        /// skipped by ToggleObjects.
        /// </summary>
        [SerializeField]
        private GameObject[] _ShowWhenUpgradable = null;
        [SerializeField]
        private GameObject[] _HideWhenUpgradable = null;
        [SerializeField]
        private GameObject[] _HideInMaxState = null;
        [SerializeField]
        private GameObject[] _HideWhenNotFound = null;

        [SerializeField]
        private StatsDisplayController _StatsDisplay = null;

        [SerializeField]
        private LoadoutSlotController _Card = null;

        Action<UserCard> _onUpgrade, _onUse;
        /// <summary>
        /// Reset in each UserCard Init and set to true only by SetState's upgradable branch; the
        /// stats display and upgrade button read it afterwards.
        /// </summary>
        bool _upgradable = false;
        UserCard _card;

        /// <summary>
        /// Looked up from the ServiceLocator on every access.
        /// </summary>
        private BELNEZA.Keystone.Services.IUserStatProvider UserStatProvider
        {
            get
            {
                return BELNEZA.Keystone.Services.ServiceLocator.Get<BELNEZA.Keystone.Services.IUserStatProvider>();
            }
        }

        public void Init(UserCard card, Action<UserCard> onUpgrade, Action<UserCard> onUse)
        {
            if(_TopBarContainer != null)
                _TopBarContainer.gameObject.SetActive(true);

            // Must be assigned before SetupView and UpdateState, because GetXpGain, GetMaxLevel
            // and GetRequiredDuplicatesForUpgrade all read it.
            _card = card;
            _onUpgrade = onUpgrade;
            _onUse = onUse;
            _upgradable = false;

            if (_Card != null)
            {
                _Card.Init(card, null);
            }

            SetupView(card.Model);
            // Runs before the stats display and buttons are set up, since it is what sets
            // _upgradable.
            UpdateState(card, card.Model);

            if (_StatsDisplay != null)
            {
                _StatsDisplay.SetStats(card.Model, card.Level,
                    StatInfoUtility.StatsDisplayType.ALL, false, _upgradable, false, 
                    "Hail/3.0_DeckManagement/CardInfoStatWidget");
            }

            if (_UseButton != null)
            {
                // The use button appears only when a use callback exists and the card is not
                // already equipped.
                _UseButton.gameObject.SetActive(!CardManager.Instance.IsCardEquipped(card.ID) && _onUse != null);
            }

            if (_UpgradeButton != null)
            {
                // With no upgrade callback the button is hidden. When the card can't be upgraded
                // it is disabled. Otherwise it is left as it is.
                if (_onUpgrade == null)
                {
                    _UpgradeButton.gameObject.SetActive(false);
                }
                else if (!_upgradable)
                {
                    _UpgradeButton.SetState(ButtonState.DISABLED, true);
                }
            }
        }

        /// <summary>
        /// Builds a temporary UserCard with nothing accumulated just for the slot view. _card is
        /// not assigned here, so on a fresh popup GetXpGain returns 0 and the XP text shows 0.
        /// </summary>
        public void Init(CardModel card, int level = 1, bool forceActive = false)
        {
            if (_TopBarContainer != null)
                _TopBarContainer.gameObject.SetActive(false);

            if (_Card != null)
            {
                _Card.Init(new UserCard() { ID = card.ID, Level = level, Accumulated = 0 }, null, forceActive);
                _Card.ToggleProgressBar(false);
            }

            SetupView(card);

            if (_StatsDisplay != null)
            {
                _StatsDisplay.SetStats(card, level, StatInfoUtility.StatsDisplayType.ALL, false, false, false, "Hail/3.0_DeckManagement/CardInfoStatWidget");
            }

            // Locked cards get the not-found view; unlocked ones get the default view, since no
            // upgrade state applies here.
            if (!CardManager.Instance.IsCardUnlocked(card.ID))
            {
                SetNotFound();
            }
            else
            {
                SetDefaultView();
            }

            if (_UseButton != null)
            {
                _UseButton.gameObject.SetActive(false);
            }

            if (_UpgradeButton != null)
            {
                _UpgradeButton.gameObject.SetActive(false);
            }
        }

        public void SetupView(CardModel cardData)
        {
            SetText(_RarityText, UICardUtility.GetLocalizedRarity(cardData.RarityType));
            SetText(_UnitTypeText, UICardUtility.GetLocalizedCardType(cardData.CardType));
            SetText(_UnitNameText, cardData.GetLocalizedName());
            SetText(_DescriptionText, cardData.GetLocalizedDescription());
            // A TextMeshPro sprite tag from the "currency" sprite asset, placed before the XP
            // reward number.
            SetText(_XpGainText, string.Format("<sprite=\"currency\" index={0}>", 1) + GetXpGain());
        }

        private void SetText(TextMeshProUGUI textComponent, string text)
        {
            if (textComponent != null)
            {
                textComponent.text = text;
            }
        }

        private void UpdateState(UserCard card, CardModel cardData)
        {
            int max = GetMaxLevel();
            int required = GetRequiredDuplicatesForUpgrade();
            // The cost is looked up for the level being upgraded to, by rarity.
            int cost = GamedataProvider.Gamedata.CardCostRequirements.RequiredSoftCurrencyForLevel(
                card.Level + 1, cardData.RarityType);
            SetState(card.Level, max, card.Accumulated, required, cost);

            // Runs after SetState, so a locked card still has its not-found group hidden whatever
            // state was chosen.
            if (!CardManager.Instance.IsCardUnlocked(_card.ID))
            {
                SetNotFound();
            }
        }

        /// <summary>
        /// Example: level 5, max 13, 20 accumulated and 10 required takes the upgradable branch,
        /// shows the cost, and styles the button text IDLE if soft currency covers the cost or
        /// INVALID if not. At level 13 the max branch runs and the cost text is left unchanged.
        /// </summary>
        private void SetState(int currentLevel, int maxLevel, int accumulated, int required, int cost)
        {
            if (currentLevel >= maxLevel)
            {
                SetDefaultView();
                SetMaxState();
            }
            else if (accumulated >= required)
            {
                SetUpgradableView();
                SetText(_UpgradeCostText, "<sprite=\"currency\" index=0>" + cost);
                if (UserStatProvider.UserStat.SoftCurrency >= cost)
                {
                    if (_UpgradeButton != null)
                        _UpgradeButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
                }
                else
                {
                    if (_UpgradeButton != null)
                        _UpgradeButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
                }
                _upgradable = true;
            }
            else
            {
                SetText(_UpgradeCostText, "<sprite=\"currency\" index=0>" + cost);
                SetDefaultView();
            }
        }

        private void SetDefaultView()
        {
            ToggleObjects(_ShowWhenUpgradable, false);
            ToggleObjects(_HideWhenUpgradable, true);
        }

        private void SetUpgradableView()
        {
            ToggleObjects(_ShowWhenUpgradable, true);
            ToggleObjects(_HideWhenUpgradable, false);
        }

        private void SetReadyToUpgrade()
        {

        }

        /// <summary>
        /// Only hides its group; no view state in this class shows it again.
        /// </summary>
        private void SetNotFound()
        {
            ToggleObjects(_HideWhenNotFound, false);
        }

        private void SetMaxState()
        {
            ToggleObjects(_HideInMaxState, false);
        }

        private void ToggleObjects(GameObject[] objects, bool active)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null)
                    objects[i].SetActive(active);
            }
        }

        /// <summary>
        /// Checks duplicates and max level again because the card may have changed since Init. The
        /// upsell callback re-runs this whole method only if currency now covers the cost, so all
        /// checks apply again; if it is still short, nothing happens.
        /// </summary>
        public void OnClickUpgrade()
        {
            if (_card.Accumulated < GetRequiredDuplicatesForUpgrade() ||
                _card.Level >= GetMaxLevel())
            {
                return;
            }

            int cost = GamedataProvider.Gamedata.CardCostRequirements.RequiredSoftCurrencyForLevel(
                _card.Level + 1, _card.Model.RarityType);
            if (cost <= UserStatProvider.UserStat.SoftCurrency)
            {
                if (_onUpgrade != null)
                    _onUpgrade(_card);
                // Closes only after the upgrade callback has received the card.
                Close();
            }
            else
            {
                UpsellPopupController popup = WindowsManager.Open<UpsellPopupController>
                ("Hail/4.0_Store/4.3_Upsell", UILayer.POPUP);
                popup.Init(UpsellPopupController.UpsellState.UseOtherCurrency, true, cost, () =>
                {
                    if (cost <= UserStatProvider.UserStat.SoftCurrency)
                        OnClickUpgrade();
                });
            }
        }

        /// <summary>
        /// Passes the card to the use callback, if one exists, and closes the popup either way.
        /// </summary>
        public void OnClickUse()
        {
            if (_onUse != null)
                _onUse(_card);
            Close();
        }

        /// <summary>
        /// Duplicates needed to reach Level + 1 at this card's rarity.
        /// </summary>
        public int GetRequiredDuplicatesForUpgrade()
        {
            return GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(_card.Level + 1, _card.Model.RarityType);
        }

        /// <summary>
        /// The level cap depends only on rarity.
        /// </summary>
        public int GetMaxLevel()
        {
            return GamedataProvider.Gamedata.CardLevelRequirements.MaxLevelForRarity(_card.Model.RarityType);
        }

        /// <summary>
        /// Returns 0 when no owned card was set; otherwise the reward for reaching Level + 1.
        /// </summary>
        public int GetXpGain()
        {
            if (_card == null)
                return 0;
            return GamedataProvider.Gamedata.CardUpgradeXp.GetXpReward(_card.Level + 1, _card.Model.RarityType);
        }
    }
}
