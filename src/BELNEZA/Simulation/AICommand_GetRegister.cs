/*
 * Loads into Result the register whose AIRegisterTypes index was given at construction, read
 * through GetValue, so later comparisons can test any register.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETREGVAL")]
    public class AICommand_GetRegister : AICommandBase
    {
        int _index = 0;
        public AICommand_GetRegister(int index)
        {
            _index = index;
            Name = "GETREGVAL - " + _index;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = reg.GetValue((AIRegisters.AIRegisterTypes)_index);
            return reg;
            
        }
    }
}
