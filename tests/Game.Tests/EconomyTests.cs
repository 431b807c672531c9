using System.Collections.Generic;
using System.Linq;
using Hail.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The economy from the main hub: loadout and decks, cards, chests, store, quests, gifts, profile; typed commands against the server stand-in.</summary>
    public class EconomyTests
    {
        static MainHubController s_hub;

        static T Tab<T>(MainHubController.HubScreens screen) where T : BELNEZA.Keystone.UI.TabViewCell { return s_hub.GetHubTabController<T>(screen); }

        static List<string> CardIds(IEnumerable<LoadoutSlotController> slots) { return slots.Where(s => s.Card != null).Select(s => s.Card.ID).ToList(); }

        [Fact]
        public void TheLoadoutTabShowsTheSelectedDeckAndTheRestOfTheCollection()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap btnglobalmenu(Clone)[1]", "wait 1");

            LoadoutTabController tab = Tab<LoadoutTabController>(MainHubController.HubScreens.Loadout);
            LoadoutDecksController deck = tab.GetComponentInChildren<LoadoutDecksController>();
            Assert.Equal(CardManager.Instance.GetEquippedCards().Select(c => c.ID), CardIds(deck.GetComponentsInChildren<LoadoutSlotController>()));
            // Below the deck: the owned cards outside it, those not found yet, those coming soon, each in rows.
            List<string> rows = CardIds(tab.GetComponentsInChildren<LoadoutCardRowController>().SelectMany(r => r.GetComponentsInChildren<LoadoutSlotController>()));
            Assert.Equal(new[] { "card_dragon", "card_golem", "card_minions" }, rows.OrderBy(x => x));
        }
    }
}
