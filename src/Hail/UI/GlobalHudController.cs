/*
 * Builds the persistent menu HUD. Init loads the bottom and top bars as children, gives the top
 * bar a store shortcut and opens the main hub screen with the mode config. Toggle hides the whole
 * HUD by moving it far up and restores the remembered position. ToggleTopBar fades the top bar and
 * its input, but keeps it visible when the hub screen or the bar asks for that. Level-up configs
 * are queued by level and shown one at a time by a single coroutine, each only once no popup
 * window is open.
 */
using System.Collections;
using System.Collections.Generic;
using Hail;
using Hail.UI;
using BELNEZA.Events;
using UnityEngine;

namespace Hail.UI
{
public class GlobalHudController : WindowController
{
    #region variables
    /// <summary>
    /// Zero means no position has been recorded yet, and Toggle(true) does nothing until one has
    /// been.
    /// </summary>
    private Vector3 _originPos = Vector3.zero;
    private Vector3 _topBarOrigin = Vector3.zero;
    private MainHubController _mainHubController;
    private List<PlayerLevelUpController.Config> _levelUpConfigs = new List<PlayerLevelUpController.Config>();
    private HailMenuMode.Config _config;
    private bool _yieldLevelUpRoutineRunning;
    #endregion // variables

    #region properties
    public GlobalBottomBarController BottomBar { get; private set; }
    public GlobalTopBarController TopBar { get; private set; }
    #endregion // properties

    #region methods
    public void Init(HailMenuMode.Config config)
    {
        _config = config;

        BottomBar = UIPrefabsManager.Load<GlobalBottomBarController>(Constants.GlobalPath + "GlobalBottomBar");
        BottomBar.transform.SetParent(this.transform, false);

        TopBar = UIPrefabsManager.Load<GlobalTopBarController>(Constants.GlobalPath + "GlobalTopBar");
        // The top bar's store shortcut goes to GoToStoreSection, which switches the hub to its
        // Rewards tab.
        TopBar.Init(GoToStoreSection);
        TopBar.transform.SetParent(this.transform, false);

        // Must run after _config is set, since the hub is initialised with it.
        SetupMainHub();
    }

    public void Toggle(bool on)
    {
        if(on)
        {
            if(_originPos != Vector3.zero)
            {
                this.transform.position = _originPos;
            }
        }
        else
        {
            if(_originPos == Vector3.zero)
            {
                // The position is recorded only on the first hide, so repeated hides keep the real
                // position instead of the off-screen one.
                _originPos = transform.position;
            }
            // The HUD is moved to y 1000 in world units rather than deactivated.
            this.transform.position = new Vector3(0, 1000, 0);
        }
    }
    
    public void ToggleTopBar(bool on)
    {
        if(on)
        {
            TopBar.CanvasGroup.blocksRaycasts = true;
            TopBar.CanvasGroup.interactable = true;
            LeanTween.alphaCanvas(TopBar.CanvasGroup, 1f, 0.3f);
        }
        else
        {
            // Hide requests are ignored while the hub says the current screen shows the bar or
            // while the bar is forced visible.
            if(_mainHubController.ShouldShowBarForCurrentScreen() || TopBar.forceVisible)
            {
                return;
            }
            // Input is cut at once while the 0.3 second fade runs, so the fading bar cannot be
            // tapped.
            TopBar.CanvasGroup.blocksRaycasts = false;
            TopBar.CanvasGroup.interactable = false;
            LeanTween.alphaCanvas(TopBar.CanvasGroup, 0f, 0.3f);
        }
    }

    private void SetupMainHub()
    {
        _mainHubController = WindowsManager.Open<MainHubController>("Hail/2.0_MainHub/MainHub", UILayer.SCREEN);
        _mainHubController.Init(_config);
    }
    
    public void GoToStoreSection(StoreController.Section section)
    {
        _mainHubController.GoToTab(MainHubController.HubScreens.Rewards);
        StoreTabController storeTabController = _mainHubController.GetHubTabController<StoreTabController>(MainHubController.HubScreens.Rewards);
        // The section opens only when the Rewards tab has a StoreTabController; otherwise only the
        // tab switch happens.
        if(storeTabController != null)
        {
            storeTabController.GoToSection(section);
        }
    }

    public void AddLevelUpConfig(PlayerLevelUpController.Config config)
    {
        if(config != null)
        {
            bool validLevel = true;
            // A config whose NewLevel is already waiting in the list is dropped; levels already
            // shown and removed can be queued again.
            for(int i = 0; i < _levelUpConfigs.Count; i++)
            {
                if(_levelUpConfigs[i].NewLevel == config.NewLevel)
                {
                    validLevel = false;
                }
            }

            if(validLevel)
            {
                _levelUpConfigs.Add(config);
                // The running flag keeps a single coroutine draining the list, and configs added
                // while it runs are picked up by its loop.
                if(!_yieldLevelUpRoutineRunning)
                {
                    StartCoroutine(ShowPlayerLevelUpRoutine());
                }
            }
        }
    }

    private IEnumerator ShowPlayerLevelUpRoutine()
    {
        _yieldLevelUpRoutineRunning = true;
        while(_levelUpConfigs.Count > 0)
        {
            // Waits frame by frame until the popup layer is empty, and that includes the previous
            // level-up window, since it opens on the popup layer too.
            while(WindowsManager.GetWindowCountForLayer(UILayer.POPUP) > 0)
            {
                yield return null;
            }

            ShowPlayerLevelUp(_levelUpConfigs[0]);
            _levelUpConfigs.RemoveAt(0);
            // Yields one frame before the next check; the level-up popup just opened then holds
            // the next one back until it closes.
            yield return null;
        }
        _yieldLevelUpRoutineRunning = false;
    }

    private void ShowPlayerLevelUp(PlayerLevelUpController.Config config)
    {
        PlayerLevelUpController ctrl = WindowsManager.Open<PlayerLevelUpController>("Hail/3.0_DeckManagement/3.2_PlayerLevelUp", UILayer.POPUP);
        ctrl.Init(config);
    }
    #endregion // methods
}
}
