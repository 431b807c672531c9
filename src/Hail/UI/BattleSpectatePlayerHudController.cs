/*
 * Shows one side of a spectated battle, with a tray of eight slots created empty at Init and
 * filled in order as cards are first seen in use. OnPlayerCardUsed ignores ids already shown and
 * sends ability ids to the special slot. It also ignores tower and unknown ids, and places any
 * other new card in the first empty entry, then reveals the matching slot. _playerCards and
 * _trayCards share indices, so entry i is drawn by slot i. PlayLoadoutIntro plays the slot intros
 * one after another, 0.2 seconds apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BELNEZA;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;

namespace Hail.UI
{

public class BattleSpectatePlayerHudController : UIMonoBehaviour
{
    [SerializeField] private UserInfoController _PlayerInfo = null;
    [SerializeField] private BattleHudManaBarController _ManaBarController = null;
    [SerializeField] private BattleHudLoadoutAbilitySlot _SpecialCard = null;

    [SerializeField] private Transform _CardsContainer = null;
	
    private CardData _ability;
    private HailGame.PlayerTags _owner;
    private List<BattleSpectateCardSlotController> _trayCards = new List<BattleSpectateCardSlotController>();
    /// <summary>
    /// Eight entries, all null at start; this length also sets how many tray slots CreateCards
    /// builds.
    /// </summary>
    private CardData[] _playerCards = new CardData[8];

    public void Init(HailGame.PlayerTags player, UserInfoController.Config playerInfo, CardData abilityCard,
        BattleHudController.Setup setupConfig)
    {
        _owner = player;

        if (_PlayerInfo != null)
        {
            _PlayerInfo.Init(playerInfo);
        }
        
        if (_ManaBarController != null)
        {
            _ManaBarController.Init(player, setupConfig.StartMana, setupConfig.MaxMana, 
                setupConfig.ManaFillTime, this.TimeTick);
        }
        // Slots are created before the ability card is set; each starts with null data and so
        // shows the placeholder.
        CreateCards();

        _ability = abilityCard;
        InitSpecialAbilityCard();
    }

    /// <summary>
    /// Each call appends one slot per array entry to _trayCards and passes its index to the slot.
    /// </summary>
    public void CreateCards()
    {
        for (int i = 0; i < _playerCards.Length; i++)
        {
            BattleSpectateCardSlotController card = UIPrefabsManager.Load<BattleSpectateCardSlotController>(
                "Hail/Cards/SpectateCardSlot");
            card.transform.SetParent(_CardsContainer, false);
            card.Init(_playerCards[i], i);

            _trayCards.Add(card);
        }
    }

    /// <summary>
    /// With an ability card, the slot is set up with that card's cooldown and this side's owner tag
    /// and its input is disabled; without one, the slot is hidden.
    /// </summary>
    public void InitSpecialAbilityCard()
    {
        CardData _abilityCard = _ability;
        if (_SpecialCard != null)
        {
            if (_abilityCard != null)
            {
                _SpecialCard.Init(null, _abilityCard.Model.Cooldown, null, _owner);
                _SpecialCard.DisableInputFunctionality();
            }
            else
            {
                _SpecialCard.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tick callback given to the mana bar; there is nothing to update on a tick here.
    /// </summary>
    public void TimeTick()
    {

    }
    
    public void UpdateMana(BattleHudManaBarController.UpdateConfig config)
    {
        if (_ManaBarController != null)
        {
            _ManaBarController.UpdateManaBar(config);
        }
    }

    public void OnPlayerCardUsed(string id, int level)
    {
        // Ids already in the tray return at once, so each card fills at most one slot.
        if (!CardWasRevealed(id))
        {
            CardModel cardModel = GamedataProvider.Gamedata.Cards.GetCardModelByID(id);
            // Unknown, ability and tower ids never take a tray slot; an ability id instead shows
            // and plays the special card.
            if (cardModel == null || CardManager.IsAbility(id) || CardManager.IsTower(id))
            {
                if (CardManager.IsAbility(id))
                {
                    _SpecialCard.ShowCard(_ability);
                    _SpecialCard.PlayAbilityUsed();
                }
                return;
            }

            // Picks the first null entry; with slots 0 to 2 filled it gives 3. If all eight are
            // filled, index stays 0 and slot 0 is overwritten.
            int index = 0;
            for (int i = 0; i < _playerCards.Length; i++)
            {
                if (_playerCards[i] == null)
                {
                    index = i;
                    break;
                }
            }

            _playerCards[index] = new CardData(cardModel, level);

            RevealCard(index);
        }
    }

    /// <summary>
    /// Scans all eight entries, skipping empty ones, and compares stored card ids with the given
    /// id.
    /// </summary>
    private bool CardWasRevealed(string id)
    {
        bool result = false;
        for (int i = 0; i < _playerCards.Length; i++)
        {
            if (_playerCards[i] != null && _playerCards[i].GetID().Equals(id))
            {
                result = true;
            }
        }

        return result;
    }

    private void RevealCard(int slotIndex)
    {
        // An out-of-range index reveals nothing.
        if (slotIndex >= 0 && slotIndex < _trayCards.Count)
        {
            _trayCards[slotIndex].RevealCard(_playerCards[slotIndex]);
        }
    }

	/// <summary>
	/// Spectator trays change only through card reveals, so loadout updates have no effect here.
	/// </summary>
	public void UpdateLoadout()
	{
	}
	
	public virtual void DecreaseAbilityTimer(int ticks)
	{
		if (_SpecialCard != null)
		{
			_SpecialCard.DecreaseTimer(ticks);
		}		
	}

    public void PlayLoadoutIntro()
    {
        StartCoroutine(PlayIntroRoutine());
    }

    /// <summary>
    /// Slot i starts its intro about 0.2 * i seconds after the first; the wait uses scaled time, so
    /// it follows Time.timeScale.
    /// </summary>
    IEnumerator PlayIntroRoutine()
    {
        for (int i = 0; i < _trayCards.Count; i++)
        {
            _trayCards[i].PlayIntro();
            yield return new WaitForSeconds(0.2f);
        }
    }
}

}
