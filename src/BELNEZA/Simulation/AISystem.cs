/*
 * Runs a tick-based battle simulation for two sides. It owns every agent, both sides' mana, the
 * match timers and scores, a per-tick command queue and the pending damage orders. A caller runs
 * Tick once per fixed step and LateTick after it. Tick feeds in due delayed commands, advances
 * timers and mana, and runs commands and agent programs. It then repeats damage and commands until
 * nothing new fires, pushes overlapping agents apart and advances cooldowns. The static Instance
 * points at the last system built; SlotToTeam, TeamToSlot and AddLambdaLog read it to map slots to
 * team 0 (the LocalPriority slot) or team 1. The class also answers KD-tree callbacks for target
 * searches and can snapshot, serialize and restore its state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using BELNEZA.Keystone;

namespace BELNEZA.Simulation
{
    public partial class AISystem : IKDTreeDelegate<AIRegisters>, IAIEventListener
    {
        /// <summary>
        /// Pairs the two sides' Player records: player is always team 0 and opponent team 1,
        /// whatever slot numbers they play in.
        /// </summary>
        [Serializable]
        public class State
        {
            public Player player;

            public Player opponent;

            public State()
            {
            }

            public State(Player player, Player opponent)
            {
                this.player = player;
                this.opponent = opponent;
            }

            /// <summary>
            /// The slot goes through SlotToTeam. With LocalPriority 1, slot 1 returns player and
            /// slot 0 returns opponent. With no Instance the slot number itself is treated as the
            /// team.
            /// </summary>
            public Player GetAIPlayerForSlot(int slot)
            {
                return (AISystem.SlotToTeam(slot) == 0) ? player : opponent;
            }
        }

        /// <summary>
        /// Per-side match state. energy is what SpendEnergy checks and deducts. displayEnergy is a
        /// separate counter moved by SpendDisplayEnergy and RefundDisplayEnergy and read by
        /// GetTicksUntilEnoughEnergy. The fields marked NonSerialized and JsonIgnore stay out of
        /// JSON snapshots, so a restore leaves them as they were.
        /// </summary>
        [Serializable]
        public class Player
        {
            /// <summary>
            /// Accumulates the Objective value of each side tower credited in the DEATH branch of
            /// OnAIEvent.
            /// </summary>
            public int objective;

            public int energy;

            /// <summary>
            /// Raised by one per side tower credited, never past 3. A king tower death sets it
            /// straight to 3.
            /// </summary>
            public int score;

            /// <summary>
            /// Cards used but not yet reloaded. StartUseCardCooldown raises it, except for a use
            /// made while cooldown is 0, and CountUseCardCooldown lowers it when a load fires.
            /// </summary>
            public int useCount;

            /// <summary>
            /// Remaining use-card cooldown in ticks. Each use adds the full cooldown and
            /// CountUseCardCooldown removes one per tick while it is above zero.
            /// </summary>
            public int cooldown;

            /// <summary>
            /// Counted up by one every tick in CountSpecialCooldown. OnAIEvent adds
            /// _specialCooldownTicks for the slot of a DEATH event's agent when a side tower falls.
            /// </summary>
            public int specialCooldown;

            [NonSerialized]
            [JsonIgnore]
            public int displayEnergy;

            [NonSerialized]
            [JsonIgnore]
            public AIBot bot;
        }

        /// <summary>
        /// Container for saved simulation state. CreateSnapshot fills it with the live collections
        /// and the live State object, so it changes with later ticks unless it is serialized at
        /// once.
        /// </summary>
        [Serializable]
        public class AISystemSnapshot
        {
            public int agentIndex;
            public int totalFixedUpdateCount;
            public State state;
            public List<AIDamageOrder> damageOrders;
            public Dictionary<string, AIAgent> agents;
        }

        /// <summary>
        /// What a profiler receives: the JSON snapshot, the string hash of that JSON, a ';'-joined
        /// dump of every agent's registers in snapshotMD5, the tick and the joined logs.
        /// </summary>
        public class AISystemSnapshotDescription
        {
            public int snapshotHash;

            public string snapshotMD5;

            public int tick;

            public List<string> logs;

            public string serializedSnapshot;
        }

        public class TowerAgents
        {
            public AIAgent MainTower;

            public List<AIAgent> SideTowers;
        }

        /// <summary>
        /// Observer hooks. ShouldTakeSnapshot is asked once per tick per registered profiler.
        /// PublishSnapshot gets the description only when it answers true. CommandAdded sees each
        /// UseCard or CreateTower command recorded while delayed loading is off.
        /// </summary>
        public interface IAISystemProfiler
        {
            bool ShouldTakeSnapshot(int totalTicks);

            void PublishSnapshot(AISystemSnapshotDescription description, int currentTick);

            void CommandAdded(BaseAISystemCommand command);
        }

        public const int BOT_AIROLE_OFFENSIVE = 0;

        public const int BOT_AIROLE_DEFENSIVE = 1;

        public const int BOT_AIROLE_SUPPORT = 2;

        public const int BOT_AIROLE_TANK = 3;

        public const int BOT_AIROLE_SPAWNER = 4;

        public const int BOT_AIROLE_BUILDING = 5;

        public const int BOT_AIACTION_play_next_f_unit = 0;

        public const int BOT_AIACTION_play_next_f_tower = 1;

        public const int BOT_AIACTION_play_next_e_unit = 2;

        public const int BOT_AIACTION_play_next_e_tower = 3;

        public const int BOT_AIACTION_play_bridge = 4;

        public const int BOT_AIACTION_target_e_tower = 5;

        public const int BOT_AIACTION_target_e_unit = 6;

        /// <summary>
        /// Objective values carried by tower agents. 1 and 2 are the side towers and 4 the king
        /// tower. GetClosestObjectiveAndDistance sorts towers by these values and OnAIEvent treats
        /// 4 as match-ending.
        /// </summary>
        public const int KING_TOWER_OBJECTIVE = 4;

        public const int LEFT_TOWER_OBJECTIVE = 1;

        public const int RIGHT_TOWER_OBJECTIVE = 2;

        public const int CARD_TYPE_TROOP = 0;

        public const int CARD_TYPE_BUILDING = 1;

        public const int CARD_TYPE_SPELL = 2;

        public const int CARD_TYPE_TOWER = 3;

        public const int CARD_TYPE_SPECIAL = 4;

        public const int MOVE_TARGET_TYPE_BUILDING = 0;

        public const int MOVE_TARGET_TYPE_GROUND = 1;

        public const int MOVE_TARGET_TYPE_AIR = 2;

        public const int MOVE_TARGET_TYPE_SPELL = 3;

        public const int MOVE_TARGET_TYPE_TROOP = 3;

        public const int SIZE_FACTOR = 2;

        public const int DIA_SQ_TO_RAD_SQ = 4;

        public const int DIA_TO_RAD = 2;

        /// <summary>
        /// Upper bound of the percentage clamp CheckForOverlaps uses to scale a push when the other
        /// agent has negative weight.
        /// </summary>
        public const int INTERRUPT = 100;

        /// <summary>
        /// Added to an agent's Sight in GetClosestTargetAndDistance before conversion to grid
        /// units, widening the search slightly.
        /// </summary>
        public const int RANGE_BUFFER = 5;

        public const int KNOCKBACK_STRENGTH = 33;

        /// <summary>
        /// TrimAILog also uses this value as the line limit of each agent's debug log.
        /// </summary>
        public const int KNOCKBACK_ROLLOFF = 10;

        public const int KNOCKBACK_STOP = 4;

        public const int KNOCKBACK_SMOOTH_OUT = 2;

        public const int LEFT_TOWER_OBJECTIVE_INDEX = 1;

        public const int RIGHT_TOWER_OBJECTIVE_INDEX = 2;

        public const int CENTRAL_TOWER_OBJECTIVE_INDEX = 4;

        public const int TRANSFORM_PER_TICK = 3;

        public const float FRAMES_TO_SECONDS = 0.033f;

        /// <summary>
        /// Slot number that maps to team 0. SlotToTeam, TeamToSlot and GetInversePosition all read
        /// it through Instance, so it must be set before slot-dependent calls give the intended
        /// sides.
        /// </summary>
        public int LocalPriority;

        /// <summary>
        /// Seeded in the constructor from AIHashCode of the match id. Two systems built with the
        /// same id draw the same sequence of numbers.
        /// </summary>
        public System.Random SeededRand;

        /// <summary>
        /// Current tick. It is incremented only as the last step of a completed Tick and
        /// overwritten by RestoreAISystemState.
        /// </summary>
        private int _totalFixedUpdateCount;

        private double _startTimestamp;

        private IGameDataProvider _gameDataProvider;

        private int _maxMana;

        private int _cooldown;

        public int _regularTimeTicks;

        /// <summary>
        /// Tick at which ManaGenerationInterval is replaced: the regular timer minus the escalation
        /// length, converted to ticks. A 180 s timer with 60 s escalation switches at second 120.
        /// </summary>
        private int _escalationTimeTick;

        /// <summary>
        /// End of overtime in ticks: regular time plus overtime length. ExecuteAIStateChanges posts
        /// TIMER_END once the counter reaches it.
        /// </summary>
        private int _overTimeTicks;

        private int _specialCooldownTicks;

        /// <summary>
        /// Set by every energy change and cleared by NotifyManaChange, so at most one
        /// ENERGY_GENERATION event is posted per tick however many changes happened.
        /// </summary>
        private bool manaChanged;

        /// <summary>
        /// Set when regular time ends with equal scores. While it is set, the next side tower
        /// destroyed ends the match in OnAIEvent.
        /// </summary>
        private bool isOverTime;

        /// <summary>
        /// When true, LoadSerializedCommands routes commands through delayedCommandsDictionary, and
        /// PreEnqueueCommandProcessing records nothing in serializedCommands.
        /// </summary>
        private bool addDelayed;

        private State _state;

        private bool _isSandboxMode;

        private bool _isFTEMode;

        /// <summary>
        /// Next index to hand out. RegisterAgent assigns it and then increments it. The agent
        /// buffer and profiler snapshots sort by it, so agents act in registration order on every
        /// run.
        /// </summary>
        private int agentIndex = 1;

        /// <summary>
        /// Reused each tick. It holds a sorted copy of Agents taken before agent programs run, so
        /// agents registered later in the tick first act on the next one.
        /// </summary>
        private List<AIAgent> _agentBuffer = new List<AIAgent>();

        /// <summary>
        /// Both pending and executed orders. Executed ones stay until LateTick removes them, so
        /// FindDamageOrder can still see hits from the current tick.
        /// </summary>
        private List<AIDamageOrder> _damageOrders = new List<AIDamageOrder>();

        /// <summary>
        /// Keys exist only for slots 0 and 1, added in the constructor. RegisterObjective ignores
        /// any other slot.
        /// </summary>
        private Dictionary<int, int> _slotObjective = new Dictionary<int, int>();

        /// <summary>
        /// Rebuilt every tick from active agents. A team-0 agent searches the opponent tree and a
        /// team-1 agent searches the player tree.
        /// </summary>
        private KDTree<AIRegisters> _playerAgentsTree;

        private KDTree<AIRegisters> _opponentAgentsTree;

        private KDTreeBoundingBox _maxBoundingBox;

        /// <summary>
        /// Pending transforms. RunTransformConfig removes at most one finished entry per tick.
        /// </summary>
        private List<AIConfig_Transform> _transformConfig = new List<AIConfig_Transform>();

        /// <summary>
        /// Shared result list of GetAgentsFromRange and GetAgentsFromAgentSight. Each call clears
        /// it, so callers must copy the result before calling either method again.
        /// </summary>
        private List<AIAgent> _tempAgentList = new List<AIAgent>();

        private List<string> _tempStrList = new List<string>();

        private List<IAISystemProfiler> aiSystemProfilers = new List<IAISystemProfiler>();

        /// <summary>
        /// Filled by RegisterTowerAgents, and by RestoreAISystemState from agents with Objective
        /// above zero. Element 0 of each list receives ACTIVATE_SPECIAL events for that side.
        /// </summary>
        private List<AIAgent> _playerTowers = new List<AIAgent>(3);

        private List<AIAgent> _opponentTowers = new List<AIAgent>(3);

        /// <summary>
        /// Registers of this tick's active agents by team. They are refilled before the KD trees
        /// are built and are returned by GetAllRegistersByTeam.
        /// </summary>
        private List<AIRegisters> _playerAgents = new List<AIRegisters>(50);

        private List<AIRegisters> _opponentAgents = new List<AIRegisters>(50);

        public bool AILoggerEnabled;

        private List<string> _currentTickLogs = new List<string>();

        public List<string> _overallSimLogs = new List<string>();

        private string _kdLog;

        /// <summary>
        /// Per-agent comma-separated debug log, one line per AddAILog call, trimmed to a fixed
        /// number of lines by TrimAILog.
        /// </summary>
        public Dictionary<string, System.Text.StringBuilder> _aiLogs = new Dictionary<string, StringBuilder>();

        public Dictionary<string, AIAgent> Agents = new Dictionary<string, AIAgent>();

        /// <summary>
        /// UseCard and CreateTower commands accepted while addDelayed is false.
        /// GetSerializedCommands returns them, and they can be replayed through
        /// LoadSerializedCommands.
        /// </summary>
        public List<BaseAISystemCommand> serializedCommands = new List<BaseAISystemCommand>();

        /// <summary>
        /// Commands keyed by the tick they run on. Entries stay after running and carry
        /// AlreadyExecuted, so later passes over the same tick skip them.
        /// </summary>
        public Dictionary<int, List<BaseAISystemCommand>> commandsDictionary = new Dictionary<int, List<BaseAISystemCommand>>();

        /// <summary>
        /// Commands held until their tick begins. Tick then hands each one to AddAISystemCommand,
        /// which applies its duplicate and enqueue rules.
        /// </summary>
        public Dictionary<int, List<BaseAISystemCommand>> delayedCommandsDictionary = new Dictionary<int, List<BaseAISystemCommand>>();

        /// <summary>
        /// Filled by AddLambdaLog only when the DEBUG_AI_SYSTEM constant parses to 1.
        /// </summary>
        public List<string> LambdaLogs = new List<string>();

        /// <summary>
        /// AddAILog writes only for the agent whose id equals this value. Empty turns the per-agent
        /// log off.
        /// </summary>
        public string AILoggerAgentID = string.Empty;

        /// <summary>
        /// Seconds per tick, 1/30. SecondsToTicks divides by it and TicksToSeconds multiplies by
        /// it, both rounding down.
        /// </summary>
        private double _tickRate = 1.0 / FRAMES_PER_SECOND;

        public const string CONSTANT_SPECIAL_COOLDOWN = "battle_special_cooldown_objective";

        public const string CONSTANT_BOOST_PERCENTAGE = "battle_boost_percentage";

        public const string CONSTANT_SLOW_PERCENTAGE = "battle_slow_percentage";

        public const int MILISECONDS_PER_TICK = 33;

        public const int FRAMES_PER_SECOND = 30;

        public const int RANGED_THRESHOLD = 1;

        /// <summary>
        /// Overwritten in the constructor from game constants. A missing or non-numeric constant
        /// makes TryParse store 0 in place of the default 30.
        /// </summary>
        public static int Boost = 30;

        public static int Slow = 30;

        public static string TickLog = string.Empty;

        /// <summary>
        /// Returns the live State object, so changes made through it affect the running simulation.
        /// </summary>
        public State CurrentState
        {
            get { return _state; }
            private set { }
        }

        /// <summary>
        /// Returns 0 when no system exists, so callers can ask before construction or after
        /// CleanUp.
        /// </summary>
        public static int GetTotalFixedUpdateCount()
        {
            return (Instance != null) ? Instance._totalFixedUpdateCount : 0;
        }

        public bool SandboxMode
        {
            get { return _isSandboxMode; }
            private set { }
        }

        /// <summary>
        /// Ticks between mana gains. It starts from GetManaInterval and takes the value of
        /// GetEscalationMultiplier when the escalation tick is reached.
        /// </summary>
        public int ManaGenerationInterval{ get; private set; }

        /// <summary>
        /// Set by the constructor and cleared by CleanUp. When it is null, SlotToTeam and
        /// TeamToSlot return their argument unchanged and AddLambdaLog only reports an error.
        /// </summary>
        public static AISystem Instance{ get; private set; }

        public int TotalTicks
        {
            get { return _totalFixedUpdateCount; }
        }

        public List<AIDamageOrder> DamageOrders
        {
            get { return _damageOrders; }
        }

        public Dictionary<int, int> SlotObjective
        {
            get { return _slotObjective; }
        }

        public IGameDataProvider GameDataProvider
        {
            get { return _gameDataProvider; }
        }

        /// <summary>
        /// Cleared by PauseAI, by CleanUp and by LateTick once MatchOver is set. While it is false,
        /// Tick only moves due delayed commands into the queue and returns.
        /// </summary>
        public bool ShouldTick{ get; private set; }

        public bool MatchOver{ get; private set; }

        /// <summary>
        /// Instance is assigned first, so later static lookups see this system. Timers arrive in
        /// seconds and are stored in ticks. Both sides start with the provider's initial mana in
        /// energy and displayEnergy.
        /// </summary>
        public AISystem(IGameDataProvider gameDataProvider, bool addDelayedCommands, bool isSandboxMode, string matchID = "", bool isFTEMode = false)
        {
            Instance = this;
            this.addDelayed = addDelayedCommands;
            _isSandboxMode = isSandboxMode;
            _isFTEMode = isFTEMode;
            agentIndex = 1;

            if (!string.IsNullOrEmpty(matchID))
            {
                // use match id
                SeededRand = new System.Random(AIHashCode(matchID));
            }
            else
            {
                // use system time
                SeededRand = new System.Random(AIHashCode(System.DateTime.Now.ToString()));
            }

            AIWorld aiWorld = new AIWorld();
            AIEventManager aiEventManager = new AIEventManager();
            _gameDataProvider = gameDataProvider;
            var playerState = new Player() { energy = gameDataProvider.GetInitialManaForPlayer(), displayEnergy = gameDataProvider.GetInitialManaForPlayer() };
            var opponentState = new Player() { energy = gameDataProvider.GetInitialManaForPlayer(), displayEnergy = gameDataProvider.GetInitialManaForPlayer() };
            _state = new State(playerState, opponentState);
            ManaGenerationInterval = gameDataProvider.GetManaInterval();
            _maxMana = gameDataProvider.GetMaxMana();
            _maxMana = gameDataProvider.GetMaxMana();
            // Converts the provider's second-based timers into ticks once, so the per-tick checks
            // in ExecuteAIStateChanges compare plain integers.
            _regularTimeTicks = SecondsToTicks(gameDataProvider.GetRegularTimer());
            _escalationTimeTick = SecondsToTicks(gameDataProvider.GetRegularTimer() - gameDataProvider.GetEscalationTimer());
            _overTimeTicks = _regularTimeTicks + SecondsToTicks(gameDataProvider.GetOvertimeLength());
            // A missing or non-numeric constant leaves 0, which becomes 20 seconds before
            // conversion to ticks.
            int.TryParse(gameDataProvider.GetConstant(CONSTANT_SPECIAL_COOLDOWN), out _specialCooldownTicks);

            if (_specialCooldownTicks == 0)
                _specialCooldownTicks = 20;

            _specialCooldownTicks = SecondsToTicks(_specialCooldownTicks);
            // Objective totals start at zero for both slots; RegisterObjective only adds to keys
            // that exist.
            _slotObjective.Add(0, 0);
            _slotObjective.Add(1, 0);
            // From here OnAIEvent receives every event posted, including the ones this class posts
            // itself.
            AIEventManager.Instance.RegisterForAllEvents(this);
            int.TryParse(gameDataProvider.GetConstant(CONSTANT_BOOST_PERCENTAGE), out Boost);
            int.TryParse(gameDataProvider.GetConstant(CONSTANT_SLOW_PERCENTAGE), out Slow);
            ShouldTick = true;
            MatchOver = false;
        }

        /// <summary>
        /// Reacts to three event kinds. SPAWN_SPECIAL forwards a special activation to a side's
        /// first tower. DEATH scores tower kills and may end the match. TIMER_END ends the match.
        /// Other events are ignored, and a null event returns at once.
        /// </summary>
        public void OnAIEvent(AIEvent e)
        {
            if (e == null)
                return;

            switch (e.EventType)
            {
                case AIEvent.AIEventTypes.SPAWN_SPECIAL:
                    // Without an agent nothing is forwarded. The agent's slot picks which side's
                    // first registered tower receives ACTIVATE_SPECIAL with the same Arg.
                    if (e.Agent != null)
                    {
                        // we have a valid agent which means ability is spawning from a card placed on the battlefield
                        // we need to trigger the passive ability of the owner's tower
                        if (SlotToTeam(e.Agent.Registers.Slot) == 0)
                        {
                            // player card
                            AIEventManager.Instance.Post(new AIEvent(_playerTowers[0], AIEvent.AIEventTypes.ACTIVATE_SPECIAL, e.Arg));
                        }
                        else
                        {
                            // opponent card
                            AIEventManager.Instance.Post(new AIEvent(_opponentTowers[0], AIEvent.AIEventTypes.ACTIVATE_SPECIAL, e.Arg));
                        }
                    }

                    break;

                case AIEvent.AIEventTypes.DEATH:
                    // The dead agent is looked up by the id in Arg. The side credited is the one
                    // opposite e.Agent's slot (1 - slot), so a slot-0 event agent credits the
                    // slot-1 player.
                    string agentIdStr = (string)e.Arg;
                    AIAgent agent = Instance.GetAgentFromID(agentIdStr);

                    // King tower: the credited side gets the maximum score of 3 and the match ends
                    // at once, in regular time or overtime.
                    if (agent.Registers.Objective == KING_TOWER_OBJECTIVE)
                    {
                        Player target = _state.GetAIPlayerForSlot(1 - e.Agent.Registers.Slot);
                        target.score = 3;
                        EndMatch(e.Agent.Registers.Slot, true);
                    }
                    else if (agent.Registers.Objective > 0)
                    {
                        Player target = _state.GetAIPlayerForSlot(1 - e.Agent.Registers.Slot);
                        target.objective += agent.Registers.Objective;

                        if (target.score < 3)
                            target.score++;

                        Player source = _state.GetAIPlayerForSlot(e.Agent.Registers.Slot);
                        source.specialCooldown += _specialCooldownTicks;
                        AddLambdaLog("TOWER DESTROYED TICK [" + _totalFixedUpdateCount + "] - SCORE IS TARGET [" + target.score.ToString() + "] SOURCE [" + source.score.ToString() + "]");
                        AIEventManager.Instance.Post(new AIEvent(agent, AIEvent.AIEventTypes.UPDATE_SPECIAL_COOLDOWN, _specialCooldownTicks));

                        if (isOverTime)
                        {
                            AddLambdaLog("MATCH ENDED TICK [" + _totalFixedUpdateCount + "] - SCORE IS TARGET [" + target.score.ToString() + "] SOURCE [" + source.score.ToString() + "]");
                            EndMatch(e.Agent.Registers.Slot, false);
                        }
                    }

                    break;

                case AIEvent.AIEventTypes.TIMER_END:
                    // Posted by ExecuteAIStateChanges when regular time ends with unequal scores
                    // or when overtime runs out.
                    EndMatch(-1, false);
                    break;
            }
        }

        public void PauseAI()
        {
            ShouldTick = false;
        }

        /// <summary>
        /// Only marks the match over. LateTick turns ticking off afterwards, so the tick in
        /// progress still runs to its end.
        /// </summary>
        private void EndMatch(int slot, bool clear)
        {
            MatchOver = true;
        }

        /// <summary>
        /// Must run before AddCardsForBot for the same slot, which reaches the bot through
        /// player.bot.
        /// </summary>
        public void AddBotForSlot(int slot)
        {
            Player player = _state.GetAIPlayerForSlot(slot);
            AIBot bot = new AIBot(player, slot, _gameDataProvider.GetBotData());
            player.bot = bot;
        }

        public void AddCardsForBot(int slot, AICardLoadout cardLoadout)
        {
            Player player = _state.GetAIPlayerForSlot(slot);
            player.bot.AddCards(cardLoadout);
        }

        /// <summary>
        /// Runs after Tick. It drops damage orders that have fired, then stops further ticking once
        /// the match is over, so the final tick's orders are still cleaned up.
        /// </summary>
        public void LateTick()
        {
            if (!ShouldTick)
                return;
            RemoveDamageOrders();

            if (MatchOver)
            {
                ShouldTick = false;
            }
        }

        /// <summary>
        /// Collects active, living enemy agents of slot whose distance from pos is within range +
        /// size, converted to grid units, and whose MoveType the attack's targetType covers, for
        /// example ground when targetType is at least its value. The result is the shared
        /// _tempAgentList.
        /// </summary>
        public List<AIAgent> GetAgentsFromRange(IntVector2 pos, int slot, int range, int size, int targetType)
        {
            _tempAgentList.Clear();

            foreach (AIAgent agent in Agents.Values)
            {
                AIRegisters reg = agent.Registers;
                int fullRange = AIMath.RangeToGrid(range + size);

                // if they are active, not in the same team, and still alive
                if (reg.Active && reg.Slot != slot && reg.Health > 0)
                {
                    // calculate the distance from target position to current ally agent
                    int dist = AIMath.GridDistance(pos.X, pos.Y, 0, reg.PosX, reg.PosY, reg.Size);

                    // check if distance is in range and target can be targetted by the target agent
                    if (dist <= fullRange && targetType >= agent.Registers.Data.MoveType)
                    {
                        _tempAgentList.Add(agent);
                    }
                }
            }

            return _tempAgentList;
        }

        /// <summary>
        /// The reverse query: collects active, living enemy agents whose own Sight reaches a body
        /// of the given size at tPos. Each agent's radius is taken off the distance first, and the
        /// agent's TargetType must cover moveType. Returns the shared _tempAgentList.
        /// </summary>
        public List<AIAgent> GetAgentsFromAgentSight(IntVector2 tPos, int slot, int moveType, int size)
        {
            _tempAgentList.Clear();

            foreach (AIAgent agent in Agents.Values)
            {
                AIRegisters reg = agent.Registers;

                if (agent.Registers.Active && agent.Registers.Slot != slot && agent.Registers.Health > 0)
                {
                    // get comparison registers
                    // get agent's sight
                    int fullRange = AIMath.RangeToGrid(agent.Registers.Data.Sight);

                    // adjust distance from target position to agent's position
                    int dist = AIMath.GridDistance(reg.PosX, reg.PosY, 0, tPos.X, tPos.Y, size);

                    // check if the target can still be targetted by the agent despite not having the range
                    dist -= reg.GetRadius();

                    // Example: a distance of 9 to an agent with radius 2 counts as 7, so a sight
                    // of 7 grid units still includes it.
                    if (dist <= fullRange && agent.Registers.Data.TargetType >= moveType)
                    {
                        _tempAgentList.Add(agent);
                    }
                }
            }

            return _tempAgentList;
        }

        /// <summary>
        /// One simulation step. Due delayed commands are fed in even while paused so none are lost.
        /// The repeat loop lets commands queued by damage or agents for this same tick run before
        /// the tick closes. The counter only advances when the whole step completes.
        /// </summary>
        public void Tick()
        {
            if (delayedCommandsDictionary.ContainsKey(_totalFixedUpdateCount))
            {
                foreach (BaseAISystemCommand delayedCommand in delayedCommandsDictionary[_totalFixedUpdateCount])
                {
                    AddAISystemCommand(delayedCommand);
                }
            }

            if (!ShouldTick)
                return;
            // Timers, match end checks and mana come first, so commands in this tick already see
            // the new mana.
            ExecuteAIStateChanges();
            ExecuteCommandsForTick(_totalFixedUpdateCount);
            // Agents registered after this copy is taken, by commands or programs, do not act
            // until the next tick.
            AIAgentSnapshot(ref _agentBuffer);
            // The trees must exist before agent programs run, because they search them through
            // GetClosestTargetAndDistance.
            BuildPlayerAndOpponentAgentsPositionsTree(_agentBuffer);
            ExecuteAgentProgram(_agentBuffer);

            // Bots run after agents have moved this tick and may queue commands for the current
            // tick, which the loop below runs.
            if (_state.player.bot != null)
                _state.player.bot.TickBot();

            if (_state.opponent.bot != null)
                _state.opponent.bot.TickBot();

            int commandsExecuted = 0;

            // Each pass fires due damage, then runs any commands for this tick not yet executed.
            // It stops when a pass runs no command or the match has ended.
            do
            {
                // damage agents that will actually take a hit
                commandsExecuted = 0;

                // execute damages that will be a hit this tick
                ExecuteDamageOrders();

                // execute commands that requires attacking to his target (use card) this tick
                commandsExecuted = ExecuteCommandsForTick(_totalFixedUpdateCount);
            }
            while (commandsExecuted > 0 && ShouldTick);

            // If the match ended during the loop, overlap, mana, cooldown and transform updates
            // are skipped and the tick counter stays put.
            if (!ShouldTick)
                return;

            // the code below executes once even if the commands above repeats due to commands depending on damage orders
            CheckForOverlaps(_agentBuffer);
            NotifyManaChange();
            CountSpecialCooldown();
            CountUseCardCooldown();
            RunTransformConfig();

            AIEventManager.Instance.Post(new AIEvent(null, AIEvent.AIEventTypes.TICK, 0));
            // Profilers see the state before the counter advances, so their tick matches the tick
            // just simulated.
            SnapshotAISystemProfile();
            _totalFixedUpdateCount++;
        }

        /// <summary>
        /// Advances the match clock; sandbox mode skips everything here, mana included. FTE mode
        /// skips the timers but still generates mana. Escalation, regular end and overtime end are
        /// tested in that order, and only one fires per tick.
        /// </summary>
        private void ExecuteAIStateChanges()
        {
            if (_isSandboxMode)
                return;

            if (!_isFTEMode)
            {
                // Fires once per second of ticks, starting at tick 0. Arg is the elapsed whole
                // seconds plus one, so the first event reports 1.
                if (_totalFixedUpdateCount % SecondsToTicks(1) == 0)
                {
                    AIEvent onSecond = new AIEvent(null, AIEvent.AIEventTypes.ON_TICK_HIT_SECOND, TicksToSeconds(_totalFixedUpdateCount) + 1);
                    AIEventManager.Instance.Post(onSecond);
                }

                if (_totalFixedUpdateCount == _escalationTimeTick)
                {
                    AddLambdaLog("STATE OVERTIME STARTED AT TICK [" + _totalFixedUpdateCount + "]");
                    ManaGenerationInterval = _gameDataProvider.GetEscalationMultiplier();
                    NotifyManaEscalation(ManaGenerationInterval);
                }
                else if (_totalFixedUpdateCount == _regularTimeTicks)
                {
                    AddLambdaLog("STATE REGULAR TIMER END AT TICK[" + _totalFixedUpdateCount + "] SCORE IS PLAYER [" + _state.player.score.ToString() + "] AND OPPONENT [" + _state.opponent.score.ToString());
                    // _regularTimeTicks reached
                    if (_state.player.score != _state.opponent.score)
                    {
                        // end match normally as no overtime will occur
                        AIEvent matchEnd = new AIEvent(null, AIEvent.AIEventTypes.TIMER_END, null);
                        AIEventManager.Instance.Post(matchEnd);
                        // Unequal scores end the match here. Returning also skips this tick's mana
                        // gain.
                        return;
                    }
                    else
                    {
                        // trigger overtime
                        isOverTime = true;
                    }
                }
                else if (_totalFixedUpdateCount >= _overTimeTicks)
                {
                    AddLambdaLog("STATE OVER TIME ENDED AT TICK [" + _totalFixedUpdateCount + "] SCORE IS PLAYER [" + _state.player.score.ToString() + "] AND OPPONENT [" + _state.opponent.score.ToString());
                    // _overTimeTicks reached
                    AIEvent matchEnd = new AIEvent(null, AIEvent.AIEventTypes.TIMER_END, null);
                    AIEventManager.Instance.Post(matchEnd);
                    return;
                }
            }

            // Tick 0 always grants mana, since 0 modulo any interval is 0. With an interval of 84,
            // both sides gain one at ticks 0, 84 and 168.
            if (_totalFixedUpdateCount % ManaGenerationInterval == 0)
            {
                // give both players 1 mana
                GainEnergy(0);
                GainEnergy(1);
            }
        }

        /// <summary>
        /// Posts the whole State once per tick at most, and only when some energy value changed
        /// since the last post.
        /// </summary>
        private void NotifyManaChange()
        {
            if (manaChanged)
            {
                manaChanged = false;
                AIEvent manaChangeEvent = new AIEvent(null, AIEvent.AIEventTypes.ENERGY_GENERATION, _state);
                AIEventManager.Instance.Post(manaChangeEvent);
            }
        }

        private void NotifyManaEscalation(int multiplier)
        {
            AIEvent escalateEvent = new AIEvent(null, AIEvent.AIEventTypes.ENERGY_ESCALATION, multiplier);
            AIEventManager.Instance.Post(escalateEvent);
        }

        /// <summary>
        /// Runs every not-yet-executed command stored for tick and posts each command's
        /// OnExecuteEvents after it. Returns how many ran, which lets Tick know whether another
        /// damage/command pass is needed. A tick with no entry returns 0.
        /// </summary>
        private int ExecuteCommandsForTick(int tick)
        {
            if (!commandsDictionary.ContainsKey(tick))
            {
                return 0;
            }

            List<BaseAISystemCommand> commandList = commandsDictionary[tick];
            int commandsExecuted = 0;

            for (int i = 0; i < commandList.Count; i++)
            {
                if (commandList[i].AlreadyExecuted)
                {
                    continue;
                }

                UseCardAISystemCommand asUseCardCommmand = commandList[i] as UseCardAISystemCommand;

                if (asUseCardCommmand != null)
                {
                    // A use-card command names the action before it. If that id is in neither
                    // queue, an action was never received; a MISSED_ACTION event is posted, but
                    // the command still runs.
                    if (!string.IsNullOrEmpty(asUseCardCommmand.LastActionID) && !IsDuplicateCommand(asUseCardCommmand.LastActionID))
                    {
                        AddLambdaLog("MISSED AN ACTION. CURRENT ACTION: " + asUseCardCommmand.ActionID + "  PREVIOUS ACTION: " + asUseCardCommmand.LastActionID + " GET COMMANDS FROM SERVER. ");
                        //send missed action event for in game error logging
                        AIEvent missedActionEvent = new AIEvent(null, AIEvent.AIEventTypes.MISSED_ACTION, null);
                        AIEventManager.Instance.Post(missedActionEvent);
                    }
                }

                // The flag is set before Execute, so any later pass over this tick's list,
                // including Tick's repeat loop, skips the command even if Execute adds more
                // commands for the tick.
                commandsExecuted++;
                commandList[i].AlreadyExecuted = true;
                commandList[i].Execute();

                if (commandList[i].OnExecuteEvents != null)
                {
                    for (int j = 0; j < commandList[i].OnExecuteEvents.Count; j++)
                    {
                        AIEventManager.Instance.Post(commandList[i].OnExecuteEvents[j]);
                    }
                }
            }

            return commandsExecuted;
        }

        /// <summary>
        /// Copies Agents into the reused buffer, drops some destroyed agents from the dictionary,
        /// stamps every buffered agent with the current tick and sorts by AgentIndex.
        /// </summary>
        private void AIAgentSnapshot(ref List<AIAgent> agentBuffer)
        {
            // add agents that occured while iterating
            agentBuffer.Clear();
            using (var e = Agents.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var kvp = e.Current;
                    agentBuffer.Add(kvp.Value);
                }
            }

            for (int i = 0; i < agentBuffer.Count; i++)
            {
                // An agent flagged Destroy is removed from Agents while DestroyTick plus five
                // seconds of ticks is still ahead of the counter. It stays in this tick's buffer,
                // where ExecuteAgentProgram skips it.
                if (agentBuffer[i].Registers.Destroy && agentBuffer[i].Registers.DestroyTick + SecondsToTicks(5) > TotalTicks)
                {
                    Agents.Remove(agentBuffer[i].AgentID);
                }

                agentBuffer[i].Registers.LastTick = _totalFixedUpdateCount;
            }


            // sort order of the agents
            agentBuffer.Sort(
                    delegate(AIAgent x, AIAgent y) {
                    // Dictionary enumeration order is not guaranteed, so sorting by AgentIndex
                    // gives the same execution order on every machine running the match.
                    return x.Registers.AgentIndex.CompareTo(y.Registers.AgentIndex);
                });
        }

        /// <summary>
        /// Runs each agent's program in buffer order, so a lower AgentIndex acts first and later
        /// agents see its changes within the same tick.
        /// </summary>
        private void ExecuteAgentProgram(List<AIAgent> agentBuffer)
        {
            for (int i = 0; i < agentBuffer.Count; i++)
            {
                AIAgent agent = agentBuffer[i];

                if (agent == null || agent.Registers.Destroy)
                {
                    continue;
                }

                agent.Registers.Slot = agent.Registers.Slot;
                agent.Execute();
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        /// </summary>
        private void RemoveDamageOrders()
        {
            for (int i = _damageOrders.Count - 1; i >= 0; i--)
            {
                if (_damageOrders[i].WasExecuted)
                {
                    _damageOrders.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Fires every unexecuted order whose Tick has been reached, marking it first so it never
        /// applies twice. If ApplyDamage removed the order itself, IndexOf returns -1 and the scan
        /// restarts at index 0; already-fired orders are then skipped by WasExecuted.
        /// </summary>
        private void ExecuteDamageOrders()
        {
            for (int i = 0; i < _damageOrders.Count; i++)
            {
                if (_totalFixedUpdateCount >= _damageOrders[i].Tick && !_damageOrders[i].WasExecuted)
                {
                    AIDamageOrder order = _damageOrders[i];
                    order.WasExecuted = true;
                    order.ApplyDamage();
                    // A kill drops the victim's pending orders from the list: go on after this one.
                    i = _damageOrders.IndexOf(order);
                }
            }
        }

        /// <summary>
        /// Only agents with MoveType 1 and no river-jump ability are pushed out of the river, by
        /// the avoid vector AIWorld returns.
        /// </summary>
        private void CheckRiverOverlap(AIRegisters reg)
        {
            // push unit back if it's over the river and agent can't swim
            if ((reg.Data.MoveType == 1) && (reg.Data.CanJumpRiver == 0))
            {
                // Half of Size scaled by 1000 is passed as the radius, the same scaling
                // CheckForOverlaps uses for its overlap box.
                IntVector2 avoid = AIWorld.GetRiverAvoidVector(reg.PosX, reg.PosY, (reg.Size * 1000) / 2);

                if (avoid.X != 0 || avoid.Y != 0)
                {
                    reg.PosX += avoid.X;
                    reg.PosY += avoid.Y;
                }
            }
        }

        /// <summary>
        /// Writes back only when AIWorld actually moved the position.
        /// </summary>
        private void ClampInBounds(AIRegisters reg)
        {
            int posX = reg.PosX;
            int posY = reg.PosY;
            AIWorld.ClampInBounds(ref posX, ref posY);

            if (reg.PosX != posX || reg.PosY != posY)
            {
                reg.PosX = posX;
                reg.PosY = posY;
            }
        }

        /// <summary>
        /// Resolves overlaps for agents whose ProgramIndex is 2; other agents are only pushed as
        /// the second body of a pair. A heavier agent A skips lighter ones, and each push is split
        /// by relative weight. Afterwards A is pushed out of the river, clamped to the board, and
        /// kept at its move speed, and the net shift is stored in OverlapX/OverlapY. All maths uses
        /// FInt so every machine gets the same result.
        /// </summary>
        private void CheckForOverlaps(List<AIAgent> agentBuffer)
        {
            int agentCount = agentBuffer.Count;
            FIntVector2 normal;
            FIntVector2 normalA;
            FInt distance, magnitude;
            FInt signA, signB;
            FInt absA, absB;
            FInt tX, tY;
            FInt sX, sY;
            FInt wA;
            FInt wB;
            // Divisors used below: the overlap radius is halved, squared distances are compared
            // against a quarter of it, and push vectors are one sixteenth of the unit normal.
            FInt adjust1kDivider = FInt.Create(1000, true);
            FInt half = FInt.Create(2, true);
            FInt quarter = FInt.Create(4, true);
            FInt sixteenth = FInt.Create(16, true);
            FInt bigUnitSize = FInt.Create(3, true);

            for (int i = 0; i < agentCount; i++)
            {
                AIAgent agentA = agentBuffer[i];
                AIRegisters regA = agentA.Registers;

                if (agentA == null || !regA.Active)
                {
                    continue;
                }

                if (!regA.Interactable)
                {
                    continue;
                }

                // Agents with NotTargettable 1, or NotTargettable 2 while not in ProgramIndex 2,
                // neither push nor get pushed.
                if (regA.Data.NotTargettable == 1 || (regA.Data.NotTargettable == 2 && regA.ProgramIndex != 2))
                {
                    continue;
                }

                // get current position
                tX = FInt.Create(regA.PosX, true);
                tY = FInt.Create(regA.PosY, true);

                AgentData dataA = regA.Data;
                wA = FInt.Create(dataA.Weight, true);
                signA = FPoint.Sign(wA);
                // Overlap is reset each tick and only set again if A ends up moved.
                regA.OverlapX = 0;
                regA.OverlapY = 0;
                int origX = regA.PosX;
                int origY = regA.PosY;

                // Only agents with ProgramIndex 2 act as A. Their move vector is normalised into
                // normalA, so the dot and cross products below compare directions only.
                if (regA.ProgramIndex == 2)
                {
                    FInt velx, vely;
                    velx = FInt.Create(regA.MoveX, true);
                    vely = FInt.Create(regA.MoveY, true);
                    normalA.X = velx; normalA.Y = vely;
                    magnitude = FIntVector2.Length(normalA);

                    if (magnitude.RawValue != 0)
                    {
                        normalA.X /= magnitude; normalA.Y /= magnitude;
                    }

                    for (int j = 0; j < agentCount; j++)
                    {
                        if (i == j)
                        {
                            continue;
                        }

                        AIAgent agentB = agentBuffer[j];
                        AIRegisters regB = agentB.Registers;

                        if (agentB == null || !regB.Active)
                        {
                            continue;
                        }

                        if (!regB.Interactable)
                        {
                            continue;
                        }

                        if (regB.Data.NotTargettable == 1 || (regB.Data.NotTargettable == 2 && regB.ProgramIndex != 2))
                        {
                            continue;
                        }

                        AgentData dataB = regB.Data;

                        // Pairs are skipped when either size is 0, when both MoveTypes are 0 or 3
                        // in any mix, for same-side blockers of type 3 unless TargetFriendly is 2,
                        // for type-3 agents that cannot target the other's MoveType, for MoveType
                        // 1 against 2, and while either is immune.
                        if ((dataA.Size == 0) || (dataB.Size == 0))
                        {
                            continue;
                        }

                        if ((dataA.MoveType == 0 && dataB.MoveType == 3) || (dataA.MoveType == 3 && dataB.MoveType == 0))
                        {
                            continue;
                        }

                        if ((dataA.MoveType == 3 && dataB.MoveType == 3) || (dataA.MoveType == 0 && dataB.MoveType == 0))
                        {
                            continue;
                        }

                        if (dataA.MoveType == 3 && (regA.Slot == regB.Slot) && regA.Data.TargetFriendly != 2)
                        {
                            continue;    // if agentA is a building, then block only enemies
                        }

                        if (dataB.MoveType == 3 && (regA.Slot == regB.Slot) && regB.Data.TargetFriendly != 2)
                        {
                            continue;    // if agentB is a building, then block only enemies
                        }

                        if (dataA.MoveType == 3 && (dataA.TargetType < dataB.MoveType))
                        {
                            continue;
                        }

                        if (dataB.MoveType == 3 && (dataB.TargetType < dataA.MoveType))
                        {
                            continue;
                        }

                        if (dataA.MoveType == 2 && dataB.MoveType == 1)
                        {
                            continue; // air agents can fly over land units
                        }

                        if (dataA.MoveType == 1 && dataB.MoveType == 2)
                        {
                            continue; // air agents can fly over land units
                        }

                        if (regB.ImmuneCount > 0 || regA.ImmuneCount > 0)
                        {
                            continue;
                        }

                        wB = FInt.Create(dataB.Weight, true);
                        absA = wA;
                        absB = wB;
                        absA.RawValue = Math.Abs(absA.RawValue);
                        absB.RawValue = Math.Abs(absB.RawValue);

                        // Absolute weights decide who resolves the pair: A only handles B when
                        // |wA| <= |wB|. Two equal weights are handled from both sides.
                        if (absA > absB)
                        {
                            continue;
                        }

                        FInt pbX, pbY;
                        pbX = FInt.Create(regB.PosX, true);
                        pbY = FInt.Create(regB.PosY, true);

                        sX = FInt.Create(tX.RawValue - pbX.RawValue, false);
                        sY = FInt.Create(tY.RawValue - pbY.RawValue, false);

                        // Agents on exactly the same spot have no push direction and are left
                        // alone.
                        if (sX == FInt.ZeroF && sY == FInt.ZeroF)
                        {
                            continue;
                        }

                        // The overlap size defaults to the sum of both sizes. A light agent
                        // (weight above 0 and at most 1) next to a big one (size 3 or more) uses
                        // only the big one's size. A same-side agent with MoveType 0 uses its own
                        // size.
                        int combinedRad = dataA.Size + dataB.Size;

                        // if moving between bigger and smaller unit
                        if (dataA.MoveType != 0 && dataA.MoveType != 0 && dataA.MoveType != 3 && dataA.MoveType != 3)
                        {
                            if (wA > FInt.ZeroF && wA <= FInt.OneF && dataB.Size >= bigUnitSize)
                            {
                                combinedRad = dataB.Size;
                            }

                            if (dataA.Size >= bigUnitSize && wB > FInt.ZeroF && wB <= FInt.OneF)
                            {
                                combinedRad = dataA.Size;
                            }
                        }

                        // if friendly building
                        if (dataB.MoveType == 0 && regA.Slot == regB.Slot)
                        {
                            combinedRad = dataB.Size;
                        }

                        // Sizes are scaled by 1000 and halved. Sizes 2 and 2 give fRad 2000.
                        FInt fRad = FInt.Create(combinedRad, true) * FInt.Create(1000, true) / FInt.Create(2, true);

                        // Cheap box test before the squared distance: pairs farther apart than
                        // fRad on either axis cannot overlap.
                        if (Math.Abs(sX.RawValue) > fRad.RawValue || Math.Abs(sY.RawValue) > fRad.RawValue)
                        {
                            continue;
                        }

                        normal.X = sX; normal.Y = sY;
                        distance = FIntVector2.LengthSquared(normal);
                        // Overlap means the squared distance is below (fRad/2) squared. With fRad
                        // 2000 the centres must be under 1000 apart, since penetration is
                        // 1,000,000.
                        FInt penetration = fRad * fRad / quarter;
                        FInt penDepth = distance - penetration;

                        if (penDepth < FInt.ZeroF)
                        {
                            FInt mtvx, mtvy;
                            // pen is the square root of the depth's size and scales the push; dist
                            // normalises the separation into a unit normal.
                            FInt pen = FPoint.Sqrt2(FPoint.Abs(penDepth));
                            FInt dist = FPoint.Sqrt2(distance);
                            normal.X /= dist; normal.Y /= dist;
                            // The push direction is the unit normal scaled to one sixteenth, so
                            // each pair moves agents only a little per tick.
                            mtvx = normal.X / sixteenth;
                            mtvy = normal.Y / sixteenth;
                            // Same-side pushing: A can push and is moving, and B is walking rather
                            // than attacking. In that case, and unless B has MoveType 0, the
                            // sideways steer below is skipped.
                            bool movingToward = magnitude.RawValue > 0
                                                && dataA.CanPush == 1 && !regB.Attacking
                                                && regB.ProgramIndex == 2 && regA.Slot == regB.Slot;

                            // The steer applies unless B is an enemy with MoveType 0, when the
                            // straight push is kept.
                            if ((dataB.MoveType == 0 || !movingToward) && !(dataB.MoveType == 0 && regA.Slot != regB.Slot))
                            {
                                bool hackReset = false;

                                // Give priority to agent moving perpendicular
                                if (velx.RawValue == 0 && vely.RawValue == 0)
                                {
                                    // A standing agent borrows B's reversed move direction so the
                                    // head-on test below still has a direction.
                                    normalA.X = FInt.Create(-regB.MoveX, true);
                                    normalA.Y = FInt.Create(-regB.MoveY, true);
                                    hackReset = true;
                                }

                                FInt prio = FIntVector2.Dot(normal, normalA);

                                // When the agents meet almost head-on, the push is turned
                                // sideways. The sign of the cross product picks the side, so each
                                // agent slides around the other instead of stalling.
                                if (prio.RawValue <= -3891) // move agent that's perpendicular to normalA
                                {
                                    // get cross product z
                                    FInt temp = mtvx;
                                    prio = normalA.X * normal.Y - normalA.Y * normal.X;

                                    if (prio <= FInt.ZeroF)
                                    {
                                        mtvx += -mtvy;
                                    }
                                    else
                                    {
                                        mtvx += mtvy;
                                    }

                                    mtvy += temp;

                                    // The borrowed direction is cleared again, so later pairs in
                                    // this loop still see A as standing.
                                    if (hackReset)
                                    {
                                        normalA.X.RawValue = 0;
                                        normalA.Y.RawValue = 0;
                                    }
                                }
                            }

                            // push also for each agent based on mass distribution
                            signB = FPoint.Sign(wB);
                            int pushed = 0;

                            // A is pushed by B's share of the total weight. Weights 1 and 3 move A
                            // by 3/4 and B by 1/4 of the push. A negative B weight reverses the
                            // push, pauses A's river check for five ticks, and scales the push by
                            // a percentage clamped to 50..100.
                            if (dataA.MoveType != 3 && dataA.MoveType != 0) // if agentA is not building, apply to A based on time to penetration
                            {
                                FInt interrupt = pen;

                                if (signB.RawValue < 0)
                                {
                                    regA.RiverSkipCount = 5;
                                    interrupt = FInt.Create((double)AIMath.IntPercent(AIMath.Clamp((FInt)INTERRUPT - absA, (FInt)50, (FInt)INTERRUPT).IntValue, interrupt.IntValue));
                                }

                                int hx = (signB * FPoint.Abs(mtvx) * interrupt * absB / (absA + absB)).IntValue;
                                int hy = (signB * FPoint.Abs(mtvy) * interrupt * absB / (absA + absB)).IntValue;
                                int xx = (mtvx < FInt.ZeroF) ? (regA.PosX - hx) : (regA.PosX + hx); // push agentA away from agentB
                                int yy = (mtvy < FInt.ZeroF) ? (regA.PosY - hy) : (regA.PosY + hy); // push agentA away from agentB
                                regA.PosX = xx;
                                regA.PosY = yy;
                                // A's cached position is refreshed, so later pairs in this loop
                                // measure from where A now stands.
                                tX = FInt.Create(regA.PosX, true);
                                tY = FInt.Create(regA.PosY, true);
                            }

                            // B gets A's share of the total weight, in the opposite direction,
                            // with the same negative-weight rule. Agents with MoveType 0 or 3 are
                            // never moved.
                            if (dataB.MoveType != 3 && dataB.MoveType != 0) // if agentB is not building, apply to B based on time to penetration
                            {
                                FInt interrupt = pen;

                                if (signA.RawValue < 0)
                                {
                                    regB.RiverSkipCount = 5;
                                    interrupt = FInt.Create((double)AIMath.IntPercent(AIMath.Clamp((FInt)INTERRUPT - absB, (FInt)50, (FInt)INTERRUPT).IntValue, interrupt.IntValue));
                                }

                                int hx = (signA * FPoint.Abs(mtvx) * interrupt * absA / (absA + absB)).IntValue;
                                int hy = (signA * FPoint.Abs(mtvy) * interrupt * absA / (absA + absB)).IntValue;
                                int xx = (mtvx < FInt.ZeroF) ? (regB.PosX + hx) : (regB.PosX - hx); // push agentB in opposite direction
                                int yy = (mtvy < FInt.ZeroF) ? (regB.PosY + hy) : (regB.PosY - hy); // push agentB in opposite direction
                                regB.PosX = xx;
                                regB.PosY = yy;
                                pbX = FInt.Create(regB.PosX, true);
                                pbY = FInt.Create(regB.PosY, true);
                            }

                            int redirectionRadius = regA.GetRadius() / 2;

                            if (pushed >= redirectionRadius)
                            {
                                // if pushed enough, go forward again
                                regA.NewTargetFlag = true;
                            }
                        }
                    }

                    // check if river skip is on cooldown, disables re-pushing of agents (fix for phasing out in river)
                    if ((regA.RiverSkipCount <= 0) && (regA.KnockbackCount <= 0))
                    {
                        // River correction waits while a negative-weight push or a knockback is in
                        // effect, so the agent is not pushed straight back into the other body.
                        // The river-skip count runs down by one per tick meanwhile.
                        CheckRiverOverlap(regA);
                    }
                    else
                    {
                        regA.RiverSkipCount--;
                    }

                    // The clamp comes after the river push, so the final position is always on the
                    // board.
                    ClampInBounds(regA);

                    // If pushes changed A's position, the step is measured from where A was before
                    // this tick's move. When that step is no longer than A's speed, it is rescaled
                    // to exactly that speed, so A keeps moving at full pace along the new
                    // direction.
                    if (magnitude.RawValue > 0)
                    {
                        if (origX != regA.PosX || origY != regA.PosY)
                        {
                            int ovopX = origX - regA.MoveX;
                            int ovopY = origY - regA.MoveY;
                            FIntVector2 stepVec = new FIntVector2(regA.PosX - ovopX, regA.PosY - ovopY);

                            if (FIntVector2.Length(stepVec).RawValue <= magnitude.RawValue)
                            {
                                stepVec.Normalize();
                                stepVec.X *= magnitude;
                                stepVec.Y *= magnitude;
                                regA.PosX = ovopX + stepVec.X.IntValue;
                                regA.PosY = ovopY + stepVec.Y.IntValue;
                            }
                        }
                    }

                    // Only a real change is stored; otherwise the zeros set at the start stay.
                    if (origX != regA.PosX || origY != regA.PosY)
                    {
                        regA.OverlapX = regA.PosX - origX;
                        regA.OverlapY = regA.PosY - origY;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every tick's list for a use-card command with this ActionID. Other command kinds
        /// are ignored, and an empty or null id never counts as a duplicate.
        /// </summary>
        public bool IsDuplicateCommand(string actionID, Dictionary<int, List<BaseAISystemCommand>> commDict)
        {
            if (!string.IsNullOrEmpty(actionID))
            {
                using (var e = commDict.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        var tickCommands = e.Current.Value;

                        foreach (var aiCommand in tickCommands)
                        {
                            var useCardCommand = aiCommand as UseCardAISystemCommand;

                            if (useCardCommand != null)
                            {
                                if (useCardCommand.ActionID == actionID)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks in both the live queue and the delayed queue.
        /// </summary>
        public bool IsDuplicateCommand(string actionID)
        {
            if (IsDuplicateCommand(actionID, commandsDictionary) || IsDuplicateCommand(actionID, delayedCommandsDictionary))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the command by tick until Tick reaches it. Use-card commands are only checked
        /// against the delayed queue here; AddAISystemCommand checks the live queue again when they
        /// are moved over.
        /// </summary>
        public void AddAISystemDelayedCommand(BaseAISystemCommand command)
        {
            if (command.GetType() == typeof(UseCardAISystemCommand))
            {
                UseCardAISystemCommand asUseCardCommmand = (UseCardAISystemCommand)command;

                if (asUseCardCommmand != null)
                {
                    if (IsDuplicateCommand(asUseCardCommmand.ActionID, delayedCommandsDictionary))
                    {
                        AddLambdaLog("SKIPPING DUPLICATE DELAYED COMMAND " + command.TypeName + " FOR TICK " + command.Tick + " AND SLOT " + command.Slot + " ACTION " + asUseCardCommmand.ActionID);
                        return;
                    }
                }
            }

            AddLambdaLog("ADDING DELAYED COMMAND " + command.TypeName + " FOR TICK " + command.Tick + " AND SLOT " + command.Slot);

            if (!delayedCommandsDictionary.ContainsKey(command.Tick))
            {
                delayedCommandsDictionary[command.Tick] = new List<BaseAISystemCommand>();
            }

            delayedCommandsDictionary[command.Tick].Add(command);
        }

        /// <summary>
        /// Enqueues a command for its tick. A use card whose ActionID is already queued is dropped.
        /// Otherwise the command is recorded for replay and profilers, starts the card cooldown
        /// (special cards excepted) and marks building cells as occupied. Its OnEnqueueEvents are
        /// posted last.
        /// </summary>
        public void AddAISystemCommand(BaseAISystemCommand command)
        {
            if (command.GetType() == typeof(UseCardAISystemCommand))
            {
                UseCardAISystemCommand asUseCardCommmand = (UseCardAISystemCommand)command;

                if (asUseCardCommmand != null)
                {
                    if (IsDuplicateCommand(asUseCardCommmand.ActionID, commandsDictionary))
                    {
                        AddLambdaLog("SKIPPING DUPLICATE AI COMMAND " + command.TypeName + " FOR TICK " + command.Tick + " AND SLOT " + command.Slot + " ACTION " + asUseCardCommmand.ActionID);
                        return;
                    }
                }
            }

            // Always succeeds here. When delayed loading is off, UseCard and CreateTower commands
            // are recorded and reported to profilers.
            bool success = PreEnqueueCommandProcessing(command);

            if (!success)
            {
                return;
            }

            AddLambdaLog("ADDING COMMAND " + command.GetType() + " FOR TICK " + command.Tick + " AND SLOT " + command.Slot);

            if (command.GetType() == typeof(UseCardAISystemCommand))
            {
                UseCardAISystemCommand asUseCardCommmand = (UseCardAISystemCommand)command;

                AIConfig_UseCard config = new AIConfig_UseCard(asUseCardCommmand, asUseCardCommmand.PositionX, asUseCardCommmand.PositionY);
                AICardModel cardModel = GameDataProvider.GetCardModel(asUseCardCommmand.CardId);

                if (cardModel.CardType == AISystem.CARD_TYPE_SPECIAL)
                {
                    // special cards have no use cooldown
                }
                else
                {
                    StartUseCardCooldown(SlotToTeam(command.Slot), config);
                }

                if (cardModel.CardType == AISystem.CARD_TYPE_BUILDING)
                {
                    // Positions arrive from the command's side, so they are mirrored when the slot
                    // is not LocalPriority and snapped to the grid before the cell is marked
                    // occupied.
                    IntVector2 pos = Instance.GetInversePosition(new IntVector2(config.PosX, config.PosY), command.Slot);
                    IntVector2 trueSnapPos = AIWorld.GridToSnap(new IntVector2(pos.X, pos.Y));
                    AIWorld.Instance.AddBuildingToOccupied(trueSnapPos);
                }

                AddLambdaLog("USE CARD COMMAND " + cardModel.ID + " IN TICK " + command.Tick + " AND SLOT " + command.Slot);
            }

            // A past-tick command is still stored, but ExecuteCommandsForTick only reads the list
            // of the current tick, so it runs only if the counter is later set back, for example
            // by a restore.
            if (command.Tick < TotalTicks)
            {
                AIDebug.LogError("Command in the Past - " + command.Tick + " < " + TotalTicks);
                AddLambdaLog("COMMAND IN THE PAST COMMAND TICK[" + command.Tick + "] CURRENT TICK < [" + TotalTicks + "]");
            }

            if (!commandsDictionary.ContainsKey(command.Tick))
            {
                commandsDictionary[command.Tick] = new List<BaseAISystemCommand>();
            }

            commandsDictionary[command.Tick].Add(command);

            if (command.OnEnqueueEvents != null)
            {
                for (int i = 0; i < command.OnEnqueueEvents.Count; i++)
                {
                    AIEventManager.Instance.Post(command.OnEnqueueEvents[i]);
                }
            }
        }

        /// <summary>
        /// Adds one to both energy and displayEnergy of the slot's team, each capped at _maxMana,
        /// and flags the change for NotifyManaChange.
        /// </summary>
        public void GainEnergy(int slot)
        {
            int team = SlotToTeam(slot);

            if (team == 0)
            {
                _state.player.energy = Math.Min(_state.player.energy + 1, _maxMana);
                _state.player.displayEnergy = Math.Min(_state.player.displayEnergy + 1, _maxMana);
            }
            else
            {
                _state.opponent.energy = Math.Min(_state.opponent.energy + 1, _maxMana);
                _state.opponent.displayEnergy = Math.Min(_state.opponent.displayEnergy + 1, _maxMana);
            }

            manaChanged = true;
        }

        /// <summary>
        /// Gives each pending transform a chance to run, newest first. The first that reports it is
        /// finished is removed and the scan stops, so the remaining ones keep running on later
        /// ticks.
        /// </summary>
        public void RunTransformConfig()
        {
            AIRegisters reg = null;

            if (_transformConfig != null && _transformConfig.Count > 0)
            {
                // can not break-down due to the timer that stops it later - iterate instead that stops on first instance
                for (int i = _transformConfig.Count - 1; i >= 0; i--)
                {
                    if (_transformConfig[i].RunAndValidate(out reg))
                    {
                        _transformConfig.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public void AddTransformConfig(AIConfig_Transform config)
        {
            _transformConfig.Add(config);
        }

        /// <summary>
        /// Registers each agent under "index_actionId", or "index_index" without an action id. With
        /// agentIndex 7 and two agents for action "x", the keys are "7_x" and "8_x", and an empty
        /// id gives "7_7".
        /// </summary>
        public void CreateAgent(List<AIAgent> agents, int team, string actionId)
        {
            for (int j = 0; j < agents.Count; j++)
            {
                RegisterAgent(agents[j], string.Format("{0}_{1}", agentIndex, string.IsNullOrEmpty(actionId) ? agentIndex.ToString() : actionId));
            }
        }

        private void RegisterAgent(AIAgent agent, string actionId)
        {
            // Dictionary.Add throws on a key already present, so a reused key stops registration
            // of that agent.
            Agents.Add(actionId, agent);
            agent.AgentID = actionId;
            agent.Registers.AgentIndex = agentIndex;
            agentIndex++;
        }

        /// <summary>
        /// Marks each tower's snapped cell as occupied and files it under its team. Registration
        /// order decides which tower is element 0 and receives ACTIVATE_SPECIAL events.
        /// </summary>
        public void RegisterTowerAgents(List<AIAgent> towers)
        {
            for (int j = 0; j < towers.Count; j++)
            {
                AIWorld.Instance.AddBuildingToOccupied(AIWorld.GridToSnap(towers[j].Registers.GetPosition()));

                if (SlotToTeam(towers[j].Registers.Slot) == 0)
                {
                    _playerTowers.Add(towers[j]);
                }
                else
                {
                    _opponentTowers.Add(towers[j]);
                }
            }
        }

        public void RegisterDamageOrder(AIDamageOrder damageOrder)
        {
            // An order missing its target or source is logged and dropped, and RegisterDamage is
            // not called.
            if (damageOrder.Target == null || damageOrder.Source == null)
            {
                AIDebug.LogError(">>> NULL REGISTER - Target: " + ((damageOrder.Target != null) ? damageOrder.Target.KDID : "NULL")
                                 + " Source:"
                                 + ((damageOrder.Source != null) ? damageOrder.Source.KDID : "NULL")
                                 + "\n"
                                );
                return;
            }

            _damageOrders.Add(damageOrder);
            damageOrder.RegisterDamage();
        }

        /// <summary>
        /// Adds to the slot's running total; slots other than 0 and 1 are ignored.
        /// </summary>
        public void RegisterObjective(int slot, int objective)
        {
            if (_slotObjective.ContainsKey(slot))
            {
                _slotObjective[slot] = objective + _slotObjective[slot];
            }
        }

        public AIRegisters GetAgentRegFromID(string id)
        {
            AIAgent agent = GetAgentFromID(id);

            if (agent == null)
            {
                return null;
            }

            return agent.Registers;
        }

        /// <summary>
        /// Returns null for an empty id or an unknown key, without throwing.
        /// </summary>
        public AIAgent GetAgentFromID(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (!Agents.ContainsKey(id))
            {
                return null;
            }

            return Agents[id];
        }

        /// <summary>
        /// Stops ticking and detaches from the shared event manager before clearing it and the
        /// world, so no event reaches this system during cleanup.
        /// </summary>
        public void CleanUp()
        {
            ShouldTick = false;
            Instance = null;
            AIEventManager.Instance.UnRegisterForAllEvents(this);
            AIEventManager.Instance.CleanUp();
            AIWorld.Instance.CleanUp();
        }

        public List<BaseAISystemCommand> GetSerializedCommands()
        {
            return serializedCommands;
        }

        /// <summary>
        /// Ticks until displayEnergy reaches amount, counting the ticks already run toward the next
        /// gain. With displayEnergy 2, amount 5, interval 60 and tick 130: 3 × 60 = 180, minus 130
        /// % 60 = 10, gives 170.
        /// </summary>
        public int GetTicksUntilEnoughEnergy(int slot, int amount)
        {
            if (CurrentState.GetAIPlayerForSlot(slot).displayEnergy >= amount)
            {
                return 0;
            }

            int energyNeeded = amount - CurrentState.GetAIPlayerForSlot(slot).displayEnergy;
            int normalisedTimer = energyNeeded * ManaGenerationInterval;
            int timeRemainderFromMana = (_totalFixedUpdateCount) - (((_totalFixedUpdateCount) / ManaGenerationInterval) * ManaGenerationInterval);
            int totalTicksRequiredIncludingRemainder = normalisedTimer - timeRemainderFromMana;
            return totalTicksRequiredIncludingRemainder;
        }

        /// <summary>
        /// Deducts from energy, not displayEnergy. Returns false and leaves everything unchanged
        /// when the check fails.
        /// </summary>
        public bool SpendEnergy(int slot, int amount)
        {
            int team = SlotToTeam(slot);

            if (team == 0)
            {
                if (_state.player.energy < amount - 1)
                {
                    return false;
                }

                _state.player.energy -= amount;
            }
            else
            {
                if (_state.opponent.energy < amount - 1)
                {
                    return false;
                }

                _state.opponent.energy -= amount;
            }

            manaChanged = true;
            return true;
        }

        /// <summary>
        /// Lowers the visible counter with no lower bound. Sandbox mode leaves it untouched.
        /// </summary>
        public void SpendDisplayEnergy(int slot, int amount)
        {
            if (_isSandboxMode)
                return;

            int team = SlotToTeam(slot);

            if (team == 0)
            {
                _state.player.displayEnergy -= amount;
            }
            else
            {
                _state.opponent.displayEnergy -= amount;
            }

            manaChanged = true;
        }

        /// <summary>
        /// Raises the visible counter, capped at _maxMana. Sandbox mode leaves it untouched.
        /// </summary>
        public void RefundDisplayEnergy(int slot, int amount)
        {
            if (_isSandboxMode)
                return;

            int team = SlotToTeam(slot);

            if (team == 0)
            {
                _state.player.displayEnergy += amount;

                if (_state.player.displayEnergy > _maxMana)
                {
                    _state.player.displayEnergy = _maxMana;
                }
            }
            else
            {
                _state.opponent.displayEnergy += amount;

                if (_state.opponent.displayEnergy > _maxMana)
                {
                    _state.opponent.displayEnergy = _maxMana;
                }
            }

            manaChanged = true;
        }

        public int GetEnergy(int slot)
        {
            int team = SlotToTeam(slot);

            if (team == 0)
            {
                return _state.player.energy;
            }

            return _state.opponent.energy;
        }

        /// <summary>
        /// Converts the provider's cooldown from milliseconds to ticks: 1000 ms gives 1.0 s and 30
        /// ticks. A use while cooldown is 0 loads at once (LoadCard) without adding to useCount.
        /// Every use adds the full cooldown, so uses stack.
        /// </summary>
        private void StartUseCardCooldown(int team, AIConfig_UseCard config)
        {
            float cooldownMiliseconds = _gameDataProvider.GetUseCardCooldown();
            cooldownMiliseconds /= 1000.0f;
            int cooldown = (int)(cooldownMiliseconds * FRAMES_PER_SECOND);
            config.CooldownSeconds = cooldownMiliseconds;
            config.Team = team;

            if (team == 0)
            {
                _state.player.useCount++;

                // the current card is loaded instantly
                if (_state.player.cooldown == 0)
                {
                    _state.player.useCount--;
                    config.LoadCard = true;
                }

                _state.player.cooldown += cooldown;
            }
            else
            {
                _state.opponent.useCount++;

                // the current card is loaded instantly
                if (_state.opponent.cooldown == 0)
                {
                    config.LoadCard = true;
                    _state.opponent.useCount--;
                }

                _state.opponent.cooldown += cooldown;
            }

            AIEventManager.Instance.Post(new AIEvent(null, AIEvent.AIEventTypes.CARD_USED, config));
        }

        /// <summary>
        /// Counts each side's cooldown down by one and loads one waiting card each time the
        /// remainder is a multiple of the load length. With 1000 ms: the first use sets 30, a
        /// second use at 25 makes 55 and useCount 1, and 25 ticks later the value hits 30 and
        /// CARD_LOAD fires.
        /// </summary>
        private void CountUseCardCooldown()
        {
            int loadFrames = (_gameDataProvider.GetUseCardCooldown() * FRAMES_PER_SECOND) / 1000;

            if (_state.player.cooldown > 0)
            {
                _state.player.cooldown--;

                // a normal load will be done after loadFrames cycle
                if ((_state.player.cooldown % loadFrames == 0) && (_state.player.useCount > 0))
                {
                    _state.player.useCount--;
                    AIEventManager.Instance.Post(new AIEvent(null, AIEvent.AIEventTypes.CARD_LOAD, 0));
                }
            }

            if (_state.opponent.cooldown > 0)
            {
                _state.opponent.cooldown--;

                // a normal load will be done after loadFrames cycle
                if ((_state.opponent.cooldown % loadFrames == 0) && (_state.opponent.useCount > 0))
                {
                    _state.opponent.useCount--;
                    AIEventManager.Instance.Post(new AIEvent(null, AIEvent.AIEventTypes.CARD_LOAD, 1));
                }
            }
        }

        /// <summary>
        /// Grows without a cap, one per tick for both sides.
        /// </summary>
        private void CountSpecialCooldown()
        {
            _state.player.specialCooldown++;
            _state.opponent.specialCooldown++;
        }

        /// <summary>
        /// Records replayable commands and notifies profilers only when delayed loading is off. It
        /// stores the runtime type name in TypeName, which GetDeserializedCommand later reads back.
        /// </summary>
        private bool PreEnqueueCommandProcessing(BaseAISystemCommand command)
        {
            Type commandType = command.GetType();

            if (!addDelayed)
            {
                if ((commandType == typeof(UseCardAISystemCommand))
                    || (commandType == typeof(CreateTowerAISystemCommand)))
                {
                    command.TypeName = commandType.ToString();
                    serializedCommands.Add(command);

                    NotifyCommandToProfiler(command);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns absolute positions for a unit layout at x, y. With no id there is a single spot
        /// at the centre. A layout from game data is mirrored for team 1 before it is applied. An
        /// empty data layout falls back to AILayouts.GetLayout.
        /// </summary>
        public List<IntVector2> GetLayout(string id, int x, int y, int slot)
        {
            // if no id, return placement of single agent at the center of building
            if (string.IsNullOrEmpty(id))
            {
                return AILayouts.ApplyLayout(x, y, new List<IntVector2>() { new IntVector2() });
            }

            List<IntVector2> ret = GameDataProvider.GetAILayout(id);

            if (ret.Count == 0)
            {
                return AILayouts.GetLayout(id, x, y, slot);
            }
            else
            {
                if (SlotToTeam(slot) == 1)
                {
                    ret = AILayouts.FlipLayout(ret);
                }

                return AILayouts.ApplyLayout(x, y, ret);
            }
        }

        public int GetPlayerCooldownFrames()
        {
            return _state.player.cooldown;
        }

        /// <summary>
        /// True only for an id that is registered and whose agent is still Active.
        /// </summary>
        public bool IsValidAgentID(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (!Agents.ContainsKey(id))
            {
                return false;
            }

            if (Agents[id].Registers.Active)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches from the end, so with several matches the one added last wins. An empty
        /// targetID matches any target.
        /// </summary>
        public AIDamageOrder FindDamageOrder(string sourceID, string targetID = "")
        {
            // most recent damage orders are on top, so we iterate from end to start of damage order list
            for (int i = _damageOrders.Count - 1; i >= 0; i--)
            {
                if (_damageOrders[i].SourceID == sourceID)
                {
                    if (string.IsNullOrEmpty(targetID) || (_damageOrders[i].TargetID == targetID))
                    {
                        return _damageOrders[i];
                    }
                }
            }

            return null;
        }

        public AIRegisters FindRegisterByID(string agentID)
        {
            if (Agents.ContainsKey(agentID))
            {
                return Agents[agentID].Registers;
            }

            return null;
        }

        /// <summary>
        /// Takes back damage queued by sourceID that can still be cancelled. Orders already fired,
        /// kill orders, and orders whose projectile leaves this tick or earlier are kept. Reverted
        /// orders are collected first and removed after the scan, so indices stay valid while
        /// looping.
        /// </summary>
        public void RemoveDamagerOrdersBy(string sourceID)
        {
            // removes all damage orders for a specific target before the next tick
            List<AIDamageOrder> removable = new List<AIDamageOrder>();

            for (int i = 0; i < _damageOrders.Count; i++)
            {
                if (_damageOrders[i].WasExecuted || _damageOrders[i].IsKillOrder)
                {
                    // can't remove damage orders that has already been executed or are kill orders
                    continue;
                }

                if ((_damageOrders[i].Tick - _damageOrders[i].ProjectileTick) <= _totalFixedUpdateCount)
                {
                    // can't remove damage orders that are already hit or will hit this frame
                    continue;
                }

                if (_damageOrders[i].SourceID == sourceID)
                {
                    _damageOrders[i].RevertDamage();

                    if (i < _damageOrders.Count)
                    {
                        removable.Add(_damageOrders[i]);
                    }
                }
            }

            for (int i = 0; i < removable.Count; i++)
            {
                _damageOrders.Remove(removable[i]);
            }
        }

        /// <summary>
        /// Converts each position with IntVector2.ToString, keeping layout order.
        /// </summary>
        public static List<string> LayoutToKeyList(List<IntVector2> layout)
        {
            List<string> ret = new List<string>();

            for (int i = 0; i < layout.Count; i++)
            {
                IntVector2 pos = layout[i];
                ret.Add(pos.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Mirrors a position across the board when slot is not LocalPriority; x becomes SIM_WIDTH
        /// - x and y becomes SIM_HEIGHT - y. Applying it twice returns the original point.
        /// </summary>
        public IntVector2 GetInversePosition(IntVector2 origin, int slot)
        {
            if (Instance.LocalPriority != slot)
            {
                origin.X = GetInverseX(origin.X);
                origin.Y = GetInverseY(origin.Y);
            }

            return origin;
        }

        public static int GetInverseX(int x)
        {
            return AIWorld.SIM_WIDTH - x;
        }

        public static int GetInverseY(int y)
        {
            return AIWorld.SIM_HEIGHT - y;
        }

        /// <summary>
        /// Inverse of SlotToTeam. With LocalPriority 1, team 0 is slot 1 and team 1 is slot 0.
        /// Without an Instance the team number is returned as the slot.
        /// </summary>
        public static int TeamToSlot(int team)
        {
            if (Instance == null)
            {
                return team;
            }

            int battleSlot = Instance.LocalPriority;

            if (team == 0)
            {
                return battleSlot;
            }

            return 1 - battleSlot;
        }

        /// <summary>
        /// Team 0 is LocalPriority's slot and every other slot is team 1.
        /// </summary>
        public static int SlotToTeam(int slot)
        {
            if (Instance == null)
            {
                return slot;
            }

            int battleSlot = Instance.LocalPriority;

            if (battleSlot == slot)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Replays stored commands into this system. Only UseCard and CreateTower objects pass, and
        /// each is relinked to this system before it is queued, delayed or live according to
        /// addDelayed.
        /// </summary>
        public void LoadSerializedCommands(List<BaseAISystemCommand> storedSerializedCommands)
        {
            for (int i = 0; i < storedSerializedCommands.Count; i++)
            {
                BaseAISystemCommand command = CastToDerivedCommand(storedSerializedCommands[i]);

                if (command != null)
                {
                    command._aiSystem = this;

                    if (addDelayed == true)
                        AddAISystemDelayedCommand(command);
                    else
                        AddAISystemCommand(command);
                }
            }
        }

        /// <summary>
        /// For each profiler that asks at this tick: serializes agents and state to JSON and builds
        /// a flat text dump of every agent's registers in AgentIndex order. The dump uses "*"
        /// before each agent and ";" between fields. It also joins the overall and current-tick
        /// logs, then publishes it all.
        /// </summary>
        public void SnapshotAISystemProfile()
        {
            foreach (var profiler in aiSystemProfilers)
            {
                if (!profiler.ShouldTakeSnapshot(TotalTicks))
                {
                    continue;
                }

                AISystemSnapshot rawSnapshot = new AISystemSnapshot()
                {
                    agents = Agents,
                    state = _state,
                    agentIndex = agentIndex,
                    totalFixedUpdateCount = _totalFixedUpdateCount
                };

                string serializedRawSnapshot = Newtonsoft.Json.JsonConvert.SerializeObject(rawSnapshot);

                // Sorting by AgentIndex keeps the dump the same on every machine for the same
                // state, so two dumps can be compared field by field.
                List<AIAgent> sorted = new List<AIAgent>(Agents.Values).ToList();

                sorted.Sort(
                    delegate(AIAgent x, AIAgent y) {
                    return x.Registers.AgentIndex.CompareTo(y.Registers.AgentIndex);
                });

                List<string> statelist = new List<string>();

                foreach (AIAgent agent in sorted)
                {
                    statelist.Add("*");
                    statelist.Add(agent.AgentID.ToString());
                    statelist.Add(agent.Registers.Slot.ToString());
                    statelist.Add(agent.Registers.Objective.ToString());
                    statelist.Add(agent.Registers.TargetID.ToString());
                    statelist.Add(agent.Registers.TargetDistance.ToString());
                    statelist.Add(agent.Registers.Health.ToString());
                    statelist.Add(agent.Registers.RegisteredHealth.ToString());
                    statelist.Add(agent.Registers.PosX.ToString());
                    statelist.Add(agent.Registers.PosY.ToString());
                    statelist.Add(agent.Registers.MoveX.ToString());
                    statelist.Add(agent.Registers.MoveY.ToString());
                    statelist.Add(agent.Registers.OverlapX.ToString());
                    statelist.Add(agent.Registers.OverlapY.ToString());
                    statelist.Add(agent.Registers.RechargeTime.ToString());
                    statelist.Add(agent.Registers.LifetimeCount.ToString());
                    statelist.Add(agent.Registers.Charge.ToString());
                    statelist.Add(agent.Registers.Combo.ToString());
                    statelist.Add(agent.Registers.PC.ToString());
                    statelist.Add(agent.Registers.Subroutine.ToString());
                    statelist.Add(agent.Registers.Timer.ToString());
                    statelist.Add(agent.Registers.CommandLog.ToString());
                    statelist.Add(agent.Registers.ProgramIndex.ToString());
                    statelist.Add(agent.Registers.NewTargetFlag.ToString());
                    statelist.Add(agent.Registers.Attacking.ToString());
                    statelist.Add(agent.Registers.Destroy.ToString());
                }

                // Overall logs come first, then this tick's, all joined into one string.
                List<string> stringList = new List<string>((_overallSimLogs).ToList());
                stringList.AddRange(_currentTickLogs);

                AISystemSnapshotDescription description = new AISystemSnapshotDescription()
                {
                    snapshotHash = serializedRawSnapshot.GetHashCode(),
                    tick = TotalTicks,
                    serializedSnapshot = serializedRawSnapshot,
                    snapshotMD5 = string.Join(";", statelist.ToArray()),
                    logs = new List<string> { string.Join(";", stringList.ToArray()) }
                };

                profiler.PublishSnapshot(description, TotalTicks);
            }
        }

        /// <summary>
        /// Holds references to the live dictionary, list and state, not copies. Serialize it right
        /// away, as SnapshotAISystemStateJson does, to freeze a point in time.
        /// </summary>
        public AISystemSnapshot CreateSnapshot()
        {
            return new AISystemSnapshot()
            {
                agentIndex = agentIndex,
                totalFixedUpdateCount = _totalFixedUpdateCount,
                state = _state,
                damageOrders = _damageOrders,
                agents = Agents
            };
        }

        public AISystemSnapshot SnapshotAISystemState()
        {
            return CreateSnapshot();
        }

        public string SnapshotAISystemStateJson()
        {
            var snapshot = CreateSnapshot();
            return Newtonsoft.Json.JsonConvert.SerializeObject(snapshot);
        }

        /// <summary>
        /// Deserializes a snapshot from JSON and hands it to the object overload.
        /// </summary>
        public void RestoreAISystemState(string json)
        {
            AISystemSnapshot state = Newtonsoft.Json.JsonConvert.DeserializeObject<AISystemSnapshot>(json);
            RestoreAISystemState(state);
        }

        /// <summary>
        /// Rewinds the system to a snapshot. The existing State object keeps its identity and is
        /// filled from the snapshot. Use-card commands scheduled after the restored tick are
        /// re-armed. Building cells, damage orders, towers and agents are rebuilt, and each agent's
        /// static data and program are reloaded. A null snapshot changes nothing.
        /// </summary>
        public void RestoreAISystemState(AISystemSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            // A JSON round trip fills the existing State, so anything holding _state keeps seeing
            // current values.
            string playerStr = Newtonsoft.Json.JsonConvert.SerializeObject(snapshot.state);
            Newtonsoft.Json.JsonConvert.PopulateObject(playerStr, _state);

            agentIndex = snapshot.agentIndex;
            _totalFixedUpdateCount = snapshot.totalFixedUpdateCount;

            // update command execution flags so we don't execute future actions before time
            using (var e = commandsDictionary.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var kvp = e.Current;
                    List<BaseAISystemCommand> commands = kvp.Value;

                    // Only use-card commands later than the restored tick are re-armed; those at
                    // or before it stay marked, so they are not run a second time.
                    for (int i = commands.Count - 1; i >= 0; i--)
                    {
                        UseCardAISystemCommand castedCommand = commands[i] as UseCardAISystemCommand;

                        if (castedCommand != null)
                        {
                            if (commands[i].Tick > _totalFixedUpdateCount)
                                commands[i].AlreadyExecuted = false;
                        }
                    }
                }
            }

            // Every current agent's cell is released before the snapshot's agents are loaded, so
            // no cell stays marked by an agent that no longer exists.
            using (var e = Agents.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var kvp = e.Current;
                    AIAgent agent = kvp.Value;
                    AIRegisters reg = agent.Registers;
                    AIWorld.Instance.RemoveBuildingFromOccupied(AIWorld.GridToSnap(reg.GetPosition()));
                }
            }

            // Orders are copied into the existing list, so holders of DamageOrders keep the same
            // list object.
            _damageOrders.Clear();
            for (int i = 0; i < snapshot.damageOrders.Count; i++)
            {
                _damageOrders.Add(snapshot.damageOrders[i]);
            }

            _playerTowers.Clear();
            _opponentTowers.Clear();
            Agents.Clear();
            using (var e = snapshot.agents.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var kvp = e.Current;
                    AIAgent agent = kvp.Value;
                    AIRegisters reg = agent.Registers;
                    // Static stats are rebuilt from game data by DataID, CardID and Level, since
                    // only the registers come from the snapshot.
                    AIUnitModel unitModel = GameDataProvider.GetUnitModel(reg.DataID);
                    AgentData data = AgentData.CreateAgent(reg.CardID, reg.Level, unitModel.StatsJSON);
                    agent.Registers = reg;
                    agent.Registers.Data = data;

                    // Any agent with Objective above zero counts as a tower again, in snapshot
                    // order.
                    if (reg.Objective > 0)
                    {
                        if (SlotToTeam(reg.Slot) == 0)
                        {
                            _playerTowers.Add(agent);
                        }
                        else
                        {
                            _opponentTowers.Add(agent);
                        }
                    }

                    // A transformed agent keeps its earlier registers, which also get their static
                    // data rebuilt.
                    if (reg.OriginalRegisters != null)
                    {
                        unitModel = GameDataProvider.GetUnitModel(reg.OriginalRegisters.DataID);
                        data = AgentData.CreateAgent(reg.OriginalRegisters.CardID, reg.OriginalRegisters.Level, unitModel.StatsJSON);
                        reg.OriginalRegisters.Data = data;
                    }

                    // Buildings (MoveType 0) mark their snapped cell as occupied again.
                    if (reg.Data.MoveType == 0) // if agent is a building
                    {
                        AIWorld.Instance.AddBuildingToOccupied(AIWorld.GridToSnap(reg.GetPosition()));
                    }

                    Agents.Add(agent.AgentID, agent);
                    // A fresh program is loaded from the restored registers, and SPAWN is posted
                    // so listeners rebuild what they show.
                    agent.AIProg = new AIProgram();
                    agent.AIProg.Load(agent.Registers);
                    AIEventManager.Instance.Post(new AIEvent(agent, AIEvent.AIEventTypes.SPAWN, data));
                }
            }
        }

        /// <summary>
        /// Called only from PreEnqueueCommandProcessing, for commands that are being recorded.
        /// </summary>
        private void NotifyCommandToProfiler(BaseAISystemCommand command)
        {
            foreach (var profiler in aiSystemProfilers)
            {
                profiler.CommandAdded(command);
            }
        }

        /// <summary>
        /// Adding the same profiler twice has no effect.
        /// </summary>
        public void RegisterProfiler(IAISystemProfiler profiler)
        {
            if (!aiSystemProfilers.Contains(profiler))
            {
                aiSystemProfilers.Add(profiler);
            }
        }

        public void UnRegisterProfiler(IAISystemProfiler profiler)
        {
            if (aiSystemProfilers.Contains(profiler))
            {
                aiSystemProfilers.Remove(profiler);
            }
        }

        public bool IsProfilerRegistered(IAISystemProfiler profiler)
        {
            return aiSystemProfilers.Contains(profiler);
        }

        /// <summary>
        /// Once an agent's log holds more than KNOCKBACK_ROLLOFF (10) newlines, its oldest line is
        /// cut, newline included. Only one line goes per call, so the log stays near that size.
        /// </summary>
        private void TrimAILog(AIRegisters reg)
        {
            if (_aiLogs.ContainsKey(reg.AgentID))
            {
                string newLog = _aiLogs[reg.AgentID].ToString();

                if (newLog.Count(c => c == '\n') > KNOCKBACK_ROLLOFF)
                {
                    _aiLogs[reg.AgentID].Remove(0, Convert.ToString(_aiLogs[reg.AgentID]).Split('\n').FirstOrDefault().Length + 1);
                }
            }
        }

        /// <summary>
        /// Appends one line for the watched agent: tick, position, health, move vector, then each
        /// extra value. AIRegisters values are written as their AgentID. Calls only run in builds
        /// that define the AILOG symbol, and then only while AILoggerEnabled is true.
        /// </summary>
        [Conditional("AILOG")]
        public void AddAILog(AIRegisters reg, params object[] logs)
        {
            if (!AILoggerEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(AILoggerAgentID) || AILoggerAgentID != reg.AgentID)
            {
                return;
            }

            TrimAILog(reg);
            if (!_aiLogs.ContainsKey(reg.AgentID))
            {
                _aiLogs.Add(reg.AgentID, new StringBuilder());
            }

            _aiLogs[reg.AgentID].Append(reg.LastTick).Append(",");
            _aiLogs[reg.AgentID].Append(reg.PosX).Append(",");
            _aiLogs[reg.AgentID].Append(reg.PosY).Append(",");
            _aiLogs[reg.AgentID].Append(reg.Health).Append(",");
            _aiLogs[reg.AgentID].Append(reg.MoveX).Append(",");
            _aiLogs[reg.AgentID].Append(reg.MoveY).Append(",");

            foreach (object log in logs)
            {
                if (log.GetType() == typeof(AIRegisters))
                {
                    AIRegisters agentReg = log as AIRegisters;
                    _aiLogs[reg.AgentID].Append(agentReg.AgentID).Append(",");
                }
                else
                {
                    _aiLogs[reg.AgentID].Append(log).Append(",");
                }
            }

            _aiLogs[reg.AgentID].AppendLine();
            reg.AILog = _aiLogs[reg.AgentID].ToString();
        }

        /// <summary>
        /// Same as the other overload, but appends a prepared text after the tick. It follows the
        /// same build symbol and agent filter.
        /// </summary>
        [Conditional("AILOG")]
        public void AddAILog(AIRegisters reg, StringBuilder sb)
        {
            if (!AILoggerEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(AILoggerAgentID) || AILoggerAgentID != reg.AgentID)
            {
                return;
            }

            TrimAILog(reg);
            if (!_aiLogs.ContainsKey(reg.AgentID))
            {
                _aiLogs.Add(reg.AgentID, new StringBuilder());
            }

            _aiLogs[reg.AgentID].Append(reg.LastTick).Append(",");
            _aiLogs[reg.AgentID].Append(sb);
            _aiLogs[reg.AgentID].AppendLine();
            reg.AILog = _aiLogs[reg.AgentID].ToString();
        }

        public int TimeTicksSince(int timeTick)
        {
            return TotalTicks - timeTick;
        }

        /// <summary>
        /// Rounds down. One second is about 30 ticks.
        /// </summary>
        public int SecondsToTicks(int seconds)
        {
            return (int)Math.Floor(seconds / _tickRate);
        }

        /// <summary>
        /// Rounds down, so ticks short of a full second count as the lower second.
        /// </summary>
        public int TicksToSeconds(int ticks)
        {
            return (int)Math.Floor(ticks * _tickRate);
        }

        /// <summary>
        /// Reads the JSON twice: first as the base class to learn TypeName, then into an instance
        /// of that exact type. Anything other than the two accepted command types returns null.
        /// </summary>
        public static BaseAISystemCommand GetDeserializedCommand(string commandStr)
        {
            BaseAISystemCommand basicCommand = JsonConvert.DeserializeObject<BaseAISystemCommand>(commandStr);

            if (basicCommand.TypeName != "BELNEZA.Simulation.UseCardAISystemCommand" && basicCommand.TypeName != "BELNEZA.Simulation.CreateTowerAISystemCommand")
            {
                return null;
            }

            object obj = Activator.CreateInstance(Type.GetType(basicCommand.TypeName));
            JsonConvert.PopulateObject(commandStr, obj);
            return CastToDerivedCommand(obj);
        }

        /// <summary>
        /// Returns the same object typed as the base command when it is a CreateTower or UseCard
        /// command, otherwise null.
        /// </summary>
        private static BaseAISystemCommand CastToDerivedCommand(object commandObj)
        {
            CreateTowerAISystemCommand createTowerCommand = commandObj as CreateTowerAISystemCommand;

            if (createTowerCommand != null)
            {
                return createTowerCommand;
            }

            UseCardAISystemCommand useCardCommand = commandObj as UseCardAISystemCommand;

            if (useCardCommand != null)
            {
                return useCardCommand;
            }

            return null;
        }

        /// <summary>
        /// Picks the enemy tower an agent should head for. Side towers are sorted by Objective 1
        /// and 2, and anything else counts as the default. The tower on the agent's half of the
        /// board is preferred, with the halves swapped for team 1, while it is active. The other
        /// side tower is taken only when the preferred one is gone and the agent has passed its
        /// first tower.
        /// </summary>
        public void GetClosestObjectiveAndDistance(AIRegisters reg, out string closest, out int distance)
        {
            closest = string.Empty;
            distance = Int32.MaxValue;

            bool left = true;

            if (reg.PosX > AIWorld.SIM_HALF_WIDTH)
            {
                left = false;
            }

            int team = SlotToTeam(reg.Slot);
            bool priorityLeft = left;
            List<AIAgent> objectives = _opponentTowers;

            if (team == 1)
            {
                priorityLeft = !priorityLeft;
                objectives = _playerTowers;
            }

            AIAgent reference = null;
            AIAgent same = null;
            AIAgent opposite = null;

            for (int i = 0; i < objectives.Count; i++)
            {
                AIAgent agent = objectives[i];

                if (agent.Registers.Objective == RIGHT_TOWER_OBJECTIVE)
                {
                    opposite = agent;
                }
                else if (agent.Registers.Objective == LEFT_TOWER_OBJECTIVE)
                {
                    reference = agent;
                }
                else
                {
                    same = agent;
                }
            }

            AIAgent ret = same;
            // Counts as passed when AIWorld reports the agent before the enemy towers and outside
            // its own defensive end, and within 2000 of the board centre on X.
            bool passedFirstTower = AIWorld.BeforeEnemyTowers(team, reg.PosX, reg.PosY) && !AIWorld.InDefensiveEnd(team, reg.PosX, reg.PosY) && Math.Abs(reg.PosX - AIWorld.SIM_HALF_WIDTH) < 2000;

            if (priorityLeft)
            {
                if (reference != null && reference.Registers.Active)
                {
                    ret = reference;
                }
                else
                {
                    if ((opposite != null) && (opposite.Registers.Active) && passedFirstTower)
                    {
                        ret = opposite;
                    }
                }
            }
            else
            {
                if ((opposite != null) && (opposite.Registers.Active))
                {
                    ret = opposite;
                }
                else
                {
                    if ((reference != null) && (reference.Registers.Active) && passedFirstTower)
                    {
                        ret = reference;
                    }
                }
            }

            distance = AgentGridDistance(reg, ret.Registers);
            closest = ret.Registers.AgentID;
        }

        public void LogMessage(string msg)
        {
            _currentTickLogs.Add(msg);
        }

        public void LogOverallMessage(string msg)
        {
            _overallSimLogs.Add(msg);
        }

        /// <summary>
        /// Centre-to-centre grid distance; both sizes are passed as 0.
        /// </summary>
        public int AgentGridDistance(AIRegisters sreg, AIRegisters treg)
        {
            return AIMath.GridDistance(sreg.PosX, sreg.PosY, 0, treg.PosX, treg.PosY, 0);
        }

        /// <summary>
        /// Returns the live per-tick lists, which hold only agents active when this tick's buffer
        /// was taken.
        /// </summary>
        public List<AIRegisters> GetAllRegistersByTeam(int team)
        {
            if (team == 0)
            {
                return _playerAgents;
            }

            return _opponentAgents;
        }

        public void KDTreeLogClosest(AIRegisters source, AIRegisters target, int distance, string info)
        {
        }

        /// <summary>
        /// Searches the enemy tree for the nearest valid target within sight plus RANGE_BUFFER plus
        /// the agent's radius. visibilityRange goes in as the search limit and comes back as the
        /// found distance. A new result is logged once and stored in ClosestID. With no target
        /// found, the outputs stay empty and Int32.MaxValue.
        /// </summary>
        public AIRegisters GetClosestTargetAndDistance(AIRegisters reg, out string closest, out int distance)
        {
            closest = string.Empty;
            distance = Int32.MaxValue;

            AIRegisters target = null;
            int visibilityRange = reg.GetRadius() + AIMath.RangeToGrid(reg.Data.Sight + RANGE_BUFFER);

            if (SlotToTeam(reg.Slot) == 0)
            {
                _opponentAgentsTree.FindClosest(reg, out target, ref visibilityRange);
            }
            else
            {
                _playerAgentsTree.FindClosest(reg, out target, ref visibilityRange);
            }

            if (target != null)
            {
                closest = target.AgentID;
                distance = visibilityRange;

                if (reg.ClosestID != closest)
                {
                    AISystem.AddLambdaLog("KDTREE " + reg.LogInfo + " CLOSEST IS [" + target.LogInfo + "] DIST IS [" + visibilityRange + "] CURRENT TICK IS " + AISystem.Instance.TotalTicks);
                }

                reg.ClosestID = closest;
            }

            return target;
        }

        /// <summary>
        /// Spells (AgentType 4) are never targets. A source whose TargetType is 4 hits only
        /// MoveType 1 or 2. Otherwise a source can hit any MoveType up to its TargetType.
        /// </summary>
        public static bool CanTarget(AIRegisters source, AIRegisters target)
        {
            if (target.Data.AgentType == 4)
            {
                // always skip if target is a spell
                return false;
            }

            if (source.Data.TargetType == 4)
            {
                // if source is a spell, it can attack only air and ground

                return target.Data.MoveType == 1 || target.Data.MoveType == 2;
            }

            return target.Data.MoveType <= source.Data.TargetType;
        }

        /// <summary>
        /// Rebuilds both trees from active agents in buffer order, creating them on the first tick.
        /// This class is passed as the tree's delegate, so the KDTree callbacks below are used.
        /// </summary>
        private void BuildPlayerAndOpponentAgentsPositionsTree(List<AIAgent> agentBuffer)
        {
            if (_playerAgentsTree == null)
            {
                _playerAgentsTree = new KDTree<AIRegisters>(this);
            }
            else
            {
                _playerAgentsTree.ClearTree();
            }

            if (_opponentAgentsTree == null)
            {
                _opponentAgentsTree = new KDTree<AIRegisters>(this);
            }
            else
            {
                _opponentAgentsTree.ClearTree();
            }

            _playerAgents.Clear();
            _opponentAgents.Clear();

            foreach (AIAgent agent in agentBuffer)
            {
                if (!agent.Registers.Active)
                {
                    continue;
                }

                if (SlotToTeam(agent.Registers.Slot) == 0)
                {
                    _playerAgents.Add(agent.Registers);
                }
                else
                {
                    _opponentAgents.Add(agent.Registers);
                }
            }

            _playerAgentsTree.BuildTree(_playerAgents);
            _opponentAgentsTree.BuildTree(_opponentAgents);
        }

        /// <summary>
        /// Even depths split on X and odd depths on Y, using the KD position fields.
        /// </summary>
        public int KDTreeGetCompareValue(AIRegisters target, int compareIndex)
        {
            if ((compareIndex % 2) == 0)
            {
                return target.KDPosX;
            }
            else
            {
                return target.KDPosY;
            }
        }

        public long KDTreeGetCompareValueSq(AIRegisters target, int compareIndex)
        {
            if ((compareIndex % 2) == 0)
            {
                return target.KDPosX * target.KDPosX;
            }
            else
            {
                return target.KDPosY * target.KDPosY;
            }
        }

        /// <summary>
        /// Decides whether target may be chosen by source. Excluded: same slot, inactive, not
        /// ready, tower against tower, spells, untargetable agents, targets already in
        /// MultiTargetIDs, and MoveTypes beyond the source's TargetType. King towers always pass.
        /// The checks below apply only after these.
        /// </summary>
        public bool KDTreeIsValidNode(AIRegisters source, AIRegisters target)
        {
            if (target == null || target.Slot == source.Slot || !target.Active || !target.Ready)
            {
                return false;
            }

            if (source.Objective > 0 && target.Objective > 0)
            {
                // do not attack towers
                return false;
            }

            if (target.Data.AgentType == 4)
            {
                // always skip if target is a spell
                return false;
            }

            if (target.Data.NotTargettable == 1 || (target.Data.NotTargettable == 2 && target.ProgramIndex != 2))
            {
                // always skip if target is building and untargetable or if target is charging
                return false;
            }

            if (source.MultiTargetIDs != null && source.MultiTargetIDs.Contains(target.AgentID))
            {
                // do not target something that we already targeted
                return false;
            }

            if (target.Data.MoveType > source.Data.TargetType)
            {
                return false;
            }

            if (target.Objective == KING_TOWER_OBJECTIVE)
            {
                return true;
            }

            // for mobile agents
            if (source.Data.MoveType == 1 && !AIWorld.InLane(target.PosX))
            {
                // For a ground source and a target outside the lanes: the target is reachable
                // directly only when both are on the same side of the 15000–17000 Y band.
                // Otherwise only a ranged source whose range exceeds the edge-to-edge distance may
                // pick it. A target inside the band always goes through this range test.
                bool outside = true;

                if (target.PosY <= 15000)
                {
                    outside = source.PosY > 15000;
                }
                else if (target.PosY >= 17000)
                {
                    outside = source.PosY < 17000;
                }

                if (outside)
                {
                    // check if outside of my attack range

                    if (source.AttackType == AIRegisters.AttackTypes.MELEE)
                    {
                        return false;
                    }

                    int range = AIMath.RangeToGrid(source.Data.Range);
                    int dist = AgentGridDistance(source, target) - source.GetRadius() - target.GetRadius();

                    return range > dist;
                }
            }

            // A target already doomed at KillFrame is skipped when this source's full attack would
            // land at or after that tick.
            if (target.KillFrame > 0)
            {
                int projectedTick = source.GetFullAttackTicks(target) + _totalFixedUpdateCount;

                if (projectedTick >= target.KillFrame)
                {
                    // skip if it's going to be dead by then
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ties are broken by registration order: true when target1 is missing or has a higher
        /// AgentIndex than target2.
        /// </summary>
        public bool KDTreeChooseEquivalent(AIRegisters source, AIRegisters target1, AIRegisters target2)
        {
            return target1 == null || target1.AgentIndex > target2.AgentIndex;
        }

        /// <summary>
        /// The search box covers the whole board, from 0 to SIM_WIDTH and 0 to SIM_HEIGHT.
        /// </summary>
        public KDTreeBoundingBox KDTreeGetMaxBoundingBox()
        {
            // set game board dimensions
            int sizeX = AIWorld.SIM_WIDTH;
            int sizeY = AIWorld.SIM_HEIGHT;

            _maxBoundingBox = KDTreeBoundingBox.GetKDTreeBoundingBox(0, sizeX, 0, sizeY);
            return _maxBoundingBox;
        }

        public bool KDTreeIsSameItem(AIRegisters agentA, AIRegisters agentB)
        {
            return (agentA == agentB);
        }

        public int KDTreeGetDistance(AIRegisters source, AIRegisters target)
        {
            return AgentGridDistance(source, target);
        }

        public int KDTreeGetDistance(int aX, int aY, int bX, int bY)
        {
            return AIMath.GridDistance(aX, aY, 0, bX, bY, 0);
        }

        public long KDTreeGetDistanceSq(AIRegisters source, AIRegisters target)
        {
            return AIMath.GridDistanceSq(source.PosX - target.PosX, source.PosY - target.PosY);
        }

        public long KDTreeGetDistanceSq(int aX, int aY, int bX, int bY)
        {
            return AIMath.GridDistanceSq(aX - bX, aY - bY);
        }

        /// <summary>
        /// Hashes the ASCII bytes of input and returns 32 upper-case hex digits. Characters outside
        /// ASCII are encoded as '?' before hashing.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// A fixed 31-multiplier hash of the value's text, so a given string always gives the same
        /// number. "ab" gives 7×31+97 = 314, then 314×31+98 = 9832.
        /// </summary>
        public static int AIHashCode(object o)
        {
            // Overflow is fine, just wrap
            string stringVal = o.ToString();
            int hash = 7;

            foreach (char c in stringVal.ToCharArray())
            {
                hash = (hash * 31) + c;
            }

            return hash;
        }

        /// <summary>
        /// Always forwards the message to AIDebug.Log. It is also stored in LambdaLogs when the
        /// DEBUG_AI_SYSTEM constant is 1. With no Instance it only logs an error.
        /// </summary>
        public static void AddLambdaLog(string logMessage)
        {
            if (Instance == null)
            {
                AIDebug.LogError("Trying to add lambda log when instance is null: " + logMessage);
                return;
            }

            bool enableOverallAiLog = false;

            if (!String.IsNullOrEmpty(Instance._gameDataProvider.GetConstant("DEBUG_AI_SYSTEM")))
            {
                enableOverallAiLog = int.Parse(Instance._gameDataProvider.GetConstant("DEBUG_AI_SYSTEM")) == 1;
            }

            if (enableOverallAiLog)
            {
                Instance.LambdaLogs.Add(logMessage);
            }

            AIDebug.Log("Added lambda log: " + logMessage);
        }
    }
}
