/*
 * Popup showing a tower or ability card: its art, name, description, unlock arena and stats. The
 * card art is dimmed to locked when the card is not unlocked, and the listed objects are hidden in
 * that case. A use button appears only when a use callback was given and the card is not already
 * equipped. Pressing it passes the card back and closes the popup.
 */
using System;
using BELNEZA.Client.Model;
using UnityEngine;
using TMPro;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using static GameplayCommon;
using UC = UI;

namespace Hail.UI
{
	public class TowerInfoPopupController : WindowController
	{
		[SerializeField]
		private TextMeshProUGUI _ArenaText;
		
		[SerializeField]
		private TextMeshProUGUI _UnitNameText;
		
		[SerializeField]
		private TextMeshProUGUI _DescriptionText;
		
		[SerializeField]
		private ButtonBaseController _UseButton;
		
		[SerializeField]
		private GameObject[] _HideWhenNotFound;

		[SerializeField]
		private StatsDisplayController _StatsDisplay;
		
		[SerializeField]
		private UICharacterCardView _Card;

		private Action<UserCard> _onUse;
		private UserCard _card;
		
		/// <summary>
		/// The provider is looked up again on each access.
		/// </summary>
		private IUserStatProvider UserStatProvider { get { return ServiceLocator.Get<IUserStatProvider>(); } }

		public void Init(UserCard card, Action<UserCard> onUse)
		{
			_card = card;
			_onUse = onUse;

			UICharacterCardView.CharConfig config = new UICharacterCardView.CharConfig();
			config.SpritePath = card.Model.Icon;
			config.ShowCost = false;
			config.Rarity = card.Model.Rarity;
			config.FramePath = card.Model.CardType == CardTypes.TOWER ? "card_frame_tower" : "card_frame_ability";
			// The card state and the UpdateState check both come from the card manager's unlock
			// status for the card ID.
			config.State = CardManager.Instance.IsCardUnlocked(card.ID) ? UICharacterCardView.State.ACTIVE : UICharacterCardView.State.LOCKED;
			// The level label shows the user's level, while the stats below use the card's own
			// level.
			config.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_LEVEL") + " " + UserStatProvider.UserStat.Level;
			config.MainTextColor = UC.UIColorsHelper.GetRarityColor(card.Model.RarityType).TextColor;
			config.LabelColor = UC.UIColorsHelper.GetRarityColor(card.Model.RarityType).SecondaryColor;
			config.ShowLabel = true;

			if (_Card != null)
			{
				_Card.SetConfig(config);
			}

			SetupView(card, card.Model);
			UpdateState(card, card.Model);

			if (_StatsDisplay != null)
			{
				_StatsDisplay.SetStats(card.Model, card.Level, StatInfoUtility.StatsDisplayType.ALL, false, false, false, "Hail/3.0_DeckManagement/CardInfoStatWidget", true);
			}
			
			if (_UseButton != null)
			{
				// Hidden when the card is equipped or when there is no callback, for example when
				// TowerDeckSlotController opens it with a null callback.
				_UseButton.gameObject.SetActive(!CardManager.Instance.IsCardEquipped(card.ID) && _onUse != null);
			}
		}

		public void SetupView(UserCard card, CardModel cardData)
		{	
			SetText(_UnitNameText, cardData.GetLocalizedName());
			SetText(_DescriptionText, cardData.GetLocalizedDescription());
			SetText(_ArenaText, LocalizationProvider.Localize("ID_CARD_SLOT_ARENA") + " " + cardData.ArenaUnlock);
	        
		}
		
		private void SetText(TextMeshProUGUI textComponent, string text)
		{
			if(textComponent != null)
			{
				textComponent.text = text;
			}
		}

		private void UpdateState(UserCard card, CardModel cardData)
		{
			// Only the locked case changes anything: the objects are hidden for locked cards and
			// left as they are otherwise.
			if (!CardManager.Instance.IsCardUnlocked(_card.ID))
			{
				SetNotFound();
			}
		}
		
		private void SetNotFound()
		{
			ToggleObjects(_HideWhenNotFound, false);
		}

		private void ToggleObjects(GameObject[] objects, bool active)
		{
			for (int i = 0; i < objects.Length; i++)
			{
				if(objects[i] != null)
				{
					objects[i].SetActive(active);
				}
			}
		}
		
		/// <summary>
		/// The popup closes whether or not a use callback was set.
		/// </summary>
		public void OnClickUse()
		{
			if (_onUse != null)
			{
				_onUse(_card);
			}
			Close();
		}
	}
}
