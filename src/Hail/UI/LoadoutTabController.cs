/*
 * Drives the loadout tab of the card collection screen. It owns the scroll view of cards, one
 * reusable card action menu, and the flow of upgrading or equipping a card from that menu or from
 * the info popup. Card collection and deck update events refresh the scroll view straight away
 * while the tab is visible, and otherwise set a flag so the refresh runs when the tab next becomes
 * active. Clicking a slot opens, moves or closes the menu. An upgrade locks the top bar, plays the
 * XP gain from the last clicked slot, and then queues a player level-up if the user level rose.
 */
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Client.Model;
using static GameplayCommon;
using BELNEZA.Events;
using UC = UI;

namespace Hail.UI
{
	public class LoadoutTabController : TabViewCell, LoadoutSlotController.ISlotEventListener, CardMenuController.ICardMenuListener
	{
		[SerializeField]
		private List<CardCollectionAdapter.Sections> _LayoutSections;

		[SerializeField]
		private CardCollectionScrollViewController _ScrollViewController;

		private CardCollectionAdapter _collectionAdapter = new CardCollectionAdapter();

		/// <summary>
		/// Makes the scroll view intro play only on the first activation of the tab.
		/// </summary>
		private bool _introPlayed;
		private bool _inView = false;
		/// <summary>
		/// Set when an update event arrives while the tab is hidden; OnTabWillBecomeActive consumes
		/// it and clears it.
		/// </summary>
		private bool _refreshView = false;

		/// <summary>
		/// Deck ID captured once in Setup and compared on deactivation to decide whether the
		/// selected deck change must be pushed.
		/// </summary>
		private int _previousSelectedDeck;

		private const string CARD_MENU_PREFAB = "Hail/3.0_DeckManagement/CharacterCardMenu";

		private CardMenuController _cardMenuController;

		private LoadoutSlotController _currentSelectedSlot;
		/// <summary>
		/// World position of the most recently clicked slot; ShowUpgradeXpGained uses it as the
		/// starting point of the XP fly animation.
		/// </summary>
		private Vector3 _lastSelectedSlotPos;

		private void Awake()
		{
			// Setup runs before the listeners are added. OnDestroy removes the same two handlers
			// by the same event names.
			Setup();
			GameEventsManager.Instance.RegisterListener("ON_CARD_COLLECTION_UPDATED", OnCardCollectionUpdateEvent);
			GameEventsManager.Instance.RegisterListener("ON_DECKS_UPDATED", OnDecksUpdateEvent);
		}

		private void OnDestroy()
		{
			GameEventsManager.Instance.UnregisterListener("ON_CARD_COLLECTION_UPDATED", OnCardCollectionUpdateEvent);
			GameEventsManager.Instance.UnregisterListener("ON_DECKS_UPDATED", OnDecksUpdateEvent);
		}

		private void Setup()
		{
			_previousSelectedDeck = CardManager.Instance.SelectedDeck.ID;

			if (_ScrollViewController != null)
			{
				_ScrollViewController.Init(_LayoutSections, _collectionAdapter, this);

				// The menu prefab is loaded only to read its RectTransform size, so the scroll
				// view knows how much space an open menu takes.
				var card = UIPrefabsManager.Load(CARD_MENU_PREFAB);
				var cardRt = card.GetComponent<RectTransform>();
				var cardSize = cardRt.sizeDelta;
				_ScrollViewController.CardMenuSize = cardSize;
			}
		}

		/// <summary>
		/// This handler and OnDecksUpdateEvent behave the same way: they refresh now when visible,
		/// otherwise they defer through _refreshView.
		/// </summary>
		private void OnCardCollectionUpdateEvent()
		{
			if (_inView)
			{
				if (_ScrollViewController != null)
				{
					_ScrollViewController.RefreshCollection();
				}
			}
			else
			{
				_refreshView = true;
			}
		}

		private void OnDecksUpdateEvent()
		{
			if (_inView)
			{
				if (_ScrollViewController != null)
				{
					_ScrollViewController.RefreshCollection();
				}
			}
			else
			{
				_refreshView = true;
			}
		}

		public override void OnTabWillBecomeActive()
		{
			base.OnTabWillBecomeActive();
			_inView = true;
			if (_refreshView)
			{
				if (_ScrollViewController != null)
				{
					_ScrollViewController.RefreshCollection();
				}
				_refreshView = false;
			}
			// The scroll view is reset on every activation, after any deferred refresh has run.
			Reset();

			if (!_introPlayed)
			{
				if (_ScrollViewController != null)
				{
					_ScrollViewController.PlayIntro();
				}
				_introPlayed = true;
			}
		}

		public override void OnTabWillBecomeInactive()
		{
			base.OnTabWillBecomeInactive();
		}

		public override void OnTabDidBecomeActive()
		{
			base.OnTabDidBecomeActive();
		}

		public override void OnTabDidBecomeInactive()
		{
			base.OnTabDidBecomeInactive();
			// The menu is released before _inView is cleared, so a hidden tab never keeps an open
			// menu.
			ReleaseCardMenu();

			_inView = false;

			// The check compares against the ID captured in Setup, so any deck selection that
			// differs from it triggers the update call.
			if (_previousSelectedDeck != CardManager.Instance.SelectedDeck.ID)
			{
				CardManager.Instance.CallUpdateSelectedDeck();
			}
		}

		private void Reset()
		{
			if (_ScrollViewController != null)
			{
				_ScrollViewController.Reset();
			}
		}

		#region CardMenu

		/// <summary>
		/// Clicking outside the slots closes the menu and also cancels any equip in progress.
		/// </summary>
		public void OnInputAreaClicked()
		{
			ReleaseCardMenu();

			if (_ScrollViewController != null)
			{
				_ScrollViewController.CancelEquipping();
			}
		}

		/// <summary>
		/// The menu controller is loaded once and then reused. Each call re-initialises it for the
		/// given card, reparents it under the given parent at its local origin and makes it follow
		/// the slot's menu container.
		/// </summary>
		private CardMenuController ShowCardMenu(Transform parent, UserCard card, Transform followTransform)
		{
			if (_cardMenuController == null)
			{
				_cardMenuController = UIPrefabsManager.Load<CardMenuController>(CARD_MENU_PREFAB);
			}

			_cardMenuController.gameObject.SetActive(true);
			_cardMenuController.Init(card, this);
			_cardMenuController.transform.SetParent(parent, false);
			_cardMenuController.transform.localPosition = Vector3.zero;

			_cardMenuController.SetTransformToFollow(followTransform);

			return _cardMenuController;
		}

		/// <summary>
		/// This does nothing unless a menu exists and a slot is selected. Clearing
		/// _currentSelectedSlot is what lets the next OnClickSlot open the menu again.
		/// </summary>
		private void ReleaseCardMenu()
		{
			if (_cardMenuController != null && _currentSelectedSlot != null)
			{
				_cardMenuController.transform.SetParent(transform, false);
				// The hidden menu is parked under this tab at a far position and deactivated,
				// ready for ShowCardMenu to reuse.
				_cardMenuController.transform.position = new Vector3(999, 999, 999);
				_cardMenuController.gameObject.SetActive(false);
				_currentSelectedSlot = null;
			}
		}

		#endregion

		#region LoadoutSlotController.ISlotEventListener implementation

		/// <summary>
		/// A null slot closes the menu. A click on the slot that is already selected toggles the
		/// menu shut. A click on any other slot moves the menu to that slot. Slots are matched by
		/// card ID, not by slot object.
		/// </summary>
		public void OnClickSlot(LoadoutSlotController slot)
		{
			if (slot != null)
			{
				if (_currentSelectedSlot == null)
				{
					_currentSelectedSlot = slot;
					_lastSelectedSlotPos = slot.transform.position;
					ShowCardMenu(_ScrollViewController.transform, slot.Card, slot.MenuContainer);
				}
				else
				{
					if (_currentSelectedSlot.Card.ID.Equals(slot.Card.ID))
					{
						ReleaseCardMenu();
					}
					else
					{
						_currentSelectedSlot = slot;
						_lastSelectedSlotPos = slot.transform.position;
						ShowCardMenu(_ScrollViewController.transform, slot.Card, slot.MenuContainer);
					}
				}
			}
			else
			{
				ReleaseCardMenu();
			}
		}

		#endregion

		#region CardMenuController.ICardMenuListener implementation

		public void OnEquipCard(UserCard card)
		{
			ReleaseCardMenu();
			// The menu is released before equipping starts so it does not stay open over the
			// scroll view.
			_ScrollViewController.StartCardEquipping(card);
		}

		public void OnClickInfo(UserCard card)
		{
			ReleaseCardMenu();
			CardInfoPopupController window = WindowsManager.Open<CardInfoPopupController>("Hail/3.0_DeckManagement/3.1_CardInfo", UILayer.POPUP);
			if (window != null)
			{
				// The popup gets the upgrade and equip entry points of this class as its
				// callbacks.
				window.Init(card, 
							CardPopupStartUpgrade, 
							CardPopupStartEquip);
			}
		}

		public void OnClickRequest(UserCard card)
		{
		}

		#endregion

		public void OnClick()
		{
			ReleaseCardMenu();
		}

		/// <summary>
		/// Top bar updates stay locked until ShowUpgradeXpGained unlocks them after the XP
		/// animation, or at once when there is no XP. The user level and card level are captured
		/// before the window opens so they can be compared with the values after the upgrade.
		/// </summary>
		public void CardPopupStartUpgrade(UserCard cardToUpgrade)
		{
			GlobalTopBarController.LockUpdates(true);
			int previousUserLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;
			int previousCardLevel = cardToUpgrade.Level;
			CardLevelUpScreenController window = WindowsManager.Open<CardLevelUpScreenController>("Hail/3.0_DeckManagement/3.2_CardLevelUpScreen", UILayer.POPUP);
			if (window != null)
			{
				window.Init(cardToUpgrade, 
							() => 
							{
								if (_ScrollViewController != null)
								{
									// The first callback refreshes the collection and scrolls it
									// back.
									_ScrollViewController.RefreshCollectionScrollBack();
								}
							},
							() => 
							{ 
								// The second callback reads the user level again once the upgrade
								// has happened. It shows the XP gain first, and only then queues a
								// level-up if the level rose.
								int newUserLevel = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Level;
								ShowUpgradeXpGained(cardToUpgrade, previousCardLevel, () => 
								{
									if (newUserLevel > previousUserLevel)
									{
										ShowPlayerLevelUp(previousUserLevel, newUserLevel);
									}
								});
							});
			}
		}

		public void CardPopupStartEquip(UserCard cardToEquip)
		{
			_ScrollViewController.StartCardEquipping(cardToEquip);
		}

		/// <summary>
		/// Both branches unlock the top bar before invoking the callback, so the level-up popup
		/// follows the unlock.
		/// </summary>
		private void ShowUpgradeXpGained(UserCard card, int oldCardLevel, System.Action callback)
		{
			int xpGained = CalculateXpGained(oldCardLevel, card.Level, card.Model.RarityType);
			if (xpGained > 0)
			{
				var teamXpColor = UC.UIColorsHelper.GetCurrencyColor(BELNEZA.Client.Consumables.Types.TeamXP, UnityEngine.Color.white);
				GlobalTopBarController.PlayCurrencyFlySequence(xpGained, teamXpColor, _lastSelectedSlotPos, GlobalTopBarController.FXStatType.Xp, () =>
				{
					GlobalTopBarController.LockUpdates(false);
					if (callback != null)
					{
						callback();
					}
				});
			}
			else
			{
				GlobalTopBarController.LockUpdates(false);
				// With no XP to animate, the top bar values are refreshed directly because no fly
				// sequence will do it.
				GlobalTopBarController.UpdateValues();
				if (callback != null)
				{
					callback();
				}
			}
		}

		/// <summary>
		/// This sums the gamedata reward for each level gained, excluding the old level. For
		/// example, old 3 and new 5 add the rewards for levels 4 and 5. Equal levels, or a lower
		/// new level, give 0.
		/// </summary>
		private int CalculateXpGained(int oldLevel, int newLevel, RarityTypes rarity)
		{
			int xp = 0;
			for (int i = oldLevel + 1; i <= newLevel; i++)
			{
				xp += ServiceLocator.Get<IGamedataProvider>().Gamedata.CardUpgradeXp.GetXpReward(i, rarity);
			}
			return xp;
		}

		private void ShowPlayerLevelUp(int oldLevel, int newLevel)
		{
			// When the overlay HUD cannot be found, no level-up is queued.
			var hudController = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY);
			if (hudController != null)
			{
				var config = new PlayerLevelUpController.Config() { OldLevel = oldLevel, NewLevel = newLevel };
				hudController.AddLevelUpConfig(config);
			}
		}
	}
}
