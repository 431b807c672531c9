/*
 * Converts a millisecond amount to ticks at construction with integer division and adds it to
 * Subroutine on each run; e.g. 250 ms at 100 ms per tick adds 2.
 */
using BELNEZA;
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("SET_SUB", AICommandCategory.STAT)]
    public class AICommand_SetSubroutine : AICommandBase
    {
        private int _i;
        public AICommand_SetSubroutine(int i, int msPerTick = AISystem.MILISECONDS_PER_TICK)
        {

            _i = i / msPerTick;
            Name = "SET_SUB - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Subroutine += _i;
            return reg;
        }
    }
}
