/*
 * Restarts the agent's command program: it adds interrupt 1 and sets PC back to 0. ToString
 * returns the command's name.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    public class AICommand_ResetProgram : AICommandBase
    {

        public AICommand_ResetProgram()
        {
            Name = "RESET_PROG";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.AddInterrupt(1);
            reg.PC = 0;
            return reg;
        }

        public override string ToString()
        {
            return string.Format(Name);
        }
    }
}
