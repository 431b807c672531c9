/*
 * Conditional absolute jump taken when Result is zero: PC becomes index plus commandCount. Result
 * is cleared afterwards whether or not the jump was taken.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GOTO_Z", AICommandCategory.PARAMETER)]
    public class AICommand_GotoZ : AICommandBase
    {
        public int Index { get; private set; }
        int _commandCount;

        public AICommand_GotoZ(int i, int commandCount = 0)
        {
            Index = i;
            _commandCount = commandCount;
            Name = "GOTO_Z - " + (Index + _commandCount);


        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result == 0)
            {
                reg.PC = Index + _commandCount;
            }
			reg.Result = 0;
            return reg;
        }
    }
}
