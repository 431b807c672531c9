/*
 * Drives a pop-up menu for one card. It builds a card view inside CardContainer and shows or hides
 * groups of objects depending on whether the card can be upgraded, equipped or requested. It
 * forwards button clicks to an ICardMenuListener. Callers open it with Init for the normal menu or
 * InitRequestable for the request variant, and both store the card and listener that the click
 * handlers later pass on. SetTransformToFollow lets Update keep the menu on a moving target every
 * frame.
 */
using Hail.UI;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hail.UI
{
    public class CardMenuController : UIMonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private Transform CardContainer;
        [SerializeField] private Animation _Animation;

        /// <summary>
        /// Init and InitRequestable switch these groups in pairs: each Show array gets the
        /// condition and the matching Hide array gets its negation.
        /// </summary>
        [SerializeField] private GameObject[] _HideWhenUpgradable;

        [SerializeField] private GameObject[] _ShowWhenUpgradable;

        [SerializeField] private GameObject[] _ShowWhenEquipable;

        [SerializeField] private GameObject[] _HideWhenEquipable;


        [SerializeField] private GameObject[] _ShowWhenRequestable;
        [SerializeField] private GameObject[] _HideWhenRequestable;

        [SerializeField] private ButtonBaseController _UseButton;
        [SerializeField] private ButtonBaseController _InfoButton;
        [SerializeField] private ButtonBaseController _UpgradeButton;
        [SerializeField] private ButtonBaseController _RequestButton;

        /// <summary>
        /// Created on the first SetUpCard call and reused for every later card; after that only its
        /// config is rewritten.
        /// </summary>
        private UICharacterCardView _characterCard;
        private ICardMenuListener _listener;
        private UserCard _card;

        /// <summary>
        /// When set, Update copies this transform's world position onto the menu every frame; null
        /// stops the following.
        /// </summary>
        private Transform _transformToFollow;
        
        /// <summary>
        /// Resolved through the service locator on every access, not cached.
        /// </summary>
        private IUserStatProvider UserStatProvider { get { return ServiceLocator.Get<IUserStatProvider>();} }

        /// <summary>
        /// Sets up the normal menu. ResetButtons runs before the upgrade check, so each assigned
        /// button starts ACTIVE whatever state a previous card left it in.
        /// </summary>
        public void Init(UserCard card, ICardMenuListener listener)
        {
            _card = card;
            _listener = listener;

            SetUpCard(card);
            ResetButtons();
            
            bool maxLevel = card.Level >= GamedataProvider.Gamedata.CardLevelRequirements.MaxLevelForRarity(_card.Model.RarityType);
            // Worked example: say a level 3 card has 10 accumulated duplicates, level 4 needs 8
            // and the rarity caps at 13. That card is upgradable unless it is a TOWER or SPECIAL
            // card, and those two types never count as upgradable here.
            bool upgradeAvailable = card.Accumulated >= GamedataProvider.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(card.Level+1, card.Model.RarityType) 
                                    && !maxLevel
                                    && card.Model.CardType != GameplayCommon.CardTypes.TOWER
                                    && card.Model.CardType != GameplayCommon.CardTypes.SPECIAL;

            if (upgradeAvailable && _UpgradeButton != null)
            {
                // The cost is for reaching the next level. The button text is the currency sprite
                // tag followed by the number, so a cost of 500 shows the sprite and then 500.
                int currency = GamedataProvider.Gamedata.CardCostRequirements.RequiredSoftCurrencyForLevel(card.Level + 1, card.Model.RarityType);
                _UpgradeButton.SetText("<sprite=\"currency\" index=0>" + currency);

                // Soft currency is truncated to int before the comparison. The button state stays
                // ACTIVE either way; only the text style changes to INVALID when the player cannot
                // pay.
                if ((int)UserStatProvider.UserStat.SoftCurrency < currency)
                {
                    _UpgradeButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.INVALID);
                    
                }
                else
                {
                    _UpgradeButton.SetTextMaterial(MaterialPresetAnimation.MaterialStyles.IDLE);
                }
            }

            // Upgrade text and style are set only when an upgrade is available; otherwise these
            // two groups are switched by the flag alone.
            ToggleObjects(_HideWhenUpgradable, !upgradeAvailable);
            ToggleObjects(_ShowWhenUpgradable, upgradeAvailable);
            
            // Equipable means CardManager reports the card as unlocked and not already equipped.
            bool equipmentAvailable = !CardManager.Instance.IsCardEquipped(card.ID) && CardManager.Instance.IsCardUnlocked(_card.ID);

            ToggleObjects(_HideWhenEquipable, !equipmentAvailable);
            ToggleObjects(_ShowWhenEquipable, equipmentAvailable);

            // Init always hides the request-only objects, so a menu reused after InitRequestable
            // goes back to the normal layout.
            ToggleObjects(_ShowWhenRequestable, false);
            ToggleObjects(_HideWhenRequestable, true);

            if (_Animation != null)
            {
                _Animation.Play();
            }
        }

        /// <summary>
        /// Puts every assigned button back to ACTIVE and skips unassigned ones.
        /// </summary>
        private void ResetButtons()
        {
            if (_UseButton != null)
            {
                _UseButton.SetState(ButtonState.ACTIVE);
            }

            if (_InfoButton != null)
            {
                _InfoButton.SetState(ButtonState.ACTIVE);
            }

            if (_UpgradeButton != null)
            {
                _UpgradeButton.SetState(ButtonState.ACTIVE);
            }

            if (_RequestButton != null)
            {
                _RequestButton.SetState(ButtonState.ACTIVE);
            }
        }

        /// <summary>
        /// Request variant. It shows the request groups but, unlike Init, it neither resets buttons
        /// nor touches the upgrade and equip groups, which keep whatever state they last had.
        /// </summary>
        public void InitRequestable(UserCard card, ICardMenuListener listener)
        {
            _card = card;
            _listener = listener;

            SetUpCard(card);

            ToggleObjects(_ShowWhenRequestable, true);
            ToggleObjects(_HideWhenRequestable, false);

            if (_Animation != null)
            {
                _Animation.Play();
            }
        }

        public void SetTransformToFollow(Transform target)
        {
            _transformToFollow = target;
        }

        private void Update()
        {
            if (_transformToFollow != null)
            {
                transform.position = _transformToFollow.position;
            }
        }

        /// <summary>
        /// Builds or refreshes the card view. The prefab follows the card type only when the view
        /// is first created: TOWER gives TowerCard, SPECIAL gives AbilityCard, and any other type
        /// gives CharacterCard.
        /// </summary>
        private void SetUpCard(UserCard card)
        {
            if (_characterCard == null)
            {
                string prefab = "CharacterCard";

                if (card.Model.CardType == GameplayCommon.CardTypes.TOWER)
                {
                    prefab = "TowerCard";
                }
                else if (card.Model.CardType == GameplayCommon.CardTypes.SPECIAL)
                {
                    prefab = "AbilityCard";
                }

                // Loaded from under Hail/Cards/ and stretched to fill CardContainer.
                _characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/" + prefab, false);
                ExpandToParent(CardContainer, _characterCard.GetComponent<RectTransform>());
            }

            UICharacterCardView.CharConfig charConfig = new UICharacterCardView.CharConfig();
            charConfig.SpritePath = card.Model.Icon;
            charConfig.Cost = card.Model.Cost;
            // Towers hide their cost. Character cards keep an empty FramePath, while towers and
            // specials each get their own frame name.
            charConfig.ShowCost = card.Model.CardType != GameplayCommon.CardTypes.TOWER;
            charConfig.FramePath = string.Empty;

            if (card.Model.CardType == GameplayCommon.CardTypes.TOWER)
            {
                charConfig.FramePath = "card_frame_tower";
            }
            else if (card.Model.CardType == GameplayCommon.CardTypes.SPECIAL)
            {
                charConfig.FramePath = "card_frame_ability";
            }
            
            charConfig.Rarity = card.Model.Rarity;
            charConfig.State = UICharacterCardView.State.ACTIVE;
            charConfig.SmallText = card.Model.GetLocalizedName();

            // SPECIAL cards show the arena where they unlock, read from _card rather than the
            // parameter, so callers must assign _card before calling this; other types show a
            // level.
            if (card.Model.CardType == GameplayCommon.CardTypes.SPECIAL)
            {
                charConfig.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_ARENA") + " " + _card.Model.ArenaUnlock;
            }
            else
            {
                int cardLevel = card.Level;

                if (card.Model.CardType == GameplayCommon.CardTypes.TOWER)
                {
                    // Towers show the player's level instead of the card's own level.
                    cardLevel = (int) UserStatProvider.UserStat.Level;
                }
                
                charConfig.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_LEVEL") + " " + cardLevel;   
            }
            
            // The rarity colour supplies both the main text colour and the label colour.
            charConfig.MainTextColor = global::UI.UIColorsHelper.GetRarityColor(card.Model.RarityType).TextColor;
            charConfig.LabelColor = global::UI.UIColorsHelper.GetRarityColor(card.Model.RarityType).SecondaryColor;
            charConfig.ShowLabel = true;
            
            _characterCard.SetConfig(charConfig);
        }

        /// <summary>
        /// Reparents without keeping the world position, then anchors the child to the parent's
        /// corners with zero size delta and offset, so the child fills the parent exactly.
        /// </summary>
        private void ExpandToParent(Transform parent, RectTransform childRt)
        {
            childRt.transform.SetParent(parent, false);
            childRt.anchorMin = Vector2.zero;
            childRt.anchorMax = Vector2.one;
            childRt.sizeDelta = Vector2.zero;
            childRt.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Null entries in the array are ignored.
        /// </summary>
        private void ToggleObjects(GameObject[] objects, bool active)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null)
                {
                    objects[i].SetActive(active);
                }
            }
        }
        
        public void OnClick()
        {
            if (_listener != null)
            {
                _listener.OnClick();
            }
        }

        public void OnClickInfo()
        {
            if (_listener != null)
            {
                _listener.OnClickInfo(_card);
            }
        }

        public void OnClickUse()
        {
            if (_listener != null)
            {
                _listener.OnEquipCard(_card);
            }
        }

        /// <summary>
        /// Upgrade goes through the listener's info handler, and card_menu_upgrade_clicked is
        /// broadcast even when no listener is set.
        /// </summary>
        public void OnClickUpgrade()
        {
            if (_listener != null)
            {
                _listener.OnClickInfo(_card);
            }

            GameEventsManager.Instance.BroadcastMessage("card_menu_upgrade_clicked");
        }

        public void OnClickRequest()
        {
            if (_listener != null)
            {
                _listener.OnClickRequest(_card);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Does nothing, prevents dragging of scroll view
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Does nothing, prevents dragging of scroll view
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Does nothing, prevents dragging of scroll view
        }
        
        /// <summary>
        /// Implemented by whoever opens the menu. Each handler except OnClick receives the card
        /// stored by the last Init or InitRequestable.
        /// </summary>
        public interface ICardMenuListener
        {
            void OnEquipCard(UserCard card);
            void OnClickInfo(UserCard card);
            void OnClickRequest(UserCard card);
            void OnClick();
        }
    }
}
