/*
 * Fills a scroll view with a guild's weekly leaderboard, fetched from the guild service when the
 * panel is enabled and sorted by donations. A timer coroutine runs while the panel is enabled and
 * raises _shouldCallServer after each 60 seconds, so the next enable fetches again. Otherwise,
 * re-enabling reuses the stored list. After SetDirty, the scroll view reads rows back through
 * CellCount and SetCell.
 */
using System;
using UnityEngine;
using BELNEZA.Client.Service;
using BELNEZA.Client;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{
	public class GuildWeeklyLeaderboardController : UIMonoBehaviour, SimpleScrollView.ISimpleScrollViewDelegate
	{
		[SerializeField] private TMPro.TextMeshProUGUI _LeaderboardType;
		[SerializeField] private global::UI.TimerWidgetController _Timer;
		[SerializeField] private SimpleScrollView _ScrollView;

		private GuildLeaderboardResponse _leaderboardRes;

		private List<GuildLeaderboard> _leaderboardList = new List<GuildLeaderboard>();

		private float _callFrequencySeconds = 60f;
		private WaitForSeconds _oneSecond = new WaitForSeconds(1);
		private bool _shouldCallServer = true;
		private Coroutine _timerRoutine;

		private void Awake()
		{
			_ScrollView.Delegate = this;
		}

		private void OnEnable()
		{
			if (_timerRoutine != null)
			{
				StopCoroutine(_timerRoutine);
			}
			// The timer restarts from zero on each enable, so the 60 seconds must pass within one
			// enabled period.
			_timerRoutine = StartCoroutine(TimerRoutine());

			if (!_shouldCallServer)
			{
				return;
			}
			
			// Cleared before the request, so a failed call is not repeated until the timer sets
			// the flag again.
			_shouldCallServer = false;
			string guildId = ClientManager.Instance.UserStat.GuildId;
			ClientManager.Instance.GuildService.GetGuildLeaderboard(guildId, delegate(ResponseError err, GuildLeaderboardResponse res)
			{
				if (err != null)
					return;

				_leaderboardRes = res;
				_leaderboardList = res.Leaderboard;
				
				// Sorts by Donations in descending order, then assigns 1-based positions:
				// donations 50, 120 and 80 become position 1 (120), 2 (80) and 3 (50).
				_leaderboardList.Sort((leaderboardA, leaderboardB) => leaderboardB.Donations.CompareTo(leaderboardA.Donations));

				for (int i = 0; i < _leaderboardList.Count; i++) 
				{
					_leaderboardList[i].Position = i + 1;
				}

				_ScrollView.SetDirty();
			});
		}

		private void OnDisable()
		{
			if (_timerRoutine != null)
			{
				StopCoroutine(_timerRoutine);
				_timerRoutine = null;
			}
		}

		private IEnumerator TimerRoutine()
		{
			int secondsPassed = 0;
			while (true)
			{
				yield return _oneSecond;
				secondsPassed++;
				
				if(secondsPassed % _callFrequencySeconds == 0)
				{
					// Flag to call server after sometime. For now every 60 seconds 		
					_shouldCallServer = true;
				}
			}
		}

		public int CellCount()
		{
			return _leaderboardList.Count;
		}

		public string GetCellPath(int index)
		{
			return "Hail/2.0_MainHub/Guilds/GuildQuestCell";
		}

		public void SetCell(int index, ScrollViewCell cell)
		{
			QuestLeaderboardCellController cellController = cell.GetComponent<QuestLeaderboardCellController>();
			if (cellController != null)
			{
				string refId = _leaderboardList[index].RefId;
				// The shown number comes from the response's weekly lookup by RefId, not from the
				// Donations value used for sorting.
				int value = _leaderboardRes.GetWeeklyDonationsForUserRef(refId);
				cellController.Init(_leaderboardList[index], "Donations", value);
			}
		}

		public Vector2 GetCellSize(int index)
		{
			return Vector2.zero;
		}
	}
}
