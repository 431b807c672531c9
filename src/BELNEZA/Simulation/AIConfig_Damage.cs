/*
 * Builds the damage payload for one hit from the source agent's data. The source's program state
 * picks the spawn, act or death set of fields, then both damage amounts are scaled by a percentage
 * taken from the source's combo. The splash point starts at the target's position and can be moved
 * later with SetSplashPosition.
 */
using UnityEngine;
using System;

namespace BELNEZA.Simulation {
	[System.Serializable]
	public class AIConfig_Damage {
		public int Damage;
		public int TowerDamage;
		public int SizeDiameter;

		public int SplashX;
		public int SplashY;

		public int FreezeDuration;
		public int StunDuration;
		public int SlowDuration;
		public int BoostDuration;
		public int KnockbackDuration;
		public int ImmuneDuration;

		public AIConfig_Damage() {}

		public AIConfig_Damage(AIRegisters source, AIRegisters target) {
			SplashX = target.PosX;
			SplashY = target.PosY;

			// A program state other than SPAWN, ACT or DEATH sets no damage, diameter or
			// durations, so those fields keep their zero defaults before the scaling below.
			switch((AIAgent.ProgramStates)source.ProgramIndex) {
				case AIAgent.ProgramStates.SPAWN:
					Damage = source.Data.SpawnDamage;
					TowerDamage = Damage;
					SizeDiameter = source.Data.SpawnDamageDiameter;
					FreezeDuration = source.Data.FreezeDurationOnSpawn;
					SlowDuration = source.Data.SlowDurationOnSpawn;
					StunDuration = source.Data.StunDurationOnSpawn;
					BoostDuration = source.Data.BoostDurationOnSpawn;
					ImmuneDuration = source.Data.ImmuneDurationOnSpawn;
					break;
				case AIAgent.ProgramStates.ACT:
					SizeDiameter = source.Data.SplashDiameter;
					Damage = source.Data.Damage;
					FreezeDuration =  source.Data.FreezeDuration;
					SlowDuration = source.Data.SlowDuration;
					StunDuration = source.Data.StunDuration;
					BoostDuration = source.Data.BoostDuration;
					ImmuneDuration = source.Data.ImmuneDuration;
					// While charged, a charge value replaces the normal one only where it is
					// positive; when not charged, a positive crown tower value sets TowerDamage.
					if(source.Charge > 0) {
						if(source.Data.ChargeDamage > 0) {
							Damage = source.Data.ChargeDamage;
						}
						if(source.Data.ChargeCrownTowerDamage > 0) {
							TowerDamage = source.Data.ChargeCrownTowerDamage;
						}
					} else if(source.Data.CrownTowerDamage > 0) {
						TowerDamage = source.Data.CrownTowerDamage;
					}

					// Falls back to Damage when no tower-specific value was set, e.g. Damage 100
					// with CrownTowerDamage 0 gives TowerDamage 100.
					if(TowerDamage == 0) {
						TowerDamage = Damage;
					}

					break;
				case AIAgent.ProgramStates.DEATH:
					Damage = source.Data.DeathDamage;
					TowerDamage = Damage;
					SizeDiameter = source.Data.DeathDamageDiameter;
					FreezeDuration = source.Data.FreezeDurationOnDeath;
					SlowDuration = source.Data.SlowDurationOnDeath;
					StunDuration = source.Data.StunDurationOnDeath;
					BoostDuration = source.Data.BoostDurationOnDeath;
					ImmuneDuration = source.Data.ImmuneDurationOnDeath;
					break;
			}

			// Negative amounts are clamped to 0; otherwise both go through AIMath.IntPercent with
			// the curve percentage, so Damage and TowerDamage are scaled by the same factor.
			int percent = AgentUtility.GetDamageAtCurve(source.Data, source.Combo);
			Damage = Damage < 0 ? 0 : AIMath.IntPercent(Damage, percent);
			TowerDamage = TowerDamage < 0 ? 0 : AIMath.IntPercent(TowerDamage, percent);
		}

		public void SetSplashPosition(int x, int y) {
			SplashX = x;
			SplashY = y;
		}
	}
}
