/*
 * Wait commands driven by the horde chain and projectile timing. WAIT_UNIT sets Result to 1 when
 * one of up to two previous horde agents has a damage order that settles this agent's target, and
 * to 0 otherwise. WAIT_PRJTL adds an interrupt lasting the projectile's travel delay to the
 * current target.
 */
using System;

namespace BELNEZA.Simulation {
    [AICommands("WAIT_UNIT")]
    public class AICommand_WaitOnOtherUnit : AICommandBase {

        private int _layers = 2;

        public AICommand_WaitOnOtherUnit() {
            Name = "WAIT_UNIT";
        }

        public override AIRegisters Execute(AIRegisters reg) {

            AIRegisters layer = reg.PreviousHordeAgent;
            reg.Result = 0;
            // Walks back at most _layers (2) agents along PreviousHordeAgent, stopping early at a
            // missing link or at one with an empty ID.
            for (int i = 0; i < _layers; i++) {
                if (layer == null || String.IsNullOrEmpty(layer.AgentID)) {
                    return reg;
                }
                if (CheckPreviousHordeAgentAttack(reg, layer)) {
                    reg.Result = 1;
                    return reg;
                }

                layer = layer.PreviousHordeAgent;

            }
            return reg;

        }

        /// <summary>
        /// Needs a damage order from prevReg. If both agents aim at the same target, it counts only
        /// once that target's health is zero or less. Otherwise it counts when the order's splash
        /// point lies strictly closer than its diameter, in grid units, to this agent's target.
        /// </summary>
        private bool CheckPreviousHordeAgentAttack(AIRegisters myReg, AIRegisters prevReg) {
            AIDamageOrder d = AISystem.Instance.FindDamageOrder (prevReg.AgentID, String.Empty);
            if (d != null) {


                AIRegisters r = AISystem.Instance.FindRegisterByID (myReg.TargetID);
                if (prevReg.TargetID == myReg.TargetID) {
                    return r != null && r.RegisteredHealth <= 0;
                } else if (r != null && AIMath.GridDistance(r.PosX, r.PosY, r.Size, d.DamageConfig.SplashX , d.DamageConfig.SplashY , r.Data.Size) < AIMath.RangeToGrid(d.DamageConfig.SizeDiameter)) {
                    return true;
                }
            }
            return false;
        }
    }

    [AICommands("WAIT_PRJTL")]
    public class AICommand_WaitProjectile : AICommandBase {
        private int _i;

        public AICommand_WaitProjectile() {
            Name = "WAIT_PRJTL";
        }

        public override AIRegisters Execute(AIRegisters reg) {
            AIAgent agent = reg.GetAIAgent ();
            if (agent != null) {
                // The delay uses the TargetDistance left by targeting and the agent's projectile
                // speed. If there is no agent, no wait is added.
                _i = AIMath.GetDistanceProjectileDelay (reg.TargetDistance, agent.Registers.Data.ProjectileSpeed);
                reg.AddInterrupt (_i);
            }
            return reg;
        }
    }
}
