/*
 * Carries a card play that a user can issue, serialized with its card, level, spawn timing, board
 * position and action IDs. Execute first spends the card's cost from the slot's energy and cancels
 * with a RESET_LOADOUT event if that fails. Otherwise it maps the position for the slot, clamps it
 * for ordinary cards, and passes an agent-factory config to CreateAgentsAndCommand.
 */
using Newtonsoft.Json;
using System;

namespace BELNEZA.Simulation
{
    [Serializable]
    public class UseCardAISystemCommand : BaseAISystemCommand
    {
        [JsonProperty("card_level")]
        public int Level;

        [JsonProperty("card_id")]
        public string CardId;

        [JsonProperty("spawn_tick")]
        public int SpawnTick;

        [JsonProperty("spawn_delay")]
        public int SpawnDelay;

        [JsonProperty("pos_x")]
        public int PositionX;

        [JsonProperty("pos_y")]
        public int PositionY;

        [JsonProperty("action_id")]
        public string ActionID;

        [JsonProperty("last_action_id")]
        public string LastActionID;

        public UseCardAISystemCommand() { }

        /// <summary>
        /// The command is due at tick + spawnDelay. For example, tick 100 with delay 20 gives Tick
        /// 120, which is also the tick later given to the spawned agents, while SpawnTick keeps the
        /// unshifted 100.
        /// </summary>
        public UseCardAISystemCommand(int slot, int card_level, string card_id, int tick, int spawnDelay, int posX, int posY, AISystem aiSystem)
            : base(tick + spawnDelay, slot, aiSystem, null, null)
        {
            this.CardId = card_id;
            this.Level = card_level;
            this.SpawnTick = tick;
            this.SpawnDelay = spawnDelay;
            this.PositionX = posX;
            this.PositionY = posY;
        }

        [JsonIgnore]
        public override bool CanBeUserGenerated
        {
            get
            {
                return true;
            }
        }

        public override void Execute()
        {
            AICardModel model = _aiSystem.GameDataProvider.GetCardModel(CardId);
            // Energy is checked when the command runs, not when it is queued, so a card queued
            // while affordable can still be cancelled here.
            bool affordable = _aiSystem.SpendEnergy(this.Slot, model.Cost);
            if (!affordable)
            {
                AISystem.AddLambdaLog("CANCEL EXECUTING CARD ID [" + CardId + "] COMMAND FOR ACTION ID [" + ActionID + "] NOT ENOUGH MANA");
                AIEvent failedToSpawnEvent = new AIEvent(null, AIEvent.AIEventTypes.RESET_LOADOUT, null);
                AIEventManager.Instance.Post(failedToSpawnEvent);                
                return;
            }

            AISystem.AddLambdaLog("EXECUTING CARD ID [" + CardId + "] COMMAND FOR ACTION ID [" + ActionID + "] CURRENT TICK IS " + AISystem.Instance.TotalTicks);

            AICardData AICardData = new AICardData(model, Level, 0);
            // Cards of the BUFF type are treated as towers here: they skip clamping and show no
            // spawn timer.
            bool isTower = model.CardType == (int)AICardType.BUFF;

            IntVector2 pos = new IntVector2(PositionX, PositionY);
            pos = AISystem.Instance.GetInversePosition(new IntVector2(PositionX, PositionY), Slot);

            // Ordinary cards are clamped in order: onto the bridges, then into the world bounds,
            // then into the area this team may spawn in for the card type and the player's
            // objective. FreeSpawn cards keep the mapped position.
            if (!isTower && !model.FreeSpawn)
            {
                var aiPlayer = AISystem.Instance.CurrentState.GetAIPlayerForSlot(Slot);

                AIWorld.ClampToBridges(ref pos.X, ref pos.Y, pos.Y);
                AIWorld.ClampInBounds(ref pos.X, ref pos.Y);
                AIWorld.ClampInSpawnableArea(ref pos.X, ref pos.Y, AISystem.SlotToTeam(Slot), model.CardType, aiPlayer.objective);
            }

            AIAgentFactory.Config agentFactoryConfig = new AIAgentFactory.Config
            {
                Tick = SpawnTick + SpawnDelay,
                Slot = Slot,
                AgentDatas = AICardData.GetAgentDatas(),
                Origin = new IntVector2(pos.X, pos.Y),
                Layouts = AISystem.Instance.GetLayout(model.Layout, pos.X, pos.Y, Slot),
                ShowTimer = !isTower,
                Spawned = false,
                SpawnInterval = model.SpawnInterval,
                ActInterval = model.ActInterval
            };

            AIAgentFactory.CreateAgentsAndCommand(
                agentFactoryConfig,
                AISystem.Instance,
                ActionID
            );
        }
    }
}
