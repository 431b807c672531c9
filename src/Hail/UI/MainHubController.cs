/*
 * Runs the main hub as a tab view. It supplies one tab per configured hub screen, builds the
 * matching bottom bar buttons, and updates the bottom bar highlight and top bar visibility
 * whenever the tab changes. Init must run before OnTabsSetup, because it stores the config and
 * finds the GlobalHudController that setup uses, and it registers this object as the tab view's
 * delegate and listener. Tab locks are refreshed at setup and on each PLAYER_LEVEL_UP event when
 * FTE is enabled. Some methods index tabs by HubScreens value while others search _HubScreens, so
 * the two agree only when the list follows enum order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Keystone;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using UI;

namespace Hail.UI {

    public class MainHubController : WindowController, ITabViewDelegate, ITabViewListener {

        public enum HubScreens { Rewards, Loadout, Battle, Chat, Rankings};

        [SerializeField] private ScrollTabView	_TabView;

        /// <summary>
        /// Screens to create, in tab order; position i is tab i and uses the i-th entry of
        /// HubIconSprites.
        /// </summary>
        [SerializeField] private List<HubScreens> _HubScreens = new List<HubScreens>();
        /// <summary>
        /// At setup, each listed screen's tab is moved to the end of the sibling order in turn, so
        /// later entries are drawn over earlier ones.
        /// </summary>
        [SerializeField] private List<HubScreens> _HierarchyOrder = new List<HubScreens>();
        /// <summary>
        /// Screens during which the top bar is hidden.
        /// </summary>
        [SerializeField] private List<HubScreens> _NoTopBarScreens = new List<HubScreens>();
        /// <summary>
        /// Default tab; Init overwrites it from the config, and it is used directly as a tab index.
        /// </summary>
        [SerializeField] private HubScreens _StartScreen = HubScreens.Battle;
        
        private GlobalHudController hudController;   

        private HailMenuMode.Config _config;

        /// <summary>
        /// Icon sprite names matched to tabs by position, so at most five screens can get bottom
        /// bar buttons.
        /// </summary>
        private string[] HubIconSprites = new string[] {
            "icon_store",
            "icon_deckmanagement",
            "icon_hub",
            "icon_guilds",
            "icon_events"
        };

        protected override void Awake()
        {
            base.Awake();
            // Registered in Awake and removed in OnDestroy, so tab locks follow level ups for the
            // window's whole lifetime.
            GameEventsManager.Instance.RegisterListener("PLAYER_LEVEL_UP", SetTabLockedStates);
        }

        private void OnDestroy()
        {
            GameEventsManager.Instance.UnregisterListener("PLAYER_LEVEL_UP", SetTabLockedStates);
        }

        public void Init(HailMenuMode.Config config) {

            _config = config;
            _StartScreen = config.HubScreen;
            hudController = UnityEngine.Object.FindObjectOfType<GlobalHudController>();
            _TabView.TabViewDelegate = this;
            _TabView.AddListener(this);
        }

        private void SetupBottomBar()
        {
            var btnConfigs = new List<GlobalBottomBarController.BtnConfig>();
            for(int i = 0; i < _HubScreens.Count; ++i)
            {
                // Each button's id is the lowercased screen name; for example, Battle gives
                // "battle".
                btnConfigs.Add(CreateBottomBarButtonConfig(i, _HubScreens[i].ToString().ToLower()));
            }
            
            hudController.BottomBar.Init(btnConfigs);
        }
        
        /// <summary>
        /// The click action captures index and id, so each button selects its own tab with a
        /// non-immediate transition.
        /// </summary>
        private GlobalBottomBarController.BtnConfig CreateBottomBarButtonConfig(int index, string id)
        {
            return new GlobalBottomBarController.BtnConfig
            {
                Id = id,
                SpritePath = HubIconSprites[index],
                ButtonClickAction = () => OnClickBottomBarButton(index, id),
            };
        }

        private void OnClickBottomBarButton(int index, string id)
        {
            _TabView.SelectTab(index, immediate: false);
        }

        /// <summary>
        /// Returns the screen at the current tab index, falling back to Battle when the index is
        /// outside _HubScreens.
        /// </summary>
        public HubScreens GetCurrentTabType() {
            int index = _TabView.CurrentTab;
            if (index >= 0 && index < _HubScreens.Count) {
                return _HubScreens[index];
            }
            return HubScreens.Battle;
        }

        /// <summary>
        /// Finds the tab by searching _HubScreens; does nothing when it is already current or when
        /// the screen has no tab.
        /// </summary>
        public void GoToTab(HubScreens tab) {

            int index = _HubScreens.IndexOf(tab);

            if (index == _TabView.CurrentTab) {
                return;
            }
        
            if (index >= 0 && index < _TabView.TabCount) {
                _TabView.SelectTab(index, immediate: false);
            }
        }

        /// <summary>
        /// Returns the tab's cell cast to T, or null when the screen has no tab or the cell is not
        /// a T.
        /// </summary>
        public T GetHubTabController<T>(HubScreens tab) where T : TabViewCell {
            
            T comp = null;
            int index = _HubScreens.IndexOf(tab);
            
            if (index >= 0 && index < _TabView.TabCount) {
                TabViewCell controller = _TabView.GetTab(index);
                if (controller != null) {
                    comp = controller as T;
                }
            }

            return comp;
        }

        /// <summary>
        /// Hands the match response to the HailMenuMode on the current game mode object, passing
        /// Battle as the hub screen.
        /// </summary>
        private void StartMasterScene(HailMatchFoundResponse matchResponse)
        {
            HailMenuMode hailMenuMode = GameModeManager.Instance.GameModeObject.GetComponent<HailMenuMode>();
            hailMenuMode.LoadIntoHailGameMode(matchResponse, MainHubController.HubScreens.Battle);
        }

        public int GetDefaultTab() { 
        
            // Casts the enum to an int, so this is the right tab only when _HubScreens follows
            // enum order.
            return (int)_StartScreen;
        }

        public List<TabViewCell> GetTabs() {

            List<TabViewCell> tabs = new List<TabViewCell>();

            for (int i=0; i<_HubScreens.Count; i++) {

                // Each prefab path ends in the lowercased screen name, e.g. MainHubTab_battle, and
                // every load advances the loading screen and the title screen's load count.
                MainHubTabController spawned = UIPrefabsManager.Load<MainHubTabController>("Hail/2.0_MainHub/MainHubTabs/MainHubTab_" + _HubScreens[i].ToString().ToLower());
                LoadingScreenManager.Instance.Progress();
                global::UI.TitleScreenController.currentLoadCount++;

                spawned.HubScreenType = _HubScreens[i];
                // Gives each tab its own CanvasGroup, set to block raycasts and be interactable.
                CanvasGroup screenCanvasGroup = spawned.gameObject.AddComponent<CanvasGroup>();
                screenCanvasGroup.blocksRaycasts = true;
                screenCanvasGroup.interactable = true;
                tabs.Add(spawned.tabViewComponent);
            }

            return tabs;
        }

        public void OnTabsSetup() {
            
            SetupBottomBar();
            
            // The Battle tab is looked up by enum value and given the config plus a callback that
            // starts the match scene.
            TabViewCell battleTab = _TabView.GetTab((int)HubScreens.Battle);
            if (battleTab != null) {
                PreBattleScreenController controller = battleTab.GetComponent<PreBattleScreenController>();
                controller.Init(_config, (matchResponse) => { StartMasterScene(matchResponse); });
            }

            for (int i = 0; i < _HierarchyOrder.Count; i++) {
                TabViewCell tab = _TabView.GetTab((int)_HierarchyOrder[i]);
                tab.transform.SetAsLastSibling();
            }

            this.SetTabLockedStates();

            // Lock overlays are applied first; then the default tab is selected immediately,
            // without a transition.
            _TabView.SelectTab(GetDefaultTab(), immediate: true);
        }

        private void SetTabLockedStates()
        {
            // Without FTE enabled, this method gives no tab a lock overlay.
            if (!Setup.FTEEnabled)
                return;
            for (int i = 0; i < _TabView.TabCount ; ++i) { 
            
                TabViewCell tab = _TabView.GetTab(i);
                MainHubTabController mhController = tab.GetComponent<MainHubTabController>();

                if (mhController != null)
                    mhController.UpdateTabLock();
            }
        }

        public void OnTabChange(int previousTab, int currentTab) { 

            hudController.BottomBar.SetCurrent(currentTab);
            // Broadcasts an event named after the tab, e.g. "hub_tab_selected_rankings" for
            // Rankings.
            GameEventsManager.Instance.BroadcastMessage("hub_tab_selected_" + _HubScreens[currentTab].ToString().ToLower());

            if (_NoTopBarScreens.Contains(_HubScreens[currentTab])) {
                hudController.ToggleTopBar(false);
            }
            else { 
                hudController.ToggleTopBar(true);
            }
        }

        /// <summary>
        /// Applies the same rule as OnTabChange to the current tab, whose index must lie inside
        /// _HubScreens.
        /// </summary>
        public bool ShouldShowBarForCurrentScreen() {
            
            if (_NoTopBarScreens.Contains(_HubScreens[_TabView.CurrentTab])) { 
                return false;
            }
            return true;
        }
    }
}
