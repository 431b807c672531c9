/*
 * Loads the constant given at construction into Result, so a literal value can be fed to the
 * comparison or branch command that follows.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETPARAM")]
    public class AICommand_GetParameter : AICommandBase
    {
        int _index = 0;
        public AICommand_GetParameter(int index, string label = "")
        {
            _index = index;
            
            Name = "GETPARAM -" + _index;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = _index;
            return reg;
        }
    }
}
