/*
 * Sits on each hub tab prefab. It holds the screen type that MainHubController.GetTabs assigns and
 * a cached TabViewCell, and shows a locked overlay over the tab while its screen is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;

namespace Hail.UI {
    public class MainHubTabController : MonoBehaviour {

        internal MainHubController.HubScreens HubScreenType;

        private TabViewCell	_tabViewComponent;
        public TabViewCell tabViewComponent { 
            get {
                if(_tabViewComponent == null ) { 
                    _tabViewComponent = GetComponent<TabViewCell>();
                }            
                return _tabViewComponent;
            }
        }

        private MainHubTabLockedController _lockedView;

        /// <summary>
        /// Creates the overlay once when the screen is locked and destroys it when the screen
        /// unlocks; repeated calls in the same state change nothing.
        /// </summary>
        public void UpdateTabLock()
        {
            if (MainHubTabLockedController.IsScreenLocked(HubScreenType))
            {

                if (_lockedView == null) { 

                    MainHubTabLockedController lockViewPrefab = UIPrefabsManager.Load<MainHubTabLockedController>("Hail/2.0_MainHub/MainHubTabs/MainHubTab_locked");
                    // Parented without keeping world position and moved last so it covers the
                    // tab's content.
                    lockViewPrefab.transform.SetParent(transform, false);
                    lockViewPrefab.transform.SetAsLastSibling();
                    lockViewPrefab.Init(HubScreenType);
                    _lockedView = lockViewPrefab;
                }
            }
            else if (_lockedView != null)
            {
                Destroy(_lockedView.gameObject);
                _lockedView = null;
            }
        }
    }
}
