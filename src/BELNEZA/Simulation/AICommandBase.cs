/*
 * Base command whose Execute returns the given registers unchanged and whose ToString reports
 * Name, "NOOP" unless a subclass sets it.
 */
using UnityEngine;
using System;

namespace BELNEZA.Simulation {
	[System.Serializable]
	public class AICommandBase {
		protected string Name = "NOOP";
		public AICommandBase() {}

		public virtual AIRegisters Execute(AIRegisters reg) {
			return reg;
		}

		public override string ToString() {
			return Name;
		}
	}
}
