/*
 * Tests whether the Timer register has reached a threshold fixed at construction, setting Result
 * to TRUE or FALSE.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("CHECK_TIMER", AICommandCategory.STAT)]
    public class AICommand_CheckTimer : AICommandBase
    {
        int _i;

        public AICommand_CheckTimer(int i, int msPerTick = AISystem.MILISECONDS_PER_TICK)
        {
            // Milliseconds become ticks by integer division: 1000 ms at 33 ms per tick gives 30,
            // and a msPerTick of 0 throws.
            _i = i / msPerTick;
            Name = "CHECK_TIMER - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = reg.Timer >= _i ? AIAgent.TRUE : AIAgent.FALSE;
            return reg;
        }
    }
}
