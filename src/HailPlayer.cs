/*
 * Holds one side of a battle: its owner tag, slot, mana controller, loadout and clamped score.
 * Init wires these together and then preloads, for each equipped card's first unit, the character
 * prefab, its move and effect assets and its audio. It does the same for any units that unit
 * spawns. Ready becomes true once Init finishes.
 */
using BELNEZA.Client.Model;
using UnityEngine;
using System.Collections.Generic;
using System;
using BELNEZA.Client.Gamedata;
using BELNEZA.Simulation;
using BELNEZA.FTE;
using Hail;
using BELNEZA.Keystone;
using BELNEZA;

public class HailPlayer : MonoBehaviour
{
	public HailGame.PlayerTags Owner { get; private set; }

	public ManaController ManaControl { get; private set; }
	public LoadoutController Loadout { get; private set; }

	private int _score = 0;
	/// <summary>
	/// Kept between 0 and 3: setting 5 stores 3 and setting -1 stores 0.
	/// </summary>
	public SafeInt Score 
	{ 
		get{ return _score; } 
		set { _score = Mathf.Clamp(value, 0, 3); }
	} 

	public int Objective;

	/// <summary>
	/// False until Init has finished preloading, even if some cards were skipped as invalid.
	/// </summary>
	public bool Ready { get; private set; }

	private List<UserCard> _cards = new List<UserCard>();

	public int Slot { get; private set; }

	public void Init (HailGame.PlayerTags owner, int playerSlot, List<UserCard> cards, 
		List<UserCard> abilityCards, bool randomizeHand = true)
	{
		Owner = owner;
		_cards = cards;

		// The mana controller is added and initialized before the loadout is built.
		ManaControl = gameObject.AddComponent<ManaController>();
		Slot = playerSlot;

		ManaControl.Init(this);
		Loadout = new LoadoutController(this, cards, abilityCards, randomizeHand);

		List<CardData> equippedCards = Loadout.GetCardsEquipped();
		for ( int i = 0; i < equippedCards.Count; i++ )
		{
			// The checks run in order, so Units[0] is read only when the list is non-empty. A card
			// failing any check is logged and gets no preloading, but the player still becomes
			// Ready.
			if (equippedCards[i].Units.Count <= 0 || equippedCards[i].Units[0] == null || equippedCards[i].Units[0].Model == null || equippedCards[i].Units[0].Model.Character == null)
			{
				AIDebug.LogError("invalid unit: " + equippedCards[i].Model.ID + "\n");
			}
			else
			{
				string characterID = equippedCards[i].Units[0].Model.Character;
				// The main unit's prefab name comes from ActorManager, while secondary units use
				// the fixed prefix below.
				string prefabName = ActorManager.GetPrefabFromCharacter(equippedCards[i].Units[0].Model);

				AudioManager.Instance.RegisterSpawnAudio( characterID );
				AudioManager.Instance.RegisterDeathAudio( characterID );
				AudioManager.Instance.RegisterMovementAudio( characterID );
				PreloadCharacter(prefabName);

				PreloadSecondaryPrefabs(equippedCards[i].Units[0].Data );
            }
		}

		Ready = true;
    }

    /// <summary>
    /// Merges the unit IDs spawned on spawn, on death and otherwise, in that order and without
    /// repeats. For example ["a"], ["a","b"] and ["b"] give ["a","b"]. It registers audio and
    /// preloads a prefab for each ID, and null data gives an empty list.
    /// </summary>
    List<string> PreloadSecondaryPrefabs(AgentData data)
    {
        List<string> secondaryPersonaIDs = new List<string>();
        string basePath = "pf_chr_";
        if (data != null)
        {
            List<string> secondaryPersonaOnSpawn = data.SpawnOnSpawnUnitID;
            for (int i = 0; i < secondaryPersonaOnSpawn.Count; i++)
            {
                if (!secondaryPersonaIDs.Contains(secondaryPersonaOnSpawn[i]))
                {
                    secondaryPersonaIDs.Add(secondaryPersonaOnSpawn[i]);
                }
            }

            List<string> secondaryPersonaOnDeath = data.SpawnOnDeathUnitID;
            for (int i = 0; i < secondaryPersonaOnDeath.Count; i++)
            {
                if (!secondaryPersonaIDs.Contains(secondaryPersonaOnDeath[i]))
                {
                    secondaryPersonaIDs.Add(secondaryPersonaOnDeath[i]);
                }
            }

            List<string> secondaryPersonaOthers = data.SpawnUnitID;
            for (int i = 0; i < secondaryPersonaOthers.Count; i++)
            {
                if (!secondaryPersonaIDs.Contains(secondaryPersonaOthers[i]))
                {
                    secondaryPersonaIDs.Add(secondaryPersonaOthers[i]);
                }
            }
        }

        for (int i = 0; i < secondaryPersonaIDs.Count; i++)
        {
            AudioManager.Instance.RegisterSpawnAudio(secondaryPersonaIDs[i]);
            AudioManager.Instance.RegisterDeathAudio(secondaryPersonaIDs[i]);
            AudioManager.Instance.RegisterMovementAudio(secondaryPersonaIDs[i]);
            PreloadCharacter(basePath + secondaryPersonaIDs[i]);
        }

        return secondaryPersonaIDs;
    }

    /// <summary>
    /// Loads the prefab into temporary asset storage, then preloads each non-null move prefab and
    /// the effect of each responder that has PlayEC set. If the prefab or its HailAnimator is
    /// missing, nothing further is loaded.
    /// </summary>
    public void PreloadCharacter(string id)
    {
        //Load Prefab prospective and preload it's FX assets
        GameObject prefabToLoad = AssetManager.Instance.LoadAsset("Characters_Bundle/" + id + ".prefab", AssetManager.AssetStorage.TEMPORARY) as GameObject;
        if (prefabToLoad != null)
        {
            HailAnimator hailAnimator = prefabToLoad.GetComponent<HailAnimator>();
            if (hailAnimator != null)
            {
                for (int i = 0; i < hailAnimator.AnimMoveSets.Count; i++)
                {
                    GameObject movePrefab = hailAnimator.AnimMoveSets[i].MovePrefab;
                    if (movePrefab != null)
                    {
                        FXManager.Instance.PreloadMove(movePrefab.name, AssetManager.AssetStorage.TEMPORARY);
                    }
                }

                for (int i = 0; i < hailAnimator.EventResponders.Count; i++)
                {
                    HailAnimator.AIEventResponder responder = hailAnimator.EventResponders[i];

                    if (responder.PlayEC)
                    {
                        GameObject ecPrefab = hailAnimator.EventResponders[i].EC;
                        if (ecPrefab != null)
                        {
                            FXManager.Instance.PreloadFX(ecPrefab.name, AssetManager.AssetStorage.TEMPORARY);
                        }
                    }
                }
            }

        }
    }


	public void StartManaEscalation()
	{
		// ManaControl exists only after Init, so this must not be called before Init.
		ManaControl.StartEscalation();
	}
}
