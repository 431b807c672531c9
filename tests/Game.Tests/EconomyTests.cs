using System.Collections.Generic;
using System.Linq;
using BELNEZA.Client;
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

            // A card picked to go in, tapped itself while the deck waits for the card it replaces: the deck stays as it was.
            List<string> before = CardManager.Instance.GetEquippedCards().Select(c => c.ID).ToList();
            GameHost.Play("tap cardrow(Clone)[2]/Slot0/charactercardslot(Clone)", "wait 0.3", "tap charactercardmenu(Clone)/_UseButton", "wait 1",
                "tap _CardToSwapContainer/charactercardslot(Clone)", "wait 1");
            Assert.Equal(before, CardManager.Instance.GetEquippedCards().Select(c => c.ID));
        }

        /// <summary>The commands again, as a user repeats them, until the condition holds (a screen that closes once its sequence has played).</summary>
        static void PlayUntil(System.Func<bool> done, params string[] commands)
        {
            for (int i = 0; i < 20 && !done(); i++) GameHost.Play(commands);
            Assert.True(done());
        }

        /// <summary>The server's copy of the decks, fetched again.</summary>
        static BELNEZA.Client.Model.Deck ServerDecks()
        {
            BELNEZA.Client.Model.Deck got = null;
            CardManager.Instance.CallGetUserDecks((err, deck) => { Assert.Null(err); got = deck; });
            GameHost.RunUntil(() => got != null);
            return got;
        }

        [Fact]
        public void DeckEditsInTheLoadoutReachTheServer()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap btnglobalmenu(Clone)[1]", "wait 1",
                // A collection card into the deck's first slot.
                "tap cardrow(Clone)[2]/Slot0/charactercardslot(Clone)", "wait 0.3", "tap charactercardmenu(Clone)/_UseButton", "wait 1",
                "tap _TopRowContainer/Slot[0]/charactercardslot(Clone)", "wait 1.5",
                // The arena tower and the special through their pickers.
                "tap towerequipslot(Clone)[0]/_ChangeButton", "wait 0.5", "tap cardrow(Clone)[1]/Slot0/towercardslot(Clone)", "wait 0.3", "tap charactercardmenu(Clone)/_UseButton", "wait 1",
                "tap towerequipslot(Clone)[1]/_ChangeButton", "wait 0.5", "tap towercardslot(Clone)", "wait 0.3", "tap charactercardmenu(Clone)/_UseButton", "wait 1",
                // A new name, typed.
                "tap _DeckNameButton", "wait 0.5", "tap _TextInputField/_InputField", "type Rush", "wait 0.3", "tap _ConfirmButton", "wait 1",
                // Another deck, sent when the tab is left.
                "tap Deck3", "wait 0.5", "tap btnglobalmenu(Clone)[2]", "wait 1");

            BELNEZA.Client.Model.Deck decks = ServerDecks();
            BELNEZA.Client.Model.UserDeck first = decks.UserDecks[0];
            Assert.Equal("card_minions", first.Cards[0]);
            Assert.Equal(new[] { "card_tower_king", "card_tower_mage", "card_tower_mage" }, first.Towers);
            Assert.Equal(new[] { "card_special_freeze" }, first.Abilities);
            Assert.Equal("Rush", first.Name);
            Assert.Equal(2, decks.SelectedDeckId);
        }

        [Fact]
        public void ACardUpgradeRaisesItsLevelTakesItsCostAndShowsThePlayerLevelUp()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap btnglobalmenu(Clone)[1]", "wait 1",
                "tap _TopRowContainer/Slot[0]/charactercardslot(Clone)", "wait 0.3", "tap charactercardmenu(Clone)/_UpgradeButton", "wait 0.5",
                "tap 3.1_CardInfo/_UpgradeButton");
            BELNEZA.Client.Model.UserCard knight = CardManager.Instance.GetUserCardById("card_knight");
            GameHost.RunUntil(() => knight.Level == 2);
            // The level-up screen closes once its sequence has played; the player level-up follows.
            PlayUntil(() => WindowsManager.GetLayerComponent<PlayerLevelUpController>(UILayer.POPUP) != null, "wait 1", "tap 3.2_CardLevelUpScreen/_CloseButton");

            Assert.Equal(0, knight.Accumulated);
            BELNEZA.Client.Model.UserStat stat = ClientManager.Instance.UserStat;
            Assert.Equal(1000 - 5, (int)stat.SoftCurrency);
            // The upgrade's experience reaches the next player level: its popup shows.
            Assert.Equal(2, (int)stat.Level);
            PlayerLevelUpController popup = WindowsManager.GetLayerComponent<PlayerLevelUpController>(UILayer.POPUP);
            Assert.NotNull(popup);
            // It opens on the old level; its intro turns it to the new one.
            TMPro.TextMeshProUGUI level = popup.transform.Find("_LevelText").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("1", level.text);
            GameHost.Play("wait 1.5");
            Assert.Equal("2", level.text);
        }

        static TreasureRevealController Reveal() { return WindowsManager.GetLayerComponent<TreasureRevealController>(UILayer.POPUP); }

        /// <summary>The chest reveal, tapped through to its end.</summary>
        static void TapThroughReveal()
        {
            Assert.NotNull(Reveal());
            PlayUntil(() => Reveal() == null, "tap _TapArea", "wait 2.5");
        }

        [Fact]
        public void AChestOpensFreeOnceItsTimerRunsOutAndAnotherOpensEarlyForGems()
        {
            s_hub = GameHost.BootToHub();
            // The silver chest's timer (3.6 s) starts, runs out on the server's clock too, and the chest opens.
            GameHost.Play("wait 0.5", "tap chestslot(Clone)[0]", "wait 0.5", "tap 2.2.1_ChestInfo/_BuyButton", "wait 1");
            Assert.Equal(ChestSlotController.SlotState.OPENING, s_hub.GetComponentsInChildren<ChestSlotController>()[0].State);
            System.Threading.Thread.Sleep(4000);
            GameHost.Play("wait 4", "tap chestslot(Clone)[0]", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            Assert.Equal(0, InventoryManager.Instance.GetQuantity("pvp_chest_silver_1"));
            Assert.Equal(1000 + 40, (int)ClientManager.Instance.UserStat.SoftCurrency);
            Assert.Equal(2 + 3, CardManager.Instance.GetUserCardById("card_knight").Accumulated);

            // The gold chest's timer starts; paying opens it at once, for the share of its price that the time left takes.
            GameHost.Play("tap chestslot(Clone)[0]", "wait 0.5", "tap 2.2.1_ChestInfo/_BuyButton", "wait 1",
                "tap chestslot(Clone)[0]", "wait 0.5", "tap 2.2.1_ChestInfo/_BuyButton", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            Assert.Equal(0, InventoryManager.Instance.GetQuantity("pvp_chest_gold_1"));
            Assert.Equal(100 - 60, ClientManager.Instance.UserStat.TotalPremiumCurrency);
            Assert.True(CardManager.Instance.IsCardUnlocked("card_dragon"));
        }

        [Fact]
        public void TheFreeChestOpensAndItsVideoUpgradeWithNoAdFilledOpensThePlainChest()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("wait 0.5", "tap _FreeChest", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            // After a use the next opening offers the upgrade by video; no ad is filled, and the chest opens as it is.
            GameHost.Play("tap _FreeChest", "waitfor 2.2.1.1_FreeChestUpgrade", "tap 2.2.1.1_FreeChestUpgrade/_AcceptBtn", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            Assert.Equal(1000 + 20 + 20, (int)ClientManager.Instance.UserStat.SoftCurrency);
            Assert.Equal(2 + 2 + 2, CardManager.Instance.GetUserCardById("card_goblins").Accumulated);
            Assert.Equal(0, ProductsManager.Instance.FilterByCategory(ProductsManager.ProductCategory.FREE_CHEST)[0].Tokens.Total);
        }

        const string StoreTab = "btnglobalmenu(Clone)[0]";
        static string Cell(string section) { return "pf_store_display_" + section + "(Clone)/_CellContainer/storelargecellwidget(Clone)/_Button"; }
        static BELNEZA.Client.Model.UserStat Stat { get { return ClientManager.Instance.UserStat; } }
        static int Copies(string card) { return CardManager.Instance.GetUserCardById(card).Accumulated; }

        [Fact]
        public void TheStoreListsItsSectionsAndSellsGoldAndAChestForGemsEachTimeTheyAreBought()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap " + StoreTab, "wait 1.5");
            StoreTabController store = Tab<StoreTabController>(MainHubController.HubScreens.Rewards);
            Assert.Equal(new[] { "card_shop", "event", "chests", "hardcurrency", "softcurrency" },
                store.GetComponentsInChildren<StoreDisplayController>().Select(d => d.name.Replace("pf_store_display_", "").Replace("(Clone)", "").Replace("cards", "card_shop")));

            // Neither is a one-time product: each is sold again, each time with its contents.
            for (int bought = 1; bought <= 2; bought++)
            {
                GameHost.Play("tap " + Cell("softcurrency"), "wait 0.5", "tap 4.2.1_CurrencyCheckout/_Button", "wait 2");
                Assert.Equal(100 - (10 + 40) * (bought - 1) - 10, Stat.TotalPremiumCurrency);
                Assert.Equal(1000 + 1000 * bought + 100 * (bought - 1), (int)Stat.SoftCurrency);

                GameHost.Play("tap " + Cell("chests"), "wait 0.5", "tap 4.2.3_ChestCheckout/_Button", "waitfor 2.2.2_ChestOpening");
                TapThroughReveal();
                Assert.Equal(100 - (10 + 40) * bought, Stat.TotalPremiumCurrency);
                Assert.Equal(2 + 5 * bought, Copies("card_cannon"));
            }
        }

        [Fact]
        public void TheCardShopSellsOneCardThenAllTheRest()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap " + StoreTab, "wait 1.5");
            // An offer of several copies (the shop's cards are picked at random).
            List<StoreBaseCellController> cells = Tab<StoreTabController>(MainHubController.HubScreens.Rewards).GetComponentInChildren<StoreCardShopDisplayController>().GetComponentsInChildren<StoreBaseCellController>().ToList();
            BELNEZA.Client.Model.PrismShopItem offer = ProductsManager.Instance.PrismShop.Products.First(p => p.MaxQuantity > 1);
            int copies = CardManager.Instance.GetUserCardById(offer.Key) == null ? 0 : Copies(offer.Key);
            string cell = "pf_store_display_cards(Clone)/_CellContainer/storecellwidget(Clone)[" + cells.FindIndex(c => c.GetComponentInChildren<StoreNameLabel>().GetComponentInChildren<TMPro.TextMeshProUGUI>().text == GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(offer.Key).GetLocalizedName()) + "]/_Button";
            int left = offer.MaxQuantity;

            GameHost.Play("tap " + cell, "wait 0.5", "tap 4.2.2_CardCheckout/_Button", "wait 2");
            Assert.Equal(1000 - offer.Price, (int)Stat.SoftCurrency);
            Assert.Equal(copies + 1, Copies(offer.Key));

            GameHost.Play("tap 4.2.2_CardCheckout/_MultiButton", "wait 3");
            Assert.Equal(1000 - offer.Price * left, (int)Stat.SoftCurrency);
            Assert.Equal(copies + left, Copies(offer.Key));
            Assert.Equal(0, ProductsManager.Instance.PrismShop.Products.First(p => p.Key == offer.Key).MaxQuantity);
        }

        [Fact]
        public void ABuyWithTooLittleGoldIsRefusedForTheEssenceUpsellThatBuysTheRestWithGems()
        {
            s_hub = GameHost.BootToHub();
            // The event pack costs 1500 gold: the buy is refused and the upsell offers the 500 missing for gems.
            GameHost.Play("tap " + StoreTab, "wait 1.5", "tap " + Cell("event"), "wait 0.5", "tap 4.2.1_CurrencyCheckout/_Button", "wait 1");
            Assert.NotNull(WindowsManager.GetLayerComponent<UpsellPopupController>(UILayer.POPUP));
            Assert.Equal(1000, (int)Stat.SoftCurrency);
            Assert.Equal(2, Copies("card_skeletons"));

            GameHost.Play("tap UpsellPopup/Button", "wait 2");
            Assert.Equal(100 - 5, Stat.TotalPremiumCurrency);
            Assert.Equal(1500, (int)Stat.SoftCurrency);
            // The checkout comes back, and the buy goes through.
            GameHost.Play("tap 4.2.1_CurrencyCheckout/_Button", "wait 2");
            Assert.Equal(0, (int)Stat.SoftCurrency);
            Assert.Equal(2 + 10, Copies("card_skeletons"));
        }

        [Fact]
        public void ARealMoneyPurchaseIsAnsweredUnpaidAndOnlyAPaidReceiptBuysThroughTheServer()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap " + StoreTab, "wait 1.5", "tap " + Cell("hardcurrency"), "wait 1");
            var alert = WindowsManager.GetLayerComponent<BELNEZA.Keystone.UI.AlertController>(UILayer.POPUP);
            Assert.Equal("Purchase failed", alert.Title.text);
            Assert.Equal(100, Stat.TotalPremiumCurrency);

            // This test's own call stands for the store's paid answer: the receipt goes to the server, which grants the gems.
            ((InAppPurchase_Android)InAppPurchaseManager.Instance).PurchaseCallback("{\"orderId\":\"test-order-1\",\"productId\":\"gems_pack_1\"}");
            GameHost.RunUntil(() => Stat.TotalPremiumCurrency == 100 + 500);
        }

        [Fact]
        public void AQuestCompletedByAPushedUpdateIsClaimedForItsReward()
        {
            s_hub = GameHost.BootToHub();
            // The login's achievement list gives the day's first quest.
            Hail.QuestManager quests = Hail.QuestManager.Instance;
            Assert.Equal("daily_open_chest", quests.GetActiveQuest().ID);
            Assert.False(quests.GetActiveQuest().Completed);

            // Opening a chest completes it: the server pushes the news (achievementReceived, achievementUpdate).
            GameHost.Play("wait 0.5", "tap _FreeChest", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            GameHost.RunUntil(() => quests.GetActiveQuest().Completed);
            Assert.Equal(1, BELNEZA.Events.NotificationsManager.Instance.GetNotificationsCountForID(BELNEZA.Events.NotificationType.DAILY_QUESTS, "daily_open_chest"));

            GameHost.Play("tap _QuestGroup", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            Assert.Equal(2 + 5, Copies("card_knight"));
            Assert.Equal("daily_upgrade_card", quests.GetActiveQuest().ID);
        }

        [Fact]
        public void TheGuildsWeeklyQuestIsClaimedFromTheGuildView()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("tap btnglobalmenu(Clone)[3]", "wait 2", "tap Create/_GuildName/_InputField", "type Quest" + (System.DateTime.UtcNow.Ticks % 1000000), "tap Create/_CreateButton");
            GameHost.RunUntil(() => GuildTabController.CurrentGuild != null && Hail.QuestManager.Instance.GetActiveQuest(true) != null);
            Assert.False(Hail.QuestManager.Instance.GetActiveQuest(true).Completed);

            // The guild's ranked wins (the player's, through the game's client) complete the week's quest, as the guild view
            // shows when the tab is opened again after its minute between calls.
            int total = Hail.QuestManager.Instance.GetActiveQuest(true).Total;
            for (int i = 0; i < total; i++)
            {
                string id = null;
                ClientManager.Instance.Client.At("/match/request").Body(CardManager.Instance.SelectedDeck.Cards)
                    .Post<OZResponseWrapper<Dictionary<string, object>>>((err, res) => id = (string)res.result["match_id"]);
                GameHost.RunUntil(() => id != null);
                bool done = false;
                ClientManager.Instance.Client.At("/match/complete").Body(new Dictionary<string, object> { { "match_id", id }, { "result", 1 }, { "stars", 1 } })
                    .Post<BaseResponseWrapper>((err, res) => done = err == null);
                GameHost.RunUntil(() => done);
            }
            GameHost.Play("tap btnglobalmenu(Clone)[2]", "wait 61", "tap btnglobalmenu(Clone)[3]", "wait 2");
            GameHost.RunUntil(() => Hail.QuestManager.Instance.GetActiveQuest(true).Completed);

            int knights = Copies("card_knight");
            GameHost.Play("tap _GuildQuestGroup", "waitfor 2.2.2_ChestOpening");
            TapThroughReveal();
            Assert.Equal(knights + 4, Copies("card_knight"));
            // The next guild quest follows.
            GameHost.RunUntil(() => Hail.QuestManager.Instance.GetActiveQuest(true).ID == "guild_donations");
        }

        [Fact]
        public void TheNewsTabShowsItsPostsAndTheInboxGiftIsClaimed()
        {
            s_hub = GameHost.BootToHub();
            // The news tab lists the posts; one opens to be read.
            GameHost.Play("wait 0.5", "tap _NewsButton", "wait 1", "tap motd_newswidget(Clone)", "wait 0.5");
            Assert.Equal("Welcome to the League", WindowsManager.GetLayerComponent<MessagingPopupController>(UILayer.POPUP).GetComponentInChildren<NewsViewController>().GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "_Title").text);

            // The inbox holds the first day's login gift.
            GameHost.Play("tap _BackButton", "tap _TabButtons/Inbox", "wait 0.5");
            Assert.Single(ClientManager.Instance.GiftService.Gifts);
            GameHost.Play("tap _ClaimButton", "wait 1.5");
            Assert.Empty(ClientManager.Instance.GiftService.Gifts);
            Assert.Equal(2 + 2, Copies("card_giant"));

            // The server no longer holds it.
            BELNEZA.Client.Model.GetGiftsResponse again = null;
            ClientManager.Instance.GiftService.GetGiftsAndNews((err, res) => again = res);
            GameHost.RunUntil(() => again != null);
            Assert.Empty(again.Gifts);
        }

        [Fact]
        public void TheLeagueListShowsEachLeaguesUnlocksAndItsInfo()
        {
            s_hub = GameHost.BootToHub();
            GameHost.Play("wait 0.5", "tap _CurrentLeagueGroup", "waitfor 2.3.1_SearchArenaList", "wait 1");
            List<ArenaListCellController> leagues = WindowsManager.GetLayerComponent<ArenaListPopupController>(UILayer.POPUP).GetComponentsInChildren<ArenaListCellController>().ToList();
            Assert.Equal(3, leagues.Count);
            // The second league unlocks the dragon and a new arena tower.
            ArenaListCellController second = leagues.Single(c => c.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(t => t.text == "League 2"));
            Assert.Equal(new[] { "card_dragon", "card_tower_cannon" }, second.GetComponentsInChildren<UICharacterCardController>().Select(c => c.Card.ID).OrderBy(x => x));

            GameHost.Play("tap arenalistcell(Clone)[" + leagues.IndexOf(second) + "]/InfoButtonGroup", "waitfor 2.3.2_ArenaInfo");
            Assert.Equal("Card requests every 8h", WindowsManager.GetLayerComponent<ArenaInfoPopupController>(UILayer.POPUP).GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "_RequestsTitleText").text);
        }

        [Fact]
        public void ANicknameTypedInTheTutorialsNameStepIsSetOnTheServer()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
            s_hub = GameHost.BootToHub(dir);
            Assert.StartsWith("Guest", ClientManager.Instance.User.Nickname);
            // The hub tutorial to its final step (dialogs, card choice, loadout, notifications); the name step, which follows
            // the loadout's, comes when the hub opens again.
            GameHost.PlayHubTutorial();
            Assert.False(BELNEZA.FTE.FtueManager.InTutorial);
            Assert.Null(WindowsManager.GetLayerComponent<EditAccountNameController>(UILayer.POPUP));
            PlayerPrefs.Save();

            s_hub = GameHost.BootToHub(dir);
            // Names are unique on the server: this one carries a number of its own.
            string name = "Rookie" + (System.DateTime.UtcNow.Ticks % 1000000);
            GameHost.Play("waitfor EditAccountName", "wait 0.5", "tap _UsernameInputField/_InputField", "type " + name, "wait 0.3", "tap _ConfirmButton", "wait 0.5", "tap GlobalPopup/Button1", "wait 1.5");
            Assert.Equal(name, ClientManager.Instance.User.Nickname);
            Assert.Null(WindowsManager.GetLayerComponent<EditAccountNameController>(UILayer.POPUP));
            Assert.Contains("fte_hub_03", SettingsManager.Instance.Settings.FTE);
        }
    }
}
