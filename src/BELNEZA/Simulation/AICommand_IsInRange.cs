/*
 * Checks whether the current target lies within a given range. The range is converted to grid
 * units and compared with the stored target distance minus both agents' radii. Result starts as
 * AIErrh.Err and becomes AIErrh.Scs only when a target ID is set and that edge distance is within
 * range. A target missing from the agent table has no radius subtracted.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("INRANGE", StatTypes.ATTACK_RANGE)]
	
    public class AICommand_IsInRange : AICommandBase
    {
        private int _i;

        public AICommand_IsInRange(int i)
        {
            _i = i;
            Name = "INRANGE - " + _i;
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            reg.Result = AIErrh.Err;
            if (reg.TargetID != string.Empty)
            {
                //are they close enough
                int gridRange = AIMath.RangeToGrid(_i);
                int adjustedDistance = reg.TargetDistance;
                adjustedDistance -= reg.GetRadius();
                AIAgent targetAgent = AISystem.Instance.Agents.ContainsKey(reg.TargetID) ? AISystem.Instance.Agents[reg.TargetID] : null;
				if (targetAgent != null)
					{
						adjustedDistance -= targetAgent.Registers.GetRadius();
					}
				if (adjustedDistance <= gridRange)
                {
                    reg.Result = AIErrh.Scs;
                }
            }

            return reg;
        }
    }
}
