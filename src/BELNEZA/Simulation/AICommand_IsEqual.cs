/*
 * Compares Result with the constant given at construction and replaces Result with AIErrh.Scs on a
 * match or AIErrh.Err otherwise, for the conditional jumps that follow.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("ISEQUAL", AICommandCategory.PARAMETER)]
    public class AICommand_IsEqual : AICommandBase
    {
        private int _i;
        public AICommand_IsEqual(int i, string label = "")
        {
            _i = i;
            

            Name = "ISEQUAL " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Result == _i)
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
