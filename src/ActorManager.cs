using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using BELNEZA;
using BELNEZA.Simulation;
using BELNEZA.Client;
using System.Linq;
using Hail.UI;
using System;
using BELNEZA.Telemetry;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

/// <summary>
/// An extension to HailManager, which knows how to add ActorController objects to the world
/// </summary>
public class ActorManager : HailManager, IAIEventListener
{

    public static bool _takeSnapshots = true;

    #region Custom FX

    /// <summary>
    /// A subclass, which contains all information needed to create a custom FX for an actor
    /// </summary>
    public class CustomFXConfig
    {
        /// <summary>
        /// An enum, sinply containing all valid FX for Custom Event Collision purposes
        /// </summary>
        public enum LoopTypes
        {
            NONE,               // if FX is instant
            CONSTANT,           // if FX is supposed to be a constantly playing loop
            FREEZE_DURATION,    // if FX is supposed to last the same duration as the freeze duration of a damage order
            STUN_DURATION,      // if FX is supposed to last the same duration as the stun duration of a damage order
            SLOW_DURATION,      // if FX is supposed to last the same duration as the slow duration of a damage order
            BOOST_DURATION,     // if FX is supposed to last the same duration as the boost duration of a damage order
            KNOCKBACK_DURATION, // if FX is supposed to last the same duration as the knockback duration of a damage order
            IMMUNE_DURATION,    // if FX is supposed to last the same duration as the immune duration of a damage order
        }

        /// <summary>
        /// The FX to play on the target when the collision occurs
        /// </summary>
        public string FX;

        /// <summary>
        /// The type of loop this FX has
        /// </summary>
        public LoopTypes LoopType;
        
        public CustomFXConfig(string fx, LoopTypes loopType)
        {
            FX = fx;
            LoopType = loopType;
        }
        
    }

    /// <summary>
    /// A class containing all information for a loop FX instance for a particular unit - to keep track of its timing
    /// </summary>
    public class CustomFXLoopConfig
    {
        /// <summary>
        /// How many frames we need to keep this loop alive for before we kill it
        /// </summary>
        public int FrameDuration;

        /// <summary>
        /// The list of FX instances on the targets that are the results from the loop
        /// </summary>
        public List<FX> FXList = new List<FX>();

        public CustomFXLoopConfig(int frames)
        {
            FrameDuration = frames;
        }
    }

    #endregion

    private double _startTimestamp = 0;
    private int _tickAtLastChange = 0;
    private double _timeAtLastChange = 0;
    
    /// <summary>
    /// The actors in the world, keyed by their agent
    /// </summary>
    public Dictionary<AIAgent, HailActor> Actors = new Dictionary<AIAgent, HailActor>();
    public Dictionary<string, GameObject> ProxyActors = new Dictionary<string, GameObject>();
    private const string UPDATE_METHOD = "ActualFixedUpdate";

    /// <summary>
    /// Our map of damage orders to fx configs for damage orders marked as CustomFX
    /// </summary>
    public Dictionary<AIDamageOrder, CustomFXConfig> CustomEC = new Dictionary<AIDamageOrder, CustomFXConfig>();

    /// <summary>
    /// Our map of damage orders to the scale configs to apply to the units they hit
    /// </summary>
    public Dictionary<AIDamageOrder, HailAnimator.ScaleUnitConfig> ScaleConfigs = new Dictionary<AIDamageOrder, HailAnimator.ScaleUnitConfig>();
    
    /// <summary>
    /// Our map of FX loop configs for ongoing loops, keyed by the ID of the unit generating the loop
    /// </summary>
    public Dictionary<string, CustomFXLoopConfig> CustomLoop = new Dictionary<string, CustomFXLoopConfig>();

    /// <summary>
    /// quick reference for unit subs
    /// </summary>
    public Dictionary<AIAgent, HailActor> TransformedPool = new Dictionary<AIAgent, HailActor>();

    private HailActor[] kingTowerList = new HailActor[2];

    private Dictionary<string, UnitRangeIndicatorController> _proxyRangeIndicatorsByCardId = new Dictionary<string, UnitRangeIndicatorController>();

    private int _ticksPerSecond = 30;
    private double _tickRate = 0.0333333f;
    private bool shouldTick = true;
    public bool IsTickingDisabled { get; set; }
    private int _showDesyncInterval = 10;
    private double _lastDesyncShownTime = -1;

    public static ActorManager Instance { get; private set; }

    public bool IsFastUpdating { get; private set; }

    private List<HailActor> _actorBuffer = new List<HailActor>();

    private bool _toggleShowActorsOnDesync = true;

    private bool _restoreOnMissedAction = false;
    private bool _restoreOnInvalidTick = false;

    private bool _restoringCommandList = false;

    // AWAKE
    public void Awake()
    {
        Instance = this;
        if (GamedataManager.Instance != null)
        {
            _showDesyncInterval = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("battle_show_desync_interval_seconds", 10);
            _ticksPerSecond = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("battle_game_ticks_per_second", 30);
            _tickRate = 1.0 / _ticksPerSecond;
            _toggleShowActorsOnDesync = GamedataManager.Instance.Gamedata.Constants.GetBoolConstant("battle_toggle_show_actors_on_resim", true);
            _restoreOnMissedAction = GamedataManager.Instance.Gamedata.Constants.GetBoolConstant("battle_restore_on_missed_action", false);
            _restoreOnInvalidTick = GamedataManager.Instance.Gamedata.Constants.GetBoolConstant("battle_restore_on_invalid_tick", false);
        }
    }

    /// <summary>
    /// What runs on battle start, ticks the AI system every frame
    /// </summary>
    /// <returns></returns>
    public override IEnumerator Init()
    {
        this.shouldTick = true;
        AIEventManager.Instance.RegisterForAllEvents(this);

        // The AI simulation is driven by this repeating invoke, not by FixedUpdate. FixedUpdate
        // drives only replays.
        InvokeRepeating(UPDATE_METHOD, 0, (float)_tickRate);
        yield break;
    }

    #region Update

    /// <summary>
    /// FixedUpdate is called at a FIXED interval, rather than as often as possible.
    /// Since we're using Unity's physics simulation, things that aren't controlled by our
    /// systems (Ragdoll) are dependent on timestep - by using fixed timestep, these things are deterministic and thus predictable
    /// </summary>
    void FixedUpdate()
    {
        bool overrideRealTime = false;

        // only run client tick if we aren't overriding the time
        if (!overrideRealTime)
        {
            ReplayFixedUpdate();
        }
    }

    void ReplayFixedUpdate()
    {
        //only run this in replays
        if (HailGame.Instance == null || HailGame.Instance.GameState != HailGame.GameStates.RUNNING
            || HailGame.Instance.GameType != HailGame.GameTypes.REPLAY)
        {
            return;
        }

        // controlled 
        if (!shouldTick || IsTickingDisabled)
        {
            return;
        }

        if (AISystem.Instance != null)
        {
            AISystem.Instance.Tick();
            TickClient();
            AISystem.Instance.LateTick();
        }
    }

    /// <summary>
    /// Handles loading character prefabs. If the key is in the UseBakedMesh map, the prefab is loaded
    /// from the keyframe bundle, otherwise from the normal character bundle
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private GameObject LoadActor(string id)
    {
        GameObject _actorObj = null;
        
        // get the current map
        var map = HailKeyframeManager.Instance.UseBakedMesh;
        
        // if the key exists in the map, we load from our Keyframe Bundle
        if(map.ContainsKey(id) )
        {
            _actorObj = AssetManager.Instance.LoadAsset("CharactersKeyframe_Bundle/" + id + ".prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
        }
        // otherwise, we load from our normal character bundle
        else
        {
            _actorObj = AssetManager.Instance.LoadAsset("Characters_Bundle/" + id + ".prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
        }

        return _actorObj;
    }

    /// <summary>
    /// Called at a fixed timestep specified by Unity (to ensure physics runs deterministically)
    /// Derives AI tick rate from Real time elapsed instead of Unity's deltaTime (which is variable). So we always run
    /// AI Ticks in fixed 30hz step
    /// 
    /// The method is done by getting the number of ticks we've elapsed so far and for 
    /// </summary>
    public void ActualFixedUpdate()
    {
        // quit here if theres no game or game is over
        if (IsTickingDisabled || HailGame.Instance == null || HailGame.Instance.GameState != HailGame.GameStates.RUNNING)
        {
            return;
        }

        // since client runs off of real time, and now that we for sure have agents on the field (above)
        if (AISystem.Instance != null && HailGame.Instance.GameData.GameType != HailGame.GameTypes.REPLAY)
        {
            var currTimestampMs = BELNEZA.Client.ClientManager.Instance.GetUTCTimeMilliseconds();

            // The start timestamp is resolved once. A value of 0 means it is not set yet, so the
            // server's value is tried first, then the current time.
            if (_startTimestamp == 0)
            {

                _startTimestamp = BELNEZA.Client.ClientManager.Instance.HailPVPService.StartTimestamp;
                                                                                                   // fallback if it was 0, when game actually loaded on both devices
                if (_startTimestamp == 0)
                {
                    _startTimestamp = currTimestampMs;
                }
            }

            var elapsedMs = currTimestampMs - _startTimestamp;
            // Whole ticks the simulation should have reached by now. At 30 ticks per second, 2,500
            // ms since the start timestamp gives (int)(2.5 * 30) = 75; the cast truncates, so a
            // partial tick is never run early.
            var elapsedTicks = (int)((elapsedMs / 1000.0) * _ticksPerSecond);
            // A negative value means the local clock reads earlier than the start timestamp. The
            // value is forced to 1 so the catch-up loop below still has a target.
            if (elapsedTicks < 0)
            {
                elapsedTicks = 1;
                Debug.LogError("INVALID ELAPSED TICKS: Elapsed:" + elapsedTicks);
            }

            // This measures lag in seconds, not ticks. At 30 ticks per second, being 90 ticks
            // behind gives 3.0. A value above 1 counts as low CPU, and a value above 3 starts a
            // fast update.
            var ticksBehindFloat = (float)(elapsedTicks - AISystem.Instance.TotalTicks) / (float)(_ticksPerSecond);

            // The TotalTicks > 1 guard keeps the indicator and telemetry quiet on the first ticks,
            // before the start timestamp has settled.
            if (ticksBehindFloat > 1 && AISystem.Instance.TotalTicks > 1)
            {
                TelemetryManager.Instance.ReportLowCPU(ticksBehindFloat);
                // The first lag shows the indicator at once. After that it is shown again at most
                // once every _showDesyncInterval seconds.
                if (_lastDesyncShownTime < 0)
                {
                    ShowLowConnectivityIndicator();
                    _lastDesyncShownTime = currTimestampMs;
                }
                else
                {
                    double diff = currTimestampMs - _lastDesyncShownTime;
                    if (diff / 1000 >= _showDesyncInterval)
                    {
                        ShowLowConnectivityIndicator();
                        _lastDesyncShownTime = currTimestampMs;
                    }
                }
            }

            if (!IsFastUpdating && ticksBehindFloat > 3)
            {
                BeginFastUpdate();
            }

            // how many ticks it should have run the AI system, but is currently at
            while (AISystem.Instance.TotalTicks < elapsedTicks)
            {
                // IF WE WEREN'T THE CORRECT TICK
                if (!AISystem.Instance.ShouldTick)
                {
                    break;
                }

                // IsTickingDisabled stays true during the burst of ticks, so a re-entrant
                // ActualFixedUpdate or ReplayFixedUpdate returns early. It must be set back to
                // false after the loop, or every later update returns at the first check.
                IsTickingDisabled = true;
                AISystem.Instance.Tick();

                // A snapshot may be taken after each simulated tick. These snapshots are the
                // restore points used by ResimulateFromSnapshot.
                SnapshotGameStateUpdate();
            }

            IsTickingDisabled = false;

            // Fast update ends as soon as one catch-up pass finishes. Actors and the battle layer
            // are shown again at the end of the frame.
            if (IsFastUpdating)
            {
                CompleteFastUpdate();
            }

            TickClient();

            if (AISystem.Instance != null)
            {
                AISystem.Instance.LateTick();
            }
        }
    }

    /// <summary>
    /// Called every frame, checks all agents state and updates their visual components based on their simulation state each frame
    /// </summary>
    public void TickClient()
    {

        // TICK ALL ACTORS
        // for all our current actors, we'l tick them if they haven't been set to destroy yet
        _actorBuffer.Clear();
        foreach (var kv in Actors)
        {
            var _actor = kv.Value;
            if (_actor.Agent.Registers.Destroy && _actor.Agent.Registers.Objective != AISystem.KING_TOWER_OBJECTIVE)
            {
                _actorBuffer.Add(_actor);
            }
            // UPDATE HEALTH BAR
            else if (_actor.ShouldUpdateHealth())
            {
                _actor.UpdateHealthBar(_actor.Agent.Registers.Shield, _actor.Agent.Registers.Health);

                AIEventManager.Instance.Post(new AIEvent(_actor.Agent, AIEvent.AIEventTypes.HEALTH_UPDATED, _actor.GetHealthPercentageInteger()));
            }

            // add to remove list if it's no longer in agents
            if (!AISystem.Instance.Agents.ContainsKey(_actor.Agent.Registers.AgentID))
            {
                _actorBuffer.Add(_actor);
            }
        }

        for (int i = 0; i < _actorBuffer.Count; i++)
        {
            var _actor = _actorBuffer[i];
            // we're destroying any transform pool actors here as well,
            if (TransformedPool.ContainsKey(_actor.Agent))
            {
                TransformedPool[_actor.Agent].Kill();
                TransformedPool.Remove(_actor.Agent);
            }
            _actor.Kill();
        }

        // FX and onhit
        // for each damage order in aisystem this tick, check if its supposed to create custom fx, and if theres more than one, or just one
        var dmgOrders = AISystem.Instance.DamageOrders;
        for (int i = 0; i < dmgOrders.Count; i++)
        {
            if (dmgOrders[i].WasExecuted)
            {
                CustomFXConfig cfgCopy = null;
                // if we've got an FX for this source agent, get it 
                if (CustomEC.ContainsKey(dmgOrders[i]))
                {
                    cfgCopy = CustomEC[dmgOrders[i]];
                    // Instant FX are consumed after one use. Looping configs stay in CustomEC.
                    if (cfgCopy.LoopType == CustomFXConfig.LoopTypes.NONE)
                    {
                        CustomEC.Remove(dmgOrders[i]);
                    }
                    // if this isn't already a loop we're managing, we need to start managing it - but only if its supposed to be
                    else
                    {
                        // only create a new loop for a given target once at a time
                        if (!CustomLoop.ContainsKey(dmgOrders[i].SourceID))
                        {
                            // The loop end is stored as an absolute tick, meaning the current tick
                            // plus the duration. CONSTANT keeps -1, which expiry below skips, so
                            // a CONSTANT loop never expires.
                            int loopDuration = GetLoopDurationFromDamageOrder(cfgCopy.LoopType, dmgOrders[i]);
                            CustomLoop.Add(dmgOrders[i].SourceID, new CustomFXLoopConfig(loopDuration < 0 ? loopDuration : loopDuration + AISystem.Instance.TotalTicks));
                        }
                    }

                    FX fXCopy;

                    // one for the primary target
                    var primary = AISystem.Instance.GetAgentFromID(dmgOrders[i].TargetID);
                    if (primary != null && Actors.ContainsKey(primary) && Actors[primary] != null)
                    {
                        Actors[primary].HailFXStateTracker.PlayCustomHit(cfgCopy.FX, cfgCopy.LoopType != CustomFXConfig.LoopTypes.NONE, out fXCopy);

                        // FX played on the source itself are not tracked, so loop expiry never
                        // stops them.
                        if (dmgOrders[i].SourceID != dmgOrders[i].TargetID && CustomLoop.ContainsKey(dmgOrders[i].SourceID) && fXCopy != null)
                        {
                            CustomLoop[dmgOrders[i].SourceID].FXList.Add(fXCopy);
                        }
                    }

                    // one for each splash target
                    for (int j = 0; j < dmgOrders[i].SplashTargetIDs.Count; j++)
                    {
                        var splashAgent = AISystem.Instance.GetAgentFromID(dmgOrders[i].SplashTargetIDs[j]);
                        if (splashAgent != null && Actors.ContainsKey(splashAgent) && Actors[splashAgent] != null)
                        {
                            Actors[splashAgent].HailFXStateTracker.PlayCustomHit(cfgCopy.FX, cfgCopy.LoopType != CustomFXConfig.LoopTypes.NONE, out fXCopy);

                            // if it was a loop, add it to the current loop's fxInstance list
                            if (dmgOrders[i].SourceID != splashAgent.Registers.AgentID && CustomLoop.ContainsKey(dmgOrders[i].SourceID) && fXCopy != null)
                            {
                                CustomLoop[dmgOrders[i].SourceID].FXList.Add(fXCopy);
                            }
                        }
                        // secondary enemies (unit will react)
                        if (splashAgent != null && ScaleConfigs.ContainsKey(dmgOrders[i]) && Actors.ContainsKey(splashAgent) && Actors[splashAgent] != null)
                        {
                            Actors[splashAgent].ApplyScaleConfig(ScaleConfigs[dmgOrders[i]]);
                            ScaleConfigs.Remove(dmgOrders[i]);
                        }
                    }
                }
                else
                {
                    // we aren't negating it, cause we don't know if its a "persistent fx", only the source numbre will tell us
                    for (int j = 0; j < dmgOrders[i].SplashTargetIDs.Count; j++)
                    {
                        var splashAgent = AISystem.Instance.GetAgentFromID(dmgOrders[i].SplashTargetIDs[j]);
                        if (splashAgent != null && Actors.ContainsKey(splashAgent))
                        {
                            Actors[splashAgent].HailFXStateTracker.PlayRealHit(AISystem.SlotToTeam(splashAgent.Registers.Slot));
                        }
                        // secondary enemies (unit will react)
                        if (splashAgent != null && ScaleConfigs.ContainsKey(dmgOrders[i]) && Actors.ContainsKey(splashAgent) && Actors[splashAgent] != null)
                        {
                            Actors[splashAgent].ApplyScaleConfig(ScaleConfigs[dmgOrders[i]]);
                            ScaleConfigs.Remove(dmgOrders[i]);
                        }
                    }
                }
            }
        }

        var expiredLoopIds = new List<string>();
        foreach (var kv in CustomLoop)
        {
            var loop = kv.Value;
            // Loops are stopped and removed once the current tick reaches their end tick. Keys are
            // gathered first because the dictionary cannot be changed while it is being
            // enumerated.
            if (loop.FrameDuration >= 0 && AISystem.Instance.TotalTicks >= loop.FrameDuration)
            {
                expiredLoopIds.Add(kv.Key);

                for (int j = 0; j < loop.FXList.Count; j++)
                {
                    if (loop.FXList[j] == null)
                    {
                        continue;
                    }
                    loop.FXList[j].loop = false;
                    loop.FXList[j].Stop();
                }
            }
        }

        for (int i = 0; i < expiredLoopIds.Count; i++)
        {
            CustomLoop.Remove(expiredLoopIds[i]);
        }
    }



    #endregion


    /// <summary>
    /// Receives action & queues it, ignores duplicates/old actions
    /// </summary>
    /// <param name="action">The action.</param>
    /// <returns>True if action was processed.</returns>
    public bool ProcessPvpAction(HailMatchAction action)
    {
        if (action == null)
        {
            return false;
        }

        var usecardCommand = action.Command;
        if (usecardCommand == null)
            return false;

        //If we already did this action, tell manager to reset our deck state, then return
        if (AISystem.Instance.IsDuplicateCommand(action.ActionID))
        {
            AISystem.AddLambdaLog("ACTION ALREADY PROCESSED " + action.ActionID);
            AIEvent reset = new AIEvent(null, AIEvent.AIEventTypes.RESET_LOADOUT, null);
            AIEventManager.Instance.Post(reset);
            return false;
        }

        //Get the spawn tick ( when we spawn it for the server ) and delay ticks for the action
        int targetTick = usecardCommand.SpawnTick;
        int delayTicks = usecardCommand.SpawnDelay;

        //Add the two together to get the tick in the future we want to spawn this card at
        int newTick = targetTick + delayTicks;
        usecardCommand.Tick = newTick;

        // A command whose target tick is already at or before the current tick cannot simply be
        // queued. It is either replayed through a snapshot restore or, when restore is disabled,
        // added as a normal command anyway.
        bool isEventInPast = (AISystem.Instance.TotalTicks) >= newTick;

        if (isEventInPast)
        {
            AISystem.AddLambdaLog("RECEIVED ACTION AT PAST TICK FOR ACTION " + action.ActionID
                + " RESTORING FROM SNAPSHOT BEFORE TICK " + newTick + " RESTORE ON INVALID TICK: " + _restoreOnInvalidTick);
            if (_restoreOnInvalidTick)
            {
                // The state is rolled back first. The command is then queued as delayed, so it
                // runs when the resimulation reaches its tick.
                Instance.ResimulateFromSnapshot(newTick);
                usecardCommand._aiSystem = AISystem.Instance;
                usecardCommand.ActionID = action.ActionID;
                usecardCommand.LastActionID = action.LastActionID;
                AISystem.Instance.AddAISystemDelayedCommand(usecardCommand);
                return true;
            }
        }

        usecardCommand._aiSystem = AISystem.Instance;
        usecardCommand.ActionID = action.ActionID;
        usecardCommand.LastActionID = action.LastActionID;
        AISystem.Instance.AddAISystemCommand(usecardCommand);
        return true;
    }


    /// <summary>
    /// Given a card and a team, create a "proxy" object that shows where the units will show in the world.
    /// this allows you to place units where the character will be facing (all spells ignore forwards right now)
    /// Note the team passed actually indeces into the team spawntransform, so 0 = player, 1 = opponent
    /// </summary>
    /// <param name="cardData"></param>
    /// <param name="team"></param>
    /// <returns></returns>
    public List<GameObject> CreateProxyActorsFromCard(CardData cardData, int team = 0)
    {
        List<GameObject> output = new List<GameObject>();

        if (cardData == null)
        {
            return output;
        }

        // LOAD ALL AGENT DATAS FROM THIS CARD
        var agentDatas = cardData.GetAgentDatas();

        //Get Position List for this type of card based on its layout 
        var layout = AISystem.Instance.GetLayout(cardData.Model.Layout, 9000, 16000, AISystem.TeamToSlot(team));

        for (int i = 0; i < agentDatas.Count; i++)
        {
            IntVector2 position = layout[0]; //default to 0
            // When there are more agents than layout positions, the extra agents fall back to the
            // first position. This throws if the layout is empty.
            if (i < layout.Count)
            {
                position = layout[i];
            }
            agentDatas[i].SpawnX = position.X;
            agentDatas[i].SpawnY = position.Y;
            agentDatas[i].Slot = AISystem.TeamToSlot(team);

            var newActor = CreateProxyActor(agentDatas[i], false, team);

            if (newActor == null)
            {
                continue;
            }

            // for opponent - teams will generally spawn in 0-18,000
            // so invert the way we face for units of opponent team
            if (team == 1 && agentDatas[i].AlwaysFacePlayer == 0)
            {
                newActor.transform.eulerAngles += new Vector3(0, 180, 0);
            }

            output.Add(newActor);
        }

        return output;
    }

    /// <summary>
    /// Returns the current tick rate of the AI System
    /// </summary>
    /// <returns></returns>
    public double GetTickRate()
    {
        return _tickRate;
    }

    /// <summary>
    /// Sets current tick rate - and compensates tick timers so it sets properly
    /// </summary>
    /// <param name="tickRate">tick rate in seconds</param>
    public void SetTickRate(double tickRate)
    {
        //save the current ticks and time at last change
        _tickAtLastChange = AISystem.Instance.TotalTicks;
        _timeAtLastChange = ((ClientManager.Instance.GetUTCTimeMilliseconds() - _startTimestamp) / 1000.0);

        //Cancel invoke -> change tick rate -> reinvoke
        CancelInvoke(UPDATE_METHOD);
        // Only the invoke interval changes. Tick targets still come from _ticksPerSecond, so this
        // alters how often catch-up runs, not the simulation speed.
        _tickRate = tickRate;
        InvokeRepeating(UPDATE_METHOD, 0, (float)_tickRate);
    }


    /// <summary>
    /// Completes a number set of ticks * the current ticks per second and updates the time to account for a tick skip
    /// </summary>
    /// <param name="tickTimes">Tick times.</param>
    public void ForceTicks(int tickTimes)
    {
        //The ticks at last change
        _tickAtLastChange = AISystem.Instance.TotalTicks;
        //The time at last change is the time elapsed, reduced by (ticks * tick rate)
        _timeAtLastChange = (ClientManager.Instance.GetUTCTimeMilliseconds() - _startTimestamp - (_tickRate * tickTimes)) / 1000.0;
    }


    /// <summary>
    /// Returns the prefab name for a unit's character - king buildings take the theme of the active scene as their suffix
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static string GetPrefabFromCharacter(UnitModel unit)
    {
        if (!unit.Character.Contains("building"))
        {
            return unit.Character;
        }

        if (unit.Character.Contains("king"))
        {
            string sceneName = SceneManager.GetActiveScene().name.Replace("_merged", string.Empty);
            string[] sceneParts = sceneName.Split('_');
            if (sceneParts.Length > 0)
            {
                string theme = sceneParts[sceneParts.Length - 1];
                string[] characterParts = unit.Character.Split('_');
                if (characterParts.Length > 0)
                {
                    return unit.Character.Replace(characterParts[characterParts.Length - 1], theme);
                }
            }
        }

        return unit.Character;
    }

    /// <summary>
    /// Instantiates the actor prefab - in one place for debugging
    /// </summary>
    /// <param name="actor"></param>
    /// <returns></returns>
    private GameObject GrabActor(GameObject p, Vector3 pos, Quaternion rot)
    {
        return Instantiate(p, pos, rot);
    }

    #region Proxy Construction


    public GameObject CreateProxyActor(AgentData agentData, bool addToDict = true, int team = 0)
    {
        var unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agentData.DataID);
        var fullUnitData = new UnitData(unit, agentData.CardID, agentData.Level);

        //Return rather than trying to create an actor from nonexistent data
        if (unit == null)
        {
            return null;
        }

        // build a world position from the agent's spawn placement
        var spawnPos = new Vector3();
        HailGame.PositionToWorld(agentData.SpawnX, agentData.SpawnY, out spawnPos);

        // Create the object at the world position
        GameObject actorObj = LoadActor(GetPrefabFromCharacter(unit));
        if (actorObj != null)
        {
            spawnPos.y = actorObj.transform.position.y;
            GameObject hailActorObj = GrabActor(actorObj, spawnPos, Quaternion.identity);

            // It's name will reflect what data it's supposed to use as well as it's spawn
            // Used as a key for the final real actor for reference
            hailActorObj.name = agentData.DataID + "_" + agentData.SpawnX + "_" + agentData.SpawnY;

            // Start hidden if it has the hide-at-start flag
            if (hailActorObj.GetComponent<HailAnimator>() != null
                && hailActorObj.GetComponent<HailAnimator>().StartHidden)
            {
                var rends = hailActorObj.GetComponentsInChildren<Renderer>();
                for (int j = 0; j < rends.Length; j++)
                {
                    rends[j].enabled = false;
                }
            }

            //Stop rin places and animations
            // support both unity anim and keyframe anim still
            if (hailActorObj.GetComponent<Animator>() != null)
            {
                hailActorObj.GetComponent<Animator>().speed = 0;
            }
            else if (hailActorObj.GetComponent<HailKeyframeAnimator>() != null)
            {
                hailActorObj.GetComponent<HailKeyframeAnimator>().Initialize(agentData.DataID);
            }

            if (AISystem.SlotToTeam(agentData.Slot) == 1 && agentData.AlwaysFacePlayer == 0)
            {
                hailActorObj.transform.localEulerAngles = new Vector3(0, 180.0f, 0);
            }
            // 4 is the tower agent type
            else if (agentData.AgentType != 4)
            {
                AddRangeIndicator(hailActorObj, fullUnitData, agentData.CardID);
            }

            // Add to our actors to show for next battle
            if (addToDict && !ProxyActors.ContainsKey(hailActorObj.name))
            {
                // Only play audio sound for player-controlled proxy actor
                if (team == 0)
                {
                    AudioManager.Instance.PlayFromAudioBank("ui_plop");
                }
                ProxyActors.Add(hailActorObj.name, hailActorObj);
            }

            return hailActorObj;
        }

        return null;
    }


    

    
    #endregion


    private void MergeTowers(GameObject go)
    {
        List<CombineInstance> combineList = new List<CombineInstance>();
        // king towers combine their base and platform meshes
        if (go.name.Contains("_king"))
        {
            MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
            MeshFilter copyMesh = null;
            for (int j = 0; j < meshFilters.Length; j++)
            {
                if (meshFilters[j].name.Contains("_base"))
                {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = meshFilters[j].sharedMesh;
                    combine.transform = go.transform.worldToLocalMatrix * meshFilters[j].transform.localToWorldMatrix;

                    combineList.Add(combine);
                    copyMesh = meshFilters[j];
                }
                if (meshFilters[j].name.Contains("_platform"))
                {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = meshFilters[j].sharedMesh;
                    combine.transform = go.transform.worldToLocalMatrix * meshFilters[j].transform.localToWorldMatrix;

                    combineList.Add(combine);
                    meshFilters[j].gameObject.GetComponent<MeshRenderer>().enabled = false;
                }
            }

            if (copyMesh)
            {
                copyMesh.mesh.CombineMeshes(combineList.ToArray());
            }
        }
        else
        {
            MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
            MeshFilter copyMesh = null;
            for (int j = 0; j < meshFilters.Length; j++)
            {
                if (meshFilters[j].name.Contains("towerbase_pirate"))
                {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = meshFilters[j].sharedMesh;
                    combine.transform = go.transform.worldToLocalMatrix * meshFilters[j].transform.localToWorldMatrix;
                    combineList.Add(combine);
                    copyMesh = meshFilters[j];
                }
                else if (meshFilters[j].name.Contains("towerbase_platform"))
                {
                    CombineInstance combine = new CombineInstance();
                    combine.mesh = meshFilters[j].sharedMesh;
                    combine.transform = go.transform.worldToLocalMatrix * meshFilters[j].transform.localToWorldMatrix;
                    combineList.Add(combine);
                    meshFilters[j].gameObject.GetComponent<MeshRenderer>().enabled = false;
                }
            }
            if (copyMesh)
            {
                copyMesh.mesh.CombineMeshes(combineList.ToArray());
            }
        }
    }

    /// <summary>
    /// Creates an HailActor at the specified AIAgent instance
    /// </summary>
    /// <param name="agent"></param>
    public HailActor CreateActor(AIAgent agent)
    {
        //Return null and do nothing if there is a actor at this slot
        if (Actors.ContainsKey(agent))
        {
            return null;
        }

        var pos = agent.Registers.GetPosition();

        var unit = GamedataManager.Instance.Gamedata.Units.GetUnitModelByID(agent.Registers.Data.DataID);
        if (unit == null)
        {
            return null;
        }

        var card = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(agent.Registers.Data.CardID);

        // build a world position from the agent's position
        var spawnPos = new Vector3();
        HailGame.PositionToWorld(pos, out spawnPos);

        //Get the player for this agent
        HailPlayer player = AISystem.SlotToTeam(agent.Registers.Slot) == 0 ? HailGame.Instance.Player : HailGame.Instance.Opponent;

        GameObject actorObj = null;
        GameObject hailActorObj = null;

        // The name must match the name format used in CreateProxyActor, so the placement proxy
        // object is reused as the real actor.
        string proxyName = agent.DataID + "_" + pos.X + "_" + pos.Y;
        if (ProxyActors.ContainsKey(proxyName))
        {
            hailActorObj = ProxyActors[proxyName];
            ProxyActors.Remove(proxyName);
        }
        else
        {
            actorObj = LoadActor(GetPrefabFromCharacter(unit));
            if (actorObj != null)
            {
                spawnPos.y = actorObj.transform.position.y;
                hailActorObj = GrabActor(actorObj, spawnPos, Quaternion.identity);
            }
        }

        // if SOMEHOW OUR PREFAB IS NULL, fallback to primitive
        if (hailActorObj == null)
        {
            hailActorObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }

        hailActorObj.transform.SetParent(gameObject.transform);

        //Set player animator.. We don't want to change the prefab, severely
        //because it might affect targeting and other things
        HailKeyframeAnimator keyAnimator = hailActorObj.GetComponent<HailKeyframeAnimator>();
        if (keyAnimator != null)
        {
            keyAnimator.Initialize(agent.DataID);
        }

        //Start the Actor
        HailActor actor = hailActorObj.AddComponent<HailActor>();
        actor.Init(agent);

        //Paint it to the right team
        if (card.CardType == GameplayCommon.CardTypes.TOWER)
        {
            int teamNumber = AISystem.SlotToTeam(actor.Agent.Registers.Slot);
            Renderer[] rends = hailActorObj.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer rend in rends)
            {
                MaterialOverrideMixer.SetTeam(rend, teamNumber);
            }

            //Change opponent tower base based on shard. Find object
            GameObject towerbase = BELNEZA.Keystone.Utils.FindGameObject("towerbase_pirate", hailActorObj, false, true);
            if (towerbase != null)
            {
                MeshFilter towerFilter = towerbase.GetComponent<MeshFilter>();
                MeshRenderer towerRend = towerbase.GetComponent<MeshRenderer>();

                string currentSceneName = SceneManager.GetActiveScene().name.Replace("_merged", string.Empty); ;
                string[] tempSplit = currentSceneName.Split('_');
                // This needs a scene name with at least three underscore-separated parts. The
                // third part picks the tower base asset.
                string resourceShardPath = "Characters_Bundle/Tower_Base/Towerbase_" + tempSplit[2] + ".prefab";
                GameObject towerbaseCopyObject = AssetManager.Instance.LoadAsset(resourceShardPath, AssetManager.AssetStorage.TEMPORARY) as GameObject;
                if (towerbaseCopyObject != null && towerbaseCopyObject.GetComponent<MeshFilter>() != null)
                {
                    towerFilter.sharedMesh = towerbaseCopyObject.GetComponent<MeshFilter>().sharedMesh;
                    towerRend.sharedMaterial = towerbaseCopyObject.GetComponent<MeshRenderer>().sharedMaterial;
                }
                else
                {
                    Debug.LogError("UNABLE TO FIND THEME Asset: " + resourceShardPath);
                }
            }

            if (agent.Registers.Objective == AISystem.KING_TOWER_OBJECTIVE)
            {
                // The slot indexes a two-entry array, so only slots 0 and 1 are valid.
                kingTowerList[agent.Registers.Slot] = actor;
            }

            //Preload character, but don't spawn it
            if (actorObj != null)
            {
                player.PreloadCharacter(actorObj.name);
            }
        }

        Actors.Add(agent, actor);

        if (AISystem.SlotToTeam(actor.Agent.Registers.Slot) == 1 && actor.Agent.Registers.Data.AlwaysFacePlayer == 0)
        {
            actor.gameObject.transform.localEulerAngles = new Vector3(0, 180.0f, 0);
        }
        else if (card.CardType == GameplayCommon.CardTypes.SPELL)
        {
            // if we need to register for a range indicator, do it now
            // make sure we search based on the card ID - the agent ID is
            // going to be incremented for spells with multiple agents
            if (_proxyRangeIndicatorsByCardId.ContainsKey(card.ID))
            {
                _proxyRangeIndicatorsByCardId[card.ID].RegisterRangeIndicator(agent);
                _proxyRangeIndicatorsByCardId.Remove(card.ID);
            }
        }
        else if (card.CardType == GameplayCommon.CardTypes.BUILDING)
        {
            if (_proxyRangeIndicatorsByCardId.ContainsKey(card.ID))
            {
                _proxyRangeIndicatorsByCardId[card.ID].CleanUp();
                _proxyRangeIndicatorsByCardId.Remove(card.ID);
            }
        }

        return actor;
    }

    public void ToggleProxyIndicator(string cardId, bool on)
    {
        if (_proxyRangeIndicatorsByCardId.ContainsKey(cardId))
        {
            _proxyRangeIndicatorsByCardId[cardId].Toggle(on);
        }
    }

    public bool GetProxyIndicatorActive(string cardId)
    {
        if (_proxyRangeIndicatorsByCardId.ContainsKey(cardId))
        {
            return _proxyRangeIndicatorsByCardId[cardId].gameObject.activeInHierarchy;
        }

        return false;
    }

    public void CancelUnitPlacement(string cardId)
    {
        if (_proxyRangeIndicatorsByCardId.ContainsKey(cardId))
        {
            Destroy(_proxyRangeIndicatorsByCardId[cardId].gameObject);
            _proxyRangeIndicatorsByCardId.Remove(cardId);
        }
    }

    public void CancelAllUnitPlacements()
    {
        List<string> cardIdsToDelete = _proxyRangeIndicatorsByCardId.Keys.ToList<string>();
        for (int i = 0; i < cardIdsToDelete.Count; i++)
        {
            CancelUnitPlacement(cardIdsToDelete[i]);
        }
    }

    private void AddRangeIndicator(GameObject parent, UnitData unit, string cardId)
    {
        string unitRangePrefab = unit.Model.RangeIndicatorPrefab;
        int rangeDiameter = GetRangeDiameter(unit.Data);
        // A diameter of 0 means no indicator is created or registered.
        if (rangeDiameter == 0)
        {
            return;
        }

        if (String.IsNullOrEmpty(unitRangePrefab))
        {
            unitRangePrefab = "spell_base";
        }

        //Load the range indicator
        UnitRangeIndicatorController newRangeIndicator = null;
        // An indicator that already exists for the card is reused, so each card has at most one.
        if (_proxyRangeIndicatorsByCardId.ContainsKey(cardId))
        {
            newRangeIndicator = _proxyRangeIndicatorsByCardId[cardId];
        }
        else
        {
            newRangeIndicator = UIPrefabsManager.Load<UnitRangeIndicatorController>("Hail/1.0_Battle/Indicators/pf_ui_indicator_" + unitRangePrefab);
            _proxyRangeIndicatorsByCardId.Add(cardId, newRangeIndicator);
        }

        newRangeIndicator.Init(rangeDiameter, false);
        //Snap the indicator to the parent object
        newRangeIndicator.OriginalTransform = parent.transform;
        newRangeIndicator.transform.localPosition = Vector3.zero;
        newRangeIndicator.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Calculates range indicator diameter given agent data
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private int GetRangeDiameter(AgentData data)
    {
        if (data == null)
        {
            return 0;
        }

        // 3 is the stationary move type
        if (data.MoveType == 3)
        {
            // For stationary units the first non-zero diameter wins, in this order: death, spawn,
            // splash, transformation. Each value is doubled.
            if (data.DeathDamageDiameter > 0)
            {
                return data.DeathDamageDiameter * 2;
            }
            else if (data.SpawnDamageDiameter > 0)
            {
                return data.SpawnDamageDiameter * 2;
            }
            else if (data.SplashDiameter > 0)
            {
                return data.SplashDiameter * 2;
            }
            else if (data.TransformationDiameter > 0)
            {
                return data.TransformationDiameter * 2;
            }
        }
        else if (data.MoveType == 0)
        {
            if (data.Range > 0)
            {
                // The ranged diameter covers the attack range plus half the body size. For
                // example, range 500 and size 200 give (500 + 100) * 2 = 1200.
                return (data.Range + data.Size / 2) * 2;
            }
            else if (data.DeathDamageDiameter > 0)
            {
                return data.DeathDamageDiameter * 2;
            }
            else if (data.SpawnDamageDiameter > 0)
            {
                return data.SpawnDamageDiameter * 2;
            }
            else if (data.SplashDiameter > 0)
            {
                return data.SplashDiameter * 2;
            }
        }

        return 0;
    }

    public void ShowLowConnectivityIndicator()
    {
        // A StopCoroutine given a fresh enumerator does not stop the running routine. An earlier
        // 3-second hide can still end the new display early.
        StopCoroutine(ShowDesyncRoutine());
        WindowsManager.HideLoading(LoadingViewType.DESYNC);
        StartCoroutine(ShowDesyncRoutine());
    }

    private IEnumerator ShowDesyncRoutine()
    {
        WindowsManager.ShowLoading(LoadingViewType.DESYNC);
        yield return new WaitForSeconds(3.0f);
        WindowsManager.HideLoading(LoadingViewType.DESYNC);
    }
    public HailActor GetKingTowerActor(int slot)
    {
        return kingTowerList[slot];
    }

    public HailActor GetActor(string id)
    {
        var agent = AISystem.Instance.GetAgentFromID(id);
        if (agent == null)
        {
            return null;
        }

        if (!Actors.ContainsKey(agent))
        {
            return null;
        }

        return Actors[agent];
    }

    /// <summary>
    /// Debug helper - spawns an actor and its agent for every unit of the card at the given position
    /// </summary>
    /// <returns></returns>
    public List<GameObject> Debug_SpawnActor(int x, int y, CardData data, int team = 0)
    {
        if (data == null || data.Units == null)
        {
            return new List<GameObject>();
        }

        List<GameObject> actors = new List<GameObject>();
        HailPlayer player = team == 0 ? HailGame.Instance.Player : HailGame.Instance.Opponent;


        for (int du = 0; du < data.Units.Count; du++)
        {
            // default to a cube if we fail everything
            GameObject actorPrefab = null;
            GameObject hailActorObj = null;

            // build a default world position
            var spawnPos = new Vector3();
            HailGame.PositionToWorld(x, y, out spawnPos);

            if (data.Model != null)
            {
                var dUnit = data.Units[du].Model;

                actorPrefab = LoadActor(GetPrefabFromCharacter(dUnit));
            }

            // if we found a prefab
            if (actorPrefab != null)
            {
                hailActorObj = GrabActor(actorPrefab, spawnPos, Quaternion.identity);
            }
            else
            {
                // default character
                actorPrefab = AssetManager.Instance.LoadAsset("Characters_Bundle/pf_chr_unit_riot.prefab", AssetManager.AssetStorage.PERMANENT) as GameObject;
                if (actorPrefab == null)
                {
                    hailActorObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                }
                else
                {
                    hailActorObj = GrabActor(actorPrefab, spawnPos, Quaternion.identity);
                }
            }

            hailActorObj.transform.SetParent(this.gameObject.transform);

            HailActor hailActor = hailActorObj.AddComponent<HailActor>();

            var ad = data.Units[du].Data;
            var agentA = AIAgentFactory.CreateAgent(x, y, team, ad, false, null);


            var createAgentCommand = new CreateAgentAISystemCommand(agentA, AISystem.Instance.TotalTicks, AISystem.Instance);
            AISystem.Instance.AddAISystemCommand(createAgentCommand);

            hailActor.Init(agentA);

            Actors.Add(agentA, hailActor);
            actors.Add(hailActorObj);

            if (AISystem.SlotToTeam(hailActor.Agent.Registers.Slot) == 1
                && hailActor.Agent.Registers.Data.AlwaysFacePlayer == 0)
            {
                hailActor.gameObject.transform.localEulerAngles =
                    new Vector3(0, 180.0f, 0);
            }
        }

        return actors;
    }

    public void RestoreToServerCommandList()
    {
        // This guard stops overlapping server fetches. The flag is cleared when a fetch
        // completes, whether it succeeds or fails.
        if (!_restoringCommandList)
        {
            _restoringCommandList = true;
            ShowLowConnectivityIndicator();
            if (HailGame.Instance.GameData.GameType == HailGame.GameTypes.SPECTATE)
            {
                ClientManager.Instance.SpectateService.GetMatchCommands((err, commands) =>
                {
                    if (err != null || commands == null)
                    {
                        AISystem.AddLambdaLog("ERROR GETTING MATCH COMMANDS FOR SPECTATE");
                        _restoringCommandList = false;
                        return;
                    }

                    RestoreToCommandList(commands.UseCardCommands);
                    _restoringCommandList = false;
                });
            }
            else
            {
                ClientManager.Instance.HailPVPService.GetMatchCommands((err, commands) =>
                {
                    if (err != null || commands == null)
                    {
                        AISystem.AddLambdaLog("ERROR GETTING MATCH COMMANDS FOR RESIMULATE PVP");
                        _restoringCommandList = false;
                        return;
                    }

                    RestoreToCommandList(commands.UseCardCommands);
                    _restoringCommandList = false;
                });
            }
        }
    }
    /// DEBUG SHORTCUT TO TESTING LIST - ESSENTIALLY JUST COPIES THE ENTIRE LIST OF USECARD COMMANDS, AND
    /// ADDS ONE SPAWN WITH THE FIRST CARD THE PLAYER USED
    /// SO THAT WE CAN RE-SIM FROM TICK 0, WHICH SHOULD ALWAYS BE THE CORRECT PATH
    public void RestoreToDebugCommandList()
    {
        // RECONSTRUCT
        var newCommands = new List<UseCardAISystemCommand>();

        foreach (var kv in AISystem.Instance.commandsDictionary)
        {
            var tickCommands = kv.Value;

            // SEARCH AI SYSTEM 
            foreach (var cmd in tickCommands)
            {
                var models = cmd as UseCardAISystemCommand;
                if (models != null)
                {
                    newCommands.Add(CompressionHelper.DeepCopy(models) as UseCardAISystemCommand);
                }
            }
        }

        // The extra command uses the first recorded card at tick 0. This throws if no use-card
        // commands exist.
        newCommands.Add(new UseCardAISystemCommand(0, 1, newCommands[0].CardId, 200, 30, 0, 0, AISystem.Instance));

        RestoreToCommandList(newCommands);
    }

    public void RestoreToCommandList(List<UseCardAISystemCommand> matchCommands)
    {
        AIEvent resetDeck = new AIEvent(null, AIEvent.AIEventTypes.RESET_LOADOUT, null);
        AIEventManager.Instance.Post(resetDeck);

        AISystem.AddLambdaLog("RESTORE FROM COMMAND LIST COMMAND COUNT [" + matchCommands.Count + "]");
        List<BaseAISystemCommand> currentCommands = new List<BaseAISystemCommand>();
        foreach (var kv in AISystem.Instance.commandsDictionary)
        {
            var tickCommands = kv.Value;

            foreach (var cmd in tickCommands)
            {
                var models = cmd as UseCardAISystemCommand;
                if (models != null)
                {
                    currentCommands.Add(cmd);
                }
            }
        }

        // The resimulation start is the earliest tick among the missed commands, and never later
        // than the current tick.
        int missedCommandsStart = AISystem.Instance.TotalTicks;
        List<UseCardAISystemCommand> missedCommands = new List<UseCardAISystemCommand>();
        // check command by command. if it was found, just skip it to keep processing time short
        for (int i = 0; i < matchCommands.Count; i++)
        {
            var matchCommand = matchCommands[i];
            if (matchCommand != null)
            {
                bool found = false;
                for (int j = 0; j < currentCommands.Count; j++)
                {
                    var currentCommand = currentCommands[j] as UseCardAISystemCommand;
                    // A server command counts as already applied only if a local command with the
                    // same ActionID has actually executed. A command that is queued but not yet
                    // run is treated as missed.
                    if (currentCommand != null && currentCommand.AlreadyExecuted && matchCommand.ActionID == currentCommand.ActionID)
                    {
                        found = true;
                        break;
                    }
                }

                // if not found, add to the missed command list
                if (!found)
                {
                    AISystem.AddLambdaLog("ADDING MISSED COMMAND FOR ACTION [" + matchCommand.ActionID + "] CARD [" + matchCommand.CardId + "]");
                    missedCommands.Add(matchCommand);
                    if (matchCommand.Tick < missedCommandsStart)
                    {
                        missedCommandsStart = matchCommand.Tick;
                    }
                }
            }
        }

        // When nothing is missed, there is no rollback. Only the loadout reset above takes effect.
        if (missedCommands.Count > 0)
        {
            // we fetched it from server - we shouldn't have to serialize it
            for (int i = 0; i < missedCommands.Count; i++)
            {
                var missingCommand = missedCommands[i];
                // A fresh command is built from the server data so that it is bound to the current
                // AI system instance.
                UseCardAISystemCommand copy = new UseCardAISystemCommand(missingCommand.Slot, missingCommand.Level, missingCommand.CardId, missingCommand.SpawnTick, missingCommand.SpawnDelay, missingCommand.PositionX, missingCommand.PositionY, AISystem.Instance);
                if (!string.IsNullOrEmpty(missingCommand.ActionID))
                {
                    copy.ActionID = missingCommand.ActionID;
                }
                AISystem.Instance.AddAISystemDelayedCommand(copy);
            }

            ResimulateFromSnapshot(missedCommandsStart);
        }
    }

    public class GameStateSnapshotInfo
    {
        public int Tick;
        public string Hash;
        public byte[] SnapshotBytes;
    }

    private List<GameStateSnapshotInfo> _savedGameStateSnapshots = new List<GameStateSnapshotInfo>();

    private void SnapshotGameStateUpdate()
    {
        if (!_takeSnapshots)
        {
            return;
        }

        // A snapshot is taken on the first tick that has agents, then on every tick divisible by
        // 150, which is every 5 seconds at 30 ticks per second.
        if ((_savedGameStateSnapshots.Count <= 0 && AISystem.Instance.Agents.Count > 0) || (AISystem.Instance.TotalTicks % 150) == 0)
        {
            var snap = AISystem.Instance.CreateSnapshot();
            var snapHash = CompressionHelper.CompressObject(snap);
            // Hash is the Base64 text of the compressed bytes. It is not a digest, so it grows
            // with the snapshot.
            var info = new GameStateSnapshotInfo { Tick = AISystem.Instance.TotalTicks, Hash = Convert.ToBase64String(snapHash), SnapshotBytes = snapHash };
            _savedGameStateSnapshots.Add(info);

            // At most 6 snapshots are kept. Index 1 is removed, not index 0, so the earliest
            // snapshot always survives as the oldest restore point, even for commands far in the
            // past.
            if (_savedGameStateSnapshots.Count > 6)
            {
                _savedGameStateSnapshots.RemoveAt(1);
            }
        }
    }

    public void RestoreAISystemState(object snapObj)
    {
        AISystem.AISystemSnapshot snap = CompressionHelper.DecompressObject(snapObj as byte[]) as AISystem.AISystemSnapshot;
        AISystem.Instance.RestoreAISystemState(snap);
    }

    public void ResimulateFromSnapshot(string json)
    {
        ShowLowConnectivityIndicator();
        TransformedPool.Clear();
        // CleanUp destroys the actor GameObjects and sets shouldTick to false. shouldTick is then
        // set back to true because resimulation still needs ticking.
        CleanUp();
        shouldTick = true;
        Actors.Clear();
        AISystem.Instance.RestoreAISystemState(json);
        BeginFastUpdate();
    }

    /// <summary>
    /// Restores the newest saved snapshot whose tick is at or before validTick, then fast-forwards
    /// from there. Snapshots after validTick are dropped because they contain state from before the
    /// late command was inserted. When no snapshot qualifies, nothing is restored.
    /// </summary>
    public void ResimulateFromSnapshot(int validTick)
    {
        AISystem.AddLambdaLog("RESIMULATING FROM SNAPSHOT VALID TICK [" + validTick + "]");
        byte[] bestSnapshotFound = null;
        int bestTickFound = -1;
        // The list is walked backwards so that RemoveAt(i) does not shift entries that have not
        // been visited yet.
        for (int i = _savedGameStateSnapshots.Count - 1; i >= 0; i--)
        {
            var snapInfo = _savedGameStateSnapshots[i];

            // this command wasn't supposed to have been executed yet
            if (snapInfo.Tick > validTick)
            {
                _savedGameStateSnapshots.RemoveAt(i);
            }
            // we still need to restore to an earlier or the same tick to ensure pre-command state
            else if (snapInfo.Tick <= validTick && snapInfo.Tick > bestTickFound)
            {
                bestTickFound = snapInfo.Tick;
                bestSnapshotFound = snapInfo.SnapshotBytes;
            }
        }

        AISystem.AddLambdaLog("RESIMULATIONS BEST  TICK IS  [" + bestTickFound + "]");
        if (bestSnapshotFound != null && bestSnapshotFound.Length > 0)
        {
            // Reports how many ticks are being rolled back. For example, at tick 900 restoring
            // tick 750 reports 150.
            TelemetryManager.Instance.ReportRestoreSnapshot(AISystem.Instance.TotalTicks - bestTickFound);
            ShowLowConnectivityIndicator();
            // Visual state is torn down before the AI state is restored. Actors are recreated by
            // SPAWN and DEPLOY events while the simulation runs again.
            TransformedPool.Clear();
            CleanUp();
            shouldTick = true;
            Actors.Clear();
            AISystem.AddLambdaLog("RESTORING STATE AND BEGINNING FAST UPDATE");
            RestoreAISystemState(bestSnapshotFound);
            BeginFastUpdate();
        }
    }

    private void BeginFastUpdate()
    {
        IsFastUpdating = true;
        StartCoroutine(ShowAllActors(false));

        // disable tween errors momentarily during fast update
        LeanTween.throwErrors = false;
    }

    private void CompleteFastUpdate()
    {
        IsFastUpdating = false;

        // re-enable tween errors
        LeanTween.throwErrors = true;

        StartCoroutine(ShowAllActors(true));
    }

    /// <summary>
    /// Optimization used by itself in gameData toggle.  If we should be ticking AI as fast as possible, make sure
    /// not to draw anything while we do so, then draw everything once we're caught up.
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowAllActors(bool show)
    {
        if (!_toggleShowActorsOnDesync)
        {
            yield break;
        }

        //next frame, assuming everything else updated
        yield return new WaitForEndOfFrame();

        GameObject ui = GameObject.Find("MainUI");
        UILayersController controller = ui.GetComponent<UILayersController>();
        GameObject battleLayer = controller.BattleLayer.gameObject;

        if (show)
        {
            if (battleLayer)
            {
                battleLayer.SetActive(true);
            }

            foreach (HailActor actor in Actors.Values)
            {
                if (actor.Agent == null)
                {
                    continue;
                }
                if (actor.HealthBarController != null)
                {
                    // force set the health bar to it's curernt value
                    actor.HealthBarController.OnHpUpdate(actor.Agent.Registers.Shield, actor.Agent.Registers.Health);
                    actor.HealthBarController.FinishAnimation();
                }

                actor.ToggleRenders(show);
                // Positions snap only for actors whose objective is 0 or less, so catch-up
                // movement is not lerped visibly.
                if (actor.Agent.Registers.Objective <= 0)
                {
                    actor.UpdateActorPositionImmediate();
                }
            }

            FXManager.Instance.Enable(true);
        }
        else
        {
            if (battleLayer)
            {
                battleLayer.SetActive(false);
            }

            foreach (HailActor actor in Actors.Values)
            {
                if (actor.Agent == null)
                {
                    continue;
                }

                actor.ToggleRenders(show);
            }

            FXManager.Instance.Enable(false);
            RenderGlobals.Instance.ResetAllOverrideMixers();
        }
    }
    /// <summary>
    /// Clean up when back to lobby
    /// </summary>
    /// 
    public void CleanUp()
    {
        shouldTick = false;
        foreach (AIAgent key in Actors.Keys)
        {
            if (Actors[key] == null)
            {
                continue;
            }
            // Actors are destroyed but the dictionary is not cleared. Callers clear Actors
            // themselves.
            Destroy(Actors[key].gameObject);
        }
    }

    /// <summary>
    /// REALLY REALLY NEVER NORMALLY CALL THIS!!!!
    /// DEBUG REMOVE
    /// </summary>
    /// <param name="agent"></param>
    public void RemoveActor(AIAgent agent)
    {
        if (!Actors.ContainsKey(agent))
        {
            return;
        }

        var actor = Actors[agent];
        // This only unregisters events. The GameObject is not destroyed.
        Actors.Remove(agent);

        AIEventManager.Instance.UnRegisterForAllEvents(actor);
        AIEventManager.Instance.UnregisterAgentEvents(agent, actor);

        if (actor == null)
        {
            return;
        }
    }

    #region IAIEventListner implementation
    /// <summary>
    /// Freezes all actors and kills the king tower of the losing team
    /// </summary>
    /// <param name="result"></param>
    public void RunGameEnd(int result)
    {
        if (result == -1)
        {
            return;
        }

        var doomed = new List<HailActor>();
        foreach (HailActor actor in Actors.Values)
        {
            var reg = actor.Agent.Registers;
            actor.FreezeAnimation();
            if (reg.Objective != AISystem.KING_TOWER_OBJECTIVE)
            {
                continue;
            }

            // Only the king tower of the team that did not win is killed. A result of -1 skips
            // everything, including freezing.
            if (AISystem.SlotToTeam(reg.Slot) == result)
            {
                continue;
            }

            doomed.Add(actor);
        }

        foreach (HailActor actor in doomed)
        {
            actor.Kill();
        }
    }
    public void OnAIEvent(AIEvent e)
    {
        if (e == null)
        {
            return;
        }

        switch (e.EventType)
        {
            // start the first frame of the transformation
            case AIEvent.AIEventTypes.TRANSFORM:
                // On transform, the current actor is hidden and parked in TransformedPool, and a
                // new actor is created for the same agent. The key must be removed from Actors
                // first, because CreateActor returns null for an agent that is already present.
                if (Actors.ContainsKey(e.Agent))
                {
                    var curActor = Actors[e.Agent];
                    curActor.ToggleRenders(false);

                    //HACK: Need to disable character visuals - turn off idol
                    if (curActor.AnimControl != null)
                    {
                        curActor.AnimControl.SetActive(false);
                    }

                    if (curActor.HealthBarController != null)
                    {
                        curActor.HealthBarController.gameObject.SetActive(false);
                    }

                    //Move the previous form to our hidden actors
                    TransformedPool.Add(e.Agent, Actors[e.Agent]);
                    Actors.Remove(e.Agent);
                    var newAct = CreateActor(e.Agent);

                    AudioManager.Instance.PlaySpawnAudio(e.Agent.DataID);

                    // clear any delays, so we don't see the delay counter visual effects
                    newAct.Agent.Registers.ClearDelays();
                    // stop the animations that don't show the delayed counter visual effect

                    newAct.AnimControl.OnAIEvent(new AIEvent(curActor.Agent, AIEvent.AIEventTypes.SPAWN, null));
                }
                break;
            // start the last frame of the un-transformation
            case AIEvent.AIEventTypes.TRANSFORM_REVERT:
                //Remove the transformed actor
                if (Actors.ContainsKey(e.Agent))
                {
                    Actors[e.Agent].AnimControl.OnAIEvent(new AIEvent(e.Agent, AIEvent.AIEventTypes.DEATH, null));

                    Actors[e.Agent].Kill();
                }
                // The revert restores the parked original form. This path must run after the
                // transformed actor is killed, or Actors.Add would throw on a duplicate key.
                if (TransformedPool.ContainsKey(e.Agent))
                {
                    Actors.Add(e.Agent, TransformedPool[e.Agent]);
                    TransformedPool.Remove(e.Agent);

                    var prevAct = Actors[e.Agent];
                    prevAct.ToggleRenders(true);

                    //HACK: turn on visuals
                    prevAct.HealthBarController.gameObject.SetActive(true);
                    prevAct.UpdateActorPositionImmediate();
                    if (prevAct.AnimControl != null)
                    {
                        prevAct.AnimControl.SetActive(true);
                    }

                    prevAct.Agent.ChangeProgram(AIAgent.ProgramStates.ACT);
                }
                // if we don't have the untransformed actor, because we transformed the idol first - there is no "revert" animation
                // in that case, so just create the actor and call the spawn animation
                else if (!Actors.ContainsKey(e.Agent))
                {
                    var act = CreateActor(e.Agent);

                    if (act.AnimControl != null)
                    {
                        act.AnimControl.OnAIEvent(new AIEvent(act.Agent, AIEvent.AIEventTypes.SPAWN, null));
                    }
                }
                break;
            //Apply custom ec
            case AIEvent.AIEventTypes.DAMAGE_ORDER:

                if (e.Arg.GetType() == typeof(AIDamageOrder))
                {
                    AIDamageOrder order = (AIDamageOrder)e.Arg;

                    CustomFXConfig customFXConfig = null;
                    HailAnimator.ScaleUnitConfig sucConfig = null;

                    // cheap way to get source actor based on registers as they're created
                    foreach (var act in Actors.Values)
                    {
                        if (act.Agent.Registers == order.Source)
                        {
                            if (act.AnimControl.CustomFX != null)
                            {
                                customFXConfig = new CustomFXConfig(act.AnimControl.CustomFX.name, act.AnimControl.CustomFXLoopType);
                            }

                            // if theres supposed to be an animation when we hit people, save that info now
                            if (act.AnimControl.ScaleUnitOnHit)
                            {
                                sucConfig = act.AnimControl.ScaleConfig;
                                // The scale duration follows the order's stun duration. The config
                                // object is shared with the animator, not copied.
                                sucConfig.SetDuration(order.DamageConfig.StunDuration);
                            }
                        }
                    }

                    if (customFXConfig != null)
                    {
                        // Add throws if the same order is posted twice.
                        CustomEC.Add(order, customFXConfig);
                    }
                    if (sucConfig != null)
                    {
                        ScaleConfigs.Add(order, sucConfig);
                    }
                }
                break;
            // raising the card to the proper Y is
            // now handled on HailPlayer.DeployCard and on ClientReplayManager
            // since it is now also needed for invalid cards
            case AIEvent.AIEventTypes.PRESPAWN:

                var preSpawnData = e.Arg as AgentData;
                if (preSpawnData == null)
                {
                    break;
                }

                break;
            // spawn something in the AI System
            case AIEvent.AIEventTypes.SPAWN:
                if (!Actors.ContainsKey(e.Agent))
                {

                    var act = CreateActor(e.Agent);

                    if (act.AnimControl != null)
                        act.AnimControl.OnAIEvent(new AIEvent(act.Agent, AIEvent.AIEventTypes.SPAWN, null));
                }
                break;
            // deploy something on the field, either through a physic-based plop, or instant (triggered form the AI system - GenericControl)
            case AIEvent.AIEventTypes.DEPLOY:

                if (!Actors.ContainsKey(e.Agent))
                {
                    // During fast update, deploy skips the lerp, the intro and the spell
                    // indicators, so catch-up does not spawn visuals for moments that have already
                    // passed.
                    if (IsFastUpdating)
                    {
                        var act = CreateActor(e.Agent);

                        if (act.AnimControl != null)
                        {
                            act.AnimControl.OnAIEvent(new AIEvent(act.Agent, AIEvent.AIEventTypes.SPAWN, null));
                        }
                    }
                    else
                    {
                        var act = CreateActor(e.Agent);
                        act.SpawnLerp();



                        if (act.AnimControl != null)
                        {
                            if (act.AnimControl.HasIntroAnimation)
                            {
                                act.AnimControl.PlayIntroAnimation();
                            }

                            act.AnimControl.OnAIEvent(new AIEvent(act.Agent, AIEvent.AIEventTypes.DEPLOY, null));
                        }

                        // 3 is the stationary move type
                        bool isSpell = e.Agent.Registers.Data.MoveType == 3
                                        && e.Agent.Registers.Data.Lifetime > 0;
                        bool matchHidesParticles = ((HailGame.Instance.GameType != HailGame.GameTypes.PVP)
                                                    && (HailGame.Instance.GameType != HailGame.GameTypes.PVE));
                        // Spell timers are shown for opponent spells, and for your own spells only
                        // outside PVP and PVE.
                        bool shouldShowIndicator = isSpell && (AISystem.SlotToTeam(e.Agent.Registers.Slot) != 0 || matchHidesParticles);
                        if (shouldShowIndicator)
                        {
                            var spellInd = UIPrefabsManager.Load<UnitRangeIndicatorController>("Hail/1.0_Battle/Indicators/pf_ui_indicator_spell_base");
                            if (spellInd != null)
                            {
                                spellInd.transform.position = act.transform.position;
                                spellInd.RegisterRangeIndicator(e.Agent);
                                spellInd.ValidateSpellTimer(e.Agent.Registers);
                            }
                        }
                    }
                }
                break;

            // create a temp range indicator for things that don't have range registers, but do have a fixed size by the AI config 
            case AIEvent.AIEventTypes.SPLASH_INDICATOR:
                AIConfig_Splash config = null;

                if (e.Arg.GetType() == typeof(AIConfig_Splash))
                {
                    config = (AIConfig_Splash)e.Arg;

                    //double check this before it continues and gets run at 2x speed (in theory)
                    if (config == null)
                    {
                        return;
                    }

                    if (IsFastUpdating)
                    {
                        return;
                    }

                    var spellInd = UIPrefabsManager.Load<UnitRangeIndicatorController>("Hail/1.0_Battle/Indicators/pf_ui_indicator_spell_base");
                    if (spellInd != null)
                    {
                        spellInd.Init(config.Size, false);

                        // get the world position and move it there
                        var wPos = new Vector3();
                        HailGame.PositionToWorld(new IntVector2(config.X, config.Y), out wPos);
                        spellInd.transform.position = wPos;
                        spellInd.Toggle(true);
                        spellInd.StartPlayOutToDeath();
                    }
                }
                break;
            // stop a phsyics based deplpoyment, from the physics collider itself (LateUpdate)
            case AIEvent.AIEventTypes.DEACTIVATE:
                break;
            case AIEvent.AIEventTypes.MISSED_ACTION:
                if (_restoreOnMissedAction)
                {
                    Instance.RestoreToServerCommandList();
                }

                break;
        }
    }

    #endregion

    public static int GetLoopDurationFromDamageOrder(CustomFXConfig.LoopTypes loopType, AIDamageOrder order)
    {
        switch (loopType)
        {
            case CustomFXConfig.LoopTypes.BOOST_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.BoostDuration);
            case CustomFXConfig.LoopTypes.SLOW_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.SlowDuration);
            case CustomFXConfig.LoopTypes.STUN_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.StunDuration);
            case CustomFXConfig.LoopTypes.IMMUNE_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.ImmuneDuration);
            case CustomFXConfig.LoopTypes.FREEZE_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.FreezeDuration);
            case CustomFXConfig.LoopTypes.KNOCKBACK_DURATION:
                return AIMath.MilisecondsToTicks(order.DamageConfig.KnockbackDuration);
            case CustomFXConfig.LoopTypes.CONSTANT:
                // -1 marks a loop with no end.
                return -1;
            default:
                // NONE and unknown types give 0, which makes the loop end on the current tick.
                return 0;
        }
    }

    public void OnDestroy()
    {
        WindowsManager.HideLoading(LoadingViewType.DESYNC);
        if (AIEventManager.Instance != null)
        {
            AIEventManager.Instance.UnRegisterForAllEvents(this);
        }
    }
}
