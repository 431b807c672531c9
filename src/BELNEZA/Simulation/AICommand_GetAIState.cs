/*
 * Copies the agent's AIState into Result, so a following comparison or conditional jump can test
 * it.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETAISTATE")]
    public class AICommand_GetAIState : AICommandBase
    {

        public AICommand_GetAIState()
        {
            Name = "GETAISTATE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = reg.AIState;
            return reg;
        }
    }
}
