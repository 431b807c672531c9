/*
 * Builds AIAgent objects from AgentData entries and grid positions, and links each agent to the
 * registers of the agent built just before it. CreateAgents only returns the list it builds.
 * CreateAgentsAndCommand also clamps each spawn position and writes it back into the data. It then
 * queues one AISystem command per agent, with staggered spawn ticks and act delays, and attaches
 * creation events to the first and last commands. The public CreateAgent overload always passes
 * objective 0.
 */
using System.Collections.Generic;
using BELNEZA.Simulation;
using UnityEngine;

public class AIAgentFactory
{
	/// <summary>
	/// The previousHorde argument is forwarded with objective 0.
	/// </summary>
	public static AIAgent CreateAgent(int x, int y, int slot, AgentData data, bool spawned = false, AIRegisters previousHorde = null)
	{
		return CreateAgent(x, y, slot, data, 0, spawned, previousHorde);
	}
	
	/// <summary>
	/// The previous-horde link is set only when the data's ScanPreviousHordeAgentAttack flag equals
	/// 1 and a predecessor exists. The objective is written after the constructor has run.
	/// </summary>
	private static AIAgent CreateAgent(int x, int y, int slot, AgentData data, int objective, bool spawned = false, AIRegisters previousHorde = null)
	{
		AIAgent newAgent = new AIAgent(x, y, slot, data, spawned);
		if (newAgent.Registers.Data.ScanPreviousHordeAgentAttack == 1 && previousHorde != null)
		{
			newAgent.Registers.PreviousHordeAgent = previousHorde;
		}
		newAgent.Registers.Objective = objective;
		
		return newAgent;
	}

	public static List<AIAgent> CreateAgents(int slot, List<AgentData> datas, List<IntVector2> layouts, int objectiveIndex, bool spawned = false)
	{
		List<AIAgent> agents = new List<AIAgent>();
		AIRegisters previousHorde = null;
		// A count mismatch is only logged and the loop still walks datas. Extra datas fall back to
		// layouts[0], so layouts needs at least one entry.
		if (datas.Count != layouts.Count)
		{
			HailDebug.Error("AgentDatas [" + datas.Count + "] not equal to Layouts [" + layouts.Count + "]");
		}
		
		for (int i = 0; i < datas.Count; i ++)
		{
			IntVector2 spawnPos = layouts[0];
            if (i < layouts.Count)
			{
				spawnPos = layouts[i];
			}
			AIAgent newAgent = CreateAgent(spawnPos.X, spawnPos.Y, slot, datas[i], objectiveIndex, spawned, previousHorde);
			newAgent.HordeIndex = i;
			agents.Add(newAgent);
			// Each agent's registers become the predecessor of the next agent, so agent i links to
			// agent i-1 and the first agent has no link.
			previousHorde = newAgent.Registers;
		}
		return agents;
	}
	
	public class Config
	{
		public int Tick;
		public int Slot;
		public List<AgentData> AgentDatas;
		public IntVector2 Origin;
		public List<IntVector2> Layouts;
		public bool ShowTimer;
		public bool Spawned;
		public int SpawnInterval;
		public int ActInterval;
		public int DeployTime;
	}
	
	public static void CreateAgentsAndCommand(Config config, AISystem aiSystem, string actionID = "")
	{
		// An empty list is only logged; the loop then does nothing and no commands are queued.
		if (config.AgentDatas.Count < 1)
		{
			HailDebug.Error("AgentDatas count is < 1");
		}
		
		List<AIAgent> agents = new List<AIAgent>();
		AIRegisters previousHorde = null;
		
		for (int i = 0; i < config.AgentDatas.Count; i ++)
		{	
			IntVector2 spawnPos = config.Layouts[0];
            if (i < config.Layouts.Count)
			{
				spawnPos = config.Layouts[i];
			}
			// Each pass overwrites DeployTime with the first data's value, so the config ends up
			// holding AgentDatas[0].DeployTime.
			config.DeployTime = config.AgentDatas[0].DeployTime;
			// The position is clamped to bridges relative to Origin.Y and then to world bounds.
			// The clamped value and the slot are stored back into the data, and the objective here
			// is always 0.
			AIWorld.ClampToBridges(ref spawnPos.X, ref spawnPos.Y, config.Origin.Y);
			AIWorld.ClampInBounds(ref spawnPos.X, ref spawnPos.Y);
			config.AgentDatas[i].SpawnX = spawnPos.X;
			config.AgentDatas[i].SpawnY = spawnPos.Y;
			config.AgentDatas[i].Slot = config.Slot;
			AIAgent newAgent = CreateAgent(spawnPos.X, spawnPos.Y, config.Slot, config.AgentDatas[i], 0, config.Spawned, previousHorde);
			newAgent.HordeIndex = i;
			agents.Add(newAgent);
			previousHorde = newAgent.Registers;
		}
		
		List<AIEvent> onFirstCreated = new List<AIEvent>(); List<AIEvent> onLastCreated = new List<AIEvent>();
		if (agents.Count > 0)
		{
			// The DEPLOY_SUCCESSFUL event names the first agent but is handed only to the last
			// agent's command.
			onLastCreated.Add(new AIEvent(agents[0], AIEvent.AIEventTypes.DEPLOY_SUCCESSFUL, config));
		}

		for (int i = 0; i < agents.Count; i ++)
		{
			if (!config.Spawned)
			{
				// PRESPAWN events are built only when agents are not marked as spawned. The
				// onFirstCreated list is passed only to the command at index 0.
				onFirstCreated.Clear();
				onFirstCreated.Add(new AIEvent(null, AIEvent.AIEventTypes.PRESPAWN, config.AgentDatas[i]));
			}
			// Delays scale with the index; for example, with ActInterval 5 and SpawnInterval 10,
			// agent 2 gets an act delay of 10 and a command tick of Tick+20.
			agents[i].AddActDelay(i * config.ActInterval);
			CreateAgentAISystemCommand aiSystemCommand = new CreateAgentAISystemCommand(agents[i], config.Tick + i*config.SpawnInterval, aiSystem, actionID,
			                                                                            i == 0 ? onFirstCreated : new List<AIEvent>(),
			                                                                            i == agents.Count -1 ? onLastCreated : new List<AIEvent>());
			aiSystem.AddAISystemCommand(aiSystemCommand);
		}
	}
}
