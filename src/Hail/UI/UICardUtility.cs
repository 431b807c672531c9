/*
 * Maps a rarity or a card type to its localization key and returns the text from the
 * ILocalizationProvider found through the service locator. In both methods a value without a case
 * logs an error, and the lookup still runs with an empty key.
 */
using UnityEngine;
using UI;

namespace Hail.UI
{
	public class UICardUtility : MonoBehaviour 
	{
		public static string GetLocalizedRarity(GameplayCommon.RarityTypes rarity)
		{
			var key = string.Empty;
			switch(rarity)
			{
			case GameplayCommon.RarityTypes.Common:
				key = "ID_RARITY_COMMON";
				break;
			case GameplayCommon.RarityTypes.Rare:
				key = "ID_RARITY_RARE";
				break;
			case GameplayCommon.RarityTypes.Epic:
				key = "ID_RARITY_EPIC";
				break;
			case GameplayCommon.RarityTypes.Legendary:
				key = "ID_RARITY_LEGENDARY";
				break;
			default:
				Debug.LogError("Unknown rarity type: " + rarity);
				break;
			}

			return BELNEZA.Keystone.Services.ServiceLocator.Get<BELNEZA.Keystone.Services.ILocalizationProvider>().Localize(key);
		}

		public static string GetLocalizedCardType(GameplayCommon.CardTypes cardType)
		{
			var key = string.Empty;
			switch(cardType)
			{
			case GameplayCommon.CardTypes.TROOP:
				key = "ID_CARD_TYPE_TROOP";
				break;
			case GameplayCommon.CardTypes.BUILDING:
				key = "ID_CARD_TYPE_BUILDING";
				break;
			case GameplayCommon.CardTypes.SPELL:
				key = "ID_CARD_TYPE_SPELL";
				break;
			// Card types without a case here, TOWER and SPECIAL among them, log an error and
			// localize the empty key.
			default:
				Debug.LogError("Unknown card type: " + cardType);
				break;
			}

			return BELNEZA.Keystone.Services.ServiceLocator.Get<BELNEZA.Keystone.Services.ILocalizationProvider>().Localize(key);
		}
	}
}
