/*
 * Popup that shows another player's profile and, when allowed, kick, promote and demote controls.
 * Init requests the profile by id. On success RefreshView fills user info, buttons and stat
 * sections in turn; on error the window closes. Each refresh method returns early while no profile
 * is stored. Button actions confirm through an Alert, call the guild service with the profile's
 * nickname and close the window on success.
 */
using System;
using System.Collections.Generic;
using UI;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Hail.UI
{
	public class PlayerInfoController : WindowController
	{
		[SerializeField] private Text _PlayerName;
		[SerializeField] private TMPro.TextMeshProUGUI _PlayerCode;

		[SerializeField] private Image _GuildIcon;
		[SerializeField] private Text _GuildName;

		[SerializeField] private TMPro.TextMeshProUGUI _GuildRank;
		[SerializeField] private TMPro.TextMeshProUGUI _Trophies;

		[SerializeField] private Image _LeagueIcon;
		[SerializeField] private TMPro.TextMeshProUGUI _LeagueName;

		[SerializeField] private TMPro.TextMeshProUGUI _PlayerLevel;

		[SerializeField] private PlayerInfoStatsSectionController _PlayerStatsSection;
		[SerializeField] private PlayerDeckDisplayController _PlayerDeckSection;
		[SerializeField] private StatsDisplayController _TowerStatsSection;

		[SerializeField] private ButtonBaseController _GuildButton;
		[SerializeField] private ButtonBaseController _KickButton;
		[SerializeField] private ButtonBaseController _DemoteButton;
		[SerializeField] private ButtonBaseController _PromoteButton;

		private UserProfileResponse _profile;

		/// <summary>
		/// Set by Init before the request, and read by RefreshButtons once the profile arrives.
		/// </summary>
		private bool _showGuildManagementControls = false;
		private bool _showClanButton;

		public void Init(string playerId, bool showGuildManagementControls = false, bool showClanButton = true)
		{
			if (_GuildIcon != null)
			{
				// Hidden until the profile arrives; SetGuildInfo shows it again.
				_GuildIcon.gameObject.SetActive(false);
			}

			_showGuildManagementControls = showGuildManagementControls;
			_showClanButton = showClanButton;

			ClientManager.Instance.UserService.GetUserProfile(playerId, delegate (ResponseError err, UserProfileResponse res)
			{
				if(err != null)
				{
					Close();
					return;
				}

				_profile = res;
				// The view is filled only inside this callback, after the server answers.
				RefreshView();
			});
		}

		private void RefreshView()
		{
			if (_profile == null)
				return;

			RefreshUserInfo();
			RefreshButtons();
			RefreshStatArea();
		}

		private void RefreshUserInfo()
		{
			if (_profile == null)
				return;

			// A nickname such as "Name#1234" gives "Name" and "#1234". Any other number of parts
			// leaves both texts unchanged.
			var nicknameAndCode = _profile.User.Nickname.Split('#');
			if (nicknameAndCode.Length == 2)
			{
				_PlayerName.text = nicknameAndCode[0];
				_PlayerCode.text = "#" + nicknameAndCode[1];
			}

			SetGuildInfo(_profile.Stat.GuildName, _profile.Stat.GuildIcon);

			if (string.IsNullOrEmpty(_profile.Stat.GuildId))
			{
				_GuildRank.text = string.Empty;
			}
			else
			{
				_GuildRank.text = GuildsHelper.GetLocalizedGuildUserStatus(_profile.Stat.GuildUserStatus);
			}

			if(_PlayerLevel != null)
			{
				_PlayerLevel.text = _profile.Stat.Level.ToString();
			}
			_Trophies.text = _profile.Stat.Trophies.ToString();

			_LeagueName.text = string.Format(LocalizationProvider.Localize("ID_GLOBAL_LEAGUE_FORMAT"), _profile.Stat.League);
			// The league number is used as an index into the league data; the icon changes only
			// when a league is found there.
			var league = GamedataProvider.Gamedata.PvpLeaguesData.GetLeagueByIndex((int)_profile.Stat.League);
			if(league != null)
			{
				_LeagueIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leagues/" + league.Id);
			}
		}

		/// <summary>
		/// An empty guild name shows the localized no-guild text and the none icon. Otherwise the
		/// icon loads by id, with the default sprite as fallback.
		/// </summary>
		public void SetGuildInfo(string guildName, string guildIcon)
		{
			if (_GuildIcon != null)
			{
				_GuildIcon.gameObject.SetActive(true);
			}

			if (string.IsNullOrEmpty(guildName))
			{
				if(_GuildName != null)
				{
					_GuildName.text = LocalizationProvider.Localize("ID_STAT_NO_GUILD");
				}

				if (_GuildIcon != null)
				{
					_GuildIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_none");
				}
			}
			else
			{
				if (_GuildName != null)
				{
					_GuildName.text = guildName;
				}

				if (_GuildIcon != null)
				{
					Sprite icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/" + guildIcon);
					if (icon == null)
					{
						icon = UIPrefabsManager.LoadSprite("Hail/CommonIcons/GuildIcons/guild_icon_default");
					}

					_GuildIcon.sprite = icon;
				}
			}
		}

		private void RefreshStatArea()
		{
			if (_profile == null)
				return;

			if(_PlayerStatsSection != null)
			{
				_PlayerStatsSection.Init(_profile);
			}

			if (_PlayerDeckSection != null)
			{
				_PlayerDeckSection.Init(_profile.Deck, _profile.Cards, (int)_profile.Stat.Level);
			}

			if(_TowerStatsSection != null)
			{
				// Tower stats come from the local CardManager's equipped towers, not from the
				// fetched profile.
				List<UserCard> towers = CardManager.Instance.GetEquippedTowers();
				UserCard tower = towers[0]; // We take only the first currently

				if (tower != null)
				{
					if (_TowerStatsSection != null)
					{
						_TowerStatsSection.SetStats(tower.Model, tower.Level, StatInfoUtility.StatsDisplayType.ALL, false, false, false, "Hail/3.0_DeckManagement/CardInfoStatWidget");
					}
				}
			}
		}

		private void RefreshButtons()
		{
			if (_profile == null)
				return;

			// Button choice: with no guild, all four buttons are hidden. Without management
			// controls, showClanButton picks between all hidden and only the guild button. With
			// management controls, SetInGuildTaButtons decides.
			if (string.IsNullOrEmpty(_profile.Stat.GuildId))
			{
				SetNoGuildButtons();
				return;
			}

			if (!_showGuildManagementControls)
			{
				if (!_showClanButton)
				{
					SetNoGuildButtons();
				}
				else
				{
					SetDefaultButtons();
				}
			}
			else
			{
				SetInGuildTaButtons();
			}
		}

		private void SetNoGuildButtons()
		{
			_GuildButton.gameObject.SetActive(false);
			_KickButton.gameObject.SetActive(false);
			_PromoteButton.gameObject.SetActive(false);
			_DemoteButton.gameObject.SetActive(false);
		}

		private void SetDefaultButtons()
		{
			_GuildButton.gameObject.SetActive(true);
			_KickButton.gameObject.SetActive(false);
			_PromoteButton.gameObject.SetActive(false);
			_DemoteButton.gameObject.SetActive(false);
		}

		private void SetInGuildTaButtons()
		{
			_GuildButton.gameObject.SetActive(false);

			// All three controls need the target to be in the viewer's own guild, with the
			// viewer's status number lower than the target's, so the viewer outranks them.
			if (_profile.Stat.GuildId.Equals(ClientManager.Instance.UserStat.GuildId))
			{
				if (ClientManager.Instance.UserStat._guildUserStatus < _profile.Stat._guildUserStatus)
				{
					_KickButton.gameObject.SetActive(true);

					// Promote shows for ranks from MEMBER up to below LEADER (a lower number is a
					// higher rank).
					if (_profile.Stat._guildUserStatus <= (int)GuildUserStatus.MEMBER &&
						_profile.Stat._guildUserStatus > (int)GuildUserStatus.LEADER)
					{
						_PromoteButton.gameObject.SetActive(true);
					}

					// Demote needs a status number below ELDER's, that is, a rank above elder.
					if (_profile.Stat._guildUserStatus < (int)GuildUserStatus.ELDER)
					{
						_DemoteButton.gameObject.SetActive(true);
					}
				}
			}
		}

		public void OnClickGuild()
		{
			OpenGuildInfoPopup();
		}

		public void OpenGuildInfoPopup()
		{
			// Needs a loaded profile with a guild. The popup opens only after the guild info
			// request succeeds, and the loading view is hidden either way.
			if (_profile == null || string.IsNullOrEmpty(_profile.Stat.GuildId))
				return;

			WindowsManager.ShowLoading(LoadingViewType.SERVER);

			ClientManager.Instance.GuildService.GetGuildInfo(_profile.Stat.GuildId, delegate (ResponseError err, GuildInfoResponse guildInfo)
			{
				WindowsManager.HideLoading(LoadingViewType.SERVER);

				if (err == null)
				{
					GuildInfoPopupController guildInfoPopup = WindowsManager.Open<GuildInfoPopupController>("Hail/2.0_MainHub/Guilds/6.6_GuildInfo", UILayer.POPUP);
					if (guildInfoPopup != null)
					{
						guildInfoPopup.Init(guildInfo.Guild);
					}
				}
			});
		}

		public void OnClickKick()
		{
			Action confirmAction = () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER);

				// On error the loading view hides and the window stays open; on success the window
				// closes. Demote and promote follow the same pattern.
				ClientManager.Instance.GuildService.KickUser(_profile.User.Nickname, delegate (ResponseError err, ChatMessage msg)
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					if (err != null)
					{
						return;
					}

					Close();
				});
			};

			// The confirm action is paired with the single Confirm button label.
			Alert.Show(new Alert.Config()
			{
				Title = "Kick Player",
				Message = "Are you sure you want to kick this player?",
				UILayer = UILayer.POPUP,
				ButtonInfo = new List<string>() { "Confirm" },
				WindowActions = new List<Action>() { confirmAction },
			});
		}

		public void OnClickDemote()
		{
			Action confirmAction = () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER);

				ClientManager.Instance.GuildService.DemoteUser(_profile.User.Nickname, delegate (ResponseError err)
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					if (err != null)
					{
						return;
					}

					Close();
				});
			};

			Alert.Show(new Alert.Config()
			{
				Title = "Demote Player",
				Message = "Are you sure you want to demote this player?",
				UILayer = UILayer.POPUP,
				ButtonInfo = new List<string>() { "Confirm" },
				WindowActions = new List<Action>() { confirmAction },
			});
		}

		public void OnClickPromote()
		{
			Action confirmAction = () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER);

				ClientManager.Instance.GuildService.PromoteUser(_profile.User.Nickname, delegate (ResponseError err)
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					if (err != null)
					{
						return;
					}

					Close();
				});
			};

			Alert.Show(new Alert.Config()
			{
				Title = "Promote Player",
				Message = "Are you sure you want to promote this player?",
				UILayer = UILayer.POPUP,
				ButtonInfo = new List<string>() { "Confirm" },
				WindowActions = new List<Action>() { confirmAction },
			});
		}
	}
}
