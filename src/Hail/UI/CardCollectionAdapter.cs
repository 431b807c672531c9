/*
 * Turns the player's card data into the ordered list of cell configs that a card collection scroll
 * view renders. Init first rebuilds four card lists from CardManager: equipped cards, collection
 * cards that are not equipped, released cards that are not unlocked, and unreleased cards. It
 * sorts the last three, then walks the caller's section layout in order, and each section appends
 * a header config, a deck config or rows of up to four cards. GetConfigs hands back that same
 * list, which each Init clears and refills in place. EquipCardAtIndex writes straight to
 * CardManager and leaves the built configs untouched, so Init must run again before they reflect
 * the change.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using UnityEngine;

namespace Hail.UI
{
    public class CardCollectionAdapter
    {
        /// <summary>
        /// Width of one card row. Row counts are ceil(cards / 4), so 10 cards give 3 rows holding
        /// 4, 4 and 2 cards.
        /// </summary>
        private const int CARDS_PER_ROW = 4;

        private const string HEADER_DECKS = "Header_Deck";
        private const string HEADER_SIMPLE = "Header";
        private const string HEADER_COLLECTION = "Header_Collection";
        private const string FOOTER_DECKS = "Footer_Deck";

        public enum SortMode
        {
            RARITY,
            LEAGUE,
            COST
        }
        /// <summary>
        /// SetupSection dispatches each value to one Setup method. The order of values in the
        /// layout passed to Init is the order their configs appear in, and a value listed twice is
        /// appended twice. Deck_Header and Deck_Footer add no config.
        /// </summary>
        public enum Sections
        {
            Deck_Header,
            Deck_Cards,			// loadouts adapter
            Deck_Footer,
            Collection_Header,
            Collection_Cards,	// loadouts adapter
            Not_Found_Header,
            Not_Found_Cards,
            Unreleased_Header,
            Unreleased_Cards
        }

        /// <summary>
        /// The 8 is only an initial capacity. GetCollection reassigns this field to the list that
        /// GetEquippedCards returns.
        /// </summary>
        private List<UserCard> _equippedCards = new List<UserCard>(8);
        /// <summary>
        /// Collection cards for which IsCardEquipped is false, filled by Add in GetCollection.
        /// </summary>
        private List<UserCard> _ownedCards = new List<UserCard>();
        /// <summary>
        /// Cards that are released but not unlocked, built as placeholder UserCards rather than
        /// taken from the collection.
        /// </summary>
        private List<UserCard> _notOwnedCards = new List<UserCard>();
        /// <summary>
        /// Reassigned to the list that GetUnreleasedCards returns, then sorted without the ID
        /// tie-break.
        /// </summary>
        private List<UserCard> _previewCards = new List<UserCard>();

        /// <summary>
        /// The flat output list of header configs and card-row configs in display order. It is only
        /// cleared and never reassigned, so a reference obtained from GetConfigs stays current
        /// across Init calls.
        /// </summary>
        private List<CardCollectionScrollViewController.CellConfig> _sectionCellConfig = new List<CardCollectionScrollViewController.CellConfig>();

        /// <summary>
        /// The card lists are filled before the sections are laid out because the Setup methods
        /// read their counts to decide whether to add anything. For example, the layout
        /// [Collection_Header, Collection_Cards, Not_Found_Header, Not_Found_Cards] with 6 owned
        /// and 0 not-found cards yields the collection header plus two rows of 4 and 2 cards, and
        /// nothing for the not-found sections.
        /// </summary>
        public void Init(List<Sections> layout, SortMode sortMode = SortMode.LEAGUE)
        {
            FillCards(sortMode);

            _sectionCellConfig.Clear();

            for (var i = 0; i < layout.Count; i++)
            {
                SetupSection(layout[i]);
            }
        }

        private void FillCards(SortMode sortMode)
        {
            // The owned and not-owned lists are filled with Add, so without this clearing a second
            // Init would append every card again.
            _equippedCards.Clear();
            _ownedCards.Clear();
            _notOwnedCards.Clear();
            _previewCards.Clear();

            GetCollection(sortMode);
        }

        #region Card Sorting and Categorizing
        private void GetCollection(SortMode sortMode)
        {
            _equippedCards = CardManager.Instance.GetEquippedCards();
            List<UserCard> cardCollection = CardManager.Instance.GetCardCollection();
            // A collection card is kept here only when IsCardEquipped is false for its ID, so
            // equipped cards are left to the equipped list.
            for (int i = 0; i < cardCollection.Count; i++)
            {
                string cardID = cardCollection[i].ID;
                if (!CardManager.Instance.IsCardEquipped(cardID))
                {
                    _ownedCards.Add(cardCollection[i]);
                }
            }
            SortUserCardList(_ownedCards, sortMode);

            List<string> allCardsAvailable = CardManager.Instance.GetAllCardsAvailable();
            for (int i = 0; i < allCardsAvailable.Count; i++)
            {
                // A card goes to the not-found list only when it is released and not unlocked.
                // Locked cards that are unreleased are left to the preview list.
                if (!CardManager.Instance.IsCardUnlocked(allCardsAvailable[i])
                    && CardManager.Instance.IsCardReleased(allCardsAvailable[i]))
                {
                    // The player has no record for this card, so a display-only placeholder is
                    // made with Accumulated 0 and Level 1.
                    UserCard card = new UserCard();
                    card.ID = allCardsAvailable[i];
                    card.Accumulated = 0;
                    card.Level = 1;
                    _notOwnedCards.Add(card);
                }
            }
            SortUserCardList(_notOwnedCards, sortMode);

            _previewCards = CardManager.Instance.GetUnreleasedCards();
            // Passing false skips the descending-ID tie-break, so preview cards with the same
            // league and rarity get no defined order among themselves.
            SortUserCardList(_previewCards, sortMode, false);
        }

        /// <summary>
        /// Sorts ascending by the chosen key. Only LEAGUE has a tie-break, by rarity. When reverse
        /// is true, equal rarity is then ordered by card ID, descending.
        /// </summary>
        private void SortUserCardList(List<UserCard> cardList, SortMode sortMode, bool reverse = true)
        {
            // List.Sort is not stable, so under COST or RARITY, cards with equal keys may come out
            // in a different relative order from one Init to the next.
            cardList.Sort((a, b) =>
            {
                switch (sortMode)
                {
                    case SortMode.COST:
                        return a.Model.Cost.CompareTo(b.Model.Cost);
                    case SortMode.LEAGUE:
                        int comparison = a.Model.ArenaUnlock.CompareTo(b.Model.ArenaUnlock);
                        if (comparison == 0)
                        {
                            comparison = a.Model.Rarity.CompareTo(b.Model.Rarity);
                            if (reverse && comparison == 0)
                            {
                                comparison = string.CompareOrdinal(b.ID, a.ID);
                            }
                        }
                        return comparison;
                    case SortMode.RARITY:
                        return a.Model.Rarity.CompareTo(b.Model.Rarity);
                }

                // Reached only for a SortMode outside the three cases. Such a value orders by
                // league unlock alone, without the rarity and ID tie-breaks that LEAGUE applies.
                return a.Model.ArenaUnlock.CompareTo(b.Model.ArenaUnlock);
            });
        }
        #endregion

        /// <summary>
        /// Returns the internal list itself, not a copy, so the caller sees its contents replaced
        /// on the next Init.
        /// </summary>
        public List<CardCollectionScrollViewController.CellConfig> GetConfigs()
        {
            return _sectionCellConfig;
        }

        private void SetupSection(Sections section)
        {
            switch (section)
            {
                case Sections.Deck_Header:
                    SetupDeckHeader();
                    break;
                case Sections.Deck_Cards:
                    SetupDeckCards();
                    break;
                case Sections.Deck_Footer:
                    SetupDeckFooter();
                    break;
                case Sections.Collection_Header:
                    SetupCollectionHeader();
                    break;
                case Sections.Collection_Cards:
                    SetupCollectionCards();
                    break;
                case Sections.Not_Found_Header:
                    SetupNotFoundHeader();
                    break;
                case Sections.Not_Found_Cards:
                    SetupNotFoundCards();
                    break;
                case Sections.Unreleased_Header:
                    SetupUnreleasedHeader();
                    break;
                case Sections.Unreleased_Cards:
                    SetupUnreleasedCards();
                    break;
            }
        }

        private void SetupDeckHeader()
        {

        }

        private void SetupDeckCards()
        {
            // A single config stands for the whole deck area and is added without looking at the
            // equipped list.
            LoadoutDecksController.Config config = new LoadoutDecksController.Config();
            _sectionCellConfig.Add(config);
        }

        private void SetupDeckFooter()
        {

        }

        private void SetupCollectionHeader()
        {
            // Added even when there are no owned cards, unlike the Not Found and Coming Soon
            // headers, which are skipped when their section is empty.
            _sectionCellConfig.Add(new LoadoutHeaderController.Config("Card Collection", "Hail/3.0_DeckManagement/Header_Collection"));
        }

        private void SetupCollectionCards()
        {
            // An empty owned list adds no rows, but the Collection header added by its own section
            // still appears.
            if (_ownedCards == null || _ownedCards.Count <= 0)
            {
                return;
            }
            FillOwned();
        }

        private void SetupNotFoundHeader()
        {
            // Uses the same test as SetupNotFoundCards, so the header and its rows appear together
            // or not at all, and no title is left without cards.
            if (_notOwnedCards == null || _notOwnedCards.Count <= 0)
            {
                return;
            }
            _sectionCellConfig.Add(new LoadoutHeaderController.Config("Not Found", "Hail/3.0_DeckManagement/Header"));
        }

        private void SetupNotFoundCards()
        {
            if (_notOwnedCards == null || _notOwnedCards.Count <= 0)
            {
                return;
            }
            FillNotOwned();
        }

        private void SetupUnreleasedHeader()
        {
            // Same pairing rule as the not-found header: the title is added only when at least one
            // unreleased card will follow.
            if (_previewCards == null || _previewCards.Count <= 0)
            {
                return;
            }
            _sectionCellConfig.Add(new LoadoutHeaderController.Config("Coming Soon", "Hail/3.0_DeckManagement/Header"));
        }

        private void SetupUnreleasedCards()
        {
            if (_previewCards == null || _previewCards.Count <= 0)
            {
                return;
            }
            FillUnreleased();
        }

        #region Adapter Functions

        private void FillDeck()
        {
            int rowNum = Mathf.CeilToInt(_equippedCards.Count / (float)CARDS_PER_ROW);

            for (int i = 0; i < rowNum; i++)
            {
                LoadoutCardRowController.Config config = new LoadoutCardRowController.Config();
                for (int j = 0; j < CARDS_PER_ROW; j++)
                {
                    int cardIndex = i * CARDS_PER_ROW + j;
                    if (cardIndex >= _equippedCards.Count)
                    {
                        break;
                    }

                    config.CardConfigs.Add(_equippedCards[cardIndex]);
                }

                config.IndexInList = _sectionCellConfig.Count;
                _sectionCellConfig.Add(config);
            }
        }

        private void FillOwned()
        {
            // The count is rounded up so a partial last row still gets a config. For example, 9
            // cards give ceil(2.25) = 3 rows, and the last row holds one card.
            int rowNum = Mathf.CeilToInt(_ownedCards.Count / (float)CARDS_PER_ROW);

            for (int i = 0; i < rowNum; i++)
            {
                LoadoutCardRowController.Config config = new LoadoutCardRowController.Config();
                for (int j = 0; j < CARDS_PER_ROW; j++)
                {
                    // The card index runs across rows: row 2, column 1 is 2 * 4 + 1 = 9. Once the
                    // index reaches the list count, the row stops short.
                    int cardIndex = i * CARDS_PER_ROW + j;
                    if (cardIndex >= _ownedCards.Count)
                    {
                        break;
                    }
                    // This is the position the config will take in the output list, because it is
                    // added right after the loop. Each pass of the loop writes the same value.
                    config.IndexInList = _sectionCellConfig.Count;
                    config.CardConfigs.Add(_ownedCards[cardIndex]);
                }

                _sectionCellConfig.Add(config);
            }
        }

        private void FillNotOwned()
        {
            // Same row splitting as FillOwned, applied to the not-found placeholders. IndexInList
            // is set after the loop to the slot the config is about to take.
            int rowNum = Mathf.CeilToInt(_notOwnedCards.Count / (float)CARDS_PER_ROW);

            for (int i = 0; i < rowNum; i++)
            {
                LoadoutCardRowController.Config config = new LoadoutCardRowController.Config();
                for (int j = 0; j < CARDS_PER_ROW; j++)
                {
                    int cardIndex = i * CARDS_PER_ROW + j;
                    if (cardIndex >= _notOwnedCards.Count)
                    {
                        break;
                    }

                    config.CardConfigs.Add(_notOwnedCards[cardIndex]);
                }

                config.IndexInList = _sectionCellConfig.Count;
                _sectionCellConfig.Add(config);
            }
        }

        private void FillUnreleased()
        {
            // Same row splitting over the unreleased cards, which are already sorted by league and
            // then rarity.
            int rowNum = Mathf.CeilToInt(_previewCards.Count / (float)CARDS_PER_ROW);

            for (int i = 0; i < rowNum; i++)
            {
                LoadoutCardRowController.Config config = new LoadoutCardRowController.Config();
                for (int j = 0; j < CARDS_PER_ROW; j++)
                {
                    int cardIndex = i * CARDS_PER_ROW + j;
                    if (cardIndex >= _previewCards.Count)
                    {
                        break;
                    }

                    config.CardConfigs.Add(_previewCards[cardIndex]);
                }

                config.IndexInList = _sectionCellConfig.Count;
                _sectionCellConfig.Add(config);
            }
        }

        #endregion

        public void EquipCardAtIndex(int index, UserCard card)
        {
            // Equips into whichever deck CardManager has selected. Index is a slot within that
            // deck, not a position in this adapter's lists.
            CardManager.Instance.EquipCardInDeck(CardManager.Instance.SelectedDeck.ID, index, card.ID);
        }
    }
}
