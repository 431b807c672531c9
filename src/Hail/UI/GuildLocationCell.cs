/*
 * Represents one row of the guild location list. It shows the localized name of a location entry
 * and, when tapped, passes that entry to the callback given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	public class GuildLocationCell : ScrollViewCell
	{
		[SerializeField] private TextMeshProUGUI _locationName = null;

		private Action<LocalizationData> _onClickLocation = null;
		private LocalizationData _location;

		#region Public Methods
		public void Init(LocalizationData locationData, Action<LocalizationData> onClickLocation)
		{
			_location = locationData;
			_onClickLocation = onClickLocation;

			if (_locationName != null)
			{
				// The entry's Text is used as a localization key.
				_locationName.text = LocalizationManager.Instance.Localize(locationData.Text);
			}
		}
		
		public LocalizationData GetLocation()
		{
			return _location;
		}

		public void OnClickLocation()
		{
			if (_onClickLocation != null)
			{
				_onClickLocation(_location);
			}
		}
		#endregion
	}
}
