/*
 * Marks the running agent for destruction: it raises a DESTROY event, sets the Destroy flag and
 * records the system's current total tick count in DestroyTick.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("DESTROY")]
    public class AICommand_Destroy : AICommandBase
    {

        public AICommand_Destroy()
        {
            Name = "DESTROY";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.SendEvent(AIEvent.AIEventTypes.DESTROY);
            reg.Destroy = true;
            reg.DestroyTick = AISystem.Instance.TotalTicks;

            return reg;
        }
    }
}
