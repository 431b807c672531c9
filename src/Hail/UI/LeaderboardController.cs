/*
 * Leaderboard window that tracks the current tab (mode), the filter, and the leaderboard type, and
 * pushes them to the scroll view. OnEnable resets the window to the global users view, and the
 * click handlers switch between the users and guilds tabs. Each of these paths calls SetMode on
 * the scroll view first and then restyles the tab buttons. SetLeaderboardType must run before the
 * window is enabled for the type to reach the first SetMode call.
 */
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
    public class LeaderboardController : WindowController
    {
        /// <summary>
        /// Each SetMode call turns this into a boolean that is true only for GLOBAL.
        /// </summary>
        public enum LeaderboardFilter
        {
            GLOBAL = 0,
            LOCAL = 1
        }

        /// <summary>
        /// The numeric values double as indices into _LeaderboardTabButtons, so the buttons must be
        /// ordered Users, Guilds, Friends in the inspector.
        /// </summary>
        public enum LeaderboardMode
        {
            Users = 0,
            Guilds = 1,
            Friends = 2
        }

        [SerializeField]
        private LeaderboardScrollViewController _LeaderboardScrollview = null;
        [SerializeField]
        private ButtonBaseController[] _LeaderboardTabButtons = null;

        private LeaderboardMode _currentLeaderboardMode;
        private LeaderboardFilter _currentLeaderboardFilter;
        /// <summary>
        /// Read only when SetMode is next called. Changing it while the window is open does not
        /// reload the list by itself.
        /// </summary>
        private LeaderboardType _leaderboardType;

        // ------------------------------------------
        // PUBLIC METHODS
        // ------------------------------------------

        public void SetLeaderboardType(LeaderboardType leaderboardType)
        {
            _leaderboardType = leaderboardType;
        }
        // ------------------------------------------
        // CLASS METHODS
        // ------------------------------------------

        void OnEnable()
        {
            // Every enable starts over on the global users view, so a reopened window does not
            // keep the tab last used.
            _currentLeaderboardFilter = LeaderboardFilter.GLOBAL;
            _currentLeaderboardMode = LeaderboardMode.Users;

            _LeaderboardScrollview.SetMode(_currentLeaderboardMode, _currentLeaderboardFilter == LeaderboardFilter.GLOBAL, _leaderboardType);
            SetPopupView();
            SetTopButtonStates();

            // The button whose index equals the mode value gets SELECTED, and every other button
            // gets ACTIVE. With Guilds (1), button 1 is selected and buttons 0 and 2 are active.
            for (int i = 0; i < _LeaderboardTabButtons.Length; i++)
            {
                if (i == (int)_currentLeaderboardMode)
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.SELECTED);
                }
                else
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.ACTIVE);
                }
            }
        }

        // ------------------------------------------

        public void OnClickPlayer()
        {
            // Returning early avoids asking the scroll view to reload the list it is already
            // showing.
            if (_currentLeaderboardMode == LeaderboardMode.Users)
            {
                return;
            }

            _currentLeaderboardMode = LeaderboardMode.Users;

            _LeaderboardScrollview.SetMode(_currentLeaderboardMode, _currentLeaderboardFilter == LeaderboardFilter.GLOBAL, _leaderboardType);
            SetTopButtonStates();

            for (int i = 0; i < _LeaderboardTabButtons.Length; i++)
            {
                if (i == (int)_currentLeaderboardMode)
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.SELECTED);
                }
                else
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.ACTIVE);
                }
            }
        }

        // ------------------------------------------

        public void OnClickGuild()
        {
            // Same early return as OnClickPlayer, here for the guilds tab.
            if (_currentLeaderboardMode == LeaderboardMode.Guilds)
            {
                return;
            }

            _currentLeaderboardMode = LeaderboardMode.Guilds;

            _LeaderboardScrollview.SetMode(_currentLeaderboardMode, _currentLeaderboardFilter == LeaderboardFilter.GLOBAL, _leaderboardType);
            SetTopButtonStates();

            for (int i = 0; i < _LeaderboardTabButtons.Length; i++)
            {
                if (i == (int)_currentLeaderboardMode)
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.SELECTED);
                }
                else
                {
                    _LeaderboardTabButtons[i].SetState(ButtonState.ACTIVE);
                }
            }
        }

        // ------------------------------------------
        // PRIVATE METHODS
        // ------------------------------------------

        private void SetTopButtonStates()
        {
        }

        private void SetPopupView()
        {
        }
    }
}
