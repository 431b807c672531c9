/*
 * Raises an event whose type is the constructor's integer cast to AIEventTypes; the cast does not
 * validate, so any integer passes through.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("EVENT", AICommandCategory.EVENT)]
    public class AICommand_Event : AICommandBase
    {
        public int _i;
        public AICommand_Event(int i)
        {

            _i = i;
            Name = "EVENT - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.SendEvent((AIEvent.AIEventTypes)_i);
            return reg;
        }
    }
}
