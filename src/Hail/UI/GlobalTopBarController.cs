/*
 * Keeps the global top bar's level, XP bar and two currency counters in step with the player's
 * stats, and flies reward effects into them. Stats are read from the registered provider into a
 * TopBarStats snapshot and shown either at once or animated. The last shown snapshot is kept so XP
 * animations can detect a level up and currency changes can apply a difference. While enabled, the
 * bar refreshes on each USER_STATS_UPDATED event unless updates are locked, which lets reward
 * flows hold the old values until their effect lands. Static helpers find the bar through the
 * overlay layer's GlobalHudController and do nothing when it has none.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BELNEZA.Keystone;
using Melreno.UI;
using BELNEZA.Keystone.UI;
using BELNEZA.Keystone.Services;
using BELNEZA.Events;
using BELNEZA.Client.Model;

namespace Hail.UI {
    public class GlobalTopBarController : UIMonoBehaviour {
        
        /// <summary>
        /// Snapshot of the values the bar shows; XpRequired is the value GetRequiredXpForLevel
        /// gives for Level + 1 and serves as the XP bar's denominator.
        /// </summary>
        public class TopBarStats {
            public int Level;
            public int Xp;
            public int XpRequired;
            public int SoftCurrency;
            public int HardCurrency;
        }

        #region Variables
        
        [SerializeField] private ProgressBarController _PlayerXpBar;
        [SerializeField] private TextMeshProUGUI _PlayerXpText;
        [SerializeField] private UserStatBaseController _SoftCurrency;
        [SerializeField] private UserStatBaseController _HardCurrency;
        
        [SerializeField] private UserStatBaseController _PlayerLevel;

        /// <summary>
        /// Buttons that lead to the store; ToggleStoreButtons shows or hides all of them together.
        /// </summary>
        [SerializeField] private List<GameObject> _StoreButtons;

        /// <summary>
        /// Fetches the stat provider from the service locator on first use and caches it; each read
        /// then returns that provider's current UserStat.
        /// </summary>
        private BELNEZA.Client.Model.UserStat UserStat { 
            get  {
                if (_statsProvider == null) { 
                    _statsProvider = ServiceLocator.Get<IUserStatProvider>();
                }
                return _statsProvider.UserStat;
            }
        }

        private CanvasGroup _canvasGroup; 
        /// <summary>
        /// Returns the CanvasGroup on this object, adding one the first time if none exists, so it
        /// does not return null while the object exists.
        /// </summary>
        public CanvasGroup CanvasGroup { 
            get {
                if(_canvasGroup == null) {
                    _canvasGroup = gameObject.GetComponent<CanvasGroup>();
                    if (_canvasGroup == null) { 
                        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return _canvasGroup;
            }
        }

        private RectTransform _rectTransform;
        public RectTransform RectTransform {
            get {
                if(_rectTransform == null) {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }
        
        /// <summary>
        /// Static, so it counts fly sequences started through PlayCurrencyFlySequence across all
        /// instances; it is clamped back to zero when a sequence ends.
        /// </summary>
        private static int _flySequenceCounter = 0;
        /// <summary>
        /// True while anything on the bar is still moving: a counted fly sequence, a currency
        /// counter or XP bar animation, or a flying effect object that has not landed yet.
        /// </summary>
        public bool forceVisible { 
            get {
                return _flySequenceCounter > 0 || _SoftCurrency.Animating || _HardCurrency.Animating || _PlayerXpBar.IsPlaying() || _flyingFXList.Count > 0; 
            }
        }
        /// <summary>
        /// Values currently on screen; animated XP updates compare against its Level to detect a
        /// level up, and currency updates add their difference to it.
        /// </summary>
        private TopBarStats _lastStats = new TopBarStats();
        private IUserStatProvider _statsProvider;
        /// <summary>
        /// Effect objects in flight, added by FlyFx and removed when their tween completes.
        /// </summary>
        private List<GameObject> _flyingFXList = new List<GameObject>();
        /// <summary>
        /// When true, stat events and animated updates are ignored so the shown values stay put;
        /// cleared by UpdateBarValues, AnimateBarValues and the XP branch of a fly sequence.
        /// </summary>
        private bool _lockUpdates = false;
        /// <summary>
        /// Store navigation callback supplied by Init; until it is set, the plus buttons do
        /// nothing.
        /// </summary>
        private Action<StoreController.Section> _onGoToStoreSection;

        #endregion Variables

        #region UI_Events

        public void OnClickPlusSoftCurrency() { 

            GoToStoreSection(StoreController.Section.SoftCurrency);
        }

        public void OnClickPlusHardCurrency() { 

            GoToStoreSection(StoreController.Section.HardCurrency);
        }

        private void GoToStoreSection(StoreController.Section section) {
            
            if (_onGoToStoreSection != null) { 

                _onGoToStoreSection(section);
            }
        }

        /// <summary>
        /// Opens the settings popup on the popup layer and initialises it straight away.
        /// </summary>
        public void OnClickSettings() { 
        
            SettingsPopupController controller = WindowsManager.Open<SettingsPopupController>("Hail/2.0_MainHub/8.0_Settings", UILayer.POPUP);
            controller.Init();
        }

        #endregion UI_Events

        #region Events           

        public void Init(Action<StoreController.Section> onGoToStoreSection) { 
        
            _onGoToStoreSection = onGoToStoreSection;

            // The store buttons are shown only once the Rewards hub screen is unlocked.
            ToggleStoreButtons(MainHubTabLockedController.IsScreenLocked(MainHubController.HubScreens.Rewards) == false);
        }

        private void OnEnable() {
            
            // Events are not received while disabled, so the bar catches up from the current stats
            // before it subscribes again.
            InternalUpdateBarValues(CreateUpdateTopBarStats());
            GameEventsManager.Instance.RegisterListener("USER_STATS_UPDATED", OnUserStatUpdatedEvent);
        }

        private void OnDisable() {
            
            GameEventsManager.Instance.UnregisterListener("USER_STATS_UPDATED", OnUserStatUpdatedEvent);
        }
        
        private void OnUserStatUpdatedEvent() {
        
            // Skipped while locked; the new values appear only with a later update made after the
            // lock is cleared.
            if (_lockUpdates) {
                return;            
            }

            InternalUpdateBarValues(CreateUpdateTopBarStats());
        }

        private TopBarStats CreateUpdateTopBarStats() {
        
            TopBarStats stats = new TopBarStats();
            stats.Level = (int)UserStat.Level;
            stats.Xp = (int)UserStat.XP;
            // Required XP is taken for the next level. For example, a level 4 player gets the
            // requirement for level 5.
            stats.XpRequired = GamedataProvider.Gamedata.PlayerExperience.GetRequiredXpForLevel(stats.Level + 1);
            stats.SoftCurrency = (int)UserStat.SoftCurrency;
            // Hard currency uses TotalPremiumCurrency, and the other provider values are cast down
            // to int.
            stats.HardCurrency = UserStat.TotalPremiumCurrency;

            return stats;
        }

        /// <summary>
        /// Sets level, currencies and XP immediately, without animation and regardless of the lock;
        /// the snapshot object itself becomes the new shown state.
        /// </summary>
        private void InternalUpdateBarValues(TopBarStats newStats) { 
         
            _PlayerLevel.Set(newStats.Level, false, false);
            _SoftCurrency.Set(newStats.SoftCurrency, false, false);
            _HardCurrency.Set(newStats.HardCurrency, false, false);

            SetXP(newStats);

            _lastStats = newStats;
        }

        private void InternalUpdateBarValuesAnimated(TopBarStats newStats, Action onComplete = null) { 

            // While locked, nothing is animated, _lastStats is left unchanged and onComplete is
            // not called.
            if (_lockUpdates) { 
                return;
            }

            _SoftCurrency.SetAnimated(newStats.SoftCurrency);
            _HardCurrency.SetAnimated(newStats.HardCurrency);
            // Currencies start animating in parallel. _lastStats is replaced only after the XP
            // animation ends, so SetXpAnimated keeps seeing the previous level throughout, and
            // onComplete runs at that same moment.
            SetXpAnimated(newStats, () => {

                _lastStats = newStats;

                if (onComplete != null) {
                    onComplete();            
                }
            });
        }

        private void SetXP(TopBarStats newStats) { 

            // Set player XP 
            if (_PlayerXpBar != null) {
                
                int maxLevel = GamedataProvider.Gamedata.PlayerExperience.GetMaxLevel();
                // At or above the maximum level, the bar is shown full with a localized max-level
                // label instead of numbers.
                if (newStats.Level >= maxLevel) {
                    _PlayerXpBar.Set(1f, LocalizationProvider.Localize("ID_TOPBAR_MAX_LEVEL"));
                }
                else {

                    // Example: Xp 150 and XpRequired 600 give a fill of 0.25 and the label
                    // "150/600".
                    float newXpPercent = (float)newStats.Xp/(float)newStats.XpRequired;
                    string textValue = newStats.Xp.ToString() + "/" + newStats.XpRequired;
                    _PlayerXpBar.Set(newXpPercent, textValue);
                }
            }
        }

        /// <summary>
        /// Animates the XP bar from the last shown snapshot to newStats by one of three paths:
        /// reaching or staying at max level, a level up, or progress within the same level.
        /// </summary>
        private void SetXpAnimated(TopBarStats newStats, Action onComplete) { 

            int maxLevel = GamedataProvider.Gamedata.PlayerExperience.GetMaxLevel();
            int currentLevel = _lastStats.Level;
            int newLevel = newStats.Level;

            if (_PlayerXpBar != null) {
                if (newLevel >= maxLevel) {
                    // Max level has just been reached. The bar fills to the previous level's
                    // requirement over itself, a ratio of 1, and then switches to the max label.
                    if (currentLevel < newLevel) {
                        int currentXpRequired = _lastStats.XpRequired;
                        int targetXpRequired = currentXpRequired;
                        AnimateXpBar(targetXp: currentXpRequired, targetRequired: targetXpRequired, onComplete: () => {
                            _PlayerXpBar.Set(1f, LocalizationProvider.Localize("ID_TOPBAR_MAX_LEVEL"));
                            if (onComplete != null) {
                                onComplete();
                            }
                        });
                    } else { 
                        // Already at max level, so there is no animation, only the full bar and
                        // its label.
                        _PlayerXpBar.Set(1f, LocalizationProvider.Localize("ID_TOPBAR_MAX_LEVEL"));
                        if (onComplete != null) {
                            onComplete();
                        }
                    }
                }
                else {

                    float newPercent = GamedataProvider.Gamedata.PlayerExperience.CompletedLevelPercentage((int)UserStat.Level, (int)UserStat.XP);
                    // A level up is detected against the last shown level, and only one
                    // fill-and-reset cycle runs even if several levels were gained. Example: shown
                    // level 4 with 600 required, new level 5 with 100 of 800 XP. The bar fills to
                    // 600/600, the level counter animates to 5, the bar resets to 0/800, then it
                    // animates to 100/800 (0.125).
                    if (newLevel > currentLevel) {
                        
                        // Level up
                        BELNEZA.Client.Gamedata.PlayerExperienceData leveldata = GamedataProvider.Gamedata.PlayerExperience.FindByPK(currentLevel+1);
                        int newLevelXpRequired = leveldata.XpReq;

                        // Animate to the end for current level
                        AnimateXpBar(targetXp: _lastStats.XpRequired, targetRequired:_lastStats.XpRequired, onComplete: () => { 
                            
                            // Level up
                            _PlayerLevel.Set((int)UserStat.Level, true, false); // all arguments false apart from animate to simulate a level up fx

                            // Reset for the new level
                            _PlayerXpBar.Set(0f, "0/" + newStats.XpRequired);

                            // And animate to the new value
                            AnimateXpBar(targetXp: newStats.Xp, targetRequired: newStats.XpRequired, onComplete: () => { 
                                if (onComplete != null) {
                                    onComplete();
                                }
                            });
                        });
                    }
                    else {

                        // Normal Animation
                        AnimateXpBar(targetXp: newStats.Xp, targetRequired: newStats.XpRequired, onComplete: () => { 
                            if (onComplete != null) {
                                onComplete();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Animates the label to "targetXp/targetRequired" over one second and the bar fill to
        /// their ratio; onComplete is tied to the bar's animation, not the text's.
        /// </summary>
        private void AnimateXpBar(int targetXp, int targetRequired, Action onComplete) {
            global::UI.TMProExtension.Animate(_PlayerXpText, targetXp + "/" + targetRequired, 1f);
            _PlayerXpBar.Animate((float)targetXp/(float)targetRequired, onComplete: () => {
                if (onComplete != null) {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Static entry that finds the overlay's top bar and refreshes it without animation.
        /// </summary>
        public static void UpdateValues() { 
            
            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {
                _instance.UpdateBarValues();             
            }
        }

        public void UpdateBarValues() { 
            
            // Clearing the lock here means a plain refresh also ends any hold set by LockUpdates.
            _lockUpdates = false;
            InternalUpdateBarValues(CreateUpdateTopBarStats());

        }

        /// <summary>
        /// Clears the lock first because InternalUpdateBarValuesAnimated does nothing while locked,
        /// then animates from the shown values to the current stats.
        /// </summary>
        public static void AnimateBarValues(Action onComplete = null) { 
            
            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {

                _instance._lockUpdates = false;
                _instance.InternalUpdateBarValuesAnimated(_instance.CreateUpdateTopBarStats(), onComplete);
            }
        }

        /// <summary>
        /// Used when we are manually adding currency as a result of a match so that we don't automatically 
        /// update the view.  The view will show a fly fx that upon complete will then display the new 
        /// values
        /// </summary>
        public static void LockUpdates(bool locked) { 

            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {
                _instance.LockStatUpdates(locked);            
            }      
        }

        public void LockStatUpdates(bool locked) { 
        
            _lockUpdates = locked;
        }

        /// <summary>
        /// Selects which effect prefab and target FlyFx uses, and which stat a fly sequence updates
        /// when the effect lands.
        /// </summary>
        public enum FXStatType { 

            Xp,
            SoftCurrency,
            HardCurrency            
        }

        /// <summary>
        /// Shows a "+value" callout at origin, flies the matching effect to its stat when the
        /// callout finishes, then animates that stat once the effect lands. Each call raises the
        /// static counter and forces the top bar on. The matching decrement comes only when the
        /// stat animation completes, right after the caller's onComplete.
        /// </summary>
        public static void PlayCurrencyFlySequence(int value, Color calloutTextColor, Vector3 origin, FXStatType type, Action onComplete = null) {

            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance == null) {
                return;
            }

            _flySequenceCounter ++;

            WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).ToggleTopBar(on:true);

            // Show a amount of xp text
            GlobalCalloutsController.ShowCallout("+" + value, calloutTextColor, origin, "Hail/0.0_Global/CurrencyTextCallout", () => {
                
                _instance.InternalPlayFlyFx(origin, type, () => { 

                    Action reduceCounterAction = () => { 
                        
                        // On complete...
                        if (onComplete != null) {
                            onComplete();                    
                        } 
                        
                        _flySequenceCounter --;
                        // The top bar is hidden only when the last overlapping sequence ends, with
                        // the counter clamped at zero; earlier finishers leave it visible.
                        if (_flySequenceCounter <= 0) {
                            _flySequenceCounter = 0;
                            WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).ToggleTopBar(on:false);
                        }
                    };

                    if (type == FXStatType.SoftCurrency) {

                        // Currency landings apply value as a difference to the shown amount, e.g.
                        // 1000 shown plus 250 becomes 1250. The lock is lifted only while the
                        // animation is started and is then restored, so the caller's hold on stat
                        // events continues.
                        bool wasLocked = _instance._lockUpdates;
                        _instance._lockUpdates = false;
                        _instance.InternalUpdateSoftCurrency(value, true, reduceCounterAction);
                        _instance._lockUpdates = wasLocked;
                    }
                    else if (type == FXStatType.HardCurrency) {
                        
                        bool wasLocked = _instance._lockUpdates;
                        _instance._lockUpdates = false;
                        _instance.InternalUpdateHardCurrency(value, true, reduceCounterAction);
                        _instance._lockUpdates = wasLocked;
                    }
                    else {

                        // XP landings instead clear the lock for good and animate to the full
                        // current stats read from the provider.
                        _instance._lockUpdates = false;
                        _instance.InternalUpdateBarValuesAnimated(_instance.CreateUpdateTopBarStats(), reduceCounterAction);
                    }
                });
            });        
        }        

        public static void PlayFlyFX(Vector3 origin, FXStatType type, Action onComplete = null) {
            
            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {
                 _instance.InternalPlayFlyFx(origin, type, onComplete);           
            }          
        }

        /// <summary>
        /// Picks the prefab and the target stat for the type; XP flies to the level counter's
        /// effect target.
        /// </summary>
        public void InternalPlayFlyFx(Vector3 origin, FXStatType type, Action onComplete = null) {
                 
            switch (type) {

                case FXStatType.Xp: {
                    FlyFx("Hail/FX/pf_fx_ui_stat_xp", origin, _PlayerLevel.FxTarget, onComplete);
                    break;
                }

                case FXStatType.SoftCurrency: {
                    FlyFx("Hail/FX/pf_fx_ui_stat_soft", origin, _SoftCurrency.FxTarget, onComplete);
                    break;
                }

                case FXStatType.HardCurrency: {

                    FlyFx("Hail/FX/pf_fx_ui_stat_hard", origin, _HardCurrency.FxTarget, onComplete);
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the effect, places it on the overlay canvas at startPos and tweens it linearly for
        /// one second to the target's position as read at the start. While in flight, it sits in
        /// _flyingFXList, which keeps forceVisible true.
        /// </summary>
        private void FlyFx(string fxPath, Vector3 startPos, UIFXController target, Action onComplete) {

            GameObject fxObj = UIPrefabsManager.Load(fxPath);
            WindowsManager.AddToCanvas(fxObj, UILayer.OVERLAY);
            fxObj.transform.position = startPos;
                    
            _flyingFXList.Add(fxObj);
            LeanTween.move(fxObj, target.transform.position, 1f).setEase(LeanTweenType.linear).setOnComplete(() => { 
                
                // On complete...
                if (onComplete != null) {
                    onComplete();                    
                } 

                // The target's landing effect plays after onComplete; the Unity null check skips
                // it if the target was destroyed during the flight.
                if (target != null) { 
                    target.PlayEC();
                }
                
                // Untracking and removal come last, so forceVisible stays true through the
                // callbacks above.
                _flyingFXList.Remove(fxObj);
                WindowsManager.RemoveFromCanvas(fxObj);
            });
        }

        /// <summary>
        /// Static overloads either look up the overlay's top bar or take one explicitly; a null bar
        /// is ignored.
        /// </summary>
        public static void UpdateSoftCurrency(bool animated = false, int difference = 0, Action onComplete = null) { 

            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {                             
                _instance.InternalUpdateSoftCurrency(difference, animated, onComplete);                
            }
        }

        public static void UpdateSoftCurrency(GlobalTopBarController topBar, bool animated = false, int difference = 0, Action onComplete = null) { 
           
            if (topBar != null) {                             
                topBar.InternalUpdateSoftCurrency(difference, animated, onComplete);                
            }
        }

        /// <summary>
        /// A difference of 0 resyncs the shown soft currency from the provider; any other value is
        /// added to the shown amount, e.g. 300 with -50 shows 250. _lastStats is edited in place
        /// and passed on, so the animated path compares it with itself, finds no level change and
        /// only replays the XP bar to its current values. The animated path honours the lock; the
        /// immediate path does not.
        /// </summary>
        public void InternalUpdateSoftCurrency(int difference, bool animated, Action onComplete) {
            
            if (difference == 0) {
                _lastStats.SoftCurrency = (int)UserStat.SoftCurrency;
            }
            else {
                _lastStats.SoftCurrency += difference;
            }
            
            if (animated) {
                InternalUpdateBarValuesAnimated(_lastStats, onComplete);                
            }
            else {
                InternalUpdateBarValues(_lastStats);
            }        
        }

        public static void UpdateHardCurrency(bool animated = false, int difference = 0, Action onComplete = null) { 
            
            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {                             
                _instance.InternalUpdateHardCurrency(difference, animated, onComplete);                
            }
        }

        public static void UpdateHardCurrency(GlobalTopBarController topBar, bool animated = false, int difference = 0, Action onComplete = null) { 
            
            if (topBar != null) {                             
                topBar.InternalUpdateHardCurrency(difference, animated, onComplete);                
            }
        }

        /// <summary>
        /// Follows the same rules as InternalUpdateSoftCurrency, resyncing from
        /// TotalPremiumCurrency when the difference is 0.
        /// </summary>
        public void InternalUpdateHardCurrency(int difference, bool animated, Action onComplete) { 

            if (difference == 0) {
                _lastStats.HardCurrency = UserStat.TotalPremiumCurrency;
            }
            else {
                _lastStats.HardCurrency += difference;
            }

            if(animated) {
                InternalUpdateBarValuesAnimated(_lastStats, onComplete);                
            }
            else {
                InternalUpdateBarValues(_lastStats);
            }        
        }
        
        
        #endregion Events
        
        public void ToggleStoreButtons(bool on) { 

            for (int i=0; i<_StoreButtons.Count; i++) { 
            
                _StoreButtons[i].SetActive(on);
            }
        }
        
        /// <summary>
        /// Returns the bar's sizeDelta, or Vector2.one when the overlay has no top bar.
        /// </summary>
        public static Vector2 GetSize() { 

            GlobalTopBarController _instance = WindowsManager.GetLayerComponent<GlobalHudController>(UILayer.OVERLAY).TopBar;
            if (_instance != null) {
                return _instance.RectTransform.sizeDelta;
            }
            return Vector2.one;
        }
    }
}
