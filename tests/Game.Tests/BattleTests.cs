using System;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Client;
using BELNEZA.Simulation;
using Hail.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle from the main hub, played with the Player's typed commands.</summary>
    public class BattleTests
    {
        // A point of the arena as the battle camera shows it: the right lane in the player's half, short of the river.
        const string Lane = "1085 500";

        static bool Running()
        {
            return HailGame.Instance != null && HailGame.Instance.GameState == HailGame.GameStates.RUNNING && BattleHudManager.Instance != null && BattleHudManager.Instance.IntroFinished;
        }

        static T Open<T>(UILayer layer) where T : WindowController { return WindowsManager.GetLayerComponent<T>(layer); }

        static BattleHudLoadoutController Tray() { return UnityEngine.Object.FindObjectOfType<BattleHudLoadoutController>(); }

        // The hand's slot (as the Player names it) holding the first card of the given type that the mana pays for, or -1.
        static int Slot(GameplayCommon.CardTypes type, int mana)
        {
            var slots = Tray().TrayCards;
            for (int i = 0; i < slots.Count; i++)
                if (slots[i].cardData != null && slots[i].cardData.Model.CardType == type && slots[i].cardData.Model.Cost <= mana) return i;
            return -1;
        }

        static int Mana() { return HailGame.Instance.Player.ManaControl.Mana; }

        // Frames at the device's pace (as the Player runs them): the battle's clock is the real one, and the search's
        // own timeout must not outrun the server's wait for an opponent.
        internal static void RunPaced(Func<bool> done, double seconds = 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            long frame = 0;
            GameHost.RunUntil(() =>
            {
                global::Hand.Step();
                if (done()) return true;
                double ahead = ++frame / 30.0 - clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                return false;
            }, seconds);
        }

        // The Player's typed commands, played at the device's pace.
        internal static void Play(params string[] commands)
        {
            foreach (string c in commands) global::Hand.Enqueue(c);
            RunPaced(() => global::Hand.Idle, 60);
        }

        // Troops dragged to the lane whenever the mana pays for one, until the condition holds.
        static void PlayTroopsUntil(Func<bool> done, double seconds)
        {
            float next = 0f;
            RunPaced(() =>
            {
                if (global::Hand.Idle && Running() && Time.time >= next)
                {
                    int slot = Slot(GameplayCommon.CardTypes.TROOP, Mana());
                    if (slot >= 0) { global::Hand.Enqueue("drag loadoutslot(Clone)[" + slot + "] " + Lane); next = Time.time + 1f; }
                }
                return done();
            }, seconds);
        }

        // The hub's chest slots that hold a chest.
        static int Chests() { return UnityEngine.Object.FindObjectsOfType<ChestSlotController>().Count(c => c.State != ChestSlotController.SlotState.EMPTY && c.State != ChestSlotController.SlotState.NONE); }

        [Fact]
        public void TheFirstFightIsTheTutorialBattlePlayedToItsEndAndItsResultComesBackToTheHub()
        {
            GameHost.BootToHub();
            Assert.True(BELNEZA.FTE.FtueManager.InFteBattles());
            int held = Chests();

            // A tutorial battle goes straight to the search: no confirmation.
            Play("wait 0.5", "tap _FightButton");
            Assert.Null(Open<BattleConfirmPopupController>(UILayer.POPUP));
            Assert.NotNull(Open<SearchOpponentController>(UILayer.POPUP));
            RunPaced(Running, 60);
            Assert.Equal(HailGame.GameTypes.PVE, HailGame.Instance.GameType);
            Assert.NotNull(Open<BattleModeHudController>(UILayer.BATTLE));
            Assert.Equal(4, Tray().TrayCards.Count);

            // The match plays to its end as the simulation decides; the result screen shows it.
            PlayTroopsUntil(() => Open<PostBattleScreenController>(UILayer.SCREEN) != null, 240);
            bool won = HailGame.Instance.GameResult == HailGame.GameResults.PLAYER_WIN;
            Play("wait 1");
            var post = Open<PostBattleScreenController>(UILayer.SCREEN).transform;
            Assert.Equal(won, post.Find("_PlayerWins").gameObject.activeSelf);
            Assert.Equal(HailGame.Instance.GameResult == HailGame.GameResults.OPPONENT_WIN, post.Find("_OpponentWins").gameObject.activeSelf);
            // A win brings 30 trophies; from none, a loss or a draw takes none (the trophies are hidden).
            Assert.Equal(won, post.Find("_TrophiesGroup").gameObject.activeSelf);
            if (won) Assert.Equal("+30", post.Find("_TrophiesGroup/_Trophies").GetComponent<TMPro.TextMeshProUGUI>().text);
            // A win's rewards show its chest.
            Assert.Equal(won ? 1 : 0, post.Find("_RewardsGroup").GetComponentsInChildren<RewardWidgetController>().Length);

            // Continue leaves the match room and the battle; the hub shows the trophies the server counted.
            Play("tap _ContinueButton");
            RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode && Open<MainHubController>(UILayer.SCREEN) != null, 30);
            Play("wait 1");
            Assert.Equal(won ? 30 : 0, (int)ClientManager.Instance.UserStat.Trophies);
            Assert.Equal(won ? 1 : 0, (int)ClientManager.Instance.UserStat.TotalWins);
            Assert.Equal(won ? "30" : "0", UnityEngine.Object.FindObjectOfType<PlayerLeagueInfoController>().transform.Find("_TrophiesText").GetComponent<TMPro.TextMeshProUGUI>().text);
            // A win's chest waits in a slot of the hub.
            Assert.Equal(held + (won ? 1 : 0), Chests());
        }

        [Fact]
        public void PastTheTutorialAFightAsksFirstThenTheRankedRequestFindsTheBotAfterItsWait()
        {
            GameHost.BootToHub();
            // The tutorial battles switched off, as the developer menu's switch does.
            Setup.FTEEnabled = false;
            try
            {
                Play("wait 0.5", "tap _FightButton", "wait 0.5");
                Assert.NotNull(Open<BattleConfirmPopupController>(UILayer.POPUP));
                Assert.Null(Open<SearchOpponentController>(UILayer.POPUP));
                Play("tap 2.1.1_BattleConfirm/_FightButton", "wait 0.5");
                Assert.Null(Open<BattleConfirmPopupController>(UILayer.POPUP));
                var search = Open<SearchOpponentController>(UILayer.POPUP);
                Assert.Equal("Estimated wait: 8s", search.transform.Find("_WaitTime").GetComponent<TMPro.TextMeshProUGUI>().text);
                RunPaced(Running, 60);
                Assert.Equal(HailGame.GameTypes.PVE, HailGame.Instance.GameType);
            }
            finally { Setup.FTEEnabled = true; }
        }

        [Fact]
        public void ACardThePlayersManaCannotPayForIsRefusedWithTheCodesCallout()
        {
            GameHost.BootToHub();
            Play("wait 0.5", "tap _FightButton");
            RunPaced(Running, 60);
            // The hand's cards swap in one after another once the intro ends; a card takes taps once it is in.
            Play("wait 1");

            // The dearest troop the mana pays for tapped in the hand and placed with a touch on the arena, until the mana
            // left falls short of a card in the hand: each comes into play where the camera's ray from the touched point
            // meets the ground, the right lane short of the river.
            while (true)
            {
                // The hand full again (a placed card's slot is refilled when it comes into play), as the slots are named.
                RunPaced(() => Tray().TrayCards.All(c => c.cardData != null && c.gameObject.activeInHierarchy), 10);
                if (Tray().TrayCards.Any(c => c.cardData.Model.Cost > Mana() + 1)) break;
                int slot = Tray().TrayCards.Select((s, i) => new { s, i }).Where(x => x.s.cardData != null && x.s.cardData.Model.CardType == GameplayCommon.CardTypes.TROOP && x.s.cardData.Model.Cost <= Mana())
                    .OrderByDescending(x => x.s.cardData.Model.Cost).First().i;
                string card = Tray().TrayCards[slot].cardData.Model.ID;
                Play("tap loadoutslot(Clone)[" + slot + "]", "touch " + Lane);
                List<AIAgent> placed = null;
                RunPaced(() => (placed = AISystem.Instance.Agents.Values.Where(a => a.Registers.Data.CardID == card && AISystem.SlotToTeam(a.Registers.Slot) == 0).ToList()).Count > 0, 15);
                Assert.All(placed, a => Assert.InRange(a.Registers.PosX, 12000, 15500));
                Assert.All(placed, a => Assert.InRange(a.Registers.PosY, 12000, 16500));
            }

            // At once the dearest card left: the spawn controller refuses it with its callout, and it does not come into play.
            var dear = Tray().TrayCards.Select((s, i) => new { s, i }).Where(x => x.s.cardData != null).OrderByDescending(x => x.s.cardData.Model.Cost).First();
            Play("tap loadoutslot(Clone)[" + dear.i + "]", "touch " + Lane);
            Assert.Equal("Not enough mana!", GlobalCalloutsController.CurrentCallout.Text);
            Play("wait 1.5");
            Assert.DoesNotContain(AISystem.Instance.Agents.Values, a => a.Registers.Data.CardID == dear.s.cardData.Model.ID && AISystem.SlotToTeam(a.Registers.Slot) == 0);
            Assert.Same(dear.s.cardData, Tray().TrayCards[dear.i].cardData);
        }

        static string Says(string path)
        {
            var t = UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().FirstOrDefault(x => x.gameObject.activeInHierarchy && (x.transform.parent.name + "/" + x.name).EndsWith(path));
            return t != null ? t.text : null;
        }

        [Fact]
        public void TrainingFromTheLoadoutTabIsPlayedWithoutTrophiesAndItsQuitButtonLeavesForTheLoadoutTab()
        {
            GameHost.BootToHub();
            // The deck section offers training once the tutorial is played through: the hub's steps, then the tutorial battle won.
            GameHost.PlayHubTutorial();
            Assert.True(BELNEZA.FTE.FtueManager.InFteBattles());
            Play("tap _FightButton");
            RunPaced(Running, 60);
            PlayTroopsUntil(() => Open<PostBattleScreenController>(UILayer.SCREEN) != null, 240);
            Assert.Equal(HailGame.GameResults.PLAYER_WIN, HailGame.Instance.GameResult);
            Play("wait 1", "tap _ContinueButton");
            RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode && Open<MainHubController>(UILayer.SCREEN) != null, 30);
            Assert.False(BELNEZA.FTE.FtueManager.InFteBattles());

            Play("wait 1", "tap btnglobalmenu(Clone)[1]", "wait 2", "tap _TrainingButton", "wait 0.5");
            Assert.Equal("Practise against the bot: no trophies, no chests.", Says("GlobalPopup/Message"));
            Play("tap Button1");
            RunPaced(Running, 60);
            Assert.True(ClientManager.Instance.HailPVPService.IsTraining);
            Play("drag loadoutslot(Clone)[0] " + Lane, "wait 0.5");

            // Only a training (or replay) battle offers the quit button; it asks first.
            Play("tap HailHUD/_quitButton", "wait 0.5");
            Assert.Equal("Leave the battle", Says("GlobalPopup/Title"));
            Play("tap Button1");
            RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode && Open<MainHubController>(UILayer.SCREEN) != null, 30);
            Play("wait 1");
            Assert.Equal(MainHubController.HubScreens.Loadout, Open<MainHubController>(UILayer.SCREEN).GetCurrentTabType());
            Assert.Equal(30, (int)ClientManager.Instance.UserStat.Trophies);
        }

        [Fact]
        public void AnEmotePickedInTheBattleShowsAndTheBotAnswersWithOneOfItsOwn()
        {
            GameHost.BootToHub();
            Play("wait 0.5", "tap _FightButton");
            RunPaced(Running, 60);
            Play("tap HailHUD/_EmoteButton", "wait 0.5", "tap _TextRow1/btnemotetext(Clone)[1]", "wait 0.2");
            Assert.Equal("Well played!", Says("_PlayerEmote/_Text"));
            Assert.True(string.IsNullOrEmpty(Says("_OpponentEmote/_Text")));
            Play("wait 3");
            Assert.Contains(Says("_OpponentEmote/_Text"), new[] { "Hello!", "Well played!", "Thanks!", "Oops!" });
        }

        [Fact]
        public void AFinishedMatchIsInTheHistoryAndItsReplayReachesTheSameEnd()
        {
            GameHost.BootToHub();
            Play("wait 0.5", "tap _FightButton");
            RunPaced(Running, 60);
            PlayTroopsUntil(() => Open<PostBattleScreenController>(UILayer.SCREEN) != null, 240);
            var result = HailGame.Instance.GameResult;
            int player = (int)HailGame.Instance.Player.Score, opponent = (int)HailGame.Instance.Opponent.Score, agents = AISystem.Instance.Agents.Count;
            Play("wait 1", "tap _ContinueButton");
            RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode && Open<MainHubController>(UILayer.SCREEN) != null, 30);

            // The history lists the match with its outcome; its watch button replays the stored commands.
            Play("wait 1", "tap _HistoryButton", "wait 1");
            Assert.Equal(result == HailGame.GameResults.PLAYER_WIN ? "Victory" : result == HailGame.GameResults.DRAW ? "Draw" : "Defeat", Says("historycell(Clone)/_OutcomeText"));
            Play("tap historycell(Clone)/_WatchButton");
            GameHost.RunUntil(() => HailGame.Instance != null && HailGame.Instance.GameType == HailGame.GameTypes.REPLAY && Open<PostBattleScreenController>(UILayer.SCREEN) != null, 120);
            Assert.Equal(result, HailGame.Instance.GameResult);
            Assert.Equal(player, (int)HailGame.Instance.Player.Score);
            Assert.Equal(opponent, (int)HailGame.Instance.Opponent.Score);
            Assert.Equal(agents, AISystem.Instance.Agents.Count);
        }

        /// <summary>The other side of a live match: a second account on the server stand-in, speaking its socket.io protocol as a client does.</summary>
        internal sealed class Opponent : IDisposable
        {
            readonly SocketIOClient.SocketIO _socket;
            readonly string _token;
            public readonly System.Collections.Concurrent.ConcurrentQueue<(string Event, Newtonsoft.Json.Linq.JObject Payload)> Pushes = new System.Collections.Concurrent.ConcurrentQueue<(string, Newtonsoft.Json.Linq.JObject)>();

            public Opponent()
            {
                using var http = new System.Net.Http.HttpClient();
                string guest = (string)Post(http, "/user/guest", null)["result"]["token"];
                _token = (string)Post(http, "/user/login/guest", guest)["headers"]["token"];
                _socket = new SocketIOClient.SocketIO(new Uri(GameServer.Address), new SocketIOClient.SocketIOOptions { Path = "/socket.io", Transport = SocketIOClient.Common.TransportProtocol.WebSocket });
                _socket.OnAny((name, ctx) =>
                {
                    var args = Newtonsoft.Json.Linq.JArray.Parse(ctx.RawText);
                    var push = args.OfType<Newtonsoft.Json.Linq.JObject>().FirstOrDefault();
                    Pushes.Enqueue((name, push != null ? push["payload"] as Newtonsoft.Json.Linq.JObject : null));
                    return System.Threading.Tasks.Task.CompletedTask;
                });
                _socket.ConnectAsync().Wait(10000);
            }

            static Newtonsoft.Json.Linq.JObject Post(System.Net.Http.HttpClient http, string path, string guestToken)
            {
                var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, GameServer.Address + path) { Content = new System.Net.Http.StringContent("{}") };
                if (guestToken != null) req.Headers.Add("belneza-guest-token", guestToken);
                return Newtonsoft.Json.Linq.JObject.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
            }

            /// <summary>A request on the socket, as the client's RequestBuilder sends it; the reply's result.</summary>
            public Newtonsoft.Json.Linq.JToken Emit(string path, object body)
            {
                var reply = new System.Threading.Tasks.TaskCompletionSource<string>();
                string payload = Newtonsoft.Json.JsonConvert.SerializeObject(new { headers = new Dictionary<string, string> { { "belneza-token", _token } }, body = body });
                _socket.EmitAsync(path, new object[] { payload }, ack => { reply.TrySetResult(ack.RawText); return System.Threading.Tasks.Task.CompletedTask; }).Wait(10000);
                Assert.True(reply.Task.Wait(10000));
                var args = Newtonsoft.Json.Linq.JArray.Parse(reply.Task.Result);
                Assert.True(args[0].Type == Newtonsoft.Json.Linq.JTokenType.Null, args[0].ToString());
                return args[1]["result"];
            }

            public Newtonsoft.Json.Linq.JObject Wait(string evt, Func<Newtonsoft.Json.Linq.JObject, bool> which = null)
            {
                Newtonsoft.Json.Linq.JObject found = null;
                RunPaced(() => Pushes.TryDequeue(out var p) && p.Event == evt && p.Payload != null && (which == null || which(p.Payload)) && (found = p.Payload) != null, 240);
                return found;
            }

            /// <summary>A push of that event, waited for without running the game's frames.</summary>
            public Newtonsoft.Json.Linq.JObject Heard(string evt)
            {
                for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 10; System.Threading.Thread.Sleep(10))
                    if (Pushes.TryDequeue(out var p) && p.Event == evt && p.Payload != null) return p.Payload;
                throw new TimeoutException(evt);
            }

            /// <summary>The game paired with this account for a live match, both ready and running; the match id and its start.</summary>
            public (string Match, long Start) Meet()
            {
                Play("wait 0.5", "tap _FightButton", "wait 0.5", "tap 2.1.1_BattleConfirm/_FightButton", "wait 0.5");
                Emit("/match/request", new { });
                string match = (string)Wait("matchFound")["match_id"];
                RunPaced(() => HailGame.Instance != null && HailGame.Instance.GameState == HailGame.GameStates.INTRO, 60);
                Emit("/match/ready", new { match_id = match });
                long start = (long)Wait("startGame")["start_timestamp_ms"];
                RunPaced(Running, 60);
                return (match, start);
            }

            public void Dispose() { _socket.DisconnectAsync().Wait(5000); _socket.Dispose(); }
        }

        [Fact]
        public void TwoPlayersMatchedPlayLiveTheirCardsRunInTheServersOrderOnBothSidesEmotesReachTheOtherSideAndADisconnectIsShown()
        {
            GameHost.BootToHub();
            Setup.FTEEnabled = false;
            try
            {
                using var opponent = new Opponent();
                // Paired by the ranked queue; both ready, the server starts the match, and the game runs it live.
                var (match, _) = opponent.Meet();
                Assert.Equal(HailGame.GameTypes.PVP, HailGame.Instance.GameType);
                Assert.False(HailGame.Instance.GameData.IsAsync);
                Assert.Equal(match, ClientManager.Instance.HailPVPService.CurrentMatch.match_id);

                // The game's card goes to the server as an action and comes back to the other side. The game runs no frame
                // from the moment the other side hears it until the other side's card for the same tick has followed it.
                global::Hand.Enqueue("drag loadoutslot(Clone)[0] " + Lane);
                GameHost.RunUntil(() => { global::Hand.Step(); return System.Threading.SpinWait.SpinUntil(() => opponent.Pushes.Any(p => p.Event == "pvpAction"), 40); }, 10);
                var action = opponent.Heard("pvpAction");
                Assert.Equal(match, (string)action["match_id"]);
                string mine = (string)action["command"]["card_id"];

                // The other side's card arrives as a pvpAction and comes into play on its own side; the two cards of one tick
                // run in the server's order, as on the other side.
                int tick = (int)action["command"]["spawn_tick"], delay = (int)action["command"]["spawn_delay"];
                string theirs = Tray().TrayCards.First(c => c.cardData != null && c.cardData.Model.CardType == GameplayCommon.CardTypes.TROOP).cardData.Model.ID;
                string next = (string)opponent.Emit("/match/act", new { match_id = match, command = new Dictionary<string, object> {
                    { "type_name", "BELNEZA.Simulation.UseCardAISystemCommand" }, { "slot", 1 }, { "tick", tick }, { "card_id", theirs }, { "card_level", 1 },
                    { "spawn_tick", tick }, { "spawn_delay", delay }, { "pos_x", 4500 }, { "pos_y", 10000 } } })["action_id"];
                System.Threading.Thread.Sleep(500);
                Play("wait 3");
                Assert.Contains(AISystem.Instance.Agents.Values, a => a.Registers.Data.CardID == mine && AISystem.SlotToTeam(a.Registers.Slot) == 0);
                Assert.Contains(AISystem.Instance.Agents.Values, a => a.Registers.Data.CardID == theirs && AISystem.SlotToTeam(a.Registers.Slot) == 1 && a.Registers.PosY > 16000);
                Assert.Equal(new[] { (string)action["action_id"], next }, AISystem.Instance.GetSerializedCommands().OfType<UseCardAISystemCommand>().Select(c => c.ActionID));

                // Its emote is shown as the opponent's; then it drops out, and the game says so.
                opponent.Emit("/match/emote", new { match_id = match, slot = 1, emote_id = "emote_thanks", type = 0 });
                Play("wait 0.5");
                Assert.Equal("Thanks!", Says("_OpponentEmote/_Text"));
                opponent.Dispose();
                RunPaced(() => GlobalCalloutsController.CurrentCallout != null && GlobalCalloutsController.CurrentCallout.Text == "Your opponent has disconnected", 10);
            }
            finally { Setup.FTEEnabled = true; }
        }

        [Fact]
        public void AWaitForAMatchThatFindsItGivesNoTimeoutOnceTheMatchIsLeftAndAnUnansweredWaitStillTimesOut()
        {
            GameHost.BootToHub();
            using var opponent = new Opponent();
            var pvp = ClientManager.Instance.HailPVPService;
            // The other side's direct match code, joined by the game within a short wait, as a friendly battle is.
            string code = (string)opponent.Emit("/match/direct/request", new { selected_deck = 1 })["match_code"];
            bool expired = false;
            HailMatchFoundResponse found = null;
            pvp.WaitForMatch(2, () => expired = true, (err, res) => found = res);
            ClientManager.Instance.Client.At("/match/direct/accept").Body(new Dictionary<string, object> { { "match_code", code }, { "selected_deck", 1 } }).Post<BaseResponseWrapper>((err, res) => { });
            RunPaced(() => found != null, 10);
            pvp.CleanUp();
            Play("wait 3");
            Assert.False(expired);

            pvp.WaitForMatch(1, () => expired = true);
            Play("wait 2");
            Assert.True(expired);
        }

        [Fact]
        public void ALiveMatchEndsDecisivelyAndTheLosersRevengeAcceptedStartsADirectRematchAfterTheCountdown()
        {
            GameHost.BootToHub();
            Setup.FTEEnabled = false;
            try
            {
                using var opponent = new Opponent();
                var (match, _) = opponent.Meet();

                // The game's troops take the other side's towers: a decisive result, reported by both sides.
                PlayTroopsUntil(() => Open<PostBattleScreenController>(UILayer.SCREEN) != null, 240);
                Assert.Equal(HailGame.GameResults.PLAYER_WIN, HailGame.Instance.GameResult);
                Assert.Equal(3, (int)HailGame.Instance.Player.Score);
                opponent.Emit("/match/complete", new { match_id = match, result = 0, stars = (int)HailGame.Instance.Opponent.Score });

                // The loser asks for revenge in the match's room; the winner's screen asks, and accepting opens the deck
                // confirmation with its countdown.
                opponent.Emit("/match/revenge", new { match_id = match, message = "REQUEST_REVENGE" });
                RunPaced(() => Open<RevengeRequestPopupController>(UILayer.POPUP) != null, 10);
                Play("tap _AcceptButton", "wait 1");
                opponent.Wait("revengeMessage", m => (string)m["message"] == "RESPONSE_REVENGE_ACCEPT");
                var confirm = Open<BattleConfirmPopupController>(UILayer.POPUP);
                Assert.NotNull(confirm);
                Assert.Matches("^[0-9]s$", confirm.transform.Find("_Timer").GetComponent<UI.TimerWidgetController>().TimeLabel.text);

                // The loser makes the direct match and starts with its code; the winner starts when the countdown runs out
                // and joins it by the code: the rematch, a new live match between the two, through the transition.
                string code = (string)opponent.Emit("/match/direct/request", new { selected_deck = 1 })["match_code"];
                opponent.Emit("/match/revenge", new { match_id = match, message = "START_REVENGE", match_code = code });
                opponent.Wait("revengeMessage", m => (string)m["message"] == "START_REVENGE" && string.IsNullOrEmpty((string)m["match_code"]));
                string rematch = (string)opponent.Wait("matchFound")["match_id"];
                Assert.NotEqual(match, rematch);
                RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMode && HailGame.Instance != null && HailGame.Instance.GameState == HailGame.GameStates.INTRO, 60);
                Assert.Equal(rematch, ClientManager.Instance.HailPVPService.CurrentMatch.match_id);
                Assert.True(ClientManager.Instance.HailPVPService.IsRevenge);
                opponent.Emit("/match/ready", new { match_id = rematch });
                opponent.Wait("startGame");
                RunPaced(Running, 60);
                Assert.Equal(HailGame.GameTypes.PVP, HailGame.Instance.GameType);
            }
            finally { Setup.FTEEnabled = true; }
        }
    }
}
