using System.Collections.Generic;
using System.Linq;
using BELNEZA.Simulation;
using Xunit;

namespace Game.Tests
{
    public class SimulationTests : IAIEventListener
    {
        readonly List<AIEvent> _events = new List<AIEvent>();

        void IAIEventListener.OnAIEvent(AIEvent e)
        {
            _events.Add(e);
        }

        /// <summary>The game data parsed by GamedataManager, an AISystem built as HailGame builds it, towers on both sides.</summary>
        AISystem StartBattle()
        {
            GameHost.StartCore();
            GameHost.LoadGamedata();
            var ai = new AISystem(new AISystemClientGameDataProvider(), false, false, "test-match");
            ai.LocalPriority = 0;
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
            ai.AddAISystemCommand(new UseCardAISystemCommand(slot, 1, card, ai.TotalTicks, 30, x, y, ai) { ActionID = actionId });
        }

        [Fact]
        public void PlayedCardsSpawnMoveDamageTowersAndEndTheMatch()
        {
            var ai = StartBattle();
            string[] hand = { "card_giant", "card_knight", "card_archers" };
            int plays = 0;
            while (!ai.MatchOver && ai.TotalTicks < 30 * 400)
            {
                if (ai.TotalTicks % 150 == 100)
                {
                    Play(ai, 0, hand[plays % hand.Length], 3500, 12000, "p" + plays);
                    plays++;
                }
                ai.Tick();
                ai.LateTick();
            }
            Assert.True(ai.MatchOver);
            Assert.Contains(_events, e => e.EventType == AIEvent.AIEventTypes.SPAWN);
            Assert.Contains(_events, e => e.EventType == AIEvent.AIEventTypes.MOVE);
            Assert.Contains(_events, e => e.EventType == AIEvent.AIEventTypes.DEATH && e.Agent != null && e.Agent.Registers.Slot == 1);
            Assert.True(ai.CurrentState.player.score > ai.CurrentState.opponent.score);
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
            Play(ai, 0, "card_giant", 14500, 10000, "g2");
            for (int i = 0; i < 60; i++) { ai.Tick(); ai.LateTick(); }
            Assert.Single(_events, e => e.EventType == AIEvent.AIEventTypes.RESET_LOADOUT);
            Assert.Equal(agentsBefore + 1, ai.Agents.Count);
            ai.CleanUp();
        }
    }
}
