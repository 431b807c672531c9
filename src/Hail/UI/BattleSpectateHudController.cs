/*
 * Battle HUD for spectating. As in the replay HUD, mana, loadout and ability-timer updates are
 * forwarded per side. Here the cards are not known in advance: each side HUD reveals them as AI
 * CARD_USED and ACTIVATE_SPECIAL events, or lists passed to UpdateCardsRevealed, name them. Init
 * wires the view controls with close and camera only, Start begins the intro sequence, and its
 * completion plays each side's loadout intro. OnDestroy resets the time scale and unregisters from
 * AI events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BELNEZA;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Simulation;
using PlayerTags = HailGame.PlayerTags;

namespace Hail.UI
{
public class BattleSpectateHudController : BattleHudController, IAIEventListener
{
    [SerializeField] private BattleSpectatePlayerHudController _PlayerHud = null;
    [SerializeField] private BattleSpectatePlayerHudController _OpponentHud = null;

    [SerializeField] private BattleHudViewControls _ViewControls = null;
	
    protected override string ANIM_HUD_HIDDEN { get { return "ScreenBattleHudReplayHidden"; } }

    public override void Init(Setup setup)
    {
        base.Init(setup);
        
        AIEventManager.Instance.RegisterForAllEvents(this);

        if (_PlayerHud != null)
        {
            // Each side's ability card from setup is passed so its HUD can set up or hide the
            // special slot.
            _PlayerHud.Init(PlayerTags.PLAYER, setup.PlayerInfo, setup.PlayerAbilityCard, setup);
        }

        if (_OpponentHud != null)
        {
            _OpponentHud.Init(PlayerTags.OPPONENT, setup.OpponentInfo, setup.OpponentAbilityCard, setup);
        }

        if (_ViewControls != null)
        {
		    BattleHudViewControls.Config controlsConfig = new BattleHudViewControls.Config();
		    controlsConfig.OnClose = OnClickQuit;
		    controlsConfig.OnChangeCamera = ChangeCamera;
		    // Null play and speed callbacks give the spectator view no pause or speed change, even
		    // though it uses the Replay view type.
		    controlsConfig.OnTogglePlay = null;
		    controlsConfig.OnChangeSpeed = null;

		    _ViewControls.Init(BattleHudViewControls.ViewType.Replay, controlsConfig);
        }
    }

	protected override void Start()
	{
		base.Start ();
        // The intro starts right after base startup; when it completes, OnIntroSequenceComplete
        // starts the staggered tray intros.
        PlayHudAnimation(BattleHudController.HUDAnimation.IntroSequence);
	}

    public override void UpdateMana(BattleHudManaBarController.UpdateConfig config)
    {
        base.UpdateMana(config);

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

    private void ChangeCamera()
    {
        HailGame.Instance.ChangeReplayCam();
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

    /// <summary>
    /// Each listed id is revealed at level 1; ids already revealed are ignored by the side HUD, so
    /// passing the same list again changes nothing.
    /// </summary>
    public void UpdateCardsRevealed(PlayerTags player, List<string> cardsUsed)
    {
        if (player == PlayerTags.PLAYER)
        {
            if (_PlayerHud != null)
            {
                for (int i = 0; i < cardsUsed.Count; i++)
                {
                    _PlayerHud.OnPlayerCardUsed(cardsUsed[i], 1);
                }
            }
        }
        else 
        {
            if (_OpponentHud != null)
            {
                for (int i = 0; i < cardsUsed.Count; i++)
                {
                    _OpponentHud.OnPlayerCardUsed(cardsUsed[i], 1);
                }
            }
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

	public void OnAIEvent(AIEvent e)
	{
        switch (e.EventType)
        {
			case AIEvent.AIEventTypes.CARD_USED:
				{
					AIConfig_UseCard config = (AIConfig_UseCard)e.Arg; 
					if (config != null) 
					{
						// The cost is looked up before the team split and spent from the display
						// energy of the team's slot whatever the side.
						int Cost = GamedataProvider.Gamedata.Cards.GetCardModelByID(config.CardId).Cost;

						// Team 0 reveals on the player HUD, any other team on the opponent HUD.
						if (config.Team == 0)
						{
							if (_PlayerHud != null)
							{
									// Level is fixed at 1 for revealed cards.
									_PlayerHud.OnPlayerCardUsed(config.CardId, 1);
							}
						}
						else
						{
							if (_OpponentHud != null)
							{
									_OpponentHud.OnPlayerCardUsed(config.CardId, 1);
							}
						}
						AISystem.Instance.SpendDisplayEnergy(AISystem.TeamToSlot(config.Team),Cost);
					}
				}
				break;

			case AIEvent.AIEventTypes.ACTIVATE_SPECIAL:
                if (e.Agent == null) {
                    break;
                }
				// A special is shown by passing the side's ability card id from setup; the side
				// HUD recognises ability ids and plays the special slot instead of filling a tray
				// slot.
				if (AISystem.SlotToTeam(e.Agent.Registers.Slot) == 0) {
				
					if (_PlayerHud != null)
					{
						_PlayerHud.OnPlayerCardUsed(_setupConfig.PlayerAbilityCard.GetID(), 1);
					}
				}
				else
				{
					if (_OpponentHud != null)
					{
						_OpponentHud.OnPlayerCardUsed(_setupConfig.OpponentAbilityCard.GetID(), 1);
					}
				}
				break;
        }
	}

    void OnDestroy()
    {
        // Restores normal time scale when the HUD is destroyed.
        Time.timeScale = 1;

        if (AIEventManager.Instance != null)
        {
			AIEventManager.Instance.UnRegisterForAllEvents(this);
        }
    }
}

}
