/*
 * Picks the target an AI agent's registers point at each time the command runs. Self-targeting
 * movers target themselves at distance zero. Otherwise the last target is kept if it is still
 * valid, then the current target, and only after that is the closest target searched for through
 * AISystem. A found target can still be deferred when the previous horde agent is on its attack
 * frame or has already brought it to zero health: the command adds an interrupt and steps the
 * program counter back.
 */
using System;
using System.Collections.Generic;

namespace BELNEZA.Simulation {

    [AICommands("TARG", StatTypes.TARGET_TYPE)]
    public class AICommand_Target : AICommandBase {

        public AICommand_Target() {
            Name = "TARG";
        }

        /// <summary>
        /// Accepts a target only if it is active, ready and has health left, and its edge-to-edge
        /// grid distance (centre distance minus both radii) is within the agent's range converted
        /// to grid units. On success the measured distance goes out through dist; otherwise dist is
        /// left untouched.
        /// </summary>
        private bool CheckToKeepTarget(AIRegisters reg, string targetID, ref int dist) {
            AIAgent target = AISystem.Instance.Agents[targetID];
            if (target.Registers.Active && target.Registers.Ready && target.Registers.RegisteredHealth > 0) {
                int gridDist = AIMath.RangeToGrid (reg.Data.Range);
                int targetDist = reg.TargetDistance;
                targetDist -= reg.GetRadius();
                targetDist -= target.Registers.GetRadius();
                // The cached TargetDistance can only reject, never accept. A different target, an
                // unknown (MaxValue) distance, or a cached value already in range all lead to a
                // fresh measurement. Example: range 3 grid, cached 10, radii 1 and 1 gives 8, so
                // the same target is dropped without measuring again.
                if (targetID != reg.TargetID || reg.TargetDistance == Int32.MaxValue || targetDist <= gridDist) {
                    targetDist = AISystem.Instance.AgentGridDistance (reg, target.Registers);
                    targetDist -= reg.GetRadius();
                    targetDist -= target.Registers.GetRadius();
                    if (targetDist <= gridDist) {
                        dist = targetDist;
                        return true;
                    }
                }

            }
            return false;
        }

        #region Overrides

        public override AIRegisters Execute(AIRegisters reg) {
            string storedTarget = String.Empty;
            int storedDist = Int32.MaxValue;

            // multi target IDs:
            reg.MultiTargetIDs = new List<string> (); 
            AIAgent myAgent = reg.GetAIAgent ();

            //do nothing for self targetters
            if (reg.Data.MoveType == MovementTypes.TARGET_ORIGIN || (reg.Data.MoveType == MovementTypes.TARGET && reg.Data.AttackOriginOnSelf == 1)) {
                // Self-targeting agents (TARGET_ORIGIN movement, or TARGET movement with
                // AttackOriginOnSelf set to 1) point at their own ID at distance zero. They skip
                // every later step, including the new-target reset.
                reg.TargetID = reg.AgentID;
                reg.TargetDistance = 0;
                return reg;
            }

            // clear target at the start
            if (reg.NewTargetFlag) {
                // A pending new-target request is consumed here: ClearTarget runs once and the
                // flag is reset, so later runs don't clear again.
                reg.ClearTarget ();
                reg.NewTargetFlag = false;
            }

            //and keep the last target if possible
            if (!String.IsNullOrEmpty(reg.LastTargetID) && AISystem.Instance.Agents.ContainsKey(reg.LastTargetID) && CheckToKeepTarget(reg, reg.LastTargetID, ref storedDist)) {
                // The last target takes priority over the current one. ContainsKey is checked
                // first because CheckToKeepTarget indexes Agents directly. Result is set to 1 only
                // on this path.
                reg.TargetID = reg.LastTargetID;
                reg.TargetDistance = storedDist;
                reg.Result = 1;
                return reg;
            }

            //see if the current target can still be kept
            if (!String.IsNullOrEmpty(reg.TargetID) && AISystem.Instance.Agents.ContainsKey(reg.TargetID)) {
                //if = keep the target!
                if (CheckToKeepTarget(reg, reg.TargetID, ref storedDist)) {
                    // The current target is still valid, so only its distance is refreshed;
                    // TargetID and Result stay as they were.
                    reg.TargetDistance = storedDist;
                    //assign new distance
                    return reg;
                }
                //no longer in range or not there anymore, reset the target
                else {
                    // Empty ID plus MaxValue distance is the no-target state, the same one the
                    // search below starts from.
                    reg.TargetID = String.Empty;
                    reg.TargetDistance = Int32.MaxValue;
                }
            }

            //find a target
            storedTarget = String.Empty;
            storedDist = Int32.MaxValue;
            // The registers are reset before the search, so if GetClosestTargetAndDistance finds
            // nothing they stay at empty and MaxValue.
            reg.TargetID = storedTarget;
            reg.TargetDistance = storedDist;


            AISystem.Instance.GetClosestTargetAndDistance(reg, out storedTarget, out storedDist);

            //assign
            if (storedTarget != String.Empty) {
                reg.TargetID = storedTarget;
                reg.TargetDistance = storedDist;
            }

            //previoushordeagent check + interrupt!
            if (reg.Data.ScanPreviousHordeAgentAttack == 1) {
                // Deferral needs ScanPreviousHordeAgentAttack set to 1 and an active previous
                // horde agent. That agent must be on its attack frame, or share this target while
                // the target's registered health is zero or less.
                if (reg.PreviousHordeAgent != null && reg.PreviousHordeAgent.Active) {
                    AIRegisters r = AISystem.Instance.FindRegisterByID (reg.TargetID);
                    if (r != null) {
                        if (reg.PreviousHordeAgent.AttackFrame || (reg.PreviousHordeAgent.TargetID == reg.TargetID && r.RegisteredHealth <= 0)) {
                            reg.AddInterrupt (1);
                            // AddInterrupt(1) waits, and stepping PC back by one brings execution
                            // to this command again, so the target is chosen anew after the wait.
                            reg.PC--;
                            return reg;

                        }  
                    }
                }
            }


            return reg;
        }

        #endregion

        public string[] FilterTargetsInRange(AIRegisters source, List<AIRegisters> registers) {
            List<string> list = new List<string> ();
            for (int i = 0; i < registers.Count; i ++) {
                int dist = AIMath.GridDistance(source.PosX, source.PosY, source.Size, registers[i].PosX, registers[i].PosY, registers[i].Size);

            }
            return list.ToArray ();

        }
    }
}
