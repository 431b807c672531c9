/*
 * Sets the program counter to an absolute position, the constructor's index plus commandCount, and
 * clears Result. JMP adds to PC, whereas this command replaces it.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GOTO", AICommandCategory.PARAMETER)]
    public class AICommand_Goto : AICommandBase
    {
        public int Index { get; private set; }
        int _commandCount;

        public AICommand_Goto(int i, int commandCount = 0)
        {
            Index = i;
            _commandCount = commandCount;
            Name = "GOTO - " + (Index + _commandCount);

            
        }

        public override AIRegisters Execute(AIRegisters reg) {
            reg.PC = Index + _commandCount;
			reg.Result = 0;
            return reg;
        }
    }
}
