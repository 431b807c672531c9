/*
 * Binds one simulated AIAgent to its Unity GameObject. Init reads the agent's registers to set
 * team render layers, a health bar, an aggro indicator and an FX tracker, and subscribes the actor
 * to AI events. Each frame, Update either glides the transform toward the agent's grid cell or
 * turns a cannon part toward the current target. OnAIEvent turns simulation events into animator
 * parameters, audio and the _attacking and Moving flags, which UpdateActor reads to decide which
 * way to face. Spawn drops and scale pulses run as components, tweens or coroutines, and the scale
 * pulses are timed in simulation ticks.
 */
using System.Collections;
using System.Collections.Generic;
using Hail.UI;
using static HailGame;
using BELNEZA.Client;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

public class HailActor : MonoBehaviour, IAIEventListener
{
    //Comps
    public AIAgent Agent { get; private set; }
    /// <summary>
    /// Created in Init only when MoveType is below 3 and stays null otherwise; UpdateHealthBar and
    /// ShouldUpdateHealth check for that.
    /// </summary>
    Hail.UI.HealthBarBaseController _bar;
    /// <summary>
    /// Added only for team-1 actors whose MoveType is not 3, so every use of it is guarded by a
    /// null test.
    /// </summary>
    HailAgro _hailAgro;
    public Texture HealthBar;

    Vector3 _target;
    /// <summary>
    /// World-space point the actor glides toward, rebuilt from the agent's grid cell each frame and
    /// on MOVE events.
    /// </summary>
    Vector3 _movePosition;

    public Vector3 MovePosition
    {
        get { return _movePosition; }
    }

    public HailAnimator AnimControl { get; private set; }
    public HailKeyframeAnimator KeyframeAnimator { get; private set; }
    public HailFXStateTracker HailFXStateTracker { get; private set; }
    Animator _animator;
    /// <summary>
    /// Last move-to cell taken from a MOVE event; -1 until the first one arrives.
    /// </summary>
    int _lastX = -1;
    int _lastY = -1;
    float _prevHealth;
    bool deployed;
    /// <summary>
    /// Drop height and speed handed to QuickLerp when SpawnLerp drops a moving unit into place.
    /// </summary>
    float _dropHeight = 3;
    float _dropSpeed = 0.13f;
    HailKeyframeAnimator _kf;
    public Hail.UI.HealthBarBaseController HealthBarController
    {
        get { return _bar; }
    }

    public bool Active { get; private set; }
    public bool Moving { get; private set; }

    /// <summary>
    /// Set by ATTACK and CHARGE_HIT and cleared by IDLE, ATTACK_END, ATTACK_COMPLETE and MOVE. It
    /// switches UpdateActor between facing along the move direction and facing the target.
    /// </summary>
    private bool _attacking;

    /// <summary>
    /// Ring buffer of the ten latest facing samples. Their average drives rotation, so a single odd
    /// sample only nudges the heading.
    /// </summary>
    private Vector3[] _avgDirections = new Vector3[10];
    private int _avgDirIndex;

    /// <summary>
    /// World-unit lift above the actor where callouts anchor; the mana offset is added after
    /// conversion to UI space.
    /// </summary>
    private float _WorldUnitUIYOffset = 4f;
    private float _ManaUsedYOffset = 1f;

    private Transform _transform;
    /// <summary>
    /// Part that UpdateBuilding turns toward the target; while it is null no turret rotation
    /// happens.
    /// </summary>
    private GameObject _cannonBase;

    public void Awake()
    {
        AnimControl = GetComponent<HailAnimator>();
        KeyframeAnimator = GetComponent<HailKeyframeAnimator>();
        _animator = GetComponent<Animator>();
        // Reads the same HailKeyframeAnimator component that KeyframeAnimator holds.
        _kf = GetComponent<HailKeyframeAnimator>();
        _transform = GetComponent<Transform>();
    }

    /// <summary>
    /// Every renderer under g is visited, inactive ones included. Renderers on particle objects are
    /// skipped for layer and team tint. If g has a HailActor, that actor's Agent must already be
    /// assigned, because its Objective register is read here.
    /// </summary>
    public static void InitializeActorRenderer(GameObject g, int team, HailAnimator anim = null)
    {
        Renderer[] renderers = g.GetComponentsInChildren<Renderer>(true);
        string layerName = "Character";
        int modelLayer = LayerMask.NameToLayer(layerName);

        for (int i = 0; i < renderers.Length; i++)
        {
            // This runs before the particle checks, so StartHidden disables particle renderers as
            // well.
            if (anim != null)
            {
                if (anim.StartHidden)
                {
                    renderers[i].enabled = false;
                }
            }

            Renderer r = renderers[i];
            if (r.gameObject.GetComponent<ParticleSystem>() != null)
            {
                continue;
            }
            if (r.GetType() == typeof(ParticleRenderer))
            {
                continue;
            }

            r.gameObject.layer = modelLayer;
            MaterialOverrideMixer.SetTeam(r, team);
        }
        HailActor actor = g.GetComponent<HailActor>();
        if (actor != null)
        {
            // When a non-objective actor spawns while the FX system is off, it is hidden with the
            // same layer mapping that ToggleRenders(false) uses.
            if (actor.Agent.Registers.Objective <= 0 && !FXManager.Instance.FXSystemEnabled)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i].gameObject.layer == LayerMask.NameToLayer("Character"))
                    {
                        renderers[i].gameObject.layer = LayerMask.NameToLayer("DoNotRenderCharacter");
                    }
                    else
                    {
                        renderers[i].gameObject.layer = LayerMask.NameToLayer("DoNotRender");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Awake must have run first, because AnimControl is needed for the cannon override and for
    /// hidden start.
    /// </summary>
    public void Init(AIAgent agent)
    {
        Agent = agent;

        // Only MoveType 0 searches for a turret: "cannonbase" first, then "cannonpivot" as a
        // fallback.
        if (Agent.Registers.Data.MoveType == 0)
        {
            _cannonBase = BELNEZA.Keystone.Utils.FindGameObject("cannonbase", this.gameObject, false, false);
            if (_cannonBase == null)
            {
                _cannonBase = BELNEZA.Keystone.Utils.FindGameObject("cannonpivot", this.gameObject, false, false);
            }
        }

        int onTop = AISystem.SlotToTeam(agent.Registers.Slot);
        Agent = agent;

        if (AnimControl != null)
        {
            AnimControl.Init(this);

            // For any MoveType, an active RotateObjectOnTarget replaces the turret found by name.
            if (AnimControl.RotateObjectOnTarget != null && AnimControl.RotateObjectOnTarget.activeInHierarchy)
            {
                _cannonBase = AnimControl.RotateObjectOnTarget;
            }
        }

        InitializeActorRenderer(this.gameObject, onTop, AnimControl);
        AIEventManager.Instance.RegisterAgentEvents(agent, this);
        // Seeds the glide target with the spawn position so the first frames do not pull the actor
        // elsewhere.
        _movePosition = this.transform.position;

        if (Agent.Registers.Data.MoveType < 3)
        {
            var initHp = Agent.Registers.Data.Health;
            var initShield = Agent.Registers.Data.Shield;
            _bar = BattleHudManager.Instance.AddHealthBar(this, initHp, initShield, (PlayerTags)AISystem.SlotToTeam(agent.Registers.Slot));
        }
        if (onTop == 1 && Agent.Registers.Data.MoveType != 3)
        {
            _hailAgro = this.gameObject.AddComponent<HailAgro>();
        }

        HailFXStateTracker = this.gameObject.AddComponent<HailFXStateTracker>();
        HailFXStateTracker.Setup(onTop);

        // Objective actors get the indicator lowered from the default 0.1 to -0.2.
        if (_hailAgro && agent.Registers.Objective > 0)
        {
            _hailAgro.SetOffset(-.2f);
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Does nothing for actors without an aggro component. Otherwise it shows the indicator and
    /// plays the HIT effect for the actor's own team.
    /// </summary>
    public void StartAgro()
    {
        if (_hailAgro)
        {
            _hailAgro.StartAgro();
            var onTop = AISystem.SlotToTeam(Agent.Registers.Slot);
            HailFXStateTracker.Play(HailFXStateTracker.FXStateType.HIT, onTop);
        }
    }

    public void StartHighlight()
    {
        if (HailFXStateTracker)
        {
            // HIGHLIGHT is always played with team 0, whatever team the actor is on.
            HailFXStateTracker.Play(HailFXStateTracker.FXStateType.HIGHLIGHT, 0);
        }
    }

    /// <summary>
    /// Hiding sends Character to DoNotRenderCharacter and every other layer to DoNotRender. Showing
    /// reverses only those two layers, so a renderer that started on a custom layer comes back on
    /// Default, not on its first layer.
    /// </summary>
    public void ToggleRenders(bool show)
    {
        Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in renderers)
        {
            if (show)
            {
                if (r.gameObject.layer == LayerMask.NameToLayer("DoNotRenderCharacter"))
                {
                    r.gameObject.layer = LayerMask.NameToLayer("Character");
                }
                else if (r.gameObject.layer == LayerMask.NameToLayer("DoNotRender"))
                {
                    r.gameObject.layer = LayerMask.NameToLayer("Default");
                }
            }
            else
            {
                if (r.gameObject.layer == LayerMask.NameToLayer("Character"))
                {
                    r.gameObject.layer = LayerMask.NameToLayer("DoNotRenderCharacter");
                }
                else
                {
                    r.gameObject.layer = LayerMask.NameToLayer("DoNotRender");
                }
            }
        }
    }

    /// <summary>
    /// Teleports to the agent's current cell and keeps the present height, skipping the smoothing
    /// that UpdateActor applies.
    /// </summary>
    public void UpdateActorPositionImmediate()
    {
        var pos = new IntVector2(Agent.Registers.PosX, Agent.Registers.PosY);
        HailGame.PositionToWorld(pos, out _movePosition);
        _movePosition.y = transform.position.y;
        transform.position = _movePosition;
    }

    /// <summary>
    /// Tracks a live target at up to 800 degrees per second and otherwise eases back to the actor's
    /// own rotation at 40. With dt = 0.02 that is 16 degrees per frame against 0.8.
    /// </summary>
    private void UpdateBuilding(float dt)
    {
        if (_cannonBase != null)
        {
            HailActor targetActor = ActorManager.Instance.GetActor(Agent.Registers.TargetID);
            if (targetActor != null)
            {
                var direction = targetActor.transform.position - _transform.position;
                direction = new Vector3(direction.x, this.transform.position.y, direction.z);
                var rotation = Quaternion.LookRotation(direction, Vector3.up);
                _cannonBase.transform.rotation = Quaternion.RotateTowards(_cannonBase.transform.rotation, rotation, dt * 800);
            }
            else
            {
                _cannonBase.transform.rotation = Quaternion.RotateTowards(_cannonBase.transform.rotation, _transform.rotation, dt * 40);
            }
        }
    }

    /// <summary>
    /// Returns early until Init has supplied an agent with registers and data, so Update may run
    /// before Init harmlessly.
    /// </summary>
    public void UpdateActor(float dt)
    {
        if (Agent == null || Agent.Registers == null || Agent.Registers.Data == null)
        {
            return;
        }

        // Objective actors and actors with MoveType 0 or below never translate; they only aim
        // their turret.
        if (Agent.Registers.Objective > 0 || Agent.Registers.Data.MoveType <= 0)
        {
            UpdateBuilding(dt);
        }
        else
        {
            IntVector2 loc = new IntVector2(Agent.Registers.PosX, Agent.Registers.PosY);
            HailGame.PositionToWorld(loc, out _movePosition);
            _movePosition.y = _transform.position.y;

            // Each frame covers a fraction of the remaining gap equal to dt times CurrentGridSpeed
            // times 0.2. With speed 5 and dt 0.02, that is 2 percent of the gap, so motion slows
            // as the actor nears the cell.
            Vector3 dirToDestination = _movePosition - _transform.position;
            Vector3 modifiedMoveStep = dirToDestination;
            this._transform.position += (dt * modifiedMoveStep * (float)Agent.Registers.CurrentGridSpeed * 0.2f);

            // The index moves before this frame's write, so the new sample replaces the oldest
            // slot.
            _avgDirIndex++;
            if (_avgDirIndex >= _avgDirections.Length)
            {
                _avgDirIndex = 0;
            }

            // All ten slots are summed, unused zero slots included, and divided by a literal 10.
            // Only the direction of the result matters to LookRotation.
            Vector3 avgDirection = Vector3.zero;
            for (int i = 0; i < _avgDirections.Length; i++)
            {
                avgDirection += _avgDirections[i];
            }
            avgDirection /= 10;

            if (!_attacking)
            {
                // The sample written here feeds the next frame's average, so turning trails the
                // move registers by a frame.
                if (avgDirection.sqrMagnitude > 0 && Moving)
                {
                    var moveScaled = new Vector3(Agent.Registers.MoveX, transform.position.y, Agent.Registers.MoveY);
                    _avgDirections[_avgDirIndex] = moveScaled;
                    var rotate = Quaternion.LookRotation(avgDirection, Vector3.up);
                    _transform.rotation = Quaternion.RotateTowards(_transform.rotation, rotate, dt * 200);
                }
                else
                {
                    // When the actor is idle, its current forward fills the buffer, so the average
                    // settles on the present heading and turning stops.
                    _avgDirections[_avgDirIndex] = _transform.forward;
                }
            }
            else
            {
                // While attacking, the vector to the target is sampled, and turning is faster.
                // Turning is skipped while KnockbackCount is nonzero. If the target is gone,
                // nothing is written that frame.
                HailActor targetActor = ActorManager.Instance.GetActor(Agent.Registers.TargetID);
                if (targetActor != null)
                {
                    Vector3 dirCopy;
                    dirCopy = targetActor._transform.position - _transform.position;
                    dirCopy = new Vector3(dirCopy.x, _transform.position.y, dirCopy.z);
                    _avgDirections[_avgDirIndex] = dirCopy;

                    if (avgDirection.sqrMagnitude > 0 && Agent.Registers.KnockbackCount == 0)
                    {
                        var rotate = Quaternion.LookRotation(avgDirection, Vector3.up);
                        _transform.rotation = Quaternion.RotateTowards(_transform.rotation, rotate, dt * 800);
                    }
                }
            }
        }
    }

    public void UpdateTicks(float dt)
    {
    }

    /// <summary>
    /// Drives movement once per rendered frame with the frame's delta time.
    /// </summary>
    public void Update()
    {
        UpdateActor(Time.deltaTime);
    }

    private void Rotate()
    {
    }

    private void Move()
    {
    }

    /// <summary>
    /// Plays footstep audio only while an AI system exists and reports that it should tick.
    /// </summary>
    public void Playfootstep()
    {
        if (AISystem.Instance != null && AISystem.Instance.ShouldTick)
        {
            AudioManager.Instance.PlayMovementAudio(Agent.DataID);
        }
    }

    /// <summary>
    /// AnimControl is preferred; the keyframe animator is stopped only when no HailAnimator is
    /// present.
    /// </summary>
    public void FreezeAnimation()
    {
        if (AnimControl != null)
        {
            AnimControl.FreezeAnimation();
        }
        else if (KeyframeAnimator != null)
        {
            KeyframeAnimator.Stop();
        }
    }

    public void ApplyScaleConfig(HailAnimator.ScaleUnitConfig config)
    {
        if (config == null)
        {
            return;
        }

        // Converts seconds to simulation ticks. For example, if MILISECONDS_PER_TICK were 50, 0.5
        // s would become 10 ticks. DurationFrames is divided by 33 with integer division, so 100
        // becomes 3.
        var enter = (int)(config.ScaleEnterDuration * 1000 / AISystem.MILISECONDS_PER_TICK);
        var exit = (int)(config.ScaleExitDuration * 1000 / AISystem.MILISECONDS_PER_TICK);
        var duration = config.DurationFrames / 33;

        this.StartCoroutine(ScaleRoutine(config.ScaleUnitsVector, duration, enter, exit));
    }

    /// <summary>
    /// Three phases counted in simulation ticks: grow to scale over enter ticks, hold for duration,
    /// then shrink to Vector3.one over exit ticks. The enter and exit ticks are carved out of
    /// duration.
    /// </summary>
    IEnumerator ScaleRoutine(Vector3 scale, int duration, int enter, int exit)
    {
        duration -= enter;
        duration -= exit;
        // An overrun is split between both ramps. For duration 4, enter 5 and exit 3, the overrun
        // is -4 and halves to -2, giving enter 3 and exit 1. The hold loop is then skipped because
        // the negative duration is never reached.
        if (duration < 0)
        {
            //rebalance
            duration /= 2;
            enter += duration;
            exit += duration;
        }

        var startFrame = AISystem.Instance.TotalTicks; //reset frame
        var frame = startFrame;
        var enterIncrement = scale - transform.localScale;

        if (enter > 0)
        {
            enterIncrement /= (float)enter;
            while (AISystem.Instance.TotalTicks - startFrame < enter)
            {
                yield return null;

                // At most one increment is applied per rendered frame, and only after the tick
                // counter has moved on. When several ticks pass in one frame, the snap below
                // absorbs the shortfall.
                if (AISystem.Instance.TotalTicks > frame)
                {
                    this.transform.localScale += enterIncrement;
                    frame = AISystem.Instance.TotalTicks; //advace faremss
                }
            }
        }

        transform.localScale = scale;

        startFrame = AISystem.Instance.TotalTicks; //reset frame
        frame = startFrame;
        while (AISystem.Instance.TotalTicks - startFrame < duration)
        {
            yield return null;
        }

        startFrame = AISystem.Instance.TotalTicks; //reset frame
        frame = startFrame;
        // Computed after the snap, so the shrink always starts from the exact target scale.
        var exitIncrement = Vector3.one - transform.localScale;

        if (exit > 0)
        {
            exitIncrement /= (float)exit;
            while (AISystem.Instance.TotalTicks - startFrame < exit)
            {
                yield return null;

                if (AISystem.Instance.TotalTicks > frame)
                {
                    this.transform.localScale += exitIncrement;
                    frame = AISystem.Instance.TotalTicks; //advace faremss
                }
            }
        }

        transform.localScale = Vector3.one;

        yield return null;
    }

    /// <summary>
    /// MoveType 1 and 2 units get a QuickLerp drop whose landing callback plays spawn audio, posts
    /// LAND and punches the scale. Other move types only play spawn audio, straight away. hasSummon
    /// is true when the card's first SummonCount entry is above 1.
    /// </summary>
    public void SpawnLerp()
    {
        var pos = Agent.Registers.GetPosition();
        Vector3 dest;
        HailGame.PositionToWorld(pos, out dest);
        dest.y = this.transform.position.y;

        if (Agent.Registers.Data.MoveType == 1 || Agent.Registers.Data.MoveType == 2)
        {
            int summonCount = GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(Agent.Registers.Data.CardID).SummonCount[0];
            bool hasSummon = (summonCount > 1) ? true : false;
            var lerp = this.gameObject.AddComponent<QuickLerp>();
            lerp.Initialize(dest, _dropSpeed, _dropHeight, hasSummon, () =>
            {
                AudioManager.Instance.PlaySpawnAudio(Agent.DataID);

                AIEventManager.Instance.Post(new AIEvent(Agent, AIEvent.AIEventTypes.LAND, null));

                var originalScale = this.gameObject.transform.localScale;
                var landExpand = new Vector3(originalScale.x + .3f, originalScale.y + .2f, originalScale.z + .1f);
                float t = .5f;
                var tween = LeanTween.scale(this.gameObject, landExpand, t);
                // If LeanTween gives no tween, the scale reset is skipped as well.
                if (tween == null)
                {
                    return;
                }
                tween.setEase(LeanTweenType.punch);
                // The punch runs for t seconds, and ResetScale then forces the scale to
                // Vector3.one rather than back to originalScale.
                StartCoroutine(ResetScale(t));
            });
        }
        else
        {
            AudioManager.Instance.PlaySpawnAudio(Agent.DataID);
        }
    }

    IEnumerator ResetScale(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Destroying the aggro component also removes its indicator from the canvas through that
    /// component's OnDestroy.
    /// </summary>
    public void Kill()
    {
        if (ActorManager.Instance != null)
        {
            ActorManager.Instance.RemoveActor(Agent);
        }
        if (_hailAgro)
        {
            Destroy(_hailAgro);
        }
        Active = false;
        // Unity's overloaded equality makes this false once the object has already been destroyed.
        if (this != null && this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Only direct children are switched; deeper descendants follow through their parents' active
    /// state.
    /// </summary>
    public void ToggleChildren(bool toggle)
    {
        int numOfTopLayerObject = transform.childCount;
        for (int i = 0; i < numOfTopLayerObject; i++)
        {
            Transform child = transform.GetChild(i);
            if (child == null)
            {
                continue;
            }

            child.gameObject.SetActive(toggle);
        }
    }

    public void UpdateHealthBar(int shield, int health)
    {
        if (_bar != null && _bar.gameObject != null)
        {
            _bar.OnHpUpdate(shield, health);
        }
    }

    /// <summary>
    /// True when the register shield or health differs from what the bar shows; always false when
    /// there is no bar.
    /// </summary>
    public bool ShouldUpdateHealth()
    {
        if (_bar != null)
        {
            return Agent.Registers.Shield != _bar.CurrentShield || Agent.Registers.Health != _bar.CurrentHP;
        }
        return false;
    }

    /// <summary>
    /// Integer percentage, truncated toward zero: 37 of 120 gives 3700 / 120 = 30. Data.Health must
    /// be nonzero.
    /// </summary>
    public int GetHealthPercentageInteger()
    {
        return (Agent.Registers.Health * 100) / Agent.Registers.Data.Health;
    }

    public void OnAIEvent(AIEvent e)
    {
        // Events for other agents are ignored, so one registration per actor cannot react to
        // another unit's events.
        if (e == null || e.Agent != Agent)
        {
            return;
        }

        switch (e.EventType)
        {
            case AIEvent.AIEventTypes.MANA_GENERATION:
                // The callout is anchored a world offset above the actor, converted to a UI rect,
                // then lifted again in UI units.
                var uiPos = WindowsManager.SuperCamToUIRect(GetUnitUIPosition(this.transform.position));
                uiPos.y += _ManaUsedYOffset;
                GlobalCalloutsController.ShowCallout(e.Arg.ToString(), uiPos, "Hail/1.0_Battle/Callouts/ManaUsed", null);
                break;
            case AIEvent.AIEventTypes.SELF_PROJECTILE:
                _bar.OnHpUpdate(0f, 0f);
                break;
            case AIEvent.AIEventTypes.IDLE:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("loop", false);
                    // The "stop" trigger fires only when an attack was in progress, so a plain
                    // idle does not interrupt other states.
                    if (_attacking)
                    {
                        _attacking = false;
                        AnimControl.Anim.SetTrigger("stop");
                    }
                }
                break;
            case AIEvent.AIEventTypes.ATTACK_END:
            case AIEvent.AIEventTypes.ATTACK_COMPLETE:
                _attacking = false;
                break;
            case AIEvent.AIEventTypes.CHARGE_HIT:
            case AIEvent.AIEventTypes.ATTACK:
                _attacking = true;
                Moving = false;
                break;
            case AIEvent.AIEventTypes.DEATH:
                // MoveType 3 actors die without death audio.
                if (e.Agent.Registers.Data.MoveType != 3)
                {
                    AudioManager.Instance.PlayDeathAudio(e.Agent.DataID);
                }
                break;
            case AIEvent.AIEventTypes.JUMP_START:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("jump", true);
                }
                break;
            case AIEvent.AIEventTypes.JUMP_END:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("jump", false);
                }
                break;
            case AIEvent.AIEventTypes.STUN_START:
                Moving = false;
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("stun", true);
                    AnimControl.StopAllMoves();
                }
                else if (KeyframeAnimator != null)
                {
                    KeyframeAnimator.PlayState(HailKeyframeAnimator.KeyframeState.IDLE);
                }
                break;
            case AIEvent.AIEventTypes.STUN_END:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("stun", false);
                }
                break;
            case AIEvent.AIEventTypes.CHARGE_START:
                Moving = true;
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("charge", true);
                }
                else if (KeyframeAnimator != null)
                {
                    KeyframeAnimator.PlayState(HailKeyframeAnimator.KeyframeState.IDLE);
                }
                break;
            case AIEvent.AIEventTypes.CHARGE_END:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetBool("charge", false);
                }
                break;
            case AIEvent.AIEventTypes.HEALTH_UPDATED:
                _bar.OnHpUpdate(Agent.Registers.Shield, Agent.Registers.Health);
                break;
            // Records the destination cell and resumes animation at normal speed. UpdateActor
            // rebuilds _movePosition with the correct height on the next frame.
            case AIEvent.AIEventTypes.MOVE:
                Moving = true;
                _attacking = false;
                var moveTo = Agent.Registers.GetMoveToPosition();
                _lastX = moveTo.X;
                _lastY = moveTo.Y;
                HailGame.PositionToWorld(_lastX, _lastY, out _movePosition);
                if (_animator != null)
                {
                    _animator.speed = 1.0f;
                }
                else if (_kf != null)
                {
                    _kf.PlayState(HailKeyframeAnimator.KeyframeState.RUN);
                }
                break;
            case AIEvent.AIEventTypes.SPAWN:
                deployed = true;
                if (_kf != null)
                {
                    _kf.PlayState(HailKeyframeAnimator.KeyframeState.RUN);
                }
                break;
            case AIEvent.AIEventTypes.CANCEL_ATTACK:
                if (AnimControl.Anim != null)
                {
                    AnimControl.StopAllMoves();
                }
                break;
            case AIEvent.AIEventTypes.AWAKE:
                if (AnimControl.Anim != null)
                {
                    AnimControl.Anim.SetTrigger("awake");
                    AnimControl.Anim.SetBool("awake_idle", true);
                    AnimControl.Anim.ResetTrigger("stun");
                }
                break;
        }
    }

    private Vector3 GetUnitUIPosition(Vector3 position)
    {
        return new Vector3(position.x, position.y + _WorldUnitUIYOffset, position.z);
    }
}
