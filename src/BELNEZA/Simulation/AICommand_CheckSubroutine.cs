/*
 * Sets Result to TRUE exactly when the Subroutine register equals FALSE, and to FALSE for any
 * other value, so programs can branch on it.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CHECK_SUB")]
    public class AICommand_CheckSubroutine : AICommandBase
    {

        public AICommand_CheckSubroutine()
        {
            Name = "CHECK_SUB";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = reg.Subroutine == AIAgent.FALSE ? AIAgent.TRUE : AIAgent.FALSE;
            return reg;
        }
    }
}
