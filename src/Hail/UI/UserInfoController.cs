/*
 * Shows a nickname, guild and trophy count, either for another player through Init with a Config
 * or for the local user from the user and user-stat services. _ShowsOtherPlayer records which mode
 * was last set. ACCOUNT_UPDATED refreshes the display only in local mode, so another player's info
 * is not overwritten.
 */
using UnityEngine;
using TMPro;
using BELNEZA.Client;
using BELNEZA.Keystone.Services;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class UserInfoController : MonoBehaviour 
	{
		[SerializeField]
		private TextMeshProUGUI _Nickname;

		[SerializeField]
		private TextMeshProUGUI _Trophies;

		[SerializeField]
		private GuildInfoWidgetController _GuildInfo;

		/// <summary>
		/// False by default, so an account update before any call fills in the local user.
		/// </summary>
		private bool _ShowsOtherPlayer;
		
		private void OnEnable()
		{
			GameEventsManager.Instance.RegisterListener("ACCOUNT_UPDATED", OnAccountUpdated);
		}

		private void OnDisable()
		{
			GameEventsManager.Instance.UnregisterListener("ACCOUNT_UPDATED", OnAccountUpdated);
		}

		private void OnAccountUpdated()
		{
			if(!_ShowsOtherPlayer)
			{
				SetInfoForLocalUser();
			}
		}

		public void Init(Config config)
		{
			_ShowsOtherPlayer = true;
			SetInfo(config);

		}

		public void SetInfoForLocalUser()
		{
			_ShowsOtherPlayer = false;
			IUserProvider user = ServiceLocator.Get<IUserProvider>();
			IUserStatProvider userStat = ServiceLocator.Get<IUserStatProvider>();
			Config config = new Config();

			// Missing services leave the Config defaults in place: null strings and 0 trophies.
			if(user != null && user.User != null)
			{
				config.Nickname = ServiceLocator.Get<IUserProvider>().User.Nickname;
			}

			if(userStat != null && userStat.UserStat != null)
			{
				config.GuildName = ServiceLocator.Get<IUserStatProvider>().UserStat.GuildName;
				config.GuildIcon = ServiceLocator.Get<IUserStatProvider>().UserStat.GuildIcon;
				config.Trophies = (int)ServiceLocator.Get<IUserStatProvider>().UserStat.Trophies;
			}

			SetInfo(config);
		}
		
		private void SetInfo(Config config)
		{
			if(config == null)
			{
				return;
			}

			if(_Nickname != null)
			{
				// Each target text is optional and skipped when unassigned.
				_Nickname.text = BELNEZA.Client.Model.User.GetDisplayName(config.Nickname);
			}

			if(_GuildInfo != null)
			{
				_GuildInfo.Set(config.GuildName, config.GuildIcon);
			}

			if (_Trophies != null)
			{
				_Trophies.text = config.Trophies.ToString();
			}

		}
		
		/// <summary>
		/// Plain data carrier used by both modes.
		/// </summary>
		public class Config
		{
			public string Nickname;
			public string GuildName;
			public string GuildIcon;
			public int Trophies;
		}
	}

}
