/*
 * Collects what an agent creates in a given program state: stat JSON names looked up by unit ID,
 * per-unit counts, a layout string, a spawn interval and a level. It then turns these into the
 * AgentDatas list through AgentData.CreateMultiplesOfAgents under the parent's card ID.
 */
using System.Collections.Generic;
namespace BELNEZA.Simulation {
	public class AIConfig_Spawn {
		public AIRegisters Parent;
		public List<AgentData> AgentDatas = new List<AgentData>();
		public string SpawnLayout = string.Empty;
		public int SpawnInterval;

		public AIConfig_Spawn(AIRegisters parent, AIAgent.ProgramStates state) {
			Parent = parent;
			// Read from SpawnFrameOffset whatever the state.
			SpawnInterval = Parent.Data.SpawnFrameOffset;

			List<string> jsonNames = new List<string>();
			List<int> spawnCount = new List<int>();

			int level = parent.Data.Level;
			switch(state) {
				case AIAgent.ProgramStates.SPAWN:
					for(int i = 0; i < parent.Data.SpawnOnSpawnUnitID.Count; ++i) {
						// Only unit IDs present in the game data dictionary contribute a JSON
						// name.
						if(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary().ContainsKey(Parent.Data.SpawnOnSpawnUnitID[i])) {
							jsonNames.Add(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary()[Parent.Data.SpawnOnSpawnUnitID[i]]);
						}
					}
					SpawnLayout = Parent.Data.SpawnOnSpawnLayout;
					spawnCount.AddRange(Parent.Data.SpawnOnSpawnCount);
					// An offset of -1 fixes the level at 1; otherwise the offset is added to the
					// parent's level, e.g. level 5 with offset 2 gives 7.
					level = (Parent.Data.SpawnOnSpawnLevelOffset == -1 ? 1 : Parent.Data.SpawnOnSpawnLevelOffset + level);
					break;
				case AIAgent.ProgramStates.ACT:
					for(int i = 0; i < parent.Data.SpawnUnitID.Count; ++i) {
						if(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary().ContainsKey(Parent.Data.SpawnUnitID[i])) {
							jsonNames.Add(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary()[Parent.Data.SpawnUnitID[i]]);
						}
					}
					SpawnLayout = Parent.Data.SpawnLayout;
					spawnCount.AddRange(Parent.Data.SpawnCount);
					level = (Parent.Data.SpawnLevelOffset == -1 ? 1 : Parent.Data.SpawnLevelOffset + level);
					break;
				case AIAgent.ProgramStates.DEATH:
					for(int i = 0; i < parent.Data.SpawnOnDeathUnitID.Count; ++i) {
						if(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary().ContainsKey(Parent.Data.SpawnOnDeathUnitID[i])) {
							jsonNames.Add(AISystem.Instance.GameDataProvider.GetUnitJSONDictionary()[Parent.Data.SpawnOnDeathUnitID[i]]);
						}
					}
					SpawnLayout = Parent.Data.SpawnOnDeathLayout;
					spawnCount.AddRange(Parent.Data.SpawnOnDeathCount);
					level = (Parent.Data.SpawnOnDeathLevelOffset == -1 ? 1 : Parent.Data.SpawnOnDeathLevelOffset + level);
					break;
			}
			// For a state other than SPAWN, ACT or DEATH, both lists are empty, the layout is
			// empty and the level is the parent's own.
			AgentDatas = AgentData.CreateMultiplesOfAgents(Parent.Data.CardID, level, jsonNames, spawnCount);
		}
	}
}
