/*
 * Shows a deck as a row of card cells, with its name and average card cost. One Init takes
 * resolved UserCard lists and the other takes a UserDeck of card IDs, looking up levels in the
 * supplied cards. Both reorder the main cards in the same way: each half is reversed, one tower
 * card is inserted at the midpoint and the first ability is appended. CreateCards rebuilds the
 * cell objects only when the count changes. The cost shown covers only the main cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using TMPro;
using static GameplayCommon;

namespace Hail.UI
{
	public class PlayerDeckDisplayController : UIMonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _DeckName;

		[SerializeField]
		private TextMeshProUGUI _DeckCost;

		[SerializeField]
		private Transform _Container;

		private List<UICharacterCardController> _cards = new List<UICharacterCardController>();

		public List<UICharacterCardController> Cards { get { return _cards; } }

		private Transform _container { get { return _Container; } }

		public void Init(List<UserCard> cards, List<UserCard> towers, List<UserCard> abilities, string deckName = "")
		{
			List<UserCard> orderedCards = new List<UserCard>();
			if (cards != null)
			{
				orderedCards.AddRange(cards);
			}

			// Each half is reversed in place. With 8 cards a to h, halfPoint is 4, which gives d c
			// b a h g f e. With 7 cards, halfPoint is 3, so indexes 0 to 2 and 3 to 5 are reversed
			// and the seventh card stays last.
			int halfPoint = (int)(orderedCards.Count * 0.5f);
			orderedCards.Reverse(0, halfPoint);
			orderedCards.Reverse(halfPoint, halfPoint);

			if (towers != null && towers.Count > 0)
			{
				// The tower at index 1 goes between the two halves, and the ability at index 0
				// goes at the end.
				orderedCards.Insert(halfPoint, towers[1]);
			}

			if (abilities != null && abilities.Count > 0)
			{
				orderedCards.Add(abilities[0]);
			}

			CreateCards(orderedCards.Count);
			for (int i = 0; i < orderedCards.Count; ++i)
			{
				// The index guard limits the loop to the cells that CreateCards actually holds.
				if (i >= 0 && i < _cards.Count)
				{
					var c = _cards[i];
					c.Init(orderedCards[i].ID, orderedCards[i].Level, (cardModel) => { return true; }, false);
				}
			}

			SetDeckCost(cards);
			SetDeckName(deckName);
		}

		/// <summary>
		/// A null deck returns early, leaving the cells, name and cost as they were.
		/// </summary>
		public void Init(UserDeck deck, List<UserCard> cards, int userLevel)
		{
			if (deck == null)
			{
				return;
			}

			List<string> orderedDeckCardIDs = new List<string>();
			orderedDeckCardIDs.AddRange(deck.Cards);

			int halfPoint = (int)(orderedDeckCardIDs.Count * 0.5f);
			orderedDeckCardIDs.Reverse(0, halfPoint);
			orderedDeckCardIDs.Reverse(halfPoint, halfPoint);

			if (deck.Towers.Count > 0)
			{
				orderedDeckCardIDs.Insert(halfPoint, deck.Towers[1]);
			}

			if (deck.Abilities != null && deck.Abilities.Count > 0)
			{
				orderedDeckCardIDs.Add(deck.Abilities[0]);
			}


			CreateCards(orderedDeckCardIDs.Count);
			for (int j = 0; j < orderedDeckCardIDs.Count; ++j)
			{
				// Level defaults to 1 when the ID is not in cards. Tower and special cards show
				// the user level instead of their own level.
				int level = 1;
				for (int i = 0; i < cards.Count; ++i)
				{
					if (cards[i].ID.Equals(orderedDeckCardIDs[j]))
					{
						if (cards[i].Model.CardType == CardTypes.TOWER || cards[i].Model.CardType == CardTypes.SPECIAL)
						{
							level = userLevel;
							break;
						}
						level = cards[i].Level;
						break;
					}

				}

				if (j >= 0 && j < _cards.Count)
				{
				var c = _cards[j];
					c.Init(orderedDeckCardIDs[j], level, (cardModel) => { return true; }, false);
				}
			}

			SetDeckCost(deck.Cards);
			string name = deck.Name;
			if (string.IsNullOrEmpty(name))
			{
				// An unnamed deck is shown by its zero-based ID plus one, so deck ID 0 reads as
				// "Deck 1".
				name = string.Format(LocalizationProvider.Localize("Deck {0}"), deck.ID + 1);
			}
			SetDeckName(name);
		}

		/// <summary>
		/// The cells are destroyed and recreated when the list is empty or the count differs.
		/// Otherwise the existing cells are kept and only re-initialised by the callers. Children
		/// are destroyed from the last index down.
		/// </summary>
		private void CreateCards(int count)
		{
			if (_cards == null || _cards.Count <= 0 || _cards.Count != count)
			{
				for (int i = _container.childCount - 1; i >= 0; i--)
				{
					Destroy(_container.GetChild(i).gameObject);
				}

				_cards.Clear();
				for (int i = 0; i < count; ++i)
				{
					var prefab = UIPrefabsManager.Load<UICharacterCardController>("Hail/Cards/DeckDisplayCardCell");
					prefab.transform.SetParent(_container, false);
					_cards.Add(prefab);
				}
			}
		}

		private void SetDeckCostText(int cardCostTotal, int cardCount)
		{
			// The average is rounded to one decimal, so a total cost of 25 over 6 cards gives
			// 4.1666 and shows as 4.2. With no counted cards the average is 0.
			decimal averageCost = cardCount > 0 ? (decimal)((float)cardCostTotal / (float)cardCount) : 0m;
			averageCost = decimal.Round(averageCost, 1);
			_DeckCost.text = string.Format(LocalizationManager.Instance.Localize("ID_CARD_MANAGEMENT_AVERAGECOST"), "<sprite=\"currency\" index=3>", averageCost.ToString());
		}

		private void SetDeckCost(List<string> cards)
		{
			if (_DeckCost != null)
			{
				int count = 0;
				int cardCostTotal = 0;
				// IDs without a card model are skipped in both the sum and the count, so they do
				// not lower the average.
				for (int i = 0; i < cards.Count; ++i)
				{
					CardModel cm = GamedataProvider.Gamedata.Cards.GetCardModelByID(cards[i]);
					if (cm != null)
					{
						++count;
						cardCostTotal += cm.Cost;
					}
				}

				SetDeckCostText(cardCostTotal, count);
			}
		}

		private void SetDeckCost(List<UserCard> cards)
		{
			if (_DeckCost != null)
			{
				int count = 0;
				int cardCostTotal = 0;
				for (int i = 0; i < cards.Count; ++i)
				{
					CardModel cm = cards[i].Model;
					if (cm != null)
					{
						++count;
						cardCostTotal += cm.Cost;
					}
				}

				SetDeckCostText(cardCostTotal, count);
			}
		}

		private void SetDeckName(string name)
		{
			if (_DeckName != null)
			{
				_DeckName.text = name;
			}
		}
	}
}
