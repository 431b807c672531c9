/*
 * Shows the active personal quest, or the guild quest when the guild flag is set, as a chest
 * widget with a progress bar, an open claimable state or a cooldown timer. SetUpQuest picks among
 * those states and records how much progress rose since the last stored value.
 * AnimateNewQuestProgress then plays that gain as icons flying into the bar once no popup is open.
 * ClaimQuest asks the server to claim a finished quest, shows the rewards in a chest-opening popup
 * and refreshes the widget, while quest events heard while enabled rerun setup, the animation or
 * both.
 */
using System;

using BELNEZA.Client.Gamedata;

using BELNEZA.Client;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UI;

using BELNEZA.Keystone.UI;

using TMPro;
using BELNEZA.Events;

using BELNEZA.Client.Model;

using BELNEZA.Client.Service;

namespace Hail.UI
{
    public class QuestGroupController : UIMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _QuestName;

        [SerializeField] private ProgressBarController _QuestProgress;
        [SerializeField] private UIImage _QuestIcon;

        [SerializeField] private TimerWidgetController _TimerController;

        [SerializeField] private Animation _Animation;
        [SerializeField] private Animation _ProgressIcon;
        /// <summary>
        /// Chooses guild rather than personal quest data and adds the guild listeners. It must not
        /// change while the object is enabled, because OnDisable unregisters based on the same
        /// flag.
        /// </summary>
        [SerializeField] private bool _IsGuildQuest;

        [SerializeField] private GameObject _OpenState;
        [SerializeField] private UIImage _OpenQuestIcon;

        private const string ANIM_GROUP_IDLE = "BtnStarChestGroupIdle";
        private const string ANIM_GROUP_READY = "BtnStarChestGroupOpen";
        private const string ANIM_GROUP_INCREASE = "BtnStarChestGroupIncrease";

        private const string ANIM_GROUP_COOLDOWN = "BtnStarChestGroupCooldown";

        /// <summary>
        /// Replaced from QuestManager on every SetUpQuest; null when no quest is active.
        /// </summary>
        private UserQuest _activeQuest = null;

        /// <summary>
        /// Progress gained since the last stored value, set by SetUpQuest and used by the
        /// animation. Example: stored 3 and current 5 gives 2.
        /// </summary>
        private int _lastProgressDelta = 0;

        private OpenGlobalTooltipComponent _tooltipComponent;
        #region MonoBehaviour
        private void Start()
        {
            _tooltipComponent = GetComponent<OpenGlobalTooltipComponent>();
        }

        private void OnDestroy()
        {
            if (_QuestIcon != null)
            {
                _QuestIcon.sprite = null;
            }
            if (_OpenQuestIcon != null)
            {
                _OpenQuestIcon.sprite = null;
            }
        }

        private void OnEnable()
        {
            // Setup runs before the listeners are added, so the widget is current as soon as it
            // shows. QUEST_UPDATED reruns setup and then the animation; QUEST_RECEIVED and guild
            // tab activation only run the animation.
            SetUpQuest();

            if (_IsGuildQuest)
            {
                GameEventsManager.Instance.RegisterListener("ON_GUILD_TAB_BECAME_ACTIVE", RefreshQuest);
                GameEventsManager.Instance.RegisterListener("ON_CURRENT_GUILD_UPDATED", SetUpQuest);
            }
            GameEventsManager.Instance.RegisterListener("QUEST_RECEIVED", RefreshQuest);
            GameEventsManager.Instance.RegisterListener("QUEST_UPDATED", SetUpAndRefreshQuest);
        }

        private void OnDisable()
        {
            if (_IsGuildQuest)
            {
                GameEventsManager.Instance.UnregisterListener("ON_GUILD_TAB_BECAME_ACTIVE", RefreshQuest);
                GameEventsManager.Instance.UnregisterListener("ON_CURRENT_GUILD_UPDATED", SetUpQuest);
            }
            GameEventsManager.Instance.UnregisterListener("QUEST_RECEIVED", RefreshQuest);
            GameEventsManager.Instance.UnregisterListener("QUEST_UPDATED", SetUpAndRefreshQuest);
        }
        #endregion

        /// <summary>
        /// The return value says whether there is a gain to show, but the routine starts whenever
        /// the object is active in the hierarchy, so onComplete and a final SetUpQuest still run
        /// with no gain. When inactive, nothing starts and onComplete is not called.
        /// </summary>
        public bool AnimateNewQuestProgress(Action onComplete = null)
        {
            bool animated = false;

            if (gameObject.activeInHierarchy)
            {
                animated = _lastProgressDelta > 0;

                StartCoroutine(AnimateNewQuestRoutine(onComplete));
            }

            return animated;
        }

        private IEnumerator AnimateNewQuestRoutine(Action onComplete)
        {
            // Waits one frame at a time until no window remains on the popup layer.
            while (WindowsManager.GetWindowCountForLayer(UILayer.POPUP) > 0)
            {
                yield return null;
            }
            if (_lastProgressDelta > 0)
            {
                // A local copy that the per-icon callback counts down. The spawner still receives
                // the starting value, because the argument is read before any icon returns.
                int deltaToAdd = _lastProgressDelta;

                FlyingIconSpawnerController spawner = UIPrefabsManager.Load<FlyingIconSpawnerController>("Hail/0.0_Global/FlyingObjectSpawner");

                WindowsManager.AddToCanvas(spawner.gameObject, UILayer.SCREEN);

                float timeToTarget = 1.0f;
                float interval = 0.2f;  //Interval (in seconds) when each item starts its trip to the target

                AudioManager.Instance.PlayFromAudioBank("ui_star_fly");

                bool animStarted = false;
                // On the first returned icon, the bar starts one fill to the full current progress
                // that lasts interval times gain seconds; each icon then raises the text by one.
                // Example: progress 5 of 10 with gain 2 fills to 0.5 over 0.4 s, showing 4/10 and
                // then 5/10.
                Action onItemReturn = () =>
                {
                    if (!animStarted)
                    {
                        _QuestProgress.Animate(_activeQuest.Progress / (float)_activeQuest.Total , null, interval * deltaToAdd);
                        animStarted = true;
                    }
                    PlayAnimation(ANIM_GROUP_INCREASE);
                    deltaToAdd--;
                    _QuestProgress.Text = (_activeQuest.Progress - deltaToAdd) + "/" + _activeQuest.Total;
                };

                // After the last icon: idle animation, caller notified, spawner removed, then
                // SetUpQuest reads the quest again. Progress was stored at the earlier setup, so
                // this pass finds no new gain and shows the plain or claimable state.
                Action onComplete1 = () =>
                {
                    if (_Animation != null)
                    {
                        _Animation.Stop();
                        PlayAnimation(ANIM_GROUP_IDLE);
                    }
                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    WindowsManager.RemoveFromCanvas(spawner.gameObject);

                    SetUpQuest();
                };

                spawner.SpawnObjects(deltaToAdd, spawner.transform.position, _ProgressIcon.transform.position, "Hail/CommonIcons/PVP/pf_icon_pvp_star_chest", onItemReturn, onComplete1, timeToTarget, interval, "_quest");
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                SetUpQuest();
            }
        }

        public void ClaimQuest()
        {
            // Claiming needs an unclaimed quest that is marked completed, with progress at or
            // above its total; otherwise no request is sent.
            if (_activeQuest == null || _activeQuest.Claimed || !_activeQuest.Completed || _activeQuest.Progress < _activeQuest.Total)
            {
                return;
            }

            WindowsManager.ShowLoading(LoadingViewType.SERVER);
            ClientManager.Instance.AchievementService.ClaimAchievement(_activeQuest.ID, _IsGuildQuest, (ResponseError err, ProductDropWrapper result) =>
             {
                 WindowsManager.HideLoading(LoadingViewType.SERVER);
                 // On error only the loading overlay is hidden; the quest stays unclaimed and the
                 // widget stays unchanged.
                 if (err != null)
                 {
                     return;
                 }
                 AchievementData questData = _activeQuest.GetQuestsData();

                 List<IConsumable> rewards = new List<IConsumable>();

                 // Server drops are used when present; the quest definition's rewards are shown
                 // only when the response has no drop list.
                 if (result != null && result.Drops != null)
                 {
                     foreach (ProductDrop drop in result.Drops)
                     {
                         rewards.Add(drop);
                     }
                 }
                 else
                 {
                     rewards = questData.Rewards;
                 }

                 List<TreasureRevealController.TreasureConfig> treasureConfigs = new List<TreasureRevealController.TreasureConfig>();

                 for (int i = 0; i < rewards.Count; i++)
                 {
                     TreasureRevealController.TreasureConfig treasure = new TreasureRevealController.TreasureConfig(rewards[i]);
                     treasureConfigs.Add(treasure);
                 }

                 TreasureRevealController.TreasureRevealConfig revealConfig = new TreasureRevealController.TreasureRevealConfig();
                 revealConfig.Treasures = treasureConfigs;
                 revealConfig.SortTreasures = true;
                 //Cache the last part of the product reward for the chest icon
                 string[] specialSplit = questData.ProductReward.Split('_');
                 // Example: a reward id a_b_c gives chest id c; an id with no underscore is used
                 // whole.
                 if (specialSplit != null && specialSplit.Length > 0)
                 {
                     revealConfig.ChestId = specialSplit[specialSplit.Length - 1];
                 }
                 TreasureRevealController rewardController = WindowsManager.Open<TreasureRevealController>("Hail/2.0_MainHub/2.2.2_ChestOpening", UILayer.POPUP, false);
                 rewardController.Init(revealConfig);

                 _activeQuest.Claimed = true;

                 QuestManager.RemoveQuestProgress(_activeQuest.ID);

                 QuestManager.Instance.OnQuestClaimed(_activeQuest.ID, _IsGuildQuest);
                 // Guild quests fetch achievements again and then run setup and the animation;
                 // personal quests are set up again from local data at once.
                 if (_IsGuildQuest)
                 {
                     ClientManager.Instance.AchievementService.GetAchievements(true, (ResponseError getAchErr, AchievementsQuestsResponse getAchRes) =>
                     {
                         SetUpAndRefreshQuest();
                     });
                 }
                 else
                 {
                     SetUpQuest();
                 }
             });
        }

        /// <summary>
        /// Reads the stored progress, replaces it with the current value and returns the
        /// difference, so a second call with no new progress returns 0. Example: stored 3 and
        /// current 5 returns 2 and stores 5.
        /// </summary>
        private int GetDeltaProgress()
        {
            if (_activeQuest != null)
            {
                int previous = QuestManager.GetLastQuestProgress(_activeQuest.ID);
                QuestManager.SetQuestProgress(_activeQuest.ID, _activeQuest.Progress);
                return _activeQuest.Progress - previous;
            }
            return 0;
        }

        private void RefreshQuest()
        {
            AnimateNewQuestProgress(null);
        }

        private void SetUpAndRefreshQuest()
        {
            SetUpQuest();
            RefreshQuest();
        }

        private void SetUpQuest()
        {
            _activeQuest = QuestManager.Instance.GetActiveQuest(_IsGuildQuest);
            // The cooldown view is used when no quest is active, when the quest is claimed, or
            // when a guild quest has reached its total without being marked completed.
            if (_activeQuest == null || _activeQuest.Claimed || (_IsGuildQuest && !_activeQuest.Completed && _activeQuest.Progress.Equals(_activeQuest.Total)))
            {
                SetClaimedState(_activeQuest);
            } else {
                // GetDeltaProgress is called only here, so the stored progress moves on once per
                // setup of an active quest.
                int deltaProgress = GetDeltaProgress();
                if (_QuestProgress != null)
                {
                    _QuestProgress.gameObject.SetActive(true);
                }
                if (_TimerController != null)
                {
                    _TimerController.gameObject.SetActive(false);
                }

                if (_OpenState != null)
                {
                    _OpenState.SetActive(false);
                }

                if(_tooltipComponent != null)
                {
                    _tooltipComponent.ToggleActive(true);
                }
                AchievementData questData = _activeQuest.GetQuestsData();
                if (questData != null)
                {
                    if (_QuestName != null)
                    {
                        _QuestName.text = string.Format(LocalizationProvider.Localize(questData.Title), _activeQuest.Total);
                    }
                    if (_QuestIcon != null)
                    {
                        _QuestIcon.sprite = LoadChestSprite(questData.Icon);
                    }
                }

                if (_OpenQuestIcon != null)
                {
                    // The open state shows the same chest icon as the closed state.
                    _OpenQuestIcon.sprite = _QuestIcon.sprite;
                }

                if (deltaProgress > 0)
                {
                    //Progress went up since last time, so show the previous state so it can be animated when called
                    int previous = _activeQuest.Progress - deltaProgress;
                    if (_QuestProgress != null)
                    {
                        _QuestProgress.Set(previous / (float)_activeQuest.Total, previous + "/" + _activeQuest.Total);
                    }
                    PlayAnimation(ANIM_GROUP_IDLE);
                    _lastProgressDelta = 0;
                }
                else
                {
                    // With no gain, a progress that has reached the total switches to the claim
                    // label and the open state.
                    string progressText = _activeQuest.Progress + "/" + _activeQuest.Total;
                    if (_activeQuest.Progress >= _activeQuest.Total)
                    {
                        SetClaimableState(_activeQuest);
                        progressText = LocalizationProvider.Localize("ID_BUTTON_CLAIM");
                    }
                    else
                    {
                        PlayAnimation(ANIM_GROUP_IDLE);
                    }
                    
                    if (_QuestProgress != null)
                    {
                        // Stops any coroutine running on the bar before the value is set.
                        _QuestProgress.StopAllCoroutines();
                        _QuestProgress.Set(_activeQuest.Progress / (float)_activeQuest.Total, progressText);
                    }
                }   
                // Keeps the gain for AnimateNewQuestProgress; a setup with no gain stores 0, so a
                // later animation call only completes and sets up again.
                _lastProgressDelta = deltaProgress;
            }
        }

        /// <summary>
        /// Shows the open chest and turns off the tooltip. Bar and timer are hidden only when an
        /// open-state object is assigned.
        /// </summary>
        private void SetClaimableState(UserQuest activeQuest)
        {
            PlayAnimation(ANIM_GROUP_READY);
            if (_OpenState != null)
            {
                _OpenState.SetActive(true);
                _QuestProgress.gameObject.SetActive(false);
                _TimerController.gameObject.SetActive(false);
            }

            if (_tooltipComponent != null)
            {
                _tooltipComponent.ToggleActive(false);
            }

            if (_OpenQuestIcon != null)
            {
                _OpenQuestIcon.sprite = _QuestIcon.sprite;
            }
        }

        /// <summary>
        /// Cooldown view: timer instead of the bar, the off-state chest icon and the next-quest
        /// label. When the expiry time has already passed, the method returns before the timer gets
        /// an expiry callback.
        /// </summary>
        private void SetClaimedState(UserQuest activeQuest)
        {
            if (_QuestProgress != null)
            {
                _QuestProgress.gameObject.SetActive(false);
            }
            if (_TimerController != null)
            {
                _TimerController.gameObject.SetActive(true);
            }

            if (_OpenState != null)
            {
                _OpenState.SetActive(false);
            }

            if (_tooltipComponent != null)
            {
                _tooltipComponent.ToggleActive(true);
            }

            if (_QuestIcon != null)
            {
                _QuestIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/PVP/pf_icon_free_chest_off");
            }
            if (_QuestName != null)
            {
                _QuestName.text = LocalizationProvider.Localize("ID_GLOBAL_NEXT_QUEST_IN");
            }
            PlayAnimation(ANIM_GROUP_COOLDOWN);

            long expireTime = QuestManager.Instance.GetExpireTime(_IsGuildQuest);

            if (expireTime < ClientManager.Instance.GetUTCTime())
            {
                return;
            }

            if (_TimerController != null)
            {
                // When the timer expires the quests are fetched again. Setup reruns only if the
                // response holds at least one quest; otherwise the widget stays in cooldown.
                _TimerController.Init(expireTime, () =>
                {
                    WindowsManager.ShowLoading(LoadingViewType.SERVER);
                    ClientManager.Instance.AchievementService.GetAchievements(_IsGuildQuest, (ResponseError err, AchievementsQuestsResponse response) =>
                    {
                        WindowsManager.HideLoading(LoadingViewType.SERVER);
                        if (response != null && response.Quests != null && response.Quests.Count > 0)
                        {
                            SetUpQuest();
                        }
                    });
                });
            }
        }

        private Sprite LoadChestSprite(string iconName)
        {
            // Looks in the card-art sprite atlas first and falls back to a sprite under the common
            // icons path.
            Sprite chest = HailSpriteManager.Instance.GetSprite("HailAtlas_CardArt", iconName);
            if (chest == null)
            {
                chest = UIPrefabsManager.LoadSprite("Hail/CommonIcons/" + iconName);
            }
            return chest;
        }

        private void PlayAnimation(string animToPlay)
        {
            // Does nothing when no Animation component is assigned.
            if (_Animation != null)
            {
                _Animation.Play(animToPlay);
            }
        }
    }
}
