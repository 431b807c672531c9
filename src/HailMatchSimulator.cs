/*
 * Replays recorded match command lists through fresh AI simulations and looks for desyncs,
 * receiving snapshots through its IAISystemProfiler hooks. The consistency coroutine checks both
 * players' command lists, then simulates each player's data in turn: PublishSnapshot stores the
 * first run's snapshots per tick and compares the second run's against them. The server coroutine
 * simulates once and compares each tick's snapshot hash with the server's. simulationStage selects
 * PublishSnapshot's branch, and _endMatch and _threwDsync carry stop requests back to the loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Simulation;
using System;
using System.Linq;
using static BELNEZA.Simulation.AISystem;
using Newtonsoft.Json;


public class HailMatchSimulator : IAISystemProfiler, IAIEventListener
{
    private enum SimulationTestType
    {
        DETERMINISTIC_CHECK = 0,
        P1_P2_CONSISTENCY_CHECK,
        COMPARE_WITH_SERVER
    }

    /// <summary>
    /// Tick passed to the last FlagDesync call, -1 when none was given.
    /// </summary>
    private int _desyncAtTick = -1;
    private SimulationTestType simulationStage;

    private IGameDataProvider _GamedataProvider;

    // Consistency data
    private int _tickMin = -1;
    /// <summary>
    /// Inclusive tickCount window used by ShouldTakeSnapshot; a positive _tickMax also ends each
    /// consistency run after that many ticks.
    /// </summary>
    private int _tickMax = -1;
    /// <summary>
    /// Agent whose registers are captured into _logAgentRegA and _logAgentRegB, and whose ID goes
    /// to the AI logger inside the window.
    /// </summary>
    private string _logAgentID = string.Empty;

    /// <summary>
    /// Reference slot: runs whose CurrentSlot differs get the second snapshot's agent registers
    /// passed through NormalizeRegisters.
    /// </summary>
    private int NormalizeToSlot = 0;
    private int CurrentSlot = -1;


    private HailMode.HailData _dataP1;
    private HailMode.HailData _dataP2;

    // Simulation Data
    Dictionary<int, string> _serverSimulationHashesPerTick;
    /// <summary>
    /// Receives the tick and client description of a hash mismatch in the server comparison.
    /// </summary>
    Action<int, BELNEZA.Simulation.AISystem.AISystemSnapshotDescription> _desyncFoundCallback;
  




    private AISystem _aiSys;
    private bool _endMatch = false;
    private bool _threwDsync = false;
    private int tickCount = 0;

    /// <summary>
    /// First description seen for each tick; later descriptions for a tick already present are
    /// ignored.
    /// </summary>
    private Dictionary<int, AISystemSnapshotDescription> snapshotDescriptionsPerTick = new Dictionary<int,AISystemSnapshotDescription>();
    /// <summary>
    /// Deserialized snapshots from the first consistency run; the second run's snapshot at the same
    /// tick is compared with the stored one.
    /// </summary>
    Dictionary<int, AISystemSnapshot> snapshotsPerTick = new Dictionary<int,AISystemSnapshot>();
    int simulations = 0;



    /// <summary>
    /// Registers of _logAgentID from the stored and the new snapshot, overwritten at each compared
    /// tick while logging is on.
    /// </summary>
    AIRegisters _logAgentRegA;
    AIRegisters _logAgentRegB;


    public HailMatchSimulator()
    {       
        _GamedataProvider = new AISystemClientGameDataProvider();
    }

    /// <summary>
    /// With both tick bounds at 0 or below, every tick is snapshotted and each run goes to
    /// MatchOver.
    /// </summary>
    public void SimulateMatch(MonoBehaviour mono, HailMode.HailData dataP1, HailMode.HailData dataP2, int tickMin, int tickMax, string logAgentID="")
    {
        _dataP1 = dataP1;
        _dataP2 = dataP2;

        _tickMin = tickMin;
        _tickMax = tickMax;
        _logAgentID = logAgentID;
        
        mono.StartCoroutine(TestConsistency());
    }

    /// <summary>
    /// Only P1's data is replayed; a snapshotted tick missing from serverSimulationHashesPerTick
    /// makes the dictionary indexer in PublishSnapshot throw KeyNotFoundException.
    /// </summary>
    public void SimulateWithServerData(MonoBehaviour mono, HailMode.HailData dataP1, Dictionary<int, string> serverSimulationHashesPerTick, Action<int, BELNEZA.Simulation.AISystem.AISystemSnapshotDescription> desyncFound)
    {
        _dataP1 = dataP1;
        _serverSimulationHashesPerTick = serverSimulationHashesPerTick;
        _desyncFoundCallback = desyncFound;

        mono.StartCoroutine(TestConsistencyWithServerData());
    }

    public IEnumerator TestConsistencyWithServerData()
    {
        simulationStage = SimulationTestType.COMPARE_WITH_SERVER;
        snapshotDescriptionsPerTick.Clear();


        _aiSys = new AISystem(_GamedataProvider, false, false, _dataP1.MatchId);

        _aiSys.LocalPriority = _dataP1.ClientSlot;
        _aiSys.LoadSerializedCommands(_dataP1.SerializedCommands);
        _aiSys.RegisterProfiler(this);

        // Reset so flags left by an earlier test on this instance don't stop the loop at once.
        _endMatch = false;
        _threwDsync = false;

        while (!_aiSys.MatchOver && !_endMatch)
        {
            _aiSys.Tick();
            // Hands control back to Unity every 150 ticks (150, 300, and so on) so a long replay
            // is spread over frames.
            if(AISystem.Instance.TotalTicks%150 == 0)
            {
                yield return null;
            }

            if (_threwDsync)
                break;
        }

        // Catches a client match that ends early: 1200 server hashes against 1100 simulated ticks
        // is flagged.
        if(!_threwDsync && _serverSimulationHashesPerTick.Count > _aiSys.TotalTicks)
            FlagDesync("Dsync - Server has more ticks to evaluate " + _serverSimulationHashesPerTick.Count + " vs " + _aiSys.TotalTicks);
    }

    /// <summary>
    /// Runs P1's commands in three fresh systems without setting simulationStage, so snapshots go
    /// to whatever branch was set last.
    /// </summary>
    void TestDeterminism(HailMode.HailData dataP1, HailMode.HailData dataP2)
    {
        snapshotsPerTick.Clear();
        snapshotDescriptionsPerTick.Clear();

        for (int i=0; i< 3; ++i)
        {
            AISystem aiSys = new AISystem(_GamedataProvider, true, false, _dataP1.MatchId);

			aiSys.LocalPriority = dataP1.ClientSlot;
            aiSys.LoadSerializedCommands(dataP1.SerializedCommands);
            aiSys.RegisterProfiler(this);
            while (!aiSys.MatchOver)
            {
                aiSys.Tick();

                if (_threwDsync)
                    break;
            }

            simulations++;
        }
    }

    IEnumerator TestConsistency()
    {

        simulationStage = SimulationTestType.P1_P2_CONSISTENCY_CHECK;
        snapshotsPerTick.Clear();
        snapshotDescriptionsPerTick.Clear();

        CurrentSlot = -1;

        // Test basic inputs
        List<BELNEZA.Simulation.BaseAISystemCommand> p1Commands = _dataP1.SerializedCommands;
        List<BELNEZA.Simulation.BaseAISystemCommand> p2Commands = _dataP2.SerializedCommands;

        if(p1Commands.Count != p2Commands.Count)
        {
            FlagDesync("Dsync! - Commands Don't Match " + p1Commands.Count + " " + p2Commands.Count);
        }

        // Only entries that are card uses on both sides are compared; other command types at the
        // same index pass unchecked. Comparison stops at the end of the shorter list.
        for (int i=0; i< p1Commands.Count && i < p2Commands.Count; ++i)
        {
            UseCardAISystemCommand c1 = p1Commands[i] as UseCardAISystemCommand;
            UseCardAISystemCommand c2 = p2Commands[i] as UseCardAISystemCommand;

            if(c1 != null && c2 != null)
            {
                if(c1.CardId != c2.CardId || c1.Tick != c2.Tick)
                {
                    FlagDesync("Dsync! - Cards Don't Match " + i + " " + c1.CardId + " " + c2.CardId);
                }
            }

        }

        if (_threwDsync)
            yield break;


        // When P1 is in slot 1, P2's data runs first and P1's second; otherwise P1 runs first. The
        // first run fills snapshotsPerTick, the second is checked against it.
        for (int i = 0; i < 2; ++i)
        {
            HailMode.HailData data = null;
            switch(i)
            {
                case 0:
                {
                    data = _dataP1.ClientSlot == 1 ? _dataP2 : _dataP1;
                    break;
                }

                case 1:
                {
                    data = _dataP1.ClientSlot == 1 ? _dataP1: _dataP2;
                    break;
                }
            }
            
            CurrentSlot = data.ClientSlot;

            _aiSys = new AISystem(_GamedataProvider, true, false, data.MatchId);

			_aiSys.LocalPriority = data.ClientSlot;
            _aiSys.LoadSerializedCommands(data.SerializedCommands);
            _aiSys.RegisterProfiler(this);

            AIEventManager.Instance.RegisterForAllEvents(this);

            // tickCount, not TotalTicks, drives the snapshot window and the _tickMax stop; it
            // restarts at 0 for each run so both runs cover the same ticks.
            tickCount = 0;
            while (!_aiSys.MatchOver)
            {
                _aiSys.Tick();
                tickCount += 1;

                if(AISystem.Instance.TotalTicks%150 == 0)
                {
                    yield return null;
                }

                if (_tickMax < 0 && _threwDsync)
                {
                    break;
                }

                // With _tickMax 200, for example, the run stops once 200 ticks have been
                // simulated.
                if(_tickMax > 0 && tickCount >= _tickMax)
                {
                    break;
                }

                // Also yields after every tick, so a run advances one tick per frame.
                yield return null;
            }

            
            AIEventManager.Instance.UnRegisterForAllEvents(this);

            simulations++;
           
        }
    }

    void AnalizeTickForDeterminism(AISystemSnapshotDescription description, int currentTick)
    {
        if (!snapshotDescriptionsPerTick.ContainsKey(currentTick))
        {
            snapshotDescriptionsPerTick.Add(currentTick, description);
            return;
        }
    }

    /// <summary>
    /// The second run's snapshot is deserialized separately, so normalizing its agents leaves the
    /// stored first-run snapshot unchanged.
    /// </summary>
    void AnalizeTickForConsistency(AISystemSnapshotDescription description, int currentTick)
    {
        AISystemSnapshot currentSnap = JsonConvert.DeserializeObject<AISystemSnapshot>(description.serializedSnapshot);

        if (!snapshotsPerTick.ContainsKey(currentTick))
        {
            snapshotsPerTick.Add(currentTick, currentSnap);
        }
        else
        {
            AISystemSnapshot prevSnap = snapshotsPerTick[currentTick];
            AnalizeSnapshots(prevSnap, currentSnap);
	    }
    }
 
    void AnalizeSnapshots(AISystemSnapshot snap1, AISystemSnapshot snap2)
    {
        bool equal = CompareSnapshotAgents(snap1.agents, snap2.agents);
    }

	/// <summary>
	/// Both value lists are sorted by AgentIndex so agents pair by index regardless of dictionary
	/// order; pairs run to the end of the shorter list.
	/// </summary>
	private bool CompareSnapshotAgents(Dictionary<string, AIAgent> prevAgents, Dictionary<string, AIAgent> currentAgents)
	{
        bool agentsEqual = true;

        if (prevAgents.Count != currentAgents.Count)
        {
            FlagDesync("Dsync at " + _aiSys.TotalTicks + " - Agents don't match " + prevAgents.Count + " " + currentAgents.Count);
            agentsEqual = false;
        }

        foreach (KeyValuePair<string, AIAgent> kvp in prevAgents)
        {
            if (!currentAgents.ContainsKey(kvp.Key))
            {
                FlagDesync("Dsync at " + _aiSys.TotalTicks + " - Agent missing " + kvp.Key);
                agentsEqual = false;
            }
        }

        List<AIAgent> listP = prevAgents.Values.ToList<AIAgent>();
        listP.Sort((x, y) => x.Registers.AgentIndex.CompareTo(y.Registers.AgentIndex));

        List<AIAgent> listC = currentAgents.Values.ToList<AIAgent>();
        listC.Sort((x, y) => x.Registers.AgentIndex.CompareTo(y.Registers.AgentIndex));

        for (int j = 0; j < listP.Count && j < listC.Count; ++j)
        {
            agentsEqual = NormalizeAgentsAndCompare(listP[j], listC[j]);
        }

        return agentsEqual;
	}

    /// <summary>
    /// Agents with a nonzero Objective in both snapshots are accepted without a register check;
    /// only currentAgent is normalized.
    /// </summary>
    bool NormalizeAgentsAndCompare(AIAgent prevAgent, AIAgent currentAgent)
    {
        // Captures only for the logged agent and only while the system logger is on, which
        // ShouldTakeSnapshot switches on inside the window.
        if (_aiSys.AILoggerEnabled && prevAgent.AgentID == _logAgentID)
        {
            _logAgentRegA = prevAgent.Registers;

            _logAgentRegB = currentAgent.Registers;
        }

        if (prevAgent.Registers.Objective != 0 && currentAgent.Registers.Objective != 0)
        {
            return true;
        }

        if (ShouldNormalize())
        {
            NormalizeRegisters(currentAgent.Registers);
        }

        return RegistersAreEqual(prevAgent.Registers, currentAgent.Registers);

	}

    /// <summary>
    /// Works in place: PosX 5000, PosY 10000 and MoveX 3 become 13000, 22000 and -3; applying it
    /// twice restores the input.
    /// </summary>
    void NormalizeRegisters(AIRegisters registers)
    {
        registers.PosX = 18000 - registers.PosX;
        registers.PosY = 32000 - registers.PosY;

        registers.MoveX = -registers.MoveX;
        registers.MoveY = -registers.MoveY;
    }

    /// <summary>
    /// Reports only when equal is false, with the agent ID, field label, tickCount, TotalTicks and
    /// both register sets as JSON.
    /// </summary>
    void ThrowDsync(bool equal, AIRegisters registersA, AIRegisters registersB, string logInfo="")
    {
        if (!equal)
        {
            string seriReg = JsonConvert.SerializeObject(registersA);
            
            string seriReg2 = JsonConvert.SerializeObject(registersB);

            FlagDesync("Dsync " + registersA.AgentID + " " + logInfo + " " + tickCount + " " + _aiSys.TotalTicks + " " + seriReg + " " + seriReg2);
        }
    }

    /// <summary>
    /// Fields are checked in fixed order; once one differs, equal stays false and every later field
    /// is reported too, so the first label names the field that differed.
    /// </summary>
    private bool RegistersAreEqual(AIRegisters registersA, AIRegisters registersB)
    {
        bool equal = true;
        equal = equal && registersA.PosX == registersB.PosX;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "PosX");


        equal = equal && registersA.PosY == registersB.PosY;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "PosY");

        equal = equal && registersA.KDPosX == registersB.KDPosX;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "KDPosX");

        equal = equal && registersA.KDPosY == registersB.KDPosY;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "KDPosY");

        equal = equal && registersA.MoveX == registersB.MoveX;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "MoveX");

        equal = equal && registersA.MoveY == registersB.MoveY;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "MoveY");

        equal = equal && registersA.Health == registersB.Health;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "Health");

        equal = equal && registersA.RegisteredHealth == registersB.RegisteredHealth;
        if (!equal)
            ThrowDsync(equal, registersA, registersB, "RegisteredHealth");

        return equal;
    }

    bool ShouldNormalize()
    {
        // CurrentSlot 1 with NormalizeToSlot 0 normalizes; CurrentSlot 0 does not.
        return (CurrentSlot == NormalizeToSlot) ? false : true;
    }

    /// <summary>
    /// _endMatch is read by the server comparison loop; the consistency and determinism loops don't
    /// check it.
    /// </summary>
    void FlagDesync(string message, int tick = -1)
    {
        _desyncAtTick = tick;
        _endMatch = true;
    }
    #region IAISystemProfiler
    /// <summary>
    /// With _tickMin 100 and _tickMax 200, tickCount 100 through 200 are snapshotted with logging
    /// on; when neither bound is positive every tick is.
    /// </summary>
    bool IAISystemProfiler.ShouldTakeSnapshot(int totalTicks)
    {
        if (_tickMin > 0 || _tickMax > 0)
        {
            if (tickCount >= _tickMin && tickCount <= _tickMax)
            {
                _aiSys.AILoggerEnabled = true;
                _aiSys.AILoggerAgentID = _logAgentID;

                return true;
            }

            return false;
        }      
        else
        {
            return true;
        }
    }
    
    void IAISystemProfiler.PublishSnapshot(AISystemSnapshotDescription description, int currentTick)
    {
        if (simulationStage == SimulationTestType.DETERMINISTIC_CHECK)
        {
            AnalizeTickForDeterminism(description, currentTick);
        }
        else if (simulationStage == SimulationTestType.P1_P2_CONSISTENCY_CHECK)
        {
            AnalizeTickForConsistency(description, currentTick);
        }
        else if (simulationStage == SimulationTestType.COMPARE_WITH_SERVER)
        {
            if (!snapshotDescriptionsPerTick.ContainsKey(currentTick))
            {
                snapshotDescriptionsPerTick.Add(currentTick, description);

                string serverHash = _serverSimulationHashesPerTick[currentTick];
                if (!description.snapshotMD5.Equals(serverHash))
                {
                    _endMatch = true;
                    _threwDsync = true;

                    if(_desyncFoundCallback != null)
                    {
                        // The callback is queued through MainThreadManager rather than called
                        // here, and clears the field when it runs so later mismatches skip it.
                        MainThreadManager.Instance.QueueEvent(() =>
                        {
                            _desyncFoundCallback(currentTick, description);
                            _desyncFoundCallback = null;
                        });

                    }

                    FlagDesync("DESYNC AT TICK " + currentTick + "; CLIENT: " + description.snapshotMD5 + ", SERVER: " + serverHash, currentTick);
                }
            }
        }
    }

    void IAISystemProfiler.CommandAdded(BaseAISystemCommand command)
    {
    }

    /// <summary>
    /// Registered only during consistency runs; SPAWN and DEATH are matched without any action.
    /// </summary>
    public void OnAIEvent(AIEvent e)
    {
        if (e == null)
            return;

        switch (e.EventType)
        {
            case AIEvent.AIEventTypes.SPAWN:
                break;

            case AIEvent.AIEventTypes.DEATH:
                break;
        }
    }
    #endregion IAISystemProfiler
}
