/*
 * Defines the contract that every card kind implements, and ICardType tells ability cards from
 * companion cards. Implementations expose identity, localized text, level, rarity, mana cost,
 * power, affinity, and unlocked, new and hidden flags. They also give asset paths for the card's
 * visuals and upgrade figures computed for a given target level. LevelUp and LevelUpAll take a
 * callback that accepts a ResponseError, while UpdateInfo and RemoveNewNotification return
 * nothing.
 */
using BELNEZA.Client.Gamedata;
using System.Collections.Generic;
using static OZ.GameplayCommon;
using System;

namespace UI
{
	/// <summary>
	/// Methods available for all the different types of cards.
	/// </summary>
	public interface ICard
	{
		string Id();

		string LocalizedName();

		string LocalizedDescription();

		string Class();

		int Level();

		int Rarity();

		int ManaCost();

		int Power();

		string TargetType();

		AffinityTypes AffinityType();

		int GetPowerForNextLevel();

		int GetPowerForPreviousLevel();

		int GetRequiredDuplicatesForRarity(int targetLevel);

		int Accumulated();

		int MaxLevel();

		bool IsUnlocked();

		bool IsNew();

		bool IsHidden();

		ICardType GetCardType();

		string IconPath();

		string CardFramePath();

		string CardRingPath();

		string ButtonFramePath();

		string PowerIconPath();

		int PowerInlineIconPath();

		void RemoveNewNotification();

		int UpgradeEssenceCost(int targetLevel);

		int UpgradeXpReceived(int targetLevel);

		List<PropertyData> GetRelativePropertyData();

		void LevelUp(Action<BELNEZA.Client.ResponseError> callback);

		void LevelUpAll(Action<BELNEZA.Client.ResponseError> callback);

		void UpdateInfo();
	}

	public enum ICardType
	{
		ABILITY,
		COMPANION
	}
}
