/*
 * Holds a user's card collection and the per-card counts and levels deserialized from the server.
 * CopyCard merges a fresh server copy into this list in place: matching UserCard instances are
 * kept and updated, and cards no longer present are dropped. UpdateCardAmounts adds reward counts
 * by ID and creates level-1 entries for unseen cards. Each UserCard resolves its gamedata
 * CardModel lazily through the ServiceLocator.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// Cards are grouped in a container
    /// </summary>
    public class Card
    {
        [JsonProperty("_id")]
        public string ID;

        [JsonProperty("cards")]
        public List<UserCard> UserCards;

        /// <summary>
        /// Copies userCards to the current card
        /// </summary>
        /// <param name="newCard"></param>
        public void CopyCard(Card newCard)
        {
            // Indexes the current cards by ID. Empty IDs are skipped, and for a repeated ID only
            // the first entry is indexed, so only that instance gets updated later.
            Dictionary<string, UserCard> currentCards = new Dictionary<string, UserCard>();
            for (int i = 0; i < UserCards.Count; i++)
            {
                if (string.IsNullOrEmpty(UserCards[i].ID))
                    continue;

                if (currentCards.ContainsKey(UserCards[i].ID))
                    continue;

                currentCards.Add(UserCards[i].ID, UserCards[i]);
            }

            Dictionary<string, UserCard> newCards = new Dictionary<string, UserCard>();
            for (int i = 0; i < newCard.UserCards.Count; i++)
            {
                if (string.IsNullOrEmpty(newCard.UserCards[i].ID) || newCards.ContainsKey(newCard.UserCards[i].ID))
                    continue;

                newCards.Add(newCard.UserCards[i].ID, newCard.UserCards[i]);
            }

            // CLEARING UP LIST
            for (int i = UserCards.Count - 1; i >= 0; i--)
            {
                // Walks backwards so that RemoveAt does not shift entries still to be visited.
                // Entries with an empty ID are never removed.
                if (!string.IsNullOrEmpty(UserCards[i].ID) && !newCards.ContainsKey(UserCards[i].ID))
                    UserCards.RemoveAt(i);
            }

            for (int i = 0; i < newCard.UserCards.Count; i++)
            {
                if (string.IsNullOrEmpty(newCard.UserCards[i].ID))
                    continue;
                
                // A match copies Level and Accumulated onto the existing instance. Otherwise the
                // incoming object itself is appended, so it is shared with newCard rather than
                // cloned.
                if (currentCards.ContainsKey(newCard.UserCards[i].ID))
                    currentCards[newCard.UserCards[i].ID].CopyUserCard(newCard.UserCards[i]);
                else
                    UserCards.Add(newCard.UserCards[i]);
            }
        }

        /// <summary>
        /// Retrieves a user card based on an id
        /// </summary>
        /// <param name="id">Card Id</param>
        /// <returns></returns>
        public UserCard GetUserCardById(string id)
        {
            // Linear search that returns the first entry with this ID, or null when none matches.
            for (int i = 0; i < UserCards.Count; i++)
                if (UserCards[i].ID.Equals(id))
                    return UserCards[i];

            return null;
        }

        /// <summary>
        /// Updates the cards acc value
        /// </summary>
        /// <param name="cards"></param>
        public void UpdateCardAmounts(Dictionary<string, int> cards)
        {
            for (int i = 0; i < UserCards.Count; i++)
            {
                string cardId = UserCards[i].ID;
                if (cards.ContainsKey(cardId))
                {
                    UserCards[i].Accumulated += cards[cardId];
                    // Matched keys are removed from the caller's dictionary, so after the loop it
                    // holds only unseen cards. For example, with A at acc 3 and {A:2, B:5}, A
                    // becomes 5 and B is added at level 1 with acc 5.
                    cards.Remove(cardId);
                }
            }

            foreach (KeyValuePair<string, int> entry in cards)
            {
                UserCard userCard = new UserCard();
                        userCard.ID             = entry.Key;
                        userCard.Accumulated    = entry.Value;
                        userCard.Level          = 1;

                UserCards.Add(userCard);
            }
        }
    }

    /// <summary>
    /// Individual card with specific aspects of the card such as accumulated and level
    /// </summary>
    public class UserCard
    {
        [JsonProperty("id")]
        public string ID;

        [JsonProperty("level")]
        public int Level;

        [JsonProperty("acc")]
        public int Accumulated;
        
        [JsonIgnore]
        private CardModel _model;
        /// <summary>
        /// The object that has the card stats
        /// </summary>
        [JsonIgnore]
        public CardModel Model {
            get
            {
                // The lookup result is cached. A null result is retried on the next access, and
                // neither a later ID change nor CopyUserCard resets the cache.
                if (_model == null)
                    _model = GetCardModel(ID);

                return _model;
            }
        }
        
        public void CopyUserCard(UserCard userCard)
        {
            // Only Level and Accumulated are copied; ID and the cached model stay as they are.
            Level = userCard.Level;
            Accumulated = userCard.Accumulated;
        }

        public static CardModel GetCardModel(string id)
        {
            return ServiceLocator.Get<IGamedataProvider>().Gamedata.Cards.GetCardModelByID(id);
        }

        public static UserCard CopyCard(UserCard original)
        {
            // The new instance carries only the three serialized fields, so its Model is looked up
            // again on first access.
            return new UserCard { ID = original.ID, Level = original.Level, Accumulated = original.Accumulated };
        }
    }
    
}
