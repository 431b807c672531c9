/*
 * Shows the rankings tab. When the tab becomes active and the Rankings screen is not locked, it
 * reveals the content and the view and loads the leaderboard prefab under the view on first use
 * only; when the screen is locked, it hides the content. Leaving the tab hides the view but keeps
 * the loaded prefab for the next visit.
 */
using BELNEZA.Client;
using UnityEngine;

namespace Hail.UI
{
    public class RankingsTabController : BELNEZA.Keystone.UI.TabViewCell
    {
        [SerializeField] private GameObject _Content;
        [SerializeField] private GameObject _View;

        private GameObject _leaderboardScreen;


        public override void OnTabWillBecomeActive()
        {
            base.OnTabWillBecomeActive();

            // When the screen is locked, only the content is hidden; the view is left as it is and
            // nothing is loaded.
            if (MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Rankings))
            {
                ToggleContentVisible(false);
            }
            else
            {
                ToggleContentVisible(true);
                _View.SetActive(true);
                // The prefab is loaded once and then reused on later activations. A failed load
                // leaves the field null, so the next activation tries again.
                if (_leaderboardScreen == null)
                {
                    _leaderboardScreen = UIPrefabsManager.Load("Hail/Leaderboards/9.1_Leaderboards", false, true, false, false);
                    if (_leaderboardScreen != null)
                    {
                        // Passing false keeps the prefab's local position, rotation and scale
                        // relative to the view, rather than preserving its world placement.
                        _leaderboardScreen.transform.SetParent(_View.transform, false);
                    }
                }

            }
        }

        public override void OnTabDidBecomeInactive()
        {
            base.OnTabDidBecomeInactive();
            _View.SetActive(false);
        }

        private void ToggleContentVisible(bool visible)
        {
            // The activeSelf check skips SetActive when the content already has the wanted state.
            if (_Content != null && _Content.activeSelf != visible)
            {
                _Content.SetActive(visible);
            }
        }
    }
}
