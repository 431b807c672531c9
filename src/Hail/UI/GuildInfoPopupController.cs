/*
 * Shows one guild's details and member list in a popup, with join, leave and settings actions for
 * the local player. Init hands the guild to the embedded GuildInfoGroupController and requests the
 * guild leaderboard. The response fills the member list that the scroll view reads through the
 * delegate methods, updates the guild's member count, and broadcasts ON_GUILD_XP_UPDATE so the
 * info group redraws. Server calls are throttled by _shouldCallServer: each request clears it, and
 * it is set again every 60 seconds by a timer coroutine or by the ON_GUILD_SHOULD_CALL_SERVER
 * event, which also refreshes at once.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;

namespace Hail.UI
{
	public class GuildInfoPopupController : WindowController, SimpleScrollView.ISimpleScrollViewDelegate
	{
		[SerializeField] private SimpleScrollView _MembersScrollView = null;
		[SerializeField] private ButtonBaseController _JoinButton = null;
		[SerializeField] private ButtonBaseController _LeaveButton = null;
		[SerializeField] private ButtonBaseController _SettingsButton = null;
		[SerializeField] private GuildInfoGroupController _GuildInfoGroup = null;
		[SerializeField] private bool _AllowGuildManagement = false;

		private Guild _guild = null;
		/// <summary>
		/// Holds the member rows from the latest leaderboard response; it starts empty, so
		/// CellCount returns 0 before any reply.
		/// </summary>
		private List<GuildLeaderboard> _members = new List<GuildLeaderboard>();
		private GuildLeaderboardResponse _leaderboardRes;

		private float _callFrequencySeconds = 60f;
		private WaitForSeconds _oneSecond = new WaitForSeconds(1);
		private bool _shouldCallServer = true;

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			_MembersScrollView.Delegate = this;
 
			if (_JoinButton != null)
			{
				// The join button is shown only when the player has no guild id, and the settings
				// button only for a leader or co-leader; both are decided once, here.
				if(ClientManager.Instance != null && string.IsNullOrEmpty(ClientManager.Instance.UserStat.GuildId))
				{
					_JoinButton.gameObject.SetActive(true);
				}				
				else
				{
					_JoinButton.gameObject.SetActive(false);
				}
			}

			if (_SettingsButton != null)
			{
				if(ClientManager.Instance != null && (ClientManager.Instance.UserStat.GuildUserStatus == GuildUserStatus.LEADER || ClientManager.Instance.UserStat.GuildUserStatus == GuildUserStatus.CO_LEADER))
				{
					_SettingsButton.gameObject.SetActive(true);					
				}
				else
				{
					_SettingsButton.gameObject.SetActive(false);
				}
			}

			GameEventsManager.Instance.RegisterListener("ON_GUILD_SHOULD_CALL_SERVER", OnGuildShouldCallServer);
		}

		private void OnDestroy()
		{
			GameEventsManager.Instance.UnregisterListener("ON_GUILD_SHOULD_CALL_SERVER", OnGuildShouldCallServer);
		}

		private void OnEnable()
		{
			if(_guild != null)
			{
				RefreshGuildMembersInfo();
			}

			StopCoroutine(TimerRoutine());
			StartCoroutine(TimerRoutine());
		}

		private void OnDisable()
		{
			StopCoroutine(TimerRoutine());
		}
		#endregion

		#region Public Methods
		public void Init(Guild guild)
		{
			_guild = guild;

			_GuildInfoGroup.Init(_guild);

			// Must come after the _guild assignment, since the refresh reads _guild.ID.
			RefreshGuildMembersInfo();

			if(_JoinButton != null && _guild != null)
			{
				// A player below the guild's trophy minimum gets a disabled-looking button that
				// stays interactable, so a tap still reaches OnClickJoin, which shows the
				// requirements callout.
				if(ClientManager.Instance.UserStat.Trophies < _guild.MinPoints)
				{
					_JoinButton.SetState(ButtonState.DISABLED, true);
					_JoinButton.Interactable = true;
				}
			}
		}

		public void OnClickJoin()
		{
			// A player already in a guild cannot join another; the trophy and capacity checks then
			// run locally before any request is sent.
			if(ClientManager.Instance == null || !(string.IsNullOrEmpty(ClientManager.Instance.UserStat.GuildId)))
			{
				return;
			}

			if(_guild.MinPoints > ClientManager.Instance.UserStat.Trophies)
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_GUILD_REQUIREMENTS_NOT_MET_MESSAGE"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
				return;
			}

			if(_guild.TotalUsers >= _guild.MaxUsers)
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_ERROR_GUILD_FULL"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
				return;
			}

			string joinMessage = string.Empty;

			// The lambda captures joinMessage as a variable, so the text entered in the
			// ask-to-join popup is what JoinGuild sends; open guilds send an empty string.
			System.Action joinAction = () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER, true);
				ClientManager.Instance.GuildService.JoinGuild(_guild.ID, joinMessage, (err, res) =>
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					if(err != null)
					{
						GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_ERROR_JOINING_GUILD"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
						Close();
						return;
					}

					// Success closes the popup and broadcasts ON_GUILD_PLAYER_GUILD_CHANGE; a
					// failure shows an error callout and closes without broadcasting.
					Close();
					GameEventsManager.Instance.BroadcastMessage("ON_GUILD_PLAYER_GUILD_CHANGE");
				});
			};

			// Guild types other than OPEN and ASK_TO_JOIN fall through with no action.
			if(_guild.GuildType == GuildTypes.OPEN)
			{
				joinAction();
			}
			else if(_guild.GuildType == GuildTypes.ASK_TO_JOIN)
			{
				InputMessagePopupController inputPopup = WindowsManager.Open<InputMessagePopupController>("Hail/2.0_MainHub/Guilds/AskToJoinMessagePopup", UILayer.POPUP);
				inputPopup.Init((string message) =>
				{
					joinMessage = message;
					joinAction();
				},
				LocalizationProvider.Localize("ID_GUILD_JOIN_REQUEST_MESSAGE"));				
			}
		}

		public void OnClickLeave()
		{
			if(_guild == null)
			{
				return;
			}

			System.Action leaveAction = () =>
			{
				WindowsManager.ShowLoading(LoadingViewType.SERVER, true);

				ClientManager.Instance.GuildService.LeaveGuild( (err) =>
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					// On error the loading view is hidden and nothing else happens.
					if(err != null)
					{
						return;
					}

					GameEventsManager.Instance.BroadcastMessage("ON_GUILD_PLAYER_GUILD_CHANGE");
				});
			};

			string popupTitleLocID = string.Empty;
			string popupMessageLocID = string.Empty;

			// With one member or fewer left, the confirmation warns that leaving deletes the
			// guild; the leave request is the same in both cases and is sent only from the single
			// confirm button.
			if(_guild.TotalUsers <= 1)
			{ //Last Member, Guild Will Be Deleted
				popupTitleLocID = "ID_GUILD_DELETION_CONFIRM_TITLE";
				popupMessageLocID = "ID_GUILD_DELETION_CONFIRM_MESSAGE";
			}
			else
			{
				popupTitleLocID = "ID_GUILD_LEAVE_CONFIRM_TITLE";
				popupMessageLocID = "ID_GUILD_LEAVE_CONFIRM_MESSAGE";
			}

			Alert.Show(new Alert.Config
			{
				Title = LocalizationProvider.Localize(popupTitleLocID),
				Message = LocalizationProvider.Localize(popupMessageLocID),
				UILayer = UILayer.POPUP,
				ButtonInfo = new List<string> { LocalizationProvider.Localize("ID_BUTTON_CONFIRM") },
				WindowActions = new List<System.Action> { leaveAction }
			});
		}

		private void RefreshGuildMembersInfo()
		{
			// Skipped while throttled or while the popup is inactive. The flag is cleared before
			// the request, so a failed reply blocks further refreshes until the timer or the event
			// sets the flag again.
			if(!_shouldCallServer || !gameObject.activeInHierarchy)
			{
				return;
			}
			_shouldCallServer = false;

			ClientManager.Instance.GuildService.GetGuildLeaderboard(_guild.ID, (err, res) =>
			{
				if(err != null)
				{
					return;
				}
				_leaderboardRes = res;
				_members = res.Leaderboard;
				// The member count is taken from the list length. Because the info group holds the
				// same Guild object, the broadcast that follows makes it redraw the new count.
				_guild.TotalUsers = _members.Count;
				GameEventsManager.Instance.BroadcastMessage("ON_GUILD_XP_UPDATE");
				_MembersScrollView.SetDirty();
			});
		}

		private void OnGuildShouldCallServer()
		{
			_shouldCallServer = true;
			RefreshGuildMembersInfo();
		}

		private IEnumerator TimerRoutine()
		{
			// secondsPassed counts from each start of the routine, so the flag is set again at 60,
			// 120, 180 seconds and so on. The routine only allows a refresh; the server is
			// contacted on the next OnEnable or event.
			int secondsPassed = 0;
			while(true)
			{
				yield return _oneSecond;
				secondsPassed++;

				if(secondsPassed % _callFrequencySeconds == 0)
				{
					_shouldCallServer = true;
				}
			}
		}
		#endregion

		public void OnSettingsClick()
		{
			GuildSettingsController settingsPopup = WindowsManager.Open<GuildSettingsController>("Hail/2.0_MainHub/Guilds/6.6.1_GuildSettings", UILayer.POPUP);
			// Opens settings for GuildTabController.CurrentGuild, not for this popup's _guild.
			settingsPopup.Init(GuildTabController.CurrentGuild);
		}

		#region ISimpleScrollViewDelegate Methods
		public int CellCount()
		{
			return _members.Count;
		}

		public string GetCellPath(int index)
		{
			return "Hail/2.0_MainHub/Guilds/PlayerCell";
		}

		public void SetCell(int index, ScrollViewCell cell)
		{
			PlayerCellController playerCell = cell.GetComponent<PlayerCellController>();
			if(playerCell != null)
			{
				// Each member's weekly donations are looked up in the stored response by RefId and
				// written onto the member row before the cell is initialised.
				string memberRef = _members[index].RefId;
				int donations = _leaderboardRes.GetWeeklyDonationsForUserRef(memberRef);
				_members[index].WeeklyDonations = donations;
				playerCell.Init(_members[index], _AllowGuildManagement);
			}
		}

		public Vector2 GetCellSize(int index)
		{
			return Vector2.zero;
		}
		#endregion
	}
}
