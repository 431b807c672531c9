/*
 * Flies the agent itself at its target as a projectile. The first run caches the target's
 * registers, sends ATTACK, makes the agent non-interactable and queues a damage order delayed by
 * windup plus flight time. Later runs halt through the windup and send SELF_PROJECTILE once. They
 * then step ProjectileSpeed units toward the target each tick until one step would reach it. State
 * is kept in fields on the command instance between runs.
 */
using UnityEngine;
using System;

namespace BELNEZA.Simulation
{
    [AICommandsAttribute("ATK_MOVE")]
    public class AICommand_AttackMove : AICommandBase
    {
        /// <summary>
        /// _i counts windup ticks and _windup is their total. _state is 0 before the attack, 1
        /// during windup and 2 in flight.
        /// </summary>
        int _i = 0;
        int _windup = 0;
        int _state = 0;
        AIRegisters _treg = null;
        private const int TARGET_BONE_FACTOR = 2;

        public AICommand_AttackMove()
        {
            Name = "ATK_MOVE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {

            // The target registers are cached on the first run of an attack and cleared when
            // that attack completes.
            if (_treg == null)
            {
                if(reg.AgentID == reg.TargetID )
                {
                    reg.Result = AIAgent.SUCCESS;
                    return reg;
                }
                AIAgent t = AISystem.Instance.Agents.ContainsKey(reg.TargetID) ? AISystem.Instance.Agents[reg.TargetID] : null;
                // A missing target leaves Result untouched and caches nothing, so the next run
                // looks the target up again.
                if (t == null) return reg;
                _treg = t.Registers;
            }


            int dx = _treg.PosX - reg.PosX;
            int dy = _treg.PosY - reg.PosY;
            int dist = (int)Math.Sqrt(dx * dx + dy * dy);

            int projectileSpeed = reg.Data.ProjectileSpeed;

            reg.CurrentGridSpeed = projectileSpeed;
                     
            int gridDist = AIMath.GridDistance(dx, dy, 0, _treg.Size / TARGET_BONE_FACTOR);

            if (_state == 0)
            {
                _state = 1;
                _windup = AIMath.MilisecondsToTicks(reg.Data.WindupTime);
                reg.Interactable = false;


                reg.SendEvent(AIEvent.AIEventTypes.ATTACK, null);


                int delay = AIMath.GetDistanceProjectileDelay(gridDist, projectileSpeed);

                AIDamageOrder order = new AIDamageOrder(reg, _treg, _windup + delay, 0, false, 0);
                DamageAISystemCommand command = new DamageAISystemCommand(order, AISystem.Instance.TotalTicks, AISystem.Instance, null, null);
                AISystem.Instance.AddAISystemCommand(command);
            }
            // _i runs from 0 to _windup inclusive, so a windup of 3 ticks halts four runs before
            // flight begins.
            if (_i <= _windup)
            {
                _i++;
                reg.AddInterrupt(AIInterruptSystem.HALT);
                reg.PC -= 1;
                return reg;
            }

            if (_state == 1)
            {
                reg.SendEvent(AIEvent.AIEventTypes.SELF_PROJECTILE, null);
                _state = 2;
            }

            
            // Arrival: once the remaining grid distance fits in one step, the attack ends and all
            // per-attack fields are cleared for the next attack.
            if (gridDist <= projectileSpeed)
            {
                reg.Result = AIAgent.SUCCESS;
                _state = 0;
                _i = 0;
                _treg = null;
                reg.SendEvent(AIEvent.AIEventTypes.ATTACK_COMPLETE, null);
                return reg;
            }
            else
            {
                // The step is the direction scaled to speed with integer division: dx 30, dy 40,
                // dist 50 and speed 10 give a step of (6, 8).
                int incX = dx * projectileSpeed;
                int incY = dy * projectileSpeed;
                if (dist > 0)
                {
                    incX /= dist;
                    incY /= dist;
                }

                reg.PosX += incX;
                reg.PosY += incY;


                reg.AddInterrupt(AIInterruptSystem.HALT);
                reg.PC -= 1;
            }

            
            return reg;
        }
    }
}
