/*
 * Drops the agent's current target by delegating to the registers' ClearTarget method, leaving
 * Result as it was.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CLEAR_TARG")]
    public class AICommand_ClearTarget : AICommandBase
    {
        public AICommand_ClearTarget()
        {
            Name = "CLEAR_TARG";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.ClearTarget();
            return reg;
        }
    }
}
