/*
 * Passes the constructor's integer to the registers' AddInterrupt, leaving PC and Result
 * untouched.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("INT")]
    public class AICommand_Interrupt : AICommandBase
    {
        private int _i;
        public AICommand_Interrupt(int i)
        {

            _i = i;
            Name = "INT - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.AddInterrupt(_i);
            return reg;
        }
    }
}
