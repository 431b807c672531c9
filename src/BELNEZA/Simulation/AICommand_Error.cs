/*
 * Executing it does nothing: the registers pass through unchanged, so an ERR entry acts as a no-op
 * step.
 */
using UnityEngine;

namespace BELNEZA.Simulation{
    [AICommands("ERR")]
    public class AICommand_Error : AICommandBase{

        public AICommand_Error()
        {
            Name = "ERR";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            return reg;
        }
    }
}
