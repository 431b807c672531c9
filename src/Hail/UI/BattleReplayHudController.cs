/*
 * Drives the battle HUD during replay playback by extending the base HUD. Mana, loadout,
 * card-queue and ability-timer updates are forwarded to one of two per-side player HUDs, chosen by
 * owner tag. AI events refresh a side's loadout and spend display energy when a card is used, and
 * play the special animation when a special is activated. Init must run first: it registers for AI
 * events, initializes both side HUDs and wires the view controls' close, camera, play/pause and
 * speed callbacks. Playback speed is shared state, and OnDestroy restores the time scale and
 * unregisters.
 */
using UnityEngine;
using UnityEngine.UI;

using BELNEZA;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;

using BELNEZA.Simulation;
using PlayerTags = HailGame.PlayerTags;

namespace Hail.UI
{
public class BattleReplayHudController : BattleHudController, IAIEventListener
{
    [SerializeField] private BattleReplayPlayerHudController _PlayerHud = null;
    [SerializeField] private BattleReplayPlayerHudController _OpponentHud = null;

    [SerializeField] private BattleHudViewControls _ViewControls = null;
    
    /// <summary>
    /// Handle returned when the speed loop sound starts, kept so PlayAudioForSpeed can stop that
    /// loop on the next change; speedStopId holds the matching stop cue, which is played once and
    /// then emptied.
    /// </summary>
    private int speedLoopId = 0;
    /// <summary>
    /// Last speed chosen in the controls, kept apart from Time.timeScale so that resuming after a
    /// pause (time scale 0) returns to this speed instead of 1.
    /// </summary>
    private float _currentTimeScale = 1f;
    private string speedStopId = string.Empty;
    
    protected override string ANIM_HUD_HIDDEN { get { return "ScreenBattleHudReplayHidden"; } }

    public override void Init(Setup setup)
    {
        base.Init(setup);
        
        // Registered here and unregistered in OnDestroy, so OnAIEvent receives events for the
        // whole life of this HUD once Init has run.
        AIEventManager.Instance.RegisterForAllEvents(this);

        if (_PlayerHud != null)
        {
            _PlayerHud.Init(PlayerTags.PLAYER, setup.PlayerInfo, setup);
        }

        if (_OpponentHud != null)
        {
            _OpponentHud.Init(PlayerTags.OPPONENT, setup.OpponentInfo, setup);
        }
        
        if (_ViewControls != null)
        {
		    // The play/pause toggle and the speed selector both end up setting Time.timeScale,
		    // through PauseGame and ChangeSpeed.
		    BattleHudViewControls.Config controlsConfig = new BattleHudViewControls.Config();
		    controlsConfig.OnClose = OnClickQuit;
		    controlsConfig.OnChangeCamera = ChangeCamera;
		    controlsConfig.OnTogglePlay = PauseGame;
		    controlsConfig.OnChangeSpeed = ChangeSpeed;

		    _ViewControls.Init(BattleHudViewControls.ViewType.Replay, controlsConfig);
        }
    }

    public override void UpdateMana(BattleHudManaBarController.UpdateConfig config)
    {
        base.UpdateMana(config);

        // Any owner other than PLAYER is routed to the opponent HUD; the same split is used by the
        // queue and ability-timer methods below.
        if (config.owner == PlayerTags.PLAYER)
        {
            if (_PlayerHud != null)
            {
                _PlayerHud.UpdateMana(config);
            }
        }
        else
        {
            if (_OpponentHud != null)
            {
                _OpponentHud.UpdateMana(config);
            }
        }
    }

	public override void UpdateLoadout()
	{
		base.UpdateLoadout();

        if (_PlayerHud != null)
        {
            _PlayerHud.UpdateLoadout();
        }

        if (_OpponentHud != null)
        {
            _OpponentHud.UpdateLoadout();
        }
	}

    public override void AddNextCardToLoadoutQueue(PlayerTags owner, CardData card, float cooldownSeconds)
    {
        base.AddNextCardToLoadoutQueue(owner, card, cooldownSeconds);

        if (owner == PlayerTags.PLAYER)
        {
            if (_PlayerHud != null)
            {
                _PlayerHud.AddNextCardToLoadoutQueue(card, cooldownSeconds);
            }
        }
        else
        {
            if (_OpponentHud != null)
            {
                _OpponentHud.AddNextCardToLoadoutQueue(card, cooldownSeconds);
            }
        }
    }

    private void ChangeCamera()
    {
        HailGame.Instance.ChangeReplayCam();
    }

    /// <summary>
    /// Pausing sets the time scale to 0 and also disables actor ticking; resuming restores the
    /// remembered speed. Example: speed 2 chosen, pause gives 0, play gives 2 again. The audio
    /// refresh runs while paused too, where it only stops the loop and plays the pending stop cue.
    /// </summary>
    private void PauseGame(bool isPlaying)
    {
        if (!isPlaying)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = _currentTimeScale;
        }
        PlayAudioForSpeed(_currentTimeScale);

        ActorManager.Instance.IsTickingDisabled = !isPlaying;
    }

    /// <summary>
    /// While paused only the remembered speed changes, so a new speed picked during a pause takes
    /// effect on resume.
    /// </summary>
    private void ChangeSpeed(float speed)
    {
        _currentTimeScale = speed;

        if (Time.timeScale != 0f)
        {
            Time.timeScale = speed;
        }

        PlayAudioForSpeed(speed);
    }

    protected override void OnIntroSequenceComplete()
    {
        base.OnIntroSequenceComplete();

        if (_PlayerHud != null)
        {
            _PlayerHud.PlayLoadoutIntro();
        }

        if (_OpponentHud != null)
        {
            _OpponentHud.PlayLoadoutIntro();
        }
    }

    public override void DecreaseAbilityTimer(PlayerTags player, int ticks)
    {
        base.DecreaseAbilityTimer(player, ticks);

        if (player == PlayerTags.PLAYER)
        {
            if (_PlayerHud != null)
            {
                _PlayerHud.DecreaseAbilityTimer(ticks);
            }
        }
        else
        {
            if (_OpponentHud != null)
            {
                _OpponentHud.DecreaseAbilityTimer(ticks);
            }
        }
    }

    /// <summary>
    /// The current loop is stopped and any pending stop cue played first, so switching from 2x to
    /// 3x plays the 2x stop cue, then the 3x start cue and the 3x loop. Nothing new starts when
    /// paused or at speed 1, and speeds other than 2 and 3 also start no sound.
    /// </summary>
    private void PlayAudioForSpeed(float speed)
    {
        AudioManager.Instance.StopFromId(speedLoopId);
        if (!string.IsNullOrEmpty(speedStopId))
        {
            AudioManager.Instance.PlayFromAudioBank(speedStopId);
            speedStopId = string.Empty;
        }

        // Paused: the loop has been stopped above and no new one is started.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (speed != 1f)
        {
            if (speed == 2f)
            {
                AudioManager.Instance.PlayFromAudioBank("ui_2x_start");
                speedLoopId = AudioManager.Instance.PlayFromAudioBank("ui_2x_loop");
                speedStopId = "ui_2x_stop";
            }
            if (speed == 3f)
            {
                AudioManager.Instance.PlayFromAudioBank("ui_3x_start");
                speedLoopId = AudioManager.Instance.PlayFromAudioBank("ui_3x_loop");
                speedStopId = "ui_3x_stop";
            }
        }
    }

    public void OnAIEvent(AIEvent e)
    {
        switch (e.EventType)
        {
			case AIEvent.AIEventTypes.CARD_USED:
				AIConfig_UseCard config = (AIConfig_UseCard)e.Arg; 
				// A null argument skips the event entirely, including the energy spend.
				if (config != null) 
				{
					// Cost is read from game data by card id and later spent from the display
					// energy of the slot mapped from the team.
					int Cost = GamedataProvider.Gamedata.Cards.GetCardModelByID(config.CardId).Cost;

					// Team 0 is the player side; any other team value updates the opponent HUD.
					if (config.Team == 0)
					{
						if (_PlayerHud != null)
                        {
                            _PlayerHud.UpdateLoadout();
                        }
					}
					else
					{
						if (_OpponentHud != null)
						{
							_OpponentHud.UpdateLoadout();
						}
					}
					AISystem.Instance.SpendDisplayEnergy(AISystem.TeamToSlot(config.Team),Cost);
				}
				break;

			case AIEvent.AIEventTypes.ACTIVATE_SPECIAL:
				if (e.Agent == null) {
					break;
				}
				// The acting agent's slot is mapped back to a team; team 0 plays the special
				// animation on the player HUD, anything else on the opponent's.
				if (AISystem.SlotToTeam(e.Agent.Registers.Slot) == 0) {
				
					if (_PlayerHud != null)
					{
						_PlayerHud.ActivateSpecial();
					}
				}
				else
				{
					if (_OpponentHud != null)
					{
						_OpponentHud.ActivateSpecial();
					}
				}
				break;
        }
    }

    void OnDestroy()
    {
        // Restores normal speed so a paused or sped-up replay does not leave the game at that time
        // scale once this HUD is gone.
        Time.timeScale = 1;

        // Unregistering is skipped when no event manager instance exists.
        if (AIEventManager.Instance != null)
        {
			AIEventManager.Instance.UnRegisterForAllEvents(this);
        }
    }
}

}
