/*
 * Execute returns the registers unchanged; the command only carries the TARGET_TYPE stat type in
 * its attribute.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("MULTITARG", StatTypes.TARGET_TYPE)]
    public class AICommand_Multitarget : AICommandBase
    {

        public AICommand_Multitarget()
        {
            Name = "MULTITARG";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            return reg;
        }
    }
}
