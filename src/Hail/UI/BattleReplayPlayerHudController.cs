/*
 * Shows one side of the battle in a replay: Init sets up the player info panel, the mana bar and
 * the loadout tray. The mana bar calls TimeTick back, so the tray's card states follow the bar's
 * current mana. The remaining methods forward loadout, card-queue, special and timer updates from
 * the parent replay HUD, each skipped when its target component is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using BELNEZA.Client;

namespace Hail.UI
{
public class BattleReplayPlayerHudController : MonoBehaviour
{
    [SerializeField] private UserInfoController _PlayerInfo = null;
    [SerializeField] private BattleHudManaBarController _ManaBarController = null;
	[SerializeField] private BattleHudLoadoutController _LoadoutController = null;

    public void Init(HailGame.PlayerTags player, UserInfoController.Config playerInfo, BattleHudController.Setup setupConfig)
    {
        if (_PlayerInfo != null)
        {
            _PlayerInfo.Init(playerInfo);
        }
        
        if (_ManaBarController != null)
        {
            // TimeTick is passed as the mana bar's tick callback, which links the bar's mana to
            // the tray.
            _ManaBarController.Init(player, setupConfig.StartMana, setupConfig.MaxMana, 
                setupConfig.ManaFillTime, this.TimeTick);
        }

		if (_LoadoutController != null)
        {
            // The tray is sized from setup; its completion callback feeds it the starting mana so
            // card states are correct before the first mana tick.
            _LoadoutController.Init(player, null, setupConfig.LoadoutTraySize, null, () => 
            {
                _LoadoutController.OnManaUpdate(setupConfig.StartMana);
            }, false);
            // Ability card input is switched off because in a replay it only displays what
            // happened.
            _LoadoutController.AbilityCard.DisableInputFunctionality();
		}
    }

    /// <summary>
    /// Hands the mana bar's current value to the tray so it can update card affordability.
    /// </summary>
    public void TimeTick()
    {
        if (_LoadoutController != null)
        {
            _LoadoutController.OnManaUpdate(_ManaBarController.currentMana);
        }
    }

    public void UpdateMana(BattleHudManaBarController.UpdateConfig config)
    {
        if (_ManaBarController != null)
        {
            _ManaBarController.UpdateManaBar(config);
        }
    }	

	public void ActivateSpecial()
	{
		if (_LoadoutController != null && _LoadoutController.AbilityCard)
		{
			_LoadoutController.AbilityCard.PlayAbilityUsed();
		}
	}

	public void UpdateLoadout()
	{
		if (_LoadoutController != null)
		{
			_LoadoutController.OnLoadoutUpdate();
		}
	}

	public void AddNextCardToLoadoutQueue(CardData card, float cooldownSeconds)
	{
		if (_LoadoutController != null)
		{
			_LoadoutController.AddNextCardToQueue(card, cooldownSeconds);
		}
	}

		
	public virtual void DecreaseAbilityTimer(int ticks)
	{
		if (_LoadoutController != null && _LoadoutController.AbilityCard != null)
		{
			_LoadoutController.AbilityCard.DecreaseTimer(ticks);
		}		
	}

    public void PlayLoadoutIntro()
    {
        if (_LoadoutController != null)
        {
        _LoadoutController.PlayIntro();
        }
    }	
}

}
