using System;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Client;
using BELNEZA.Simulation;
using Hail.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    /// <summary>Watching a guild member's live match from the guild tab's member list.</summary>
    public class SpectateTests
    {
        static JObject Tower(int slot, string id, int objective)
        {
            return new JObject { ["type_name"] = "BELNEZA.Simulation.CreateTowerAISystemCommand", ["slot"] = slot, ["tick"] = 0, ["card_id"] = id, ["tower_level"] = 1, ["objective_index"] = objective };
        }

        /// <summary>Both sides' towers, slot 0 first, as each client's simulation records them before it is ready.</summary>
        static JArray Towers(JObject found)
        {
            var bySlot = new[] { found["playerData"], found["opponent"] }.OrderBy(p => (int)p["slot"]);
            var commands = new JArray();
            foreach (JToken p in bySlot)
            {
                var ids = p["towers"].Select(t => (string)t["id"]).ToList();
                commands.Add(Tower((int)p["slot"], ids[0], 4));
                commands.Add(Tower((int)p["slot"], ids[1], 2));
                commands.Add(Tower((int)p["slot"], ids[ids.Count > 2 ? 2 : 1], 1));
            }
            return commands;
        }

        static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>A card played by the peer's client at the match's current time: it spawns after its delay.</summary>
        static void PlayCard(Opponent peer, string match, long start, int slot, string card)
        {
            int tick = (int)((DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - start) * 30 / 1000);
            peer.Emit("/match/act", new { match_id = match, command = new Dictionary<string, object> {
                { "type_name", "BELNEZA.Simulation.UseCardAISystemCommand" }, { "slot", slot }, { "tick", tick + 30 }, { "card_id", card }, { "card_level", 1 },
                { "spawn_tick", tick }, { "spawn_delay", 30 }, { "pos_x", 4500 }, { "pos_y", 10000 } } });
        }

        [Fact]
        public void AGuildMembersLiveMatchIsWatchedFromTheMemberListWithItsCardsRevealedAndLeftBackToTheHub()
        {
            GameHost.BootToHub();
            string guild = "Watch" + Guid.NewGuid().ToString("N").Substring(0, 6);
            GameHost.Play("tap btnglobalmenu(Clone)[3]", "wait 2", "tap Create/_GuildName/_InputField", "type " + guild, "tap Create/_CreateButton");
            GameHost.RunUntil(() => GuildTabController.CurrentGuild != null && GuildTabController.CurrentGuild.Name == guild && ChatManager.Instance.Messages.Count > 0);

            // A member of the guild plays a live match against another account.
            using var member = new Opponent();
            using var rival = new Opponent();
            member.Emit("/guild/join", new { guild = GuildTabController.CurrentGuild.ID, msg = "hi" });
            member.Emit("/match/request", new { });
            rival.Emit("/match/request", new { });
            JObject found = member.Wait("matchFound");
            rival.Wait("matchFound");
            string match = (string)found["match_id"];
            int slot = (int)found["playerData"]["slot"];
            member.Emit("/match/ready", new { match_id = match, serialized_commands = Towers(found) });
            rival.Emit("/match/ready", new { match_id = match, serialized_commands = Towers(found) });
            long start = (long)member.Wait("startGame")["start_timestamp_ms"];
            // A troop of the member's played before anyone watches.
            List<string> troops = found["playerData"]["cards"].Select(c => (string)c["id"]).Where(id => GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(id).CardType == GameplayCommon.CardTypes.TROOP).ToList();
            string card = troops[0], later = troops[1];
            RunPaced(() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() > start + 1000);
            PlayCard(member, match, start, slot, card);

            // The member's cell offers the match; its icon opens it for watching.
            RunPaced(() => Shown<PlayerCellController>() != null && UnityEngine.Object.FindObjectsOfType<PlayerCellController>().Any(c => c.transform.Find("_InMatchIcon").gameObject.activeInHierarchy));
            Transform watched = UnityEngine.Object.FindObjectsOfType<PlayerCellController>().First(c => c.transform.Find("_InMatchIcon").gameObject.activeInHierarchy).transform;
            int cell = Enumerable.Range(0, watched.parent.childCount).Select(watched.parent.GetChild).Where(t => t.name == watched.name).ToList().IndexOf(watched);
            Play("tap playercell(Clone)[" + cell + "]/_InMatchIcon");
            RunPaced(() => HailGame.Instance != null && HailGame.Instance.GameState == HailGame.GameStates.RUNNING, 60);
            Assert.Equal(HailGame.GameTypes.SPECTATE, HailGame.Instance.GameType);
            // The match as it stands: both sides' towers once and the card already played, on the spectate HUD with the member on the
            // near side; the players hear of the watcher.
            Assert.Equal(slot, AISystem.Instance.LocalPriority);
            Assert.Equal(6, AISystem.Instance.Agents.Values.Count(a => a.Registers.Data.CardID.StartsWith("card_tower")));
            var hud = Shown<BattleSpectateHudController>();
            Assert.NotNull(hud);
            Assert.Equal(1, (int)member.Wait("/match/message")["spectators"]);

            Play("wait 1");
            var slots = hud.transform.Find("_PlayerHud").GetComponentsInChildren<BattleSpectateCardSlotController>();
            Assert.Equal(8, slots.Length);
            Assert.Equal(card, slots[0].cardData.GetID());
            Assert.All(slots.Skip(1), s => Assert.Null(s.cardData));
            Assert.Contains(AISystem.Instance.Agents.Values, a => a.Registers.Data.CardID == card && a.Registers.Slot == slot);

            // The member plays another: the action reaches the watcher, comes into play on the member's side and is revealed next.
            PlayCard(member, match, start, slot, later);
            Play("wait 3");
            Assert.Contains(AISystem.Instance.Agents.Values, a => a.Registers.Data.CardID == later && a.Registers.Slot == slot);
            Assert.Equal(later, slots[1].cardData.GetID());
            Assert.Null(slots[2].cardData);

            // Its close button asks, then leaves the match for the hub's guild tab; the players hear the watcher has gone.
            Play("tap _ViewControls/_QuitButton", "wait 0.5", "tap Button1");
            RunPaced(() => GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.HailMenuMode && WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN) != null, 30);
            Assert.Equal(0, (int)member.Wait("/match/message")["spectators"]);
            Play("wait 1");
            Assert.Equal(MainHubController.HubScreens.Chat, WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN).GetCurrentTabType());
        }

        // ---------------------------------------------------------------- the determinism tools the developer screen (HailScreen) holds

        static HailScreen DeveloperScreen()
        {
            GameHost.BootToHub();
            return new GameObject("HailScreen").AddComponent<HailScreen>();
        }

        /// <summary>A match as its client records it (the replay's game data): both sides' towers, slot 0 first, then the cards played.</summary>
        static HailMode.HailData Recording(int clientSlot)
        {
            var data = new HailMode.HailData { MatchId = "m-determinism", ClientSlot = clientSlot, SerializedCommands = new List<BaseAISystemCommand>() };
            foreach (int slot in new[] { 0, 1 })
                foreach (var (card, objective) in new[] { ("card_tower_king", 4), ("card_tower_arena", 2), ("card_tower_arena", 1) })
                    data.SerializedCommands.Add(new CreateTowerAISystemCommand { Slot = slot, Tick = 0, CardId = card, Level = 1, ObjectiveIndex = objective });
            foreach (var (slot, card, tick, x, y) in new[] { (0, "card_archers", 30, 3500, 12000), (1, "card_knight", 45, 14500, 13000), (0, "card_giant", 200, 14500, 11000), (1, "card_archers", 240, 4500, 12500) })
                data.SerializedCommands.Add(new UseCardAISystemCommand { Slot = slot, Tick = tick + 30, CardId = card, Level = 1, SpawnTick = tick, SpawnDelay = 30, PositionX = x, PositionY = y });
            return data;
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void TheTwoPlayersRecordingsOfAMatchSimulateToTheSameMirroredState()
        {
            HailScreen screen = DeveloperScreen();
            // The match as slot 0's client and as slot 1's client recorded it, over its first 600 ticks: the second run's board,
            // mirrored, must match the first tick by tick (the tool keeps its verdict in its desync flag).
            var simulator = new HailMatchSimulator();
            simulator.SimulateMatch(screen, Recording(0), Recording(1), 1, 600);
            GameHost.RunUntil(() => Field<int>(simulator, "simulations") == 2, 120);
            Assert.False(Field<bool>(simulator, "_endMatch"));
        }

        [Fact]
        public void EachTroopsMirroredMatchStaysInStepToItsEnd()
        {
            HailScreen screen = DeveloperScreen();
            int troops = GamedataManager.Instance.Gamedata.Cards.Items.Count(c => c.CardType == GameplayCommon.CardTypes.TROOP && c.AvailableDate == 0);
            // Each released troop in mirrored pairs on both sides: the tool stops at the first tick the pairs differ, so it reaches
            // the end of the last troop's match only when every pair stays in step.
            new HailMatchTester().BeginMatchTests(screen);
            var matches = new List<AISystem>();
            GameHost.RunUntil(() =>
            {
                if (!matches.Contains(AISystem.Instance)) matches.Add(AISystem.Instance);
                return matches.Count == troops && AISystem.Instance.MatchOver;
            }, 60);
        }

        /// <summary>The server's side of the check: its run of the recording, one state hash a tick.</summary>
        sealed class ServerRun : AISystem.IAISystemProfiler
        {
            public readonly Dictionary<int, string> Hashes = new Dictionary<int, string>();
            public bool ShouldTakeSnapshot(int totalTicks) { return true; }
            public void PublishSnapshot(AISystem.AISystemSnapshotDescription description, int tick) { Hashes[tick] = description.snapshotMD5; }
            public void CommandAdded(BaseAISystemCommand command) { }
        }

        [Fact]
        public void AReplayCheckedAgainstTheServersHashesRunsToItsEndAndAnAlteredHashIsReportedAtItsTick()
        {
            HailScreen screen = DeveloperScreen();
            var server = new ServerRun();
            var run = new AISystem(new AISystemClientGameDataProvider(), false, false, "m-determinism") { LocalPriority = 0 };
            run.LoadSerializedCommands(Recording(0).SerializedCommands);
            run.RegisterProfiler(server);
            while (!run.MatchOver) run.Tick();

            // The client's run of the same recording agrees tick by tick and reaches the same end; an altered hash is reported with its tick.
            int reported = -1;
            new HailMatchSimulator().SimulateWithServerData(screen, Recording(0), server.Hashes, (tick, snapshot) => reported = tick);
            GameHost.RunUntil(() => AISystem.Instance != run && AISystem.Instance.MatchOver, 120);
            Assert.Equal(run.TotalTicks, AISystem.Instance.TotalTicks);
            GameHost.Play("wait 0.5");
            Assert.Equal(-1, reported);

            server.Hashes[300] = server.Hashes[300].Replace(";", ",");
            new HailMatchSimulator().SimulateWithServerData(screen, Recording(0), server.Hashes, (tick, snapshot) => reported = tick);
            GameHost.RunUntil(() => reported >= 0, 60);
            Assert.Equal(300, reported);
        }
    }
}
