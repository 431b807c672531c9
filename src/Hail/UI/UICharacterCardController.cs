/*
 * Shows one card from game data inside a container and opens its info popup on click. Init looks
 * the card up by id and loads a card prefab, then stretches it over the container. It then builds
 * a CharConfig with icon, cost, frame, rarity, active state, label texts and colors, and hands it
 * to the view. OnClick reuses the card, level, condition and state kept by Init, so Init must run
 * first.
 */
using Hail.UI;
using System;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using TMPro;
using UI;
using UnityEngine;

namespace Hail.UI
{
	public class UICharacterCardController : BELNEZA.Keystone.UI.UIMonoBehaviour 
	{
		public CardModel Card
		{
			get {return _card;}
		}
		
		[SerializeField]
		private Transform _CardContainer;
		
		private UICharacterCardView _characterCard;
		private CardModel _card;
		private int _level;
		private bool _blockPopupForLockedCards;
		private UICharacterCardView.CharConfig _cardConfig = new UICharacterCardView.CharConfig();
		private IUserStatProvider _userStatProvider;
		private Func<CardModel, bool> _activeCondition;
		
		private IUserStatProvider userStatProvider
		{
    		get
	        {
 		       if(_userStatProvider == null)
			        _userStatProvider = ServiceLocator.Get<IUserStatProvider>();
 		       return _userStatProvider;
    		}
		}
		
		public void Init(string cardId, int level = -1, Func<CardModel, bool> activeCondition = null, bool blockPopupForLockedCards = true)
		{
			CardModel card = GamedataProvider.Gamedata.Cards.GetCardModelByID(cardId);
			_card = card;
			_level = level;
			_blockPopupForLockedCards = blockPopupForLockedCards;
			_activeCondition = activeCondition;
			
			// The prefab type is chosen only on the first Init; later calls reuse that view even
			// for a card of another type.
			if(_characterCard == null)
			{
				string characterCardPrefab = "CharacterCard";
				if (card.CardType == GameplayCommon.CardTypes.TOWER)
					characterCardPrefab = "TowerCard";
				else if (card.CardType == GameplayCommon.CardTypes.SPECIAL)
					characterCardPrefab = "AbilityCard";

				_characterCard = UIPrefabsManager.Load<UICharacterCardView>("Hail/Cards/" + characterCardPrefab);
	
				ExpandToParent(_CardContainer, _characterCard.GetComponent<RectTransform>());
			}
			
			var icon = card.Icon;
			if (string.IsNullOrEmpty(icon))
				icon = "icon_card_unreleased";

			_cardConfig = new UICharacterCardView.CharConfig();
			_cardConfig.SpritePath = icon;
			_cardConfig.Cost = (int)card.Cost;
			// Towers and abilities hide the cost badge and get fixed frames; other types keep an
			// empty frame path, so the view picks a frame by rarity.
			_cardConfig.ShowCost = (card.CardType != GameplayCommon.CardTypes.TOWER && card.CardType != GameplayCommon.CardTypes.SPECIAL);
			_cardConfig.FramePath = string.Empty;

			if (card.CardType == GameplayCommon.CardTypes.TOWER)
				_cardConfig.FramePath = "card_frame_tower";
			else if (card.CardType == GameplayCommon.CardTypes.SPECIAL)
				_cardConfig.FramePath = "card_frame_ability";

			_cardConfig.Rarity = card.Rarity;
			var unlocked = true;
			// A given active condition replaces the unlock check, letting a caller mark cards
			// active by its own rule.
			if (_activeCondition != null)
			{
				unlocked = _activeCondition(card);
			}
			else
			{
				unlocked = CardManager.Instance.IsCardUnlocked(card.ID);
			}
			_cardConfig.State = unlocked ? UICharacterCardView.State.ACTIVE : UICharacterCardView.State.INACTIVE;

			// Unreleased cards show a release label: "soon" when the date type is Unreleased,
			// otherwise the days left, or a formatted time when under one day. Example: 2 days 5
			// hours left shows "2" plus the localized days word.
			if (!CardManager.Instance.IsCardReleased(_card.ID))
			{
				if (_card.AvailableDateType == CardModel.AvailableType.Unreleased)
				{
					_cardConfig.SmallText = LocalizationProvider.Localize("ID_CARD_SLOT_AVAILABLE");
					_cardConfig.MainText = LocalizationProvider.Localize("ID_CARD_SLOT_SOON");
				}
				else
				{
					_cardConfig.SmallText = LocalizationProvider.Localize("ID_CARD_SLOT_RELEASEDIN");
					TimeSpan timeSpan = CardManager.Instance.GetTimeSpanToRelease(card.AvailableDate);
					if (timeSpan.Days > 0)
					{
						_cardConfig.MainText = timeSpan.Days + " " + LocalizationManager.Instance.Localize("ID_CARD_SLOT_DAYS");
					}
					else
					{
						_cardConfig.MainText = timeSpan.GetFormattedTime(1);
					}
				}
			}
			else if (card.CardType != GameplayCommon.CardTypes.SPECIAL)
			{
				// Released non-ability cards show a level label only for a level above zero; the
				// default -1 leaves it empty.
				_cardConfig.MainText = level > 0 ? string.Format(LocalizationProvider.Localize("Lvl.{0}"), level) : string.Empty;
				_cardConfig.SmallText = string.Empty;
			}
			else
			{
				_cardConfig.MainText = string.Empty;
				_cardConfig.SmallText = string.Empty;
			}
			// The label and its rarity colors apply only when there is main text; otherwise the
			// config keeps its white defaults.
			_cardConfig.ShowLabel = string.IsNullOrEmpty(_cardConfig.MainText) ? false : true;
			if(_cardConfig.ShowLabel)
			{
				_cardConfig.MainTextColor = UIColorsHelper.GetRarityColor(_card.RarityType).TextColor;
				_cardConfig.LabelColor = UIColorsHelper.GetRarityColor(card.RarityType).SecondaryColor;
			}

			_characterCard.SetConfig(_cardConfig);
		}
			
		/// <summary>
		/// Reparents without keeping world position and sets full-stretch anchors with zero
		/// offsets, so the card fills the container exactly.
		/// </summary>
		private void ExpandToParent(Transform parent, RectTransform childRt)
		{
			childRt.transform.SetParent(parent, false);
			childRt.anchorMin = Vector2.zero;
			childRt.anchorMax = Vector2.one;
			childRt.sizeDelta = Vector2.zero;
			childRt.anchoredPosition = Vector2.zero;
		}

		public void OnClick()
		{
			// Only the Available date type can open a popup; any other type shows an "available
			// soon" callout.
			if(_card.AvailableDateType == CardModel.AvailableType.Available)
			{
				// With blocking on, a card that is not active shows a callout filled with its
				// ArenaUnlock value instead of a popup.
				if(_blockPopupForLockedCards && _cardConfig.State != UICharacterCardView.State.ACTIVE)
				{
					GlobalCalloutsController.ShowCallout(string.Format(LocalizationProvider.Localize("ID_2_3_1_CALLOUT_CARD_FOUND_IN_LEAGUE"),
	                                                                   _card.ArenaUnlock), 
					                                     GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
				}
				else
				{
					// Towers and abilities open the tower popup with a UserCard built on the spot,
					// at level 1 or higher and nothing accumulated.
					if(_card.CardType == GameplayCommon.CardTypes.TOWER || _card.CardType == GameplayCommon.CardTypes.SPECIAL)
					{
						TowerInfoPopupController towerInfoPopup = WindowsManager.Open<TowerInfoPopupController>("Hail/3.0_DeckManagement/3.5_TowerInfo", UILayer.POPUP);
						if (towerInfoPopup != null)
						{	
							var uc = new BELNEZA.Client.Model.UserCard();
							uc.ID = _card.ID;
							uc.Level = _level > 0 ? _level : 1;
							uc.Accumulated = 0;
							towerInfoPopup.Init(uc, null);
						}
					}
					else
					{
						CardInfoPopupController cardInfoPopup = WindowsManager.Open<CardInfoPopupController>("Hail/3.0_DeckManagement/3.1_CardInfo", UILayer.POPUP);
						if (cardInfoPopup != null)
						{
							// The condition that set the card's look also decides whether
							// upgrading is allowed; without one, it is allowed.
							var canUpgrade = true;
							if(_activeCondition != null)
							{
								canUpgrade = _activeCondition(_card);
							}
							cardInfoPopup.Init(_card, _level > 0 ? _level : 1, canUpgrade);
						}
					}
				}
			}
			else
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_CARD_SLOT_AVAILABLESOON"),
			                                         GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
			}
			// The click event is broadcast on every path.
			BELNEZA.Events.GameEventsManager.Instance.BroadcastMessage("loadout_slot_character_card_clicked");
		}
	}
}
