/*
 * Drives a scroll view that ranks users or guilds on a global or a local leaderboard, and pins the
 * reply's User entry in a fixed slot below the list. SetMode records the wanted list and marks the
 * view dirty, then either shows the cached list or asks GuildService for a new one. Each reply
 * replaces the cached list, goes to LeaderboardDiff, scrolls to the top and switches between the
 * loading, empty and filled states. While the component is enabled, TimerRoutine raises two
 * refresh flags every 60 seconds, which make the next global request fetch again. CellCount,
 * GetCellPath and SetCell read whichever list matches the current mode and scope.
 */
using System.Collections;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using BELNEZA.Keystone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Hail.UI
{
    public class LeaderboardScrollViewController : UIMonoBehaviour, IScrollViewDelegate
    {
        /// <summary>
        /// The scroll view this component is delegate for. Its bottom padding grows while the fixed
        /// slot is showing.
        /// </summary>
        [SerializeField] protected ScrollView _ScrollView;

        [SerializeField] protected GameObject _NoLeaderboardInfoMsg;
        [SerializeField] protected TextMeshProUGUI _NoLeaderboardInfoText;
        /// <summary>
        /// A slot outside the scrolling list that shows the reply's User entry. It is shown only in
        /// Users mode.
        /// </summary>
        [SerializeField] private LeaderboardPlayerCell _UserFixedSlot;

        /// <summary>
        /// Only Users and Guilds have lists here. Any other mode shows the empty message and zero
        /// cells.
        /// </summary>
        protected LeaderboardController.LeaderboardMode _currentMode;

        /// <summary>
        /// Four caches, one per mode and scope. Each is replaced wholesale by the list inside a
        /// service reply, so these initial instances last only until the first reply.
        /// </summary>
        List<GuildsLeaderboardInfo> _globalGuildsLeaderboard = new List<GuildsLeaderboardInfo>();
        List<GuildsLeaderboardInfo> _localGuildsLeaderboard = new List<GuildsLeaderboardInfo>();
        List<UserLeaderboardInfo> _globalUserLeaderboards = new List<UserLeaderboardInfo>();
        List<UserLeaderboardInfo> _localUserLeaderboards = new List<UserLeaderboardInfo>();
        /// <summary>
        /// The User entries from the local and global replies, kept apart so switching scope puts
        /// the matching entry in the fixed slot.
        /// </summary>
        UserLeaderboardInfo _LocalUserInfo;
        UserLeaderboardInfo _GlobalUserInfo;

        LeaderboardDiff _leaderboardDiff;
        /// <summary>
        /// The scope: true reads the global caches, false the local ones. CellCount, SetCell and
        /// the fixed slot all branch on it.
        /// </summary>
        bool _global;

        /// <summary>
        /// Compared with the whole seconds that TimerRoutine counts, so refreshes are flagged at
        /// 60, 120, 180 seconds and so on.
        /// </summary>
        private float _callFrequencySeconds = 60f; // --- time interval 60 seconds
        /// <summary>
        /// Kept in a field so the timer loop yields the same wait object every second instead of
        /// creating a new one.
        /// </summary>
        private WaitForSeconds _oneSecond = new WaitForSeconds(1f);
        /// <summary>
        /// When true, the next global SetMode for users refetches even though a list is cached. The
        /// timer and a change of leaderboard type set it, and sending a request clears it.
        /// </summary>
        private bool _shouldCallGetUsers = true;
        /// <summary>
        /// The same refresh flag, for the global guild list.
        /// </summary>
        private bool _shouldCallGetGuilds = true;
        private Coroutine _timerCoroutine;


        private string _noGlobalMsg;
        private string _noLocalMsg;
        private string _loadingMsg;

        /// <summary>
        /// The scene's bottom padding. SetFixedSlotInfo always adds the slot height to this base
        /// value, so repeated shows do not stack heights.
        /// </summary>
        private float _originalBottomPadding;

        /// <summary>
        /// The type of the cached global lists. It holds the enum default until the first SetMode,
        /// so a first call with any other type also raises both refresh flags.
        /// </summary>
        private LeaderboardType _leaderboardType;
        private UI_ScrollRectOcclusion _occlusion;

        private void Awake()
        {
            if (_ScrollView != null)
            {
                _ScrollView.Delegate = this;
            }

            _currentMode = LeaderboardController.LeaderboardMode.Users;
            // Read once here, before SetFixedSlotInfo first changes the padding.
            _originalBottomPadding = _ScrollView.Padding.w;
            _occlusion = GetComponent<UI_ScrollRectOcclusion>();
            // The occlusion component is optional and is initialised only when present on the same
            // object.
            if (_occlusion != null)
            {
                _occlusion.Init();
            }
        }

        private void Start()
        {
            _leaderboardDiff = new LeaderboardDiff();
            // The messages are localised once, and the panel starts out showing the loading text.
            _noGlobalMsg = LocalizationManager.Instance.Localize("ID_21_LEADERBOARD_NO_INFO");
            _noLocalMsg = LocalizationManager.Instance.Localize("ID_21_LEADERBOARD_LOCAL_NO_INFO");
            _loadingMsg = LocalizationManager.Instance.Localize("ID_GLOBAL_LOADING");
            if (_NoLeaderboardInfoText != null)
            {
                _NoLeaderboardInfoText.text = _loadingMsg;
            }
        }

        private void OnEnable()
        {
            // Restarting rather than resuming means the 60-second count begins again from zero on
            // each enable. The refresh flags keep whatever value they had.
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
            _timerCoroutine = StartCoroutine(TimerRoutine());
        }

        private void OnDisable()
        {
            if (_timerCoroutine != null)
            {
                // No flags are raised while the component is disabled, and the field is reset so
                // OnEnable has nothing to stop.
                StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }
        }


        /// <summary>
        /// Shows the pinned entry only in Users mode, only when visible is true, and only when the
        /// current scope has a User entry; otherwise it hides the entry. While the entry is shown,
        /// bottom padding is the original value plus the slot height, for example 20 + 120 = 140,
        /// so the last rows can scroll clear of the slot. Padding goes back to the original value
        /// whenever the slot hides.
        /// </summary>
        private void SetFixedSlotInfo(bool visible = true)
        {
            if (_UserFixedSlot != null)
            {
                if (_currentMode == LeaderboardController.LeaderboardMode.Users && visible)
                {
                    UserLeaderboardInfo fixedUser = null;
                    if (_global)
                    {
                        fixedUser = _GlobalUserInfo;
                    }
                    else
                    {
                        fixedUser = _LocalUserInfo;
                    }
                    
                    if (fixedUser != null)
                    {
                        _UserFixedSlot.Init(fixedUser);
                        _ScrollView.Padding.w = _originalBottomPadding + _UserFixedSlot.RectTransform.rect.height;
                        _UserFixedSlot.gameObject.SetActive(true);
                    }
                    else
                    {
                        _ScrollView.Padding.w = _originalBottomPadding;
                        _UserFixedSlot.gameObject.SetActive(false);
                    }
                }
                else
                {
                    _ScrollView.Padding.w = _originalBottomPadding;
                    _UserFixedSlot.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// May be called again before an earlier reply arrives. Each reply closure captures global
        /// and leaderboardType from its own call, so the reply is stored in the list it was
        /// requested for.
        /// </summary>
        public void SetMode(LeaderboardController.LeaderboardMode mode, bool global, LeaderboardType leaderboardType)
        {
            if (_leaderboardType != leaderboardType)
            {
                // The cached global lists are of the other leaderboard type.
                _shouldCallGetUsers = true;
                _shouldCallGetGuilds = true;
            }
            _leaderboardType = leaderboardType;
            _currentMode = mode;
            _global = global;
            // The reply closures share this count. It stays 0 when a reply has an error or an
            // empty list, which makes ToggleNoInfoMsg show the empty text.
            int count = 0;
            
            // Rebuilds at once for the new mode and scope, so the cached rows, or none, show while
            // any fetch runs.
            _ScrollView.SetDirty();
            switch (_currentMode)
            {
                case LeaderboardController.LeaderboardMode.Users:
                    {
                        if (global)
                        {
                            System.Action<ResponseError, UserLeaderboardResponse> completion = (ResponseError err, UserLeaderboardResponse usersLeaderboard) =>
                            {
                                ToggleLoading(false);
                                if (err == null)
                                {
                                    _globalUserLeaderboards.Clear();
                                    _globalUserLeaderboards = usersLeaderboard.TopLeaderboardList;
                                    _leaderboardDiff.GetChangeForUsers(global, _globalUserLeaderboards, leaderboardType);
                                    _GlobalUserInfo = usersLeaderboard.User;

                                    // RefreshView runs only for a non-empty reply. An empty reply
                                    // leaves the view as the earlier SetDirty built it.
                                    if (_globalUserLeaderboards != null && _globalUserLeaderboards.Count > 0)
                                    {
                                        RefreshView();
                                        count = _globalUserLeaderboards.Count;
                                    }
                                }
                                ToggleNoInfoMsg(count, global);
                            };
                            // Global users are fetched when nothing is cached or a refresh is
                            // flagged. For example, a second visit within 60 seconds with 50
                            // cached rows sends no request and only hides the empty message.
                            if (_globalUserLeaderboards == null || _globalUserLeaderboards.Count <= 0 || _shouldCallGetUsers)
                            {
                                ToggleLoading(true);
                                // _leaderboardType was set from leaderboardType above, so this
                                // picks the service call for the requested type.
                                if (_leaderboardType == LeaderboardType.RAINBOW_ROAD)
                                {
                                    ClientManager.Instance.GuildService.GetGlobalUserRainbowRoadLeaderboard(completion);
                                }
                                else
                                {
                                    ClientManager.Instance.GuildService.GetGlobalUserLeaderboard(completion);
                                }
                                // Cleared when the request goes out, not when it succeeds. After a
                                // failed reply with a list already cached, no new request is sent
                                // until the timer or a change of type raises the flag again. An
                                // empty cache still triggers a refetch.
                                _shouldCallGetUsers = false;
                            }
                            else
                            {
                                ToggleNoInfoMsg(_globalUserLeaderboards.Count, global);
                            }
                        }
                        else
                        {
                            // Local lists are fetched only while empty. Neither the timer flags
                            // nor a change of leaderboard type cause a new local request, so once
                            // a local list is filled it stays for the life of this component.
                            if (_localUserLeaderboards == null || _localUserLeaderboards.Count <= 0)
                            {
                                ToggleLoading(true);
                                ClientManager.Instance.GuildService.GetLocalUserLeaderboard((err, usersLeaderboard) =>
                                {
                                    ToggleLoading(false);
                                    if (err == null)
                                    {
                                        _localUserLeaderboards.Clear();
                                        _localUserLeaderboards = usersLeaderboard.TopLeaderboardList;
                                        _leaderboardDiff.GetChangeForUsers(global, _localUserLeaderboards, leaderboardType);
                                        _LocalUserInfo = usersLeaderboard.User;

                                        if (_localUserLeaderboards != null && _localUserLeaderboards.Count > 0)
                                        {
                                            RefreshView();
                                            count = _localUserLeaderboards.Count;
                                        }
                                    }
                                    ToggleNoInfoMsg(count, global);
                                });
                            }
                            else
                            {
                                ToggleNoInfoMsg(_localUserLeaderboards.Count, global);
                            }
                        }
                        
                        break;
                    }

                case LeaderboardController.LeaderboardMode.Guilds:
                    {
                        if (global)
                        {
                            // Same rule as global users: fetch when the cache is empty or
                            // _shouldCallGetGuilds is set, otherwise show the cache.
                            if (_globalGuildsLeaderboard == null || _globalGuildsLeaderboard.Count <= 0 || _shouldCallGetGuilds)
                            {
                                ToggleLoading(true);
                                System.Action<ResponseError, GuildsLeaderboardResponse> completion = (ResponseError err, GuildsLeaderboardResponse guildsLeaderboard) =>
                                {
                                    ToggleLoading(false);
                                    if (err == null)
                                    {
                                        _globalGuildsLeaderboard.Clear();
                                        _globalGuildsLeaderboard = guildsLeaderboard.TopGuildsLeaderboardList;
                                        _leaderboardDiff.GetChangeForGuilds(global, _globalGuildsLeaderboard, leaderboardType);

                                        if (_globalGuildsLeaderboard != null && _globalGuildsLeaderboard.Count > 0)
                                        {
                                            RefreshView();
                                            count = _globalGuildsLeaderboard.Count;
                                        }
                                    }
                                    ToggleNoInfoMsg(count, global);
                                };
                                if (_leaderboardType == LeaderboardType.RAINBOW_ROAD)
                                {
                                    ClientManager.Instance.GuildService.GetGlobalGuildRainbowRoadLeaderboard(completion);
                                }
                                else
                                {
                                    ClientManager.Instance.GuildService.GetGlobalGuildLeaderboard(completion);
                                }
                                // Like the users flag, this is cleared as soon as the request is
                                // sent.
                                _shouldCallGetGuilds = false;
                            }
                            else
                            {
                                ToggleNoInfoMsg(_globalGuildsLeaderboard.Count, global);
                            }
                                
                        }
                        else
                        {
                            // As with local users, the local guild list is requested only while it
                            // is empty.
                            if (_localGuildsLeaderboard == null || _localGuildsLeaderboard.Count <= 0)
                            {
                                ToggleLoading(true);
                                ClientManager.Instance.GuildService.GetLocalGuildLeaderboard((err, guildsleaderboard) =>
                                {
                                    ToggleLoading(false);
                                    if (err == null)
                                    {
                                        _localGuildsLeaderboard.Clear();
                                        _localGuildsLeaderboard = guildsleaderboard.TopGuildsLeaderboardList;
                                        _leaderboardDiff.GetChangeForGuilds(global, _localGuildsLeaderboard, leaderboardType);

                                        if (_localGuildsLeaderboard != null && _localGuildsLeaderboard.Count > 0)
                                        {
                                            RefreshView();
                                            count = _localGuildsLeaderboard.Count;
                                        }
                                    }
                                    ToggleNoInfoMsg(count, global);
                                });
                            }
                            else
                            {
                                ToggleNoInfoMsg(_localGuildsLeaderboard.Count, global);
                            }
                        }
                        break;
                    }

                // Friends and any other mode have no list here, so the view is emptied and the
                // global or local empty text is shown.
                default:
                    {
                        _ScrollView.SetDirty();
                        ToggleNoInfoMsg(0, global);
                        break;
                    }
            }
        }

        void ToggleLoading(bool on)
        {
            // The fixed slot is hidden both when loading starts and when it ends. After a reply,
            // ToggleNoInfoMsg decides whether the slot comes back.
            SetFixedSlotInfo(false);
            if (_NoLeaderboardInfoMsg != null)
            {
                if (_NoLeaderboardInfoText != null)
                {
                    // The text is reset to loading even when turning off, because the panel is
                    // hidden then and the next ToggleNoInfoMsg rewrites it if it shows again.
                    _NoLeaderboardInfoText.text = _loadingMsg;
                }
                _NoLeaderboardInfoMsg.SetActive(on);
            }
        }

        void ToggleNoInfoMsg(int count, bool global)
        {
            // Any positive count hides the panel and lets the fixed slot show. A count of zero or
            // less shows the panel with the global or local empty text.
            SetFixedSlotInfo(count > 0 ? true : false);
            if (_NoLeaderboardInfoMsg != null)
            {
                if (count <= 0)
                {
                    _NoLeaderboardInfoMsg.SetActive(true);
                    if (_NoLeaderboardInfoText != null)
                    {
                        if (global)
                        {
                            _NoLeaderboardInfoText.text = _noGlobalMsg;
                        }
                        else
                        {
                            _NoLeaderboardInfoText.text = _noLocalMsg;
                        }
                    }
                }
                else
                {
                    _NoLeaderboardInfoMsg.SetActive(false);
                }
            }

        }

        private void RefreshView()
        {
            // Called only after a non-empty reply. It rebuilds the cells from the new list and
            // jumps back to the first row.
            SetFixedSlotInfo(true);
            _ScrollView.SetDirty();
            _ScrollView.ScrollToIndex(0, true);
        }

        IEnumerator TimerRoutine()
        {
            // Counts whole seconds while the component is enabled and only raises the two flags,
            // fetching nothing itself; the next SetMode call does the fetch. The int is compared
            // with a float modulus, so 120 % 60f is 0 and the flags rise at 120 seconds.
            var secondsPassed = 0;

            for (; ; )
            {
                yield return _oneSecond;
                ++secondsPassed;
                if (secondsPassed % _callFrequencySeconds == 0)
                {
                    _shouldCallGetUsers = true;
                    _shouldCallGetGuilds = true;
                }
            }
        }

        #region IScrollViewDelegate
        // Return the number of cells need to visible.
        public int CellCount()
        {
            // Chooses the list the same way SetCellForUsersMode and SetCellForGuildsMode do, so
            // the count and the cell indices refer to one list. Friends and other modes give 0.
            if (_global)
            {
                switch (_currentMode)
                {
                    case LeaderboardController.LeaderboardMode.Users:
                        {
                            return _globalUserLeaderboards == null ? 0 : _globalUserLeaderboards.Count;
                        }
                    case LeaderboardController.LeaderboardMode.Guilds:
                        {
                            return _globalGuildsLeaderboard == null ? 0 : _globalGuildsLeaderboard.Count;
                        }
                    default: return 0;
                }
            }
            else
            {
                switch (_currentMode)
                {
                    case LeaderboardController.LeaderboardMode.Users:
                        {
                            return _localUserLeaderboards == null ? 0 : _localUserLeaderboards.Count;
                        }
                    case LeaderboardController.LeaderboardMode.Guilds:
                        {
                            return _localGuildsLeaderboard == null ? 0 : _localGuildsLeaderboard.Count;
                        }
                    default: return 0;
                }
            }
        }

        // Provide cell path for use.
        public string GetCellPath(int index)
        {
            // Users get the player cell prefab path. Guilds and every other mode get the guild
            // cell prefab path.
            return GetCellPathForMode(index);
        }

        // Fill your cell here.
        public void SetCell(int index, ScrollViewCell cell)
        {
            // Friends and any unlisted mode go to a handler that leaves the cell as it is.
            switch (_currentMode)
            {
                case LeaderboardController.LeaderboardMode.Users:
                    {
                        SetCellForUsersMode(index, cell);
                        break;
                    }
                case LeaderboardController.LeaderboardMode.Guilds:
                    {
                        SetCellForGuildsMode(index, cell);
                        break;
                    }
                case LeaderboardController.LeaderboardMode.Friends:
                default:
                    SetCellForFriendsMode(index, cell);
                    break;
            }
        }

        // Provide cell path for current mode
        private string GetCellPathForMode(int index)
        {
            switch (_currentMode)
            {
                case LeaderboardController.LeaderboardMode.Users:
                    {
                        return "Hail/Leaderboards/LeaderboardPlayerCell";
                    }
                case LeaderboardController.LeaderboardMode.Guilds:
                    {
                        return "Hail/Leaderboards/LeaderboardGuildCell";
                    }
                case LeaderboardController.LeaderboardMode.Friends:
                default:
                    {
                        return "Hail/Leaderboards/LeaderboardGuildCell";
                    }
            }
        }

        // we fill our cell for users mode
        private void SetCellForUsersMode(int index, ScrollViewCell cell)
        {
            // The check covers only an empty list or a null list. The index is assumed to be below
            // the count that CellCount reports for the same scope.
            if (_global)
            {
                if (_globalUserLeaderboards != null && _globalUserLeaderboards.Count > 0)
                {
                    LeaderboardPlayerCell playerLeaderBoardObj = cell.GetComponent<LeaderboardPlayerCell>();
                    playerLeaderBoardObj.Init(_globalUserLeaderboards[index]);
                }
            }
            else
            {
                if (_localUserLeaderboards != null && _localUserLeaderboards.Count > 0)
                {
                    LeaderboardPlayerCell playerLeaderBoardObj = cell.GetComponent<LeaderboardPlayerCell>();
                    playerLeaderBoardObj.Init(_localUserLeaderboards[index]);
                }
            }
        }

        // we fill our cell for guilds mode
        private void SetCellForGuildsMode(int index, ScrollViewCell cell)
        {
            // Same guard as for users, applied to the guild list for the current scope.
            if (_global)
            {
                if (_globalGuildsLeaderboard != null && _globalGuildsLeaderboard.Count > 0)
                {
                    LeaderboardGuildCell playerLeaderBoardObj = cell.GetComponent<LeaderboardGuildCell>();
                    playerLeaderBoardObj.Init(_globalGuildsLeaderboard[index]);
                }

            }
            else
            {
                if (_localGuildsLeaderboard != null && _localGuildsLeaderboard.Count > 0)
                {
                    LeaderboardGuildCell playerLeaderBoardObj = cell.GetComponent<LeaderboardGuildCell>();
                    playerLeaderBoardObj.Init(_localGuildsLeaderboard[index]);
                }
                    
            }

        }

        // we fill our cell for friends mode
        private void SetCellForFriendsMode(int index, ScrollViewCell cell)
        {

        }


        #endregion
    }

}
