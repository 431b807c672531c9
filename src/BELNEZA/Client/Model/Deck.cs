/*
 * Holds the user's saved decks and the selected deck index. CopyDeck merges a server copy by
 * integer ID: it overwrites SelectedDeckId, updates matching UserDeck instances in place and
 * appends new ones. Decks missing from newDeck are left in the list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace BELNEZA.Client.Model
{
    /// <summary>
    /// Decks are a list of cards or towers a user can choose from to buy before
    /// starting a level
    /// </summary>
    public class Deck
    {
        [JsonProperty("_id")]
        public string ID;

        [JsonProperty("selected_deck")]
        public int SelectedDeckId;

        [JsonProperty("decks")]
        public List<UserDeck> UserDecks;


        /// <summary>
        /// Copies userCards to the current deck
        /// </summary>
        /// <param name="newDeck"></param>
        public void CopyDeck(Deck newDeck)
        {
            SelectedDeckId = newDeck.SelectedDeckId;

            Dictionary<int, UserDeck> currentDecks = new Dictionary<int, UserDeck>();
            // Dictionary.Add throws ArgumentException if two current decks share an ID.
            for (int i = 0; i < UserDecks.Count; i++)
                currentDecks.Add(UserDecks[i].ID, UserDecks[i]);

            for (int i = 0; i < newDeck.UserDecks.Count; i++)
            {
                if (currentDecks.ContainsKey(newDeck.UserDecks[i].ID))
                    currentDecks[newDeck.UserDecks[i].ID].CopyUserDeck(newDeck.UserDecks[i]);
                else
                    UserDecks.Add(newDeck.UserDecks[i]);
            }
        }


    }
    public class UserDeck
    {
        [JsonProperty("id")]
        public int ID;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("specials")]
        public List<string> Abilities;

        [JsonProperty("towers")]
        public List<string> Towers;

        [JsonProperty("cards")]
        public List<string> Cards;

        public void CopyUserDeck(UserDeck userDeck)
        {
            Name        = userDeck.Name;
            // These lists are assigned by reference, so this deck and the source deck share them
            // afterwards; ID is not copied.
            Cards       = userDeck.Cards;
            Towers      = userDeck.Towers;
            Abilities   = userDeck.Abilities;
        }
    }
}
