/*
 * Shows the current guild quest's leaderboard in a SimpleScrollView and acts as its delegate. On
 * each enable it looks up the quest and the user's guild and restarts a one-second timer. If the
 * refresh flag is set, it also requests the quest leaderboard. The response is merged with the
 * user guild leaderboard, which is fetched first when not already held. The merged list replaces
 * _questLeaderboards, and SetDirty makes the view rebuild. CellCount and SetCell then read that
 * list and the stored count type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
    public class QuestLeaderboardController : UIMonoBehaviour, SimpleScrollView.ISimpleScrollViewDelegate
    {
        [SerializeField]
        SimpleScrollView _ScrollView;

        /// <summary>
        /// Category of the current quest, passed to each cell as its counter type.
        /// </summary>
        string _questCountType;
        List<GuildLeaderboard> _questLeaderboards = new List<GuildLeaderboard>();

        /// <summary>
        /// Seconds of continuous enabled time between allowed server refreshes, compared against
        /// TimerRoutine's counter.
        /// </summary>
        float _callFrequencySeconds = 60f;
        WaitForSeconds _oneSecond = new WaitForSeconds(1f);

        /// <summary>
        /// Starts true so the first enable fetches. It is cleared when a request is sent and set
        /// again only by TimerRoutine.
        /// </summary>
        bool _shouldCallServer = true;

        Coroutine _timerRoutine;

        void Awake()
        {
            _ScrollView.Delegate = this;
        }

        void OnEnable()
        {
            // Anything other than a guild quest returns before the timer starts or any request is
            // made.
            GuildQuest quest = QuestManager.Instance.GetUpdatedQuest(true) as GuildQuest;
            if (quest == null)
            {
                return;
            }
            // Stored before the guild check, so the count type updates even when no request
            // follows.
            _questCountType = quest.GetQuestsData().Category;

            string guildId = ClientManager.Instance.UserStat.GuildId;
            if (string.IsNullOrEmpty(guildId))
            {
                return;
            }

            // A running timer is replaced, so the counter restarts from zero on every enable.
            if (_timerRoutine != null)
            {
                StopCoroutine(_timerRoutine);
            }
            _timerRoutine = StartCoroutine(TimerRoutine());

            if (!_shouldCallServer)
            {
                return;
            }
            // Cleared before the response arrives. A failed request does not set it back, so the
            // next fetch waits for the timer.
            _shouldCallServer = false;
            ClientManager.Instance.GuildService.GetGuildQuestLeaderboard(guildId, quest.ID, (err, res) =>
            {
                // On error the current list and cells stay as they were.
                if (err != null)
                {
                    return;
                }
                Action<List<GuildLeaderboard>> setLeaderboardAction = (List<GuildLeaderboard> leaderboard) =>
                {
                    _questLeaderboards = leaderboard;
                    _ScrollView.SetDirty();
                };

                // Example: the quest list holds guilds A, B and C, and the user list holds B and
                // D. B is skipped as already present, and D is appended with Position 4 and Score
                // 0.
                Action appendUserGuildLeaderboardAction = () =>
                {
                    if (ClientManager.Instance.GuildService.UserGuildLeaderboard == null)
                    {
                        setLeaderboardAction(res.Leaderboard);
                    }
                    else
                    {
                        Dictionary<string, GuildLeaderboard> tempDic = new Dictionary<string, GuildLeaderboard>();
                        List<GuildLeaderboard> tempList = new List<GuildLeaderboard>();
                        // Add original first
                        for (int i = 0; i < res.Leaderboard.Count; i++)
                        {
                            tempList.Add(res.Leaderboard[i]);
                            tempDic.Add(res.Leaderboard[i].Id, res.Leaderboard[i]);
                        }

                        // Then add user involved
                        List<GuildLeaderboard> userLevels = ClientManager.Instance.GuildService.UserGuildLeaderboard.Leaderboard;
                        for (int i = 0; i < userLevels.Count; i++)
                        {
                            if (tempDic.ContainsKey(userLevels[i].Id))
                            {
                                continue;
                            }

                            GuildLeaderboard temp = new GuildLeaderboard();
                            temp.Id = userLevels[i].Id;
                            temp.Level = userLevels[i].Level;
                            temp.Trophies = userLevels[i].Trophies;
                            temp._guildStatus = userLevels[i]._guildStatus;
                            // Positions continue after the entries collected so far, so appended
                            // guilds are numbered in order after the quest ranking.
                            temp.Position = tempList.Count + 1;
                            temp.Score = 0;
                            tempList.Add(temp);
                        }
                        setLeaderboardAction(tempList);
                    }
                };

                if (ClientManager.Instance.GuildService.UserGuildLeaderboard == null)
                {
                    // The append step runs once this request returns, without looking at getErr.
                    // If the user list is still null, the quest list is shown alone.
                    ClientManager.Instance.GuildService.GetGuildLeaderboard(guildId, (getErr, getRes) =>
                    {
                        appendUserGuildLeaderboardAction();
                    });
                }
                else
                {
                    appendUserGuildLeaderboardAction();
                }
            });

        }

        void OnDisable()
        {
            if (_timerRoutine != null)
            {
                StopCoroutine(_timerRoutine);
                _timerRoutine = null;
            }
        }

        IEnumerator TimerRoutine()
        {
            int secondsPassed = 0;
            while (true)
            {
                yield return _oneSecond;
                secondsPassed++;
                // With a 60-second frequency the flag is raised at 60, 120 and so on seconds. It
                // stays raised until the next OnEnable consumes it.
                if (secondsPassed % _callFrequencySeconds == 0)
                {
                    _shouldCallServer = true;
                }
            }
        }

        #region SimpleScrollView.ISimpleScrollViewDelegate

        public int CellCount()
        {
            return _questLeaderboards.Count;
        }

        public string GetCellPath(int index)
        {
            return "Hail/2.0_MainHub/Guilds/GuildQuestCell";
        }

        /// <summary>
        /// Each row's count is the entry's Score, labelled with the quest's count type.
        /// </summary>
        public void SetCell(int index, ScrollViewCell cell)
        {
            QuestLeaderboardCellController controller = cell.GetComponent<QuestLeaderboardCellController>();
            if (controller != null)
            {
                controller.Init(_questLeaderboards[index], _questCountType, _questLeaderboards[index].Score);
            }
        }

        public Vector2 GetCellSize(int index)
        {
            return Vector2.zero;
        }

        #endregion
    }
}
