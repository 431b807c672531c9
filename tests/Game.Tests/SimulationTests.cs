/*
 * These tests drive the battle simulation directly. StartBattle boots the client, builds an
 * AISystem, registers the test class so that every AIEvent lands in _events, and queues three
 * towers for each slot. The tests then queue card commands through Play, advance the clock with
 * Tick followed by LateTick, and check the agents, events and scores. One test calls the damage
 * command's InFOV on bare registers, with no simulation running. Each test that builds a
 * simulation ends with CleanUp.
 */
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Simulation;
using Xunit;

namespace Game.Tests
{
    public class SimulationTests : IAIEventListener
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this list starts empty and holds
        /// only the current test's events.
        /// </summary>
        readonly List<AIEvent> _events = new List<AIEvent>();

        void IAIEventListener.OnAIEvent(AIEvent e)
        {
            _events.Add(e);
        }

        /// <summary>After the login (the game data parsed by GamedataManager, the user's stats known), an AISystem built as HailGame builds it, towers on both sides.</summary>
        AISystem StartBattle()
        {
            GameHost.BootUntil(GameHost.ClientReady);
            var ai = new AISystem(new AISystemClientGameDataProvider(), false, false, "test-match");
            ai.LocalPriority = 0;
            // Registration comes before any tick, so the events of the tower spawns on the first
            // tick are collected too.
            AIEventManager.Instance.RegisterForAllEvents(this);
            foreach (int slot in new[] { 0, 1 })
            {
                ai.AddAISystemCommand(new CreateTowerAISystemCommand(slot, "card_tower_king", 1, AISystem.KING_TOWER_OBJECTIVE, ai));
                ai.AddAISystemCommand(new CreateTowerAISystemCommand(slot, "card_tower_arena", 1, AISystem.RIGHT_TOWER_OBJECTIVE, ai));
                ai.AddAISystemCommand(new CreateTowerAISystemCommand(slot, "card_tower_arena", 1, AISystem.LEFT_TOWER_OBJECTIVE, ai));
            }
            return ai;
        }

        static void Play(AISystem ai, int slot, string card, int x, int y, string actionId)
        {
            // The card spawns 30 ticks after the current tick, which is one second on the 30-tick
            // clock.
            ai.AddAISystemCommand(new UseCardAISystemCommand(slot, 1, card, ai.TotalTicks, 30, x, y, ai) { ActionID = actionId });
        }

        [Fact]
        public void PlayedCardsSpawnMoveDamageTowersAndEndTheMatch()
        {
            var ai = StartBattle();
            // The clock runs 30 ticks a second: a minute of the game data's timers is 1800 ticks.
            Assert.Equal(1800, ai.SecondsToTicks(60));
            // The bot takes the slot that is not local, with its loadout as LoadoutController builds the simulation's copy.
            ai.AddBotForSlot(1);
            var loadout = new AICardLoadout();
            loadout.Init(new[] { "card_knight", "card_archers", "card_giant", "card_cannon", "card_fireball" }
                .Select(id => new AICardData(ai.GameDataProvider.GetCardModel(id), 1, 0)).ToList(), new List<AICardData>(), true);
            ai.AddCardsForBot(1, loadout);
            string[] hand = { "card_giant", "card_knight", "card_archers" };
            int plays = 0;
            // The cap is 12000 ticks, or 400 seconds, so a match that never ends fails the
            // MatchOver assertion instead of looping forever.
            while (!ai.MatchOver && ai.TotalTicks < 30 * 400)
            {
                // A card is played every 150 ticks, at ticks 100, 250, 400 and so on. The hand
                // cycles giant, knight, archers, so the fourth play is a giant again.
                if (ai.TotalTicks % 150 == 100)
                {
                    // Each action gets a distinct ID: p0, p1, p2 and so on.
                    Play(ai, 0, hand[plays % hand.Length], 3500, 12000, "p" + plays);
                    plays++;
                }
                ai.Tick();
                ai.LateTick();
            }
            Assert.True(ai.MatchOver);
            foreach (int slot in new[] { 0, 1 })
            {
                Assert.Contains(_events, e => e.EventType == AIEvent.AIEventTypes.SPAWN && e.Agent.Registers.Slot == slot);
                Assert.Contains(_events, e => e.EventType == AIEvent.AIEventTypes.MOVE && e.Agent.Registers.Slot == slot);
            }
            // Units brought a king tower down, and the result is the one the simulation keeps: the other side gets 3.
            var kings = _events.Where(e => e.EventType == AIEvent.AIEventTypes.DEATH && e.Agent != null && e.Agent.Registers.Objective == AISystem.KING_TOWER_OBJECTIVE).ToList();
            Assert.Single(kings);
            // If the dead king belonged to team 0, the opponent's score is checked; otherwise the
            // player's score is.
            var winner = AISystem.SlotToTeam(kings[0].Agent.Registers.Slot) == 0 ? ai.CurrentState.opponent : ai.CurrentState.player;
            Assert.Equal(3, winner.score);
            ai.CleanUp();
        }

        [Fact]
        public void CardPlayedWithoutEnoughEnergyIsRefused()
        {
            var ai = StartBattle();
            for (int i = 0; i < 5; i++) { ai.Tick(); ai.LateTick(); }
            int agentsBefore = ai.Agents.Count;
            Play(ai, 0, "card_giant", 3500, 10000, "g1");
            ai.Tick(); ai.LateTick();
            // This giant is played one tick after the first one. At that point slot 0 lacks the
            // energy for it, so it is refused with a single RESET_LOADOUT event.
            Play(ai, 0, "card_giant", 14500, 10000, "g2");
            // Sixty ticks cover the first giant's 30-tick spawn delay, so exactly one new agent
            // exists by the time of the count.
            for (int i = 0; i < 60; i++) { ai.Tick(); ai.LateTick(); }
            Assert.Single(_events, e => e.EventType == AIEvent.AIEventTypes.RESET_LOADOUT);
            Assert.Equal(agentsBefore + 1, ai.Agents.Count);
            ai.CleanUp();
        }

        [Fact]
        public void ATroopPlacedInTheEnemyHalfIsPulledBackToItsOwnSide()
        {
            var ai = StartBattle();
            for (int i = 0; i < 5; i++) { ai.Tick(); ai.LateTick(); }
            Play(ai, 0, "card_knight", 4500, 25000, "k1");
            Play(ai, 1, "card_knight", 4500, 25000, "k2");
            // Checked as they appear, before they walk.
            var spawned = new List<AIAgent>();
            // Towers carry objective indexes, so Objective 0 picks out the troops. The 60-tick cap
            // bounds the wait.
            while (spawned.Count < 2 && ai.TotalTicks < 60)
            {
                ai.Tick(); ai.LateTick();
                spawned = ai.Agents.Values.Where(a => a.Registers.Objective == 0).ToList();
            }
            Assert.Equal(2, spawned.Count);
            // Each side's own half ends a tile before the river; slot 1 plays on a mirrored board.
            Assert.True(spawned.Single(a => a.Registers.Slot == 0).Registers.PosY <= 14000);
            Assert.True(spawned.Single(a => a.Registers.Slot == 1).Registers.PosY >= AIWorld.SIM_HEIGHT - 14000);
            ai.CleanUp();
        }

        [Fact]
        public void AnExtraTargetCountsAsInTheDamageFieldOfViewByTheAngleFromTheMainTarget()
        {
            var hit = new AICommand_RegisterDamage();
            var source = new AIRegisters { PosX = 9000, PosY = 10000, Data = new AgentData { DamageFieldOfView = 60 } };
            var main = new AIRegisters { PosX = 9000, PosY = 12000 };
            // 30 degrees off the main target's direction, then 90.
            Assert.True(hit.InFOV(source, main, new AIRegisters { PosX = 10000, PosY = 11732 }));
            // The offset (2000, 0) lies 90 degrees off, so it falls outside.
            Assert.False(hit.InFOV(source, main, new AIRegisters { PosX = 11000, PosY = 10000 }));
        }
    }
}
