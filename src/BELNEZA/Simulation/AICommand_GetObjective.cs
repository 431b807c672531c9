/*
 * Asks the system for the closest objective to this agent and stores its ID and distance as the
 * current target, setting Result to 0. Later movement and range commands read these registers.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("GETOBJ")]
    public class AICommand_GetObjective : AICommandBase
    {
        public AICommand_GetObjective()
        {
            Name = "GETOBJ";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            int distance = int.MaxValue;
            string targetID = string.Empty;
            AISystem.Instance.GetClosestObjectiveAndDistance(reg, out targetID, out distance);
            reg.TargetID = targetID;
            reg.TargetDistance = distance;
            reg.Result = 0;
            return reg;
        }
    }
}
