/*
 * Turns AI events for one actor into animation, effects, move playback, spawned props and audio.
 * Init(actor) must run first. It caches the Animator and its state behaviours, builds a
 * clip-by-name table and a move-set lookup, and initialises each move set. It then indexes every
 * responder by event type into activation and deactivation tables and registers with the event and
 * tick managers. OnAIEvent keeps only events for this actor's agent and runs or stops the matching
 * responders. Move sets advance from Update with frame time or from UpdateTicks with tick time,
 * scaled by the agent's program speed read as a percentage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Simulation;

/// <summary>
/// Receives every AI event through IAIEventListener. All of its reactions come from the serialized
/// lists below and are resolved once in Init.
/// </summary>
public class HailAnimator : MonoBehaviour, IAIEventListener
{
    [System.Serializable]
    public class AIEventResponder : IRenderable
    {
        /// <summary>
        /// Assigned by HailAnimator.Init for each entry of EventResponders; it is not set before
        /// Init runs.
        /// </summary>
        public HailAnimator Source;
        public bool DebugMe;

        /// <summary>
        /// Each condition's event type registers this responder under that type in the activation
        /// table. The whole set is then checked against the event argument.
        /// </summary>
        public AnimEventConditionSet ActivationConditionSet;
        /// <summary>
        /// Registered only when Persistent is set, so stop events do nothing for non-persistent
        /// responders.
        /// </summary>
        public AnimEventConditionSet DeactivationConditionSet;

        /// <summary>
        /// Index into ANIM_IDS, valid from 0 to 13. An index outside that range throws when
        /// PlayAnim is used.
        /// </summary>
        public int AnimIDIndex;

        public bool PlayAnim;
        public bool PlayEC;
        public bool PlayMove;

        public bool PlayECOnTarget;

        public bool InvertECAttachment;
        public GameObject EC;

        public GameObject MovePrefab;
        public Move Move;

        public bool StopOnDeath = true;
        /// <summary>
        /// A negative value means no limit. With 2, the third Run returns at once and produces
        /// nothing, not even audio.
        /// </summary>
        public int MaxActivationCount = -1;

        /// <summary>
        /// While a persistent responder holds an effect, Run returns early, so repeated activation
        /// events do not stack effects. Its deactivation conditions call Stop to release it.
        /// </summary>
        public bool Persistent;
        public bool UseTeamForEC;

        /// <summary>
        /// Counts every Run that gets past the two early-out checks. It is never reset, so the
        /// MaxActivationCount cap holds for the object's lifetime.
        /// </summary>
        private int _activationCount;
        /// <summary>
        /// The effect loaded by the last Run. While it is non-null, no new EC is loaded, and a
        /// persistent responder skips Run entirely.
        /// </summary>
        private FX _currentFx;

        public List<AnimProp> AnimProp = new List<AnimProp>();

        public AudioEvent AudioToTrigger;
        public string StopAudioId = string.Empty;
        public string PlayAudioId = string.Empty;

        /// <summary>
        /// Labels the responder by the event type of its first activation condition.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (ActivationConditionSet.Conditions.Count < 1)
                {
                    return "ERROR - NO ACTIVATION EVENT";
                }

                return ActivationConditionSet.Conditions[0].AnimEventType.ToString();
            }
        }

        public bool Collapsed { get; set; }

        /// <summary>
        /// Steps run in a fixed order: the cap and persistence checks, the move, the props, the
        /// count increment, the animation, the effect, then audio. A return inside the effect step
        /// also skips the audio steps.
        /// </summary>
        public void Run(AIEvent e, HailActor actor)
        {
            // Checked before anything plays, so a capped responder has no side effects.
            if (MaxActivationCount >= 0 && _activationCount >= MaxActivationCount)
            {
                return;
            }

            if (_currentFx != null && Persistent)
            {
                if(DebugMe)
                {
                    AIDebug.LogError(actor.name + " - " + e.EventType + " early out persist already running\n");
                }
                return;
            }

            // The move is driven manually, with standard update off, restarted from time 0 on
            // every activation, and with its prop and effect callbacks cleared.
            if (PlayMove && Move != null)
            {
                Move.FXPropCreatedCallback = null;
                Move.FXECStart = null;
                Move.useStandardUpdate = false;
                Move.CurrentTime = 0;
                Move.Play();
            }

            // Props run on every activation that passes the early checks, whatever PlayAnim and
            // PlayEC are set to.
            for (int i = 0; i < AnimProp.Count; i++)
            {
                AnimProp[i].Run(actor);
            }

            _activationCount++;

            // Takes the keyframe animator path when the actor has one, and otherwise drives the
            // Unity Animator through AnimControl.
            if (PlayAnim)
            {
                if(actor.KeyframeAnimator != null)
                {
                    // Throws if AnimIDIndex is outside ANIM_IDS.
                    string animName = HailAnimator.ANIM_IDS[AnimIDIndex];

                    // Matches both an_chr_ability0_default and an_chr_ability0_special. Names such
                    // as ability1 fall through both branches and play nothing on the keyframe
                    // path.
                    if(animName.Contains("ability0"))
                    {
                        actor.KeyframeAnimator.PlayState(HailKeyframeAnimator.KeyframeState.ATTACK);
                        HailAnimator.AnimMoveSet move = actor.AnimControl.GetAnimMoveSet(animName);
                        if(move != null)
                        {
                            // The move set starts 2/60 s (about 0.033 s) after the ATTACK state is
                            // set. The coroutine belongs to Source, so Source must exist and be
                            // active.
                            Source.Delay(2.0f / 60.0f, () =>
                            {
                                move.PlayAnim();
                            });
                        }
                    }
                    else if(animName.Contains("move"))
                    {
                        // Matches an_chr_move_default and an_chr_move_charge, the only ANIM_IDS
                        // entries containing "move".
                        actor.KeyframeAnimator.PlayState(HailKeyframeAnimator.KeyframeState.RUN);
                    }
                }
                else
                {
                    // For ACTIVATE_SPECIAL the move set is played here, before the trigger.
                    // Otherwise a move set wired to a state behaviour starts from OnStateAnimEvent
                    // when the state is entered.
                    if(e.EventType == AIEvent.AIEventTypes.ACTIVATE_SPECIAL)
                    {
                        HailAnimator.AnimMoveSet move = actor.AnimControl.GetAnimMoveSet(HailAnimator.ANIM_IDS[AnimIDIndex]);
                        if(move != null)
                        {
                            move.PlayAnim();
                        }
                    }

                    // PlayState looks the name up in anim_Lookup, which has a key for every
                    // ANIM_IDS entry.
                    actor.AnimControl.PlayState(HailAnimator.ANIM_IDS[AnimIDIndex]);
                }

            }

            // Skipped while an effect is still held, so a held one-shot effect blocks later loads
            // until Stop clears it.
            if (PlayEC && _currentFx == null)
            {
                GameObject target = actor.gameObject;

                // Searches the agents for the one whose id equals the actor's TargetID and that
                // has a live actor. If none is found, target stays the actor itself.
                if (PlayECOnTarget)
                {
                    //is targeting
                    foreach (string agentid in AISystem.Instance.Agents.Keys)
                    {
                        if (agentid == actor.Agent.Registers.TargetID &&
                               ActorManager.Instance.Actors.ContainsKey(AISystem.Instance.Agents[agentid]))
                        {
                            target = ActorManager.Instance.Actors[AISystem.Instance.Agents[agentid]].gameObject;
                            break;
                        }
                    }
                }

                // A responder with PlayEC set but no EC returns here and also skips its audio
                // steps.
                if (EC == null)
                    return;

                string ecName = EC.name;
                // For an agent whose slot maps to team 1, "_default" in the effect name becomes
                // "_team1". Any other team keeps the name unchanged.
                if (UseTeamForEC)
                {
                    int playerIndex = AISystem.SlotToTeam(actor.Agent.Registers.Slot);
                    if(playerIndex == 1)
                    {
                        ecName = EC.name.Replace("_default", "_team1");
                    }
                }
                // Death effects go to a new HailDeath object and are not stored in _currentFx.
                // Stop cannot end them, and the next death can play again.
                if (e.EventType == AIEvent.AIEventTypes.DEATH || e.EventType == AIEvent.AIEventTypes.DEATH_DAMAGE)
                {
                    GameObject go = new GameObject();
                    HailDeath death = go.AddComponent<HailDeath>();

                    if(target == null)
                    {
                        target = actor.gameObject;
                    }

                    death.KickOffDeath(target, ecName);
                }
                else
                {
                    // The effect is loaded on the actor itself with the extra false argument. Its
                    // particle trackers are then pointed at the target.
                    if (InvertECAttachment)
                    {
                        if (target != null)
                        {
                            if (_currentFx == null)
                            {
                                _currentFx = FXManager.Instance.LoadFX(ecName, actor.gameObject, BELNEZA.AssetManager.AssetStorage.TEMPORARY, false);
                                if (_currentFx != null)
                                {
                                    _currentFx.useStandardUpdate = false;
                                    _currentFx.loop = Persistent;

                                    _currentFx.Play();
                                }
                            }

                            // Retargeting also runs on an effect that was already held, but only
                            // when target is non-null.
                            if (_currentFx != null)
                            {
                                //change tracking trans
                                FXParticleTrack[] trackF = _currentFx.GetComponents<FXParticleTrack>();
                                if (trackF.Length > 0)
                                {
                                    // Looks for a node called "target" on the target object and
                                    // falls back to the target object itself when none is found.
                                    GameObject targetNode = BELNEZA.Keystone.Utils.FindGameObject("target", target);
                                    if (targetNode == null)
                                    {
                                        targetNode = target;
                                    }
                                    if (targetNode != null)
                                    {
                                        for (int j = 0; j < trackF.Length; j++)
                                        {
                                            trackF[j].SetTargetTransform(targetNode.transform);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Attaches the effect to target, which is the actor unless PlayECOnTarget
                        // found another actor.
                        _currentFx = FXManager.Instance.LoadFX(ecName, target, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
                        if (_currentFx != null)
                        {
                            // Update is driven manually, and the effect loops only for persistent
                            // responders. A one-shot effect stays referenced in _currentFx after
                            // it ends, until Stop runs.
                            _currentFx.useStandardUpdate = false;
                            _currentFx.loop = Persistent;

                            _currentFx.Play();
                        }
                    }
                }
            }

            // The sound is keyed by PlayAudioId in AnimControl's table, so StopAudioId can later
            // stop it by the same id.
            if (AudioToTrigger != null)
            {
                actor.AnimControl.PlayCustomAudio(PlayAudioId, AudioToTrigger);
            }

            // The default empty id means no sound is stopped.
            if(StopAudioId != string.Empty)
            {
                actor.AnimControl.StopCustomAudio(StopAudioId);
            }
        }

        /// <summary>
        /// The null defaults let OnDestroy call this without an event. With StopOnDeath false, the
        /// effect keeps running and stays held, so this responder loads no new effect.
        /// </summary>
        public void Stop(AIEvent e = null, HailActor actor = null)
        {
            if (_currentFx != null && StopOnDeath)
            {
                _currentFx.loop = false;
                _currentFx.Stop();

                // The reference is cleared so that a later activation can load a new effect.
                _currentFx = null;

            }
            else
            {
                // The debug log needs both the actor and the event, so calls from OnDestroy never
                // log.
                if(DebugMe && actor != null && e != null)
                {
                    AIDebug.LogError(actor.name + " - " + e.EventType + " stop but no current fx\n");
                }
            }
        }

        public bool Render()
        {
            return false;
        }
    }

    /// <summary>
    /// An action run on each responder activation. It toggles an existing object, or spawns a copy
    /// at the actor and removes it after Duration seconds.
    /// </summary>
    [System.Serializable]
    public class AnimProp
    {
        public enum PropAction
        {
            SHOW,
            HIDE,
            SPAWN_DESTROY,
            SPAWN_SINK
        }

        public GameObject Prop;
        public PropAction Action = PropAction.HIDE;
        /// <summary>
        /// Seconds before a spawned copy is destroyed. For SPAWN_SINK it also sets the step
        /// interval to Duration/30.
        /// </summary>
        public float Duration = 1;


        public bool Render()
        {
            return false;
        }

        /// <summary>
        /// HIDE and SHOW only call SetActive when the hierarchy state differs. SHOW on an object
        /// whose parent is inactive sets its own flag, but it still stays hidden.
        /// </summary>
        public void Run(HailActor actor)
        {
            switch (Action)
            {
                case PropAction.HIDE:
                    {
                        if (Prop.activeInHierarchy)
                        {
                            Prop.SetActive(false);
                        }
                    }
                    break;
                case PropAction.SHOW:
                    {
                        if (!Prop.activeInHierarchy)
                        {
                            Prop.SetActive(true);
                        }
                    }
                    break;
                case PropAction.SPAWN_DESTROY:
                case PropAction.SPAWN_SINK:
                    {
                        // The copy takes the actor's position and rotation but is not parented, so
                        // it does not follow the actor.
                        GameObject obj = GameObject.Instantiate(Prop, actor.transform.position, actor.transform.rotation);
                        if (obj == null)
                        {
                            break;
                        }

                        //setup animation for move
                        HailAnimator propAnim = obj.GetComponent<HailAnimator>();
                        // A spawned copy with its own HailAnimator has its move sets advanced
                        // every frame through AnimatorForceMove. Its idle move set's move is
                        // loaded onto the copy.
                        if(propAnim != null)
                        {
                            propAnim.AnimatorForceMove = true;
                            AnimMoveSet moveset = propAnim.GetAnimMoveSet(HailAnimator.ANIM_MOVE_IDLE);
                            if(moveset != null)
                            {
                                moveset.PlayMove(obj);
                            }
                        }

                        // With the effect system disabled the copy is hidden, but it is still
                        // destroyed on schedule.
                        if (!FXManager.Instance.FXSystemEnabled)
                        {
                            HailUtils.ShowGameObject(obj, false);
                        }

                        // The copy drops 0.1 units every Duration/30 seconds until Duration has
                        // passed, then is destroyed. For Duration 1 that is about 30 steps, or
                        // roughly 3 units.
                        if (Action == PropAction.SPAWN_SINK)
                        {
                            actor.AnimControl.DelayInterval(Duration, Duration / 30.0f,
                                 () =>
                                 {
                                     obj.transform.position = obj.transform.position - new Vector3(0, 0.1f, 0);
                                 },
                                    () =>
                                    {
                                        GameObject.Destroy(obj);
                                    }
                               );
                        }
                        else
                        {
                            // Both timers are coroutines on the actor's AnimControl, so they end
                            // early if that object is deactivated or destroyed.
                            actor.AnimControl.Delay(Duration,
                                    () =>
                                    {
                                        GameObject.Destroy(obj);
                                    }
                             );
                        }
                    }
                    break;
            }
         }
    }

    /// <summary>
    /// Binds one animator state, ANIM_IDS[AnimIDIndex], to a move prefab. Init caches the state's
    /// clip, sets a per-state animator speed and hooks the state behaviour. PlayAnim loads the move
    /// and aims it at the agent's pending damage order, and Update advances it on one of two
    /// clocks.
    /// </summary>
    [System.Serializable]
    public class AnimMoveSet : IRenderable
    {
        public int AnimIDIndex;
        public int SpecialIndex;
        public GameObject MovePrefab;
        /// <summary>
        /// Effect names that FXECStart replaces for team 1. Each key is swapped for its value.
        /// </summary>
        public Dictionary<string, string> FXECRemap = new Dictionary<string, string>()
        {{"ec_hit_small_default", "ec_hit_small_team1"}};

        public enum SpeedModTypes
        {
            HIT_SPEED,
            MOVE_SPEED,
            NONE
        }
        /// <summary>
        /// Chooses which agent stat, read as a duration in milliseconds, sets the animation speed
        /// in Init.
        /// </summary>
        public SpeedModTypes SpeedModVariable;

        public bool LockMovement = true;
        /// <summary>
        /// Plays the move on the actor itself without looking up a damage order, the same as for
        /// states whose name contains "special".
        /// </summary>
        public bool ForceMoveAnim;

        public string AnimState
        {
            get
            {
                return HailAnimator.ANIM_IDS[AnimIDIndex];
            }
        }

        /// <summary>
        /// Set by PlayAnim and cleared on the state's EXIT event or by StopAnim.
        /// </summary>
        public bool Playing { get; private set; }

        public bool Collapsed { get; set; }

        public string DisplayName
        {
            get
            {
                if (MovePrefab == null)
                {
                    return "NO MOVE";
                }

                return MovePrefab.name;
            }
        }

        /// <summary>
        /// The move currently loaded. PlayAnim and PlayMove replace it.
        /// </summary>
        private Move _move;
        private HailAnimator _source;

        private AnimationClip _clip;
        /// <summary>
        /// Multiplies dt in Update and is written to the animator as "&lt;state&gt;_speed".
        /// </summary>
        private float _animSpeedMod = 1.0f;

        public void PrintFrame()
        {
            if(_move == null)
            {
                return;
            }
        }

        /// <summary>
        /// Converts seconds to a 30 fps frame count after snapping to the 1/30 s grid. Negative
        /// times give frame 0.
        /// </summary>
        public static int FrameFromTime(float t)
        {
            float timeRounded = RoundTimeToNearestIntervalInSeconds(t);
            int frame = (int)(timeRounded * 30.0f);

            return frame;
        }

        /// <summary>
        /// Snaps to the nearest multiple of 1/30 s. For example, 0.05 s is 1.5 intervals and
        /// Mathf.Round takes halves to the even value, giving 2 intervals. Negative input becomes
        /// 0.
        /// </summary>
        public static float RoundTimeToNearestIntervalInSeconds(float t)
        {
            float roundInterval = 1.0f / 30.0f;
            if(t <= 0)
            {
                t = 0;
            }
            float rounded = Mathf.Round(t / roundInterval) * roundInterval;
            return rounded;
        }

        /// <summary>
        /// Returns without setting anything when there is no prefab or no actor. _source then stays
        /// null, and PlayAnim and PropCreated rely on it.
        /// </summary>
        public void Init(HailAnimator source, HailAnimatorStateBehaviour b, HailActor actor)
        {
            if (MovePrefab == null)
            {
                return;
            }

            if(actor == null)
            {
                return;
            }

            _source = source;

            if (source != null)
            {
                // The clip is found by state name in the source's clip table. A missing clip makes
                // GetAnimSpeedMod return 1.
                _clip = source.GetClipForState(AnimState);
            }

            switch(SpeedModVariable)
            {
                case SpeedModTypes.HIT_SPEED:
                    // HitSpeed is the target duration for the clip, so the clip is stretched or
                    // squeezed to fit it.
                    SetSpeedMods(GetAnimSpeedMod(actor.Agent.Registers.Data.HitSpeed));
                    break;
                case SpeedModTypes.MOVE_SPEED:
                    SetSpeedMods(GetAnimSpeedMod(actor.Agent.Registers.Data.MoveSpeed));
                    break;
                case SpeedModTypes.NONE:
                default:
                    SetSpeedMods(1.0f);
                    break;
            }

            if (b != null)
            {
                // After this, entering the state calls PlayAnim and leaving it clears Playing.
                b.RegisterForEvents(OnStateAnimEvent);
            }
        }

        /// <summary>
        /// Gives the playback rate that fits the clip into targetDuration milliseconds: clip
        /// seconds × 1000 ÷ target. A 1.5 s clip with a 750 ms target gives 2.0, which plays twice
        /// as fast. No clip, or a zero-length clip, gives 1.
        /// </summary>
        public float GetAnimSpeedMod(int targetDuration)
        {
            if(_clip == null)
            {
                return 1;
            }

            if(_clip.length <= float.Epsilon)
            {
                return 1.0f;
            }

            return _clip.length * 1000 / (float)targetDuration;
        }

        /// <summary>
        /// Writes the rate to the animator float named after the state, for example
        /// "an_chr_ability0_default_speed". The controller needs a parameter with that name for the
        /// rate to have an effect.
        /// </summary>
        public void SetSpeedMods(float animMod)
        {
           _animSpeedMod = animMod;

           //adjust the animator
            if(_source != null)
            {
                _source.SetFloat(AnimState + "_speed", _animSpeedMod);
            }
           
        }

        /// <summary>
        /// Runs the move's own cleanup and then destroys its object. PlayAnim calls this before
        /// loading a replacement, and OnDestroy and StopAllMoves also call it.
        /// </summary>
        public void CleanUp()
        {
            if (_move != null)
            {
                _move.CleanUp();
                GameObject.Destroy(_move.gameObject);
            }
        }

        /// <summary>
        /// Only clears the flag. A loaded move keeps advancing.
        /// </summary>
        public void StopAnim()
        {
            Playing = false;
        }

        /// <summary>
        /// Called by the move for each prop it creates, so the prop is rendered with the team from
        /// the agent's slot. Props are left alone when there is no agent.
        /// </summary>
        public void PropCreated(GameObject g)
        {
            if (_source.Actor.Agent != null)
            {
                int team = AISystem.SlotToTeam(_source.Actor.Agent.Registers.Slot);
                HailActor.InitializeActorRenderer(g, team, null);
            }
        }

        /// <summary>
        /// Called by the move with each effect name it starts. For team 1, "ec_hit_small_default"
        /// becomes "ec_hit_small_team1". Other names and other teams pass through unchanged.
        /// </summary>
        public string FXECStart(string s)
        {
            if(FXECRemap.ContainsKey(s))
            {
                //check if team 2
                int team = AISystem.SlotToTeam(_source.Actor.Agent.Registers.Slot);
                if(team == 1)
                {
                    return FXECRemap[s];
                }
            }
            return s;
        }

        /// <summary>
        /// Used for spawned props. The move is loaded on obj, targets obj itself and runs on
        /// frame-time updates, so HailAnimator.Update advances it when AnimatorForceMove is set.
        /// </summary>
        public void PlayMove(GameObject obj)
        {
            _move = FXManager.Instance.LoadMove(MovePrefab.name, obj, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
            _move.useStandardUpdate = true;
            _move.CurrentTime = 0;
            List<FXHitData> targets = new List<FXHitData>();
            targets.Add(new FXHitData() { target = obj });
            _move.SetTargets(targets);
            _move.Play();

        }

        /// <summary>
        /// Loads a fresh move on the owner. Special or forced moves target the owner and start at
        /// time 0. Otherwise the move is aimed from the agent's damage order and fast-forwarded by
        /// the ticks since that order was created.
        /// </summary>
        public void PlayAnim()
        {
            Playing = true;

            // The previous move object is destroyed first, so only one move per set exists at a
            // time.
            if (_move != null)
            {
                CleanUp();
            }

            _move = FXManager.Instance.LoadMove(MovePrefab.name, _source.gameObject, BELNEZA.AssetManager.AssetStorage.TEMPORARY);
            float startTime = 0;
            if (_move != null)
            {

                _move.FXPropCreatedCallback = PropCreated;
                _move.FXECStart = FXECStart;

                // Advances on frame time only once the match is over. During play UpdateTicks
                // advances it with tick time.
                _move.useStandardUpdate = AISystem.Instance != null && AISystem.Instance.MatchOver;
                _move.CurrentTime = 0;
                // Special and forced moves need no damage order and return here after playing from
                // time 0.
                if (ForceMoveAnim || ANIM_IDS[AnimIDIndex].Contains("special"))
                {
                    List<FXHitData> targets = new List<FXHitData>();
                    targets.Add(new FXHitData() { target = _source.gameObject });
                    _move.SetTargets(targets);
                    _move.Play();
                    return;
                }

                AIDamageOrder order = null;

                if(!ForceMoveAnim)
                {
                    // The order is looked up by this agent's id and its target id. When
                    // AttackOriginOnSelf is 1, an empty target id is passed instead.
                    order = AISystem.Instance.FindDamageOrder(_source.Actor.Agent.Registers.AgentID,
                            (_source.Actor.Agent.Registers.Data.AttackOriginOnSelf == 1) ? string.Empty : _source.Actor.Agent.Registers.TargetID);


                    // Without a matching order, the move just loaded is destroyed and nothing
                    // plays.
                    if (order == null)
                    {
                        GameObject.Destroy(_move.gameObject);
                        _move = null;
                        return;
                    }

                    //check that there are enough frames for the hit to be live
                    int pf = order.AttackSpeedTick + AISystem.Instance.TotalTicks;
                    // The hit would land at AttackSpeedTick + TotalTicks. For example, 12 + 300 =
                    // 312, and with KillFrame 310 the move is dropped because the agent dies
                    // first. A KillFrame of 0 or less turns the check off.
                    if (_source.Actor.Agent.Registers.KillFrame > 0
                        && pf > _source.Actor.Agent.Registers.KillFrame)
                    {
                        GameObject.Destroy(_move.gameObject);
                        _move = null;
                        return;
                    }
                }

                List<FXHitData> targets2 = new List<FXHitData>();

                FXHitData mainTarget = new FXHitData();

                // The main target is either the actor itself (when AttackOriginOnSelf is 1) or the
                // order's target actor. It goes first in the list, ahead of the secondary targets.
                if (mainTarget.target == null)
                {
                    //no main targets last one gets the main target
                    HailActor target = (_source.Actor.Agent.Registers.Data.AttackOriginOnSelf == 1) ? _source.Actor : ActorManager.Instance.GetActor(order.TargetID);
                    if (target != null)
                    {
                        mainTarget.target = target.gameObject;
                        targets2.Add(mainTarget);
                    }
                }
                // Secondary target ids with no live actor are skipped.
                for (int i = 0; i < order.SecondaryTargetIDs.Count; i++)
                {
                    HailActor target = ActorManager.Instance.GetActor(order.SecondaryTargetIDs[i]);
                    if (target != null)
                    {
                        FXHitData secondaryTarget = new FXHitData();
                        secondaryTarget.target = target.gameObject;
                        targets2.Add(secondaryTarget);
                    }
                }

                // Only when a main target was found are the targets assigned and the start offset
                // computed. Otherwise the move plays from 0 with no targets set.
                if (mainTarget.target != null)
                {
                    _move.SetTargets(targets2);

                    FXHailCustomInfo customInfo = new FXHailCustomInfo();
                    int projSpeed = _source.Actor.Agent.Registers.Data.ProjectileSpeed;
                    // Custom info with the order's tick as projectile time and the agent's team is
                    // attached only for projectile attacks, where ProjectileSpeed is above 0.
                    if (projSpeed > 0)
                    {
                        _move.SetCustomInfo(customInfo);
                        if (order != null)
                        {
                            customInfo.ProjectileTime = order.Tick;
                            int team = AISystem.SlotToTeam(_source.Actor.Agent.Registers.Slot);
                            customInfo.TeamId = team;

                            _move.SetCustomInfo(customInfo);
                        }
                    }
                    // The offset in ticks since the order was created. With 6 ticks it becomes
                    // 6/30 = 0.2 s below, which is the rate the division assumes.
                    startTime = AISystem.Instance.TotalTicks - order.CreatedTick;
                }
                _move.Play();
                // Jumps the move forward so its timing matches a damage order that began before
                // the animation started.
                _move.UpdateState((startTime / 30.0f));
            }
        }

        /// <summary>
        /// Registered with the state behaviour in Init. Only ENTER and EXIT have an effect. IK,
        /// MOVE and UPDATE are ignored.
        /// </summary>
        public void OnStateAnimEvent(HailAnimatorStateBehaviour.StateEvent e)
        {
            switch (e.EventType)
            {
                case HailAnimatorStateBehaviour.StateEventTypes.ENTER:
                    {
                        PlayAnim();
                    }
                    break;
                case HailAnimatorStateBehaviour.StateEventTypes.EXIT:
                    {
                        Playing = false;
                    }
                    break;
                case HailAnimatorStateBehaviour.StateEventTypes.IK:
                case HailAnimatorStateBehaviour.StateEventTypes.MOVE:
                case HailAnimatorStateBehaviour.StateEventTypes.UPDATE:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Only moves whose useStandardUpdate equals standardUpdate advance, so no move is stepped
        /// by both clocks. dt is scaled by the speed mod: 0.033 s with a mod of 2 advances 0.067 s.
        /// </summary>
        public void Update(float dt, bool standardUpdate)
        {
            if(_move != null && _move.useStandardUpdate == standardUpdate)
            {
                _move.UpdateState(dt * _animSpeedMod);
            }
        }

        public bool Render()
        {
            return false;
        }
    }

    /// <summary>
    /// One comparison against an event argument. Operator codes 0 to 3 mean &lt;, &gt;, &lt;= and
    /// &gt;=, and any other value means equality.
    /// </summary>
    [System.Serializable]
    public class AnimCondition
    {
        public AIEvent.AIEventTypes AnimEventType;
        public int Value;
        public int Operator;
        public bool HasCondition;

        /// <summary>
        /// Passes any argument when HasCondition is false. With Operator 3 and Value 50, an
        /// argument of 50 passes and 49 fails.
        /// </summary>
        public bool Check(int arg)
        {
            if (!HasCondition)
            {
                return true;
            }

            switch (Operator)
            {
                case 0: { return (arg < Value); }
                case 1: { return (arg > Value); }
                case 2: { return (arg <= Value); }
                case 3: { return (arg >= Value); }
                default: { return (arg == Value); }
            }
        }

        /// <summary>
        /// Uses the same code mapping as Check.
        /// </summary>
        private string OperatorString()
        {
            switch (Operator)
            {
                case 0: { return "<"; }
                case 1: { return ">"; }
                case 2: { return "<="; }
                case 3: { return ">="; }
                default: { return "="; }
            }
        }

        public override string ToString()
        {
            return AnimEventType.ToString() +
                   ": " +
                   OperatorString() +
                   " " +
                   Value;
        }
    }

    /// <summary>
    /// The conditions that start or stop a responder. And requires all conditions to pass;
    /// otherwise any single one is enough.
    /// </summary>
    [System.Serializable]
    public class AnimEventConditionSet
    {
        public List<AnimCondition> Conditions = new List<AnimCondition>();
        public int Value;
        public int Operator;
        public bool And;

        private static readonly string[] _op = new string[]
        {
           "<",
           ">",
           "<=",
           ">=",
           "=="
        };

        public bool Draw(string label = "Label")
        {
            return true;
        }

        /// <summary>
        /// Gives the label for an event's argument. HEALTH_UPDATED arguments are health
        /// percentages.
        /// </summary>
        private static string ArgType(AIEvent.AIEventTypes e)
        {
            switch (e)
            {
                case AIEvent.AIEventTypes.HEALTH_UPDATED: { return "Health %"; }
                case AIEvent.AIEventTypes.SPAWN_SPECIAL: { return "Special"; }
                default: { return "Arg"; }
            }
        }

        /// <summary>
        /// Null or non-int arguments, and empty sets, always pass. Every condition is checked
        /// against the argument, whatever event type it names. For example, with And off,
        /// conditions "&lt; 20" and "&gt; 80" and argument 90, the second passes, so the result is
        /// true. With And on, the first failure returns false.
        /// </summary>
        public bool Check(object arg)
        {
            if(arg == null || arg.GetType() != typeof(int) || Conditions.Count == 0)
            {
                return true;
            }

            int val = (int)arg;

            for(int i = 0; i < Conditions.Count; i++)
            {
                if(Conditions[i].Check(val))
                {
                    if (!And)
                    {
                        return true;
                    }
                }
                else if(And)
                {
                    return false;
                }
            }

            // Reached when no early return fired: true when And is on (all passed), false when it
            // is off (none passed).
            return And;
        }
    }

    /// <summary>
    /// An entry in the activation and deactivation tables. It keeps the whole condition set, so two
    /// conditions with the same event type add two entries, and the responder can run twice for one
    /// event.
    /// </summary>
    public class AnimEventConditionResponderSet
    {
        public AnimEventConditionSet EventCondition;
        public AIEventResponder Responder;

        public AnimEventConditionResponderSet(AnimEventConditionSet eventCondition, AIEventResponder responder)
        {
            EventCondition = eventCondition;
            Responder = responder;
        }
    }

    public const string ANIM_SPEED_FLOAT = "speed";
    /// <summary>
    /// PlayState also sets the "loop" bool for this state when LoopAttackAnimation is on.
    /// </summary>
    public const string ANIM_ABILITY_TRIGGER = "an_chr_ability0_default";
    public const string ANIM_SPECIAL_TRIGGER = "an_chr_ability_special";
    public const string ANIM_MOVE_TRIGGER = "an_chr_move_default";
    public const string ANIM_MOVE_IDLE = "an_chr_idle_default";
    public const string ANIM_INTRO = "an_chr_intro";
    /// <summary>
    /// The integer animator parameter PlayState writes before each trigger.
    /// </summary>
    public const string ANIM_SPECIAL_INDEX = "an_chr_ability_special_index";
    /// <summary>
    /// Hashed once so the per-frame SetBool calls avoid string lookups.
    /// </summary>
    private static readonly int anim_Moving = Animator.StringToHash("moving");
    private static readonly int anim_ForceIdle = Animator.StringToHash("force_idle");
    /// <summary>
    /// Only OnAIEvent checks this flag. Updates and moves keep running when it is false.
    /// </summary>
    private bool _active = true;
    [SerializeField]
    private bool _audioCustomMovement = false;
    private float _currentNormal = 1.0f;

    /// <summary>
    /// Indexed into the event tables only in Init, so entries added later never receive events.
    /// </summary>
    public List<AIEventResponder> EventResponders = new List<AIEventResponder>();
    /// <summary>
    /// Update and UpdateTicks step every entry. The lookup and Init only use the first entry per
    /// state that has a prefab.
    /// </summary>
    public List<AnimMoveSet> AnimMoveSets = new List<AnimMoveSet>();

    public GameObject RotateObjectOnTarget;
    public GameObject CustomFX;

    public List<MaterialConfig> MaterialConfigs = new List<MaterialConfig>();
    public List<AnimatorOverrideController> OverrideControllers = new List<AnimatorOverrideController>();

    public ActorManager.CustomFXConfig.LoopTypes CustomFXLoopType;

    public bool ScaleUnitOnHit;
    public ScaleUnitConfig ScaleConfig;

    public bool StartSleeping;
    public bool StartHidden;

    public bool LoopAttackAnimation;
    public bool HasIntroAnimation;
    public bool AnimatorForceMove;

    /// <summary>
    /// Set by FreezeAnimation and never cleared in this class. It stops Update from rewriting the
    /// animator speed and the moving flag.
    /// </summary>
    private bool _frozen;
    
    private Dictionary<string, AnimMoveSet> _animMoveLookup = new Dictionary<string, AnimMoveSet>();

    public bool AudioCustomMovement
    {
        get
        {
            return _audioCustomMovement;
        }
    }

    private HailActor _actor;
    public HailActor Actor
    {
        get
        {
            return _actor;
        }
    }
    private Animator _animator;
    public Animator Anim
    {
        get
        {
            return _animator;
        }
    }

    /// <summary>
    /// Maps a custom audio id to the sound handle returned for the first play under that id.
    /// </summary>
    [SerializeField]
    private Dictionary<string, int> activeAudioEvents = new Dictionary<string, int>();


    public void UpdateRenderOnResim()
    {

    }

    /// <summary>
    /// A linear scan over all sets that returns the first one whose state matches, even if it has
    /// no prefab or was never initialised. This differs from the lookup built in Init.
    /// </summary>
    public AnimMoveSet GetAnimMoveSet(string moveSet)
    {
        for (int i = 0; i < AnimMoveSets.Count; i++)
        {
            if(AnimMoveSets[i].AnimState == moveSet)
            {
                return AnimMoveSets[i];
            }
        }
        return null;
    }

    bool _lastMoveState;
    /// <summary>
    /// Update sets the animator speed again on its next running frame unless the animation is
    /// frozen, so this pause does not last on its own.
    /// </summary>
    public void PauseAnimator()
    {
        if (_animator != null)
        {
            _animator.speed = 0.0f;
        }
    }

    /// <summary>
    /// Only the first play under an id stores its handle. Replays while the id is active start new
    /// sounds that StopCustomAudio cannot reach.
    /// </summary>
    public void PlayCustomAudio(string id, AudioEvent ev)
    {
        if(!activeAudioEvents.ContainsKey(id))
        {
            int audioID = AudioManager.Instance.PlayUI(ev, true);
            activeAudioEvents.Add(id, audioID);
        }
        else
        {
            AudioManager.Instance.PlayUI(ev, true);
        }
    }

    /// <summary>
    /// Stops the recorded sound and frees the id, so the next play records a new handle.
    /// </summary>
    public void StopCustomAudio(string id)
    {
        if(activeAudioEvents.ContainsKey(id))
        {
            AudioManager.Instance.StopFromId(activeAudioEvents[id]);
            activeAudioEvents.Remove(id);
        }
    }

    /// <summary>
    /// Must run before events or moves are used, because it sets the actor, animator, clip table,
    /// lookups and registrations. The activation tables are appended to, not cleared, so calling
    /// Init again registers every responder again.
    /// </summary>
    public void Init(HailActor actor)
    {
        _actor = actor;

        if (GetComponent<Animator>() != null)
        {
            _animator = GetComponent<Animator>();
            // Kept for GetBehaviour, which pairs each move set with its state.
            _behaviours = _animator.GetBehaviours<HailAnimatorStateBehaviour>();

            if (StartSleeping)
            {
                _animator.SetTrigger("sleep");
            }

            // HordeIndex selects an override controller. For example, index 2 needs at least three
            // entries, otherwise the default controller stays.
            if (OverrideControllers.Count > _actor.Agent.HordeIndex)
            {
                _animator.runtimeAnimatorController = OverrideControllers[_actor.Agent.HordeIndex];
            }

            // Pairs each clip name with the clip at the same index in animationClips. For an
            // override controller, the names are the original clip names. The first name wins and
            // null clips are skipped.
            if (_animator.runtimeAnimatorController != null)
			{
				string[] clipNames;

				if (_animator.runtimeAnimatorController.GetType () == typeof(AnimatorOverrideController)) 
				{
					AnimatorOverrideController overrideController = (AnimatorOverrideController)_animator.runtimeAnimatorController;

					clipNames = new string[overrideController.clips.Length];
					for (int i = 0; i < overrideController.clips.Length; i++)
						clipNames [i] = overrideController.clips [i].originalClip.name;
				} 
				else 
				{
					clipNames = new string[_animator.runtimeAnimatorController.animationClips.Length];

					for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; i++)
						clipNames [i] = _animator.runtimeAnimatorController.animationClips [i].name;
				}

				for (int i = 0; i < clipNames.Length; i++)
				{
					string name = clipNames [i];
					AnimationClip clip = _animator.runtimeAnimatorController.animationClips [i];

					if (!_stateClipPairList.ContainsKey (name) && clip != null)
						_stateClipPairList.Add (name, clip);
				}
            }
        }

        // Rebuilt on every Init, unlike the event tables.
        _animMoveLookup.Clear();

        for (int i = 0; i < AnimMoveSets.Count; i++)
        {
            // A later set for the same state is skipped entirely and is not initialised.
            if(_animMoveLookup.ContainsKey(AnimMoveSets[i].AnimState))
            {
                continue;
            }

            AnimMoveSet move = AnimMoveSets[i];

            if (move.MovePrefab == null)
            {
                continue;
            }

            _animMoveLookup.Add(move.AnimState, move);
            if (_animator != null)
            {
                // A set whose state has no behaviour stays in the lookup but is never initialised,
                // so it gets no speed mod or source.
                HailAnimatorStateBehaviour b = GetBehaviour(move.AnimState);
                if (b == null)
                {
                    continue;
                }

                move.Init(this, b, actor);

            }
            else
            {
                // With no Animator, sets are initialised without a behaviour, so no state events
                // start them.
                move.Init(this, null, actor);
            }

            
        }

        for (int i = 0; i < EventResponders.Count; i++)
        {
            AIEventResponder responder = EventResponders[i];
            for (int j = 0; j < responder.ActivationConditionSet.Conditions.Count; j++)
            {
                if (!_activationLookup.ContainsKey((int)responder.ActivationConditionSet.Conditions[j].AnimEventType))
                {
                    _activationLookup.Add((int)responder.ActivationConditionSet.Conditions[j].AnimEventType, new List<AnimEventConditionResponderSet>());
                }

                _activationLookup[(int)responder.ActivationConditionSet.Conditions[j].AnimEventType].Add(new AnimEventConditionResponderSet(responder.ActivationConditionSet, responder));
            }

            // Only persistent responders get deactivation entries.
            if (responder.Persistent)
            {
                for (int j = 0; j < responder.DeactivationConditionSet.Conditions.Count; j++)
                {
                    if (!_deactivationLookup.ContainsKey((int)responder.DeactivationConditionSet.Conditions[j].AnimEventType))
                    {
                        _deactivationLookup.Add((int)responder.DeactivationConditionSet.Conditions[j].AnimEventType, new List<AnimEventConditionResponderSet>());
                    }

                    _deactivationLookup[(int)responder.DeactivationConditionSet.Conditions[j].AnimEventType].Add(new AnimEventConditionResponderSet(responder.DeactivationConditionSet, responder));
                }
            }

            responder.Source = this;
        }

        // The material asset itself is changed, so every renderer using it sees the new UV speeds.
        for(int i = 0; i < MaterialConfigs.Count; i++)
        {
            MaterialConfigs[i].TargetMaterial.SetFloat("_MainTexUVSpeedX", MaterialConfigs[i].UVSpeedX);
            MaterialConfigs[i].TargetMaterial.SetFloat("_MainTexUVSpeedY", MaterialConfigs[i].UVSpeedY);
        }

        if(AIEventManager.Instance != null)
        {
            AIEventManager.Instance.RegisterForAllEvents(this);
        }

        if (HailTickManager.Instance != null)
        {
            // Tick updates drive UpdateTicks, which advances moves that do not use frame-time
            // updates.
            HailTickManager.Instance.RegisterTickUpdate(UpdateTicks);
        }
    }

    /// <summary>
    /// Stops the effects of responders with StopOnDeath, cleans up the move sets in the lookup and
    /// unregisters from both managers. Sets that never entered the lookup are not cleaned up.
    /// </summary>
    public void OnDestroy()
    {
        for (int i = 0; i < EventResponders.Count; i++)
        {
            AIEventResponder responder = EventResponders[i];
            if (responder != null)
            {
                responder.Stop();
            }
        }

        if (_animMoveLookup != null)
        {
            foreach (string s in _animMoveLookup.Keys)
            {
                if (_animMoveLookup[s] == null)
                {
                    continue;
                }

                _animMoveLookup[s].CleanUp();
            }
        }

        if (AIEventManager.Instance != null)
        {
            AIEventManager.Instance.UnRegisterForAllEvents(this);
        }

        if(HailTickManager.Instance != null)
        {
            HailTickManager.Instance.UnregisterTickUpdate(UpdateTicks);
        }
    }

    /// <summary>
    /// Registers again when the component is enabled, provided the event manager exists.
    /// </summary>
    public void OnEnable()
    {
        if(AIEventManager.Instance == null)
        {
            return;
        }
        AIEventManager.Instance.RegisterForAllEvents(this);
    }

    /// <summary>
    /// Every frame it first advances forced moves, then syncs the animator speed and moving flag
    /// while the game is running.
    /// </summary>
    void Update()
    {
        // Forced moves use frame time scaled by program speed as a percentage. For example, 150
        // gives 1.5×, and with no actor the scale is 1.0.
        if (AnimatorForceMove)
        {
            for (int i = 0; i < AnimMoveSets.Count; i++)
            {
                AnimMoveSet move = AnimMoveSets[i];
                if (move == null)
                {
                    continue;
                }

                float speedValue = 1.0f;

                if (_actor != null)
                {
                    speedValue = _actor.Agent.Registers.GetProgramSpeed();
                    speedValue /= 100.0f;
                }

                move.Update(Time.deltaTime * speedValue, true);
            }
        }

        // The animator sync needs an actor, agent, AI program and Animator. Forced moves above
        // have already run by this point.
        if (_actor == null || _actor.Agent == null || _actor.Agent.AIProg == null || _animator == null)
        {
            return;
        }

        if (HailGame.Instance.GameState != HailGame.GameStates.RUNNING)
        {

            return;
        }

        AIRegisters reg = _actor.Agent.Registers;

        // A program speed of 100 gives an animator speed of 1.0.
        if (!_frozen)
        {
            _animator.speed = _actor.Agent.Registers.GetProgramSpeed() / 100.0f;
            SetBool(anim_Moving, AgentIsMoving(reg));
        }
    }

    /// <summary>
    /// Advances tick-driven moves by dt times program speed ÷ 100, with special moves fixed at 1.0.
    /// </summary>
    public void UpdateTicks(float dt)
    {
        // && binds before ||, so this reads (actor and agent present) or AnimatorForceMove.
        if(_actor != null && _actor.Agent != null || AnimatorForceMove)
        {
            for (int i = 0; i < AnimMoveSets.Count; i++)
            {
                AnimMoveSet move = AnimMoveSets[i];
                if(move == null)
                {
                    continue;
                }

                float speedValue = _actor.Agent.Registers.GetProgramSpeed();

                speedValue /= 100.0f;

                // Special moves keep real tick timing whatever the agent's speed.
                if(AnimMoveSets[i].AnimState.Contains("special"))
                {
                   speedValue = 1.0f;
                }

                move.Update(dt * speedValue, false);
            }
        }
    }

    public void Render()
    {
    }

    /// <summary>
    /// Stops or resumes event handling only.
    /// </summary>
    public void SetActive(bool active)
    {
        _active = active;
    }

    /// <summary>
    /// AnimIDIndex fields store positions in this array. Reordering or inserting entries changes
    /// which state every configured responder and move set uses.
    /// </summary>
    public static string[] ANIM_IDS = { "an_chr_move_default",
                                        "an_chr_ability0_default",
                                        "an_chr_ability1_default",
                                        "an_chr_move_charge",
                                        "an_chr_intro",
                                        "an_chr_ability0_special",
                                        "an_chr_ability1_special",
                                        "an_chr_ability2_special",
                                        "an_chr_ability3_special",
                                        "an_chr_ability4_special",
                                        "an_chr_ability5_special",
                                        "an_chr_ability6_special",
                                        "an_chr_ability7_special",
                                        "an_chr_idle_default"
                                      };

    /// <summary>
    /// Maps each state name to its Animator hash for SetTrigger. PlayState throws for any name
    /// missing here.
    /// </summary>
    public static Dictionary<string, int> anim_Lookup = new Dictionary<string, int>() {
                                        { "an_chr_move_default", Animator.StringToHash("an_chr_move_default")},
                                        { "an_chr_ability0_default", Animator.StringToHash("an_chr_ability0_default")},
                                        { "an_chr_ability1_default", Animator.StringToHash("an_chr_ability1_default")},
                                        { "an_chr_idle_default", Animator.StringToHash("an_chr_idle_default")},
                                        { "an_chr_move_charge", Animator.StringToHash("an_chr_move_charge")},
                                        { "an_chr_ability0_special", Animator.StringToHash("an_chr_ability0_special")},
                                        { "an_chr_ability1_special", Animator.StringToHash("an_chr_ability1_special")},
                                        { "an_chr_ability2_special", Animator.StringToHash("an_chr_ability2_special")},
                                        { "an_chr_ability3_special", Animator.StringToHash("an_chr_ability3_special")},
                                        { "an_chr_ability4_special", Animator.StringToHash("an_chr_ability4_special")},
                                        { "an_chr_ability5_special", Animator.StringToHash("an_chr_ability5_special")},
                                        { "an_chr_ability6_special", Animator.StringToHash("an_chr_ability6_special")},
                                        { "an_chr_ability7_special", Animator.StringToHash("an_chr_ability7_special")},
                                        { "an_chr_intro", Animator.StringToHash("an_chr_intro")}
                                      };

    /// <summary>
    /// Pauses the animator and fires "intro" only when the clip table has an an_chr_intro clip. The
    /// pause holds until Update restores the speed on a running, unfrozen frame.
    /// </summary>
    public void PlayIntroAnimation()
    {
        if(_animator != null)
        {
            _animator.speed = 0.0f;
        }
        if (_stateClipPairList.ContainsKey(ANIM_INTRO) && _animator != null)
        {
            _animator.SetTrigger("intro");
        }
    }

    /// <summary>
    /// Unlike PauseAnimator, this lasts, because _frozen blocks Update's speed writes.
    /// </summary>
    public void FreezeAnimation()
    {
        if (Anim != null)
        {
            Anim.speed = 0.0f;
        }

        _frozen = true;
    }

    /// <summary>
    /// Destroys all loaded moves except special ones.
    /// </summary>
    public void StopAllMoves()
    {
        for(int i = 0; i < AnimMoveSets.Count; i++)
        {
            if(AnimMoveSets[i].AnimState.Contains("special"))
            {
                continue;
            }
            AnimMoveSets[i].CleanUp();
        }
    }

    /// <summary>
    /// Clears moving, sets the special index and fires the state's trigger. It also sets force_idle
    /// when the state is already current.
    /// </summary>
    public void PlayState(string state, int special = 0)
    {
        if (_animator == null)
        {
            AIDebug.LogError("No animator found for: " + name);
            return;
        }

        // Cleared first so the moving flag does not compete with the triggered state.
        SetBool(anim_Moving, false);

        //if a animate is already in this state set up force idle
        if (IsPlaying(state))
        {
           // Both triggers are set in the same frame; how they combine depends on the controller's
           // transitions.
           _animator.SetTrigger(anim_ForceIdle);
        }

        // Set before the trigger so the transition it starts sees the new index.
        _animator.SetInteger(ANIM_SPECIAL_INDEX, special);
        _animator.SetTrigger(anim_Lookup[state]);
        // "loop" is only ever set true here; nothing in this class clears it.
        if(state == ANIM_ABILITY_TRIGGER && LoopAttackAnimation)
        {
            _animator.SetBool("loop", true);
        }
    }

    public void SetBool(int id, bool b)
    {
        
        // Unity's bool conversion also treats a destroyed Animator as false.
        if(_animator)
        {
            
            _animator.SetBool(id, b);
        }
    }

    public void SetBool(string id, bool b)
    {
        if(_animator == null)
        {
            return;
        }
        _animator.SetBool(id, b);
    }

    public void SetFloat(string id, float f)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.SetFloat(id, f);        
    }

    /// <summary>
    /// Runs the callback after f seconds of scaled time, on this component's coroutine.
    /// </summary>
    public void Delay(float f, System.Action callback)
    {
        StartCoroutine(DelayRoutine(f, () =>
        {
            if (callback != null)
                callback();
        }));
    }

    /// <summary>
    /// Calls callback every interval until duration is covered, then calls complete once. Null
    /// actions are wrapped so the routine can call them directly.
    /// </summary>
    public void DelayInterval(float duration, float interval, System.Action callback, System.Action complete)
    {
        StartCoroutine(DelayRoutine(duration, interval, () =>
           {
               if (callback != null)
                   callback();
           }, () =>
        {
            if (complete != null)
                complete();
        }));
    }

    private IEnumerator DelayRoutine(float f, System.Action callback)
    {
        yield return new WaitForSeconds(f);

        if (callback != null)
            callback();
    }

    /// <summary>
    /// t grows before each wait, so callbacks run while t was below duration. With duration 1 and
    /// interval 0.25 there are four callbacks, then complete.
    /// </summary>
    private IEnumerator DelayRoutine(float duration, float interval, System.Action callback, System.Action complete)
    {
        float t = 0;

        while(t < duration)
        {
            t += interval;
            yield return new WaitForSeconds(interval);
            if(callback != null)
                callback();
        }

        complete();

    }

    private Dictionary<string, AnimationClip> _stateClipPairList = new Dictionary<string, AnimationClip>();
    public Dictionary<string, AnimationClip> StateClipPairList
    {
        get
        {
            return _stateClipPairList;
        }
    }
    /// <summary>
    /// Returns null for a state with no clip, which GetAnimSpeedMod treats as a rate of 1.
    /// </summary>
    public AnimationClip GetClipForState(string state)
    {
        if(!_stateClipPairList.ContainsKey(state))
        {
            return null;
        }
        return _stateClipPairList[state];
    }

    /// <summary>
    /// Checks only the current state of layer 0.
    /// </summary>
    public bool IsPlaying(string id)
    {
        if (_animator == null)
        {
            return false;
        }
        return _animator.GetCurrentAnimatorStateInfo(0).IsName(id);
    }

    private HailAnimatorStateBehaviour[] _behaviours = new HailAnimatorStateBehaviour[0];
    /// <summary>
    /// Returns the first behaviour whose State matches, or null.
    /// </summary>
    public HailAnimatorStateBehaviour GetBehaviour(string state)
    {
        for (int i = 0; i < _behaviours.Length; i++)
        {
            if (_behaviours[i].State != state)
            {
                continue;
            }

            return _behaviours[i];
        }

        return null;
    }

    /// <summary>
    /// ROUND_GUARD agents and stunned or frozen agents never count as moving. Otherwise any
    /// non-zero MoveX or MoveY does.
    /// </summary>
    public bool AgentIsMoving(AIRegisters reg)
    {
        if(reg.Data.MoveType == (float)AIAgentMoveTypes.ROUND_GUARD)
        {
            return false;
        }

        if (reg.StunCount > 0 || reg.FreezeCount > 0)
        {
            return false;
        }
        return !((reg.MoveX == 0) && (reg.MoveY == 0));
    }

    public bool AgentStunned(AIRegisters reg)
    {
        return reg.StunCount > 0;
    }

    public bool AgentIsFrozen(AIRegisters reg)
    {
        return reg.FreezeCount > 0;
    }

    private Dictionary<int, List<AIEventResponder>> _responderLookup = new Dictionary<int, List<AIEventResponder>>();
    /// <summary>
    /// Keyed by the event type cast to int. Built in Init.
    /// </summary>
    private Dictionary<int, List<AnimEventConditionResponderSet>> _activationLookup = new Dictionary<int, List<AnimEventConditionResponderSet>>();
    private Dictionary<int, List<AnimEventConditionResponderSet>> _deactivationLookup = new Dictionary<int, List<AnimEventConditionResponderSet>>();

    /// <summary>
    /// Ignores events while inactive and events for other agents. Activation runs before
    /// deactivation, so an event in both tables runs a responder and then stops its effect in the
    /// same call.
    /// </summary>
    public void OnAIEvent(AIEvent e)
    {
        if(!_active)
        {
            return;
        }

        if (e == null || _actor == null || e.Agent != _actor.Agent)
        {
            return;
        }

        if (_activationLookup.ContainsKey((int)e.EventType))
        {
            for (int i = 0; i < _activationLookup[(int)e.EventType].Count; i++)
            {
                // The event argument is checked against the entry's full condition set; a non-int
                // argument always passes.
                if (_activationLookup[(int)e.EventType][i].EventCondition.Check(e.Arg))
                {
                    _activationLookup[(int)e.EventType][i].Responder.Run(e, _actor);
                }
            }
        }

        if (_deactivationLookup.ContainsKey((int)e.EventType))
        {
            for (int i = 0; i < _deactivationLookup[(int)e.EventType].Count; i++)
            {
                if (_deactivationLookup[(int)e.EventType][i].EventCondition.Check(e.Arg))
                {
                    _deactivationLookup[(int)e.EventType][i].Responder.Stop(e, _actor);
                }
            }
        }
    }

    /// <summary>
    /// Scaling settings for a unit. Durations are stored as given, and SetDuration replaces the
    /// frame count.
    /// </summary>
    [System.Serializable]
    public class ScaleUnitConfig
    {
        public Vector3 ScaleUnitsVector;
        public float ScaleEnterDuration;
        public float ScaleExitDuration;
        public int DurationFrames;
        public const float RevertTime = 0.25f;

        public void Render()
        {
        }

        public void SetDuration(int frames)
        {
            DurationFrames = frames;
        }

        public override string ToString()
        {
            // Multi-line summary with the vector written as x,y,z.
            return string.Format("ScaleUnitConfig\nVector: {0}\nEnter: {1}\nExit: {2}\nDuration: {3}",
                ScaleUnitsVector.x + "," + ScaleUnitsVector.y + "," + ScaleUnitsVector.z,
                ScaleEnterDuration,
                ScaleExitDuration,
                DurationFrames                );
        }
    }

    /// <summary>
    /// An animated material whose UV scroll speeds Init writes to the shader's _MainTexUVSpeedX and
    /// _MainTexUVSpeedY.
    /// </summary>
    [System.Serializable]
    public class MaterialConfig : IRenderable
    {
        public Material TargetMaterial;
        public System.Type ShaderType;
        public float UVSpeedX;
        public float UVSpeedY;
        
        public bool Collapsed
        {
            get;
            set;
        }

        public string DisplayName
        { 
            get
            {
                if (TargetMaterial == null)
                {
                    return "Null Material";
                }

                return TargetMaterial.name;
            }
        }

        public bool Render()
        {


            return true;
        }
    }

    /// <summary>
    /// Maps each style to a translucent tint with alpha 0.4. Styles with no case, such as MATERIAL,
    /// get fully transparent white.
    /// </summary>
    private static class HailAnimatorGUI
    {
        public enum Style
        {
            DEBUG,
            ACTIVATION_TRIGGERS,
            ANIMATION,
            EC,
            AUDIO,
            DEACTIVATION_TRIGGERS,
            TOP_LEVEL,
            INTRO,
            MOVE,
            SPAWN_PROP,
            MATERIAL
        }

        public static Color GetColor(Style style)
        {
            switch (style)
            {
                case Style.DEBUG:
                    {
                        return new Color(0.3f, 0, 0.3f, 0.4f);
                    }
                case Style.ACTIVATION_TRIGGERS:
                case Style.TOP_LEVEL:
                    {
                        return new Color(0.3f, 0, 0, 0.4f);
                    }
                case Style.ANIMATION:
                case Style.INTRO:
                    {
                        return new Color(0.3f, 0.15f, 0, 0.4f);
                    }
                case Style.EC:
                    {
                        return new Color(0.15f, 0.3f, 0, 0.4f);
                    }
                case Style.DEACTIVATION_TRIGGERS:
                    {
                        return new Color(0, 0.3f, 0, 0.4f);
                    }
                case Style.AUDIO:
                    {
                        return new Color(0, 0.3f, 0.15f, 0.4f);
                    }
                case Style.MOVE:
                    {
                        return new Color(0, 0, 0.3f, 0.4f);
                    }
                case Style.SPAWN_PROP:
                    {
                        return new Color(0, 0.3f, 0.3f, 0.4f);
                    }
            }

            return new Color(1, 1, 1, 0.0f);
        }
    }
}
