/*
 * Conditional absolute jump: when Result is non-zero, PC is set to index plus commandCount. Either
 * way, Result is then cleared, so the next test starts from zero.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GOTONZ", AICommandCategory.PARAMETER)]
    public class AICommand_GotoNZ : AICommandBase
    {
        public int Index { get; private set; }
        int _commandCount;

        public AICommand_GotoNZ(int i, int commandCount = 0)
        {
            Index = i;
            _commandCount = commandCount;
            Name = "GOTONZ - " + (Index + _commandCount);


        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result != 0)
            {
                reg.PC = Index + _commandCount;
            }
			reg.Result = 0;
            return reg;
        }
    }
}
