/*
 * Relative jump: adds i plus commandCount to PC and clears Result. The sum is fixed at
 * construction, so i 3 with commandCount 2 always advances PC by 5.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("JMP", AICommandCategory.PARAMETER)]
    public class AICommand_JMP : AICommandBase
    {
        public int Index { get; private set; }

        public AICommand_JMP(int i, int commandCount = 0)
        {
            Index = i + commandCount;
            Name = "JMP - " + Index;
        }

        public override AIRegisters Execute(AIRegisters reg){
            reg.PC += Index;
			reg.Result = 0;
            return reg;
        }
    }
}
