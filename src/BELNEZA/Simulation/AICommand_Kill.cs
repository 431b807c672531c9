/*
 * Applies a kill to the executing agent through the registers' ApplyKill and returns the same
 * registers.
 */
using UnityEngine;

namespace BELNEZA.Simulation{
    [AICommands("KILL")]
    public class AICommand_Kill : AICommandBase{

        public AICommand_Kill()
        {
            Name = "KILL";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.ApplyKill();
            return reg;
        }
    }
}
