/*
 * Shows one tower or ability slot of a deck: the equipped card's art, name, unlock arena and slot
 * type, or a locked state when there is no card. Clicking the card opens an info popup. Clicking
 * change opens a tower selection window whose result is passed back through the equip callback
 * with this slot's index. It also clears the new-item notifications for that card type.
 */
using UnityEngine;
using static GameplayCommon;
using TMPro;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using UI;

namespace Hail.UI
{
	public class TowerDeckSlotController : UIMonoBehaviour
	{
		[SerializeField]
		private Transform _CardContainer;

		[SerializeField]
		private TextMeshProUGUI _NameText;

		[SerializeField]
		private TextMeshProUGUI _LeagueName;

		[SerializeField]
		private TextMeshProUGUI _LeagueNumber;

		[SerializeField]
		private TextMeshProUGUI _SlotTypeText;

		[SerializeField]
		private NotificationsListenerController _NotifierWidget;

		[SerializeField]
		private ButtonBaseController _ChangeButton;

		/// <summary>
		/// Chooses the card prefab, the frame and the notification type. It also supplies the
		/// suffix of the localisation keys for the callouts.
		/// </summary>
		private CardTypes _slotType = CardTypes.UNKNOWN;
		private UICharacterCardView _cardView;
		private UserCard _card;
		private int _slotIndex;

		/// <summary>
		/// Called with the slot index and the chosen card when the selection window reports a
		/// change.
		/// </summary>
		private System.Action<int, UserCard> _onCardEquipped;

		public void Init(int slotIndex, UserCard card, System.Action<int, UserCard> onEquip, CardTypes slotType)
		{
			_card = card;
			_slotIndex = slotIndex;
			_onCardEquipped = onEquip;
			_slotType = slotType;

			// The change button is shown as disabled for an empty slot but stays interactable, so
			// OnClickChange can show the locked callout.
			if (_ChangeButton != null)
			{
				if (_card == null)
				{
					_ChangeButton.SetState(ButtonState.DISABLED, true);
				}
				else
				{
					_ChangeButton.SetState(ButtonState.ACTIVE, true);
				}
				_ChangeButton.Interactable = true;
			}

			SetUpCard(card);

			if (_SlotTypeText != null)
			{
				// The key is built from the upper-cased enum name, unlike the callout keys below,
				// which use the enum name as it is.
				_SlotTypeText.text = LocalizationProvider.Localize("ID_GLOBAL_SLOT_TYPE_" + slotType.ToString().ToUpper());
			}

			// A null card means a locked slot: the name shows the locked text and the league
			// fields are cleared.
			if (_card == null)
			{
				if (_NameText != null)
				{
					_NameText.Text(LocalizationProvider.Localize("ID_GLOBAL_SLOT_LOCKED"));
				}

				if (_LeagueName != null)
				{
					_LeagueName.Text(string.Empty);
				}

				if (_LeagueNumber != null)
				{
					_LeagueNumber.text = string.Empty;
				}
			}
			else
			{
				if (_NameText != null)
				{
					_NameText.Text(card.Model.GetLocalizedName());
				}
				if (_LeagueName != null)
				{
					_LeagueName.Text(LocalizationProvider.Localize(GamedataProvider.Gamedata.PvpLeaguesData.GetNameForLeagueNumber(card.Model.ArenaUnlock)));
				}
				if (_LeagueNumber != null)
				{
					_LeagueNumber.text = LocalizationProvider.Localize("ID_CARD_SLOT_ARENA") + " " + card.Model.ArenaUnlock;
				}
			}

			if (_NotifierWidget != null)
			{
				// Any slot type other than TOWER listens for new-ability notifications.
				if (slotType == CardTypes.TOWER)
				{
					_NotifierWidget.NotificationType = NotificationType.NEW_TOWERS;
				}
				else
				{
					_NotifierWidget.NotificationType = NotificationType.NEW_ABILITIES;
				}
			}
		}

		private void SetUpCard(UserCard card)
		{
			// The card view is created only once. Its prefab is chosen from _slotType at that
			// first call, so later Init calls with another type keep the first prefab.
			if (_cardView == null)
			{
				string type = "TowerCard";
				if (_slotType == CardTypes.SPECIAL)
				{
					type = "AbilityCard";
				}
				_cardView = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/" + type);
				ExpandToParent(_CardContainer, _cardView.GetComponent<RectTransform>());
			}

			string icon = string.Empty;
			if (_card == null)
			{
				icon = "icon_card_locked";
			}
			else
			{
				icon = card.Model.Icon;
				// Unreleased cards and cards without an icon both use the unreleased placeholder
				// art.
				if (card.Model.AvailableDateType == CardModel.AvailableType.Unreleased || string.IsNullOrEmpty(icon))
				{
					icon = "icon_card_unreleased";
				}
			}

			UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();
			config.SpritePath = icon;
			config.ShowCost = false;
			config.Rarity = card == null ? 0 : card.Model.Rarity;
			config.State = card != null ? UICharacterCardView.State.ACTIVE : UICharacterCardView.State.LOCKED;
			config.FramePath = _slotType == CardTypes.TOWER ? "card_frame_tower" : "card_frame_ability";

			_cardView.SetConfig(config);
		}

		/// <summary>
		/// Stretches the child over the parent with zero offsets, so it fills the container
		/// whatever the container's size.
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
		/// Passed to the selection window so its result carries this slot's index back to the
		/// owner.
		/// </summary>
		private void OnChangeCard(UserCard newTower)
		{
			if (_onCardEquipped != null)
			{
				_onCardEquipped(_slotIndex, newTower);
			}
		}

		public void OnClickChange()
		{
			if (_card == null)
			{
				// Empty slots show a callout instead of opening the selection window.
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_CALLOUT_LOCKED_SLOT_TYPE_" + _slotType), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.TOP));
				return;
			}

			TowerSelectController window = WindowsManager.Open<TowerSelectController>("Hail/3.0_DeckManagement/3.4_SelectTower", UILayer.POPUP);
			window.Init(_card, _slotIndex, OnChangeCard);
			if (_card.Model.CardType == CardTypes.TOWER)
			{
				// The notifications to clear are chosen by the equipped card's model type, not by
				// _slotType.
				NotificationsManager.Instance.RemoveAllNotifications(NotificationType.NEW_TOWERS);
			}
			else
			{
				NotificationsManager.Instance.RemoveAllNotifications(NotificationType.NEW_ABILITIES);
			}
		}

		public void OnClickCard()
		{
			if (_card == null)
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_CALLOUT_EMPTY_SLOT_TYPE_" + _slotType), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.TOP));
				return;
			}

			TowerInfoPopupController window = WindowsManager.Open<TowerInfoPopupController>("Hail/3.0_DeckManagement/3.5_TowerInfo", UILayer.POPUP);
			// A null use callback makes TowerInfoPopupController hide its use button, so this
			// popup is view-only.
			window.Init(_card, null);
		}
	}
}
