/*
 * Runs the window where the player picks a tower or ability to equip into a slot. Init builds a
 * flat list of scroll cell configs: rows of up to four cards in three sections. The sections are
 * owned, released, unequipped cards; cards not yet unlocked; and unreleased cards, with a header
 * before each of the last two. As the scroll view's delegate, the window renders each config as a
 * header or a card row. Clicking a card slot shows one shared card menu beside it and dragging
 * hides it; equipping from the menu or the info popup hands the card to the caller's callback and
 * closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using System;
using BELNEZA.Client;
using static GameplayCommon;

namespace Hail.UI
{
    public class TowerSelectController : WindowController,
		SimpleScrollView.ISimpleScrollViewDelegate,
		LoadoutSlotController.ISlotEventListener,
		CardMenuController.ICardMenuListener
	{
		[SerializeField] private TMPro.TextMeshProUGUI _HeaderText;
		[SerializeField] private SimpleScrollView _ScrollView;
        [SerializeField] private TowerDeckSlotController _TowerSlot;

        private const int CARDS_PER_ROW = 4;

        private Vector2 _cardMenuSize;

        private Action<UserCard> _equipCallback;
		private int _slot;

		private const string CARD_MENU_PREFAB = "Hail/3.0_DeckManagement/CharacterCardMenu";
		private CardMenuController _cardMenuController;

		private List<CardCollectionScrollViewController.CellConfig> _cellConfigs = new List<CardCollectionScrollViewController.CellConfig>();
		private LoadoutSlotController _currentSelectedSlot;

		private void Awake()
		{
			if (_ScrollView != null)
			{
				_ScrollView.Delegate = this;
				_ScrollView.IsDragging = OnDrag;
			}
		}

		public void Init(UserCard currentCard, int slot, Action<UserCard> equipCard)
		{
			_slot = slot;
			_equipCallback = equipCard;

			// The menu prefab is loaded here only to read its size. OnClickSlot uses that size to
			// check that a slot and its menu fit in view.
			GameObject go = UIPrefabsManager.Load(CARD_MENU_PREFAB);
			RectTransform Rt = go.GetComponent<RectTransform>();
			_cardMenuSize = Rt.sizeDelta;

            CreateConfigs(currentCard.Model.CardType);

			if (_ScrollView != null)
			{
				_ScrollView.SetDirty();
			}

            if (_TowerSlot != null)
            {
                _TowerSlot.Init(slot, currentCard,null, currentCard.Model.CardType);
            }

			if (_HeaderText != null)
			{
				// E.g. a TOWER card gives the key ID_GLOBAL_SELECT_TOWER.
				_HeaderText.text = LocalizationProvider.Localize("ID_GLOBAL_SELECT_" + currentCard.Model.CardType.ToString().ToUpper());
			}
		}


		private void CreateConfigs(CardTypes cardType)
		{
			_cellConfigs.Clear();

			List<UserCard> cards = null;
			List<string> existsCardsId = null;
			List<UserCard> unreleasedCards = null;

			List<UserCard> cardCollection = new List<UserCard>();
			List<UserCard> locked = new List<UserCard>();


			// Any card type other than TOWER uses the ability lists.
			if (cardType == CardTypes.TOWER)
			{
				cards = CardManager.Instance.GetTowerCollection();
				existsCardsId = CardManager.Instance.GetAllTowersAvailable();
				unreleasedCards = CardManager.Instance.GetUnreleasedTowers();
			}
			else
			{
				cards = CardManager.Instance.GetAbilityCollection();
				existsCardsId = CardManager.Instance.GetAllAbilitiesAvailable();
				unreleasedCards = CardManager.Instance.GetUnreleasedAbilites();
			}

			for (int i = 0; i < cards.Count; i++)
			{
                string cardId = cards[i].ID;
                // Only owned cards that are released and not already equipped are offered.
                if (
                    !CardManager.Instance.IsCardEquipped(cardId)
                    && CardManager.Instance.IsCardReleased(cardId))
                {
                    cardCollection.Add(cards[i]);
                }
			}

            // The owned and locked groups are both sorted ascending by arena unlock, so cards from
            // earlier arenas come first. Unreleased cards keep their list order.
            cardCollection.Sort((UserCard a, UserCard b) =>
            {
                return a.Model.ArenaUnlock.CompareTo(b.Model.ArenaUnlock);
            });

			for (int i = 0; i < existsCardsId.Count; i++)
			{
				// Available cards the player has not unlocked are shown as placeholder UserCards
				// with nothing accumulated and the player's level.
				if (!CardManager.Instance.IsCardUnlocked(existsCardsId[i]))
				{
					UserCard newCard = new UserCard();
					newCard.ID = existsCardsId[i];
					newCard.Accumulated = 0;
					newCard.Level = (int)ClientManager.Instance.UserStat.Level;
					locked.Add(newCard);
				}
			}
            locked.Sort((UserCard a, UserCard b) =>
            {
                return a.Model.ArenaUnlock.CompareTo(b.Model.ArenaUnlock);
            });

            // Section order is fixed: owned cards, then a header and locked cards, then a header
            // and unreleased cards. An empty section adds no header.
            AddCardRows(cardCollection);

            if (locked != null && locked.Count > 0)
            {
                _cellConfigs.Add(new LoadoutHeaderController.Config("Not Found", "Hail/3.0_DeckManagement/Header"));
                AddCardRows(locked);
            }

            // unreleased
            if (unreleasedCards != null && unreleasedCards.Count > 0)
            {
                _cellConfigs.Add(new LoadoutHeaderController.Config("Coming Soon", "Hail/3.0_DeckManagement/Header"));
                AddCardRows(unreleasedCards);
            }
		}

        private void AddCardRows( List<UserCard> cards)
        {
			// E.g. 9 cards give ceil(9/4) = 3 rows holding 4, 4 and 1 cards. An empty list gives
			// no rows.
			int numRows = Mathf.CeilToInt (cards.Count / (float)CARDS_PER_ROW);

			for (int i = 0; i < numRows; i++)
			{
				LoadoutCardRowController.Config config = new LoadoutCardRowController.Config();
				for (int j = 0; j < CARDS_PER_ROW; ++j)
				{
					int cardIndex = i * CARDS_PER_ROW + j;

					if ( cardIndex >= cards.Count)
						break;
					
                    // IndexInList is the row's own position in _cellConfigs, read before the row
                    // is appended.
                    config.IndexInList = _cellConfigs.Count;
					config.CardConfigs.Add( cards[cardIndex]);
					config.CardSlotPrefabPath = "Hail/Cards/TowerCardSlot";
				}
				_cellConfigs.Add( config);
			}
        }

		private void OnDrag( bool dragging)
		{
			if ( dragging)
			{
				ReleaseCardMenu();
			}
		}

		public int CellCount()
		{
			return _cellConfigs.Count;
		}

		public string GetCellPath(int index)
		{
			// Headers carry their own prefab path. Every other config is drawn with the card row
			// prefab.
			if (_cellConfigs[index].CellType == CardCollectionScrollViewController.CellConfig.CellTypes.Header)
			{
				return (_cellConfigs[index] as LoadoutHeaderController.Config).Prefab;
			}
			else
			{
				return "Hail/3.0_DeckManagement/CardRow";
			}
		}

		public void SetCell(int index, ScrollViewCell cell)
		{
			if (_cellConfigs[index].CellType == CardCollectionScrollViewController.CellConfig.CellTypes.Header)
			{
				(cell as LoadoutHeaderController).Init((_cellConfigs[index] as LoadoutHeaderController.Config).Header);
			}
			else if (_cellConfigs[index].CellType == CardCollectionScrollViewController.CellConfig.CellTypes.CardRow)
			{
				(cell as LoadoutCardRowController).Init(_cellConfigs[index] as LoadoutCardRowController.Config, this);
			}
		}

		public Vector2 GetCellSize(int index)
		{
			return Vector2.zero;
		}

		public void OnClickSlot(LoadoutSlotController slot)
		{
			if (slot != null)
			{
				if (_ScrollView != null)
				{
					// Cell positions are made non-negative, so adding the menu size gives the far
					// corner of the area that the slot and its open menu need. The view scrolls
					// only when that area is not already visible.
					Vector2 position = _ScrollView.GetCellPosition(slot.ScrollIndex);
					position.x = Math.Abs(position.x);
					position.y = Math.Abs(position.y);
					Vector2 maxRange = _cardMenuSize + position;

					if (!_ScrollView.IsRangeVisible(position, maxRange))
					{
						//animate to the slot's range
						_ScrollView.ScrollToRange(position, maxRange, false, null);
					}
				}

				//show the card menu
				if (_currentSelectedSlot == null)
				{
					//its not open now, so open it
					_currentSelectedSlot = slot;
					ShowCardMenu(_ScrollView.transform, slot.Card, slot.MenuContainer);
				}
				else if (_currentSelectedSlot.Card.ID.Equals(slot.Card.ID))
				{
					//its already open so close it
					ReleaseCardMenu();
				}
				else
				{
					//open for a different card
					_currentSelectedSlot = slot;
					ShowCardMenu(_ScrollView.transform, slot.Card, slot.MenuContainer);
				}
			}
			else
			{
				ReleaseCardMenu();
			}
		}

		private CardMenuController ShowCardMenu(Transform parent, UserCard card, Transform followTransform)
		{
			// A single menu instance is created on first use. It is then reused, reactivated and
			// re-parented under the scroll view for each slot.
			if (_cardMenuController == null)
			{
				_cardMenuController = UIPrefabsManager.Load<CardMenuController>(CARD_MENU_PREFAB, false, false, false);
			}

			_cardMenuController.gameObject.SetActive(true);

			_cardMenuController.Init(card, this);
			_cardMenuController.transform.SetParent(parent, false);
			_cardMenuController.transform.localPosition = Vector3.zero;
			_cardMenuController.SetTransformToFollow(followTransform);

			return _cardMenuController;
		}

		private void ReleaseCardMenu()
		{
			// Does nothing unless a slot is selected. Otherwise it parents the menu back under
			// this window, moves it to a far-off position, hides it and clears the selection, so
			// the next click opens it again.
			if (_cardMenuController != null && _currentSelectedSlot != null)
			{
                _cardMenuController.transform.SetParent(this.transform, false);
				_cardMenuController.transform.position = new Vector3(999f, 999f, 999f);
                _cardMenuController.gameObject.SetActive(false);
				_currentSelectedSlot = null;
			}
		}

		public void CardPopupStartEquip(UserCard cardToEquip)
		{
			// Shared by the card menu and the info popup, so equipping from either runs the
			// caller's callback and then closes this window.
			if (_equipCallback != null)
			{
				_equipCallback( cardToEquip);
			}

			Close();
        }

		public void OnEquipCard(UserCard card)
		{
			ReleaseCardMenu();
			CardPopupStartEquip(card);
		}

		public void OnClickInfo(UserCard card)
		{
			ReleaseCardMenu();

			// The menu is released before the info popup opens. The popup receives
			// CardPopupStartEquip as its equip action.
			TowerInfoPopupController popup = WindowsManager.Open<TowerInfoPopupController>("Hail/3.0_DeckManagement/3.5_TowerInfo", UILayer.POPUP, false);
			if (popup != null)
			{
				popup.Init(card, CardPopupStartEquip);
			}
		}

		public void OnClickRequest(UserCard card)
		{
		}

		public void OnClick()
		{
			ReleaseCardMenu();
		}
	}
}
