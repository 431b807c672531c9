/*
 * Relative jump taken when Result is zero, adding the stored offset (i plus commandCount) to PC.
 * Result is cleared afterwards regardless of the outcome.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("JMPZ", AICommandCategory.PARAMETER)]
    public class AICommand_JMPZ : AICommandBase
    {
        public int Index { get; private set; }

        public AICommand_JMPZ(int i, int commandCount = 0)
        {
            Index = i + commandCount;

            Name = "JMPZ - " + Index;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result == 0)
            {
                reg.PC += Index;
            }
            reg.Result = 0;
            return reg;
        }
    }
}
