/*
 * Links a player's client-side card list with the simulation's card loadout. The constructor
 * builds a CardData for every ability card and then every deck card, and matching AICardData lists
 * that it hands to AICardLoadout.Init. After that, the Tray and NextCard properties translate the
 * loadout's simulation cards back into entries of Cards by model ID. SpecialCard returns the first
 * card of the SPECIAL type. UseCard and LoadCard pass actions on to the loadout, so tray and
 * next-card state live only there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Hail.UI;


public class LoadoutController
{
	public HailPlayer Player { get; private set; }

	public BELNEZA.Simulation.AICardLoadout CardLoadout;

	public List<CardData> Cards { get; private set; }
	/// <summary>
	/// Sized by HailGame.MAX_TRAY_COUNT; a loadout tray longer than this would index past its end.
	/// </summary>
	private CardData[] _tray = new CardData[HailGame.MAX_TRAY_COUNT];

	public CardData[] Tray
	{
		get
		{
			// Refills one shared array on each read, so callers always get the same array with new
			// contents. For each slot the inner loop keeps the last card whose model ID matches,
			// and an empty slot becomes null.
			for (int i=0; i<CardLoadout.Tray.Length; i++)
			{
				for (int j=0; j<Cards.Count;j++)
				{
					if (CardLoadout.Tray[i] == null)
						_tray[i] = null;
					else if (CardLoadout.Tray[i].Model.ID == Cards[j].Model.ID)
						_tray[i] = Cards[j];
				}
			}

			return _tray;
		}
		private set
		{
			// Readonly property.
		}
	}

	public CardData NextCard
	{
		get
		{
			for (int j=0; j<Cards.Count; j++)
			{
				// Returns null when the loadout has no next card or no equipped card shares its
				// ID.
				if(CardLoadout.NextCard != null && Cards[j].Model.ID == CardLoadout.NextCard.Model.ID)
				{
					return Cards[j];
				}
			}
			return null;
		}
		private set
		{
            // Readonly property.
		}
	}
	
	public CardData SpecialCard
	{
		get
		{
			for(int i=0; i<Cards.Count; i++)
			{
				if(Cards[i].Model.CardType == GameplayCommon.CardTypes.SPECIAL)
				{
					return Cards[i];
				}
			}

			return null;
		}
		private set
		{
			// Readonly property.
		}
	}

	public LoadoutController(HailPlayer player, List<BELNEZA.Client.Model.UserCard> cards, List<BELNEZA.Client.Model.UserCard> abilityCards, bool randomize = true)
	{
		Player = player;
		Cards = new List<CardData>();

		CardLoadout = new BELNEZA.Simulation.AICardLoadout();

		List<BELNEZA.Simulation.AICardData> abilities = new List<BELNEZA.Simulation.AICardData>();

		// A null ability list is treated as empty.
		if(abilityCards == null)
			abilityCards = new List<BELNEZA.Client.Model.UserCard>(0);

		for (int i=0; i<abilityCards.Count; i++)
		{
			BELNEZA.Simulation.AICardModel card = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetCardModel(abilityCards[i].Model.ID);
			abilities.Add(new BELNEZA.Simulation.AICardData(card, abilityCards[i].Level,0));
			Cards.Add(new CardData(abilityCards[i].Model ,abilityCards[i].Level));
		}
		
		List<BELNEZA.Simulation.AICardData> deck = new List<BELNEZA.Simulation.AICardData>();
		for (int i=0; i<cards.Count; i++)
		{
			int level = cards[i].Level;

			// For overriding the card level
			CardModel model = BELNEZA.Client.GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(cards[i].ID);
			// Non-special cards take HailGame's override level for their rarity, and special cards
			// are forced to level 1. This override applies to the client CardData only.
			level = model.CardType != GameplayCommon.CardTypes.SPECIAL ? HailGame.Instance.GetOverrideLevelForRarity(level, cards[i].Model.Rarity) : 1;
			
			Cards.Add(new CardData(model, level));

			BELNEZA.Simulation.AICardModel card = BELNEZA.Simulation.AISystem.Instance.GameDataProvider.GetCardModel(cards[i].Model.ID);
			// The simulation copy receives the card's unmodified level, not the override computed
			// above.
			deck.Add(new BELNEZA.Simulation.AICardData( card, cards[i].Level, 0));
		}
		// The randomize flag is passed straight to the loadout.
		CardLoadout.Init(deck, abilities, randomize);

	}
	
	
	
	public void UseCard(CardData card)
	{
		CardLoadout.UseCard(card.Model.ID);
	}
	
	public void LoadCard()
	{
		// The card LoadCard returns becomes the new next card.
		CardLoadout.NextCard = CardLoadout.LoadCard(CardLoadout.Deck, CardLoadout.Tray, CardLoadout.NextCard);
	}

	/// <summary>
	/// Out-of-range indexes and empty slots give null.
	/// </summary>
	public CardData GetCardFromTray( int index )
	{
		if ( index < 0 || index >= CardLoadout.Tray.Length || CardLoadout.Tray[index] == null )
		{
            return null;
		}

		// Builds a new CardData from gamedata at the simulation level instead of returning the
		// matching entry from Cards.
		CardModel cardModel = BELNEZA.Client.GamedataManager.Instance.Gamedata.Cards.GetCardModelByID(CardLoadout.Tray[index].Model.ID);
		return new CardData(cardModel, CardLoadout.Tray[index].Level);
	}

	public List<CardData> GetCardsEquipped()
	{
		return Cards;
	}

	public CardData GetCardById( string id )
	{
		// Returns null whenever no player is set, even if a card with that ID exists.
		if (Player == null)
			return null;

		for( int i=0; i<Cards.Count; ++i )
		{
			if ( Cards[i].Model.ID.Equals(id) )
			{
				return Cards[i];
			}
		}
		
		return null;		
	}

}
