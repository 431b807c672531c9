/*
 * Holds all per-agent state for an integer, tick-counted simulation: identity, position and
 * motion, health and shield, status counters, program registers and flags. Damage runs in two
 * passes: RegisterDamage and RegisterKill update the Registered* tallies and keep the earliest
 * killer, while ApplyDamage and ApplyKill change the real Health and Shield and switch the agent
 * into its DEATH program; ExecutePassives brings the two back in line if they drift apart. Set*
 * methods start status effects and Count* methods step them down one call at a time, posting end
 * events through SendEvent. Transformations snapshot the registers with Clone and restore them
 * with Copy; much of the class reads or writes the AISystem and AIWorld singletons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Keystone;
using System;

namespace BELNEZA.Simulation
{
	[System.Serializable]
	public class AIRegisters : IKDTreeItem<AIRegisters>
	{
		public enum AttackTypes
		{
			NONE,
			MELEE,
			RANGED
		}

		public enum AIRegisterTypes
		{
			SLOT,
			CHARGE
		}

		// Identification
		public string AgentID { get; set; }
		/// <summary>
		/// Copied by Clone but not by Copy, so a transformation revert leaves the current value in
		/// place.
		/// </summary>
		public int AgentIndex { get; set; }
		public string PreviousHordeAgentID { get; set; }
		/// <summary>
		/// Resolved through AISystem on every read from the stored ID, so it is never serialized
		/// and reflects the live agent table.
		/// </summary>
		[JsonIgnore]
		public AIRegisters PreviousHordeAgent
		{
			get
			{
				return AISystem.Instance.GetAgentRegFromID(this.PreviousHordeAgentID);
			}
			set{}
		}
		public string KillAgentID { get; set; }
		/// <summary>
		/// Zero means no kill is pending; otherwise it is the tick at which a kill was registered
		/// or applied.
		/// </summary>
		public int KillFrame { get; set; }
		// Spawn
		public int SpawnTick { get; set; }
		public int LastTick { get; set; }
		// Result
		[NonSerialized]
		[JsonIgnore]
		private AIEvent.AIEventTypes _lastEvent;
		public int Slot { get; set; }
		public int Result { get; set; }
		public int Objective { get; set; }
		public System.Collections.Generic.List<string> MultiTargetIDs { get; set; }
		public string TargetID { get; set; }
		public string LastTargetID { get; set; }
		public int TargetDistance { get; set; }
		public string ClosestID { get; set; }
		public string LastDamagerID { get; set; }
		public int Health { get; set; }
		/// <summary>
		/// Predicted health after damage registered by RegisterDamage; it can run ahead of Health,
		/// and ExecutePassives resyncs it.
		/// </summary>
		public int RegisteredHealth { get; set; }
		public int Shield { get; set; }
		/// <summary>
		/// Predicted shield after registered damage, kept apart from Shield in the same way as
		/// RegisteredHealth.
		/// </summary>
		public int RegisteredShield { get; set; }
		public int PosX { get; set; }
		public int PosY { get; set; }
		public int MoveX { get; set; }
		public int MoveY { get; set; }
		public int KnockbackX { get; set; }
		public int KnockbackY { get; set; }
		public int OverlapX { get; set; }
		public int OverlapY { get; set; }
		public int RiverJumpY { get; set; }
		public int RiverSkipCount { get; set; }
		public int Decay { get; set; }
		public int Interrupt { get; set; }
		/// <summary>
		/// Leftover program speed carried out of CountInterrupt when Interrupt drops below zero;
		/// AddInterrupt spends it 100 at a time.
		/// </summary>
		public int InterruptOverflow { get; set; }

		// Status
		public int StunCount { get; set; }
		public int FreezeCount { get; set; }
		public int ImmuneCount { get; set; }
		public int KnockbackCount { get; set; }
		public int BoostCount { get; set; }
		public int SlowCount { get; set; }
		public int TransformCount { get; set; }
		/// <summary>
		/// Shield recharge progress; ApplyData fills it to the recharge time, ApplyDamage resets it
		/// to 0 and ExecutePassives climbs it by 33 a call.
		/// </summary>
		public int RechargeTime { get; set; }
		/// <summary>
		/// For AgentType 2 it counts calls up to a kill; for other agents with a Lifetime it counts
		/// down from 3000 in steps of 100 between decay damage hits.
		/// </summary>
		public int LifetimeCount { get; set; }

		// Memory
		public int Charge { get; set; }
		public int Combo { get; set; }
		public int PC { get; set; }
		public int Subroutine { get; set; }
		public int Timer { get; set; }
		public int AIState { get; set; }
		public string CommandLog { get; set; }
		public string AILog { get; set; }
		public int ProgramIndex { get; set; }

		// Attack
		public int AttackStartDelay { get; set; }
		public int AttackEndDelay { get; set; }
		public bool AttackEndEventSwitch { get; set; }
		public bool AttackFrame { get; set; }

		// Flags
		public bool Active { get; set; }
		public bool Ready { get; set; }
		public bool Interactable { get; set; }
		public bool NewTargetFlag { get; set; }
		public bool Attacking { get; set; }
		public bool Destroy { get; set; }
		public int DestroyTick { get; set; }

		/// <summary>
		/// Not serialized, yet Size, GetEffectiveDamageRange, ExecutePassives and the slow and
		/// boost paths dereference it, so ApplyData must set it before those run.
		/// </summary>
		[NonSerialized]
		[JsonIgnore]
		public AgentData Data;

		[JsonIgnore]
		public int CurrentGridSpeed { get; set; }

		// Static
		[JsonIgnore]
		public int Size { get { return Data.Size; } set {} }
		[JsonIgnore]
		public AttackTypes AttackType { get; set; }
		public string CardID { get; set; }
		public string DataID { get; set; }
		public int Level { get; set; }

		/// <summary>
		/// Snapshot taken by ApplyTransformation and consumed by RevertTransformation; null while
		/// the agent is not transformed.
		/// </summary>
		public AIRegisters OriginalRegisters;

		/// <summary>
		/// Ticks a kill frame may stay set before ExecutePassives treats it as stale and clears it.
		/// </summary>
		public const int KILL_FRAME_BUFFER = 60;

		public AIRegisters ()
		{
			this.Slot = 0;
			this.Objective = 0;
			this.TargetID = string.Empty;
			this.LastTargetID = string.Empty;
			// int.MaxValue means no target distance is known; ClearTarget restores the same value.
			this.TargetDistance = int.MaxValue;
			this.ClosestID = string.Empty;
			this.LastDamagerID = string.Empty;
			this.Health = 1000;
			this.RegisteredHealth = 1000;
			this.AIState = 1;
			this.Active = true;
			this.Ready = false;
			this.Interactable = false;
			this.Destroy = false;
			this.PosX = 0;
			this.PosY = 0;
			// Reset runs last so the per-life counters and registers start at zero on top of the
			// defaults above.
			this.Reset();
		}

		/// <summary>
		/// Clears the per-life combat registers and status counters but keeps identity, position,
		/// health, shield, ImmuneCount, TransformCount and flags.
		/// </summary>
		public void Reset()
		{
			this.Result = 0;
			this.KillFrame = 0;
			this.MoveX = 0;
			this.MoveY = 0;
			this.Interrupt = 0;
			this.BoostCount = 0;
			this.FreezeCount = 0;
			this.KnockbackCount = 0;
			this.StunCount = 0;
			this.SlowCount = 0;
			this.Charge = 0;
			this.Combo = 0;
			this.PC = 0;
			this.Subroutine = 0;
			this.CommandLog = string.Empty;
		}

		public void ApplyData (int slot, int x, int y, AgentData data)
		{
			this.Data = data;
			// A Range of 2 or less gives MELEE and 3 or more gives RANGED.
			this.AttackType = this.Data.Range <= 2 ? AIRegisters.AttackTypes.MELEE : AIRegisters.AttackTypes.RANGED;
			this.Health = this.Data.Health;
			this.RegisteredHealth = this.Health;
			this.Shield = this.Data.Shield;
			this.RegisteredShield = this.Shield;
			this.CurrentGridSpeed = AgentUtility.MoveSpeed.GetGridSpeed(this.Data.MoveSpeed);
			this.PosX = x;
			this.PosY = y;
			this.Slot = slot;
			// MoveType 0 to 2 makes the agent interactable; higher values do not.
			if (this.Data.MoveType <= 2) {
				this.Interactable = true;
			} else {
				this.Interactable = false;
			}
			this.CardID = this.Data.CardID;
			this.DataID = this.Data.DataID;
			this.Level = this.Data.Level;
            // Starting RechargeTime at the full recharge time means no recharge is pending until
            // ApplyDamage resets it.
            if (Data.ShieldRechargeTime > 0) {
                RechargeTime = Data.ShieldRechargeTime;
            }
		}

		public IntVector2 GetPosition ()
		{
			return new IntVector2 (this.PosX, this.PosY);
		}

		public IntVector2 GetMoveToPosition ()
		{
			return new IntVector2 (this.PosX + this.MoveX, this.PosY + this.MoveY);
		}

		public IntVector2 GetVectorSize ()
		{
			// With no AIWorld a zero size is returned instead of reading Data.
			if(AIWorld.Instance == null) { return new IntVector2(0, 0); };
			int size = this.Size;
			return new IntVector2 (size, size);
		}

		public int GetRadius ()
		{
			if(AIWorld.Instance == null) { return 0; };
			// Integer arithmetic, so a Size of 2 gives 2 * 1000 / 2 / 2 = 500 and a Size of 1
			// gives 250.
			return this.Size * 1000 / 2 / 2;
		}

		public int GetEffectiveDamageRange ()
		{
			// ProgramIndex 1 uses the spawn diameter and 3 the death diameter; any other program
			// uses the splash diameter for AgentType 2 and the plain Range otherwise.
			if (this.ProgramIndex == 1) {
				return this.Data.SpawnDamageDiameter;
			} else if (this.ProgramIndex == 3) {
				return this.Data.DeathDamageDiameter;
			} else {
					if (this.Data.AgentType == 2) {
						return this.Data.SplashDiameter;
					} else {
						return this.Data.Range;
					}
			}
		}

		public AIAgent GetAIAgent ()
		{
			// Returns null when there is no system or the ID is not in its Agents table, instead
			// of throwing.
			if (AISystem.Instance == null || !AISystem.Instance.Agents.ContainsKey (this.AgentID)) {
				return null;
			}
			return AISystem.Instance.Agents [this.AgentID];
		}

		public int GetProgramSpeed ()
		{
			// Stun or freeze halts the program entirely; otherwise the base of 100 is raised by
			// AISystem.Boost and lowered by AISystem.Slow while those counters are positive.
			if (this.StunCount > 0 || this.FreezeCount > 0) {
				return 0;
			}
			return 100 + (this.BoostCount > 0 ? AISystem.Boost : 0) - (this.SlowCount > 0 ? AISystem.Slow : 0);
		}

		public int GetValue (AIRegisters.AIRegisterTypes type)
		{
			switch (type) {
			case AIRegisters.AIRegisterTypes.SLOT: return this.Slot;
			case AIRegisters.AIRegisterTypes.CHARGE: return this.Charge;
			default: return 0;
			}
		}

		/// <summary>
		/// Shows the shield while any remains, then falls back to health.
		/// </summary>
		public int GetCurrentShieldHealth ()
		{
			if (this.Shield > 0) {
				return this.Shield;
			} else {
				return this.Health;
			}
		}
		
		public int GetFullAttackTicks (AIRegisters target)
		{
			int ty, tx, projectileTick;
			// Only the projectile tick count is used; the predicted target coordinate in tx and ty
			// is discarded.
			AIMath.PredictProjectileTargetCoordinate (this.PosX, this.PosY, target.PosX, target.PosY, target.MoveX, target.MoveY, this.Data.GetAttackStartWaitTicks (),
			                                          this.Data.ProjectileSpeed, out projectileTick, out tx, out ty);
			// The attack start wait is scaled by the current program speed through IntPercent, so
			// boosts and slows change the total.
			int startDelay = AIMath.IntPercent (this.Data.GetAttackStartWaitTicks (), this.GetProgramSpeed ());
			return startDelay + projectileTick;
		}
		
		public void CancelKill ()
		{
			this.KillFrame = 0;
			this.KillAgentID = string.Empty;
		}
		
		public void CancelAttack ()
		{
			// The event is posted first, then every damage order this agent has queued is removed.
			this.SendEvent(AIEvent.AIEventTypes.CANCEL_ATTACK);
			AISystem.Instance.RemoveDamagerOrdersBy(this.AgentID);
		}
		public bool RegisterDamage (string agentId, int damage, int tick, bool immune)
		{
			// Registration only updates the predicted tallies; the real Health and Shield are
			// changed later by ApplyDamage.
			AISystem.AddLambdaLog("REG REGISTERDAMAGE [" + this.LogInfo + "] DAMAGER ID [" + agentId + "] CURRENT TICK IS " + AISystem.Instance.TotalTicks);

			// Damage goes to the shield first, and any excess beyond the remaining shield is
			// discarded instead of spilling into health; with 30 shield and 50 damage the shield
			// drops to 0 and health is untouched.
			if (this.RegisteredShield > 0) {
				this.RegisteredShield -= damage;
				if (this.RegisteredShield < 0) {
					this.RegisteredShield = 0;
				}
			} else {
				this.RegisteredHealth -= damage;
				// An immune hit cannot take registered health below 1.
				if (this.RegisteredHealth <= 0 && immune) {
					this.RegisteredHealth = 1;
				}
			}
			// A registered kill returns true so the caller knows this damage will be lethal.
			if (this.RegisteredHealth <= 0) {
				this.RegisterKill (agentId, tick);
				return true;
			}
			return false;
		}
		
		public void RegisterKill (string agentId, int tick)
		{
			// Active immunity cancels any kill outright and restores both health tallies to 1.
			if(this.ImmuneCount > 0)
			{
				this.RegisteredHealth = 1;
				this.Health = 1;
				this.KillFrame = 0;
				this.KillAgentID = string.Empty;
				return;
			}
			// The earliest tick wins: if A holds a kill at tick 120 and B registers at 110, A's
			// attack is cancelled and B takes the kill at 110, while a later B at 130 is ignored.
			if (this.KillFrame == 0 || tick < this.KillFrame) {
				if (!string.IsNullOrEmpty (this.KillAgentID) && AISystem.Instance.IsValidAgentID (this.KillAgentID)) {
					AIAgent a = AISystem.Instance.GetAgentFromID (this.KillAgentID);
					a.Registers.CancelAttack ();
				}
				this.KillAgentID = agentId;
				this.KillFrame = tick;
			} 
		}
		
		public bool ApplyDamage (string agentId, int damage, bool immune)
		{
			AISystem.AddLambdaLog("REG APPLYDAMAGE [" + this.LogInfo + "] DAMAGER ID [" + agentId + "] CURRENT TICK IS " + AISystem.Instance.TotalTicks);

			this.LastDamagerID = agentId;
			// As in RegisterDamage the shield absorbs first and excess is dropped; SHIELD_DEPLETED
			// is posted only when the shield is driven below zero.
			if (this.Shield > 0) {
				this.Shield -= damage;
				if (this.Shield < 0) {
					this.Shield = 0;
					this.SendEvent(AIEvent.AIEventTypes.SHIELD_DEPLETED, 0);
				}
			} else {
				this.Health -= damage;
				if (this.Health <= 0 && immune) {
					this.Health = 1;
				}
			}
            // Any hit restarts the shield recharge timer from zero when the agent has one.
            if (Data.ShieldRechargeTime > 0) {
                RechargeTime = 0;
            }
			// Reaching zero here applies the kill at once, unlike RegisterDamage, which only
			// records it.
			if (this.Health <= 0) {
				this.ApplyKill ();
				return true;
			}
			return false;
		}
		
		public void ApplyKill ()
		{
			// Immunity cancels the kill the same way RegisterKill does, leaving both health values
			// at 1.
			if(this.ImmuneCount > 0)
			{
				this.RegisteredHealth = 1;
				this.Health = 1;
				this.KillFrame = 0;
				this.KillAgentID = string.Empty;
				return;
			}

			// Skipped while ProgramIndex is 3, the value GetEffectiveDamageRange pairs with
			// DeathDamageDiameter.
			if(this.ProgramIndex != 3)
			{
				// Frees the grid cell, stamps the kill tick, drops this agent's damage orders and
				// credits the objective to the opposing slot (slot 0 credits 1, any other slot
				// credits 0) before switching to the DEATH program and running it.
				AIWorld.Instance.RemoveBuildingFromOccupied (AIWorld.GridToSnap (this.GetPosition ()));
				this.KillFrame = AISystem.Instance.TotalTicks;
				AISystem.Instance.RemoveDamagerOrdersBy (this.AgentID);
				AISystem.Instance.RegisterObjective (this.Slot == 0 ? 1 : 0, this.Objective);
				AISystem.AddLambdaLog("REG APPLYKILL [" + this.LogInfo + "] KILLAGENT ID [" + this.KillAgentID + "] CURRENT TICK IS " + AISystem.Instance.TotalTicks);
				AISystem.Instance.Agents [this.AgentID].ChangeProgram (AIAgent.ProgramStates.DEATH);
				AISystem.Instance.Agents [this.AgentID].Execute ();
			}
		}
		
		public void ApplyTransformation (AgentData data, int duration)
		{
			// A transformation already in progress is left alone; a second one does not replace
			// it.
			if (this.TransformCount > 0) {
				return;
			}
			// The snapshot is a full clone with its own copy of Data, so later changes to these
			// registers do not alter it.
			this.OriginalRegisters = AIRegisters.Clone (this);
			this.Reset();
			this.ApplyData(this.Slot, this.PosX, this.PosY, data);
			this.TransformCount = duration;
			if (AISystem.Instance.Agents.ContainsKey (this.AgentID)) {
				AISystem.Instance.Agents [this.AgentID].ChangeProgram (AIAgent.ProgramStates.ACT);
			}
			this.SendEvent(AIEvent.AIEventTypes.TRANSFORM, this.Data);
		}
		public void RevertTransformation ()
		{
			// ApplyData restores the original Data, Copy overwrites the registers from the
			// snapshot, and then the position saved here is put back so the agent stays where it
			// is now instead of jumping to where it transformed.
			this.Reset();
			int TempPosX = this.PosX;
			int TempPosY = this.PosY;
			this.ApplyData(this.Slot, this.PosX, this.PosY, this.OriginalRegisters.Data);
			this.Copy(this.OriginalRegisters);
			this.PosX = TempPosX;
			this.PosY = TempPosY;
			this.OriginalRegisters = null;
			this.TransformCount = 0;
			if (AISystem.Instance.Agents.ContainsKey (this.AgentID)) {
				AISystem.Instance.Agents [this.AgentID].ChangeProgram (AIAgent.ProgramStates.ACT);
			}
			this.SendEvent (AIEvent.AIEventTypes.TRANSFORM_REVERT, this.Data);
		}
		
		public void AddInterrupt (int count = 1)
		{
			// Each unit adds 100 to Interrupt, but a stored overflow of 100 or more absorbs one
			// unit: with overflow 130 and count 2, overflow becomes 30 and Interrupt rises by 100.
			if (count == 0) {
				return;
			}
			if (this.InterruptOverflow >= 100) {
				count--;
				this.InterruptOverflow -= 100;
			}
			this.Interrupt += count * 100;
		}
		public void SetStun (int count)
		{
			// A zero count is ignored, and so is any count shorter than the stun already running;
			// an equal count refreshes it.
			if (count == 0) {
				return;
			}
			if (this.StunCount > count) {
				return;
			}
			AISystem.Instance.RemoveDamagerOrdersBy(this.AgentID);
			this.SendEvent(AIEvent.AIEventTypes.STUN_START);
			// ClearDelays zeroes StunCount along with other counters, so StunCount must be
			// assigned after it.
			this.ClearDelays();
			this.ResetCharge();
			this.ResetAttacks();
			this.LastTargetID = string.Empty;
			this.StunCount = count;
		}
		public void SetFreeze (int count)
		{
			if (count == 0) {
				return;
			}
			if (this.FreezeCount > count) {
				return;
			}
			// Freeze drops this agent's damage orders and resets charge and combo like a stun, but
			// does not clear delays or the last target.
			AISystem.Instance.RemoveDamagerOrdersBy(this.AgentID);
			this.SendEvent(AIEvent.AIEventTypes.STUN_START);
			this.ResetCharge();
			this.ResetAttacks();
			this.FreezeCount = count;
		}
		public void SetKnockback (AIConfig_Knockback config)
		{
			if (config == null) {
				return;
			}
			// Duration is Force / Decay in fixed point plus 4; with Force 300 and Decay 50 that is
			// 6 + 4 = 10.
			int count = ((FInt)config.Force / (FInt)config.Decay).IntValue + 4;
			if (this.KnockbackCount > count) {
				return;
			}
			AISystem.Instance.RemoveDamagerOrdersBy(this.AgentID);
			this.SendEvent(AIEvent.AIEventTypes.STUN_START);
			this.ClearDelays();
			// For Y-only knockback the passed config is changed in place: its origin moves to this
			// agent's X and to the team's edge, 0 for team 0 and SIM_HEIGHT otherwise.
			if (config.DistanceYOnly)
			{
				config.PosX = PosX;
				config.PosY = config.Team == 0 ? 0 : AIWorld.SIM_HEIGHT;
			}
			int kbX, kbY;
			AIMath.GetKnockbackComponents (config.PosX, config.PosY, this.PosX, this.PosY, config.Force, out kbX, out kbY);
			// If the components come out as zero, a Y-only push still moves the agent the full
			// Force along Y, positive for team 0 and negative for other teams.
			if (kbX == 0 && kbY == 0 && config.DistanceYOnly)
			{
				kbX = 0;
				kbY = config.Team == 0 ? config.Force : -config.Force;
			}
			this.KnockbackX = kbX;
			this.KnockbackY = kbY;
			this.Decay = config.Decay;
			this.KnockbackCount = count;
		}
		public void SetSlow (int count)
		{
			if (count == 0) {
				return;
			}
			if (this.SlowCount > count) {
				return;
			}
			// Pending damage orders from this agent are retimed for the slowed attack start;
			// CountSlow retimes them back with false when the slow ends.
			List<AIDamageOrder> list = AISystem.Instance.DamageOrders;
			for (int i=0; i!=list.Count; ++i) {
				if (list [i].SourceID == this.AgentID) {
					list [i].AdjustTickOnSlow (this.Data.GetAttackStartWaitTicks (), this.AttackStartDelay, true);
				}
			}
			this.SendEvent(AIEvent.AIEventTypes.SLOW_START);
			this.SlowCount = count;
		}
		public void SetBoost (int count)
		{
			if (count == 0) {
				return;
			}
			if (this.BoostCount > count) {
				return;
			}
			// Pending damage orders from this agent are retimed for the boosted attack start;
			// CountBoost reverses this with false when the boost ends.
			List<AIDamageOrder> list = AISystem.Instance.DamageOrders;
			for (int i=0; i!=list.Count; ++i) {
				if (list [i].SourceID == this.AgentID) {
					list [i].AdjustTickOnBoost (this.Data.GetAttackStartWaitTicks (), this.AttackStartDelay, true);
				}
			}
			this.SendEvent(AIEvent.AIEventTypes.BOOST_START);
			this.BoostCount = count;
		}
		public void SetImmune (int count)
		{
			// Unlike the other Set* methods, any non-zero count replaces the current immunity even
			// when shorter.
			if (count == 0) {
				return;
			}

			this.SendEvent(AIEvent.AIEventTypes.IMMUNE_START);
			this.ImmuneCount = count;
		}
		
		// STATUS TICKS
		public void ClearDelays ()
		{
			// Zeroes the program counter, interrupt, attack delays and every timed status except
			// immunity and transformation, without posting any end events.
			this.PC = 0;
			this.Interrupt = 0;
			this.AttackEndDelay = 0;
			this.AttackStartDelay = 0;
			this.StunCount = 0;
			this.FreezeCount = 0;
			this.BoostCount = 0;
			this.SlowCount = 0;
			this.KnockbackCount = 0;
		}

		public void ExecutePassives ()
		{
			// If registered health hit zero while real health did not and no kill frame is set,
			// the current tick is stamped so the mismatch can be timed.
			if (this.RegisteredHealth <= 0 && this.Health > 0 && this.KillFrame == 0) {
				this.KillFrame = AISystem.Instance.TotalTicks;

			} else if (this.KillFrame > 0 && AISystem.Instance.TotalTicks > this.KillFrame + KILL_FRAME_BUFFER) {

				this.KillFrame = 0;
				this.RegisteredHealth = this.Health;
				AIDebug.LogError(">>> KILL FRAME RESET!\n");

			}
			
			if (this.Data.Lifetime > 0) {
				FInt lifeTime = (FInt)this.Data.Lifetime;
				FInt thousand = (FInt)1000;
				// AgentType 2 dies after Lifetime / 33 calls; a Lifetime of 3300 gives 100 calls.
				if (this.Data.AgentType == 2) {
          LifetimeCount += 1;
          FInt decayInTickFactor = (FInt)33;
          FInt decayTick = lifeTime / decayInTickFactor;
          if (LifetimeCount >= decayTick.IntValue) {
            ApplyKill ();
            return;
          }
				} else {
					// Other agents lose health in steps: the count refills to 3000 and drops by
					// 100 a call, so a hit lands every 30 calls; with Health 1000 and Lifetime
					// 20000 each hit is 1000 / (20000 / 1000) = 50.
					if (this.LifetimeCount <= 0) {
						this.LifetimeCount += 3000;
					}
					this.LifetimeCount -= 100;
					if (this.LifetimeCount <= 0) {
						FInt damage = (FInt)this.Data.Health;
						int damagePerTick = (damage / (lifeTime / thousand)).IntValue;
						// The decay hit is registered and applied together so the predicted and
						// real tallies stay equal.
						this.RegisterDamage (this.AgentID, damagePerTick, AISystem.Instance.TotalTicks, false);
						this.ApplyDamage (this.AgentID, damagePerTick, false);
						if (this.Health <= 0) {
							this.ApplyKill ();
							return;
						}
					}
				}
			}
			// Shield recharge timer
			if (this.Data.ShieldRechargeTime > 0 && this.RechargeTime < this.Data.ShieldRechargeTime) {
				this.RechargeTime += 33;
				if (this.RechargeTime >= this.Data.ShieldRechargeTime) {
					this.RegisteredShield = this.Data.Shield;
					this.Shield = this.RegisteredShield;
					this.SendEvent(AIEvent.AIEventTypes.HEALTH_UPDATED, this.Health);
					this.SendEvent (AIEvent.AIEventTypes.SHIELD_RECHARGE, this.Shield);
				}
			}
		}
		
		public void CountInterrupt ()
		{
			if (this.Interrupt == 0) {
				return;
			}
			// Program speed is consumed each call, so a stunned or frozen agent (speed 0) keeps
			// its interrupt; with Interrupt 100 and speed 130, 30 moves to overflow.
			this.Interrupt -= this.GetProgramSpeed ();
			if (this.Interrupt < 0) {
				this.InterruptOverflow += System.Math.Abs (this.Interrupt);
				this.Interrupt = 0;
			}
		}
		/// <summary>
		/// Returns true while the stun is still running after this step, and false when it just
		/// ended or was not active; the other Count* methods follow the same rule.
		/// </summary>
		public bool CountStun ()
		{
			if (this.StunCount > 0) {
				this.StunCount--;
				if (this.StunCount == 0) {
					this.SendEvent (AIEvent.AIEventTypes.STUN_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountFreeze ()
		{
			if (this.FreezeCount > 0) {
				this.FreezeCount--;
				if (this.FreezeCount == 0) {
					this.SendEvent (AIEvent.AIEventTypes.STUN_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountSlow ()
		{
			if (this.SlowCount > 0) {
				this.SlowCount--;
				if (this.SlowCount == 0) {
					List<AIDamageOrder> list = AISystem.Instance.DamageOrders;
					for (int i=0; i!=list.Count; ++i) {
						if (list [i].SourceID == this.AgentID) {
							list [i].AdjustTickOnSlow (this.Data.GetAttackStartWaitTicks (), this.AttackStartDelay, false);
						}
					}
					this.SendEvent (AIEvent.AIEventTypes.SLOW_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountBoost ()
		{
			if (this.BoostCount > 0) {
				this.BoostCount--;
				if (this.BoostCount == 0) {
					List<AIDamageOrder> list = AISystem.Instance.DamageOrders;
					for (int i=0; i!=list.Count; ++i) {
						if (list [i].SourceID == this.AgentID) {
							list [i].AdjustTickOnBoost (this.Data.GetAttackStartWaitTicks (), this.AttackStartDelay, false);
						}
					}
					this.SendEvent (AIEvent.AIEventTypes.BOOST_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountImmune ()
		{
			if (this.ImmuneCount > 0) {
				this.ImmuneCount--;

				if (this.ImmuneCount == 0) {
					this.SendEvent (AIEvent.AIEventTypes.IMMUNE_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountKnockback ()
		{
			if (this.KnockbackCount > 0) {
				this.KnockbackCount--;
				// Movement happens only while more than 4 steps remain: from a count of 10 the
				// agent moves on 5 calls, its velocity is zeroed at 4, and it waits 4 more calls
				// before STUN_END.
				if (this.KnockbackCount > 4) {
					this.PosX += this.KnockbackX;
					this.PosY += this.KnockbackY;
					this.KnockbackX = AIMath.IntSubtractMult (this.KnockbackX, this.Decay);
					this.KnockbackY = AIMath.IntSubtractMult (this.KnockbackY, this.Decay);
				} if (this.KnockbackCount == 4) {
					this.KnockbackX = 0;
					this.KnockbackY = 0;
				}
				if (this.KnockbackCount == 0) {
					this.SendEvent (AIEvent.AIEventTypes.STUN_END);
				} else {
					return true;
				}
			}
			return false;
		}
		public bool CountTransform ()
		{
			if (this.TransformCount > 0) {
				this.TransformCount--;
				if (this.TransformCount == 0) {
					// Reaching zero reverts to the snapshot taken by ApplyTransformation.
					this.RevertTransformation();
				} else {
					return true;
				}
			}
			return false;
		}
		
		// REGISTERS
		public void ClearTarget ()
		{
			this.TargetDistance = int.MaxValue;
			this.TargetID = string.Empty;
			this.LastTargetID = string.Empty;
		}
		
		public void ResetCharge ()
		{
			this.Charge = 0;
			this.SendEvent(AIEvent.AIEventTypes.CHARGE_END);
		}
		
		public void ResetAttacks ()
		{
			this.Combo = 0;
			this.SendEvent(AIEvent.AIEventTypes.ATTACK_COMPLETE);
		}
		
		public void SetAIState (int state)
		{
			// AWAKE is posted only on the move from state 0 to a positive state.
			if (this.AIState == 0 && state > 0) {
				this.SendEvent (AIEvent.AIEventTypes.AWAKE);
			}
			this.AIState = state;
		}
		
		// AGENTS
		public void SendEvent (AIEvent.AIEventTypes eventType, System.Object arg = null)
		{
			// Agents missing from the system table post nothing and leave _lastEvent unchanged.
			if (!AISystem.Instance.Agents.ContainsKey (this.AgentID)) {
				return;
			}
			switch (eventType) {
			case AIEvent.AIEventTypes.MOVE:
			case AIEvent.AIEventTypes.DEATH:
			case AIEvent.AIEventTypes.DEATH_DAMAGE:
			case AIEvent.AIEventTypes.IDLE:
				// These state events are dropped when the same type was the last one posted, so
				// repeated calls each tick do not flood listeners.
				if (this._lastEvent == eventType) {
					return;
				}
				break;
			case AIEvent.AIEventTypes.HEALTH_UPDATED:
				// Health updates are suppressed for agents with MoveType 3.
				if (this.Data.MoveType == 3) {
					return;
				}
				break;
			case AIEvent.AIEventTypes.SPAWN_SPECIAL:
				arg = this.Data.SpecialIdentifier;
				break;
			}

            _lastEvent = eventType;
            // Attacking is true only while ATTACK is the most recent posted event.
            Attacking = (_lastEvent == AIEvent.AIEventTypes.ATTACK);
            // Events posted without an argument carry the agent's ID.
            if (arg == null) { arg = AgentID; }
            AIEventManager.Instance.Post(new AIEvent(AISystem.Instance.Agents[AgentID], eventType, arg));
        }

		/// <summary>
		/// Overwrites these registers from another set field by field; Data, AgentIndex, target
		/// lists and logs are not copied, so RevertTransformation sets Data through ApplyData
		/// first.
		/// </summary>
		public void Copy (AIRegisters registers)
		{
			this.AgentID = registers.AgentID;
			this.Slot = registers.Slot;
			this.Result = registers.Result;
			this.Objective = registers.Objective;
			this.KillFrame = registers.KillFrame;
			this.KillAgentID = registers.KillAgentID;
			this.TargetID = registers.TargetID;
			this.LastTargetID = registers.LastTargetID;
			this.TargetDistance = registers.TargetDistance;
			this.Health = registers.Health;
			this.RegisteredHealth = registers.RegisteredHealth;
			this.Shield = registers.Shield;
			this.RegisteredShield = registers.RegisteredShield;
			this.PosX = registers.PosX;
			this.PosY = registers.PosY;
			this.MoveX = registers.MoveX;
			this.MoveY = registers.MoveY;
			this.KnockbackX = registers.KnockbackX;
			this.KnockbackY = registers.KnockbackY;
			this.OverlapX = registers.OverlapX;
			this.OverlapY = registers.OverlapY;
			this.Decay = registers.Decay;
			this.RiverJumpY = registers.RiverJumpY;
			this.RiverSkipCount = registers.RiverSkipCount;
			this.Size = registers.Size;
			this.AttackType = registers.AttackType;
			this.CardID = registers.CardID;
			this.DataID = registers.DataID;
			this.Level = registers.Level;
			this.Interrupt = registers.Interrupt;
			this.BoostCount = registers.BoostCount;
			this.SlowCount = registers.SlowCount;
			this.KnockbackCount = registers.KnockbackCount;
			this.StunCount = registers.StunCount;
			this.FreezeCount = registers.FreezeCount;
			this.TransformCount = registers.TransformCount;
			this.RechargeTime = registers.RechargeTime;
			this.LifetimeCount = registers.LifetimeCount;
			this.ImmuneCount = registers.ImmuneCount;
			this.Charge = registers.Charge;
			this.Combo = registers.Combo;
			this.PC = registers.PC;
			this.Subroutine = registers.Subroutine;
			this.Timer = registers.Timer;
			this.AIState = registers.AIState;
			this.ProgramIndex = registers.ProgramIndex;
			this.Active = registers.Active;
			this.Interactable = registers.Interactable;
			this.NewTargetFlag = registers.NewTargetFlag;
			this.Attacking = registers.Attacking;
			this.AttackFrame = registers.AttackFrame;
		}
        
        [JsonIgnore]
		public int KDPosX { 
			get {
				// Spatial-tree coordinates are mirrored through AISystem's inverse helpers
				// whenever LocalPriority is not 0.
				if (AISystem.Instance.LocalPriority == 0) {
					return this.PosX;
				} else {
					return AISystem.GetInverseX (this.PosX);
				}
			}
		}
		[JsonIgnore]
		public int KDPosY {
			get {
				if (AISystem.Instance.LocalPriority == 0) {
					return this.PosY;
				} else {
					return AISystem.GetInverseY (this.PosY);
				}
			}
		}
		[JsonIgnore]
		public string KDID {
			get {
				return this.Data.DataID + "(" + this.AgentID + ")";
			}
		}
		[JsonIgnore]
		public int NPosX {
			get {
				// Normalised coordinates are mirrored for any team other than 0, so every team is
				// seen from team 0's side; NMoveX and NMoveY negate motion to match.
				if (AISystem.SlotToTeam (this.Slot) == 0) {
					return this.PosX;
				} else {
					return AISystem.GetInverseX (this.PosX);
				}
			}
		}
		[JsonIgnore]
		public int NPosY {
			get {
				if (AISystem.SlotToTeam (this.Slot) == 0) {
					return this.PosY;
				} else {
					return AISystem.GetInverseY (this.PosY);
				}
			}
		}
		
		[JsonIgnore]
		public int NMoveX {			
			get {
				if (AISystem.SlotToTeam (this.Slot) == 0) {
					return this.MoveX;
				} else {
					return -this.MoveX;
				}
			}
		}
		[JsonIgnore]
		public int NMoveY {			
			get {
				if (AISystem.SlotToTeam (this.Slot) == 0) {
					return this.MoveY;
				} else {
					return -this.MoveY;
				}
			}
		}
		
		[JsonIgnore]
		public string TargetDataID {
			get {
				AIRegisters t = AISystem.Instance.GetAgentRegFromID (this.TargetID);
				if (t != null) {
					return t.DataID;
				} else {
					return string.Empty;
				}
			}
		}
		[JsonIgnore]
		public string ClosestDataID {
			get {
				AIRegisters t = AISystem.Instance.GetAgentRegFromID (this.ClosestID);
				if (t != null) {
					return t.DataID;
				} else {
					return string.Empty;
				}
			}
		}
		/// <summary>
		/// Returns 0 when the target ID no longer resolves to an agent.
		/// </summary>
		public int NTargetPosX {
			get {
				AIRegisters t = AISystem.Instance.GetAgentRegFromID (this.TargetID);
				if (t != null) {
					return t.NPosX;
				} else {
					return 0;
				}
			}
		}
		public int NTargetPosY {
			get {
				AIRegisters t = AISystem.Instance.GetAgentRegFromID (this.TargetID);
				if (t != null) {
					return t.NPosY;
				} else {
					return 0;
				}
			}
		}
		[JsonIgnore]
		public int ClosestDistance {
			get {
				AIRegisters t = AISystem.Instance.GetAgentRegFromID (this.ClosestID);
				if (t != null) {
					// Returns 0 when there is no closest agent, which cannot be told apart from an
					// actual distance of 0.
					return AISystem.Instance.AgentGridDistance (this, t);
				} else {
					return 0;
				}
			}
		}
		
		[JsonIgnore]
		public string LogInfo {
			get {
				return this.KDID + " [P:" + this.NPosX + "," + this.NPosY + ",M:" + this.NMoveX + "," + this.NMoveY + ",R:" + this.RegisteredHealth + ",H:" + this.Health + ",T:" + this.TargetID + "]";
			}
		}

		/// <summary>
		/// Builds a fresh instance, so constructor defaults stand for any field not copied here;
		/// Data is cloned through AgentData.Clone rather than shared.
		/// </summary>
		public static AIRegisters Clone (AIRegisters registers)
		{
			AIRegisters clone = new AIRegisters ();
			clone.AgentID = registers.AgentID;
			clone.AgentIndex = registers.AgentIndex;
			clone.KillFrame = registers.KillFrame;
			clone.KillAgentID = registers.KillAgentID;
			clone.Slot = registers.Slot;
			clone.Result = registers.Result;
			clone.Objective = registers.Objective;
			clone.TargetID = registers.TargetID;
			clone.LastTargetID = registers.LastTargetID;
			clone.TargetDistance = registers.TargetDistance;
			clone.Health = registers.Health;
			clone.RegisteredHealth = registers.RegisteredHealth;
			clone.Shield = registers.Shield;
			clone.RegisteredShield = registers.RegisteredShield;
			clone.PosX = registers.PosX;
			clone.PosY = registers.PosY;
			clone.MoveX = registers.MoveX;
			clone.MoveY = registers.MoveY;
			clone.KnockbackX = registers.KnockbackX;
			clone.KnockbackY = registers.KnockbackY;
			clone.Decay = registers.Decay;
			clone.Size = registers.Size;
			clone.AttackType = registers.AttackType;
			clone.CardID = registers.CardID;
			clone.DataID = registers.DataID;
			clone.Level = registers.Level;
			clone.Interrupt = registers.Interrupt;
			clone.BoostCount = registers.BoostCount;
			clone.SlowCount = registers.SlowCount;
			clone.KnockbackCount = registers.KnockbackCount;
			clone.StunCount = registers.StunCount;
			clone.FreezeCount = registers.FreezeCount;
			clone.TransformCount = registers.TransformCount;
			clone.RechargeTime = registers.RechargeTime;
			clone.LifetimeCount = registers.LifetimeCount;
			clone.ImmuneCount = registers.ImmuneCount;
			clone.Charge = registers.Charge;
			clone.Combo = registers.Combo;
			clone.PC = registers.PC;
			clone.Subroutine = registers.Subroutine;
			clone.Timer = registers.Timer;
			clone.AIState = registers.AIState;
			clone.ProgramIndex = registers.ProgramIndex;
			clone.Active = registers.Active;
			clone.Interactable = registers.Interactable;
			clone.NewTargetFlag = registers.NewTargetFlag;
			clone.Attacking = registers.Attacking;
			clone.AttackFrame = registers.AttackFrame;
			clone.Data = AgentData.Clone (registers.Data);
			return clone;
		}

		public static void Retarget (AIRegisters reg)
		{
			AICommand_Target tc = new AICommand_Target ();
			reg = tc.Execute (reg);
		}

		public static bool Compare (string[] arg0, string[] arg1)
		{
			// Arrays of different lengths are unequal; otherwise each element is compared in order
			// with string equality and the first mismatch returns false.
			if (arg0.Length == arg1.Length) {
				for (int i=0; i!=arg0.Length; ++i) {
					if (arg0[i] != arg1[i]) {
						return false;
					}
				}
				return true;
			} else {
				return false;
			}
		}
	}
}
