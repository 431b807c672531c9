/*
 * Carries out an attack: it chooses whom to hit, builds AIDamageOrder objects and queues them on
 * the simulation system as DamageAISystemCommand entries stamped with the current tick. Execute
 * picks a template target (the attacker itself for self-origin or non-moving attackers, otherwise
 * the current target) and builds the main order. It gathers extra targets into the reused targets
 * list and the MultiTargetIDs register, then queues either one order per extra target or one order
 * naming them as secondary IDs. Every CreateDamageOrder call updates Combo. Afterwards it raises
 * an attack event, stops movement and may set the attacker to die.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BELNEZA.Simulation
{
    [AICommands("REG_DAMAGE")]
    public class AICommand_RegisterDamage : AICommandBase
    {
        /// <summary>
        /// Reused across calls and cleared at the start of each attack, so it only ever holds the
        /// targets of the attack being executed.
        /// </summary>
        List<AIRegisters> targets = new List<AIRegisters>();
        public AICommand_RegisterDamage()
        {
            Name = "REG_DAMAGE";
        }

        public override AIRegisters Execute(AIRegisters reg)
        {
			// An inactive agent does not attack: nothing is queued and no register changes.
			if(!reg.Active){
				return reg;
			}
            AIRegisters templateTarget = null;
            if (reg.Data.AttackOriginOnSelf == 1 || reg.Data.MoveType == (int)AIAgent.MoveTypes.NOMOVE)
            {
                templateTarget = reg;
            }
            else if (AISystem.Instance.Agents.ContainsKey(reg.TargetID))
			{
				templateTarget = AISystem.Instance.Agents[reg.TargetID].Registers;
            }
            // With no template target there is no attack, and the registers return untouched.
            if (templateTarget == null)
            {
                return reg;
            }

            // The main order is built before the target search and already updates Combo and
            // LastTargetID.
            AIDamageOrder order = CreateDamageOrder(reg, templateTarget);
            
            reg.AttackStartDelay = 0;
            reg.AttackEndDelay = 0;
            targets.Clear();
            //damage multiple targets
			//no targets was specified, so target all anyone in range
            if (reg.Data.TargetCount == 0)
            {
                List<AIRegisters> pool = null;
                // TargetCount 0 hits every agent in the pool that is in effective range. SELF
                // pools both teams, FRIENDLY uses the attacker's own team, and any other value
                // uses the team of slot SLOT_1 - Slot.
                if (reg.Data.TargetFriendly == (int)AIAgent.TargetFriendly.SELF)
                {
                    pool = new List<AIRegisters>();
                    pool.AddRange(AISystem.Instance.GetAllRegistersByTeam((int)AIAgent.TeamIndices.TEAM_BLUE));
                    pool.AddRange(AISystem.Instance.GetAllRegistersByTeam((int)AIAgent.TeamIndices.TEAM_RED));
                }
                else if (reg.Data.TargetFriendly == (int)AIAgent.TargetFriendly.FRIENDLY)
                {
                    pool = AISystem.Instance.GetAllRegistersByTeam(AISystem.SlotToTeam(reg.Slot));
                }
                else
                {
                    pool = AISystem.Instance.GetAllRegistersByTeam(AISystem.SlotToTeam((int)AIAgent.TeamSlot.SLOT_1 - reg.Slot));
                }

                for (int i = 0; i < pool.Count; i++)
                {
                    if (!InEffectiveRange(reg, pool[i]))
                    {
                        continue;
                    }

                    
                    // AddRegisterToLists ignores registers already collected, so a register
                    // appearing twice in the pool is hit once.
                    AddRegisterToLists(pool[i], targets, reg.MultiTargetIDs);
                }
            }
            else if(reg.Data.TargetCount > 1)
            {

                //first one is always the main target
                AddRegisterToLists(templateTarget, targets, reg.MultiTargetIDs);

                //second one is closest valid in range target
                if (reg.Data.DamageFieldOfView == 0)
                {
                    // The closest query skips agents already in MultiTargetIDs, so each pass can
                    // add the next closest one.
                    for (int i = 0; i < reg.Data.TargetCount - 1; i++)
                    {
                        string ID_0;
                        int dist_0;
                        // A pass that finds nothing, finds the main target or finds an agent out
                        // of range adds nothing, so fewer than TargetCount - 1 extras may result.
                        AIRegisters closestInRange = AISystem.Instance.GetClosestTargetAndDistance(reg, out ID_0, out dist_0);
                        if (closestInRange != null && closestInRange.AgentID != templateTarget.AgentID && InEffectiveRange(reg, closestInRange))
                        {
                            AddRegisterToLists(closestInRange, targets, reg.MultiTargetIDs);
                        }
                    }
                }else{
                    //check FOV
                    List<AIRegisters> targetPool = AISystem.Instance.GetAllRegistersByTeam(AISystem.SlotToTeam((int)AIAgent.TeamSlot.SLOT_1 - reg.Slot));
                    for (int i = 0; i < targetPool.Count; i++)
                    {
                        if(targetPool[i] == templateTarget)
                        {
                            continue;
                        }
                        if(InEffectiveRange(reg, targetPool[i]) && InFOV(reg, templateTarget, targetPool[i]))
                        {
                            AddRegisterToLists(targetPool[i], targets, reg.MultiTargetIDs);
                            // The main target was added first and counts here, so with TargetCount
                            // 3 the search stops at the main target plus two others.
                            if(targets.Count >= reg.Data.TargetCount)
                            {
                                break;
                            }
                        }
                    }
                }
                // The main target is removed again because the main order covers it, leaving only
                // secondary targets in both lists.
                RemoveRegisterFromLists(templateTarget, targets, reg.MultiTargetIDs);
            }

			//make a damage aisystem instance for each damaged target
			if(reg.Data.SeparateDamageOrders == 1)
            {
                // TargetCount 1 or below 0 collects no extras, so this loop does nothing in that
                // case.
                for (int i = 0; i < targets.Count; i++)
                {
                    // The main order already advanced the combo for this attack.
                    reg.Combo--;
                    AIDamageOrder orderC = CreateDamageOrder(reg, targets[i]);
                    if (reg.Data.DivideDamageForTargets == 1)
                    {
                        // With DivideDamageForTargets set, each order's TargetCount grows by the
                        // number of extra targets, e.g. by 3 for three extras.
                        orderC.TargetCount += targets.Count;
                    }
                    DamageAISystemCommand command = new DamageAISystemCommand(orderC, AISystem.Instance.TotalTicks, AISystem.Instance);

                    AISystem.Instance.AddAISystemCommand(command);
                }
                //must be last since TargetCount is referenced above
                if (reg.Data.DivideDamageForTargets == 1)
                {
                    order.TargetCount += targets.Count;
                }
            }
            else
			{

				//single instance damageorder with multiple damage running off of it
				order.SecondaryTargetIDs.Clear();
                // The single order carries every collected ID as a secondary target; with
                // DivideDamageForTargets, the number of those IDs is added to its TargetCount.
                order.SecondaryTargetIDs.AddRange(reg.MultiTargetIDs);
                if (reg.Data.DivideDamageForTargets == 1)
                {
                    order.TargetCount += order.SecondaryTargetIDs.Count;
                }
                DamageAISystemCommand command = new DamageAISystemCommand(order, AISystem.Instance.TotalTicks, AISystem.Instance);

                AISystem.Instance.AddAISystemCommand(command);
            }
            
            //charge: we use attack animation on each -tick so no event for charge_first
            if(reg.Charge == 1)
            {
                reg.SendEvent(AIEvent.AIEventTypes.CHARGE_HIT);
            }else{
                reg.SendEvent(AIEvent.AIEventTypes.ATTACK);
            }
            if(reg.AIState == (int)AIAgent.AIStates.ATTACK_MOVE)
            {
                reg.SetAIState((int)AIAgent.AIStates.ATTACK);
            }
            // The timer and movement are zeroed so the attacker stands still after striking.
            reg.Timer = 0;
            reg.MoveX = 0;
            reg.MoveY = 0;

            if(reg.Data.DieOnAttack == 1)
            {
                // A die-on-attack agent schedules an interrupt from the order's attack and
                // projectile ticks, and at once becomes non-interactable with zero health.
                reg.AddInterrupt(order.AttackSpeedTick + order.ProjectileTick);
                reg.Interactable = false;
                reg.RegisteredHealth = 0;
                reg.Health = 0;
            }

            reg.AttackFrame = true;
            return reg;
        }

        /// <summary>
        /// Adds a register and its AgentID together so the two lists stay aligned. A register
        /// already present is ignored, which keeps duplicates out of both lists.
        /// </summary>
        public void AddRegisterToLists(AIRegisters reg, List<AIRegisters> registers,
            List<string> ids)
        {
            if (registers.Contains(reg))
            {
                return;
            }
            registers.Add(reg);
            ids.Add(reg.AgentID);
        }

        /// <summary>
        /// Removes the register and one occurrence of its AgentID, doing nothing if the register is
        /// absent, so the two lists stay aligned.
        /// </summary>
        public void RemoveRegisterFromLists(AIRegisters reg, List<AIRegisters> registers,
            List<string> ids)
        {
            if (!registers.Contains(reg))
            {
                return;
            }
            registers.Remove(reg);
            ids.Remove(reg.AgentID);
        }


        /// <summary>
        /// Builds one damage order from reg toward target. It computes the delay before the hit, a
        /// predicted landing point when ProjectileSpeed is positive, and the travel time. It then
        /// updates the combo and raises DAMAGE_ORDER before filling in the destination and splash
        /// position.
        /// </summary>
        public AIDamageOrder CreateDamageOrder(AIRegisters reg, AIRegisters target)
        {
            AIRegisters origin = reg;
            
            //predict target
            bool predict = reg.Data.ProjectileSpeed > 0;


            //ticks till projectile hits
            int delayTicks = AIMath.IntDivide(reg.Data.GetAttackStartWaitTicks(), reg.GetProgramSpeed());

			//if its a charge hit: just make projectiledelay 1
			if(reg.Charge == 1){
			   delayTicks = 1;
			}
			
            //add up the max wait time
            if(reg.Data.MoveType == (int)AIAgent.MoveTypes.NOMOVE){
                delayTicks += AIMath.MilisecondsToTicks(reg.Data.SpellTime);
            }

            //store destinations for inputted skillshot
            int destX = 0;
            int destY = 0;

            //storage for calculations below
            int _t = 0;
            if (predict)
            {
                //get end X, Y, and time dealt
                AIMath.PredictProjectileTargetCoordinate(reg.PosX, reg.PosY, target.PosX, target.PosY, target.MoveX, target.MoveY,
                    delayTicks, reg.Data.ProjectileSpeed, out _t, out destX, out destY);
            }
            else
            {
                //its static, just set it to the target stationary position
                destX = target.PosX;
                destY = target.PosY;
            }
            
            //if its a wave, get real distance and predict wave time
            if(reg.Data.DistanceYOnly == 1)
            {
                int teamSlot = AISystem.SlotToTeam(reg.Slot);
                // Measured from the point at the target's X on a map edge (Y 0 or SIM_HEIGHT), so
                // only the Y gap counts.
                reg.TargetDistance = AIMath.GridDistance(target.PosX, teamSlot == (int)AIAgent.TeamSlot.SLOT_0 ? 0 : AIWorld.SIM_HEIGHT, 0, target.PosX, target.PosY, 0);
                _t = AIMath.GetDistanceProjectileDelay(reg.TargetDistance, reg.Data.ProjectileSpeed);
            }
            else if(reg.Data.SpawnFromBase == 1)
            {
                // The projectile starts from the first base objective found for this agent's slot;
                // if none exists, the origin stays the attacker itself.
                foreach (AIAgent a in AISystem.Instance.Agents.Values)
                {
                    if (a.Registers.Objective == (int)AIAgent.Objectives.OBJ_BASE && reg.Slot == a.Registers.Slot)
                    {
                        origin = a.Registers;
                        break;
                    }
                }
                reg.TargetDistance = AIMath.GridDistance(origin.PosX, origin.PosY, 0, target.PosX, target.PosY, 0);
                // A charge hit gets zero travel time.
                _t = reg.Charge == 1 ? 0 : AIMath.GetDistanceProjectileDelay(reg.TargetDistance, reg.Data.ProjectileSpeed);
            }

            //handle combos
            if(reg.TargetID != reg.LastTargetID)
            {
                reg.Combo = 0;
            }else{
                ++reg.Combo;
            }
            reg.LastTargetID = reg.TargetID;
            

            AIDamageOrder order = new AIDamageOrder(reg, target, delayTicks, _t, false);
            
            //raise innate skill event before projectile smashes in: Damageorder before event raised
            reg.SendEvent(AIEvent.AIEventTypes.DAMAGE_ORDER, order);

            if (predict)
            {
                order.ProjectileDestinationX = destX;
                order.ProjectileDestinationY = destY;
            }

            // For a target with MoveType 0 and a splash diameter, the splash point is placed where
            // the path from the attacker to the destination meets the target's size.
            if (target.Data.MoveType == 0 && order.DamageConfig.SizeDiameter > 0)
            {
                int rIX, rIY;
                AIMath.GetProjectileRadiusIntersect(reg.PosX, reg.PosY, destX, destY, target.Size, out rIX, out rIY);
                order.DamageConfig.SetSplashPosition(rIX, rIY);
            }
            return order;
        }

        /// <summary>
        /// Returns true when CanTarget allows the target and its GridDistance, including both
        /// sizes, is within the source's effective damage range converted to grid units. With a
        /// null target, the closest target is used instead, with both radii subtracted from its
        /// distance.
        /// </summary>
        public bool InEffectiveRange(AIRegisters source, AIRegisters target)
        {
            if (!AISystem.CanTarget(source, target))
            {
                return false;
            }

            int distanceInt = int.MaxValue;
            if (target == null)
            {
                string ID0 = string.Empty;
                target = AISystem.Instance.GetClosestTargetAndDistance(source, out ID0, out distanceInt);
                if (target == null)
                {
                    return false;
                }

                distanceInt -= target.GetRadius();
                distanceInt -= source.GetRadius();
            }
            else
            {
                distanceInt = AIMath.GridDistance(source.PosX, source.PosY, source.Size, target.PosX, target.PosY, target.Size);
            }

            int effectiveRange = source.GetEffectiveDamageRange();
            effectiveRange = AIMath.RangeToGrid(effectiveRange);
            return distanceInt <= effectiveRange;
        }

        /// <summary>
        /// Compares the dot of the unit directions with the cosine of the field of view; an
        /// overlapping position normalises a zero vector.
        /// </summary>
        public bool InFOV(AIRegisters source, AIRegisters mainTarget, AIRegisters check)
        {
            FIntVector2 mainDir = new FIntVector2();
            mainDir.X = (FInt)(mainTarget.PosX - source.PosX);
            mainDir.Y = (FInt)(mainTarget.PosY - source.PosY);
            mainDir.Normalize();
            FIntVector2 checkDir = new FIntVector2();
            checkDir.X = (FInt)(check.PosX - source.PosX);
            checkDir.Y = (FInt)(check.PosY - source.PosY);
            checkDir.Normalize();

            FInt dot = FIntVector2.Dot(checkDir, mainDir);
            // E.g. DamageFieldOfView 60 gives cos 60° = 0.5, so agents up to 60 degrees either
            // side of the main target's direction pass.
            FInt fov = FInt.Create(Math.Cos(Math.PI * source.Data.DamageFieldOfView / 180));
            return dot.RawValue >= (fov).RawValue;
        }
    }
}
