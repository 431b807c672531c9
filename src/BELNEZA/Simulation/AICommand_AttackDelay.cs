/*
 * Holds an agent on this command for a configured number of ticks before its attack starts,
 * counting in AttackStartDelay. Agents that die on attack, are charging or have no registered
 * target pass straight through. Otherwise the count rises by one per run until the target is
 * inactive or dead or the wait runs out; that resets the count and returns SUCCESS.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("ATK_DELAY")]
    public class AICommand_AttackDelay : AICommandBase
    {
        public AICommand_AttackDelay()
        {
            Name = "ATK_DELAY";
        }


        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Data.DieOnAttack == 1)
            {
                reg.Result = AIAgent.SUCCESS;
                return reg;
            }

            AIAgent target = AISystem.Instance.Agents.ContainsKey(reg.TargetID) ? AISystem.Instance.Agents[reg.TargetID] : null;

            if (target == null || reg.Charge == AIAgent.TRUE)
            {
                reg.AttackStartDelay = 0;
                reg.Result = AIAgent.SUCCESS;
                return reg;
            }

            int waitTicks = reg.Data.GetAttackStartWaitTicks();

            reg.AttackStartDelay++;

            bool cancel = !target.Registers.Active ||
                        target.Registers.Health <= 0 ||
                        reg.AttackStartDelay > waitTicks;

            if (cancel)
            {
                reg.AttackStartDelay = 0;
                reg.Result = AIAgent.SUCCESS;
                return reg;
            }

            // Still waiting. With waitTicks 2, runs one and two halt here and run three (count 3)
            // passes.
            reg.Result = AIAgent.FAIL;
            reg.AddInterrupt(AIInterruptSystem.HALT);
            reg.PC -= 1;
            return reg;
        }
    }
}
