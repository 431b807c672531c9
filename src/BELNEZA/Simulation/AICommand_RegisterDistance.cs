/*
 * Stores in TargetDistance the grid distance from the attack origin to the template target, chosen
 * as REG_DAMAGE chooses it. The agent itself is the template for self-origin or non-moving
 * attackers, otherwise the current target is. The origin moves to this slot's first base when
 * SpawnFromBase is set. Both sizes are passed as 0. With no template target, nothing changes.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommands("REG_DISTANCE")]
    public class AICommand_RegisterDistance : AICommandBase
    {
        public AICommand_RegisterDistance()
        {
            Name = "REG_DISTANCE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
            AIRegisters templateTarget = null;
            if (reg.Data.AttackOriginOnSelf == 1 || reg.Data.MoveType == (int)AIAgent.MoveTypes.NOMOVE)
            {
                templateTarget = reg;
            }
            else if (AISystem.Instance.Agents.ContainsKey(reg.TargetID))
            {
                templateTarget = AISystem.Instance.Agents[reg.TargetID].Registers;
            }
            if (templateTarget == null)
            {
                return reg;
            }

			int originX = reg.PosX;
			int originY = reg.PosY;
			if(reg.Data.SpawnFromBase == 1){
				foreach(AIAgent a in AISystem.Instance.Agents.Values){
                    if (a.Registers.Objective == (int)AIAgent.Objectives.OBJ_BASE && reg.Slot == a.Registers.Slot){
						originX = a.Registers.PosX;
						originY = a.Registers.PosY;
						break;
					}
				}
			}
			reg.TargetDistance = AIMath.GridDistance(originX, originY, 0, templateTarget.PosX, templateTarget.PosY, 0);
            return reg;
        }
    }
}
