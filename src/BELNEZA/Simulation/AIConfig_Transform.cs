/*
 * Queues agents waiting to be turned into one model and transforms one of them on each
 * RunAndValidate call.
 */
using System;
using System.Collections.Generic;
namespace BELNEZA.Simulation {
	[System.Serializable]
	public class AIConfig_Transform {
		public string TransformCardID;
		public string TransformModelID;
		public int Duration;
		public int GridRange;

		public List<AIRegisters> TransformRegisters = new List<AIRegisters>();

		public AIConfig_Transform() {}

		/// <summary>
		/// Each call transforms the first queued register with agent data built at level 1 from the
		/// model's stats, removes it and returns false. It returns true with a null output once the
		/// queue is empty, so repeated calls drain it one register at a time.
		/// </summary>
		public bool RunAndValidate(out AIRegisters current) {
			if(TransformRegisters.Count > 0) {
				current = TransformRegisters[0];
				TransformRegisters[0].ApplyTransformation(
					AgentData.CreateAgent(TransformCardID, 1, AISystem.Instance.GameDataProvider.GetUnitModel(TransformModelID).StatsJSON), 
					Duration
				);
				TransformRegisters.RemoveAt(0);
				return(false);
			}

			current = null;
			return(true);
		}
	}
}
