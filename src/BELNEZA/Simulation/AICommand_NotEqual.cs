/*
 * Result becomes AIErrh.Err when it equals the constructor's constant and AIErrh.Scs otherwise,
 * the reverse of ISEQUAL, for the conditional jumps to test.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("NOTEQUAL", AICommandCategory.PARAMETER)]
    public class AICommand_NotEqual : AICommandBase
    {
        private int _i;
        public AICommand_NotEqual(int i)
        {

            _i = i;
            Name = "NOTEQUAL " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if(reg.Result == _i)
            {
                reg.Result = AIErrh.Err;
            }else
            {
                reg.Result = AIErrh.Scs;
            }
            return reg;
        }
    }
}
