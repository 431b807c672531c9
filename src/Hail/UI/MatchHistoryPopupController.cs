/*
 * Runs the match-history popup. On Start it loads the user's replays, sorts them newest first,
 * builds one cell config per match and feeds a ScrollView through the IScrollViewDelegate methods.
 * Each cell config carries its list index, and the watch and share handlers use it to index back
 * into the sorted _cachedMatchesInfo, so both lists must keep the same order. Sharing passes a
 * replay-availability check, a guild-membership check and a per-user cooldown kept in PlayerPrefs.
 * Only then does a message popup send the replay to the guild service.
 */
using BELNEZA.Client;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Service;
using System.Collections.Generic;
using BELNEZA.Client.Gamedata;
using System;
using UnityEngine;

namespace Hail.UI
{
	public class MatchHistoryPopupController : WindowController, IScrollViewDelegate
	{
		[SerializeField] private ScrollView _ScrollView;
		[SerializeField] private GameObject _EmptyMessage;

		// Config
		private List<MatchHistoryCellController.MatchCellInfo> _matchInfoConfigs = new List<MatchHistoryCellController.MatchCellInfo>();

		// temp
		private List<MatchInfo> _cachedMatchesInfo;

		/// <summary>
		/// Registering as delegate here lets the scroll view ask this popup for cell counts and
		/// cell data.
		/// </summary>
		private void Awake()
		{
			if (_ScrollView != null)
			{
				_ScrollView.Delegate = this;
			}
		}

		private void Start()
		{
			_matchInfoConfigs.Clear();

			// temp
			HailReplayManager.LoadReplayData((GetUserReplaysResponse response) =>
			{
				_cachedMatchesInfo = response.Matches;

				List<MatchHistoryCellController.MatchCellInfo> matches = new List<MatchHistoryCellController.MatchCellInfo>();
				if (_cachedMatchesInfo != null)
				{
					// Sorting is descending by Timestamp because y is compared to x: a match at
					// 200 comes before one at 100.
					_cachedMatchesInfo.Sort(
					(MatchInfo x, MatchInfo y) =>
					{
						return y.Timestamp.CompareTo(x.Timestamp);
					});

					// Index i is the match's position in the sorted list, which the click handlers
					// rely on.
					for (int i = 0; i < _cachedMatchesInfo.Count; i++)
					{
						matches.Add(new MatchHistoryCellController.MatchCellInfo
						{
							Index = i,
							matchInfo = _cachedMatchesInfo[i],
							replayAvailable = isReplayAvailable(_cachedMatchesInfo[i]),
							OnClickWatch = OnClickWatchMath,
							OnClickShare = OnClickShareMatch,
						});
					}
				}

				// A null Matches list gives an empty list here, and Init then shows the empty
				// message.
				Init(matches);
			});
		}

		public void Init(List<MatchHistoryCellController.MatchCellInfo> matches)
		{
			_matchInfoConfigs = matches;

			if (_EmptyMessage != null)
			{
				// The empty message is visible exactly when there are no matches.
				_EmptyMessage.SetActive(_matchInfoConfigs.Count <= 0);
			}

			if (_ScrollView != null)
			{
				_ScrollView.SetDirty();
			}
		}

		/// <summary>
		/// The match id is read before the availability check. An unavailable replay only shows a
		/// callout and starts nothing.
		/// </summary>
		private void OnClickWatchMath(int matchIndex)
		{
			ReplayOptions replayOptions = new ReplayOptions();
			replayOptions.MatchId = _cachedMatchesInfo[matchIndex].MatchId;

			if (!isReplayAvailable(_cachedMatchesInfo[matchIndex]))
			{
				// REPLAY NOT AVAILABLE!
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_ERROR_REPLAY_NOT_AVAILABLE"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
				return;
			}

			HailReplayManager.StartReplay(replayOptions, string.Empty, false);
		}

		private void OnClickShareMatch(int matchIndex)
		{
			if (!isReplayAvailable(_cachedMatchesInfo[matchIndex]))
			{
				// REPLAY NOT AVAILABLE!
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_ERROR_REPLAY_NOT_AVAILABLE"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
				return;
			}

			// Sharing requires a non-empty GuildId in the user stats.
			if (string.IsNullOrEmpty(ClientManager.Instance.UserStat.GuildId))
			{
				GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_GUILD_MUST_BE_IN_GUILD_TO_SHARE"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
				return;
			}

			// A positive value is the number of seconds left to wait; it is formatted as a time
			// span in the callout.
			int replayCooldown = GetReplayCooldown();
			if (replayCooldown > 0)
			{
				TimeSpan timeSpan = TimeSpan.FromSeconds(replayCooldown);
				string formattedTime = timeSpan.GetFormattedTime(2);
				GlobalCalloutsController.ShowCallout(string.Format(LocalizationProvider.Localize("ID_GUILD_SHARE_REPLAY_COOLDOWN"), formattedTime), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
				return;
			}

			InputMessagePopupController messagePopup = WindowsManager.Open<InputMessagePopupController>("Hail/2.0_MainHub/Guilds/9.1_ShareMessage", UILayer.POPUP, false);
			messagePopup.Init((string message) =>
			{
				// The loading view stays up during the request and is hidden in the callback on
				// both success and failure.
				WindowsManager.ShowLoading(LoadingViewType.SERVER, true);

				ClientManager.Instance.GuildService.ShareReplay(message, _cachedMatchesInfo[matchIndex], (ResponseError err) =>
				{
					WindowsManager.HideLoading(LoadingViewType.SERVER);

					if (err != null)
					{
						// FAILED TO SHARE
						GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_ERROR_SHARE_NOT_AVAILABLE"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);
						return;
					}

					// SHARED
					GlobalCalloutsController.ShowCallout(LocalizationProvider.Localize("ID_GUILD_REPLAY_SHARED"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout", null);

					// The cooldown only starts after a successful share; failures do not start it.
					SaveReplayTime();
				});
			}, string.Empty);
		}

		private bool isReplayAvailable(MatchInfo matchInfo)
		{
			// A replay counts as available only when it was recorded with the same gamedata
			// version the client has now.
			return (matchInfo.GameDataVersion == ClientManager.Instance.GamedataInfo.version);
		}

		private string GetReplayCooldownKey()
		{
			// The key includes the user id, so each account on the device has its own cooldown.
			return (ClientManager.Instance.User.Id + "_REPLAY_COOLDOWN_KEY");
		}

		private void SaveReplayTime()
		{
			string key = GetReplayCooldownKey();
			PlayerPrefs.SetInt(key, (int)ClientManager.Instance.GetUTCTime());
			PlayerPrefs.Save();
		}

		private int GetReplayCooldown()
		{
			string key = GetReplayCooldownKey();
			if (!PlayerPrefs.HasKey(key))
			{
				return 0;
			}

			// Remaining seconds are the constant (default 120) minus the elapsed seconds. Saved at
			// 1000 and now 1050 gives 120 - 50 = 70; zero or less means the cooldown is over.
			int lastTime = PlayerPrefs.GetInt(key);
			int diff = (int)(ClientManager.Instance.GetUTCTime() - lastTime);

			int replayCooldown = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("guild_share_replay_cooldown_seconds", 120);
			return (replayCooldown - diff);
		}

		#region IScrollViewDelegate impl
		public int CellCount()
		{
			return _matchInfoConfigs.Count;
		}

		public string GetCellPath(int index)
		{
			// Every row uses the same cell prefab.
			return "Hail/0.0_Global/HistoryCell";
		}

		public void SetCell(int index, ScrollViewCell cell)
		{
			// The cell at each index gets the config at the same index of _matchInfoConfigs.
			MatchHistoryCellController matchCell = (MatchHistoryCellController)cell;
			if (cell != null)
			{
				matchCell.Init(_matchInfoConfigs[index]);
			}
		}
		#endregion
	}
}
