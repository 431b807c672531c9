/*
 * Serializable kill scheduled for one agent; ApplyKill needs the non-serialized AIAgent set,
 * removes that agent's damager orders and moves it to the DEATH program.
 */
using System;

namespace BELNEZA.Simulation
{
	[System.Serializable]
	public class AIKillOrder {
		public string AgentId;
		public int Slot;
		public int Tick;
		[NonSerialized]
		public AIAgent AIAgent;
		public bool WasExecuted = false;
		public AIDamageOrder DamageOrder;

		public AIKillOrder() {
		}

		public AIKillOrder(string agentId, int slot, int tick, AIDamageOrder order = null) {
			AgentId = agentId;
			Tick = tick;
			Slot = slot;
			DamageOrder = order;
		}

		public void ApplyKill() {
			AISystem.Instance.RemoveDamagerOrdersBy(AgentId);

			// Skipping agents already in DEATH stops a repeated kill from restarting the death
			// program.
			if (AIAgent.Registers.ProgramIndex != (int)AIAgent.ProgramStates.DEATH) {
				AIAgent.ChangeProgram(AIAgent.ProgramStates.DEATH);
				AIAgent.Execute();
			}
		}
	}

}
