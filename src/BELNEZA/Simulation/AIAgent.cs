using Newtonsoft.Json;

namespace BELNEZA.Simulation
{
	[System.Serializable]
	public partial class AIAgent
	{
		public int HordeIndex;
		
		// used for evaluation during Server AI Simulation ONLY. Not to be serialized and sent to clients!
		[System.NonSerialized]
		public AIProgram AIProg;
		
		public AIRegisters Registers;
		
		private bool _frozen = false;
		private bool _waiting = false; // For waiting on timeline commands
		private int _delayCounter = 0;
		private int _actDelay = 0;

		public const int AISTATE_SLEEP = 0;
		public const int AISTATE_ACTIVE = 1;
		
		/// <summary>
		/// After a one-tick delay the engine can see the spawned object before any attack is
		/// scheduled against it.
		/// </summary>
		private const int FRAME_DELAY = 1; // Tick delay for game engine to recognize gameobject by the time an attack is scheduled
		public enum ProgramStates
		{
			DEPLOY,
			SPAWN,
			ACT,
			DEATH
		}

		public AIAgent()
		{
		}
		
		/// <summary>
		/// Spawned agents start in the SPAWN program; all others start in DEPLOY.
		/// </summary>
		public AIAgent(int x, int y, int slot, AgentData data, bool spawned = false)
		{
			Registers = new AIRegisters();
			AIProg = new AIProgram();
			Registers.ApplyData(slot, x, y, data);
			if (spawned)
			{
				ChangeProgram(ProgramStates.SPAWN);
			}
			else
			{
				ChangeProgram(ProgramStates.DEPLOY);
			}
		}

		[JsonIgnore]
		public string DataID
		{
			get { return Registers.Data.DataID; }
		}

		public string AgentID
		{
			get { return Registers.AgentID; }
			set { Registers.AgentID = value; }
		}

		public bool IsFrozen
		{
			get { return _frozen; }
		}

		public bool IsWaiting
		{
			get { return _waiting; }
		}

		/// <summary>
		/// This overwrites rather than adds to the delay, and the delay is used only the next time
		/// the agent enters ACT.
		/// </summary>
		public void AddActDelay (int count)
		{
			_actDelay = count;
		}

		/// <summary>
		/// Delays are cleared on every program change; the pending act delay becomes an interrupt
		/// once, on entering ACT.
		/// </summary>
		public void ChangeProgram(ProgramStates program)
		{
			Registers.ClearDelays();
			Registers.ProgramIndex = (int)program;
			if (Registers.ProgramIndex == (int)ProgramStates.ACT)
			{
				Registers.AddInterrupt(_actDelay);
				_actDelay = 0;
			}
			AIProg.Load(Registers);
		}

		public void SetWait(bool wait)
		{
			_waiting = wait;
		}
		
		/// <summary>
		/// Freezing also puts the agent in the waiting state, and unfreezing clears that state.
		/// </summary>
		public void SetFrozen(bool frozen)
		{
			_frozen = frozen;
			SetWait(frozen);
			
		}
		
		/// <summary>
		/// Ready is set after FRAME_DELAY calls, even while the agent is frozen or destroyed.
		/// </summary>
		public void Execute()
		{
			if(AIProg != null && (!_frozen && !Registers.Destroy))
			{
				Registers.AttackFrame = false;
				AIProg.Execute(Registers);
				if (Registers.ProgramIndex == (int)ProgramStates.ACT) // Passive events are only executed on goal positioning.
				{
					Registers.ExecutePassives();
				}
			}
			
			if (_delayCounter < FRAME_DELAY)
			{
				_delayCounter ++;
				if (_delayCounter == FRAME_DELAY)
				{
					Registers.Ready = true;
				}
			}
		}
	}
}
