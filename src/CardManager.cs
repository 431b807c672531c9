using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using BELNEZA.Client.Model;
using BELNEZA.Client;
using BELNEZA.Events;
using static GameplayCommon;

/// <summary>
/// Card manager singleton that will manage the collection of cards that user has collected as well as decks.
/// Use it to validate user's deck before starting a match.
/// </summary>
public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Static variable to hold instance of this singleton class
    /// </summary>
    static CardManager _instance;

    private int _selectedDeck = 0;

    /// <summary>
    /// Cached values of card IDs before the user card collection is updated.
    /// Used when determining if a card is newly acquired
    /// </summary>
    private List<string> _previousCards = new List<string>();

    public static CardManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // The last instance to wake becomes the singleton. Earlier instances are not destroyed.
        _instance = this;
    }

    /// <summary>
    /// Gets the user card collection.
    /// </summary>
    /// <value>The user card collection.</value>
    public Card Cards { get; private set; }

    /// <summary>
    /// Gets the user deck collection.
    /// </summary>
    /// <value>The user deck collection.</value>
    public Deck Decks { get; private set; }

    public UserDeck SelectedDeck
    {
        get
        {
            // An out-of-range selection gives null rather than throwing.
            if (_selectedDeck >= 0 && _selectedDeck < Decks.UserDecks.Count)
            {
                return Decks.UserDecks[_selectedDeck];
            }
            return null;
        }
    }

    /// <summary>
    /// Clears the user cards and decks.
    /// For example when user logs out, we want to clear there cached values
    /// </summary>
    public void ClearCardsAndDecks()
    {
        Cards = null;
        Decks = null;
    }

    /// <summary>
    /// Updates the card collection to the given value
    /// </summary>
    /// <param name="card">Card.</param>
    public void UpdateCard(Card card)
    {
        if (Cards == null)
        {
            Cards = card;
        }
        else
        {
            // The previous IDs are captured before CopyCard overwrites the collection, so
            // IsNewCard can compare against the old set. On the first load nothing is stored, so
            // every card reports as new until the next update.
            StorePreviousCardIds();
            Cards.CopyCard(card);
        }

        // Listeners are notified before upgrade notifications are recalculated, so handlers of
        // this event still see the old upgradable state.
        GameEventsManager.Instance.BroadcastMessage("ON_CARD_COLLECTION_UPDATED");
        CheckForUpgradableCards();
    }

    /// <summary>
    /// Updates the deck collection to the given value
    /// </summary>
    /// <param name="deck">Deck.</param>
    public void UpdateDeck(Deck deck)
    {
        if (Decks == null)
        {
            Decks = deck;
        }
        else
        {
            Decks.CopyDeck(deck);
        }
        // Deck repair runs before the selected index is read back, so the selection reflects the
        // server value even when CheckDecks pushes a repaired deck.
        CheckDecks();
        // The local selection is overwritten by the server's value on every deck refresh,
        // discarding any unsent ChangeSelectedDeck.
        _selectedDeck = Decks.SelectedDeckId;
    }

    /// <summary>
    /// Stores the previous card identifiers.
    /// </summary>
    public void StorePreviousCardIds()
    {
        _previousCards.Clear();
        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            _previousCards.Add(Cards.UserCards[i].ID);
        }
    }

    /// <summary>
    /// Determines whether this instance is new card the specified id.
    /// </summary>
    /// <returns><c>true</c> if this instance is new card the specified id; otherwise, <c>false</c>.</returns>
    /// <param name="id">Identifier.</param>
    public bool IsNewCard(string id)
    {
        // A card is new when its ID was absent from the snapshot taken before the last collection
        // update. With an empty snapshot every ID is new.
        for (int i = 0; i < _previousCards.Count; i++)
        {
            if (_previousCards[i].Equals(id))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Call this function to level up the card
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="callback">Callback.</param>
    public void LevelUpCard(UserCard card, Action<ResponseError> callback)
    {
        ClientManager.Instance.CardService.LevelUpCard(card, delegate(ResponseError err, UserCard updatedCard)
        {
            if (err != null)
            {
                callback(err);
                return;
            }
            // The local copy is updated before the callback runs, so the caller sees the new level
            // and accumulated count.
            UpdateUserCard(updatedCard);
            callback(null);
            GameEventsManager.Instance.BroadcastMessage("card_manager_card_upgraded");
            GameEventsManager.Instance.BroadcastMessage("ON_CARD_UPGRADED");
            CheckForUpgradableCards();
        });
    }

    /// <summary>
    /// Updates the user card.
    /// </summary>
    /// <param name="userCard">User card.</param>
    public void UpdateUserCard(UserCard userCard)
    {
        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (Cards.UserCards[i].ID == userCard.ID)
            {
                // Only Accumulated and Level are copied from the server response. Other fields on
                // the local card are kept, and nothing happens if the ID is not in the collection.
                Cards.UserCards[i].Accumulated = userCard.Accumulated;
                Cards.UserCards[i].Level = userCard.Level;
                break;
            }
        }
    }

    /// <summary>
    /// Call this method to call service to populate card controller again
    /// </summary>
    /// <param name="callback">Action to invoke when call is completed</param>
    public void CallGetUserCards(Action<ResponseError, Card> callback)
    {
        ClientManager.Instance.CardService.GetUserCards(delegate(ResponseError err, Card card)
        {
            if (err != null)
            {
                callback(err, null);
                return;
            }
            UpdateCard(card);

            callback(null, card);
        });
    }

    /// <summary>
    /// Call this method to call service to populate card controller again
    /// </summary>
    /// <param name="callback">Action to invoke when call is completed</param>
    public void CallGetUserDecks(Action<ResponseError, Deck> callback)
    {
        ClientManager.Instance.CardService.GetUserDecks(delegate (ResponseError err, Deck deck)
        {
            if (err != null)
            {
                callback(err, null);
                return;
            }

            UpdateDeck(deck);

            GameEventsManager.Instance.BroadcastMessage("ON_DECKS_UPDATED");
            callback(null, deck);
        });
    }

    /// <summary>
    /// Call this method to call service to update user decks after it has changed
    /// </summary>
    /// <param name="callback">Action to invoke when call is completed</param>
    public void CallUpdateUserDeck(Action<ResponseError> callback)
    {
        // The locally chosen deck index is written into the deck data before upload, so the server
        // stores the selection together with the deck contents.
        Decks.SelectedDeckId = _selectedDeck;
        ClientManager.Instance.CardService.UpdateUserDecks(Decks, delegate(ResponseError err)
        {
            if (err != null)
            {
                callback(err);
                return;
            }

            GameEventsManager.Instance.BroadcastMessage("ON_DECKS_UPDATED");
            callback(null);
        });
    }

    /// <summary>
    /// Gets the <see cref="UserCard"/> by identifier.
    /// </summary>
    /// <returns>The user card by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public UserCard GetUserCardById(string id)
    {
        if (Cards == null || Cards.UserCards == null)
            return null;

        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (Cards.UserCards[i].ID.Equals(id))
            {
                return Cards.UserCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the card collection users have collect
    /// </summary>
    /// <returns>The card collection.</returns>
    public List<UserCard> GetCardCollection()
    {
        if (Cards == null || Cards.UserCards == null)
            return null;

        List<UserCard> cards = new List<UserCard>();

        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (!IsCardReleased(Cards.UserCards[i].ID))
                continue;

            if (IsTower(Cards.UserCards[i].ID) || IsAbility(Cards.UserCards[i].ID))
                continue;

            cards.Add(Cards.UserCards[i]);
        }

        return cards;
    }

    /// <summary>
    /// Gets the towers collection users have collect
    /// </summary>
    /// <returns>The towers collection.</returns>
    public List<UserCard> GetTowerCollection()
    {
        if (Cards == null || Cards.UserCards == null)
            return null;

        List<UserCard> cards = new List<UserCard>();

        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (!IsCardReleased(Cards.UserCards[i].ID))
                continue;

            if (!IsTower(Cards.UserCards[i].ID))
                continue;

            UserCard userCard = Cards.UserCards[i];
            // This overwrites the Level on the shared collection object, not a copy, so towers
            // always show the player's level everywhere after this call.
            userCard.Level = (int)ClientManager.Instance.UserStat.Level;
            cards.Add(userCard);
        }

        return cards;
    }

    /// <summary>
    /// Gets the ability collection users have collect
    /// </summary>
    /// <returns>The ability collection.</returns>
    public List<UserCard> GetAbilityCollection()
    {
        if (Cards == null || Cards.UserCards == null)
            return null;

        List<UserCard> cards = new List<UserCard>();

        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (!IsCardReleased(Cards.UserCards[i].ID))
                continue;

            if (!IsAbility(Cards.UserCards[i].ID))
                continue;

            UserCard userCard = Cards.UserCards[i];
            // The player's level is written into the shared ability card object, so it lasts
            // beyond this list. GetEquippedAbilitiesForDeck later sets the same objects to level
            // 1.
            userCard.Level = (int)ClientManager.Instance.UserStat.Level;
            cards.Add(userCard);
        }

        return cards;
    }

    /// <summary>
    /// Determines whether this instance is tower the specified cardId.
    /// </summary>
    /// <returns><c>true</c> if this instance is tower the specified cardId; otherwise, <c>false</c>.</returns>
    /// <param name="cardId">Card identifier.</param>
    public static bool IsTower(string cardId)
    {
        CardModel cardModel = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(cardId);
        if (cardModel == null)
            return false;

        if (cardModel.CardType == CardTypes.TOWER)
            return true;

        return false;
    }

    /// <summary>
    /// Determines whether this instance is ability the specified cardId.
    /// </summary>
    /// <returns><c>true</c> if this instance is ability the specified cardId; otherwise, <c>false</c>.</returns>
    /// <param name="cardId">Card identifier.</param>
    public static bool IsAbility(string cardId)
    {
        CardModel cardModel = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(cardId);
        if (cardModel == null)
            return false;

        if (cardModel.CardType == CardTypes.SPECIAL)
            return true;

        return false;
    }

    /// <summary>
    /// Gets the currently equipped cards.
    /// </summary>
    /// <returns>The equipped cards.</returns>
    public List<UserCard> GetEquippedCards()
    {
        // SelectedDeck is null when the selected index is out of range, and dereferencing it
        // throws here and in the other "equipped" shortcuts.
        return GetEquippedCardsForDeck(SelectedDeck.ID);
    }

    /// <summary>
    /// Gets the equipped cards for deck.
    /// </summary>
    /// <returns>The equipped cards for deck.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public List<UserCard> GetEquippedCardsForDeck(int deckId)
    {
        UserDeck deck = GetDeckById(deckId);
        if (Cards == null || Cards.UserCards == null || Decks == null || Decks.UserDecks == null || deck == null || deck.Cards == null)
            return null;

        List<UserCard> cards = new List<UserCard>();
        for (int i = 0; i < deck.Cards.Count; i++)
        {
            // The list may hold null entries for deck IDs missing from the collection. Slot
            // positions stay aligned with the deck.
            cards.Add(Cards.GetUserCardById(deck.Cards[i]));
        }
        return cards;
    }

    /// <summary>
    /// Gets the currently equipped towers.
    /// </summary>
    /// <returns>The equipped towers.</returns>
    public List<UserCard> GetEquippedTowers()
    {
        return GetEquippedTowersForDeck(SelectedDeck.ID);
    }

    /// <summary>
    /// Gets the equipped towers for deck.
    /// </summary>
    /// <returns>The equipped towers for deck.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public List<UserCard> GetEquippedTowersForDeck(int deckId)
    {
        UserDeck deck = GetDeckById(deckId);
        if (Cards == null || Cards.UserCards == null || deck == null || deck.Towers == null)
            return null;

        List<UserCard> cards = new List<UserCard>();
        for (int i = 0; i < deck.Towers.Count; i++)
        {
            UserCard userCard = Cards.GetUserCardById(deck.Towers[i]);
            // Tower levels are forced to the player's level on the stored objects. This assumes
            // every tower ID in the deck is in the collection.
            userCard.Level = (int)ClientManager.Instance.UserStat.Level;
            cards.Add(userCard);
        }

        return cards;
    }

    /// <summary>
    /// Gets the currently equipped arena tower.
    /// </summary>
    /// <returns>The equipped arena tower.</returns>
    public UserCard GetEquippedArenaTower()
    {
        return GetEquippedArenaTowerForDeck(SelectedDeck.ID);
    }

    /// <summary>
    /// Gets the equipped arena tower for deck.
    /// </summary>
    /// <returns>The equipped towers for deck.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public UserCard GetEquippedArenaTowerForDeck(int deckId)
    {
        UserDeck deck = GetDeckById(deckId);
        if (deck == null || deck.Towers == null)
            return null;

        for (int i = 0; i < deck.Towers.Count; i++)
        {
            UserCard userCard = Cards.GetUserCardById(deck.Towers[i]);
            // The first tower that is owned and not hidden is returned, so a deck's arena tower is
            // the earliest visible tower slot.
            if (userCard != null && userCard.Model.AvailableDateType != CardModel.AvailableType.Hidden)
            {
                return userCard;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the currently equipped ability card.
    /// </summary>
    /// <returns>The equipped ability card.</returns>
    public UserCard GetEquippedAbilityCard()
    {
        return GetEquippedAbilityCardForDeck(SelectedDeck.ID);
    }

    /// <summary>
    /// Gets the equipped ability card for deck.
    /// </summary>
    /// <returns>The equipped towers for deck.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public UserCard GetEquippedAbilityCardForDeck(int deckId)
    {
        UserDeck deck = GetDeckById(deckId);
        if (deck == null || deck.Abilities == null)
            return null;

        for (int i = 0; i < deck.Abilities.Count; i++)
        {
            UserCard userCard = Cards.GetUserCardById(deck.Abilities[i]);
            if (userCard != null && userCard.Model.AvailableDateType != CardModel.AvailableType.Hidden)
            {
                return userCard;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the currently equipped card abilities.
    /// </summary>
    /// <returns>The equipped abilities.</returns>
    public List<UserCard> GetEquippedAbilities()
    {
        return GetEquippedAbilitiesForDeck(SelectedDeck.ID);
    }

    /// <summary>
    /// Gets the equipped abilities for deck.
    /// </summary>
    /// <returns>The equipped abilities for deck.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public List<UserCard> GetEquippedAbilitiesForDeck(int deckId)
    {
        UserDeck deck = GetDeckById(deckId);
        if (Cards == null || Cards.UserCards == null || Decks == null || Decks.UserDecks == null || deck == null || deck.Abilities == null)
            return null;

        List<UserCard> cards = new List<UserCard>();
        for (int i = 0; i < deck.Abilities.Count; i++)
        {
            UserCard userCard = Cards.GetUserCardById(deck.Abilities[i]);
            // Equipped abilities are always reported at level 1, overriding the player-level value
            // set by GetAbilityCollection on the same object.
            userCard.Level = 1;

            cards.Add(userCard);
        }

        return cards;
    }

    /// <summary>
    /// Determines whether the card with given ID is equipped in current deck.
    /// </summary>
    /// <returns><c>true</c> if this instance equipped card the specified id; otherwise, <c>false</c>.</returns>
    /// <param name="id">Identifier.</param>
    public bool IsCardEquipped(string id)
    {
        if (SelectedDeck == null)
            return false;

        if (SelectedDeck.Cards != null && SelectedDeck.Cards.Contains(id))
            return true;

        if (SelectedDeck.Towers != null && SelectedDeck.Towers.Contains(id))
            return true;

        if (SelectedDeck.Abilities != null && SelectedDeck.Abilities.Contains(id))
            return true;

        return false;
    }

    /// <summary>
    /// Determines whether card with given ID is unlocked.
    /// </summary>
    /// <returns><c>true</c> if this instance card unlocked the specified id; otherwise, <c>false</c>.</returns>
    /// <param name="id">Identifier.</param>
    public bool IsCardUnlocked(string id)
    {
        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            if (Cards.UserCards[i].ID.Equals(id))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gets all cards available.
    /// </summary>
    /// <returns>The all cards available.</returns>
    public List<string> GetAllCardsAvailable()
    {
        List<string> availableKeys = GamedataManager.Instance.Gamedata.Cards.GetKeys();

        List<string> cards = new List<string>();
        for (int i = 0; i < availableKeys.Count; i++)
        {
            if (IsTower(availableKeys[i]) || IsAbility(availableKeys[i]))
                continue;

            cards.Add(availableKeys[i]);
        }
        return cards;
    }

    /// <summary>
    /// Gets all towers available.
    /// </summary>
    /// <returns>The all towers available.</returns>
    public List<string> GetAllTowersAvailable()
    {
        List<string> availableKeys = GamedataManager.Instance.Gamedata.Cards.GetKeys();

        List<string> cards = new List<string>();
        for (int i = 0; i < availableKeys.Count; i++)
        {
            if (IsTower(availableKeys[i]))
                cards.Add(availableKeys[i]);
        }
        return cards;
    }

    /// <summary>
    /// Gets all abilities available.
    /// </summary>
    /// <returns>The all abilities available.</returns>
    public List<string> GetAllAbilitiesAvailable()
    {
        List<string> availableKeys = GamedataManager.Instance.Gamedata.Cards.GetKeys();

        List<string> cards = new List<string>();
        for (int i = 0; i < availableKeys.Count; i++)
        {
            if (IsAbility(availableKeys[i]))
                cards.Add(availableKeys[i]);
        }
        return cards;
    }

    /// <summary>
    /// Call this function when a card is equipped
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="slotIndex">Slot index.</param>
    /// <param name="cardId">Card identifier.</param>
    public void EquipCardInDeck(int deckId, int slotIndex, string cardId)
    {
        // Look for target deck
        for (int i = 0; i < Decks.UserDecks.Count; i++)
        {
            if (Decks.UserDecks[i].ID == deckId)
            {
                // If we find the target deck, update the card inside it
                if (slotIndex >= 0 && slotIndex < Decks.UserDecks[i].Cards.Count)
                {
                    Decks.UserDecks[i].Cards[slotIndex] = cardId;
                }
                break;
            }
        }

        // Call service to update our deck
        CallUpdateUserDeck(delegate(ResponseError err) 
        {
        });
    }

    /// <summary>
    /// Call this function when a tower is equipped
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="slotIndex">Slot index.</param>
    /// <param name="cardId">Card identifier.</param>
    public void EquipTowerInDeck(int deckId, int slotIndex, string cardId)
    {
        // Look for target deck
        for (int i = 0; i < Decks.UserDecks.Count; i++)
        {
            if (Decks.UserDecks[i].ID == deckId)
            {
                // If we find the target deck, update the card inside it
                if (slotIndex >= 0 && slotIndex < Decks.UserDecks[i].Towers.Count)
                {
                    Decks.UserDecks[i].Towers[slotIndex] = cardId;
                }
                break;
            }
        }

        // Call service to update our deck
        CallUpdateUserDeck(delegate (ResponseError err)
        {
        });
    }

    /// <summary>
    /// Call this function when an ability is equipped
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="slotIndex">Slot index.</param>
    /// <param name="cardId">Card identifier.</param>
    public void EquipAbilityInDeck(int deckId, int slotIndex, string cardId)
    {
        // Look for target deck
        for (int i = 0; i < Decks.UserDecks.Count; i++)
        {
            if (Decks.UserDecks[i].ID == deckId)
            {
                // If we find the target deck, update the card inside it
                if (slotIndex >= 0 && slotIndex < Decks.UserDecks[i].Abilities.Count)
                {
                    Decks.UserDecks[i].Abilities[slotIndex] = cardId;
                }
                break;
            }
        }

        // Call service to update our deck
        CallUpdateUserDeck(delegate (ResponseError err)
        {
        });
    }

    public void EquipArenaTowerInBothSlots(int deckId, string cardId)
    {
        // Look for target deck
        for (int i = 0; i < Decks.UserDecks.Count; i++)
        {
            if (Decks.UserDecks[i].ID == deckId)
            {
                // If we find the target deck, update the card inside it
                Decks.UserDecks[i].Towers[1] = cardId;
                if (Decks.UserDecks[i].Towers.Count > 2)
                {
                    Decks.UserDecks[i].Towers[2] = cardId;
                }
            }
        }

        // Call service to update our deck
        CallUpdateUserDeck(delegate (ResponseError err)
        {
        });
    }

    public void CheckAndUnlockTowersAndAbilitiesForLeague(int league)
    {
        if (ClientManager.Instance == null || GamedataManager.Instance == null)
            return;

        // Unlocking only applies when the given league is the player's current league, so stale
        // league events do nothing.
        if (ClientManager.Instance.UserStat.League != league)
            return;

        Dictionary<string, int> cards = new Dictionary<string, int>();

        List<CardModel> towers = GamedataManager.Instance.Gamedata.Cards.GetCardsByType(CardTypes.TOWER);
        for (int i = 0; i < towers.Count; i++)
        {
            if (towers[i].ArenaUnlock == league)
            {
                // Each unlocked tower or ability is granted once with amount 1. The dictionary
                // prevents duplicate keys when a card is both listed as a tower and as a special.
                if (!cards.ContainsKey(towers[i].ID))
                    cards.Add(towers[i].ID, 1);
            }
        }

        List<CardModel> ultimates = GamedataManager.Instance.Gamedata.Cards.GetCardsByType(CardTypes.SPECIAL);
        for (int i2 = 0; i2 < ultimates.Count; i2++)
        {
            if (ultimates[i2].ArenaUnlock == league)
            {
                if (!cards.ContainsKey(ultimates[i2].ID))
                    cards.Add(ultimates[i2].ID, 1);
            }
        }

        UpdateCardAmounts(cards);
    }

    /// <summary>
    /// Let's check our decks to make sure that each deck has 8 cards equipped
    /// </summary>
    private void CheckDecks()
    {
        if (Decks == null || Decks.UserDecks == null)
            return;

        bool bUpdateDecks = false;
        int collectionCount = GetUserCardCollectionCount();
        for (int i = 0; i < Decks.UserDecks.Count; i++)
        {
            UserDeck deck = Decks.UserDecks[i];
            if (deck == null || deck.Cards == null)
                continue;

            if (deck.Cards.Count < HailGame.MAX_CARD_COUNT)
            {
                int missingCount = HailGame.MAX_CARD_COUNT - deck.Cards.Count;
                // The fill count is capped by how many collection cards are not yet equipped. For
                // example, with 5 cards in the deck and 6 owned, 3 are missing but only 1 is
                // added. A negative cap clamps to 0.
                missingCount = Mathf.Clamp(missingCount, 0, collectionCount - deck.Cards.Count);

                for (int j = 0; j < missingCount; j++)
                {
                    // A fresh search runs on each pass because the previous pick has already been
                    // added to deck.Cards, so the same card is never added twice.
                    string cardId = GetCardNotInDeck(deck);
                    if (!string.IsNullOrEmpty(cardId))
                    {
                        deck.Cards.Add(cardId);
                        bUpdateDecks = true;
                    }
                }
            }

            // For deck contain abilities
            if (deck.Abilities == null || deck.Abilities.Count <= 0)
            {
                // Check if user has any abilities
                List<UserCard> abilities = GetAbilityCollection();
                if (abilities != null && abilities.Count > 0)
                {
                    deck.Abilities = new List<string>();
                    deck.Abilities.Add(abilities[0].ID);

                    bUpdateDecks = true;
                }
            }
        }

        // The decks are uploaded only when something was actually filled in, so a plain load
        // causes no server write.
        if (bUpdateDecks)
        {
            CallUpdateUserDeck(delegate(ResponseError err) 
            {
            });
        }
    }

    /// <summary>
    /// Gets the first normal card of the user collection that is not in the given deck.
    /// </summary>
    /// <returns>The card identifier, or an empty string if there is none.</returns>
    /// <param name="deck">Deck.</param>
    private string GetCardNotInDeck(UserDeck deck)
    {
        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            UserCard userCard = Cards.UserCards[i];
            // Unreleased cards are not excluded here, unlike GetCardCollection, so filling a deck
            // may add a card that the collection view hides.
            if (deck.Cards != null && !deck.Cards.Contains(userCard.ID) &&
                userCard.Model.CardType != CardTypes.TOWER &&
                userCard.Model.CardType != CardTypes.SPECIAL)
            {
                return userCard.ID;
            }
        }
        return string.Empty;
    }

    public void UpdateCardAmounts(Dictionary<string, int> cards)
    {
        if (Cards == null)
            return;

        // Deck repair runs after the amounts are merged, so newly granted cards can fill
        // incomplete decks.
        Cards.UpdateCardAmounts(cards);

        CheckDecks();

        GameEventsManager.Instance.BroadcastMessage("ON_CARD_COLLECTION_UPDATED");

        CheckForUpgradableCards();
    }

    public void DecrementAccumulated(string cardId)
    {
        UserCard userCard = GetUserCardById(cardId);
        if (userCard != null)
        {
            userCard.Accumulated--;

            // The accumulated count never goes below zero.
            if (userCard.Accumulated < 0)
                userCard.Accumulated = 0;
        }
    }

    private void CheckForUpgradableCards()
    {
        if (GamedataManager.Instance == null)
            return;

        if (Cards == null || Cards.UserCards == null)
            return;

        // Let's check our cards
        for (int i = 0; i < Cards.UserCards.Count; i++)
        {
            UserCard userCard = Cards.UserCards[i];

            if (userCard == null || userCard.Model == null)
                continue;

            // Only normal card can be used to level up with same card
            if (userCard.Model.CardType == CardTypes.TOWER ||
                userCard.Model.CardType == CardTypes.SPECIAL ||
                userCard.Model.AvailableDateType != CardModel.AvailableType.Available)
                continue;

            // The requirement is for the next level, Level + 1, based on the card's rarity. The
            // notification is stored when enough duplicates are held and removed otherwise, so the
            // flag always tracks the current count.
            int requiredAmount = GamedataManager.Instance.Gamedata.CardLevelRequirements.RequiredDuplicatesForLevel(userCard.Level + 1, userCard.Model.Rarity);
            if (userCard.Accumulated >= requiredAmount)
            {
                NotificationsManager.Instance.StoreNewNotification(NotificationType.UPGRADABLE_CARDS, userCard.ID, null);
            }
            else
            {
                NotificationsManager.Instance.RemoveNotification(NotificationType.UPGRADABLE_CARDS, userCard.ID);
            }
        }
    }

    /// <summary>
    /// Gets the deck by identifier.
    /// </summary>
    /// <returns>The deck by identifier.</returns>
    /// <param name="deckId">Deck identifier.</param>
    public UserDeck GetDeckById(int deckId)
    {
        // Deck IDs are treated as indices into UserDecks, not matched against UserDeck.ID as the
        // equip methods do.
        if (deckId >= 0 && deckId < Decks.UserDecks.Count)
        {
            return Decks.UserDecks[deckId];
        }
        return null;
    }

    /// <summary>
    /// Changes the selected deck.
    /// </summary>
    /// <returns><c>true</c>, if selected deck was changed, <c>false</c> otherwise.</returns>
    /// <param name="newSelectedID">New selected I.</param>
    public bool ChangeSelectedDeck(int newSelectedID)
    {
        // A change only happens locally. CallUpdateSelectedDeck must be called to send it to the
        // server.
        if (newSelectedID >= 0 && newSelectedID < Decks.UserDecks.Count)
        {
            _selectedDeck = newSelectedID;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Call this method to call service to update user decks after it has changed
    /// </summary>
    public void CallUpdateSelectedDeck()
    {
        // No request is sent when the local selection already matches the server's stored value.
        if (_selectedDeck == Decks.SelectedDeckId)
            return;

        ClientManager.Instance.CardService.UpdateUserSelectedDeck(_selectedDeck, delegate (ResponseError err)
        {
            // The callback restores the selection from Decks.SelectedDeckId whatever the result.
            // That field is not changed by this call, so the local selection reverts to the last
            // known server value even on success.
            _selectedDeck = Decks.SelectedDeckId;
        });
    }

    public void ChangeNameForDeck(int deckId, string name, Action<ResponseError> callback = null)
    {
        // Empty names are rejected locally with a warning key, and no request is sent.
        if (string.IsNullOrEmpty(name))
        {
            ResponseError error = new ResponseError("ID_17_NAME_WARNING_EMPTY_MESSAGE");
            if (callback != null)
                callback(error);
            return;
        }

        // An invalid deck index returns without invoking the callback, so callers waiting on it
        // get no response.
        if (deckId >= 0 && deckId < Decks.UserDecks.Count)
        {
            // The old name is kept so it can be restored if the upload fails, keeping local state
            // in line with the server.
            string previousDeckName = Decks.UserDecks[deckId].Name;

            Decks.UserDecks[deckId].Name = name;
            CallUpdateUserDeck(delegate (ResponseError err)
            {
                if (err != null)
                {
                    Decks.UserDecks[deckId].Name = previousDeckName;
                }
                if (callback != null)
                {
                    callback(err);
                }
            });
        }
    }

    public bool IsCardReleased(string id)
    {
        bool bReleased = false;

        CardModel model = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(id);
        // Cards with no game data model are treated as unreleased, which also keeps them out of
        // every collection list.
        if (model == null)
        {
            return bReleased;
        }

        switch (model.AvailableDateType)
        {
            case CardModel.AvailableType.Available:
                bReleased = true;
                break;
            case CardModel.AvailableType.ReleaseDate:
                // A card with a release date counts as released once the remaining time is zero or
                // negative. A release exactly at the current second is already released.
                bReleased = (GetTimeSpanToRelease(model.AvailableDate).TotalSeconds > 0) ? false : true;
                break;
            // Hidden cards and any other availability type are never released.
            default:
                bReleased = false;
                break;
        }

        return bReleased;
    }

    /// <summary>
    /// Gets the unreleased cards.
    /// </summary>
    /// <returns>The unreleased cards.</returns>
    public List<UserCard> GetUnreleasedCards()
    {
        List<string> allCards = GetAllCardsAvailable();
        List<UserCard> unreleasedCards = new List<UserCard>();

        for (int i = 0; i < allCards.Count; i++)
        {
            if (IsCardReleased(allCards[i]))
            {
                continue;
            }
            // A temporary UserCard is built just to reach its Model; it is not added to the
            // collection. Hidden cards are also unreleased, so this filter keeps only cards that
            // have a future release date.
            UserCard card = new UserCard();
            card.ID = allCards[i];

            // Don't show hidden cards
            if (card.Model.AvailableDateType != CardModel.AvailableType.Hidden)
                unreleasedCards.Add(card);
        }

        return unreleasedCards;
    }

    /// <summary>
    /// Gets the unreleased card towers.
    /// </summary>
    /// <returns>The unreleased towers.</returns>
    public List<UserCard> GetUnreleasedTowers()
    {
        List<string> allCards = GetAllTowersAvailable();
        List<UserCard> unreleasedCards = new List<UserCard>();

        for (int i = 0; i < allCards.Count; i++)
        {
            if (IsCardReleased(allCards[i]))
            {
                continue;
            }
            UserCard card = new UserCard();
            card.ID = allCards[i];

            // Don't show hidden cards
            if (card.Model.AvailableDateType != CardModel.AvailableType.Hidden)
                unreleasedCards.Add(card);
        }

        return unreleasedCards;
    }

    /// <summary>
    /// Gets the unreleased ability cards.
    /// </summary>
    /// <returns>The unreleased abilities.</returns>
    public List<UserCard> GetUnreleasedAbilites()
    {
        List<string> allCards = GetAllAbilitiesAvailable();
        List<UserCard> unreleasedCards = new List<UserCard>();

        for (int i = 0; i < allCards.Count; i++)
        {
            if (IsCardReleased(allCards[i]))
            {
                continue;
            }
            UserCard card = new UserCard();
            card.ID = allCards[i];

            // Don't show hidden cards
            if (card.Model.AvailableDateType != CardModel.AvailableType.Hidden)
                unreleasedCards.Add(card);
        }

        return unreleasedCards;
    }

    /// <summary>
    /// Gets the total card collection count.
    /// </summary>
    /// <returns>The card collection count.</returns>
    public int GetTotalCardCollectionCount()
    {
        // Available keys are counted here, while GetAllCardsAvailable uses all keys, so totals and
        // unreleased lists can come from different sets.
        List<string> availableKeys = GamedataManager.Instance.Gamedata.Cards.GetAvailableKeys();

        int collectibleCount = 0;
        for (int i = 0; i < availableKeys.Count; i++)
        {
            if (IsTower(availableKeys[i]) || IsAbility(availableKeys[i]) || !IsCardReleased(availableKeys[i]))
                continue;

            collectibleCount++;
        }
        return collectibleCount;
    }

    /// <summary>
    /// Gets the user card collection count.
    /// </summary>
    /// <returns>The card collection count.</returns>
    public int GetUserCardCollectionCount()
    {
        List<UserCard> cards = GetCardCollection();
        if (cards != null)
        {
            return cards.Count;
        }
        return 0;
    }

    /// <summary>
    /// Gets the collected count for collection.
    /// </summary>
    /// <returns>The collected count for collection.</returns>
    /// <param name="cards">Cards.</param>
    public int GetCollectedCountForCollection(List<UserCard> cards)
    {
        if (cards == null || cards.Count <= 0)
            return 0;

        int collectedCount = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            // Cards in the given list are counted only if released, non-tower and non-ability,
            // matching GetCardCollection's filter.
            if (!IsCardReleased(cards[i].ID))
                continue;

            if (IsTower(cards[i].ID) || IsAbility(cards[i].ID))
                continue;

            collectedCount++;
        }
        return collectedCount;
    }

    public DateTime GetReleaseDateTime(int dateAvailable)
    {
        DateTime dateTimeAvailable;
        // Release dates are integers in yyyyMMddHH form, for example 2024031512 parses to 15 March
        // 2024 at 12:00. Any value that fails to parse falls back to DateTime's default value.
        if (DateTime.TryParseExact(dateAvailable.ToString(), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeAvailable))
        {
            return dateTimeAvailable;
        }

        // The default DateTime lies far in the past, so an unparsable release date makes the time
        // span negative and the card counts as released.
        return new DateTime();
    }

    /// <summary>
    /// Returns release time minus current server time; positive means not yet released. The release
    /// value is read as a plain DateTime with unspecified kind, and the subtraction ignores kind,
    /// so the yyyyMMddHH value is compared as if it were UTC.
    /// </summary>
    public TimeSpan GetTimeSpanToRelease(int dateAvailable)
    {
        // Get utc time right now
        DateTime utcTimeNow = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Current time comes from the client manager's UTC seconds since the Unix epoch, not the
        // device clock, so release checks follow server time.
        utcTimeNow = utcTimeNow.AddSeconds(ClientManager.Instance.GetUTCTime());

        // Clever hack to get difference in time
        return GetReleaseDateTime(dateAvailable).Subtract(utcTimeNow);
    }

    /// <summary>
    /// Gets random set if cards
    /// </summary>
    /// <returns>The random cards for deck.</returns>
    public static List<UserCard> GetRandomCardsForDeck()
    {
        List<string> allCards = Instance.GetAllCardsAvailable();
        List<UserCard> cards = new List<UserCard>();
        // Eight distinct cards are drawn without replacement by removing each pick. Fewer than
        // eight available cards makes Range return 0 on an empty list and the index throws.
        for (int i = 0; i < HailGame.MAX_CARD_COUNT; i++)
        {
            int randomCard = UnityEngine.Random.Range(0, allCards.Count);
            UserCard userCard = new UserCard();
            userCard.ID = allCards[randomCard];
            // Random.Range with integers excludes the upper bound, so levels are 1 to 3.
            userCard.Level = UnityEngine.Random.Range(1, 4);
            cards.Add(userCard);

            allCards.RemoveAt(randomCard);
        }
        return cards;
    }

    /// <summary>
    /// Gets the random towers for deck.
    /// </summary>
    /// <returns>The random towers for deck.</returns>
    public static List<UserCard> GetRandomTowersForDeck(int playerLevel)
    {
        List<string> allTowers = Instance.GetAllTowersAvailable();
        List<UserCard> cards = new List<UserCard>();

        // The random tower may itself be the king tower, which then appears twice. An empty tower
        // list makes the index throw.
        int randomTower = UnityEngine.Random.Range(0, allTowers.Count);

        // Always put in CARD_TOWER_KING -- Default
        cards.Add(new UserCard() { ID = "card_tower_king", Level = playerLevel });

        // Then jput in random tower
        cards.Add(new UserCard() { ID = allTowers[randomTower], Level = playerLevel });

        return cards;
    }

    public static List<UserCard> GetRandomAbilitiesForDeck(int playerLevel)
    {
        List<string> allAbilities = Instance.GetAllAbilitiesAvailable();
        List<UserCard> cards = new List<UserCard>();

        // One ability is picked uniformly. An empty ability list makes the index throw.
        int randomAbility = UnityEngine.Random.Range(0, allAbilities.Count);

        // Put in random ability
        cards.Add(new UserCard() { ID = allAbilities[randomAbility], Level = playerLevel });

        return cards;
    }
}
