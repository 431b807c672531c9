/*
 * On Start, writes the user's league through a localized format string and the trophy count into
 * two texts. Both come from the user stat provider in the service locator, and nothing is written
 * if that provider is missing.
 */
using BELNEZA.Keystone;
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using TMPro;
using UI;
using UnityEngine;

namespace Hail.UI
{
	public class PlayerLeagueInfoController : UIMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _LeagueText;
		[SerializeField] private TextMeshProUGUI _TrophiesText;

		private void Start()
		{
			IUserStatProvider userStatProvider = ServiceLocator.Get<IUserStatProvider>();
			if (userStatProvider != null)
			{
				TMProExtension.Text(_LeagueText, string.Format(LocalizationProvider.Localize("ID_GLOBAL_LEAGUE_FORMAT"), userStatProvider.UserStat.League));
				TMProExtension.Text(_TrophiesText, userStatProvider.UserStat.Trophies.ToString());
			}
		}
	}
}
