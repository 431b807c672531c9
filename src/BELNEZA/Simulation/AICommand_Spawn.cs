/*
 * Queues the creation of units by the executing agent. The constructor's value, read as a program
 * state, picks the spawn config: DEPLOY and SPAWN both use the SPAWN config, DEATH uses DEATH, and
 * any other value falls back to ACT. Only when the config lists at least one agent data entry is a
 * SpawnUnitsAISystemCommand queued, tagged with this agent's ID, and a CREATE_UNIT event raised;
 * otherwise nothing happens.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SPAWN", AICommandCategory.PROGRAM)]
    public class AICommand_Spawn : AICommandBase
    {
        private int _i;
        public AICommand_Spawn(int i)
        {

            _i = i;
            Name = "SPAWN - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            AIConfig_Spawn config = null;
            switch ((AIAgent.ProgramStates)_i)
            {
                case AIAgent.ProgramStates.DEPLOY:
                case AIAgent.ProgramStates.SPAWN:
                    config = new AIConfig_Spawn(reg, AIAgent.ProgramStates.SPAWN);
                    break;
                case AIAgent.ProgramStates.DEATH:
                    config = new AIConfig_Spawn(reg, AIAgent.ProgramStates.DEATH);
                    break;
                default:
                    config = new AIConfig_Spawn(reg, AIAgent.ProgramStates.ACT);
                    break;
            }

            if(config != null && config.AgentDatas.Count > 0)
            {
                SpawnUnitsAISystemCommand command = new SpawnUnitsAISystemCommand(config, AISystem.Instance, string.Format("{0}", reg.AgentID));                
                AISystem.Instance.AddAISystemCommand(command);
                reg.SendEvent(AIEvent.AIEventTypes.CREATE_UNIT);
            }
            
            
            return reg;
        }
    }
}
