/*
 * Sets Result to 1 when the system recognises TargetID as a valid agent ID, and to 0 otherwise.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("HAS_TARG")]
    public class AICommand_HasTarget : AICommandBase
    {

        public AICommand_HasTarget()
        {
            Name = "HAS_TARG";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = AISystem.Instance.IsValidAgentID(reg.TargetID) ? 1 : 0;
            return reg;
        }
    }
}
