/*
 * Waits out the recovery after an attack, counting in AttackEndDelay, then sends ATTACK_END and
 * returns SUCCESS. A charging agent skips the wait: it sends CHARGE_END and ATTACK_COMPLETE and
 * clears Charge. If the target is gone, or its RegisteredHealth is at or below zero during the
 * wait, ATTACK_COMPLETE is sent once, guarded by AttackEndEventSwitch.
 */
using UnityEngine;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("ATK_END")]
    public class AICommand_AttackEnd : AICommandBase
    {
        public AICommand_AttackEnd()
        {
            Name = "ATK_END";
        }


        public override AIRegisters Execute(AIRegisters reg)
        {
            if (reg.Data.DieOnAttack == 1)
            {
                reg.Result = AIAgent.SUCCESS;
                return reg;
            }

            if (reg.Charge == AIAgent.TRUE)
            {
                reg.SendEvent(AIEvent.AIEventTypes.CHARGE_END, null);
                reg.SendEvent(AIEvent.AIEventTypes.ATTACK_COMPLETE, null);

                
                reg.AttackEndDelay = 0;
                reg.Result = AIAgent.SUCCESS;
                reg.Charge = AIAgent.FALSE;
                return reg;
            }

            // A zero count marks the first run of a new wait, so the switch is reset here and this
            // wait may send one ATTACK_COMPLETE again.
            if (reg.AttackEndDelay == 0)
                reg.AttackEndEventSwitch = false;

            AIAgent target = AISystem.Instance.GetAgentFromID(reg.TargetID);

            int waitTicks = reg.Data.GetAttackEndWaitTicks();

            if (target == null || target.Registers.RegisteredHealth <= 0)
            {
                if (!reg.AttackEndEventSwitch)
                {
                    reg.SendEvent(AIEvent.AIEventTypes.ATTACK_COMPLETE, null);// send this event if target dies before end startup delay 
                    reg.AttackEndEventSwitch = true;
                }
            }

            reg.AttackEndDelay++;

            // With waitTicks 2, runs one and two halt and repeat this command; run three sends
            // ATTACK_END and resets the count.
            if (reg.AttackEndDelay <= waitTicks)
            {
                reg.Result = AIAgent.FAIL;
                reg.AddInterrupt(AIInterruptSystem.HALT);
                reg.PC -= 1;
                return reg;
            }

            reg.SendEvent(AIEvent.AIEventTypes.ATTACK_END, null);

            reg.AttackEndDelay = 0;
            reg.Result = AIAgent.SUCCESS;
            return reg;
        }       
    }
}
