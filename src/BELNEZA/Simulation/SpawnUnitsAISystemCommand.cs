/*
 * Spawns units from a parent agent. The command is stamped with the tick current at construction
 * and the parent's slot. Execute builds an agent-factory config around the parent's position and
 * hands it to CreateAgentsAndCommand along with the action ID.
 */
namespace BELNEZA.Simulation
{
    public class SpawnUnitsAISystemCommand : BaseAISystemCommand
    {
        public AIConfig_Spawn Config;

        public string ActionID;

        public SpawnUnitsAISystemCommand(AIConfig_Spawn config, AISystem aiSystem, string actionID) :
            base(aiSystem.TotalTicks, config.Parent.Slot, aiSystem, null, null)
        {
            this.Config = config;
            this.ActionID = actionID;
        }

        public override bool CanBeUserGenerated
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            // Tick is read from AISystem.Instance at execution rather than from the command's
            // stored Tick. Layouts are centred on the parent's PosX/PosY, Spawned is true, and no
            // timer is shown.
            AIAgentFactory.Config agentFactoryConfig = new AIAgentFactory.Config
            {
                Tick = AISystem.Instance.TotalTicks,
                Slot = Config.Parent.Slot,
                AgentDatas = Config.AgentDatas,
                Origin = Config.Parent.GetPosition(),
                Layouts = AISystem.Instance.GetLayout(Config.SpawnLayout, Config.Parent.PosX, Config.Parent.PosY, Config.Parent.Slot),
                ShowTimer = false,
                Spawned = true,
                SpawnInterval = Config.SpawnInterval,
            };

            AIAgentFactory.CreateAgentsAndCommand(
                agentFactoryConfig,
                AISystem.Instance,
                this.ActionID
            );
        }
    }
}
