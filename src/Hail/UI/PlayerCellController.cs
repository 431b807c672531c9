/*
 * Renders one guild member row from a GuildLeaderboard entry and handles its profile and spectate
 * buttons. Init fills each text field that is assigned and then sets the in-match icon. When guild
 * management is allowed, the row also listens for member match-status events and refreshes that
 * icon. The icon combines the entry's IsInMatch with ChatManager's cached per-member status, and a
 * failed spectate request writes false into that cache.
 */
using UI;
using UnityEngine;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Client;
using UnityEngine.UI;
using BELNEZA.Keystone.UI;
using BELNEZA.Events;

namespace Hail.UI
{
	public class PlayerCellController : UIMonoBehaviour
	{
		[SerializeField] private Text _PlayerName;
		[SerializeField] private TMPro.TextMeshProUGUI _Rank;
		[SerializeField] private TMPro.TextMeshProUGUI _PlayerGuildRank;
		[SerializeField] private TMPro.TextMeshProUGUI _DonatedCount;
		[SerializeField] private TMPro.TextMeshProUGUI _PlayerLevel;
		[SerializeField] private TMPro.TextMeshProUGUI _PlayerTrophies;
		[SerializeField] private GameObject _OnlineIcon;
		[SerializeField] private GameObject _InMatchIcon;

		private GuildLeaderboard _playerInfo;

		/// <summary>
		/// Also decides whether the match-status listener is registered, and is passed on to the
		/// profile popup.
		/// </summary>
		protected bool _allowGuildManagement;

		private void OnEnable()
		{
			if (_allowGuildManagement)
			{
				GameEventsManager.Instance.RegisterListener("ON_GUILD_MEMBER_MATCH_STATUS", UpdateMatchStatus);
			}
		}

		private void OnDisable()
		{
			if (_allowGuildManagement)
			{
				GameEventsManager.Instance.UnregisterListener("ON_GUILD_MEMBER_MATCH_STATUS", UpdateMatchStatus);
			}
		}

		public void Init(GuildLeaderboard playerInfo, bool allowGuildManagement = false)
		{
			_playerInfo = playerInfo;
			_allowGuildManagement = allowGuildManagement;
			// Unity may have run OnEnable while the flag was still false, so it is called again
			// here once the flag is known.
			OnEnable();

			if (_PlayerName != null)
			{
				_PlayerName.text = User.GetDisplayName(_playerInfo.Id);
			}

			if (_OnlineIcon != null)
			{
				_OnlineIcon.SetActive(_playerInfo.IsOnline);
			}

			if (_Rank != null)
			{
				_Rank.text = _playerInfo.Position.ToString();
			}

			if (_PlayerGuildRank != null)
			{
				_PlayerGuildRank.text = GuildsHelper.GetLocalizedGuildUserStatus(_playerInfo.GuildStatus);
			}

			if (_DonatedCount != null)
			{
				_DonatedCount.text = _playerInfo.WeeklyDonations.ToString();
			}

			if (_PlayerLevel != null)
			{
				_PlayerLevel.text = _playerInfo.Level.ToString();
			}

			if (_PlayerTrophies != null)
			{
				_PlayerTrophies.text = _playerInfo.Trophies.ToString();
			}

			UpdateMatchStatus();
		}

		public void OnClickPlayer()
		{
			PlayerInfoController popup = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);
			if (popup != null)
			{
				// The last argument hides the guild button in the popup.
				popup.Init(_playerInfo.Id, _allowGuildManagement, false);
			}
		}

		public void OnClickSpectate()
		{
			WindowsManager.ShowLoading(LoadingViewType.SERVER);

			ClientManager.Instance.SpectateService.SpectateMatch(_playerInfo.Id, delegate (ResponseError err, SpectateMatchResponse res)
			{
				WindowsManager.HideLoading(LoadingViewType.SERVER);
				if (err != null)
				{
					// On failure, an existing cache entry is set to false and the icon is hidden,
					// so later UpdateMatchStatus calls keep it hidden.
					if(ChatManager.Instance.MembersMatchStatus.ContainsKey(_playerInfo.Id))
					{
						ChatManager.Instance.MembersMatchStatus[_playerInfo.Id] = false;
						_InMatchIcon.SetActive(false);
					}

					return;
				}

				HailMode.HailData data = HailMode.BuildDataFromResponse(res);

				MainHubController mainhub = WindowsManager.GetLayerComponent<MainHubController>(UILayer.SCREEN);
				if (mainhub != null)
				{
					data.HubScreen = mainhub.GetCurrentTabType();
				}

				ClientManager.Instance.HailPVPService.StartTimestamp = res.StartTimestamp; // For reconnects to same match.
				GameModeManager.Instance.SetMode(GameModeManager.GameModeType.HailMode, data);
			});
		}

		private void UpdateMatchStatus()
		{
			if(_InMatchIcon != null)
			{
				bool userInMatchStatus = false;
				// A cached false wins over IsInMatch, while a cached true or IsInMatch shows the
				// icon. For example, IsInMatch true with cache false hides it, IsInMatch false
				// with cache true shows it, and with no cache entry IsInMatch alone decides.
				if(ChatManager.Instance.MembersMatchStatus.ContainsKey(_playerInfo.Id))
				{
					userInMatchStatus = ChatManager.Instance.MembersMatchStatus[_playerInfo.Id];
					if(!userInMatchStatus){
						_InMatchIcon.SetActive(false);
						return; // Redundancy for cleaning the cache on the client and waiting for end game socket event.
					}
				}
				

				_InMatchIcon.SetActive(_playerInfo.IsInMatch || userInMatchStatus);
			}
		}
	}
}
