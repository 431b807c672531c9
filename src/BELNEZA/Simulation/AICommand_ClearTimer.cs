/*
 * Zeroes the Timer register, which COUNT_TIMER advances by one per run and CHECK_TIMER compares
 * with its threshold.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CLEAR_TIMER")]
    public class AICommand_ClearTimer : AICommandBase
    {
        public AICommand_ClearTimer()
        {
            Name = "CLEAR_TIMER";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Timer = 0;
            return reg;
        }
    }
}
