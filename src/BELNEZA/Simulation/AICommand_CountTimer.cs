/*
 * Advances the Timer register by one on every run; CHECK_TIMER compares the total and CLEAR_TIMER
 * resets it to zero.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("COUNT_TIMER")]
    public class AICommand_CountTimer : AICommandBase
    {
        int _lastUpdate = 0;

        public AICommand_CountTimer()
        {
            Name = "COUNT_TIMER";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Timer += 1;
            return reg;
        }
    }
}
