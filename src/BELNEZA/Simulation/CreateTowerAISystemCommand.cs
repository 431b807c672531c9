/*
 * Places a tower card for a slot. Execute loads the card model and builds agents at a fixed tower
 * position chosen by the objective index. It registers them as tower agents, then enqueues a
 * CreateAgentAISystemCommand at the current tick to add them to the simulation. The command is
 * scheduled for the tick that is current at construction.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Simulation
{
    public class CreateTowerAISystemCommand : BaseAISystemCommand
    {
        [JsonProperty("objective_index")]
        public int ObjectiveIndex;
        [JsonProperty("tower_level")]
        public int Level;
        [JsonProperty("card_id")]
        public string CardId;

        public CreateTowerAISystemCommand() { }

        public CreateTowerAISystemCommand(int slot, string cardId, int level, int objectiveIndex, AISystem aiSystem) :
            base(aiSystem.TotalTicks, slot, aiSystem, null, null)
        {
            this.CardId = cardId;
            this.Level = level;
            this.ObjectiveIndex = objectiveIndex;
        }

        [JsonIgnore]
        public override bool CanBeUserGenerated
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            AICardModel model = _aiSystem.GameDataProvider.GetCardModel(CardId);
            AICardData AICardData = new AICardData(model, Level, 0);

            var layouts = GetLayouts(model, Slot, ObjectiveIndex);

            var agents = AIAgentFactory.CreateAgents(this.Slot, AICardData.GetAgentDatas(), GetLayouts(model, Slot, ObjectiveIndex), ObjectiveIndex, false);

            // Tower registration happens immediately, but the agents themselves are created only
            // when the queued command runs.
            _aiSystem.RegisterTowerAgents(agents);

            var command = new CreateAgentAISystemCommand(agents, _aiSystem.TotalTicks, this._aiSystem);
            _aiSystem.AddAISystemCommand(command);
        }

        /// <summary>
        /// Chooses the tower anchor from the slot's side. The local-priority slot uses the TEAM0
        /// row and other slots use the TEAM1 row. Indices 1 and 2 swap the A and B columns between
        /// sides, so index 1 is column B locally and column A for the opponent. Index 4 is the king
        /// tower at half width, and any other index returns null.
        /// </summary>
        private List<IntVector2> GetLayouts(AICardModel model, int slot, int objectiveIndex)
        {
            if (slot == _aiSystem.LocalPriority)
            {
                switch (objectiveIndex)
                {
                    case 4:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_HALF_WIDTH, AIWorld.SIM_KING_TOWER_POSITION_Y, slot);
                    case 1:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_TOWER_B_X, AIWorld.SIM_TOWER_TEAM0_Y, slot);
                    case 2:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_TOWER_A_X, AIWorld.SIM_TOWER_TEAM0_Y, slot);
                }
            }
            else
            {
                switch (objectiveIndex)
                {
                    case 4:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_HALF_WIDTH, 29000, slot);
                    case 1:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_TOWER_A_X, AIWorld.SIM_TOWER_TEAM1_Y, slot);
                    case 2:
                        return AISystem.Instance.GetLayout(model.Layout, AIWorld.SIM_TOWER_B_X, AIWorld.SIM_TOWER_TEAM1_Y, slot);
                }
            }

            return null;
        }

    }
}
