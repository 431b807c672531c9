/*
 * Relative conditional jump: when Result is non-zero, PC advances by the offset fixed at
 * construction (i plus commandCount). Result is then cleared either way.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("JMPNZ", AICommandCategory.PARAMETER)]
    public class AICommand_JMPNZ : AICommandBase
    {
        public int Index { get; private set; }

        public AICommand_JMPNZ(int i, int commandCount = 0)
        {
            Index = i + commandCount;

            Name = "JMPNZ " + Index;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result != 0)
            {
                reg.PC += Index;
            }
            reg.Result = 0;
            
            return reg;
        }
    }
}
