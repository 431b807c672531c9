/*
 * Tests whether Result is strictly less than the constructor's constant, overwriting Result with
 * AIErrh.Scs if so and AIErrh.Err otherwise; an equal value fails.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("ISLT", AICommandCategory.PARAMETER)]
    public class AICommand_IsLT : AICommandBase
    {
        private int _i;
        public AICommand_IsLT(int i, string label = "")
        {
            _i = i;
            Name = "ISLT - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result < _i)
            {
                reg.Result = AIErrh.Scs;
            }
            else
            {
                reg.Result = AIErrh.Err;
            }
            return reg;
        }
    }
}
