/*
 * Fills the panel shown for a locked main hub tab and answers whether a hub screen is locked. Both
 * paths first turn the screen into a feature id through GetFeatureIdForHubScreen. Init looks up
 * that feature's data and writes its localized title, description and unlock requirement.
 * IsScreenLocked asks the gamedata feature-unlock table about the same id.
 */
using BELNEZA.Keystone.Services;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Gamedata;
using UnityEngine;
using TMPro;

namespace Hail.UI
{
	public class MainHubTabLockedController : UIMonoBehaviour
	{
		// TEXT ELEMENTS
		[SerializeField] private TextMeshProUGUI _TitleText;
		[SerializeField] private TextMeshProUGUI _UnlockText;
		[SerializeField] private TextMeshProUGUI _DescriptionText;

		// --------------
		// INIT
		// --------------
		public void Init(MainHubController.HubScreens lockedScreen)
		{
			string featureId = GetFeatureIdForHubScreen(lockedScreen);
			// If no feature data is found for the id, Init leaves every text as it was.
			FeatureData feature = GamedataProvider.Gamedata.FeatureUnlock.GetFeatureDataForID(featureId);

			if (feature != null)
			{
				SetView(feature.TITLE_ID, feature.DESC_ID, (int)feature.Level, (int)feature.League);
			}
		}

		// --------------
		// UPDATE
		// --------------
		private void SetView(string title, string description, int level, int league)
		{
			if (_TitleText != null) { _TitleText.text = LocalizationProvider.Localize(title); }
			if (_DescriptionText != null) { _DescriptionText.text = LocalizationProvider.Localize(description); }

			if (_UnlockText != null)
			{
				// Level wins over league: a feature with level 3 and league 2 shows only the level
				// requirement. If both are zero or less, the unlock text is left unchanged.
				if (level > 0)
				{
					// The lock format gets one argument: the localized label, a space, then the
					// number, for example the level label followed by " 5".
					_UnlockText.text = string.Format(LocalizationProvider.Localize("ID_FEATURE_LOCK_FORMAT"), (LocalizationProvider.Localize("ID_FEATURE_LOCK_LEVEL") + " " + level));
				}
				else if (league > 0)
				{
					_UnlockText.text = string.Format(LocalizationProvider.Localize("ID_FEATURE_LOCK_FORMAT"), (LocalizationProvider.Localize("ID_FEATURE_LOCK_LEAGUE") + " " + league));
				}
			}
		}

		// --------------
		// STATIC METHODS
		// --------------
		public static bool IsScreenLocked(MainHubController.HubScreens hubscreen)
		{
			string featureId = GetFeatureIdForHubScreen(hubscreen);
			return ServiceLocator.Get<IGamedataProvider>().Gamedata.FeatureUnlock.IsLocked(featureId);
		}

		public static string GetFeatureIdForHubScreen(MainHubController.HubScreens screenType)
		{
			// Screens without a mapping return the empty string, which is passed to the feature
			// lookups as is.
			string result = string.Empty;
			switch (screenType)
			{
				case MainHubController.HubScreens.Chat: result = "GUILD"; break;
				case MainHubController.HubScreens.Rewards: result = "PRISM_SHOP"; break;
				case MainHubController.HubScreens.Rankings: result = "EVENT"; break;
				default: break;
			}

			return result;
		}
	}
}
