/*
 * Represents one pending hit from a source agent on a target, due to land at the absolute Tick. On
 * creation it copies both agents into AIRegConfig snapshots, builds the damage payload and, when
 * the source has transformations, a transform config. RegisterDamage books the expected damage on
 * targets ahead of time, ApplyDamage deals it on arrival and adds splash targets and
 * transformations, and RevertDamage undoes bookings. Source and Target are looked up by ID on each
 * access, so they give whatever the system holds for those IDs at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace BELNEZA.Simulation {
	[Serializable]
	public class AIDamageOrder {
		/// <summary>
		/// PROJECTILE_BUFFER is added to every projectile flight time, and PROJECTILE_THRESHOLD is
		/// the minimum flight time in ticks.
		/// </summary>
		private const int PROJECTILE_BUFFER = 1;
		private const int PROJECTILE_THRESHOLD = 5;

		public string TargetID;
		public string SourceID;
		/// <summary>
		/// Absolute tick at which the damage lands; the boost and slow adjustments shift it.
		/// </summary>
		public int Tick;
		public int AttackSpeedTick;
		public int ProjectileTick;
		public AIConfig_Damage DamageConfig;

		public bool CanHitSelf;
		public bool WasExecuted;
		public bool TargetIsImmune;
		/// <summary>
		/// When positive, replaces the computed damage for every target and turns off splash (see
		/// GetEffectiveDamageForTarget).
		/// </summary>
		public int OverrideDamage;
		/// <summary>
		/// Every target's damage is divided by this count with integer division.
		/// </summary>
		public int TargetCount = 1;

		//Indicator projectiles.
		public int ProjectileDestinationX;
		public int ProjectileDestinationY;

		public int CreatedTick = -1;

		public bool DamageOrderApplied;
		public bool DamageOrderReverted;
		public bool IsBoosted;
		public bool IsSlowed;

		public bool IsKillOrder;

		public List<string> SplashTargetIDs = new List<string>();
		public List<string> SecondaryTargetIDs = new List<string>();
		/// <summary>
		/// IDs that RegisterDamageToAgent refused to book, so that RevertDamageFromAgent skips
		/// them; not serialized.
		/// </summary>
		[NonSerialized]
		private List<string> unregisteredTargetIDs;

		public AIConfig_Transform TransformConfig;

		//Backups of the important values
		public AIRegConfig SourceConfig;
		public AIRegConfig TargetConfig;

		public AIDamageOrder() {}
		public AIDamageOrder(AIRegisters source, AIRegisters target, int attackTick, int projectileTick) {
			SourceID = source.AgentID;
			TargetID = target.AgentID;

			CreatedTick = AISystem.Instance.TotalTicks;

			SourceConfig = new AIRegConfig(source);
			TargetConfig = new AIRegConfig(target);
			// Source and Target here are fetched from the system by ID rather than taken from the
			// passed registers.
			DamageConfig = new AIConfig_Damage(Source, Target);

			TargetIsImmune = target.ImmuneCount > 0;//Since this damage is taking a while to land, consider the immunity state when the order was created.

			AttackSpeedTick = attackTick;

			// Flight time counts only for projectile sources, e.g. projectileTick 2 becomes 3 and
			// then is raised to 5, while 10 becomes 11; otherwise ProjectileTick stays 0.
			if(source.Data.ProjectileSpeed > 0) {
				ProjectileTick = projectileTick + PROJECTILE_BUFFER;
				if(ProjectileTick < PROJECTILE_THRESHOLD) {//we don't want projectiles to land too drastically quickly..
					ProjectileTick = PROJECTILE_THRESHOLD;
				}
			}

			IsBoosted = source.BoostCount > 0;
			IsSlowed = source.SlowCount > 0;

			// E.g. created at tick 100 with attack delay 20 and flight 5, the order lands at 125.
			Tick =  AttackSpeedTick + ProjectileTick + CreatedTick;

			//transformations
			for(int i = 0; i < Source.Data.TransformationIDs.Count; ++i) {
				if(TransformConfig == null) {
					AIUnitModel model = AISystem.Instance.GameDataProvider.GetUnitModel(Source.Data.TransformationIDs[i]);
					AgentData agentData = AgentData.CreateAgent(Source.Data.CardID, Source.Data.TransformationLevelOffset + 1, model.StatsJSON);

					TransformConfig = new AIConfig_Transform();
					TransformConfig.TransformCardID = Source.Data.CardID;
					TransformConfig.TransformModelID = model.ID;
					TransformConfig.Duration = AIMath.MilisecondsToTicks(Source.Data.TransformationDuration);
					TransformConfig.GridRange = AIMath.RangeToGrid(Source.Data.TransformationDiameter);

					DamageConfig.SizeDiameter = Source.Data.TransformationDiameter;
					break;
				}
			}

		}

		/// <summary>
		/// Adds the self-hit flag and the fixed damage, and records the projectile destination from
		/// the target's position at creation.
		/// </summary>
		public AIDamageOrder(AIRegisters source, AIRegisters target, int attackSpeedTick, int projectileTick, bool canHitSelf = false, int overrideDamage = 0) : this(source, target, attackSpeedTick, projectileTick) {
			CanHitSelf = canHitSelf;
			OverrideDamage = overrideDamage;

			ProjectileDestinationX = target.PosX;
			ProjectileDestinationY = target.PosY;
		}

		[JsonIgnore]
		public AIRegisters Target {
			get { return AISystem.Instance.GetAgentRegFromID(TargetID); }
			set {}
		}
		[JsonIgnore]
		public AIRegisters Source {
			get { return AISystem.Instance.GetAgentRegFromID(SourceID); }
			set {}
		}

		/// <summary>
		/// True when current Health minus this order's effective damage is zero or less, e.g.
		/// Health 80 against damage 80.
		/// </summary>
		public bool WillKillTarget(AIRegisters targetRegisters) {
			return(targetRegisters.Health - GetEffectiveDamageForTarget(targetRegisters) <= 0);
		}

		public void RegisterDamage() {//register damage so we know that attackers can still kill the target.
			if(RegisterDamageToAgent(Target)) {
			}

			// Secondary targets are booked after the main target, each looked up by ID.
			for(int i = 0; i < SecondaryTargetIDs.Count; ++i) {
				RegisterDamageToAgent(AISystem.Instance.GetAgentRegFromID(SecondaryTargetIDs[i]));
			}
		}

		public void RevertDamage() {//called on DEATH, reverts damage since the target is dead.
			DamageOrderReverted = true;

			RevertDamageFromAgent(Target);

			for(int i = 0; i < SecondaryTargetIDs.Count; ++i) {
				RevertDamageFromAgent(AISystem.Instance.GetAgentRegFromID(SecondaryTargetIDs[i]));
			}
		}

		private List<AIRegisters> GetSplashTargetRegs() {
			List<AIRegisters> targetRegs = new List<AIRegisters>();
			// Splash reach is the diameter in grid units minus 100, compared with the grid
			// distance from the splash point to each candidate.
			int threshold = AIMath.RangeToGrid(DamageConfig.SizeDiameter) - 100;//how close do they have to get to the target to get splashed?

			List<AIRegisters> potentialTargets;
			// TargetFriendly 2 draws candidates from both teams, 1 from the source's team, and
			// anything else from the team of slot 1 - Slot.
			if(SourceConfig.TargetFriendly == 2) {
				potentialTargets = new List<AIRegisters>();
				potentialTargets.AddRange(AISystem.Instance.GetAllRegistersByTeam(0));
				potentialTargets.AddRange(AISystem.Instance.GetAllRegistersByTeam(1));
			} else if(SourceConfig.TargetFriendly == 1) {
				potentialTargets = AISystem.Instance.GetAllRegistersByTeam(AISystem.SlotToTeam(SourceConfig.Slot));
			} else {
				potentialTargets = AISystem.Instance.GetAllRegistersByTeam(AISystem.SlotToTeam(1 - SourceConfig.Slot));
			}

			for(int i = 0; i < potentialTargets.Count; ++i){
				AIRegisters targetReg = potentialTargets[i];

				if(!targetReg.Active) {
					continue;
				}

				if(targetReg.AgentID == TargetConfig.ID || SecondaryTargetIDs.Contains(targetReg.AgentID)) {
					continue;//Sorry this guy is a single damage target, can't splash him
				}

				if(targetReg.Data.MoveType > SourceConfig.TargetType) {//prioritizes aerial or ground units depending on the attack and unit type.
					continue;
				}

				int d = AIMath.GridDistance(DamageConfig.SplashX, DamageConfig.SplashY, 0, targetReg.PosX, targetReg.PosY, targetReg.Size);
				if(d <= threshold) {
					targetRegs.Add(targetReg);
				}
			}

			return(targetRegs);
		}

		/// <summary>
		/// Steps run in this order: the main target, then the secondary targets, then the splash
		/// targets found at this moment. Each target takes damage and is then queued for
		/// transformation.
		/// </summary>
		public bool ApplyDamage() {//Called on arrival of projectile.
			DamageOrderApplied = true;

			bool applied = ApplyDamageToAgent(Target);

			ApplyTransformToAgent(Target);//Deactivate the agent but reactivate it with new stats after the transform time.

			for(int i = 0; i < SecondaryTargetIDs.Count; ++i) {
				ApplyDamageToAgent(AISystem.Instance.GetAgentRegFromID(SecondaryTargetIDs[i]));
				ApplyTransformToAgent(AISystem.Instance.GetAgentRegFromID(SecondaryTargetIDs[i]));
			}

			if(DamageConfig.SizeDiameter > 0) {
				List<AIRegisters> splashTargetRegs = GetSplashTargetRegs();

				for(int i = 0; i < splashTargetRegs.Count; ++i) {
					AIRegisters targetReg = splashTargetRegs[i];
					// Splash targets are not booked in advance, so each is booked just before
					// damage is applied to it.
					RegisterDamageToAgent(targetReg);
					ApplyDamageToAgent(targetReg, true);
					ApplyTransformToAgent(targetReg);
					SplashTargetIDs.Add(targetReg.AgentID);
				}
			}

			// The indicator is posted only when the main target was hit or at least one agent was
			// splashed; the method returns true in every case.
			if(applied || SplashTargetIDs.Count > 0) {
				if(SourceConfig.MoveType < 3) {//dont fire attack indicator if agent is projectile or building.
					AIEventManager.Instance.Post(new AIEvent(null, AIEvent.AIEventTypes.SPLASH_INDICATOR, new AIConfig_Splash(DamageConfig.SplashX, DamageConfig.SplashY, DamageConfig.SizeDiameter)));
				}
			}

			if(TransformConfig != null) {//game manager will register the next transforms.
				AISystem.Instance.AddTransformConfig(TransformConfig);
			}

			return true;
		}

		/// <summary>
		/// Undoes a booking. Targets that were never booked are skipped. If the booking had pushed
		/// RegisteredHealth to zero or below and removing it lifts it above zero, the pending kill
		/// is cancelled, e.g. -10 plus 30 gives 20. The damage is then unbooked by registering its
		/// negative.
		/// </summary>
		private void RevertDamageFromAgent(AIRegisters targetRegisters) {
			if(targetRegisters == null) {
				AIDebug.LogError(">>> NULL TARGET REGISTER - Target: " + TargetID + " Source:" + (Source != null ? Source.KDID : SourceID) + "\n");
				return;
			}

			if(unregisteredTargetIDs != null && unregisteredTargetIDs.Contains(targetRegisters.AgentID)) {
				return;
			}

			int d = GetEffectiveDamageForTarget(targetRegisters);
			if(targetRegisters.RegisteredHealth <= 0 && targetRegisters.RegisteredHealth + d > 0) {
				targetRegisters.CancelKill();
			}
			targetRegisters.RegisterDamage(SourceID, -d, Tick, false);//cancel the damage order
		}

		private bool RegisterDamageToAgent(AIRegisters targetRegisters) {
			if(targetRegisters == null) {
				AIDebug.LogError(">>> NULL TARGET REGISTER - Target: " + TargetID + " Source:" + (Source != null ? Source.KDID : SourceID) + "\n");
				return false;
			}

			// Booking is refused when RegisteredHealth is already zero or below, for AgentType 2
			// and 4, and for the source itself when it attacks from its own origin. Refused IDs
			// are recorded so that a later revert does not undo what was never booked.
			bool canCut = targetRegisters.RegisteredHealth > 0 && targetRegisters.Data.AgentType != 2 && targetRegisters.Data.AgentType != 4;
			if(canCut && SourceConfig.AttackOriginOnSelf == 1 && targetRegisters.AgentID == SourceID) {
				canCut = false;
			}

			if(!canCut) {
				if(unregisteredTargetIDs == null) {
					unregisteredTargetIDs = new List<string>();
				}
				unregisteredTargetIDs.Add(targetRegisters.AgentID);
				return false;
			}

			int dmg = GetEffectiveDamageForTarget(targetRegisters);
			// Returns true only when the register call reports true; that result also triggers the
			// splash check below.
			if(targetRegisters.RegisterDamage(SourceID, dmg, Tick, TargetIsImmune)) {
				if(DamageConfig.SizeDiameter > 0) {//if any of the targets are now killed, check for the registered splash targets, if any said that they would die, don't register their death
					List<AIRegisters> splashTargets = GetSplashTargetRegs();
					if(splashTargets.Count > 0) {
						targetRegisters.KillAgentID = string.Empty;
					}
				}
				return true;
			}

			return false;
		}

		private bool ApplyDamageToAgent(AIRegisters targetRegisters, bool splash = false) {
			if(targetRegisters == null) {
				AIDebug.LogError(">>> NULL TARGET REGISTER - Target: " + TargetID + " Source:" + (Source != null ? Source.KDID : SourceID) + "\n");
				return false;
			}

			// Same eligibility rules as booking, but checked against current Health instead of
			// RegisteredHealth.
			bool canCut = targetRegisters.Health > 0 && targetRegisters.Data.AgentType != 2 && targetRegisters.Data.AgentType != 4;
			if(canCut && SourceConfig.AttackOriginOnSelf == 1 && targetRegisters.AgentID == SourceID) {
				canCut = false;
			}

			if(!canCut) {
				return false;
			}

			int dmg = GetEffectiveDamageForTarget(targetRegisters);
			targetRegisters.ApplyDamage(SourceID, dmg, TargetIsImmune);

			// SetImmune runs before the ImmuneCount check below, so that check sees the state
			// after this hit's own immunity.
			targetRegisters.SetImmune(AIMath.MilisecondsToTicks(DamageConfig.ImmuneDuration));

			if(targetRegisters.ImmuneCount == 0) {//only apply DoTs if the agent isnt immune
				// Knockback applies only to MoveType 1 or 2 targets, and only when the source
				// snapshot carries a knockback config.
				if(targetRegisters.Data.MoveType == 1 || targetRegisters.Data.MoveType == 2) {
					if (SourceConfig.KnockbackConfig != null) {
						targetRegisters.SetKnockback(SourceConfig.KnockbackConfig);
					}
				}
				targetRegisters.SetSlow(AIMath.MilisecondsToTicks(DamageConfig.SlowDuration));
				targetRegisters.SetBoost(AIMath.MilisecondsToTicks(DamageConfig.BoostDuration));
				targetRegisters.SetStun(AIMath.MilisecondsToTicks(DamageConfig.StunDuration));
				targetRegisters.SetFreeze(AIMath.MilisecondsToTicks(DamageConfig.FreezeDuration));
			}

			// Any positive damage raises a target whose AIState is below 1 to state 1.
			if(dmg > 0 && targetRegisters.AIState < 1) {
				targetRegisters.SetAIState(1);
			}

			return true;
		}

		private int GetEffectiveDamageForTarget(AIRegisters targetRegisters) {
			// The override also rewrites DamageConfig and sets its diameter to 0. Because
			// ApplyDamage computes the main target's damage before its splash check, splash is
			// skipped once this has run.
			if(OverrideDamage > 0) {
				DamageConfig.Damage = OverrideDamage;
				DamageConfig.TowerDamage = OverrideDamage;
				DamageConfig.SizeDiameter = 0;
				return OverrideDamage;
			}

			int dmg = DamageConfig.Damage;

			if(targetRegisters.Objective > 0) {//is this target a tower?
				dmg = this.DamageConfig.TowerDamage;
			}

			// E.g. 100 damage with TargetCount 3 gives 33 to each target.
			dmg /= TargetCount;//this value is passed around and replaced while transformation check down the chain.

			return dmg;
		}

		/// <summary>
		/// A target is queued only when this order has a transform config, the target has MoveType
		/// 1 or 2, and its NotTransformable is 0.
		/// </summary>
		private void ApplyTransformToAgent(AIRegisters targetRegisters) {
			if(TransformConfig != null && targetRegisters != null) {
				if(targetRegisters.Data.MoveType == 1 || targetRegisters.Data.MoveType == 2) {
					if(targetRegisters.Data.NotTransformable == 0) {
						TransformConfig.TransformRegisters.Add(targetRegisters);
					}
				}
			}
		}

		/// <summary>
		/// Shifts the landing tick by currentDelay × AISystem.Boost / 100: earlier when a boost
		/// starts and back when it ends. IsBoosted stops the shift from being applied twice, e.g.
		/// delay 30 with Boost 50 moves Tick by 15.
		/// </summary>
		public void AdjustTickOnBoost(int attackStartTick, int currentDelay, bool start) {
			FInt myDelay = (FInt)currentDelay;
			FInt boostNum = (FInt)AISystem.Boost;
			FInt adjustment = myDelay * boostNum / (FInt)NumberManager.OneHundred;

			if(start && !IsBoosted) {
				Tick -= adjustment.IntValue;
			} else if(!start && IsBoosted){
				Tick += adjustment.IntValue;
			}
			this.IsBoosted = start;
		}

		/// <summary>
		/// Mirrors the boost adjustment: a starting slow delays Tick by currentDelay ×
		/// AISystem.Slow / 100, ending it brings Tick back, and IsSlowed guards against a double
		/// shift.
		/// </summary>
		public void AdjustTickOnSlow(int attackStartTick, int currentDelay, bool start) {
			FInt myDelay = (FInt)currentDelay;
			FInt slowNum = (FInt)AISystem.Slow;
			FInt adjustment = myDelay * slowNum / (FInt)NumberManager.OneHundred;

			if(start && !IsSlowed) {
				Tick += adjustment.IntValue;
			} else if(!start && IsSlowed) {
				Tick -= adjustment.IntValue;
			}
			this.IsSlowed = start;
		}

		[Serializable]
		public class AIRegConfig {
			public string ID;
			public int Slot;
			public int ProgramIndex;
			public int PosX;
			public int PosY;
			public int TargetFriendly;
			public int AttackOriginOnSelf;
			public int TargetType;
			public int MoveType;
			[JsonIgnore]
			public AIConfig_Knockback KnockbackConfig;

			public AIRegConfig(AIRegisters reg) {
				ID = reg.AgentID;
				Slot = reg.Slot;
				PosX = reg.PosX;
				PosY = reg.PosY;
				TargetFriendly = reg.Data.TargetFriendly;
				TargetType = reg.Data.TargetType;
				MoveType = reg.Data.MoveType;
				ProgramIndex = reg.ProgramIndex;
				AttackOriginOnSelf = reg.Data.AttackOriginOnSelf;
				KnockbackConfig = AIConfig_Knockback.CreateConfig(reg);
			}

			public AIRegConfig() {}
		}

		/// <summary>
		/// Rounds t up to a 1/30 second step, then multiplies by 30 and truncates to an int frame
		/// count.
		/// </summary>
		public static int FrameFromTime(float t) {
			float thirtyFrame = RoundTimeToNearestIntervalInSeconds(t);
			int frame = (int)(thirtyFrame * 30.0f);
			return frame;
		}

		public static float RoundTimeToNearestIntervalInSeconds(float t) {
			//0.03333333333 " 0.06666666666" "0.09999999999" "0.1333333333" "0.166666666"
			float sixtyFrameDecimal = 0.03333333333f;
			// Negative times are treated as 0 before rounding up.
			if(t <= 0.0f) {
				t = 0.0f;
			}

			float thirtyFrame = (Mathf.Ceil((float)(t / sixtyFrameDecimal))) * sixtyFrameDecimal;
			return(thirtyFrame);
		}
	}
}
