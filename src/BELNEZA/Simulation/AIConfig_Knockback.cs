/*
 * Builds a knockback description from an agent's registers. Force and decay are picked by program
 * state, and the config also records the push origin, the team and whether distance uses only the
 * Y axis. It returns null when the registers are null or none of the spawn, death or act forces is
 * positive.
 */
using UnityEngine;

namespace BELNEZA.Simulation {
	[System.Serializable]
	public class AIConfig_Knockback {
		public int Team;
		public int Decay;
		public int Force;
		public int PosX;
		public int PosY;
		public bool DistanceYOnly;

		public AIConfig_Knockback() {}

		/// <summary>
		/// Serves both as the percentage passed to IntPercent for each state's decay and as the
		/// fallback decay.
		/// </summary>
		private static int _decay = 10;
		public static AIConfig_Knockback CreateConfig(AIRegisters reg) {
			if(reg == null || (reg.Data.SpawnKnockbackForce <= 0 && reg.Data.DeathKnockbackForce <= 0 && reg.Data.KnockbackForce <= 0)) {
				return(null);
			}
			AIConfig_Knockback config = new AIConfig_Knockback();
			
			switch((AIAgent.ProgramStates)reg.ProgramIndex) {
				case AIAgent.ProgramStates.SPAWN:
					config.Decay = AIMath.IntPercent(reg.Data.SpawnKnockbackDecay, _decay);
					config.Force = reg.Data.SpawnKnockbackForce;
					break;
				case AIAgent.ProgramStates.DEATH:
					config.Decay = AIMath.IntPercent(reg.Data.DeathKnockbackDecay, _decay);
					config.Force = reg.Data.DeathKnockbackForce;
					break;
				case AIAgent.ProgramStates.ACT:
					config.Decay = AIMath.IntPercent(reg.Data.KnockbackDecay, _decay);
					config.Force = reg.Data.KnockbackForce;
					break;
			}

			// A decay of zero or below, including the default left by a state outside the switch,
			// is replaced by _decay (10).
			if(config.Decay <= 0) {
				config.Decay = _decay;
			}

			if(reg.Data.SpawnFromBase == 1) {//if this agent is building a bridge kill anything that is touching the bridge like bridge check.
				config.PosX = 9000;
				config.PosY = 3000;
			} else {
				config.PosX = reg.PosX;
				config.PosY = reg.PosY;
			}
			config.Team = AISystem.SlotToTeam(reg.Slot);
			config.DistanceYOnly = reg.Data.DistanceYOnly == 1;

			return(config);
		}
	}
}
