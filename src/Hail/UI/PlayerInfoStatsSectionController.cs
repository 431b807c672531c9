/*
 * Builds six name/value stat rows under this object from a user profile. The first row comes from
 * the prefab loader and is cloned with Instantiate for the other five, and each clone is
 * re-initialized with its own label and value. Each call appends six rows and removes none.
 */
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Service;
using BELNEZA.Client.Model;
using UnityEngine;

namespace Hail.UI
{
	public class PlayerInfoStatsSectionController : UIMonoBehaviour
	{
		private Transform _container { get { return transform; } }

		public void Init(UserProfileResponse userProfile)
		{
			NameValueViewController cell = UIPrefabsManager.Load<NameValueViewController>("Hail/2.0_MainHub/Guilds/PlayerInfoStatCell");
			cell.transform.SetParent(_container, false);
			cell.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_TOTAL_WINS"), userProfile.UserPVP.TotalWins);

			// Stays empty when the profile has no favourite card id or the id matches no card
			// model.
			string favCardName = string.Empty;
			if (!string.IsNullOrEmpty(userProfile.FavoriteCardId))
			{
				CardModel cm = GamedataProvider.Gamedata.Cards.GetCardModelByID(userProfile.FavoriteCardId);
				if (cm != null)
				{
					favCardName = cm.GetLocalizedName();
				}
			}
			NameValueViewController favCard = GameObject.Instantiate(cell, _container, false);
			favCard.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_FAVOURITE_CARD"), favCardName);
			NameValueViewController threeStarWins = GameObject.Instantiate(cell, _container, false);
			threeStarWins.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_3_STARS"), (int)userProfile.Stat.TotalThreeStarWins);
			NameValueViewController cardsFound = GameObject.Instantiate(cell, _container, false);
			// Shown as collected over total, such as 42/120, counting the viewed profile's cards
			// against the full collection.
			cardsFound.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_CARDS_FOUND"), CardManager.Instance.GetCollectedCountForCollection(userProfile.Cards) + "/" + CardManager.Instance.GetTotalCardCollectionCount());
			NameValueViewController highestTrophies = GameObject.Instantiate(cell, _container, false);
			highestTrophies.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_HIGHEST_TROPHIES"), userProfile.UserPVP.HighestTrophies);
			NameValueViewController totalDonations = GameObject.Instantiate(cell, _container, false);
			totalDonations.Init(LocalizationProvider.Localize("ID_PLAYER_STATS_TOTAL_DONATIONS"), (int)userProfile.Stat.Donations);
		}
	}
}
